/*
 * Platforms a ClientId records, numbered from zero in declared order.
 */
namespace ClientToServer
{
	public enum PlatformType
	{
		WebGL,
		Windows,
		Android,
		WindowsPhone
	}
}
