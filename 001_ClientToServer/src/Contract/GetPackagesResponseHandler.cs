/*
 * Callback type delivering a response status with the list of packages received.
 */
using System.Collections.Generic;

namespace ClientToServer.Contract
{
	public delegate void GetPackagesResponseHandler(ResponseStatus responseStatus, List<Package> packages);
}
