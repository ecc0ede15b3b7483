// The tests' second player: another account on the server stand-in (made with CreateAccount), its
// web calls as plain JSON and its own web socket (the packets it receives kept by action).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public sealed class Peer : IDisposable
{
	public string Uid, SessionKey, Nick;
	readonly string m_base;
	ClientWebSocket m_ws;
	readonly List<JObject> m_received = new List<JObject>();

	public Peer(string baseUrl, string nick)
	{
		m_base = baseUrl;
		Nick = nick;
		// Uid and SessionKey are still unset when this first Call runs, so the request carries no
		// session; the random user id makes every Peer a separate account.
		JObject ack = Call("CreateAccount", new JObject { ["UserId"] = "peer-" + Guid.NewGuid().ToString("N"), ["Nick"] = nick });
		Uid = (string)ack["Uid"];
		SessionKey = (string)ack["SessionKey"];
	}

	public JObject Call(string action, JObject req)
	{
		req["Uid"] = Uid;
		req["SessionKey"] = SessionKey;
		using (HttpClient http = new HttpClient())
		{
			// The request blocks on Result, and the reply is AES-encrypted with SAWeb.AES_KEY, so
			// it is decrypted before it is parsed.
			string text = http.PostAsync(m_base + action, new StringContent(req.ToString())).Result.Content.ReadAsStringAsync().Result;
			return JObject.Parse(GCrypt.AES_decrypt(text, SAWeb.AES_KEY));
		}
	}

	public void Connect()
	{
		m_ws = new ClientWebSocket();
		m_ws.ConnectAsync(new Uri(m_base.Replace("http://", "ws://") + "ws"), CancellationToken.None).Wait();
		Task.Run(async () =>
		{
			byte[] buffer = new byte[65536];
			// The loop stops when the socket leaves Open, when a receive throws, or when a Close
			// frame arrives. Each receive result is parsed by itself as one JSON packet.
			while (WebSocketState.Open == m_ws.State)
			{
				WebSocketReceiveResult r;
				try { r = await m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None); } catch (Exception) { return; }
				if (WebSocketMessageType.Close == r.MessageType) return;
				JObject p = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count));
				// The receive task adds to the list while All reads it from the test thread, so
				// both lock m_received.
				lock (m_received) m_received.Add(p);
			}
		});
		// SocketLogin goes out after the receive loop has started, so the replies to it are
		// recorded.
		Send("SocketLogin", new JObject { ["Nick"] = Nick });
	}

	public void Send(string action, JObject body)
	{
		body["Uid"] = Uid;
		body["SessionKey"] = SessionKey;
		// Body is nested as a JSON string, not as an object, and All parses it back.
		string text = new JObject { ["Action"] = action, ["Body"] = body.ToString(Newtonsoft.Json.Formatting.None) }.ToString(Newtonsoft.Json.Formatting.None);
		m_ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	public List<JObject> All(string action)
	{
		List<JObject> list = new List<JObject>();
		lock (m_received)
		{
			foreach (JObject p in m_received)
			{
				// Only packets whose Action matches are kept, in arrival order, and each Body is
				// parsed into a new JObject. No match gives an empty list.
				if (action == (string)p["Action"]) list.Add(JObject.Parse((string)p["Body"]));
			}
		}
		return list;
	}

	public int Count(string action) { return All(action).Count; }

	public JObject Body(string action)
	{
		List<JObject> list = All(action);
		// This returns the oldest matching packet, or null when none has arrived yet.
		return 0 == list.Count ? null : list[0];
	}

	public void Dispose()
	{
		if (null != m_ws && WebSocketState.Open == m_ws.State)
		{
			// Closing waits at most two seconds, and any error while closing is ignored.
			try { m_ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(2000); } catch (Exception) { }
		}
	}
}
