// Stand-in for the Unity engine (WWW, WWWForm, UnityEngine.Networking.UnityWebRequest, HostMap): HTTP through HttpClient on a background task; HostMap (env SA_HOSTMAP) points the hosts the code names at this machine; WWW and UnityWebRequest refuse (as BestHTTP does) an address that does not then point at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Host map: "host[:port]" -> "127.0.0.1:port" (or a full "scheme://host:port"), read from env SA_HOSTMAP
	/// ("config.example=127.0.0.1:8080;cdn.example=127.0.0.1:8080"). A mapped https/wss address becomes http/ws
	/// unless the target names its scheme. Shared by every HTTP/web-socket stand-in.
	/// </summary>
	public static class HostMap
	{
		public static readonly Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static HostMap()
		{
			Parse(Environment.GetEnvironmentVariable("SA_HOSTMAP"));
		}

		/// <summary>Adds the "a=b;c=d" pairs to the map.</summary>
		public static void Parse(string spec)
		{
			if (string.IsNullOrEmpty(spec))
				return;
			foreach (string pair in spec.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq <= 0)
					continue;
				lock (map)
					map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
			}
		}

		public static void Set(string hostAndPort, string target)
		{
			lock (map)
				map[hostAndPort] = target;
		}

		public static string Map(string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				return url;
			return Map(uri);
		}

		public static string Map(Uri uri)
		{
			if (uri == null)
				return null;
			string target;
			lock (map)
			{
				if (!map.TryGetValue(uri.Host + ":" + uri.Port, out target) && !map.TryGetValue(uri.Host, out target))
					return uri.OriginalString;
			}
			string scheme = uri.Scheme;
			string authority = target;
			int sep = target.IndexOf("://", StringComparison.Ordinal);
			if (sep > 0)
			{
				scheme = target.Substring(0, sep);
				authority = target.Substring(sep + 3).TrimEnd('/');
			}
			else if (scheme == "https")
				scheme = "http";
			else if (scheme == "wss")
				scheme = "ws";
			if (authority.IndexOf(':') < 0)
				authority += ":" + uri.Port;
			return scheme + "://" + authority + uri.PathAndQuery + uri.Fragment;
		}

		public static Uri MapUri(Uri uri)
		{
			return new Uri(Map(uri));
		}
	}

	internal static class Http
	{
		internal static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		internal static string StatusLine(int code, string reason)
		{
			return code + " " + (reason ?? "");
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public WWWForm()
		{
			m_headers["Content-Type"] = "application/x-www-form-urlencoded";
		}

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>
		/// Binary data goes in as a Base64 text field of the URL-encoded body, unlike Unity, which
		/// switches the form to multipart/form-data once binary data is added.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0]));
		}

		/// <summary>
		/// fileName and mimeType are ignored in this stub, so the part carries no file name or type
		/// as it would in Unity.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = null)
		{
			AddBinaryData(fieldName, contents);
		}

		public Dictionary<string, string> headers
		{
			get { return m_headers; }
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> kv in m_fields)
				{
					if (sb.Length > 0)
						sb.Append('&');
					sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		string m_error;
		byte[] m_bytes;
		string m_text;
		float m_progress;
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, (byte[])null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, BestHTTP.HTTPHostMap.Map(url) ?? throw new HttpRequestException("host not reachable from this machine: " + url));
			}
			catch (Exception e)
			{
				m_error = e.Message;
				m_done = true;
				return;
			}
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> kv in headers)
				{
					if (req.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						req.Content.Headers.Remove(kv.Key);
						req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
					else
						req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
			}
			Task.Run(() => Fetch(req));
		}

		async Task Fetch(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage resp = await Http.client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
				{
					Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers)
						h[kv.Key.ToUpperInvariant()] = string.Join(",", kv.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers)
						h[kv.Key.ToUpperInvariant()] = string.Join(",", kv.Value);
					h["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					m_responseHeaders = h;
					long total = resp.Content.Headers.ContentLength ?? -1;
					using (Stream s = await resp.Content.ReadAsStreamAsync())
					using (MemoryStream ms = new MemoryStream())
					{
						byte[] buf = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buf, 0, buf.Length, m_cancel.Token)) > 0)
						{
							ms.Write(buf, 0, n);
							if (total > 0)
								m_progress = Math.Min(1f, ms.Length / (float)total);
						}
						m_bytes = ms.ToArray();
					}
					if (!resp.IsSuccessStatusCode)
						m_error = Http.StatusLine((int)resp.StatusCode, resp.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				m_error = e is OperationCanceledException ? "Aborted" : e.Message;
			}
			m_progress = 1f;
			m_done = true;
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : m_progress; } }
		/// <summary>
		/// Stays 0 until the request ends and then jumps to 1, unlike Unity, which reports how much
		/// of the body has been sent.
		/// </summary>
		public float uploadProgress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public Dictionary<string, string> responseHeaders { get { return m_responseHeaders; } }
		public int bytesDownloaded { get { return m_bytes == null ? 0 : m_bytes.Length; } }

		public byte[] bytes
		{
			get { return m_done ? (m_bytes ?? new byte[0]) : new byte[0]; }
		}

		public string text
		{
			get
			{
				if (!m_done)
					return "";
				if (m_text == null)
					m_text = m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes);
				return m_text;
			}
		}

		public AssetBundle assetBundle
		{
			get { return m_done && m_bytes != null ? AssetBundle.LoadFromMemory(m_bytes) : null; }
		}

		public Texture2D texture
		{
			// Ignores the downloaded bytes and asks Placeholders for an object keyed by the
			// address, unlike Unity, which decodes the received image data into the texture.
			get { return (Texture2D)Placeholders.Create(m_url, typeof(Texture2D)); }
		}

		public override bool keepWaiting
		{
			get { return !m_done; }
		}

		public void Dispose()
		{
			if (!m_done)
				m_cancel.Cancel();
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			return System.Web.HttpUtility.UrlEncode(s, e);
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : System.Web.HttpUtility.UrlDecode(s, Encoding.UTF8);
		}

		public static string UnEscapeURL(string s, Encoding e)
		{
			return s == null ? null : System.Web.HttpUtility.UrlDecode(s, e);
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_data;
		internal volatile bool m_done;

		public bool isDone { get { return m_done; } }
		public virtual byte[] data { get { return m_data; } }
		public virtual string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }

		internal virtual void Receive(byte[] bytes)
		{
			m_data = bytes;
		}

		public virtual void Dispose()
		{
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	/// <summary>
	/// The whole body is buffered in memory and written to the file in one go only after a
	/// successful response, unlike Unity, which writes to disk as data arrives; removeFileOnAbort
	/// is stored but nothing here reads it.
	/// </summary>
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string m_path;

		public DownloadHandlerFile(string path)
		{
			m_path = path;
		}

		public bool removeFileOnAbort { get; set; }

		public override byte[] data { get { return null; } }
		public override string text { get { return null; } }

		internal override void Receive(byte[] bytes)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(m_path));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(m_path, bytes);
		}
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_data;
		public byte[] data { get { return m_data; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_data = data;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequest m_request;

		public UnityWebRequest webRequest { get { return m_request; } }

		public override bool isDone { get { return m_request.isDone; } }
		public override float progress { get { return m_request.downloadProgress; } }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbDELETE = "DELETE";
		public const string kHttpVerbHEAD = "HEAD";

		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>();
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		bool m_sent;
		float m_progress;
		ulong m_downloaded;

		public UnityWebRequest() : this(null, kHttpVerbGET)
		{
		}

		public UnityWebRequest(string url) : this(url, kHttpVerbGET)
		{
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method ?? kHttpVerbGET;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		/// <summary>
		/// postData is sent as raw UTF-8 without escaping, unlike Unity, whose Post(string, string)
		/// URL-encodes the string before sending it.
		/// </summary>
		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData == null ? new byte[0] : formData.data));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.AbsoluteUri; } }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		/// <summary>
		/// chunkedTransfer is only stored; SendWebRequest never reads it, so it has no effect on
		/// how the body is sent, unlike Unity.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;

		public bool isDone { get { return m_done; } }
		public bool isNetworkError { get { return m_done && result == Result.ConnectionError; } }
		public bool isHttpError { get { return m_done && result == Result.ProtocolError; } }
		public Result result { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public float downloadProgress { get { return m_done ? 1f : (m_sent ? m_progress : -1f); } }
		public float uploadProgress { get { return m_done ? 1f : 0f; } }
		public ulong downloadedBytes { get { return m_downloaded; } }
		public ulong uploadedBytes { get { return m_done && uploadHandler != null && uploadHandler.data != null ? (ulong)uploadHandler.data.Length : 0; } }

		public void SetRequestHeader(string name, string value)
		{
			m_requestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string v;
			return m_requestHeaders.TryGetValue(name, out v) ? v : null;
		}

		public string GetResponseHeader(string name)
		{
			string v;
			return m_responseHeaders.TryGetValue(name, out v) ? v : null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return m_responseHeaders;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			op.m_request = this;
			// A second send returns a new operation over the same request and does nothing else,
			// unlike Unity, which throws InvalidOperationException when a request is sent twice.
			if (m_sent)
				return op;
			m_sent = true;
			result = Result.InProgress;
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(new HttpMethod(method), BestHTTP.HTTPHostMap.Map(url) ?? throw new HttpRequestException("host not reachable from this machine: " + url));
			}
			catch (Exception e)
			{
				Fail(e.Message);
				return op;
			}
			if (uploadHandler != null && uploadHandler.data != null)
			{
				req.Content = new ByteArrayContent(uploadHandler.data);
				if (uploadHandler.contentType != null)
					req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
			}
			foreach (KeyValuePair<string, string> kv in m_requestHeaders)
			{
				if (req.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					req.Content.Headers.Remove(kv.Key);
					req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
				else
					req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
			}
			if (timeout > 0)
				m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			Task.Run(() => Fetch(req));
			return op;
		}

		[Obsolete]
		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		void Fail(string message)
		{
			error = message;
			result = Result.ConnectionError;
			m_done = true;
		}

		async Task Fetch(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage resp = await Http.client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
				{
					Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers)
						h[kv.Key] = string.Join(",", kv.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers)
						h[kv.Key] = string.Join(",", kv.Value);
					m_responseHeaders = h;
					responseCode = (long)resp.StatusCode;
					long total = resp.Content.Headers.ContentLength ?? -1;
					byte[] body;
					using (Stream s = await resp.Content.ReadAsStreamAsync())
					using (MemoryStream ms = new MemoryStream())
					{
						byte[] buf = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buf, 0, buf.Length, m_cancel.Token)) > 0)
						{
							ms.Write(buf, 0, n);
							m_downloaded = (ulong)ms.Length;
							if (total > 0)
								m_progress = Math.Min(1f, ms.Length / (float)total);
						}
						body = ms.ToArray();
					}
					if (resp.IsSuccessStatusCode)
					{
						if (downloadHandler != null)
						{
							downloadHandler.Receive(body);
							downloadHandler.m_done = true;
						}
						result = Result.Success;
					}
					else
					{
						if (downloadHandler != null && !(downloadHandler is DownloadHandlerFile))
						{
							downloadHandler.Receive(body);
							downloadHandler.m_done = true;
						}
						error = "HTTP/1.1 " + Http.StatusLine((int)resp.StatusCode, resp.ReasonPhrase);
						result = Result.ProtocolError;
					}
				}
			}
			catch (OperationCanceledException)
			{
				error = timeout > 0 && !m_aborted ? "Request timeout" : "Request aborted";
				result = Result.ConnectionError;
			}
			catch (Exception e)
			{
				error = e.Message;
				result = Result.ConnectionError;
			}
			m_done = true;
		}

		bool m_aborted;

		public void Abort()
		{
			m_aborted = true;
			m_cancel.Cancel();
		}

		public void Dispose()
		{
			if (!m_done && m_sent)
				Abort();
			if (disposeDownloadHandlerOnDispose && downloadHandler != null)
				downloadHandler.Dispose();
			if (disposeUploadHandlerOnDispose && uploadHandler != null)
				uploadHandler.Dispose();
		}

		public static string EscapeURL(string s)
		{
			return WWW.EscapeURL(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WWW.UnEscapeURL(s);
		}
	}
}
