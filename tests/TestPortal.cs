using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CutChecker.Tests
{
	/// <summary>
	/// The portal stand-in on a loopback port, made the HTTP proxy of every HttpClient as http_proxy
	/// does for a run; and a temporary folder.
	/// </summary>
	public sealed class TestPortal : IDisposable
	{
		public readonly string Url;
		public readonly string Folder = Directory.CreateTempSubdirectory("cutchecker").FullName;
		private readonly WebApplication app;

		public TestPortal()
		{
			app = PortalServer.Portal.Build(new[] { "--urls", "http://127.0.0.1:0" });
			app.StartAsync().Wait();
			Url = app.Urls.First();
			HttpClient.DefaultProxy = new WebProxy(Url);
		}

		/// <summary>
		/// The stand-in's test-and-try call that marks a user paid.
		/// </summary>
		public void MarkPaid(string login)
		{
			new HttpClient().PostAsync(Url + "/stand-in/paid?login=" + login, null).Result.EnsureSuccessStatusCode();
		}

		public void Dispose()
		{
			app.StopAsync().Wait();
			Directory.Delete(Folder, true);
		}
	}
}
