// Stand-in for Firebase (Analytics: FirebaseAnalytics, Parameter): each call goes to the log and is kept in a short list (Events) for tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public string Name { get; private set; }
		public object Value { get; private set; }

		public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
		public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
		public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}={1}", Name, Value);
		}
	}

	/// <summary>
	/// Unlike the Firebase SDK, nothing here is sent to Firebase or needs the Firebase app set up
	/// first. SetUserId and SetCurrentScreen only record and log their arguments.
	/// </summary>
	public static class FirebaseAnalytics
	{
		public const string ParameterAdNetworkClickID = "aclid";
		public const int MAX_EVENTS_KEPT = 256;

		/// <summary>The latest logged events, "name(param=value, ...)", oldest first.</summary>
		public static readonly List<string> Events = new List<string>();
		public static string UserId { get; private set; }
		public static string CurrentScreen { get; private set; }
		public static string CurrentScreenClass { get; private set; }

		public static void SetUserId(string userId)
		{
			UserId = userId;
			Debug.Log(string.Format("[Firebase] user id: {0}", userId));
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			CurrentScreen = screenName;
			CurrentScreenClass = screenClass;
			Debug.Log(string.Format("[Firebase] screen: {0} / {1}", screenName, screenClass));
		}

		public static void LogEvent(string name)
		{
			Log(name, new Parameter[0]);
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Log(name, new Parameter[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, string parameterName, long parameterValue)
		{
			Log(name, new Parameter[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, string parameterName, int parameterValue)
		{
			Log(name, new Parameter[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, string parameterName, double parameterValue)
		{
			Log(name, new Parameter[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Log(name, parameters ?? new Parameter[0]);
		}

		private static void Log(string name, Parameter[] parameters)
		{
			string text = string.Format("{0}({1})", name, string.Join(", ", Array.ConvertAll(parameters, p => null == p ? "null" : p.ToString())));
			lock(Events)
			{
				Events.Add(text);
				if(MAX_EVENTS_KEPT < Events.Count)
					Events.RemoveAt(0);
			}
			Debug.Log("[Firebase] event: " + text);
		}
	}
}
