/*
 * Callback type delivering a download's response status and its data stream.
 */
namespace ClientToServer.Contract
{
	public delegate void DownloadHandler(ResponseStatus responseStatus, System.IO.Stream data);
}
