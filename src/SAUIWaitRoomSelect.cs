/*
 * Drives the waiting-room picker for a character and a weapon. Awake builds one pooled card for
 * each character row and each weapon row in the CSV tables. Show refreshes those cards and picks
 * the starting selection from the saved user choice, the map type, and any values already held on
 * the network player object. The charID and weaponID setters are the hub: on a real change they
 * move the highlights, scroll to the chosen card, play a voice line and push the pick to the
 * player list, skill list and lobby model. While shown, a one-second repeating invoke sends the
 * selection over the network only when it differs from what the player object already holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIWaitRoomSelect : GUIBase
{
	#region Struct/Enum
	public enum E_TAB
	{
		Char,
		Weapon,

		Total,
	}
	#endregion

	#region Variables
	public GameObject goChar;
	public GameObject goWeapon;
	public GameObject goWeaponTab;
	public UIGrid uiGridChar;
	public UIGrid uiGridWeapon;
	public UIScrollView uiScrollViewChar;
	public UIScrollView uiScrollViewWeapon;
	public UIToggle uiToggleChar;
	public UIToggle uiToggleWeapon;
	public GameObject goReadyComplete;
	public Transform tmAnchor;
	public UISprite uiSpriteComplateBg;
	public UISprite uiSpriteCharBg;
	public UIPanel uiPanelChar;
	public UISprite uiSpriteWeaponBg;
	public UIPanel uiPanelWeapon;

	/// <summary>
	/// Current selection, read by the setters and by the network send. The charID setter treats a
	/// previous value of 0 as "nothing chosen yet" and plays no voice, and Blackout maps set the
	/// weapon to 0.
	/// </summary>
	GCryptValue<int> m_cvCharID = 0;
	GCryptValue<int> m_cvWeaponID = 0;
	GCryptValue<int> m_cvCostumeID = 0;
	/// <summary>
	/// Set to 1 in Practice maps and 0 otherwise. A nonzero value replaces the owned levels in
	/// charLevel and weaponLevel and is also pushed onto every visible card.
	/// </summary>
	GCryptValue<int> m_cvFixedLevel = 0;
	/// <summary>
	/// Starts at Total, so the first Show's assignment of Total is a no-op and only the later
	/// switch to Char takes effect.
	/// </summary>
	E_TAB m_eTab = E_TAB.Total;
	List<SAUICardItem> m_listCharItem = new List<SAUICardItem>();
	List<SAUICardItem> m_listWeaponItem = new List<SAUICardItem>();
	#endregion

	#region Property
	public int charID
	{
		get
		{
			return m_cvCharID.value;
		}
		set
		{
			// The costume is looked up before the comparison, so a costume change alone counts as
			// a change even when the same charID is reassigned. The costume panel relies on this
			// after it saves a new costume.
			var nCostumeID = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(value);
			if (m_cvCharID.value != value || costumeID != nCostumeID)
			{
				for (int i = 0; i < m_listCharItem.Count; ++i)
				{
					if(m_listCharItem[i].id == value)
					{
						m_listCharItem[i].selected = true;
						GUIManager.SetScrollViewPosRect(uiScrollViewChar, m_listCharItem[i].tmCache, m_listCharItem[i].bounds);
					}
					else
					{
						m_listCharItem[i].selected = false;
					}
				}

				SACSVCharacterVoice.S_Data currData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(value);
				// No voice is played on the first assignment, while the stored id is still 0, or
				// when the new character has no voice row (id 0). A saved costume replaces the
				// random character line with the costume's own select sound.
				if(0 != m_cvCharID.value && 0 != currData.id.value)
				{
					if(0 == nCostumeID)
					{
						// 선택 캐릭터
						if(null != currData.selectChar && 0 < currData.selectChar.Length)
						{
							int nRand = Random.Range(0, currData.selectChar.Length);
							GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(currData.selectChar[nRand].value);
						}
					}
					else
					{
						// 선택 의상
						SACSVCostume.S_Data costumeCSV = GSingleton<SACSVManager>.Inst.costume.GetData(nCostumeID);
						GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(costumeCSV.select_sound.value);
					}
				}

				// Stored only after the voice check, so the check above compares against the
				// previous character.
				m_cvCharID.value = value;
				costumeID = nCostumeID;
				// 캐릭터 그림 변경
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().charID = value;
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(value, nCostumeID, weaponID, true);
			}

			// 캐릭터 정보
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().charID = value;
			// 스킬 정보
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSkillList>().charID = value;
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
			// Also counts as a change when the lobby model shows a different weapon, so
			// reassigning the same id resyncs the model.
			if (m_cvWeaponID.value != value || value != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().weaponID)
			{
				for(int i = 0; i < m_listWeaponItem.Count; ++i)
				{
					if (m_listWeaponItem[i].id == value)
					{
						m_listWeaponItem[i].selected = true;
						GUIManager.SetScrollViewPosRect(uiScrollViewWeapon, m_listWeaponItem[i].tmCache, m_listWeaponItem[i].bounds);
					}
					else
					{
						m_listWeaponItem[i].selected = false;
					}
				}

				if (0 != value || value != GSingletonMono<SAUserManager>.Inst.weaponID)
				{
					SACSVCharacterVoice.S_Data currData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(charID);
					if (null != currData.selectWeapon && 0 < currData.selectWeapon.Length)
					{
						int nRand = Random.Range(0, currData.selectWeapon.Length);
						GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(currData.selectWeapon[nRand].value);
					}
				}

				// Stored before LoadChar, which reads the weaponID getter, so the model gets the
				// new weapon.
				m_cvWeaponID.value = value;
				// 스킬 정보
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSkillList>().weaponID = value;
				// 플레이어 리스트 
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().weaponID = value;
				// 캐릭터 갱신
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(charID, costumeID, weaponID, true);
			}
		}
	}

	public int costumeID
	{
		get
		{
			return m_cvCostumeID.value;
		}
		set
		{
			m_cvCostumeID.value = value;
		}
	}

	/// <summary>
	/// The sound plays and the panels toggle only when the tab actually changes. Total hides both
	/// lists.
	/// </summary>
	public E_TAB tab
	{
		set
		{
			if (m_eTab != value)
			{
				GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
					false, null, true);

				m_eTab = value;
				switch (m_eTab)
				{
				case E_TAB.Char:
					goChar.SetActive(true);
					goWeapon.SetActive(false);
					uiToggleChar.Set(true, false);
					uiScrollViewChar.ResetPosition();
					break;
				case E_TAB.Weapon:
					goChar.SetActive(false);
					goWeapon.SetActive(true);
					uiToggleWeapon.Set(true, false);
					uiScrollViewWeapon.ResetPosition();
					break;
				case E_TAB.Total:
					goChar.SetActive(false);
					goWeapon.SetActive(false);
					break;
				}
			}
		}
	}

	public int fixedLevel
	{
		get
		{
			return m_cvFixedLevel.value;
		}
		set
		{
			m_cvFixedLevel.value = value;
		}
	}

	/// <summary>
	/// Example: in Practice, fixedLevel is 1, so this returns 1 whatever the owned level is.
	/// Elsewhere it returns the user's level for charID.
	/// </summary>
	public int charLevel
	{
		get
		{
			return 0 == fixedLevel ? GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) : fixedLevel;
		}
	}

	public int weaponLevel
	{
		get
		{
			return 0 == fixedLevel ? GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID) : fixedLevel;
		}
	}

	/// <summary>
	/// Ignores fixedLevel and always returns the owned level of the costume saved for the current
	/// character.
	/// </summary>
	public int costumeLevel
	{
		get
		{
			int nSelectCostume = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(charID);
			return GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(nSelectCostume);
		}
	}
	#endregion

	#region Override Methods
	public override void Awake()
	{
		base.Awake();

		// Applied once now and registered for later resizes, so the layout follows aspect-ratio
		// changes.
		_FitPosition();
		SAUIFitManager fitMgr = GSingletonMono<SAUIFitManager>.Inst;
		fitMgr.callbackResize += _FitPosition;

		// Every row gets a card, locked ones included. Show later hides the cards the user does
		// not own.
		foreach (var iter in GSingleton<SACSVManager>.Inst.character.hashList)
		{
			SAUICardItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItem>();
			uiItem.type = SACSVArenaUnlock.E_TYPE.Character;
			uiItem.id = iter.Key;
			uiItem.callbackClick = OnClickCharItemCB;
			uiItem.tmCache.parent = uiGridChar.transform;
			uiItem.tmCache.localPosition = Vector3.zero;
			uiItem.tmCache.localRotation = Quaternion.identity;
			uiItem.tmCache.localScale = Vector3.one;
			uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			m_listCharItem.Add(uiItem);
		}

		foreach (var iter in GSingleton<SACSVManager>.Inst.weapon.hashList)
		{
			SAUICardItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItem>();
			uiItem.type = SACSVArenaUnlock.E_TYPE.Weapon;
			uiItem.id = iter.Key;
			uiItem.callbackClick = OnClickWeaponItemCB;
			uiItem.tmCache.parent = uiGridWeapon.transform;
			uiItem.tmCache.localPosition = Vector3.zero;
			uiItem.tmCache.localRotation = Quaternion.identity;
			uiItem.tmCache.localScale = Vector3.one;
			uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			m_listWeaponItem.Add(uiItem);
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// If the base refuses the show, nothing is refreshed.
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if(IsShow)
		{
			// 연습모드 Level 고정
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			if(SACSVMap.E_TYPE.Practice == csvMap.type.value)
			{
				fixedLevel = 1;
			}
			else
			{
				fixedLevel = 0;
			}

			// UpdateInfo runs before hasItem is read, so visibility reflects current ownership.
			for (int i = 0; i < m_listCharItem.Count; ++i )
			{
				m_listCharItem[i].UpdateInfo();

				if (m_listCharItem[i].hasItem)
				{
					m_listCharItem[i].visible = true;
					m_listCharItem[i].fixedLevel = fixedLevel;
				}
				else
				{
					m_listCharItem[i].visible = false;
				}
			}

			for (int i = 0; i < m_listWeaponItem.Count; ++i)
			{
				m_listWeaponItem[i].UpdateInfo();

				if (m_listWeaponItem[i].hasItem)
				{
					m_listWeaponItem[i].visible = true;
					m_listWeaponItem[i].fixedLevel = fixedLevel;
				}
				else
				{
					m_listWeaponItem[i].visible = false;
				}
			}

			// Resetting to Total and later setting Char forces a real tab change on each show, so
			// the Char list is reactivated and its scroll position reset.
			tab = E_TAB.Total;

			goReadyComplete.SetActive(false);

			// Owned cards are named by their zero-padded id, for example "00012", and locked ones
			// "Lock_00012". If the grid sorts by name, owned cards therefore come first.
			for (int i = 0; i < m_listCharItem.Count; ++i)
			{
				m_listCharItem[i].UpdateInfo();

				if (m_listCharItem[i].hasItem)
				{
					m_listCharItem[i].name = string.Format("{0:D5}", m_listCharItem[i].id);
				}
				else
				{
					m_listCharItem[i].name = string.Format("Lock_{0:D5}", m_listCharItem[i].id);
				}
			}
			uiGridChar.repositionNow = true;

			// The saved character is applied through the setter. On the first show the stored id
			// is 0, so the setter stays silent and the voice is chosen here instead.
			charID = GSingletonMono<SAUserManager>.Inst.charID;

			SACSVCharacterVoice.S_Data voiceData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(charID);
			string strSelectChar = string.Empty;
			if (null != voiceData.selectChar && 0 < voiceData.selectChar.Length)
			{
				strSelectChar = voiceData.selectChar[Random.Range(0, voiceData.selectChar.Length)].value;
			}

			SACSVMap.S_Data mapData = GSingletonMono<SAPlayManager>.Inst.csvMap;
			// Blackout sets the weapon to 0 and hides the weapon tab. Antenna and Practice restore
			// the saved weapon, show the tab and rename the weapon cards. Any other map type
			// leaves both the weapon and the tab untouched and plays no voice.
			switch (mapData.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				weaponID = 0;
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(strSelectChar);
				// 무기 버튼 off
				goWeaponTab.SetActive(false);
				break;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
				weaponID = GSingletonMono<SAUserManager>.Inst.weaponID;
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(strSelectChar);
				// 무기 버튼 on
				goWeaponTab.SetActive(true);
				for (int i = 0; i < m_listWeaponItem.Count; ++i)
				{
					m_listWeaponItem[i].UpdateInfo();
					if (m_listWeaponItem[i].hasItem)
					{
						m_listWeaponItem[i].name = string.Format("{0:D5}", m_listWeaponItem[i].id);
					}
					else
					{
						m_listWeaponItem[i].name = string.Format("Lock_{0:D5}", m_listWeaponItem[i].id);
					}
				}
				uiGridWeapon.repositionNow = true;
				break;
			}

			tab = E_TAB.Char;

			// If the network player already holds a nonzero character, its character, costume and
			// weapon override the saved ones. costumeID is assigned before weaponID so that the
			// LoadChar call in the weapon setter uses that costume.
			if (null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
			{
				SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
				if(0 != objSync.settingRoomCharID.value)
				{
					charID = objSync.settingRoomCharID.value;
					costumeID = objSync.settingRoomCostumeID.value;
					weaponID = objSync.settingRoomWeaponID.value;
				}
			}

			// The first send comes after one second, then repeats every second until the panel
			// hides or the player is ready.
			InvokeRepeating("_OnInvokeSelectData", 1.0f, 1.0f);
		}
		else
		{
			CancelInvoke("_OnInvokeSelectData");
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}

		return true;
	}

	void Update () {

		// Polls the player list's ready flag each frame and acts only when it differs from the
		// overlay's state. Becoming ready stops the periodic send.
		bool bReady = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().ready;
		if(goReadyComplete.activeSelf != bReady)
		{
			goReadyComplete.SetActive(bReady);
			if (bReady)
			{
				CancelInvoke("_OnInvokeSelectData");
			}
		}
	}
	#endregion

	#region Private Methods
	void _FitPosition()
	{
		// A top pivot makes the height changes below grow downward from a fixed top edge.
		uiSpriteCharBg.pivot = UIWidget.Pivot.Top;
		uiSpriteWeaponBg.pivot = UIWidget.Pivot.Top;
		uiSpriteComplateBg.pivot = UIWidget.Pivot.Top;

		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchor.localPosition = new Vector3(-640.0f, 35.0f, 0.0f);
			uiSpriteCharBg.height = 600;
			uiSpriteWeaponBg.height = 600;
			uiPanelChar.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 550.0f);
			uiPanelWeapon.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 550.0f);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			tmAnchor.localPosition = new Vector3(-640.0f, 0.0f, 0.0f);
			uiSpriteCharBg.height = 600;
			uiSpriteWeaponBg.height = 600;
			uiPanelChar.baseClipRegion = new Vector4(69.0f, -46.0f, 314.0f, 554.0f);
			uiPanelWeapon.baseClipRegion = new Vector4(69.0f, -46.0f, 314.0f, 554.0f);
			break;

		// Only the 4:3 layout also resizes the ready-complete background.
		case SAUIFitManager.E_RATIO._4x3:
			tmAnchor.localPosition = new Vector3(-640.0f, 180.0f, 0.0f);
			uiSpriteCharBg.height = 760;
			uiSpriteWeaponBg.height = 760;
			uiSpriteComplateBg.height = 760;
			uiPanelChar.baseClipRegion = new Vector4(69.0f, -117.0f, 310.0f, 710.0f);
			uiPanelWeapon.baseClipRegion = new Vector4(69.0f, -117.0f, 310.0f, 710.0f);
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			tmAnchor.localPosition = new Vector3(-610.0f, 0.0f, 0.0f);
			uiSpriteCharBg.height = 600;
			uiSpriteWeaponBg.height = 600;
			uiPanelChar.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 554.0f);
			uiPanelWeapon.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 554.0f);
			break;

		default:
			tmAnchor.localPosition = new Vector3(-640.0f, 0.0f, 0.0f);
			uiSpriteCharBg.height = 600;
			uiSpriteWeaponBg.height = 600;
			uiPanelChar.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 554.0f);
			uiPanelWeapon.baseClipRegion = new Vector4(69.0f, -41.0f, 310.0f, 554.0f);
			break;
		}
	}

	void _OnInvokeSelectData()
	{
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
		{
			return;
		}
		SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;

		// The comparison uses the costume saved in the user manager, not the costumeID field.
		int nSelectCostume = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(charID);
		// 이전과 동일하면 네트워크 패스
		if(objSync.settingRoomCharID.value == charID
			&& objSync.settingRoomCostumeID.value == nSelectCostume
			&& objSync.settingRoomWeaponID.value == weaponID)
		{
			return;
		}

		// Levels go through charLevel, costumeLevel and weaponLevel, so a Practice map sends 1 for
		// the character and weapon.
		objSync.SendSettingRoomData(charID,
			charLevel,
			nSelectCostume,
			costumeLevel,
			weaponID,
			weaponLevel,
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().ready);
	}
	#endregion

	#region Event
	public void OnClickTabChar()
	{
		tab = E_TAB.Char;
	}

	public void OnClickTabWeapon()
	{
		tab = E_TAB.Weapon;
		// Switching to weapons also slides the costume panel away.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().play = false;
	}

	// 캐릭터 선택
	public void OnClickCharItemCB(int id)
	{
		// 카드 선택
		if (0 == id)
		{
			// Id 0 is ignored.
			return;
		}

		// Lock
		if (0 >= GSingletonMono<SAUserManager>.Inst.GetCharLevel(id))
		{
			// A level of 0 or less means the character is not owned, so a toast is shown and
			// nothing changes.
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_CREATOR");
			return;
		}

		// The setter runs first and updates the views. The pick is then stored on the user manager
		// and saved.
		charID = id;
		GSingletonMono<SAUserManager>.Inst.charID = id;
		GSingletonMono<SAUserManager>.Inst.Save();

		// 의상선택
		if (GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().charID == id)
		{
			// Clicking the character already shown in the costume panel closes it. A different
			// character rebuilds the panel for that character and slides it in.
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().play = false;
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().charID = id;
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().play = true;

			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
			false, null, true);
		}
	}

	// 무기 선택
	void OnClickWeaponItemCB(int id)
	{
		// 카드 선택
		if (0 == id)
		{
			// Id 0 is ignored.
			return;
		}

		// Lock
		if (0 >= GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id))
		{
			// An owned level of 0 or less blocks the pick with a toast.
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_WEAPON");
			return;
		}

		// Applied through the setter before the pick is stored and saved, like the character path.
		weaponID = id;
		GSingletonMono<SAUserManager>.Inst.weaponID = id;
		GSingletonMono<SAUserManager>.Inst.Save();

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
			false, null, true);
	}
	#endregion
}
