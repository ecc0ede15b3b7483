using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 대기실 플레이어 목록 (오른쪽). One row per player in the room with the character and weapon
/// each one has picked and whether they are ready; the local row follows the pick at once. Holds
/// the ready button and the way back to the lobby.
/// </summary>
public class SAUIWaitRoomPlayerList : GUIBase
{
	#region Variables
	public UIGrid uiGrid;
	public GameObject goReadyButton;

	GCryptValue<int> m_cvCharID = 0;
	GCryptValue<int> m_cvWeaponID = 0;
	bool m_IsReady = false;
	List<SAUIWaitRoomTeamItem> m_listItem = new List<SAUIWaitRoomTeamItem>();
	#endregion

	#region Property
	/// <summary>
	/// The local player's pick; the local row is redrawn with it.
	/// </summary>
	public int charID
	{
		get
		{
			return m_cvCharID.value;
		}
		set
		{
			m_cvCharID.value = value;
			_UpdateMyItem();
		}
	}

	public int weaponID
	{
		get
		{
			return m_cvWeaponID.value;
		}
		set
		{
			m_cvWeaponID.value = value;
			_UpdateMyItem();
		}
	}

	/// <summary>
	/// True once the local player has sent ready in this wait room; the pick is then frozen.
	/// </summary>
	public bool ready
	{
		get
		{
			return m_IsReady;
		}
	}
	#endregion

	#region Override Methods
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if (IsShow)
		{
			// 재접속 등으로 이미 준비 완료를 보낸 경우는 유지
			SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
			m_IsReady = null != objSync && objSync.settingRoomReadyComplete.value;
			_UpdateReadyButton();
			_Rebuild();
		}
		else
		{
			_ReleaseItem();
		}

