/*
 * Drives the portal client end to end: each client's completion events append one line to a shared
 * log, and a call delegate runs one begin action and returns the newest line, so each assertion
 * checks one request's status and payload. Tests cover sign-in, session handover between clients
 * and devices, package listing, cached package loading and file download against the local portal.
 * A theory feeds canned HTTP answers to the uncached client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ClientExample;
using ClientToServer;
using ClientToServer.Contract;
using Xunit;

namespace CutChecker.Tests
{
	/// <summary>
	/// The portal client library (SecuredClientWithCache) against the portal stand-in.
	/// </summary>
	public class ClientTests : IDisposable
	{
		private readonly TestPortal portal = new TestPortal();
		private readonly ClientId device = new ClientId("user", "device-1", PlatformType.Windows);
		/// <summary>
		/// Each line is the event name, a space and the status, plus a payload summary for profile,
		/// package and file events; a null payload leaves a trailing space, as in "GetProfile
		/// NoAuthorized ".
		/// </summary>
		private readonly List<string> log = new List<string>();
		private List<Package> packages;

		/// <summary>
		/// The returned delegate hands a begin action to the proxy's Run, then reports whatever log
		/// line is newest; if the action raised no event, that is an earlier line.
		/// </summary>
		private Func<Action, string> NewClient(out IClient client)
		{
			var proxy = new HttpClientProxy();
			var settings = new ConnectionSettings { Host = "university-dev.example", Port = "44386", UrlPath = "/app-portal/api/", ProductId = "p", Version = "1" };
			var created = new SecuredClientWithCache(settings, proxy, portal.Folder);
			created.RequestCompleted += (s, m) => log.Add(m + " " + s);
			created.GetProfileCompleted += (s, p) => log.Add("GetProfile " + s + " " + (p == null ? null : p.lastName));
			created.GetPackagesRequestCompleted += (s, list) => { packages = list; log.Add("GetPackages " + s); };
			created.LoadPackageRequestCompleted += (s, stream) =>
			{
				// The package stream is read as a zip whose bundle.name entry is logged, e.g.
				// windows_images, and the stream is then handed back through ReleaseRequest.
				var name = stream == null ? null : new StreamReader(new ZipArchive(stream).GetEntry("bundle.name").Open()).ReadToEnd();
				log.Add("LoadPackage " + s + " " + name);
				if (stream != null)
				{
					created.ReleaseRequest(stream);
				}
			};
			created.DownloadRequestCompleted += (s, stream) => log.Add("LoadFile " + s + " " + (stream == null ? 0 : stream.Length));
			client = created;
			return begin => { proxy.Run(begin); return log.Last(); };
		}

		private Func<Action, string> SignedIn(out IClient client, string login = "ivanov", string password = "scalpel1")
		{
			var call = NewClient(out client);
			// An out parameter cannot be captured by a lambda, so the client is copied to a local
			// first.
			var signedIn = client;
			Assert.Equal("Login Success", call(() => signedIn.BeginLogin(login, password)));
			return call;
		}

		[Fact]
		public void SignInRefusesAWrongPasswordAndCallsBeforeItAreNotAuthorized()
		{
			IClient client;
			var call = NewClient(out client);
			// A failed sign-in leaves the client unauthorised but reusable: the profile call
			// reports NoAuthorized, and the correct password then succeeds.
			Assert.Equal("Login WrongLoginOrPassword", call(() => client.BeginLogin("ivanov", "wrong")));
			Assert.Equal("GetProfile NoAuthorized ", call(client.BeginGetProfile));
			Assert.Equal("Login Success", call(() => client.BeginLogin("ivanov", "scalpel1")));
		}

		[Fact]
		public void ProfileIsTheSignedInUsers()
		{
			IClient client;
			var call = SignedIn(out client, "petrova", "suture22");
			Assert.Equal("GetProfile Success Петрова", call(client.BeginGetProfile));
		}

		[Fact]
		public void RegisteredDeviceResumesUnlessItsUserHoldsTheActiveSession()
		{
			IClient first, second;
			var callFirst = SignedIn(out first);
			var callSecond = NewClient(out second);
			// Resuming by device fails until a signed-in client registers that device.
			Assert.Equal("TryResumeSession NotSuccess", callSecond(() => second.BeginTryResumeSession(device)));
			Assert.Equal("RegisterSession Success", callFirst(() => first.BeginRegisterSession(device)));
			Assert.Equal("TryTakeSession Success", callFirst(first.BeginTryTakeSession));
			// While the registering client holds the active session, resume reports
			// SessionAlreadyActive; releasing just the active session lets the second client
			// resume as the same user.
			Assert.Equal("TryResumeSession SessionAlreadyActive", callSecond(() => second.BeginTryResumeSession(device)));
			Assert.Equal("ReleaseActiveSession Success", callFirst(first.BeginReleaseActiveSession));
			Assert.Equal("TryResumeSession Success", callSecond(() => second.BeginTryResumeSession(device)));
			Assert.Equal("GetProfile Success Иванов", callSecond(second.BeginGetProfile));
			// Releasing the whole session unregisters the device, so resume fails again.
			Assert.Equal("ReleaseSession Success", callFirst(first.BeginReleaseSession));
			Assert.Equal("TryResumeSession NotSuccess", callSecond(() => second.BeginTryResumeSession(device)));
			Assert.Throws<ArgumentException>(() => second.BeginTryResumeSession(default(ClientId)));
		}

		[Fact]
		public void ActiveSessionIsHeldByOneSessionOfTheUserAtATime()
		{
			IClient first, second;
			var callFirst = SignedIn(out first);
			var callSecond = SignedIn(out second);
			// Both clients belong to one user: neither is active until TryTakeSession, a plain
			// take is refused while the other holds it, force takes it away, and logout frees it.
			Assert.Equal("CheckSessionActivity NotSuccess", callFirst(first.BeginCheckSessionActivity));
			Assert.Equal("TryTakeSession Success", callFirst(first.BeginTryTakeSession));
			Assert.Equal("CheckSessionActivity Success", callFirst(first.BeginCheckSessionActivity));
			Assert.Equal("TryTakeSession NotSuccess", callSecond(second.BeginTryTakeSession));
			Assert.Equal("TakeSessionByForce Success", callSecond(second.BeginTakeSessionByForce));
			Assert.Equal("CheckSessionActivity NotSuccess", callFirst(first.BeginCheckSessionActivity));
			Assert.Equal("Logout Success", callSecond(second.BeginLogout));
			Assert.Equal("TryTakeSession Success", callFirst(first.BeginTryTakeSession));
		}

		[Fact]
		public void StatisticsAndExceptionsAreSent()
		{
			IClient client;
			var call = SignedIn(out client);
			Assert.Equal("SendStatistics Success", call(() => client.BeginSendStatistics(null, "opened")));
			Assert.Equal("SendException Success", call(() => client.BeginSendException(null, new InvalidOperationException("failed"))));
		}

		[Fact]
		public void ModelsPackageIsAvailableOnlyOnceTheUserIsPaid()
		{
			IClient client;
			var call = SignedIn(out client);
			Assert.Equal("GetPackages Success", call(client.BeginGetPackages));
			// Before payment only the Images packages are available; marking the user paid makes
			// every package available on the next listing.
			Assert.Equal("android_Images android_Models windows_Images windows_Models", string.Join(" ", packages.Select(p => p.id)));
			Assert.Equal("True False True False", string.Join(" ", packages.Select(p => p.available)));
			portal.MarkPaid("ivanov");
			call(client.BeginGetPackages);
			Assert.All(packages, p => Assert.True(p.available));
		}

		[Fact]
		public void PackageIsDownloadedOnceThenServedFromTheCacheWhileItsHashMatches()
		{
			IClient client;
			var call = SignedIn(out client);
			call(client.BeginGetPackages);
			var images = packages.Single(p => p.id == "windows_Images");
			var url = images.encryptUrl;
			var cached = Path.Combine(portal.Folder, images.id);
			Assert.Equal("LoadPackage Success windows_images", call(() => client.BeginLoadPackage(images)));
			Assert.True(File.Exists(cached));

			// With the address pointing nowhere the load still succeeds, so it was served from the
			// cached file.
			images.encryptUrl = url.Replace(images.id, "missing");
			Assert.Equal("LoadPackage Success windows_images", call(() => client.BeginLoadPackage(images)));

			// Altered cached content is not used: the load falls back to the broken address,
			// reports HttpFail and deletes the file; restoring the address downloads the package
			// again.
			File.WriteAllText(cached, "changed");
			Assert.Equal("LoadPackage HttpFail ", call(() => client.BeginLoadPackage(images)));
			Assert.False(File.Exists(cached));
			images.encryptUrl = url;
			Assert.Equal("LoadPackage Success windows_images", call(() => client.BeginLoadPackage(images)));

			var models = packages.Single(p => p.id == "windows_Models");
			Assert.Equal("LoadPackage PackageNotAvailable ", call(() => client.BeginLoadPackage(models)));
			// An id climbing out of the cache folder, or a relative cache folder, is refused with
			// ArgumentException when the load begins.
			images.id = "../outside";
			Assert.Throws<ArgumentException>(() => client.BeginLoadPackage(images));
			var relativeCache = new SecuredClientWithCache(new ConnectionSettings { Host = "portal.example", UrlPath = "/" }, new HttpClientProxy(), "cache");
			Assert.Throws<ArgumentException>(() => relativeCache.BeginLoadPackage(images));
		}

		[Fact]
		public void PackageRefusedWhileAnotherRequestIsInProgressLoadsOnceThatEnds()
		{
			IClient client;
			var call = SignedIn(out client);
			call(client.BeginGetPackages);
			var images = packages.Single(p => p.id == "windows_Images");
			// A load begun while the profile request is pending throws InvalidOperationException,
			// so the logged line is the profile's; afterwards the same load succeeds.
			Assert.Equal("GetProfile Success Иванов", call(() =>
			{
				client.BeginGetProfile();
				Assert.Throws<InvalidOperationException>(() => client.BeginLoadPackage(images));
			}));
			Assert.Equal("LoadPackage Success windows_images", call(() => client.BeginLoadPackage(images)));
		}

		[Fact]
		public void FileIsDownloadedAsItIs()
		{
			IClient client;
			var call = SignedIn(out client);
			call(client.BeginGetPackages);
			var url = packages[0].fileUrl;
			// The expected length comes from fetching the same address directly, which TestPortal
			// routes to the portal; a failed download logs its null stream as 0.
			Assert.Equal("LoadFile Success " + new System.Net.Http.HttpClient().GetByteArrayAsync(url).Result.Length, call(() => client.BeginLoadFile(url)));
			Assert.Equal("LoadFile HttpFail 0", call(() => client.BeginLoadFile(url + ".missing")));
		}

		/// <summary>
		/// Each row pairs an HTTP status and body with the expected status; for example, 200 with
		/// service code 100001 maps to WrongLoginOrPassword.
		/// </summary>
		[Theory]
		[InlineData(404, "", "HttpFail")]
		[InlineData(408, "", "RequestTimeout")]
		[InlineData(302, "", "UnexpectedHttpCode")]
		[InlineData(200, "<html>not json</html>", "WrongResponseFormat")]
		[InlineData(200, "{\"code\":100001}", "WrongLoginOrPassword")]
		[InlineData(200, "{\"code\":4242}", "UnexpectedServiceCode")]
		[InlineData(200, "{\"code\":0}", "NullResponseData")]
		public void AnswersMapToResponseStatus(int httpStatus, string body, string expected)
		{
			var proxy = new CannedProxy();
			var client = new SecuredClient(new ConnectionSettings { Host = "portal.example", UrlPath = "/" }, proxy);
			string status = null;
			client.RequestCompleted += (s, m) => status = s.ToString();
			client.BeginLogin("ivanov", "scalpel1");
			// CannedProxy never answers by itself, so the login is still pending and another
			// request is refused.
			Assert.Throws<InvalidOperationException>(() => client.BeginGetProfile());
			proxy.Answer((ResponseStatusCode)httpStatus, body);
			Assert.Equal(expected, status);
		}

		/// <summary>
		/// Keeps the last handler it returned so Answer can complete that request; request
		/// arguments are ignored, and releasing always reports true.
		/// </summary>
		private class CannedProxy : IHttpWebRequestProxy
		{
			private RequestHandler handler;

			public event ResponseReseivedHandler ResponseReseived;

			public RequestHandler MakeRequest(Uri serviceUri, string method, string requestParameters)
			{
				return handler = new RequestHandler();
			}

			public RequestHandler Download(Uri fileUri)
			{
				return handler = new RequestHandler();
			}

			public bool ReleaseResponse(Stream responseStream)
			{
				return true;
			}

			public void Answer(ResponseStatusCode code, string body)
			{
				ResponseReseived(handler, code, new MemoryStream(Encoding.UTF8.GetBytes(body)));
			}
		}

		public void Dispose()
		{
			portal.Dispose();
		}
	}
}
