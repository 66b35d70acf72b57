// Stand-in for the Unity engine: UnityEngine.Networking, real HTTP through HttpClient (http_proxy applies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; } = new byte[0];
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}

	/// <summary>
	/// responseCode is the HTTP status; no response sets isNetworkError.
	/// </summary>
	public class UnityWebRequest : IDisposable
	{
		private readonly string url;
		private readonly byte[] body;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private Task sending;

		private UnityWebRequest(string url, string method, byte[] body)
		{
			this.url = url;
			this.method = method;
			this.body = body;
		}

		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public bool isNetworkError { get; private set; }
		public string error { get; private set; }
		public ulong downloadedBytes { get; private set; }

		public bool isDone
		{
			get { return sending != null && sending.IsCompleted; }
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, "PUT", bodyData) { downloadHandler = new DownloadHandlerBuffer() };
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET", null) { downloadHandler = new DownloadHandlerBuffer() };
		}

		public static UnityWebRequest Head(string uri)
		{
			return new UnityWebRequest(uri, "HEAD", null);
		}

		public string GetResponseHeader(string name)
		{
			string value;
			return responseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public void SetRequestHeader(string name, string value)
		{
			headers[name] = value;
		}

		public AsyncOperation Send()
		{
			return SendWebRequest();
		}

		public AsyncOperation SendWebRequest()
		{
			sending = Run();
			return new AsyncOperation(sending);
		}

		private async Task Run()
		{
			var message = new HttpRequestMessage(new HttpMethod(method), url);
			if (body != null)
			{
				message.Content = new ByteArrayContent(body);
			}
			foreach (var header in headers)
			{
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
				{
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			try
			{
				using (var client = new HttpClient())
				using (var response = await client.SendAsync(message))
				{
					responseCode = (long)response.StatusCode;
					foreach (var header in response.Headers.Concat(response.Content.Headers))
					{
						responseHeaders[header.Key] = string.Join(", ", header.Value);
					}
					var data = await response.Content.ReadAsByteArrayAsync();
					downloadedBytes = (ulong)data.Length;
					if (downloadHandler != null)
					{
						downloadHandler.data = data;
					}
				}
			}
			catch (HttpRequestException e)
			{
				isNetworkError = true;
				error = e.Message;
			}
		}

		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, which releases the request's native
		/// resources and its handlers.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
