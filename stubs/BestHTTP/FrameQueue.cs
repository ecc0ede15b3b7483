// Stand-in for BestHTTP (HTTPUpdateDelegator): a hidden MonoBehaviour that runs queued callbacks on the engine's frame loop; the VoxelBusters and GoogleMobileAds stand-ins use it too.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>Callbacks queued from any thread and run from the hidden runner's Update.</summary>
	public static class FrameQueue
	{
		private static readonly ConcurrentQueue<Action> s_Queue = new ConcurrentQueue<Action>();
		private static HTTPUpdateDelegator s_Runner;

		/// <summary>Queues an action for the next frame; from the main thread it also makes sure the runner exists.</summary>
		public static void Post(Action action, bool setup)
		{
			if(setup)
				Setup();
			if(null != action)
				s_Queue.Enqueue(action);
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
			if(ReferenceEquals(s_Runner, runner))
				s_Runner = null;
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
