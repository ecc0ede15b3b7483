/*
 * Drives a lobby shortcut panel whose entries slide, scale and fade in together and lead to the
 * character, costume or weapon management screens. Show(bool) plays every tween forward or in
 * reverse and records the direction in m_IsReverse. When the position tween ends,
 * OnEndTweenPosition uses that flag to finish a reverse by hiding the panel through the GUIBase
 * override, which also plays the close sound. Each click handler writes the lobby menu and the
 * management list's selection, then starts the reverse.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUILobbyShortcut : GUIBase
{
	public UISprite uiSpriteCostumeBtn;
	/// <summary>
	/// tp, ts and ta are walked in parallel with tp.Length as the count, so ts and ta need at least
	/// as many entries as tp.
	/// </summary>
	public TweenPosition[] tp;
	public TweenScale[] ts;
	public TweenAlpha[] ta;
	private bool m_IsReverse;
	public float fDuration = 1.5f;

	public override void Awake()
	{
		base.Awake();
		for (int i = 0, count = tp.Length; i < count; i++)
		{
			// Only position and scale durations come from fDuration; the alpha tweens keep their
			// own.
			tp[i].duration = fDuration;
			ts[i].duration = fDuration;
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (!IsShow)
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null, true, 0f, false, 1f, 100f, 1f);
		}
		return true;
	}

	public bool Show(bool IsShow)
	{
		if (IsShow)
		{
			List<int> costumeList = GSingleton<SACSVManager>.Inst.costume.GetDataList(GSingletonMono<SAUserManager>.Inst.charID);
			// Grayscale 1 marks the costume button as unusable when the current character has no
			// costumes; OnClickCostume checks this same value to ignore clicks.
			uiSpriteCostumeBtn.grayscale = costumeList.Count == 0 ? 1f : 0f;
			base.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			m_IsReverse = false;
			for (int i = 0, count = tp.Length; i < count; i++)
			{
				tp[i].PlayForward();
				ts[i].PlayForward();
				ta[i].PlayForward();
			}
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.TUTORIAL_POP), false, null, true, 0f, false, 1f, 100f, 1f);
		}
		else
		{
			// Hiding only starts the reverse tweens; the panel is actually hidden later in
			// OnEndTweenPosition, once m_IsReverse is seen as true.
			m_IsReverse = true;
			for (int i = 0, count = tp.Length; i < count; i++)
			{
				tp[i].PlayReverse();
				ts[i].PlayReverse();
				ta[i].PlayReverse();
			}
		}
		return true;
	}

	public void OnEndTweenPosition()
	{
		if (m_IsReverse)
		{
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	public void OnClickCostume()
	{
		if (Mathf.Approximately(1f, uiSpriteCostumeBtn.grayscale))
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Char;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID = GSingletonMono<SAUserManager>.Inst.charID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().type = SACSVArenaUnlock.E_TYPE.Character;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Costume;
		List<int> costumeList = GSingleton<SACSVManager>.Inst.costume.GetDataList(GSingletonMono<SAUserManager>.Inst.charID);
		// The first costume of the current character is preselected; with a null or empty list
		// selectCostumeID keeps its previous value.
		if (costumeList != null && costumeList.Count != 0)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID = costumeList[0];
		}
		Show(false);
	}

	public void OnClickChar()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Char;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID = GSingletonMono<SAUserManager>.Inst.charID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().type = SACSVArenaUnlock.E_TYPE.Character;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.CharLevelUp;
		Show(false);
	}

	public void OnClickWeapon()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Weapon;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID = GSingletonMono<SAUserManager>.Inst.charID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectWeaponID = GSingletonMono<SAUserManager>.Inst.weaponID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().type = SACSVArenaUnlock.E_TYPE.Weapon;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.WeaponLevelUp;
		Show(false);
	}
}
