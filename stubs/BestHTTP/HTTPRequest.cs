// Stand-in for BestHTTP (HTTPRequest): a request handed on to System.Net.Http.HttpClient on a background task, called back on the frame loop; hosts go through HTTPHostMap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// DisableCache only adds a no-cache request header in this stub, since nothing here keeps
	/// BestHTTP's local response cache for the flag to bypass, and the AddField overload that takes
	/// an Encoding ignores it, unlike BestHTTP.
	/// </summary>
	public class HTTPRequest
	{
		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public byte[] RawData { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public HTTPRequestStates State { get; internal set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }
		public TimeSpan Timeout { get; set; }
		public TimeSpan ConnectTimeout { get; set; }
		public object Tag { get; set; }
		public bool DisableCache { get; set; }
		public bool IsKeepAlive { get; set; }
		public bool IsCookiesEnabled { get; set; }
		public bool IsRedirected { get; private set; }
		public Uri RedirectUri { get; private set; }
		/// <summary>Redirects left to follow; the game also spends it as a retry budget.</summary>
		public int RedirectCount { get; set; }
		public int MaxRedirects { get; set; }
		public bool IsDone { get { return State >= HTTPRequestStates.Finished; } }
		public Uri CurrentUri { get { return IsRedirected ? RedirectUri : Uri; } }

		private readonly Dictionary<string, List<string>> m_Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		private CancellationTokenSource m_Cancel;
		private int m_Sequence;
		private int m_Player;

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
		public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
		public HTTPRequest(Uri uri, bool isKeepAlive, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { IsKeepAlive = isKeepAlive; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			State = HTTPRequestStates.Initial;
			Timeout = HTTPManager.RequestTimeout;
			ConnectTimeout = HTTPManager.ConnectTimeout;
			IsKeepAlive = HTTPManager.KeepAliveDefaultValue;
			IsCookiesEnabled = HTTPManager.IsCookiesEnabled;
			MaxRedirects = 10;
		}

		#region Headers and fields

		public void AddHeader(string name, string value)
		{
			List<string> list;
			if(false == m_Headers.TryGetValue(name, out list))
				m_Headers[name] = list = new List<string>();
			list.Add(value);
		}

		public void SetHeader(string name, string value)
		{
			m_Headers[name] = new List<string> { value };
		}

		public bool RemoveHeader(string name)
		{
			return m_Headers.Remove(name);
		}

		public bool HasHeader(string name)
		{
			return m_Headers.ContainsKey(name);
		}

		public string GetFirstHeaderValue(string name)
		{
			List<string> list;
			if(m_Headers.TryGetValue(name, out list) && 0 < list.Count)
				return list[0];
			return null;
		}

		public List<string> GetHeaderValues(string name)
		{
			List<string> list;
			return m_Headers.TryGetValue(name, out list) ? list : null;
		}

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			AddField(fieldName, value);
		}

		public void ClearForm()
		{
			m_Fields.Clear();
		}

		#endregion

		#region Send / Abort

		/// <summary>Starts the request (again, if it ran before) and returns it.</summary>
		public HTTPRequest Send()
		{
			HTTPManager.Setup();
			m_Player = FrameQueue.player;

			if(null != m_Cancel)
				m_Cancel.Cancel();
			CancellationTokenSource cancel = new CancellationTokenSource();
			m_Cancel = cancel;
			int seq = ++m_Sequence;
			if(HTTPRequestStates.Queued == State || HTTPRequestStates.Processing == State)
				Interlocked.Decrement(ref HTTPManager.s_Running); // the run it replaces never calls back

			State = HTTPRequestStates.Queued;
			Response = null;
			Exception = null;
			IsRedirected = false;
			RedirectUri = null;
			Interlocked.Increment(ref HTTPManager.s_Running);

			HttpRequestMessage message = null;
			try
			{
				message = BuildMessage(Uri);
			}
			catch(Exception e)
			{
				Finish(seq, HTTPRequestStates.Error, null, e);
				return this;
			}
			if(null == message)
			{
				Finish(seq, HTTPRequestStates.ConnectionTimedOut, null, new HttpRequestException(string.Format("host not reachable from this machine: {0}", Uri)));
				return this;
			}

			TimeSpan timeout = Timeout;
			Task.Run(() => Run(seq, message, timeout, cancel));
			return this;
		}

		public void Abort()
		{
			if(IsDone || null == m_Cancel)
				return;
			m_Cancel.Cancel();
			Finish(m_Sequence, HTTPRequestStates.Aborted, null, null);
		}

		#endregion

		private HttpRequestMessage BuildMessage(Uri uri)
		{
			Uri target = HTTPHostMap.Map(uri);
			if(null == target)
				return null;

			HttpRequestMessage message = new HttpRequestMessage(ToMethod(MethodType), target);
			HttpContent content = null;
			if(null != RawData)
			{
				content = new ByteArrayContent(RawData);
			}
			else if(0 < m_Fields.Count)
			{
				content = new FormUrlEncodedContent(m_Fields);
			}

			foreach(KeyValuePair<string, List<string>> header in m_Headers)
			{
				if(header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					if(null == content)
						content = new ByteArrayContent(Array.Empty<byte>());
					content.Headers.Remove(header.Key);
					content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			if(false == m_Headers.ContainsKey("User-Agent"))
				message.Headers.TryAddWithoutValidation("User-Agent", HTTPManager.UserAgent);
			if(DisableCache)
				message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
			message.Headers.ConnectionClose = false == IsKeepAlive;
			message.Content = content;
			return message;
		}

		private static HttpMethod ToMethod(HTTPMethods method)
		{
			switch(method)
			{
				case HTTPMethods.Head: return HttpMethod.Head;
				case HTTPMethods.Post: return HttpMethod.Post;
				case HTTPMethods.Put: return HttpMethod.Put;
				case HTTPMethods.Delete: return HttpMethod.Delete;
				case HTTPMethods.Patch: return HttpMethod.Patch;
				case HTTPMethods.Merge: return new HttpMethod("MERGE");
				case HTTPMethods.Options: return HttpMethod.Options;
				default: return HttpMethod.Get;
			}
		}

		private async Task Run(int seq, HttpRequestMessage message, TimeSpan timeout, CancellationTokenSource cancel)
		{
			if(seq == m_Sequence)
				State = HTTPRequestStates.Processing;
			CancellationTokenSource timer = new CancellationTokenSource();
			if(TimeSpan.Zero < timeout)
				timer.CancelAfter(timeout);
			CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token, timer.Token);
			HttpClient client = HTTPManager.GetClient();
			try
			{
				int redirects = 0;
				while(true)
				{
					using(HttpResponseMessage resp = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, linked.Token).ConfigureAwait(false))
					{
						int code = (int)resp.StatusCode;
						Uri location = resp.Headers.Location;
						if(code >= 300 && code < 400 && code != 304 && null != location && redirects < MaxRedirects)
						{
							++redirects;
							Uri next = location.IsAbsoluteUri ? location : new Uri(CurrentUri, location);
							IsRedirected = true;
							RedirectUri = next;
							HttpRequestMessage again = BuildMessage(next);
							if(null == again)
							{
								Finish(seq, HTTPRequestStates.ConnectionTimedOut, null, new HttpRequestException(string.Format("redirect to a host not reachable from this machine: {0}", next)));
								return;
							}
							if(code == 303 || ((code == 301 || code == 302) && MethodType == HTTPMethods.Post))
							{
								again.Method = HttpMethod.Get;
								again.Content = null;
							}
							message = again;
							continue;
						}

						byte[] data = await resp.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false);
						HTTPResponse response = new HTTPResponse(this, resp, data);
						Finish(seq, HTTPRequestStates.Finished, response, null);
						return;
					}
				}
			}
			catch(OperationCanceledException e)
			{
				if(cancel.IsCancellationRequested)
					Finish(seq, HTTPRequestStates.Aborted, null, null);
				else
					Finish(seq, HTTPRequestStates.TimedOut, null, e);
			}
			catch(HttpRequestException e)
			{
				Finish(seq, e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error, null, e);
			}
			catch(Exception e)
			{
				Finish(seq, HTTPRequestStates.Error, null, e);
			}
			finally
			{
				linked.Dispose();
				timer.Dispose();
			}
		}

		/// <summary>Sets the outcome and calls back on the frame loop; a stale run (resent or aborted) is dropped.</summary>
		private void Finish(int seq, HTTPRequestStates state, HTTPResponse response, Exception e)
		{
			FrameQueue.Post(() =>
			{
				if(seq != m_Sequence || IsDone)
					return;
				State = state;
				Response = response;
				Exception = e;
				Interlocked.Decrement(ref HTTPManager.s_Running);
				if(null != e && state != HTTPRequestStates.Aborted)
					Debug.LogWarning(string.Format("[BestHTTP] {0} {1}: {2} {3}", MethodType, Uri, state, e.Message));
				OnRequestFinishedDelegate callback = Callback;
				if(null != callback)
					callback(this, response);
			}, m_Player);
		}

		public override string ToString()
		{
			return string.Format("{0} {1} ({2})", MethodType, Uri, State);
		}
	}
}
