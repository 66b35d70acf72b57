namespace ClientToServer
{
	/// <summary>
	/// HTTP status numbers; a raw status is cast straight in.
	/// </summary>
	public enum ResponseStatusCode
	{
		Ok = 200,
		RequestTimeout = 408
	}
}
