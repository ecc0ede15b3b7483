/*
 * Runs the matchmaking wait popup for a Photon room, from the join result until the match-setting
 * phase starts. OnPhotonJoinCB is the callback handed to JoinRoom and CreateRoom, both here on
 * retry and by SAUITeamWait. On success it reads the room's map, shows the popup and instantiates
 * the network object. While shown, Update counts players and the waiting time, and once enough
 * players are present it calls _UpdateMatchSettingEnter, which raises a cached deadline event and
 * sets the room state. The exit button and join failures both end in OnPhotonLeaveRoomCB, which
 * tears down the team and play state.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ZeroFormatter;

public class SAUITeamMakePopup : GUIBase
{
	public UILabel uiLabelModeName;
	public TweenAlpha tweenAlpha;
	public TweenPosition tweenPos;
	public UISprite uiSpriteExit;
	public UILabel uiLabelTime;
	public UILabel uiLabelJoinCount;
	public UILocalize uiLocalizeModeName;
	/// <summary>
	/// Current map id; 0 means no map, and the setter then skips the name and CSV lookup.
	/// </summary>
	private int m_nMapID;
	/// <summary>
	/// m_fTime adds up unscaled seconds since Show; m_nTime is its whole-second part, used to
	/// redraw the clock once per second and reported to analytics.
	/// </summary>
	private float m_fTime;
	private int m_nTime;
	/// <summary>
	/// One Hashtable reused for every read of roomProperties, so all callers get the same object
	/// with the keys rewritten.
	/// </summary>
	private Hashtable m_roomProperties;
	public override bool isShowList
	{
		get { return false; }
	}
	public int mapID
	{
		get { return m_nMapID; }
		set
		{
			// Only a changed id reloads the localization key and the SAPlayManager CSV row.
			// Setting 0 stores it but leaves the previous name and csvMap in place.
			if (m_nMapID != value)
			{
				m_nMapID = value;
				if (m_nMapID != 0)
				{
					uiLocalizeModeName.setKey = SACSVMap.GetMapNameID(value);
					GSingletonMono<SAPlayManager>.Inst.csvMap = GSingleton<SACSVManager>.Inst.map.GetData(value);
				}
			}
		}
	}
	/// <summary>
	/// Each read refreshes MapId and AG (arena grade). When a web server URL is configured, it also
	/// stores the team UIDs as a JSON array under "Team".
	/// </summary>
	public Hashtable roomProperties
	{
		get
		{
			if (m_roomProperties == null)
			{
				m_roomProperties = new Hashtable();
			}
			m_roomProperties["MapId"] = mapID;
			m_roomProperties["AG"] = GSingletonMono<SAUserManager>.Inst.arenaGrade;
			if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
			{
				List<string> list = GSingletonMono<SAFriendManager>.Inst.GetTeamList();
				// A one-member team (playing solo) is serialized as an empty array "[]" rather
				// than a list holding only the local user.
				if (list.Count == 1)
				{
					list.Clear();
				}
				m_roomProperties["Team"] = JsonConvert.SerializeObject(list);
			}
			return m_roomProperties;
		}
	}
	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			// Routes Photon's leave notification to OnPhotonLeaveRoomCB while this popup is open.
			GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;
			if (GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().isShow)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().OnClickCancel();
			}
			// Each tween is set forward and reset, so the opening animation replays from its start
			// every time the popup opens.
			tweenAlpha.PlayForward();
			tweenAlpha.ResetToBeginning();
			tweenPos.PlayForward();
			tweenPos.ResetToBeginning();
			uiSpriteExit.grayscale = 0f;
			m_fTime = 0f;
			// Runs one Update right away, so the count and clock labels are filled in the same
			// frame the popup opens.
			Update();
		}
		else
		{
			tweenAlpha.PlayReverse();
			tweenAlpha.ResetToBeginning();
			tweenPos.PlayReverse();
			tweenPos.ResetToBeginning();
		}
		return true;
	}
	private void Update()
	{
		if (GSingletonPun<GPhotonManager>.Inst.inRoom)
		{
			// While no join begin time is known, raises event 1 carrying the server timestamp,
			// cached globally so later joiners receive it. Player counting waits until that time
			// is non-zero.
			if (GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime == 0)
			{
				GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent(1, GSingletonPun<GPhotonManager>.Inst.serverTimestamp.ToString(), EventCaching.AddToRoomCacheGlobal, true, true, null);
			}
			else
			{
				// Shows whichever is larger, the party size or the room's humans plus AI. For
				// example, a team of 2 in a room with 3 players and 1 AI gives max(2, 4) = 4.
				int num = UnityEngine.Mathf.Max(GSingletonMono<SAFriendManager>.Inst.teamCount, GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length + GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.Count);

				SetPlayerCount(num);
				// Blackout and Antenna maps using JoinWait enter match setting early, once
				// matching is complete and the count reaches minUser. Other cases depend only on
				// the check in SetPlayerCount.
				switch (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
				{
				case SACSVMap.E_TYPE.Blackout:
					if (GSingletonMono<SAPlayManager>.Inst.matchingComlete && GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait && GSingletonMono<SAPlayManager>.Inst.csvMap.minUser.value <= num)
					{
						_UpdateMatchSettingEnter();
					}
					break;
				case SACSVMap.E_TYPE.Antenna:
					if (GSingletonMono<SAPlayManager>.Inst.matchingComlete && GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait && GSingletonMono<SAPlayManager>.Inst.csvMap.minUser.value <= num)
					{
						_UpdateMatchSettingEnter();
					}
					break;
				}
				// Once a match-setting time exists, the popup closes itself.
				if (GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime != 0)
				{
					Show(false, E_POPUP_TYPE.Total);
				}
			}
		}
		else if (!GSingletonPun<GPhotonManager>.Inst.isRejoinRoom)
		{
			SetPlayerCount(GSingletonMono<SAFriendManager>.Inst.teamCount);
		}
		m_fTime += UnityEngine.Time.unscaledDeltaTime;
		// The label changes only when a new whole second begins; for example, m_nTime 75 shows
		// "01:15".
		if (m_nTime != (int)m_fTime)
		{
			m_nTime = (int)m_fTime;
			int num = m_nTime / 60;
			int num2 = m_nTime % 60;
			uiLabelTime.text = string.Format("{0:D2}:{1:D2}", num, num2);
			// Exit stays grayed until MATCH_CANCEL_ENABLE_TIME seconds have passed. OnClickExit
			// ignores clicks while grayscale is 1.
			if ((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_CANCEL_ENABLE_TIME) <= m_nTime)
			{
				uiSpriteExit.grayscale = 0f;
			}
			else
			{
				uiSpriteExit.grayscale = 1f;
			}
		}
	}
	public void SetPlayerCount(int count)
	{
		// Zero shows an empty label instead of a "0 users" text.
		if (count == 0)
		{
			uiLabelJoinCount.text = string.Empty;
		}
		else
		{
			uiLabelJoinCount.text = string.Format(Localization.Get("TEXT_MATCH_USER_COUNT"), count);
		}
		// In a room, match-setting entry starts in any of three cases: no web server URL is
		// configured, the map's join type is Join, or it is JoinWait and the count has reached
		// maxUser (e.g. maxUser 8, count 8).
		if (GSingletonPun<GPhotonManager>.Inst.inRoom && (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL) || 
			GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.Join || 
			(GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait && 
			GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value <= count)))
		{
			_UpdateMatchSettingEnter();
		}
	}
	private void _UpdateMatchSettingEnter()
	{
		// Runs at most once per match, because it is blocked once matchSettingEnterTime is set. It
		// also needs a non-zero server timestamp.
		if (GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime == 0 && GSingletonPun<GPhotonManager>.Inst.serverTimestamp != 0)
		{
			int num = 0;
			switch (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				// The deadline is the server timestamp in milliseconds plus the configured seconds
				// times 1000. For example, 500000 + 10 * 1000 = 510000. Other map types send 0.
				num = GSingletonPun<GPhotonManager>.Inst.serverTimestamp + (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SETTING_ENTER_TIME) * 1000;
				break;
			case SACSVMap.E_TYPE.Antenna:
				num = GSingletonPun<GPhotonManager>.Inst.serverTimestamp + (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_TIME_SETTING_ENTER_WAIT) * 1000;
				break;
			}
			// Event 2 is cached globally, so late joiners also get the deadline. The room state
			// changes only when the send succeeds.
			if (GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent(2, num.ToString(), EventCaching.AddToRoomCacheGlobal, true, true, null))
			{
				GSingletonPun<GPhotonManager>.Inst.SetRoomProperties("RS", SAProperties.E_ROOM_STATE.MatchSettingEnter, false);
				// Analytics are sent only by a solo player or by the team owner, so each team logs
				// its matching time once.
				if (GSingletonMono<SAFriendManager>.Inst.teamCount == 1 || (1 < GSingletonMono<SAFriendManager>.Inst.teamCount && string.Equals(GSingletonMono<SAFriendManager>.Inst.teamOwnerID, SAWeb.UID)))
				{
					SAAnalytics.MatchingTime(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value, GSingletonMono<SAUserManager>.Inst.winPoint, GDateTime.Now.ToUniversalTime(), m_nTime);
				}
			}
		}
	}
	public void OnClickExit()
	{
		// Ignored while disconnected or while the exit sprite is grayed, which is the cancel
		// cooldown or a leave already in progress.
		if (GSingletonPun<GPhotonManager>.Inst.connected && !UnityEngine.Mathf.Approximately(uiSpriteExit.grayscale, 1f))
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
			// If LeaveRoom returns false, teardown runs directly. Otherwise exit is grayed to
			// block repeat clicks until the leave callback arrives.
			if (!GSingletonPun<GPhotonManager>.Inst.LeaveRoom())
			{
				OnPhotonLeaveRoomCB();
			}
			else
			{
				uiSpriteExit.grayscale = 1f;
			}
			// Stops pending create and join coroutines, so a queued attempt cannot put the player
			// back into a room after leaving.
			GSingletonPun<GPhotonManager>.Inst.StopCoroutineCreateRoom();
			GSingletonPun<GPhotonManager>.Inst.StopCoroutineJoinRoom();
		}
	}
	public void OnEndTweenAnimation()
	{
		// Called when a tween finishes; the popup hides only after the closing (reverse) animation
		// ends.
		if (tweenPos.direction == AnimationOrTween.Direction.Reverse)
		{
			Show(false, E_POPUP_TYPE.Total);
		}
	}
	public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if (error)
		{
			if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
			{
				// codeAndMsg[0] holds the Photon error code as a short. With a web server, a
				// missing room or rejoiner triggers another join of the web-socket room name, with
				// this same callback, so it retries until another result comes back.
				if (codeAndMsg != null && ((short)codeAndMsg[0] == ErrorCode.GameDoesNotExist || (short)codeAndMsg[0] == ErrorCode.JoinFailedWithRejoinerNotFound))
				{
					GSingletonPun<GPhotonManager>.Inst.JoinRoom(GSingletonMono<SAWebSocketManager>.Inst.roomName, GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value, OnPhotonJoinCB, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
				}
				else
				{
					if (SAConfig.DEV && codeAndMsg != null)
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("{0} error={1}", Localization.Get("TEXT_CREATE_ROOM_FAILED"), codeAndMsg));
					}
					GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CREATE_ROOM_FAILED"));
					OnPhotonLeaveRoomCB();
				}
			}
			else if (codeAndMsg != null && (short)codeAndMsg[0] == ErrorCode.NoRandomMatchFound)
			{
				// Without a web server, a failed random match creates a new unnamed room, and its
				// result also comes back through this callback.
				GSingletonPun<GPhotonManager>.Inst.CreateRoom(string.Empty, GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value, OnPhotonJoinCB, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties, true, GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value, 0f);
			}
			else
			{
				if (SAConfig.DEV && codeAndMsg != null)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("{0} error={1}", Localization.Get("TEXT_CREATE_ROOM_FAILED"), codeAndMsg));
				}
				GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CREATE_ROOM_FAILED"));
				OnPhotonLeaveRoomCB();
			}
		}
		else
		{
			// On success the map comes from the room's MapId property, so joiners use the map the
			// creator set.
			mapID = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId");
			if (!isShow)
			{
				Show(true, E_POPUP_TYPE.Fixed);
			}
			SAActon.Log(SAActon.E_TYPE.JoinRoom);
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);
			GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/PhotonObject");
		}
	}
	public void OnPhotonLeaveRoomCB()
	{
		// Does nothing while disconnected or while rejoin is possible, which keeps team and play
		// state for the rejoin.
		if (!SAWeb.DISCONNECT && !GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
		{
			if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
			{
				List<string> list = GSingletonMono<SAFriendManager>.Inst.GetTeamList();
				// For a team of more than one member, a party-out notice is sent over the web
				// socket before the team is destroyed.
				if (1 < list.Count)
				{
					list.Remove(SAWeb.UID);
					GSingletonMono<SAWebSocketManager>.Inst.SendPartyOut(GSingletonMono<SAFriendManager>.Inst.GetTeamList().ToArray());
				}
			}
			GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
			GSingletonMono<SAPlayManager>.Inst.Destroy(false);
			// Starts the closing tweens; OnEndTweenAnimation then hides the popup when they
			// finish.
			tweenAlpha.PlayReverse();
			tweenPos.PlayReverse();
			if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.SettingRoom)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
			}
			GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(false, E_POPUP_TYPE.Total);
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);
		}
	}
}
