/*
 * Callback type pairing a response status with the Method that produced it.
 */
namespace ClientToServer.Contract
{
	public delegate void ResponseHandler(ResponseStatus responseStatus, Method methodName);
}
