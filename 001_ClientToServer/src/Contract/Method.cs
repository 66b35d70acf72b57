/*
 * Names client operations; ResponseHandler receives one so a shared callback can tell calls apart.
 */
namespace ClientToServer.Contract
{
	public enum Method
	{
		CheckSessionActivity,
		GetPackages,
		GetProfile,
		LoadFile,
		LoadPackage,
		Login,
		Logout,
		RegisterSession,
		ReleaseActiveSession,
		ReleaseSession,
		SendException,
		SendStatistics,
		TakeSessionByForce,
		TryTakeSession,
		TryResumeSession
	}
}
