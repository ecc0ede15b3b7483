/*
 * Keeps one BestHTTP WebSocket to the lobby server and routes its traffic to the friend, party,
 * chat, mail and shop code. Connect replaces any earlier socket and wires its handlers; OnOpen
 * logs in, and _Send stamps the session fields on every request before wrapping it in the packet
 * envelope. OnMessage unwraps the envelope and _Recv dispatches on Action, updating
 * SAFriendManager, SAMailManager and the GUIManager screens. m_webSocket is the socket in use, and
 * callbacks from any other socket are ignored. A pending channel change is held in m_nReqChannel
 * until its reply arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BestHTTP.WebSocket;

using Newtonsoft.Json;

/// <summary>
/// 웹소켓 (채팅, 파티, 노티). Each packet is a WS.WebSocketPacket {Action, Body}: Action is the packet
/// class name (WS.*), Body its Req or Ack as JSON. The socket logs in with WS.SocketLogin when it
/// opens; connected is true from the login reply until it closes. A dropped socket is opened again
/// after RECONNECT_TIME unless Destroy was called or the web session is disconnected.
/// </summary>
public class SAWebSocketManager : GSingletonMono<SAWebSocketManager>
{
	public const float RECONNECT_TIME = 5f;

	private WebSocket m_webSocket = null;
	private string m_strURL = string.Empty;
	private bool m_IsLogin = false;
	/// <summary>
	/// This starts true, so _Reconnect does nothing before the first Connect.
	/// </summary>
	private bool m_IsDestroyed = true;
	/// <summary>
	/// The channel asked for by the last ChannelMove sent, or -1 when none is pending. The
	/// ChannelMove reply copies it into channelIndex and resets it.
	/// </summary>
	private int m_nReqChannel = -1;

	/// <summary>
	/// An open socket is not enough: connected also needs a successful SocketLogin reply.
	/// </summary>
	public bool connected { get { return null != m_webSocket && m_webSocket.IsOpen && m_IsLogin; } }

	// 채팅 채널
	public int channelIndex { get; private set; }

	// 파티 매칭으로 받은 포톤 방 이름
	public string roomName { get; private set; }

	public override void Awake()
	{
		base.Awake();
		// The room name starts empty rather than null.
		roomName = string.Empty;
	}

	public void Connect(string url)
	{
		// The old socket is closed and any pending reconnect cancelled first, so two sockets are
		// never open at once.
		_Close();

		m_strURL = url;
		m_IsDestroyed = false;
		CancelInvoke("_Reconnect");

		m_webSocket = new WebSocket(new Uri(url));
		m_webSocket.OnOpen = OnOpen;
		m_webSocket.OnMessage = OnMessage;
		m_webSocket.OnClosed = OnClosed;
		m_webSocket.OnError = OnError;
		m_webSocket.Open();
	}

	public void Destroy()
	{
		// The flag is set before closing so that any reconnect path seeing it stops, and the
		// cleared fields make the next Connect start fresh.
		m_IsDestroyed = true;
		CancelInvoke("_Reconnect");
		_Close();

		m_strURL = string.Empty;
		channelIndex = 0;
		roomName = string.Empty;
		m_nReqChannel = -1;
	}

	private void _Close()
	{
		m_IsLogin = false;
		if(null != m_webSocket)
		{
			// The field is cleared and the handlers removed before Close, so the closing socket's
			// OnClosed never reaches _OnLost and never schedules a reconnect.
			WebSocket ws = m_webSocket;
			m_webSocket = null;
			ws.OnOpen = null;
			ws.OnMessage = null;
			ws.OnClosed = null;
			ws.OnError = null;
			ws.Close();
		}
	}

	private void _Reconnect()
	{
		if(m_IsDestroyed || SAWeb.DISCONNECT || string.IsNullOrEmpty(m_strURL))
			return;

		Connect(m_strURL);
	}

	private void OnDestroy()
	{
		_Close();
	}

	//-------------------------------------------------------------------------
	// Send

	private bool _Send<T>(T req) where T : NetBase.ReqBase
	{
		// Returns false without a socket or before it opens. SendChangedChannel records its
		// request only when this returns true.
		if(null == m_webSocket || false == m_webSocket.IsOpen)
			return false;

		req.Uid = SAWeb.UID;
		req.SessionKey = SAWeb.SESSION_KEY;
		req.UserId = SAWeb.USERID;
		req.Action = req.GetURL();

		WS.WebSocketPacket packet = new WS.WebSocketPacket();
		packet.Action = req.GetURL();
		// The request is serialised to JSON and stored as a string in Body, then the whole packet
		// is serialised again, so Body travels as nested JSON text.
		packet.Body = JsonConvert.SerializeObject(req);
		m_webSocket.Send(JsonConvert.SerializeObject(packet));
		return true;
	}

	public void SendHeartBeat()
	{
		_Send(new WS.HeartBeat.Req());
	}

	public void SendChangedChannel(int index)
	{
		WS.ChannelMove.Req req = new WS.ChannelMove.Req();
		req.Idx = index;
		if(_Send(req))
			m_nReqChannel = index;
	}

	public void SendChatMessage(string nickName, string message)
	{
		WS.SendMessage.Req req = new WS.SendMessage.Req();
		req.Nick = nickName;
		req.Msg = message;
		_Send(req);
	}

	public void SendWhisperMessage(string uid, string nickName, string message)
	{
		WS.WhisperMessage.Req req = new WS.WhisperMessage.Req();
		req.TargetUid = uid;
		req.TargetNick = nickName;
		req.Msg = message;
		_Send(req);
	}

	// 파티 초대 (uid: 초대 받는 사람)
	public void SendPartyInvite(string uid, int mapID)
	{
		WS.PartyInvite.Req req = new WS.PartyInvite.Req();
		req.ReqUid = uid;
		req.MapId = mapID;
		_Send(req);
	}

	// 초대 수락 (uid: 초대한 사람)
	public void SendPartyInviteAccept(string uid)
	{
		WS.PartyInviteAccept.Req req = new WS.PartyInviteAccept.Req();
		req.ReqUid = uid;
		_Send(req);
	}

	// 초대 거절 (uid: 초대한 사람)
	public void SendPartyInviteReject(string uid)
	{
		WS.PartyInviteReject.Req req = new WS.PartyInviteReject.Req();
		req.ReqUid = uid;
		_Send(req);
	}

	// 파티원 강퇴 (uid: 강퇴 대상)
	public void SendPartyKickOut(string uid)
	{
		// The kicked member is removed locally first, so Members lists only the members who
		// remain.
		GSingletonMono<SAFriendManager>.Inst.RemoveTeam(uid);

		WS.PartyKickOut.Req req = new WS.PartyKickOut.Req();
		req.ReqUid = uid;
		req.Members = GSingletonMono<SAFriendManager>.Inst.GetTeamList().ToArray();
		_Send(req);
	}

	// 파티 나가기 (members: 나가기 전의 파티원)
	public void SendPartyOut(string[] members)
	{
		WS.PartyOut.Req req = new WS.PartyOut.Req();
		req.Members = members;
		_Send(req);
	}

	//-------------------------------------------------------------------------
	// Receive

	private void OnOpen(WebSocket ws)
	{
		WS.SocketLogin.Req req = new WS.SocketLogin.Req();
		req.Nick = GSingletonMono<SAUserManager>.Inst.nickName;
		req.MacAddr = SystemInfo.deviceUniqueIdentifier;
		// OS is 1 on iPhone and 0 on every other platform.
		req.OS = (RuntimePlatform.IPhonePlayer == Application.platform) ? 1 : 0;
		_Send(req);
	}

	private void OnClosed(WebSocket ws, UInt16 code, string message)
	{
		Debug.LogFormat("SAWebSocketManager closed {0} {1}", code, message);
		_OnLost(ws);
	}

	private void OnError(WebSocket ws, Exception ex)
	{
		Debug.LogWarningFormat("SAWebSocketManager error {0}", null == ex ? string.Empty : ex.Message);
		_OnLost(ws);
	}

	private void _OnLost(WebSocket ws)
	{
		// Callbacks from a socket that has already been replaced or closed are ignored.
		if(ws != m_webSocket)
			return;

		m_IsLogin = false;
		m_webSocket = null;

		// A reconnect is scheduled RECONNECT_TIME seconds later unless Destroy ran or the web
		// session is disconnected.
		if(false == m_IsDestroyed && false == SAWeb.DISCONNECT)
			Invoke("_Reconnect", RECONNECT_TIME);
	}

	private void OnMessage(WebSocket ws, string message)
	{
		WS.WebSocketPacket packet = null;
		try
		{
			packet = JsonConvert.DeserializeObject<WS.WebSocketPacket>(message);
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("SAWebSocketManager bad packet: {0}", e.Message);
			return;
		}

		if(null == packet || string.IsNullOrEmpty(packet.Action))
			return;

		try
		{
			// An empty Body becomes "{}", so _Body returns an object with default fields rather
			// than null. Any exception from a handler is logged, so one bad packet does not stop
			// later ones.
			_Recv(packet.Action, string.IsNullOrEmpty(packet.Body) ? "{}" : packet.Body);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}

	private static T _Body<T>(string body)
	{
		return JsonConvert.DeserializeObject<T>(body);
	}

	private void _Recv(string action, string body)
	{
		switch(action)
		{
			case "SocketLogin":
				{
					WS.SocketLogin.Ack ack = _Body<WS.SocketLogin.Ack>(body);
					// A refused login calls Destroy, which closes the socket and blocks any
					// reconnect.
					if(false == string.IsNullOrEmpty(ack.Err))
					{
						Debug.LogWarningFormat("SAWebSocketManager login refused: {0}", ack.Err);
						Destroy();
						return;
					}
					m_IsLogin = true;
					channelIndex = ack.Idx;
				}
				break;

			case "HeartBeat":
				break;

			case "ChannelMove":
				{
					WS.ChannelMove.Ack ack = _Body<WS.ChannelMove.Ack>(body);
					// Success counts only when a request is pending; any other reply shows the
					// channel error toast. The pending channel is cleared in both cases.
					if(string.IsNullOrEmpty(ack.Err) && 0 <= m_nReqChannel)
					{
						channelIndex = m_nReqChannel;
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().Reset();
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(string.Format(Localization.Get("TEXT_CHAT_NOW_CHANNEL"), channelIndex), false);
					}
					else
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CHAT_CHANNEL_ERROR"));
					}
					m_nReqChannel = -1;
				}
				break;

			case "ChannelMsgRecv":
				_RecvChat(_Body<WS.ChannelMsgRecv>(body));
				break;

			case "WhisperMessage":
				{
					WS.WhisperMessage.Ack ack = _Body<WS.WhisperMessage.Ack>(body);
					if(false == string.IsNullOrEmpty(ack.Err))
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(string.Format("[FF0000]{0}: {1}[-]", ack.TargetNick, ack.Err), false);
					}
				}
				break;

			// 파티 초대 받음
			case "PartyInvite":
			// Both action names are read as the same PartyInviteRequest.Ack type, and errors or an
			// empty sender are dropped.
			case "PartyInviteRequest":
				{
					WS.PartyInviteRequest.Ack ack = _Body<WS.PartyInviteRequest.Ack>(body);
					if(false == string.IsNullOrEmpty(ack.Err) || string.IsNullOrEmpty(ack.ReqUid))
						break;

					_RecvPartyInvite(ack.ReqUid, ack.MapId);
				}
				break;

			// 내 초대를 수락함
			case "PartyInviteAccept":
			case "PartyInviteAcceptNotify":
				{
					WS.PartyInviteAcceptNotify.Ack ack = _Body<WS.PartyInviteAcceptNotify.Ack>(body);
					// A notice about this user's own uid is ignored.
					if(false == string.IsNullOrEmpty(ack.Err) || string.IsNullOrEmpty(ack.ReqUid) || SAWeb.UID == ack.ReqUid)
						break;

					GSingletonMono<SAFriendManager>.Inst.AddTeam(ack.ReqUid);
					GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamInviteAccept(ack.ReqUid);
				}
				break;

			// 내 초대를 거절함
			case "PartyInviteReject":
			case "PartyInviteRejectRequest":
				{
					WS.PartyInviteRejectRequest.Ack ack = _Body<WS.PartyInviteRejectRequest.Ack>(body);
					if(false == string.IsNullOrEmpty(ack.Err) || string.IsNullOrEmpty(ack.ReqUid) || SAWeb.UID == ack.ReqUid)
						break;

					GSingletonMono<SAFriendManager>.Inst.RemoveTeam(ack.ReqUid);
					GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamInviteReject(ack.ReqUid);
				}
				break;

			// 파티원이 나감
			case "PartyOutNotify":
				{
					WS.PartyOutNotify.Ack ack = _Body<WS.PartyOutNotify.Ack>(body);
					if(string.IsNullOrEmpty(ack.ReqUid) || SAWeb.UID == ack.ReqUid)
						break;

					_RecvPartyOut(ack.ReqUid);
				}
				break;

			// 파티원 목록
			case "PartyDataNotify":
				{
					WS.PartyDataNotify.Ack ack = _Body<WS.PartyDataNotify.Ack>(body);
					if(null == ack.Members)
						break;

					// The list applies only if it includes this user. Local members missing from
					// it are removed, then every listed uid is added; for example, local [A, B]
					// and list [A, C, me] removes B.
					List<string> listMember = new List<string>(ack.Members);
					if(false == listMember.Contains(SAWeb.UID))
						break;

					List<string> listTeam = GSingletonMono<SAFriendManager>.Inst.GetTeamList();
					for(int i = 0; i < listTeam.Count; ++i)
					{
						if(false == listMember.Contains(listTeam[i]))
							GSingletonMono<SAFriendManager>.Inst.RemoveTeam(listTeam[i]);
					}
					for(int i = 0; i < listMember.Count; ++i)
						GSingletonMono<SAFriendManager>.Inst.AddTeam(listMember[i]);
				}
				break;

			// 강퇴 당함
			case "PartyKickOutNotify":
				{
					WS.PartyKickOutNotify.Ack ack = _Body<WS.PartyKickOutNotify.Ack>(body);
					// Only the fact that this notice arrived is used; its body is parsed but not
					// read.
					_LeaveParty();
				}
				break;

			// Replies to this client's own party requests need no handling.
			case "PartyKickOut":
			case "PartyOut":
			case "PartyCreate":
				break;

			// 매칭된 방
			case "GameMatch":
			case "GameMatchNotify":
				{
					WS.GameMatchNotify.Ack ack = _Body<WS.GameMatchNotify.Ack>(body);
					_RecvGameMatch(ack.Err, ack.GameId);
				}
				break;

			case "MailNotify":
				{
					WS.MailNotify.Ack ack = _Body<WS.MailNotify.Ack>(body);
					if(null == ack.Mail || null == ack.Mail.Item || string.IsNullOrEmpty(ack.MailIdx))
						break;

					GSingletonMono<SAMailManager>.Inst.Add(ack.MailIdx, ack.Mail.Id, (NetBase.E_ITEM)ack.Mail.Item.Type, 1, 1, ack.Mail.Item.Id, ack.Mail.Item.Amount, GValueParse.DateParse(ack.Mail.Tm));

					// The mail list is rebuilt only while the mail screen is showing, but the
					// lobby notice count is updated either way.
					if(GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().isShow)
						GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);
				}
				break;

			// 친구 요청 받음
			case "FriendRequestNotify":
				{
					WS.FriendRequestNotify.Ack ack = _Body<WS.FriendRequestNotify.Ack>(body);
					SAFriendManager friendManager = GSingletonMono<SAFriendManager>.Inst;
					if(string.IsNullOrEmpty(ack.FriendUid) || friendManager.ContainsList(friendManager.listBlock, ack.FriendUid))
						break;

					friendManager.AddList(friendManager.listResponse, ack.FriendUid);
					// As the login's FriendList does: the request time, the summary asked for anew.
					friendManager.AddData(ack.FriendUid, ack.Nick, -1, 0, ack.Tm, GDateTime.Now);
					friendManager.FindData(ack.FriendUid);
					_UpdateFriend(SAUIFriendItem.E_TYPE.Response);
				}
				break;

			// 내 친구 요청을 수락함
			case "FriendAllowNotify":
				{
					WS.FriendAllowNotify.Ack ack = _Body<WS.FriendAllowNotify.Ack>(body);
					SAFriendManager friendManager = GSingletonMono<SAFriendManager>.Inst;
					if(string.IsNullOrEmpty(ack.FriendUid))
						break;

					// The accepted request is moved out of the Request tab, and the friend's
					// summary is fetched through FindData.
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Request, ack.FriendUid);
					friendManager.AddList(friendManager.listFriend, ack.FriendUid);
					friendManager.FindData(ack.FriendUid);
					_UpdateFriend(SAUIFriendItem.E_TYPE.Friend);
				}
				break;

			// 친구 삭제됨
			case "FriendDeleteNotify":
				{
					WS.FriendDeleteNotify.Ack ack = _Body<WS.FriendDeleteNotify.Ack>(body);
					SAFriendManager friendManager = GSingletonMono<SAFriendManager>.Inst;
					if(string.IsNullOrEmpty(ack.FriendUid))
						break;

					// Also a request refused or cancelled by the other side: the screen's RemoveItem takes the uid
					// off the list and its row off the tab, and recounts the tab shown.
					friendManager.RemoveList(friendManager.listFriend, ack.FriendUid);
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Response, ack.FriendUid);
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Request, ack.FriendUid);
					_UpdateFriend(SAUIFriendItem.E_TYPE.Friend);
				}
				break;

			case "DailyReset":
				{
					WS.DailyReset.Ack ack = _Body<WS.DailyReset.Ack>(body);
					if(null == ack.Goods)
						break;

					GSingletonMono<SAUserManager>.Inst.SetShopPiece(ack.Goods);
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdateList();
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Shop);
				}
				break;

			default:
				// Unknown actions are only logged.
				Debug.LogFormat("SAWebSocketManager: {0} {1}", action, body);
				break;
		}
	}

	// Type 0:기본채팅, 1:알림채팅, 2:결과차트, 3:귓속말
	private void _RecvChat(WS.ChannelMsgRecv msg)
	{
		if(null == msg)
			return;

		SAFriendManager friendManager = GSingletonMono<SAFriendManager>.Inst;
		// Messages from blocked users are dropped before any type is handled.
		if(false == string.IsNullOrEmpty(msg.Uid) && friendManager.ContainsList(friendManager.listBlock, msg.Uid))
			return;

		SAUILobbyChat uiChat = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>();
		switch(msg.Type)
		{
			case 0:
				// 내 메시지는 보낼 때 이미 표시했다
				if(SAWeb.UID == msg.Uid)
					return;
				uiChat.AddMessage(msg.Uid, msg.Nick, msg.Msg, "FFFFFF", uiChat.useChatNotice);
				break;
			case 3:
				if(SAWeb.UID == msg.Uid)
					return;
				// Whispers are shown like normal chat but in a different colour, and this user's
				// own whispers are skipped too.
				uiChat.AddMessage(msg.Uid, msg.Nick, msg.Msg, "FF00FFFF", uiChat.useChatNotice);
				break;
			case 1:
				// A notice shows Msg, or the Nick when Msg is empty.
				uiChat.AddMessage(string.Format("[FFFF00]{0}[-]", string.IsNullOrEmpty(msg.Msg) ? msg.Nick : msg.Msg), uiChat.useChatNotice);
				break;
			default:
				// Result charts and unknown types are shown as raw text with the notice flag off.
				uiChat.AddMessage(msg.Msg, false);
				break;
		}
	}

	private void _RecvPartyInvite(string ownerID, int mapID)
	{
		SAUITeamMakeInvite uiInvite = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>();

		// 이미 초대 중이거나, 파티에 있거나, 매칭 중이면 거절
		bool busy = uiInvite.isShow
			|| 2 <= GSingletonMono<SAFriendManager>.Inst.teamCount
			|| GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow
			|| 0 != GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime
			|| GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, ownerID);
		// A busy user answers with an automatic reject, so the inviter gets a reply without any
		// popup appearing.
		if(busy)
		{
			SendPartyInviteReject(ownerID);
			return;
		}

		uiInvite.ownerID = ownerID;
		uiInvite.mapID = mapID;
		uiInvite.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
	}

	private void _RecvPartyOut(string uid)
	{
		SAFriendManager friendManager = GSingletonMono<SAFriendManager>.Inst;

		// 파티장이 나가면 파티가 깨진다
		if(uid == friendManager.teamOwnerID)
		{
			_LeaveParty();
			return;
		}

		friendManager.RemoveTeam(uid);
		GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamOut(uid);
	}

	private void _LeaveParty()
	{
		SAUITeamMakePopup uiPopup = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>();
		// In a room the popup's exit path leaves it; with only the popup open, its leave callback
		// runs; with no popup, the team is simply destroyed.
		if(uiPopup.isShow && GSingletonPun<GPhotonManager>.Inst.inRoom)
		{
			uiPopup.OnClickExit();
		}
		else if(uiPopup.isShow)
		{
			// no room yet: the waiting popup closes and the team goes, as on its exit
			uiPopup.OnPhotonLeaveRoomCB();
		}
		else
		{
			GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
		}
	}

	private void _RecvGameMatch(string err, string gameId)
	{
		if(false == string.IsNullOrEmpty(err) || string.IsNullOrEmpty(gameId))
		{
			// 아직 방이 없으면 파티장(또는 혼자)이 다시 요청한다
			string owner = GSingletonMono<SAFriendManager>.Inst.teamOwnerID;
			// The retry uses SendReqGameMatch(false) and is sent only when there is no party owner
			// or this user is the owner, so members do not send duplicates.
			if(string.IsNullOrEmpty(owner) || SAWeb.UID == owner)
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().SendReqGameMatch(false);
			return;
		}

		// The room name is stored even when already in a room, and in that case nothing more
		// happens.
		roomName = gameId;

		if(GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		SAUITeamMakePopup uiPopup = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>();
		// The wait popup is shown before the join, and the popup's OnPhotonJoinCB handles the
		// result using the map's player limit and time limit.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);
		// The first of the party to arrive makes the room the server named.
		GSingletonPun<GPhotonManager>.Inst.JoinOrCreateRoom(roomName, GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value, uiPopup.OnPhotonJoinCB, uiPopup.roomProperties, true, GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value, 0f);
	}

	private void _UpdateFriend(SAUIFriendItem.E_TYPE eType)
	{
		// The friend flag is set for the item counter before the lobby notice count is recomputed.
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Friend;
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Friend);

		SAUIFriend uiFriend = GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>();
		// The list and the received-request count are refreshed only while the friend screen is
		// showing.
		if(uiFriend.isShow)
		{
			uiFriend.UpdateList(eType);
			uiFriend.UpdateRecvFriendCount();
		}
	}
}
