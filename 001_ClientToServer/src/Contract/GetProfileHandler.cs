/*
 * Callback type delivering a response status with the fetched user profile.
 */
namespace ClientToServer.Contract
{
	public delegate void GetProfileHandler(ResponseStatus responseStatus, Profile profile);
}
