namespace ClientToServer
{
	/// <summary>
	/// The handle of one request made through IHttpWebRequestProxy.
	/// </summary>
	public class RequestHandler
	{
	}
}
