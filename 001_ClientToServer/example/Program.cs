/*
 * A console run that logs in with the given login and password, then makes each IClient call once
 * in turn and prints every completion. HttpClientProxy carries the requests. Its Send stores the
 * call's answer as a pending task, and Run starts a Begin call, waits for that task and raises
 * ResponseReseived. The event reaches the client and then the printing handlers hooked by
 * Subscribe. Main moves on only after Run returns, so the calls never overlap, which fits the
 * client's one-request-at-a-time rule. Exit code 2 means wrong arguments, 1 a failed login and 0
 * that the sequence ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ClientToServer;
using ClientToServer.Contract;

namespace ClientExample
{
	/// <summary>
	/// Makes every IClient call once against the portal: usage LOGIN PASSWORD CACHE_DIR.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.WriteLine("usage: LOGIN PASSWORD CACHE_DIR");
				return 2;
			}
			// UseHTTPS stays false, so the service URI is plain http on port 44386 with path
			// /app-portal/api/. A method name such as login then resolves to
			// /app-portal/api/login.
			var settings = new ConnectionSettings
			{
				Host = "university-dev.example",
				Port = "44386",
				UrlPath = "/app-portal/api/",
				ProductId = "YOUR_PRODUCT_ID",
				Version = "0.9.0"
			};
			var clientId = new ClientId(Environment.UserName, "example-device", PlatformType.Windows);
			var proxy = new HttpClientProxy();
			var client = Subscribe(new SecuredClientWithCache(settings, proxy, args[2]));
			// status is overwritten by every RequestCompleted, and only its value after login is
			// checked. If login raises no RequestCompleted, it stays Failed and Main returns 1.
			var status = ResponseStatus.Failed;
			List<Package> packages = null;
			// These handlers are added after Subscribe's, so each completion first prints and then
			// updates these locals.
			client.RequestCompleted += (s, m) => status = s;
			client.GetPackagesRequestCompleted += (s, list) => packages = list;

			proxy.Run(() => client.BeginLogin(args[0], args[1]));
			if (status != ResponseStatus.Success)
			{
				return 1;
			}
			proxy.Run(client.BeginGetProfile);
			proxy.Run(() => client.BeginRegisterSession(clientId));
			proxy.Run(client.BeginTryTakeSession);
			proxy.Run(client.BeginCheckSessionActivity);
			proxy.Run(client.BeginTakeSessionByForce);
			proxy.Run(client.BeginReleaseActiveSession);
			proxy.Run(() => client.BeginSendStatistics(null, "example started"));
			proxy.Run(() => client.BeginSendException(null, new InvalidOperationException("example exception")));
			proxy.Run(client.BeginGetPackages);
			// packages stays null if no list arrives, and the empty list then makes the loop do
			// nothing.
			foreach (var package in packages ?? new List<Package>())
			{
				Console.Write(package.id + " ");
				// If a load completes inside the Begin call without a download, Send is never
				// reached, pending stays null and Run returns at once.
				proxy.Run(() => client.BeginLoadPackage(package));
			}
			if (packages != null && packages.Count > 0)
			{
				proxy.Run(() => client.BeginLoadFile(packages[0].fileUrl));
			}
			proxy.Run(client.BeginLogout);

			var secondProxy = new HttpClientProxy();
			var second = Subscribe(new SecuredClientWithCache(settings, secondProxy, args[2]));
			Console.Write("second client ");
			secondProxy.Run(() => second.BeginTryResumeSession(clientId));
			secondProxy.Run(second.BeginReleaseSession);
			secondProxy.Run(second.BeginLogout);
			return 0;
		}

		private static IClient Subscribe(IClient client)
		{
			client.RequestCompleted += (s, m) => Console.WriteLine(m + ": " + s);
			client.GetProfileCompleted += (s, p) =>
				Console.WriteLine("GetProfile: " + s + (p == null ? string.Empty : " " + p.login + " " + p.firstName + " " + p.lastName + " " + p.licence + " " + p.dueTo));
			client.GetPackagesRequestCompleted += (s, list) =>
			{
				Console.WriteLine("GetPackages: " + s);
				foreach (var p in list ?? new List<Package>())
				{
					Console.WriteLine("  " + p.id + " available=" + p.available);
				}
			};
			client.LoadPackageRequestCompleted += (s, stream) =>
			{
				if (stream == null)
				{
					Console.WriteLine("LoadPackage: " + s);
					return;
				}
				// leaveOpen is true so that disposing the archive leaves the stream open, and
				// ReleaseRequest can hand it back to the client below.
				using (var bundle = new ZipArchive(stream, ZipArchiveMode.Read, true))
				{
					var name = new StreamReader(bundle.GetEntry("bundle.name").Open()).ReadToEnd();
					Console.WriteLine("LoadPackage: " + s + " bundle " + name + ", " + bundle.Entries.Count + " entries");
				}
				client.ReleaseRequest(stream);
			};
			client.DownloadRequestCompleted += (s, stream) =>
			{
				Console.WriteLine("LoadFile: " + s + (stream == null ? string.Empty : ", " + stream.Length + " bytes"));
				if (stream != null)
				{
					client.ReleaseRequest(stream);
				}
			};
			return client;
		}
	}

	/// <summary>
	/// The caller's transport over HttpClient (which honours http_proxy). A response is raised
	/// through ResponseReseived by Run, after the Begin call has returned.
	/// </summary>
	public class HttpClientProxy : IHttpWebRequestProxy
	{
		private readonly HttpClient http = new HttpClient();
		/// <summary>
		/// Holds the answer of the last call started and not yet raised. Send sets it and Run
		/// clears it, so only one call can be waiting at a time.
		/// </summary>
		private Task<Action> pending;

		public event ResponseReseivedHandler ResponseReseived;

		public RequestHandler MakeRequest(Uri serviceUri, string method, string requestParameters)
		{
			// A null method posts to serviceUri itself. Otherwise the name is resolved as a
			// relative URI: with a base ending in '/' it is appended, while without the slash the
			// last path segment would be replaced.
			var message = new HttpRequestMessage(HttpMethod.Post, method == null ? serviceUri : new Uri(serviceUri, method));
			message.Content = new StringContent(requestParameters, Encoding.UTF8, "application/json");
			return Send(message);
		}

		public RequestHandler Download(Uri fileUri)
		{
			Console.Write("(download " + fileUri.AbsolutePath + ") ");
			return Send(new HttpRequestMessage(HttpMethod.Get, fileUri));
		}

		public bool ReleaseResponse(Stream responseStream)
		{
			responseStream.Close();
			return true;
		}

		/// <summary>
		/// Starts a call, then raises each answer in turn until no call is waiting.
		/// </summary>
		public void Run(Action begin)
		{
			begin();
			while (pending != null)
			{
				// Blocks until the HTTP exchange ends. pending is cleared before the answer runs,
				// so a handler that starts another call sets a fresh task and this loop raises
				// that one too.
				var answer = pending.Result;
				pending = null;
				answer();
			}
		}

		private RequestHandler Send(HttpRequestMessage message)
		{
			var handler = new RequestHandler();
			pending = Answer(handler, message);
			return handler;
		}

		private async Task<Action> Answer(RequestHandler handler, HttpRequestMessage message)
		{
			// On a network failure the code stays 0 and the body empty. The client maps 0 to
			// UnexpectedHttpCode, because 0 is below 400 and neither 200 nor 408.
			ResponseStatusCode code = 0;
			var body = new byte[0];
			try
			{
				var response = await http.SendAsync(message);
				code = (ResponseStatusCode)(int)response.StatusCode;
				body = await response.Content.ReadAsByteArrayAsync();
			}
			catch (HttpRequestException e)
			{
				Console.WriteLine("no response: " + e.Message);
			}
			// The event is raised later by Run rather than here. Each raise gets a new
			// MemoryStream over the whole body.
			return () => ResponseReseived(handler, code, new MemoryStream(body));
		}
	}
}
