using System;
using UnityEngine;

/// <summary>
/// Hands the engine's error, assert and exception log messages (text and stack trace) to
/// callbackLog while enabled.
/// </summary>
public class GUnityLogCallback : GSingletonMono<GUnityLogCallback>
{
	public Action<string> callbackLog { get; set; }

	void OnEnable()
	{
		Application.logMessageReceived += OnLogMessageCB;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= OnLogMessageCB;
	}

	private void OnLogMessageCB(string condition, string stackTrace, LogType type)
	{
		if (LogType.Error != type && LogType.Assert != type && LogType.Exception != type)
			return;

		if (null != callbackLog)
		{
			callbackLog(string.Format("[{0}] {1}\n{2}", type, condition, stackTrace));
		}
	}
}
