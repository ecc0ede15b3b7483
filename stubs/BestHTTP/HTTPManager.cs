// Stand-in for BestHTTP (HTTPManager, HTTPMethods, HTTPRequestStates, OnRequestFinishedDelegate): settings, the shared HttpClient, and the queue of callbacks run on the engine's frame loop.
using System;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch,
		Merge,
		Options,
	}

	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut,
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public static class HTTPManager
	{
		public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
		public static bool IsCookiesEnabled = true;
		public static byte MaxConnectionPerServer = 4;
		public static bool KeepAliveDefaultValue = true;
		public static bool IsCachingDisabled = true;
		public static string UserAgent = "BestHTTP";

		private static HttpClient s_Client;
		private static TimeSpan s_ClientConnectTimeout;
		private static bool s_ClientCookies;
		private static readonly object s_Lock = new object();

		/// <summary>Requests started and not yet called back.</summary>
		public static int RunningRequests { get { return s_Running; } }
		internal static int s_Running;

		internal static HttpClient GetClient()
		{
			lock(s_Lock)
			{
				if(null == s_Client || s_ClientConnectTimeout != ConnectTimeout || s_ClientCookies != IsCookiesEnabled)
				{
					SocketsHttpHandler handler = new SocketsHttpHandler();
					handler.AllowAutoRedirect = false; // followed by the request, through the host map
					handler.UseCookies = IsCookiesEnabled;
					handler.ConnectTimeout = ConnectTimeout;
					handler.UseProxy = false;
					handler.MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer);
					s_Client = new HttpClient(handler, true);
					s_Client.Timeout = System.Threading.Timeout.InfiniteTimeSpan; // each request keeps its own
					s_ClientConnectTimeout = ConnectTimeout;
					s_ClientCookies = IsCookiesEnabled;
				}
				return s_Client;
			}
		}

		/// <summary>Queues an action for the frame loop (any thread).</summary>
		public static void EnqueueCallback(Action action)
		{
			FrameQueue.Post(action, false);
		}

		/// <summary>Makes sure the hidden runner exists (call from the main thread).</summary>
		internal static void Setup()
		{
			FrameQueue.Setup();
		}

		/// <summary>Runs the callbacks that are ready; the runner calls it each frame.</summary>
		public static void OnUpdate()
		{
			FrameQueue.Run();
		}

		public static HTTPRequest SendRequest(HTTPRequest request)
		{
			return request.Send();
		}

		public static HTTPRequest SendRequest(string url, OnRequestFinishedDelegate callback)
		{
			return new HTTPRequest(new Uri(url), HTTPMethods.Get, callback).Send();
		}

		public static HTTPRequest SendRequest(string url, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			return new HTTPRequest(new Uri(url), methodType, callback).Send();
		}
	}
}
