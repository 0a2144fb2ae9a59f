// Stand-in for Unity's UnityWebRequest and WWW over HttpClient. HostMapping (setting GAME_HOST_MAP =
// "host=127.0.0.1:port,host2=...") sends the fixed host names the code names to this machine; a host with no
// mapping fails as a network error, as on a device offline. A request sent in a frame is answered by the end of that
// frame, so the server's state and the client's agree from one frame to the next.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public static class HostMapping
	{
		static readonly Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly HttpClient client = new HttpClient();
		static readonly List<Task> inFlight = new List<Task>();

		static HostMapping()
		{
			foreach (var pair in (Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				var kv = pair.Split('=');
				if (kv.Length == 2) Map(kv[0].Trim(), kv[1].Trim());
			}
		}

		/// <summary>Sends requests for the host (as the code names it) to target ("127.0.0.1:port").</summary>
		public static void Map(string host, string target) => map[host] = target;
		public static void Clear() => map.Clear();

		internal static Uri Resolve(string url)
		{
			var uri = new Uri(url);
			if (!map.TryGetValue(uri.Host, out var target)) return null;
			// Every mapped request goes out as plain http to the target, even for an https url,
			// which Unity would send over TLS to the named host.
			return new Uri("http://" + target + uri.PathAndQuery);
		}

		internal static Task<(long code, byte[] body, string error)> Send(string url, string method, byte[] body, Dictionary<string, string> headers, int timeout)
		{
			var target = Resolve(url);
			if (target == null) return Task.FromResult((0L, (byte[])null, "Cannot resolve destination host"));
			var task = Task.Run(async () =>
			{
				try
				{
					var msg = new HttpRequestMessage(new HttpMethod(method), target);
					if (body != null)
					{
						msg.Content = new ByteArrayContent(body);
						if (headers.TryGetValue("Content-Type", out var ct)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
					}
					foreach (var h in headers.Where(h => h.Key != "Content-Type")) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
					// A timeout of 0 or less becomes 30 seconds here, while in Unity 0 means no
					// timeout.
					using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30)))
					{
						var resp = await client.SendAsync(msg, cts.Token);
						var bytes = await resp.Content.ReadAsByteArrayAsync();
						return ((long)resp.StatusCode, bytes, resp.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
					}
				}
				catch (Exception e) { return (0L, (byte[])null, e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"); }
			});
			lock (inFlight) inFlight.Add(task);
			return task;
		}

		internal static void WaitForRequests()
		{
			Task[] pending;
			lock (inFlight) { pending = inFlight.ToArray(); inFlight.Clear(); }
			Task.WaitAll(pending);
		}
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] payload;
		public byte[] data => payload;
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] received;
		public byte[] data => received;
		public string text => received == null ? null : Encoding.UTF8.GetString(received);
		public bool isDone => received != null;
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		Task<(long code, byte[] body, string error)> task;

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { Complete(); return task != null; } }
		public bool isNetworkError { get { Complete(); return task != null && responseCode == 0; } }
		public bool isHttpError { get { Complete(); return responseCode >= 400; } }

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Post(string uri, string postData) =>
			new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? ""))) { headers = { ["Content-Type"] = "application/x-www-form-urlencoded" } };

		public void SetRequestHeader(string name, string value) => headers[name] = value;
		public string GetRequestHeader(string name) => headers.TryGetValue(name, out var v) ? v : null;

		/// <summary>
		/// Calling this again sends a new request, where Unity throws once a request has been sent.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			task = HostMapping.Send(url, method, uploadHandler?.data, headers, timeout);
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			op.doneCheck = () => isDone;
			return op;
		}
		public UnityWebRequestAsyncOperation Send() => SendWebRequest();

		bool completed;
		/// <summary>
		/// Reading isDone, isNetworkError or isHttpError blocks until the reply arrives, so isDone
		/// is true as soon as a request is sent; Unity's properties never wait.
		/// </summary>
		void Complete()
		{
			if (task == null || completed) return;
			var result = task.Result;
			completed = true;
			responseCode = result.code;
			error = result.error;
			if (downloadHandler != null) downloadHandler.received = result.body ?? new byte[0];
		}

		/// <summary>
		/// Abort and Dispose do nothing here, while in Unity Abort stops the transfer and Dispose
		/// frees the request.
		/// </summary>
		public void Abort() { }
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Networking.UnityWebRequest request;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			request = new Networking.UnityWebRequest(url, postData == null ? "GET" : "POST", new Networking.DownloadHandlerBuffer(),
				postData == null ? null : new Networking.UploadHandlerRaw(postData));
			if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
			request.SendWebRequest();
		}

		public string url => request.url;
		public bool isDone => request.isDone;
		public override bool keepWaiting => !isDone;
		public string error => request.isNetworkError || request.isHttpError ? request.error : null;
		public string text => request.downloadHandler.text;
		public byte[] bytes => request.downloadHandler.data;
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				if (bytes != null && bytes.Length > 0) t.LoadImage(bytes);
				return t;
			}
		}
		public void Dispose() { }
	}
}
