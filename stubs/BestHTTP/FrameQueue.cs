// Stand-in for BestHTTP (HTTPUpdateDelegator): a hidden MonoBehaviour that runs queued callbacks on the engine's frame loop; the VoxelBusters and GoogleMobileAds stand-ins use it too.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>Callbacks queued from any thread and run from the hidden runner's Update.</summary>
	public static class FrameQueue
	{
		private static readonly ConcurrentQueue<Action> s_Queue = new ConcurrentQueue<Action>();
		private static HTTPUpdateDelegator s_Runner;
		private static int s_Player;

		/// <summary>The player the callbacks belong to: a new one once the runner (and so the player that made it) is gone.</summary>
		public static int player { get { return s_Player; } }

		private static CancellationTokenSource s_PlayerGone = new CancellationTokenSource();

		/// <summary>Cancelled once the current player is gone (its sockets close with it).</summary>
		public static CancellationToken playerGone { get { return s_PlayerGone.Token; } }

		/// <summary>Queues an action for the next frame; from the main thread it also makes sure the runner exists.</summary>
		public static void Post(Action action, bool setup)
		{
			if(setup)
				Setup();
			if(null != action)
				s_Queue.Enqueue(action);
		}

		/// <summary>Queues an action made for that player (see player); dropped if that player is gone by then.</summary>
		public static void Post(Action action, int forPlayer)
		{
			if(null != action)
				s_Queue.Enqueue(() => { if(forPlayer == s_Player) action(); });
		}

		public static int Count { get { return s_Queue.Count; } }

		/// <summary>Makes sure the hidden runner exists (main thread only).</summary>
		public static void Setup()
		{
			if(null != s_Runner)
				return;
			GameObject go = new GameObject("[BestHTTP.HTTPUpdateDelegator]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<HTTPUpdateDelegator>();
		}

		internal static void RunnerGone(HTTPUpdateDelegator runner)
		{
			if(false == ReferenceEquals(s_Runner, runner))
				return;
			// The player is torn down (its last frame): what it queued, and what its requests and sockets answer later, is not run.
			s_Runner = null;
			Interlocked.Increment(ref s_Player);
			Action dropped;
			while(s_Queue.TryDequeue(out dropped)) { }
			Interlocked.Exchange(ref HTTPManager.s_Running, 0);
			CancellationTokenSource gone = Interlocked.Exchange(ref s_PlayerGone, new CancellationTokenSource());
			try { gone.Cancel(); } catch(Exception) { }
		}

		/// <summary>Runs what is queued now (what those actions queue waits for the next call).</summary>
		public static void Run()
		{
			Action action;
			int count = s_Queue.Count;
			while(0 < count-- && s_Queue.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	/// <summary>Hidden object that runs the stand-ins' callbacks each frame.</summary>
	public sealed class HTTPUpdateDelegator : MonoBehaviour
	{
		private void Update()
		{
			FrameQueue.Run();
		}

		private void OnDestroy()
		{
			FrameQueue.RunnerGone(this);
		}
	}
}
