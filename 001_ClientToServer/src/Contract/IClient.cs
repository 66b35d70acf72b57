/*
 * Declares a callback-style client contract: the Begin methods return nothing and take only
 * request inputs, so outcomes come back through the events, each carrying a ResponseStatus plus
 * either a Method value naming the call, a package list, a profile or a data stream.
 */
using System;
using System.IO;

namespace ClientToServer.Contract
{
	public interface IClient
	{
		void BeginLogin(string login, string password);
		void BeginTryResumeSession(ClientId clientId);
		void BeginReleaseSession();
		void BeginLogout();
		void BeginGetProfile();
		void BeginTryTakeSession();
		void BeginTakeSessionByForce();
		void BeginCheckSessionActivity();
		void BeginReleaseActiveSession();
		void BeginRegisterSession(ClientId clientId);
		void BeginSendStatistics(Package package, string information);
		void BeginSendException(Package package, Exception exception);
		void BeginGetPackages();
		void BeginLoadPackage(Package package);
		void BeginLoadFile(string fileUrl);
		void ReleaseRequest(Stream packageStream);
		event ResponseHandler RequestCompleted;
		event GetPackagesResponseHandler GetPackagesRequestCompleted;
		event GetProfileHandler GetProfileCompleted;
		event DownloadHandler LoadPackageRequestCompleted;
		event DownloadHandler DownloadRequestCompleted;
	}
}
