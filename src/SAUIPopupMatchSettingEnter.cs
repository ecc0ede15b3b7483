/*
 * Popup shown while a match waits to enter its setting stage. Every frame it turns the gap between
 * the server timestamp and SAPlayManager.matchSettingEnterTime into a countdown. Below one second
 * it returns to the lobby's SettingRoom menu, or on an Antenna map with more players than teams
 * keeps updating team indices and leaves the room once its timeout passes 10 seconds. A successful
 * Photon join starts a coroutine that waits for room timing data and then loads SceneLoading once
 * the enter time has passed and the players are ready or the wait has run out.
 */
using System.Collections;
using UnityEngine;

public class SAUIPopupMatchSettingEnter : GUIBase
{
	public UILabel uiLabelText;

	private float m_fLeftTime;
	private float m_fTimeout;
	private Coroutine m_coroutineReJoin;

	/// <summary>
	/// Milliseconds are turned into seconds: an end of 65000 and a server time of 60000 give 5.
	/// While the server timestamp is 0 the last stored value is returned unchanged.
	/// </summary>
	public float leftTime
	{
		get
		{
			int cntTime = GSingletonPun<GPhotonManager>.Inst.serverTimestamp;
			int endTime = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
			if (cntTime != 0)
				m_fLeftTime = (endTime - cntTime) / 1000.0f;
			return m_fLeftTime;
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShortcut>().isShow)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShortcut>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}

		if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().isShow)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

		GSingletonMono<SAUIManager>.Inst.Show(this, IsShow, ePopup);
		if (IsShow)
		{
			// Registers this popup to receive Photon join results while it is open.
			GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;
			m_fTimeout = 0f;
			// float.MinValue marks that no time has been read yet, so _UpdateTime does nothing
			// until a nonzero server timestamp arrives.
			m_fLeftTime = float.MinValue;
			_UpdateTime();
		}
		else
		{
			// Hiding stops any rejoin coroutine so it cannot load a scene after the popup is gone.
			_StopCoroutineReJoin();
		}
		return true;
	}

	private void _StopCoroutineReJoin()
	{
		if(null != m_coroutineReJoin)
		{
			StopCoroutine(m_coroutineReJoin);
			m_coroutineReJoin = null;
		}
	}

	private void _UpdateTime()
	{
		// Nothing updates until the local Photon player object exists and reports it is connected.
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || 
			!GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connectting)
			return;

		float fDelta = leftTime;
		if (Mathf.Approximately(m_fLeftTime, float.MinValue))
			return;
		if (1f <= fDelta)
		{
			// The countdown is rounded to whole seconds, so 2.4 seconds shows as 2.
			uiLabelText.text = string.Format("{0} {1}", Localization.Get("TEXT_MATCH_SETTING_ENTER"), Mathf.RoundToInt(fDelta));
		}
		else
		{
			uiLabelText.text = string.Format("{0}", Localization.Get("TEXT_MATCH_SETTING_ENTER"));
			// While a rejoin coroutine is running, the label still updates but no exit or timeout
			// step is taken.
			if (null == m_coroutineReJoin)
			{
				// With no web server URL set, the popup closes straight to the SettingRoom menu.
				if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
				{
					Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
					GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
				}
				else
				{
					GSingletonMono<SAPlayManager>.Inst.UpdateTeamIndex();
					SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
					switch (csvMap.type.value)
					{
						case SACSVMap.E_TYPE.Blackout:
							Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
							GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
							break;
						case SACSVMap.E_TYPE.Antenna:
							// Goes to SettingRoom once the room has no more players than
							// teamCount; otherwise each frame adds to the timeout and leaves the
							// room once it passes 10 seconds. Map types other than Blackout and
							// Antenna do nothing here.
							if(GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length <= GSingletonMono<SAPlayManager>.Inst.teamCount)
							{
								Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
								GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
							}
							else
							{
								m_fTimeout += Time.deltaTime;
								GSingletonMono<SAPlayManager>.Inst.UpdateTeamIndex();
								if (10.0f < m_fTimeout)
									GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
							}
							break;
					}
				}
			}
		}
	}

	void Update()
	{
		_UpdateTime();
	}

	/// <summary>
	/// Ignored while SAWeb.DISCONNECT is set; a failed join runs the leave room callback if one is
	/// set, and a successful one restarts the rejoin coroutine.
	/// </summary>
	public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if (SAWeb.DISCONNECT)
			return;

		if (error)
		{
			// couldn't join or create a room, so leave room
			if (null != GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom)
				GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom();
		}
		else
		{
			_StopCoroutineReJoin();
			m_coroutineReJoin = StartCoroutine(OnRejoinRoom());
		}
	}

	private IEnumerator OnRejoinRoom()
	{
		// The room state property "RS" selects which timestamp to wait for; other states skip the
		// wait.
		SAProperties.E_ROOM_STATE eRoomState = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS");
		switch (eRoomState)
		{
			case SAProperties.E_ROOM_STATE.MatchSettingEnter:
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
				// Waits frame by frame until the enter time has been received.
				while (0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
					yield return null;
				break;
			case SAProperties.E_ROOM_STATE.RoomUpdateTime:
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = false;
				while (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
					yield return null;
				break;
		}

		// Both timestamps are compared as unsigned values; SceneLoading loads only when the enter
		// time has been reached and all players are ready or the wait room timer is at or below
		// zero.
		if ((uint)GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime <= (uint)GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
		{
			if(SASceneLoading.isAllPlayerReadyComplete || 0.0f >= GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().leftTime)
			{
				GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
			}
		}

		// Clearing the handle lets _UpdateTime act again and allows a later join to start a new
		// coroutine.
		m_coroutineReJoin = null;
	}
}
