// Stand-in for the Unity engine (Time): frame clock advanced by the frame loop (PlayerLoop.Step); real time is the sum of unscaled frame times, so runs repeat.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float s_timeScale = 1f;
		static float s_smooth;

		public static float time { get { return (float)s_time; } }
		internal static double s_time;	// kept in double, as the engine keeps its frame time (Time.timeAsDouble); time is it cast to float
		public static float deltaTime
		{
			get { return s_inFixed ? fixedDeltaTime : s_deltaTime; }
			private set { s_deltaTime = value; }
		}
		static float s_deltaTime;
		internal static bool s_inFixed;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
		public static float fixedTime { get; private set; }
		public static float fixedUnscaledTime { get { return fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float smoothDeltaTime { get { return s_smooth; } }
		public static int frameCount { get; private set; }
		public static int renderedFrameCount { get { return frameCount; } }
		public static int captureFramerate { get; set; }

		static float s_levelLoadTime;

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			if (dt < 0f)
				dt = 0f;
			frameCount++;
			realtimeSinceStartup += dt;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			float scaled = Math.Min(dt, maximumDeltaTime) * s_timeScale;
			deltaTime = scaled;
			s_time += scaled;
			fixedTime = time;
			s_smooth = frameCount <= 1 ? scaled : s_smooth + (scaled - s_smooth) * 0.2f;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = time;
		}

		internal static void ResetClock()
		{
			s_time = 0d;
			deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
			s_smooth = 0f;
			s_levelLoadTime = 0f;
			frameCount = 0;
			s_timeScale = 1f;
		}
	}
}
