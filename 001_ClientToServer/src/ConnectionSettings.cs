namespace ClientToServer
{
	/// <summary>
	/// Where the portal service lives: http[s]://Host[:Port]UrlPath.
	/// </summary>
	public class ConnectionSettings
	{
		public string Host { get; set; }
		public string Port { get; set; }
		public string UrlPath { get; set; }
		public string ProductId { get; set; }
		public string Version { get; set; }
		public bool UseHTTPS { get; set; }
	}
}
