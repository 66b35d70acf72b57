using System;
using System.IO;

namespace ClientToServer
{
	public delegate void ResponseReseivedHandler(RequestHandler requestHandler, ResponseStatusCode responseStatusCode, Stream responseStream);

	/// <summary>
	/// Transport handed to the client by its caller. Each call returns at once; the response arrives
	/// later through ResponseReseived, and its stream is valid only during that event.
	/// </summary>
	public interface IHttpWebRequestProxy
	{
		RequestHandler MakeRequest(Uri serviceUri, string method, string requestParameters);
		RequestHandler Download(Uri fileUri);
		bool ReleaseResponse(Stream responseStream);
		event ResponseReseivedHandler ResponseReseived;
	}
}
