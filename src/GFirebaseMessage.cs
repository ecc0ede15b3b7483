using System;
using UnityEngine;
using Firebase.Messaging;

/// <summary>
/// Push messages (Firebase Cloud Messaging). Once enabled it listens for the device token and for
/// incoming messages; the token is kept, and each message is logged and handed to
/// callbackMessage.
/// </summary>
public class GFirebaseMessage : GSingletonMono<GFirebaseMessage>
{
	private bool m_IsInit = false;
	private string m_strToken = null;

	public Action<FirebaseMessage> callbackMessage { get; set; }

	public string token
	{
		get { return m_strToken; }
	}

	void OnEnable()
	{
		if (false == m_IsInit)
		{
			m_IsInit = true;
			FirebaseMessaging.TokenReceived += OnTokenReceived;
			FirebaseMessaging.MessageReceived += OnMessageReceived;
		}
	}

	void OnDestroy()
	{
		if (m_IsInit)
		{
			m_IsInit = false;
			FirebaseMessaging.TokenReceived -= OnTokenReceived;
			FirebaseMessaging.MessageReceived -= OnMessageReceived;
		}
	}

	private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		m_strToken = token.Token;
	}

	private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		if (null == e || null == e.Message)
			return;

		Debug.Log(string.Format("[GFirebaseMessage] message from {0} ({1})", e.Message.From, e.Message.MessageId));
		if (null != callbackMessage)
		{
			callbackMessage(e.Message);
		}
	}
}
