using System;
using UnityEngine;

/// <summary>
/// Android run-time permissions, asked of the device through the game's Android SDK
/// (com.taltevik.unitysdk.PermissionUtil): _HasPermission(name) -> bool for each name, and
/// _RequestPermissions(names joined with ',') -> result text, handed to the callback on the
/// next frame.
/// </summary>
public class GPermissionManager : GSingletonMono<GPermissionManager>
{
	private const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.PermissionUtil";

	private Action<string> m_callback = null;
	private string m_strResult = null;
	private bool m_IsWait = false;

	/// <summary>
	/// True when every permission is granted.
	/// </summary>
	public bool HasPermission(string[] permissions)
	{
		if (null == permissions)
			return true;
		if (Application.platform != RuntimePlatform.Android)
			return true;

		for (int i = 0; i < permissions.Length; ++i)
		{
			if (false == _Call<bool>("_HasPermission", permissions[i]))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Asks for the permissions; callback gets the device's answer text on the next frame.
	/// </summary>
	public void RequestPermissions(string[] permissions, Action<string> callback)
	{
		string strResult = string.Empty;
		if (null != permissions && Application.platform == RuntimePlatform.Android)
		{
			strResult = _Call<string>("_RequestPermissions", string.Join(",", permissions)) ?? string.Empty;
		}

		m_callback = callback;
		m_strResult = strResult;
		m_IsWait = true;
	}

	private static T _Call<T>(string apiName, params object[] args)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
		{
			return jc.CallStatic<T>(apiName, args);
		}
	}

	void Update()
	{
		if (m_IsWait)
		{
			m_IsWait = false;
			Action<string> callback = m_callback;
			m_callback = null;
			if (null != callback)
			{
				callback(m_strResult);
			}
		}
	}
}
