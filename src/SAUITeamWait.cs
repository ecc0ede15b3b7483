/*
 * Runs the team lobby panel: a fixed row of slots, each standing for a party member or a pending
 * invite. Awake creates the slots once from the pool, half the map's maxUser. Show puts the local
 * user in slot 0, empties the rest and makes the local user team owner. The invite helpers scan
 * the slots in order for Empty or Inviting states, and Update grays the match button while any
 * invite is pending. OnClickMatch opens SAUITeamMakePopup and calls SendReqGameMatch. That method
 * asks the server through the "GameMatch" web RPC and, if the RPC cannot be sent, joins a random
 * Photon room routed to the popup's join callback.
 */
using System.Collections.Generic;

public class SAUITeamWait : GUIBase
{
	public UIGrid uiGridTeam;
	public UISprite uiSpriteButton;
	public UnityEngine.Transform tmAnchor;
	public UnityEngine.Transform tmButton;
	/// <summary>
	/// Request attempt counter; reset by an initial request, incremented on each send and sent as
	/// "Count".
	/// </summary>
	private int m_nReqCount;
	private List<SAUITeamMakeItem> m_listTeam = new List<SAUITeamMakeItem>();
	public override void Awake()
	{
		base.Awake();
		// Positions once now, then subscribes so any screen resize positions the panel again.
		_FitPosition();
		SAUIFitManager inst = GSingletonMono<SAUIFitManager>.Inst;
		inst.callbackResize = (System.Action)System.Delegate.Combine(inst.callbackResize, new System.Action(_FitPosition));
		// The slot count is fixed here from the current map. For example, maxUser 8 gives 4 slots
		// and maxUser 5 gives 2.
		int num = GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value / 2;
		for (int i = 0; i < num; i++)
		{
			SAUITeamMakeItem pool = GSingletonMono<GUIManager>.Inst.GetPool<SAUITeamMakeItem>(E_SHOW_TYPE.Default);
			pool.state = SAUITeamMakeItem.E_STATE.Empty;
			pool.data = null;
			pool.tmCache.parent = uiGridTeam.transform;
			pool.tmCache.localPosition = UnityEngine.Vector3.zero;
			pool.tmCache.localRotation = UnityEngine.Quaternion.identity;
			pool.tmCache.localScale = UnityEngine.Vector3.one;
			pool.Show(true, E_POPUP_TYPE.Fixed);
			m_listTeam.Add(pool);
		}
		uiGridTeam.repositionNow = true;
	}
	private void Update()
	{
		// Recomputed every frame, so a grayscale set elsewhere lasts only until the next frame.
		uiSpriteButton.grayscale = (IsInvitingState() ? 1f : 0f);
	}
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			// Showing the panel makes the local user the team owner and resets every slot's data.
			GSingletonMono<SAFriendManager>.Inst.teamOwnerID = SAWeb.UID;
			int i = 0;
			int count = m_listTeam.Count;
			while (i < count)
			{
				if (i == 0)
				{
					m_listTeam[i].state = SAUITeamMakeItem.E_STATE.My;
				}
				else
				{
					m_listTeam[i].state = SAUITeamMakeItem.E_STATE.Empty;
				}
				m_listTeam[i].data = null;
				i++;
			}
			uiSpriteButton.grayscale = 0f;
		}
		return true;
	}
	/// <summary>
	/// Takes the first Empty slot, links it as uiItem.uiChildItem, copies uid and data into it and
	/// marks both items Inviting. Returns false with nothing changed when no slot is Empty.
	/// </summary>
	public bool SetTeamInviteRequest(SAUITeamMakeItem uiItem)
	{
		int i = 0;
		int count = m_listTeam.Count;
		while (i < count)
		{
			if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Empty)
			{
				uiItem.uiChildItem = m_listTeam[i];
				uiItem.uiChildItem.uid = uiItem.uid;
				uiItem.uiChildItem.data = uiItem.data;
				uiItem.state = SAUITeamMakeItem.E_STATE.Inviting;
				uiItem.uiChildItem.state = SAUITeamMakeItem.E_STATE.Inviting;
				return true;
			}
			i++;
		}
		return false;
	}
	/// <summary>
	/// Returns the inviting slot whose uid matches the argument.
	/// </summary>
	public SAUITeamMakeItem GetInvitingUid(string uid)
	{
		// Scans in slot order, so the first match wins; returns null when no inviting slot has
		// this uid.
		int i = 0;
		int count = m_listTeam.Count;
		while (i < count)
		{
			if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Inviting && m_listTeam[i].uid == uid)
			{
				return m_listTeam[i];
			}
			i++;
		}
		return null;
	}
	public bool IsInvitingState()
	{
		// True as soon as any slot is Inviting; Update uses this to gray the match button.
		int i = 0;
		int count = m_listTeam.Count;
		while (i < count)
		{
			if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Inviting)
			{
				return true;
			}
			i++;
		}
		return false;
	}
	private void _FitPosition()
	{
		// Hard-coded positions for each screen ratio; any ratio not listed uses the default
		// layout.
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchor.localPosition = new UnityEngine.Vector3(640f, 50f, 0f);
			tmButton.localPosition = new UnityEngine.Vector3(-199f, -313f, 0f);
			break;
		case SAUIFitManager.E_RATIO._4x3:
			tmAnchor.localPosition = new UnityEngine.Vector3(640f, 64f, 0f);
			tmButton.localPosition = new UnityEngine.Vector3(-199f, -320f, 0f);
			break;
		case SAUIFitManager.E_RATIO._IPhoneX:
			tmAnchor.localPosition = new UnityEngine.Vector3(550f, 0f, 0f);
			tmButton.localPosition = new UnityEngine.Vector3(-199f, -287f, 0f);
			break;
		default:
			tmAnchor.localPosition = new UnityEngine.Vector3(640f, 0f, 0f);
			tmButton.localPosition = new UnityEngine.Vector3(-199f, -287f, 0f);
			break;
		}
	}
	public void OnClickMatch()
	{
		// Ignored while the panel is shown and the button is grayed, that is, while an invite is
		// pending.
		if (isShow && UnityEngine.Mathf.Approximately(uiSpriteButton.grayscale, 1f))
		{
			return;
		}
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_TEAM_MATCH));
		// Only the first click opens matching; while the popup is already shown, further clicks
		// only play the sound.
		if (!GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(true, E_POPUP_TYPE.Fixed);
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
			uiSpriteButton.grayscale = 1f;
			SendReqGameMatch(true);
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().callbackBack = null;
		}
	}
	/// <summary>
	/// Pass isInit true to restart the count at 1; repeat calls send 2, 3, and so on.
	/// </summary>
	public void SendReqGameMatch(bool isInit)
	{
		if (isInit)
		{
			m_nReqCount = 0;
		}
		m_nReqCount++;
		List<string> list = GSingletonMono<SAFriendManager>.Inst.GetTeamList();
		// A one-member list marks the player as solo, so the team owner id is cleared.
		if (list.Count == 1)
		{
			GSingletonMono<SAFriendManager>.Inst.teamOwnerID = string.Empty;
		}
		global::System.Collections.Generic.Dictionary<string, object> dictionary = new global::System.Collections.Generic.Dictionary<string, object>();
		dictionary["Uid"] = SAWeb.UID;
		dictionary["UserId"] = GSingletonMono<SAUserManager>.Inst.nickName;
		dictionary["MapId"] = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID;
		dictionary["Uids"] = list.ToArray();
		dictionary["Count"] = m_nReqCount;
		// If the web RPC cannot be sent, shows the wait screen and joins a random room directly.
		// The result goes through SAUITeamMakePopup.OnPhotonJoinCB.
		if (!GSingletonPun<GPhotonManager>.Inst.SendWebRPC("GameMatch", dictionary))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);
			GSingletonPun<GPhotonManager>.Inst.JoinRoom(string.Empty, GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
		}
	}
}