		return true;
	}
	#endregion

	#region MonoBehaviour
	void Update()
	{
		// 입장/퇴장
		if (_IsChangedPlayer())
		{
			_Rebuild();
			return;
		}

		// Each player's setting data RPC raises settingRoomDataUpdate; the row is redrawn once.
		for (int i = 0; i < m_listItem.Count; ++i)
		{
			SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(m_listItem[i].ownerID) as SAObjectSync;
			if (null != objSync && objSync.settingRoomDataUpdate.value)
			{
				objSync.settingRoomDataUpdate.value = false;
				_UpdateItem(m_listItem[i], objSync);
			}
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Sends the current pick with ready set, buffered so players joining later see it too.
	/// </summary>
	public void SendReady()
	{
		SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
		if (null == objSync)
		{
			return;
		}

		SAUIWaitRoomSelect uiSelect = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>();
		SAUserManager userManager = GSingletonMono<SAUserManager>.Inst;

		int nCharID, nCharLevel, nCostumeID, nCostumeLevel, nWeaponID, nWeaponLevel;
		if ((uiSelect.isShow && 0 != uiSelect.charID) || (0 == objSync.settingRoomCharID.value && 0 != uiSelect.charID))
		{
			// 대기실에서 고른 것
			nCharID = uiSelect.charID;
			nCharLevel = uiSelect.charLevel;
			nCostumeID = userManager.GetSelectCostume(nCharID);
			nCostumeLevel = uiSelect.costumeLevel;
			nWeaponID = uiSelect.weaponID;
			nWeaponLevel = uiSelect.weaponLevel;
		}
		else if (0 != objSync.settingRoomCharID.value)
		{
			// 이미 보낸 것 (연습 모드 입장 등)
			nCharID = objSync.settingRoomCharID.value;
			nCharLevel = objSync.settingRoomCharLevel.value;
			nCostumeID = objSync.settingRoomCostumeID.value;
			nCostumeLevel = objSync.settingRoomCostumeLevel.value;
			nWeaponID = objSync.settingRoomWeaponID.value;
			nWeaponLevel = objSync.settingRoomWeaponLevel.value;
		}
		else
		{
			// 저장된 선택
			nCharID = userManager.charID;
			nCharLevel = userManager.GetCharLevel(nCharID);
			nCostumeID = userManager.GetSelectCostume(nCharID);
			nCostumeLevel = userManager.GetCostumeLevel(nCostumeID);
			nWeaponID = SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value ? 0 : userManager.weaponID;
			nWeaponLevel = 0 == nWeaponID ? 0 : userManager.GetWeaponLevel(nWeaponID);
		}

		m_IsReady = true;
		_UpdateReadyButton();

		objSync.SendSettingRoomData(nCharID, nCharLevel, nCostumeID, nCostumeLevel, nWeaponID, nWeaponLevel, true);
	}
	#endregion

	#region Private Methods
	bool _IsChangedPlayer()
	{
		PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		int nCount = null == players ? 0 : players.Length;
		if (nCount != m_listItem.Count)
		{
			return true;
		}
		for (int i = 0; i < nCount; ++i)
		{
			if (players[i].ID != m_listItem[i].ownerID)
			{
				return true;
			}
		}
		return false;
	}

	void _Rebuild()
	{
		_ReleaseItem();

		PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		if (null != players)
		{
			for (int i = 0; i < players.Length; ++i)
			{
				SAUIWaitRoomTeamItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIWaitRoomTeamItem>();
				if (null == uiItem)
				{
					continue;
				}
				// The row name keeps the grid in room order.
				uiItem.name = string.Format("{0:D3}", i);
				uiItem.ownerID = players[i].ID;
				uiItem.tmCache.parent = uiGrid.transform;
				uiItem.tmCache.localPosition = Vector3.zero;
				uiItem.tmCache.localRotation = Quaternion.identity;
				uiItem.tmCache.localScale = Vector3.one;
				uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
				m_listItem.Add(uiItem);

				SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(players[i].ID) as SAObjectSync;
				if (null != objSync)
				{
					objSync.settingRoomDataUpdate.value = false;
				}
				_UpdateItem(uiItem, objSync);
			}
		}

		uiGrid.repositionNow = true;
	}

	void _ReleaseItem()
	{
		for (int i = 0; i < m_listItem.Count; ++i)
		{
			if (null != m_listItem[i])
			{
				m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
		}
		m_listItem.Clear();
	}

	bool _IsMine(int ownerID)
	{
		GPhotonObject objMyPlayer = GSingletonPun<GPhotonManager>.Inst.objMyPlayer;
		if (null != objMyPlayer)
		{
			return objMyPlayer.photonView.ownerId == ownerID;
		}
		PhotonPlayer localUser = GSingletonPun<GPhotonManager>.Inst.localUser;
		return null != localUser && localUser.ID == ownerID;
	}

	void _UpdateMyItem()
	{
		for (int i = 0; i < m_listItem.Count; ++i)
		{
			if (_IsMine(m_listItem[i].ownerID))
			{
				_UpdateItem(m_listItem[i], GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(m_listItem[i].ownerID) as SAObjectSync);
			}
		}
	}

	void _UpdateItem(SAUIWaitRoomTeamItem uiItem, SAObjectSync objSync)
	{
		bool isMine = _IsMine(uiItem.ownerID);

		string strNick = null;
		if (null != objSync && null != objSync.player)
		{
			strNick = objSync.player.NickName;
		}
		if (string.IsNullOrEmpty(strNick))
		{
			PhotonPlayer player = GSingletonPun<GPhotonManager>.Inst.GetPlayerData(uiItem.ownerID);
			strNick = null != player ? player.NickName : null;
		}
		if (string.IsNullOrEmpty(strNick) && isMine)
		{
			strNick = GSingletonMono<SAUserManager>.Inst.nickName;
		}
		uiItem.SetData(strNick);

		int nCharID, nCharLevel, nCostumeID, nCostumeLevel, nWeaponID, nWeaponLevel;
		if (isMine && 0 != m_cvCharID.value)
		{
			// 내 선택은 바로 보여준다
			SAUIWaitRoomSelect uiSelect = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>();
			nCharID = m_cvCharID.value;
			nCharLevel = uiSelect.charLevel;
			nCostumeID = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(nCharID);
			nCostumeLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(nCostumeID);
			nWeaponID = m_cvWeaponID.value;
			nWeaponLevel = uiSelect.weaponLevel;
		}
		else if (null != objSync)
		{
			nCharID = objSync.settingRoomCharID.value;
			nCharLevel = objSync.settingRoomCharLevel.value;
			nCostumeID = objSync.settingRoomCostumeID.value;
			nCostumeLevel = objSync.settingRoomCostumeLevel.value;
			nWeaponID = objSync.settingRoomWeaponID.value;
			nWeaponLevel = objSync.settingRoomWeaponLevel.value;
		}
		else
		{
			nCharID = nCharLevel = nCostumeID = nCostumeLevel = nWeaponID = nWeaponLevel = 0;
		}

		// 아직 고르지 않은 플레이어는 닉네임만
		if (0 != nCharID)
		{
			uiItem.SetData(nCharID, nCharLevel, nCostumeID, nCostumeLevel);
		}
		if (0 != nWeaponID)
		{
			uiItem.SetData(nWeaponID, nWeaponLevel);
		}
		else
		{
			// 무기 없는 모드 (Blackout)
			uiItem.uiLabelWeaponLevel.text = string.Empty;
			uiItem.uiTextureWeaponIcon.mainTexture = null;
		}

		uiItem.ready = isMine ? (m_IsReady || (null != objSync && objSync.settingRoomReadyComplete.value))
			: (null != objSync && objSync.settingRoomReadyComplete.value);
	}

	void _UpdateReadyButton()
	{
		if (null != goReadyButton)
		{
			goReadyButton.SetActive(false == m_IsReady);
		}
	}
	#endregion

	#region Event
	public void OnClickReady()
	{
		if (m_IsReady)
		{
			return;
		}

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
			false, null, true);
		SendReady();
		_UpdateMyItem();
	}

	/// <summary>
	/// Leaves the room; the room's leave callback (set when the room was joined) takes the lobby
	/// back. When the leave cannot start, that callback runs at once.
	/// </summary>
	public void OnClickLobby()
	{
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
			false, null, true);

		if (false == GSingletonPun<GPhotonManager>.Inst.LeaveRoom())
		{
			if (null != GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom)
			{
				GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom();
			}
			else
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonLeaveRoomCB();
			}
		}
	}
	#endregion
}
