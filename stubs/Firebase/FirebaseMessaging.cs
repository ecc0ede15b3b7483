// Stand-in for Firebase (Messaging: FirebaseMessaging, TokenReceived, MessageReceived): no push service on this machine; a local token is handed to the first TokenReceived handler, and messages come only from SendLocal.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
	public class FirebaseMessage
	{
		public string From { get; set; }
		public string To { get; set; }
		public string MessageId { get; set; }
		public string MessageType { get; set; }
		public IDictionary<string, string> Data { get; set; }
		public bool NotificationOpened { get; set; }

		public FirebaseMessage()
		{
			Data = new Dictionary<string, string>();
		}
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
		public TokenReceivedEventArgs(string token) { Token = token; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; private set; }
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
	}

	public static class FirebaseMessaging
	{
		private static EventHandler<TokenReceivedEventArgs> s_TokenReceived;
		private static string s_Token;

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>Handlers get this machine's token on the next frame.</summary>
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				s_TokenReceived += value;
				if(null == s_Token)
					s_Token = "local-" + Guid.NewGuid().ToString("N");
				string token = s_Token;
				BestHTTP.FrameQueue.Post(() => value(null, new TokenReceivedEventArgs(token)), true);
			}
			remove { s_TokenReceived -= value; }
		}

		public static void Subscribe(string topic)
		{
			Debug.Log(string.Format("[Firebase] messaging: subscribe {0}", topic));
		}

		public static void Unsubscribe(string topic)
		{
			Debug.Log(string.Format("[Firebase] messaging: unsubscribe {0}", topic));
		}

		/// <summary>Delivers a message to the handlers on the next frame, as a push would.</summary>
		public static void SendLocal(FirebaseMessage message)
		{
			BestHTTP.FrameQueue.Post(() =>
			{
				if(null != MessageReceived)
					MessageReceived(null, new MessageReceivedEventArgs(message));
			}, true);
		}
	}
}
