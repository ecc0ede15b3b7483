// Stand-in for BestHTTP (WebSocket.WebSocket): a web socket handed on to System.Net.WebSockets.ClientWebSocket on background tasks, its events run on the frame loop; hosts go through HTTPHostMap.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

	public enum WebSocketStates : byte
	{
		Connecting = 0,
		Open = 1,
		Closing = 2,
		Closed = 3,
		Unknown,
	}

	public enum WebSocketStausCodes : ushort
	{
		NormalClosure = 1000,
		GoingAway = 1001,
		ProtocolError = 1002,
		NoStatusCode = 1005,
		ClosedAbnormally = 1006,
	}

	public class WebSocket
	{
		public Uri Uri { get; private set; }
		public string Origin { get; private set; }
		public string Protocol { get; private set; }
		public WebSocketStates State { get; private set; }
		public bool IsOpen { get { return WebSocketStates.Open == State; } }
		public bool StartPingThread { get; set; }
		public int PingFrequency { get; set; }
		/// <summary>
		/// Never read in this stub. StartPingThread only sets ClientWebSocket's keep-alive interval
		/// from PingFrequency. BestHTTP instead sends its own pings and closes the socket when no
		/// message arrives within this time.
		/// </summary>
		public TimeSpan CloseAfterNoMesssage { get; set; }
		public TimeSpan ConnectTimeout { get; set; }
		public object Tag { get; set; }

		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketBinaryDelegate OnBinary;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;
		public OnWebSocketErrorDescriptionDelegate OnErrorDesc;

		private ClientWebSocket m_Socket;
		private CancellationTokenSource m_Cancel;
		private Channel<Outgoing> m_Send;
		private bool m_Ended;
		private int m_Player;
		private volatile Exception m_SendError;

		private struct Outgoing
		{
			public byte[] data;
			public WebSocketMessageType type;
			public bool close;
			public ushort code;
			public string reason;
		}

		public WebSocket(Uri uri) : this(uri, string.Empty, string.Empty) { }

		public WebSocket(Uri uri, string origin, string protocol)
		{
			Uri = uri;
			Origin = origin;
			Protocol = protocol;
			State = WebSocketStates.Unknown;
			PingFrequency = 1000;
			ConnectTimeout = HTTPManager.ConnectTimeout;
		}

		public void Open()
		{
			if(WebSocketStates.Connecting == State || WebSocketStates.Open == State)
				return;
			HTTPManager.Setup();
			m_Player = FrameQueue.player;
			State = WebSocketStates.Connecting;
			m_Ended = false;
			m_SendError = null;

			Uri target = HTTPHostMap.Map(Uri);
			if(null == target)
			{
				Fail(new WebSocketException(string.Format("host not reachable from this machine: {0}", Uri)));
				return;
			}
			if("http" == target.Scheme || "https" == target.Scheme)
				target = new UriBuilder(target) { Scheme = "http" == target.Scheme ? "ws" : "wss", Port = target.Port }.Uri;

			m_Socket = new ClientWebSocket();
			if(false == string.IsNullOrEmpty(Protocol))
				m_Socket.Options.AddSubProtocol(Protocol);
			if(false == string.IsNullOrEmpty(Origin))
				m_Socket.Options.SetRequestHeader("Origin", Origin);
			if(StartPingThread && 0 < PingFrequency)
				m_Socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
			m_Socket.Options.Proxy = null;
			m_Cancel = CancellationTokenSource.CreateLinkedTokenSource(FrameQueue.playerGone);	// closed with the player that opened it
			m_Send = Channel.CreateUnbounded<Outgoing>(new UnboundedChannelOptions { SingleReader = true });

			ClientWebSocket socket = m_Socket;
			CancellationTokenSource cancel = m_Cancel;
			Channel<Outgoing> send = m_Send;
			TimeSpan connectTimeout = ConnectTimeout;
			Task.Run(() => Run(socket, target, cancel, send, connectTimeout));
		}

		public void Send(string message)
		{
			if(null == message)
				return;
			Enqueue(new Outgoing { data = Encoding.UTF8.GetBytes(message), type = WebSocketMessageType.Text });
		}

		public void Send(byte[] buffer)
		{
			if(null == buffer)
				return;
			Enqueue(new Outgoing { data = (byte[])buffer.Clone(), type = WebSocketMessageType.Binary });
		}

		public void Send(byte[] buffer, ulong offset, ulong count)
		{
			if(null == buffer)
				return;
			byte[] part = new byte[count];
			Array.Copy(buffer, (long)offset, part, 0, (long)count);
			Enqueue(new Outgoing { data = part, type = WebSocketMessageType.Binary });
		}

		public void Close()
		{
			Close((ushort)WebSocketStausCodes.NormalClosure, "Bye!");
		}

		public void Close(UInt16 code, string message)
		{
			if(WebSocketStates.Closed == State || WebSocketStates.Unknown == State || WebSocketStates.Closing == State)
				return;
			if(WebSocketStates.Connecting == State)
			{
				// not open yet: stop connecting
				State = WebSocketStates.Closing;
				if(null != m_Cancel)
					m_Cancel.Cancel();
				return;
			}
			State = WebSocketStates.Closing;
			if(null != m_Send)
				m_Send.Writer.TryWrite(new Outgoing { close = true, code = code, reason = message });
		}

		private void Enqueue(Outgoing o)
		{
			if(WebSocketStates.Open != State || null == m_Send)
			{
				Debug.LogWarning(string.Format("[BestHTTP.WebSocket] send while not open: {0}", Uri));
				return;
			}
			m_Send.Writer.TryWrite(o);
		}

		private async Task Run(ClientWebSocket socket, Uri target, CancellationTokenSource cancel, Channel<Outgoing> send, TimeSpan connectTimeout)
		{
			try
			{
				using(CancellationTokenSource connectCancel = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token))
				{
					if(TimeSpan.Zero < connectTimeout)
						connectCancel.CancelAfter(connectTimeout);
					await socket.ConnectAsync(target, connectCancel.Token).ConfigureAwait(false);
				}
			}
			catch(Exception e)
			{
				if(cancel.IsCancellationRequested)
					Post(() => Ended((ushort)WebSocketStausCodes.NormalClosure, "Bye!"));
				else
					Fail(e);
				return;
			}

			Post(() =>
			{
				if(m_Ended || WebSocketStates.Connecting != State)
					return;
				State = WebSocketStates.Open;
				if(null != OnOpen)
					OnOpen(this);
			});

			Task sender = Task.Run(() => SendLoop(socket, cancel, send));
			try
			{
				byte[] buffer = new byte[16 * 1024];
				MemoryStream stream = new MemoryStream();
				while(true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token).ConfigureAwait(false);
					if(WebSocketMessageType.Close == result.MessageType)
					{
						ushort code = (ushort)(result.CloseStatus.HasValue ? (int)result.CloseStatus.Value : (int)WebSocketStausCodes.NoStatusCode);
						string reason = result.CloseStatusDescription ?? string.Empty;
						if(WebSocketState.CloseReceived == socket.State)
						{
							try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false); }
							catch(Exception) { }
						}
						send.Writer.TryComplete();
						Post(() => Ended(code, reason));
						return;
					}
					stream.Write(buffer, 0, result.Count);
					if(false == result.EndOfMessage)
						continue;
					byte[] data = stream.ToArray();
					stream.SetLength(0);
					if(WebSocketMessageType.Text == result.MessageType)
					{
						string text = Encoding.UTF8.GetString(data);
						Post(() =>
						{
							if(false == m_Ended && null != OnMessage)
								OnMessage(this, text);
						});
					}
					else
					{
						Post(() =>
						{
							if(false == m_Ended && null != OnBinary)
								OnBinary(this, data);
						});
					}
				}
			}
			catch(Exception e)
			{
				send.Writer.TryComplete();
				if(null != m_SendError)
					Fail(m_SendError);
				else if(cancel.IsCancellationRequested || WebSocketState.Closed == socket.State && WebSocketStates.Closing == State)
					Post(() => Ended((ushort)WebSocketStausCodes.NormalClosure, "Bye!"));
				else
					Fail(e);
			}
		}

		private async Task SendLoop(ClientWebSocket socket, CancellationTokenSource cancel, Channel<Outgoing> send)
		{
			try
			{
				while(await send.Reader.WaitToReadAsync(cancel.Token).ConfigureAwait(false))
				{
					Outgoing o;
					while(send.Reader.TryRead(out o))
					{
						if(o.close)
						{
							await socket.CloseOutputAsync((WebSocketCloseStatus)o.code, o.reason ?? string.Empty, cancel.Token).ConfigureAwait(false);
							// the receive loop ends when the server answers the close; give up after a while
							_ = Task.Delay(TimeSpan.FromSeconds(5)).ContinueWith(t => cancel.Cancel());
							return;
						}
						await socket.SendAsync(new ArraySegment<byte>(o.data), o.type, true, cancel.Token).ConfigureAwait(false);
					}
				}
			}
			catch(Exception e)
			{
				// the receive loop reports the failure
				if(false == cancel.IsCancellationRequested)
					m_SendError = e;
				try { cancel.Cancel(); } catch(Exception) { }
			}
		}

		private void Post(Action action)
		{
			FrameQueue.Post(action, m_Player);
		}

		private void Fail(Exception e)
		{
			Post(() =>
			{
				if(m_Ended)
					return;
				m_Ended = true;
				State = WebSocketStates.Closed;
				Debug.LogWarning(string.Format("[BestHTTP.WebSocket] {0}: {1}", Uri, e.Message));
				if(null != OnError)
					OnError(this, e);
				if(null != OnErrorDesc)
					OnErrorDesc(this, e.Message);
			});
		}

		private void Ended(ushort code, string reason)
		{
			if(m_Ended)
				return;
			m_Ended = true;
			State = WebSocketStates.Closed;
			if(null != OnClosed)
				OnClosed(this, code, reason);
		}
	}
}
