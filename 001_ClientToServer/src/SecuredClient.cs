/*
 * Client side of the portal protocol. A Begin call either builds a Request and posts it as JSON
 * under the method's name with a lowercase first letter, or downloads a URL for a package or a
 * file. In the first case the Request is stamped with product id, version and the current session
 * id. Before sending, StartRequest marks the one allowed request as in progress and records its
 * Method. When the transport raises ResponseReseived, OnResponseReseived uses that Method to
 * choose how to read the body and which completion event to raise. The session id comes from a
 * successful Login or TryResumeSession and is dropped on a successful Logout. The package key
 * travels from BeginLoadPackage to EndLoadPackage for decryption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ClientToServer.Contract;
using UnityEngine;

namespace ClientToServer
{
	/// <summary>
	/// Portal client: every call is a JSON POST to the service URI plus the method name, answered
	/// through IHttpWebRequestProxy.ResponseReseived. One request at a time.
	/// </summary>
	public class SecuredClient : IClient
	{
		private const string requestInProgressMessage = "Не возможно произвести еще один запрос, пока не выполнен текущий.";

		private readonly ConnectionSettings _settings;
		private readonly Uri _serviceUri;
		private string _sessionId;
		private string _packageKey;

		protected readonly IHttpWebRequestProxy _webRequestProxy;
		/// <summary>
		/// This flag and _currentMethod are set together in StartRequest and read when a response
		/// arrives. Only the method is remembered, so a response is matched to its call by order
		/// alone, not by its RequestHandler.
		/// </summary>
		protected bool _haveRequestInProgress;
		protected Method _currentMethod;

		public SecuredClient(ConnectionSettings settings, IHttpWebRequestProxy webRequestProxy)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			if (webRequestProxy == null)
			{
				throw new ArgumentNullException("webRequestProxy");
			}
			_settings = settings;
			_webRequestProxy = webRequestProxy;
			var port = string.IsNullOrEmpty(settings.Port) ? string.Empty : ":" + settings.Port;
			_serviceUri = new Uri((settings.UseHTTPS ? "https" : "http") + "://" + settings.Host + port + settings.UrlPath);
			_webRequestProxy.ResponseReseived += OnResponseReseived;
		}

		/// <summary>
		/// These events are raised without a null check, so each event a call can raise needs a
		/// handler before that call is made.
		/// </summary>
		public event ResponseHandler RequestCompleted;
		public event GetPackagesResponseHandler GetPackagesRequestCompleted;
		public event GetProfileHandler GetProfileCompleted;
		public virtual event DownloadHandler LoadPackageRequestCompleted;
		public event DownloadHandler DownloadRequestCompleted;

		#region IClient calls

		public void BeginLogin(string login, string password)
		{
			MakeRequest(Method.Login, new Request { login = login, password = password });
		}

		public void BeginTryResumeSession(ClientId clientId)
		{
			MakeRequest(Method.TryResumeSession, RequestFor(clientId));
		}

		public void BeginReleaseSession()
		{
			MakeRequest(Method.ReleaseSession, new Request());
		}

		public void BeginLogout()
		{
			MakeRequest(Method.Logout, new Request());
		}

		public void BeginGetProfile()
		{
			MakeRequest(Method.GetProfile, new Request());
		}

		public void BeginTryTakeSession()
		{
			MakeRequest(Method.TryTakeSession, new Request());
		}

		public void BeginTakeSessionByForce()
		{
			MakeRequest(Method.TakeSessionByForce, new Request());
		}

		public void BeginCheckSessionActivity()
		{
			MakeRequest(Method.CheckSessionActivity, new Request());
		}

		public void BeginReleaseActiveSession()
		{
			MakeRequest(Method.ReleaseActiveSession, new Request());
		}

		public void BeginRegisterSession(ClientId clientId)
		{
			MakeRequest(Method.RegisterSession, RequestFor(clientId));
		}

		public void BeginSendStatistics(Package package, string information)
		{
			MakeRequest(Method.SendStatistics, new Request { packageId = package == null ? null : package.id, information = information });
		}

		public void BeginSendException(Package package, Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}
			MakeRequest(Method.SendException, new Request { packageId = package == null ? null : package.id, information = exception.ToString() });
		}

		public void BeginGetPackages()
		{
			MakeRequest(Method.GetPackages, new Request());
		}

		public virtual void BeginLoadPackage(Package package)
		{
			if (package == null)
			{
				throw new ArgumentNullException("package");
			}
			if (!package.available)
			{
				// No request is made and the in-progress flag stays clear. The event is raised
				// inside this call with a null stream.
				LoadPackageRequestCompleted(ResponseStatus.PackageNotAvailable, null);
				return;
			}
			// The key is stored after the download starts, which relies on the proxy raising the
			// response only after Download returns.
			BeginLoadPackage(package.encryptUrl);
			_packageKey = package.key;
		}

		public void BeginLoadFile(string fileUrl)
		{
			BeginDownload(Method.LoadFile, fileUrl);
		}

		public virtual void ReleaseRequest(Stream packageStream)
		{
			_webRequestProxy.ReleaseResponse(packageStream);
		}

		#endregion

		#region Protected members

		/// <summary>
		/// Downloads the encrypted package body; the response ends in EndLoadPackage.
		/// </summary>
		protected void BeginLoadPackage(string encryptUrl)
		{
			BeginDownload(Method.LoadPackage, encryptUrl);
		}

		/// <summary>
		/// The in-progress flag is cleared before any completion is raised, so a handler may start
		/// the next call.
		/// </summary>
		protected virtual void OnResponseReseived(RequestHandler requestHandler, ResponseStatusCode responseStatusCode,
			Stream responseStream)
		{
			// The method is copied before the flag is cleared, so the dispatch below keeps it even
			// if a handler starts a new call and overwrites _currentMethod.
			var method = _currentMethod;
			_haveRequestInProgress = false;

			if (method == Method.LoadPackage)
			{
				// Package and file downloads carry raw bytes rather than JSON, so they skip
				// ReadResponse.
				EndLoadPackage(responseStatusCode, responseStream);
				return;
			}
			if (method == Method.LoadFile)
			{
				var fileStatus = ToResponseStatus(responseStatusCode);
				if (fileStatus != ResponseStatus.Success)
				{
					// On failure the stream is released here and the handler gets null. On success
					// the handler owns the stream and passes it to ReleaseRequest.
					_webRequestProxy.ReleaseResponse(responseStream);
					responseStream = null;
				}
				DownloadRequestCompleted(fileStatus, responseStream);
				return;
			}

			Response response;
			var status = ReadResponse(responseStatusCode, responseStream, out response);
			// JSON bodies are fully read above, so the stream is released before any handler runs
			// and never reaches one.
			_webRequestProxy.ReleaseResponse(responseStream);

			switch (method)
			{
				case Method.Login:
				case Method.TryResumeSession:
					if (status == ResponseStatus.Success)
					{
						// A success reply without a session id becomes NullResponseData, and the
						// previous _sessionId is kept.
						if (string.IsNullOrEmpty(response.sessionId))
						{
							status = ResponseStatus.NullResponseData;
						}
						else
						{
							_sessionId = response.sessionId;
						}
					}
					RequestCompleted(status, method);
					break;

				case Method.Logout:
					if (status == ResponseStatus.Success)
					{
						// Only a successful logout forgets the session id. After a failed logout,
						// later requests still send it.
						_sessionId = null;
					}
					RequestCompleted(status, method);
					break;

				case Method.GetProfile:
					if (status == ResponseStatus.Success && response.profile == null)
					{
						status = ResponseStatus.NullResponseData;
					}
					GetProfileCompleted(status, status == ResponseStatus.Success ? response.profile : null);
					break;

				case Method.GetPackages:
					if (status == ResponseStatus.Success && response.packages == null)
					{
						status = ResponseStatus.NullResponseData;
					}
					GetPackagesRequestCompleted(status, status == ResponseStatus.Success ? response.packages : null);
					break;

				default:
					RequestCompleted(status, method);
					break;
			}
		}

		protected virtual void EndLoadPackage(ResponseStatusCode responseStatusCode, Stream packageData)
		{
			// The key is taken and cleared first, so the field is empty after either outcome.
			var key = _packageKey;
			_packageKey = null;
			// Only exactly 200 counts as success. Through ToResponseStatus, 204 becomes
			// UnexpectedHttpCode and 404 becomes HttpFail.
			if (responseStatusCode == ResponseStatusCode.Ok)
			{
				// The handler gets a stream that decrypts packageData as it is read. The download
				// is not released here, so the handler returns that stream through ReleaseRequest.
				LoadPackageRequestCompleted(ResponseStatus.Success, Decrypt(packageData, key));
			}
			else
			{
				_webRequestProxy.ReleaseResponse(packageData);
				LoadPackageRequestCompleted(ToResponseStatus(responseStatusCode), null);
			}
		}

		/// <summary>
		/// The body is a 16-byte IV followed by AES-CBC/PKCS7 ciphertext; key is the Base64 of the
		/// AES key. The returned stream reads the plain bytes from the given one.
		/// </summary>
		protected Stream Decrypt(Stream encryptedStream, string key)
		{
			var iv = new byte[16];
			// The first 16 bytes are consumed here, leaving the stream at the ciphertext the
			// CryptoStream reads next. A body shorter than 16 bytes makes ReadExactly throw.
			encryptedStream.ReadExactly(iv, 0, iv.Length);
			var aes = Aes.Create();
			// A 44-character Base64 key decodes to 32 bytes (AES-256) and a 24-character one to 16
			// bytes (AES-128). A length AES does not accept makes the setter throw.
			aes.Key = Convert.FromBase64String(key);
			aes.IV = iv;
			return new CryptoStream(encryptedStream, aes.CreateDecryptor(), CryptoStreamMode.Read);
		}

		#endregion

		#region Private members

		private Request RequestFor(ClientId clientId)
		{
			// This runs as the argument of MakeRequest, before StartRequest, so an invalid id
			// throws without leaving a request marked in progress.
			if (!clientId.IsValid)
			{
				throw new ArgumentException("ClientId is not valid.", "clientId");
			}
			return new Request
			{
				userId = clientId.PlatformUserId,
				deviceId = clientId.PlatformDeviceId,
				platformType = (int)clientId.PlatformType
			};
		}

		private void StartRequest(Method method)
		{
			// A second Begin call before the response arrives throws here.
			if (_haveRequestInProgress)
			{
				throw new InvalidOperationException(requestInProgressMessage);
			}
			_haveRequestInProgress = true;
			_currentMethod = method;
		}

		private void MakeRequest(Method method, Request request)
		{
			StartRequest(method);
			request.productId = _settings.ProductId;
			request.version = _settings.Version;
			request.sessionId = _sessionId;
			var methodName = method.ToString();
			// For example, Method.TryResumeSession becomes tryResumeSession, which the proxy
			// resolves against the service URI.
			methodName = char.ToLowerInvariant(methodName[0]) + methodName.Substring(1);
			_webRequestProxy.MakeRequest(_serviceUri, methodName, JsonUtility.ToJson(request));
		}

		private void BeginDownload(Method method, string url)
		{
			// The URL is parsed before StartRequest, so a malformed URL throws UriFormatException
			// with no request left in progress.
			var uri = new Uri(url);
			StartRequest(method);
			_webRequestProxy.Download(uri);
		}

		private static ResponseStatus ReadResponse(ResponseStatusCode responseStatusCode, Stream responseStream, out Response response)
		{
			response = null;
			if (responseStatusCode != ResponseStatusCode.Ok)
			{
				return ToResponseStatus(responseStatusCode);
			}
			try
			{
				response = JsonUtility.FromJson<Response>(new StreamReader(responseStream, Encoding.UTF8).ReadToEnd());
			}
			catch (Exception)
			{
				return ResponseStatus.WrongResponseFormat;
			}
			if (response == null)
			{
				return ResponseStatus.WrongResponseFormat;
			}
			// Code 0 means success. A non-zero code that names a ResponseStatus member is passed
			// through as that status, and any other code becomes UnexpectedServiceCode.
			if (response.code == 0)
			{
				return ResponseStatus.Success;
			}
			return Enum.IsDefined(typeof(ResponseStatus), response.code)
				? (ResponseStatus)response.code
				: ResponseStatus.UnexpectedServiceCode;
		}

		private static ResponseStatus ToResponseStatus(ResponseStatusCode responseStatusCode)
		{
			var code = (int)responseStatusCode;
			if (code == (int)ResponseStatusCode.Ok)
			{
				return ResponseStatus.Success;
			}
			if (code == (int)ResponseStatusCode.RequestTimeout)
			{
				return ResponseStatus.RequestTimeout;
			}
			// 200 and 408 have their own statuses. For example, 404 or 500 give HttpFail, while 0
			// or 302 give UnexpectedHttpCode.
			return code >= 400 ? ResponseStatus.HttpFail : ResponseStatus.UnexpectedHttpCode;
		}

		[Serializable]
		private class Request
		{
			public string productId;
			public string version;
			public string sessionId;
			public string login;
			public string password;
			public string userId;
			public string deviceId;
			public int platformType;
			public string packageId;
			public string information;
		}

		[Serializable]
		private class Response
		{
			public int code;
			public string sessionId;
			public Profile profile;
			public List<Package> packages;
		}

		#endregion
	}
}
