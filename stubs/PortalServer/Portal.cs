// Stand-in for the portal server (not the real portal). It answers the client protocol of DESIGN.md:
// users from data/users.json, sessions in memory, one package per folder of data/packages, zipped as a
// bundle and encrypted at start with a key made at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace PortalServer
{
	public class Portal
	{
		private const int Success = 0;
		private const int WrongLoginOrPassword = 100001;
		private const int NotSuccess = 800001;
		private const int SessionAlreadyActive = 800002;
		private const int NoAuthorized = 800006;

		private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

		private readonly List<User> users;
		private readonly List<Bundle> bundles = new List<Bundle>();
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		private readonly Dictionary<string, string> devices = new Dictionary<string, string>();
		private readonly Dictionary<string, string> sessionDevices = new Dictionary<string, string>();
		private readonly Dictionary<string, string> activeSessions = new Dictionary<string, string>();
		private readonly HashSet<string> paidUsers = new HashSet<string>();
		private readonly object sync = new object();

		public Portal(string dataFolder)
		{
			users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(Path.Combine(dataFolder, "users.json")), json);
			foreach (var folder in Directory.GetDirectories(Path.Combine(dataFolder, "packages")).OrderBy(f => f))
			{
				bundles.Add(new Bundle(folder));
			}
		}

		public static WebApplication Build(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var app = builder.Build();
			var portal = new Portal(Path.Combine(AppContext.BaseDirectory, "data"));
			app.MapPost("/stand-in/paid", (string login) =>
			{
				lock (portal.sync)
				{
					portal.paidUsers.Add(login);
				}
				Console.WriteLine("paid " + login);
				return Results.Ok();
			});
			app.MapMethods("/packages/{file}", new[] { HttpMethods.Get, HttpMethods.Head }, (string file, HttpContext context) =>
			{
				var bundle = portal.bundles.FirstOrDefault(b => b.Id + ".pak" == file);
				if (bundle == null)
				{
					return Results.NotFound();
				}
				if (HttpMethods.IsGet(context.Request.Method))
				{
					Console.WriteLine("served " + file);
				}
				return Results.Bytes(bundle.Body, "application/octet-stream");
			});
			app.MapPost("/{**path}", async (HttpContext context) =>
			{
				var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
				Request request;
				try
				{
					request = JsonSerializer.Deserialize<Request>(body, json);
				}
				catch (JsonException)
				{
					return Results.BadRequest();
				}
				var method = context.Request.Path.Value.TrimEnd('/').Split('/').Last();
				var baseUrl = context.Request.Scheme + "://" + context.Request.Host + "/packages/";
				lock (portal.sync)
				{
					return Results.Json(portal.Answer(method, request ?? new Request(), baseUrl), json);
				}
			});
			return app;
		}

		private Response Answer(string method, Request request, string baseUrl)
		{
			if (method == "login")
			{
				var user = users.FirstOrDefault(u => u.login == request.login && u.password == request.password);
				return user == null ? new Response(WrongLoginOrPassword) : NewSession(user.login);
			}
			var deviceKey = request.userId + "/" + request.deviceId + "/" + request.platformType;
			if (method == "tryResumeSession")
			{
				string deviceLogin;
				if (!devices.TryGetValue(deviceKey, out deviceLogin))
				{
					return new Response(NotSuccess);
				}
				return activeSessions.ContainsKey(deviceLogin) ? new Response(SessionAlreadyActive) : NewSession(deviceLogin);
			}

			string login;
			if (request.sessionId == null || !sessions.TryGetValue(request.sessionId, out login))
			{
				return new Response(NoAuthorized);
			}
			var sessionId = request.sessionId;
			string holder;
			var holdsSlot = activeSessions.TryGetValue(login, out holder) && holder == sessionId;
			switch (method)
			{
				case "logout":
					if (holdsSlot)
					{
						activeSessions.Remove(login);
					}
					sessions.Remove(sessionId);
					return new Response(Success);
				case "registerSession":
					devices[deviceKey] = login;
					sessionDevices[sessionId] = deviceKey;
					return new Response(Success);
				case "releaseSession":
					string registered;
					if (sessionDevices.TryGetValue(sessionId, out registered))
					{
						devices.Remove(registered);
						sessionDevices.Remove(sessionId);
					}
					return new Response(Success);
				case "checkSessionActivity":
					return new Response(holdsSlot ? Success : NotSuccess);
				case "tryTakeSession":
					if (holder != null && !holdsSlot)
					{
						return new Response(NotSuccess);
					}
					activeSessions[login] = sessionId;
					return new Response(Success);
				case "takeSessionByForce":
					activeSessions[login] = sessionId;
					return new Response(Success);
				case "releaseActiveSession":
					if (holdsSlot)
					{
						activeSessions.Remove(login);
					}
					return new Response(Success);
				case "sendStatistics":
				case "sendException":
					Console.WriteLine(method + " " + login + " " + request.packageId + ": " + request.information);
					return new Response(Success);
				case "getProfile":
					var user = users.First(u => u.login == login);
					return new Response(Success) { profile = new Profile { login = user.login, firstName = user.firstName, lastName = user.lastName, licence = user.licence, dueTo = user.dueTo } };
				case "getPackages":
					return new Response(Success) { packages = bundles.Select(b => b.Describe(baseUrl, !b.Id.Contains("Models") || paidUsers.Contains(login))).ToList() };
				default:
					return new Response(NoAuthorized);
			}
		}

		private Response NewSession(string login)
		{
			var sessionId = Guid.NewGuid().ToString("N");
			sessions[sessionId] = login;
			return new Response(Success) { sessionId = sessionId };
		}

		private class Bundle
		{
			public readonly string Id;
			public readonly byte[] Body;
			private readonly string key;
			private readonly string hash;

			/// <summary>
			/// Zips the folder with a "bundle.name" entry holding the id in lower case, then encrypts
			/// it: a 16-byte IV followed by AES-CBC/PKCS7 ciphertext.
			/// </summary>
			public Bundle(string folder)
			{
				Id = Path.GetFileName(folder);
				var zip = new MemoryStream();
				using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				{
					using (var writer = new StreamWriter(archive.CreateEntry("bundle.name").Open()))
					{
						writer.Write(Id.ToLowerInvariant());
					}
					foreach (var file in Directory.GetFiles(folder).OrderBy(f => f))
					{
						archive.CreateEntryFromFile(file, Path.GetFileName(file));
					}
				}
				var aes = Aes.Create();
				aes.GenerateKey();
				aes.GenerateIV();
				key = Convert.ToBase64String(aes.Key);
				var cipher = aes.EncryptCbc(zip.ToArray(), aes.IV, PaddingMode.PKCS7);
				Body = aes.IV.Concat(cipher).ToArray();
				hash = Convert.ToHexString(MD5.HashData(Body)).ToLowerInvariant();
			}

			public Package Describe(string baseUrl, bool available)
			{
				return new Package
				{
					id = Id, name = Id, description = Id, fileUrl = baseUrl + Id + ".pak", encryptUrl = baseUrl + Id + ".pak",
					key = key, hash = hash, ext = ".pak", version = 1, available = available, image = string.Empty
				};
			}
		}

		private class User
		{
			public string login, password, firstName, lastName, licence, dueTo;
		}

		private class Request
		{
			public string sessionId, login, password, userId, deviceId, packageId, information;
			public int platformType;
		}

		private class Response
		{
			public int code;
			public string sessionId;
			public Profile profile;
			public List<Package> packages;

			public Response(int code)
			{
				this.code = code;
			}
		}

		private class Profile
		{
			public string login, firstName, lastName, licence, dueTo;
		}

		private class Package
		{
			public string id, name, description, fileUrl, encryptUrl, key, hash, ext, image;
			public int version;
			public bool available;
		}
	}
}
