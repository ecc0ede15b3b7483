// Stand-in for the Unity engine (Debug, LogType): logs to the console and raises Application.logMessageReceived(Threaded).
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		static readonly object s_lock = new object();

		/// <summary>Whether log lines are written to the console (env SA_QUIET=1 turns it off).</summary>
		public static bool consoleOutput = Environment.GetEnvironmentVariable("SA_QUIET") != "1";

		/// <summary>
		/// isDebugBuild is always true in this stub, while Unity returns false in a release build.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// The context object is ignored by every overload that takes one, while Unity uses it to
		/// link the message to that object in the editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args), null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, Format(format, args), null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }

		public static void LogException(Exception exception)
		{
			LogException(exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null)
				return;
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed", null);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, message, null);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Write(LogType.Assert, message, null);
		}

		/// <summary>
		/// DrawLine, DrawRay and Break do nothing in this stub, while Unity draws the lines in the
		/// Scene view and Break pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }

		static string Format(string format, object[] args)
		{
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format;
			}
		}

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (stackTrace == null)
				stackTrace = "";
			if (consoleOutput)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				lock (s_lock)
				{
					Console.Out.WriteLine(prefix + text);
					if (type == LogType.Exception && stackTrace.Length > 0)
						Console.Out.WriteLine(stackTrace);
				}
			}
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
