// Stand-in for the game's web socket server: socket login, chat channels, whispers, party invites and notices (packets of src/WS/WSPacket.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SAServer
{
	/// <summary>
	/// Every packet is {"Action": name, "Body": json}. A socket must log in first (SocketLogin with the
	/// uid and session key of the web login). Chat goes to the other sockets of the sender's channel,
	/// a whisper to its target, party packets to the members they name.
	/// </summary>
	public class Relay
	{
		public const int DEFAULT_CHANNEL = 1;

		class Client
		{
			public WebSocket Socket;
			public string Uid;
			public string Nick;
			public int Channel;
			public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
		}

		readonly Game m_Game;
		readonly object m_Lock = new object();
		readonly List<Client> m_Clients = new List<Client>();
		// party owner uid -> members (owner included)
		readonly Dictionary<string, List<string>> m_Parties = new Dictionary<string, List<string>>();
		// invited uid -> (owner uid, map id)
		readonly Dictionary<string, Tuple<string, int>> m_Invites = new Dictionary<string, Tuple<string, int>>();

		public Relay(Game game)
		{
			m_Game = game;
		}

		public int Count { get { lock(m_Lock) return m_Clients.Count; } }

		public async Task Accept(HttpListenerContext ctx)
		{
			HttpListenerWebSocketContext wsc = await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false);
			Client c = new Client { Socket = wsc.WebSocket };
			lock(m_Lock)
				m_Clients.Add(c);
			try
			{
				byte[] buffer = new byte[16 * 1024];
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				while(WebSocketState.Open == c.Socket.State)
				{
					WebSocketReceiveResult r = await c.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
					if(WebSocketMessageType.Close == r.MessageType)
						break;
					ms.Write(buffer, 0, r.Count);
					if(false == r.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(ms.ToArray());
					ms.SetLength(0);
					try
					{
						Receive(c, text);
					}
					catch(Exception e)
					{
						Program.Log("ws {0}: {1}", c.Uid, e.Message);
					}
				}
				if(WebSocketState.CloseReceived == c.Socket.State)
					await c.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
			}
			catch(Exception)
			{
			}
			finally
			{
				lock(m_Lock)
					m_Clients.Remove(c);
				Program.Log("ws closed uid={0}", c.Uid);
				if(null != c.Uid)
					_LeaveParty(c.Uid);
			}
		}

		void Receive(Client c, string text)
		{
			JObject packet = JObject.Parse(text);
			string action = (string)packet["Action"];
			string bodyText = (string)packet["Body"];
			JObject body = string.IsNullOrEmpty(bodyText) ? new JObject() : JObject.Parse(bodyText);

			if("SocketLogin" == action)
			{
				Account a = m_Game.FindSession((string)body["Uid"], (string)body["SessionKey"]);
				if(null == a)
				{
					Send(c, "SocketLogin", new { Err = "invalid_session" });
					return;
				}
				lock(m_Lock)
				{
					c.Uid = a.Uid;
					c.Nick = string.IsNullOrEmpty(a.Nick) ? (string)body["Nick"] : a.Nick;
					c.Channel = DEFAULT_CHANNEL;
				}
				Program.Log("ws login uid={0} channel {1}", c.Uid, c.Channel);
				Send(c, "SocketLogin", new { Idx = c.Channel });
				return;
			}

			if(null == c.Uid)
			{
				Send(c, action, new { Err = "not_logged_in" });
				return;
			}
			Account me = m_Game.FindUid(c.Uid);
			if(null != me && false == string.IsNullOrEmpty(me.Nick))
				c.Nick = me.Nick;

			switch(action)
			{
				case "HeartBeat":
					Send(c, "HeartBeat", new { });
					break;

				case "ChannelMove":
					{
						int idx = (int?)body["Idx"] ?? -1;
						if(0 > idx)
						{
							Send(c, "ChannelMove", new { Err = "invalid_channel" });
							break;
						}
						c.Channel = idx;
						Send(c, "ChannelMove", new { });
					}
					break;

				case "SendMessage":
					{
						object msg = new { Uid = c.Uid, TargetUid = string.Empty, Nick = (string)body["Nick"] ?? c.Nick, Type = 0, Msg = (string)body["Msg"] ?? string.Empty };
						foreach(Client o in _Clients(o => o != c && o.Channel == c.Channel && false == _Blocks(o.Uid, c.Uid)))
							Send(o, "ChannelMsgRecv", msg);
					}
					break;

				case "WhisperMessage":
					{
						string target = (string)body["TargetUid"];
						List<Client> to = _Clients(o => o.Uid == target);
						if(0 == to.Count || _Blocks(target, c.Uid))
						{
							Send(c, "WhisperMessage", new { Err = "offline", TargetNick = (string)body["TargetNick"], TargetUid = target, Msg = (string)body["Msg"] });
							break;
						}
						object msg = new { Uid = c.Uid, TargetUid = target, Nick = c.Nick, Type = 3, Msg = (string)body["Msg"] ?? string.Empty };
						foreach(Client o in to)
							Send(o, "ChannelMsgRecv", msg);
						Send(c, "WhisperMessage", new { TargetNick = (string)body["TargetNick"], TargetUid = target, Msg = (string)body["Msg"] });
					}
					break;

				case "PartyInvite":
				case "PartyInviteRequest":
					{
						string target = (string)body["ReqUid"];
						int map = (int?)body["MapId"] ?? 0;
						List<Client> to = _Clients(o => o.Uid == target);
						if(0 == to.Count)
						{
							// Nobody to ask: the inviter hears a refusal at once.
							Send(c, "PartyInviteRejectRequest", new { ReqUid = target });
							break;
						}
						lock(m_Lock)
						{
							m_Invites[target] = Tuple.Create(c.Uid, map);
							if(false == m_Parties.ContainsKey(c.Uid))
								m_Parties[c.Uid] = new List<string> { c.Uid };
						}
						foreach(Client o in to)
							Send(o, "PartyInviteRequest", new { ReqUid = c.Uid, MapId = map });
					}
					break;

				case "PartyInviteAccept":
					{
						string owner = (string)body["ReqUid"];
						Tuple<string, int> invite;
						List<string> members = null;
						lock(m_Lock)
						{
							if(m_Invites.TryGetValue(c.Uid, out invite) && invite.Item1 == owner)
							{
								m_Invites.Remove(c.Uid);
								if(false == m_Parties.TryGetValue(owner, out members))
									m_Parties[owner] = members = new List<string> { owner };
								if(false == members.Contains(c.Uid))
									members.Add(c.Uid);
								members = new List<string>(members);
							}
						}
						if(null == members)
						{
							Send(c, "PartyInviteAccept", new { Err = "no_invite", ReqUid = owner });
							break;
						}
						_SendTo(owner, "PartyInviteAcceptNotify", new { ReqUid = c.Uid });
						foreach(string m in members)
							_SendTo(m, "PartyDataNotify", new { Members = members.ToArray() });
					}
					break;

				case "PartyInviteReject":
					{
						string owner = (string)body["ReqUid"];
						lock(m_Lock)
							m_Invites.Remove(c.Uid);
						_SendTo(owner, "PartyInviteRejectRequest", new { ReqUid = c.Uid });
					}
					break;

				case "PartyKickOut":
					{
						string target = (string)body["ReqUid"];
						List<string> members = null;
						lock(m_Lock)
						{
							if(m_Parties.TryGetValue(c.Uid, out members))
							{
								members.Remove(target);
								members = new List<string>(members);
							}
						}
						_SendTo(target, "PartyKickOutNotify", new { ReqUid = c.Uid });
						if(null != members)
						{
							foreach(string m in members)
								_SendTo(m, "PartyDataNotify", new { Members = members.ToArray() });
						}
					}
					break;

				case "PartyOut":
					{
						JArray arr = body["Members"] as JArray;
						List<string> named = null == arr ? new List<string>() : arr.Select(t => (string)t).ToList();
						List<string> left = _LeaveParty(c.Uid);
						foreach(string m in named.Union(left).Distinct())
						{
							if(m != c.Uid)
								_SendTo(m, "PartyOutNotify", new { ReqUid = c.Uid });
						}
					}
					break;

				case "GameMatch":
					GameMatch(c.Uid, body["Uids"]);
					break;

				default:
					Program.Log("ws {0}: unknown action {1}", c.Uid, action);
					break;
			}
		}

		/// <summary>A match asked for (on the socket, or by the client's WebRpc through Photon's web hook): the party is told the room to meet in (the owner's party key).</summary>
		public void GameMatch(string uid, JToken members)
		{
			string[] uids = members is JArray arr ? arr.Select(t => (string)t).ToArray() : new string[] { uid };
			string gameId = "game-" + uid + "-" + DateTime.Now.Ticks;
			foreach(string u in uids.Union(new string[] { uid }))
				_SendTo(u, "GameMatchNotify", new { GameId = gameId });
		}

		/// <summary>Photon's web hook GameMatch: the WebRpc's parameters {Uid, UserId, MapId, Uids, Count}; the answer {ResultCode, Message}.</summary>
		public string GameMatchHook(string body)
		{
			JObject req = JObject.Parse(body);
			string uid = (string)req["Uid"];
			if(string.IsNullOrEmpty(uid))
				return JsonConvert.SerializeObject(new { ResultCode = 1, Message = "no_uid" });
			GameMatch(uid, req["Uids"]);
			return JsonConvert.SerializeObject(new { ResultCode = 0, Message = string.Empty });
		}

		/// <summary>For the Photon stand-in's FindFriends: of {UserIds}, those online, i.e. logged in on a web socket ({Online}).</summary>
		public string FindFriends(string body)
		{
			JArray ids = JObject.Parse(body)["UserIds"] as JArray;
			HashSet<string> online = new HashSet<string>(_Clients(o => true).Select(o => o.Uid));
			return JsonConvert.SerializeObject(new { Online = null == ids ? new string[0] : ids.Select(t => (string)t).Where(online.Contains).ToArray() });
		}

		/// <summary>A notice from the web actions (mail, friends) to every socket of the uid.</summary>
		public void Notify(string uid, string action, object body)
		{
			_SendTo(uid, action, body);
		}

		List<string> _LeaveParty(string uid)
		{
			List<string> others = new List<string>();
			lock(m_Lock)
			{
				m_Invites.Remove(uid);
				List<string> members;
				if(m_Parties.TryGetValue(uid, out members))
				{
					// The owner leaves: the party ends.
					m_Parties.Remove(uid);
					others.AddRange(members.Where(m => m != uid));
				}
				foreach(KeyValuePair<string, List<string>> kv in m_Parties)
				{
					if(kv.Value.Remove(uid))
						others.AddRange(kv.Value);
				}
			}
			return others;
		}

		bool _Blocks(string uid, string other)
		{
			Account a = m_Game.FindUid(uid);
			return null != a && a.BlockList.Contains(other);
		}

		List<Client> _Clients(Func<Client, bool> match)
		{
			List<Client> all;
			lock(m_Lock)
				all = new List<Client>(m_Clients);
			return all.Where(o => null != o.Uid && match(o)).ToList();
		}

		void _SendTo(string uid, string action, object body)
		{
			if(string.IsNullOrEmpty(uid))
				return;
			foreach(Client o in _Clients(o => o.Uid == uid))
				Send(o, action, body);
		}

		void Send(Client c, string action, object body)
		{
			string text = JsonConvert.SerializeObject(new { Action = action, Body = JsonConvert.SerializeObject(body) });
			byte[] data = Encoding.UTF8.GetBytes(text);
			// One send at a time per socket, in call order.
			c.SendLock.Wait();
			try
			{
				if(WebSocketState.Open == c.Socket.State)
					c.Socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
			}
			catch(Exception)
			{
			}
			finally
			{
				c.SendLock.Release();
			}
		}
	}
}
