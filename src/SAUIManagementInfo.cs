/*
 * Shows one character, weapon or costume in a management panel, with its stats, skill
 * descriptions, level-up price and whether the level-up button can be used. Setting type picks
 * which of three sub-panels is active. Setting id then reads the user's piece count and level,
 * looks up the current and next level rows from the CSV tables, fills the widgets and sets
 * buttonState, whose setter greys or hides the button and gold label. While enabled, a coroutine
 * rechecks gold against the cached price every 0.1 s. Click handlers recheck the costs, change
 * user data locally, play effects and send a web request, and type must be set before id because
 * id branches on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAUIManagementInfo : GUIBase
{
	/// <summary>
	/// Roots of the three sub-panels. The type setter turns on the one that matches the new type
	/// and turns off the other two.
	/// </summary>
	public GameObject	goChar				= null;
	public GameObject	goWeapon			= null;
	public GameObject	goCostume			= null;
	public UILabel		uiLabelCharHP		= null;
	public UILabel		uiLabelCharMoveSpeed= null;
	public UISprite		uiSpriteLevelUpCharHP	= null;
	public UISprite		uiSpriteLevelUpCharMoveSpeed	= null;
	public Transform	tmCharDesc			= null;
	public TweenPosition		tweenPosCharUpHP	= null;
	public UILabel		uiLabelCharGold		= null;
	public UISprite		uiSpriteCharUpButton = null;
	public GameObject	goCharMaxLevel		= null;
	public UISprite		uiSpriteCharHPBG	= null;
	public GameObject	goCharHPLight		= null;
	public UILabel		uiLabelCharUserExp	= null;
	public GameObject	goCharUserExp		= null;
	public UILabel		uiLabelWeaponAttack	= null;
	public UILabel		uiLabelWeaponMoveSpeed	= null;
	public UISprite		uiSpriteLevelUpWeaponAttack	= null;
	public UISprite		uiSpriteLevelUpWeaponMoveSpeed	= null;
	/// <summary>
	/// Anchors for the weapon skill descriptions. Awake fills one slot of the two-slot
	/// m_uiSkillDescWeapon per element and then titles slots 0 and 1, so the array is expected to
	/// hold two anchors.
	/// </summary>
	public Transform[]	tmWeaonDesc			= null;
	public TweenPosition		tweenPosWeaponUpAttack	= null;
	public UILabel		uiLabelWeaponGold	= null;
	public UISprite		uiSpriteWeaponUpButton = null;
	public GameObject	goWeaponMaxLevel	= null;
	public UISprite		uiSpriteWeaponAttackBG	= null;
	public GameObject	goWeaponAttackLight		= null;
	public UILabel		uiLabelWeaponUserExp	= null;
	public GameObject	goWeaponUserExp		= null;
	public Transform	tmCostumeDesc		= null;
	public GameObject	goCostumeLevelup	= null;
	public GameObject	goCostumeGet		= null;
	public GameObject	goCostumeRelease	= null;
	/// <summary>
	/// Costume tween that playCostume plays forward or in reverse. The type setter disables it for
	/// Character and Weapon and leaves it unchanged for Costume.
	/// </summary>
	public TweenPosition tpCostume			= null;
	public UILabel		uiLabelCostumeGold	= null;
	public UISprite		uiSpriteCostumeUpButton = null;
	public GameObject	goCostumeMaxLevel	= null;
	public UISprite		uiSpriteUserExp		= null;

	/// <summary>
	/// Starts at Total so that the first real type assigned differs from it and runs the panel
	/// switch.
	/// </summary>
	private SACSVArenaUnlock.E_TYPE			m_eType = SACSVArenaUnlock.E_TYPE.Total;
	private SAUISkillDesc	m_uiSkillDescChar	= null;
	private SAUISkillDesc[]	m_uiSkillDescWeapon	= new SAUISkillDesc[2];
	private SAUISkillDesc	m_uiSkillDescCostume = null;
	/// <summary>
	/// Acts only when the value changes, so assigning the current type again toggles nothing.
	/// Assigning Total stores it but matches no case.
	/// </summary>
	public SACSVArenaUnlock.E_TYPE type		{ private get { return m_eType; } set { if(m_eType != value) 
		{ 
			m_eType = value; 
			switch(value) 
			{ 
			case SACSVArenaUnlock.E_TYPE.Character:		goChar.SetActive(true);		goWeapon.SetActive(false);	goCostume.SetActive(false);	tpCostume.enabled = false;	break;
			case SACSVArenaUnlock.E_TYPE.Weapon:		goChar.SetActive(false);	goWeapon.SetActive(true);	goCostume.SetActive(false);	tpCostume.enabled = false;	break;
			case SACSVArenaUnlock.E_TYPE.Costume:		goChar.SetActive(false);	goWeapon.SetActive(false);	goCostume.SetActive(true);	break;
			}
		}
	}}

	/// <summary>
	/// Current item id, always read and written through .value.
	/// </summary>
	private GCryptValue<int> m_cvID;
	/// <summary>
	/// Last nonzero costume id. In costume mode an id of 0 displays this costume instead.
	/// </summary>
	private int m_nCostumePrevID	= 0;
	/// <summary>
	/// Gold cost of the shown item's current level. It is written only when that item is below max
	/// level, and the polling coroutine compares it with the user's gold.
	/// </summary>
	private GCryptValue<int> m_cvPrice;
	private GCryptValue<int> m_cvPieceAmount;
	/// <summary>
	/// Total is the initial value of m_eButtonState, before any id has been applied.
	/// </summary>
	public enum E_BUTTON_STATE
	{
		Enable,
		PieceLack,
		GoldLack,
		MaxLevel,
		Total,
	}
	/// <summary>
	/// Stat rows filled by GetCharData or GetWeaponData. The id setter clears the list first, then
	/// reads entry 0 as the first stat and entry 1 as the second.
	/// </summary>
	List<SAUISkillDesc.S_Data> m_listSkillDesc = new List<SAUISkillDesc.S_Data>();
	/// <summary>
	/// Stores the id and rebuilds the active sub-panel from user data and the CSV tables, ending by
	/// setting buttonState. Each refresh (Show, OnLocalize, UpdateInfo) works by assigning id to
	/// itself.
	/// </summary>
	public int id							{ get { return m_cvID.value; } set { 
		int nNowPiece = 0;
		int nNowLevel = 0;
		m_cvID.value = value;
		m_listSkillDesc.Clear();

		switch(type)
		{
		case SACSVArenaUnlock.E_TYPE.Character:
			nNowPiece = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(value);
			nNowLevel = GSingletonMono<SAUserManager>.Inst.GetCharLevel(value, 1);
			SACSVCharacter.S_Data chData = GSingleton<SACSVManager>.Inst.character.GetData(value);
			SACSVCharacterLevel.S_Data chNowLevelData = GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, nNowLevel);
			// The "next" row is the level+1 row only when the user has enough pieces; otherwise it
			// is the current row, so no increase is shown. Example: level 3 needs 20 pieces;
			// holding 25 gives the level 4 row, holding 10 gives the level 3 row again.
			SACSVCharacterLevel.S_Data chNextLevelData = chNowLevelData.pieceAmount.value <= nNowPiece ? GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, nNowLevel + 1) : chNowLevelData;
			// Uses the same piece test to choose the next level number passed for the stat rows.
			SAUISkillDesc.GetCharData(m_listSkillDesc, value, nNowLevel, chNowLevelData.pieceAmount.value <= nNowPiece ? (nNowLevel + 1) : nNowLevel, true, false);
			m_uiSkillDescChar.SetData(chData.skillID.value, chNowLevelData.skillLevel.value, chNextLevelData.skillLevel.value);
			// HP gets the arrow sprite, tween, background and light. Move speed passes nulls, so
			// only its label text changes.
			SAUISkillDesc.SetValue(m_listSkillDesc[0].now[0], m_listSkillDesc[0].next[0], uiLabelCharHP, uiSpriteLevelUpCharHP, tweenPosCharUpHP, string.Empty, uiSpriteCharHPBG, goCharHPLight);
			SAUISkillDesc.SetValue(m_listSkillDesc[1].now[0], m_listSkillDesc[1].next[0], uiLabelCharMoveSpeed, null, null, string.Empty, null, null);

			// At or above the table's max level, buttonState is set to MaxLevel and the price
			// fields are not rewritten. The polling coroutine ignores MaxLevel, so the stale price
			// has no effect.
			if(nNowLevel >= GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(value))
			{
				buttonState = E_BUTTON_STATE.MaxLevel;
				goCharUserExp.SetActive(false);
			}
			else
			{
				// Undoes what a previous max-level item may have left: the max-level marker is
				// hidden and the button is shown again.
				goCharMaxLevel.SetActive(false);
				uiSpriteCharUpButton.gameObject.SetActive(true);
				uiSpriteLevelUpCharMoveSpeed.gameObject.SetActive(false);
				// N0 adds group separators under the current culture, for example 12500 becomes
				// "12,500".
				uiLabelCharGold.text = string.Format("{0:N0}", chNowLevelData.goldCost.value);
				m_cvPrice.value		= chNowLevelData.goldCost.value;
				m_cvPieceAmount.value = chNowLevelData.pieceAmount.value;

				// Pieces are checked before gold, so when both are short the state is PieceLack.
				if(nNowPiece < chNowLevelData.pieceAmount.value)
					buttonState =E_BUTTON_STATE.PieceLack;
				else
				if(GSingletonMono<SAUserManager>.Inst.gold < chNowLevelData.goldCost.value)
					buttonState = E_BUTTON_STATE.GoldLack;
				else
					buttonState = E_BUTTON_STATE.Enable;

				goCharUserExp.SetActive(true);
				// Shows the user exp this level-up grants, with a leading plus sign, e.g. "+30".
				uiLabelCharUserExp.text = string.Format("+{0}", chNowLevelData.getUserExp.value);
			}
			break;
		case SACSVArenaUnlock.E_TYPE.Weapon:
			nNowPiece = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(value);
			nNowLevel = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value, 1);
			SACSVWeapon.S_Data weaponData = GSingleton<SACSVManager>.Inst.weapon.GetData(value);
			SACSVWeaponLevel.S_Data weaponNowLevelData = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, nNowLevel);
			SACSVWeaponLevel.S_Data weaponNextLevelData = weaponNowLevelData.pieceAmount.value <= nNowPiece ? GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, nNowLevel + 1) : weaponNowLevelData;
			// The weapon's default attack skill row supplies pressSkillID for the charge skill
			// description.
			SACSVSkill.S_Data weaponSkillData = GSingleton<SACSVManager>.Inst.skill.GetData(weaponData.defaultAttackID.value);
			SAUISkillDesc.GetWeaponData(m_listSkillDesc, value, nNowLevel, weaponNowLevelData.pieceAmount.value <= nNowPiece ? (nNowLevel + 1) : nNowLevel, true, false);
			m_uiSkillDescWeapon[0].SetData(weaponData.skillID.value, weaponNowLevelData.skillLevel.value, weaponNextLevelData.skillLevel.value);
			m_uiSkillDescWeapon[1].SetData(weaponSkillData.pressSkillID.value, weaponNowLevelData.chargeSkillLevel.value, weaponNextLevelData.chargeSkillLevel.value);
			SAUISkillDesc.SetValue(m_listSkillDesc[0].now[0], m_listSkillDesc[0].next[0], uiLabelWeaponAttack, uiSpriteLevelUpWeaponAttack, tweenPosWeaponUpAttack, string.Empty, uiSpriteWeaponAttackBG, goWeaponAttackLight);
			// The int casts drop any fraction before display, and "%" is appended to the number.
			SAUISkillDesc.SetValue((int)m_listSkillDesc[1].now[0], (int)m_listSkillDesc[1].next[0], uiLabelWeaponMoveSpeed, null, null, "%", null, null);

			// Moves the charge skill description directly below the first one, so the two stack
			// whatever height the first one's text gives it.
			tmWeaonDesc[1].localPosition = new Vector3(0, -m_uiSkillDescWeapon[0].height, 0);

			if(nNowLevel >= GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(value))
			{
				buttonState = E_BUTTON_STATE.MaxLevel;
				goWeaponUserExp.SetActive(false);
			}
			else
			{
				goWeaponMaxLevel.SetActive(false);
				uiSpriteWeaponUpButton.gameObject.SetActive(true);
				uiSpriteLevelUpWeaponMoveSpeed.gameObject.SetActive(false);
				uiLabelWeaponGold.text = string.Format("{0:N0}", weaponNowLevelData.goldCost.value);
				m_cvPrice.value = weaponNowLevelData.goldCost.value;
				m_cvPieceAmount.value = weaponNowLevelData.pieceAmount.value;

				if(nNowPiece < weaponNowLevelData.pieceAmount.value)
					buttonState = E_BUTTON_STATE.PieceLack;
				else
				if(GSingletonMono<SAUserManager>.Inst.gold < weaponNowLevelData.goldCost.value)
					buttonState = E_BUTTON_STATE.GoldLack;
				else
					buttonState = E_BUTTON_STATE.Enable;

				goWeaponUserExp.SetActive(true);
				uiLabelWeaponUserExp.text = string.Format("+{0}", weaponNowLevelData.getUserExp.value);
			}
			break;
		case SACSVArenaUnlock.E_TYPE.Costume:
			// A costume id of 0 falls back to the last nonzero costume, so the panel keeps showing
			// that costume.
			int nCostumeID = value;
			if(nCostumeID == 0) nCostumeID = m_nCostumePrevID;

			nNowPiece = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(nCostumeID);
			nNowLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(nCostumeID);
			SACSVCostumeLevel.S_Data costumeNowLevelData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(nCostumeID, nNowLevel);
			SACSVCostumeLevel.S_Data costumeNextLevelData = costumeNowLevelData.pieceAmount.value <= nNowPiece ? GSingleton<SACSVManager>.Inst.costumeLevel.GetData(nCostumeID, nNowLevel + 1) : costumeNowLevelData;
			m_uiSkillDescCostume.SetCostumeData(0, nCostumeID, costumeNowLevelData.level.value, costumeNextLevelData.level.value);

			// Only a real costume id is remembered; 0 never overwrites the fallback.
			if(value != 0)
				m_nCostumePrevID = value;

			// Costumes have no user exp widget, so unlike the other types only the button state
			// changes here.
			if(nNowLevel >= GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(nCostumeID))
			{
				buttonState = E_BUTTON_STATE.MaxLevel;
			}
			else
			{
				goCostumeMaxLevel.SetActive(false);
				uiSpriteCostumeUpButton.gameObject.SetActive(true);
				uiLabelCostumeGold.text = string.Format("{0:N0}", costumeNowLevelData.goldCost.value);
				m_cvPrice.value = costumeNowLevelData.goldCost.value;
				m_cvPieceAmount.value = costumeNowLevelData.pieceAmount.value;

				if(nNowPiece < costumeNowLevelData.pieceAmount.value)
					buttonState = E_BUTTON_STATE.PieceLack;
				else
				if(nNowLevel >= 1 && GSingletonMono<SAUserManager>.Inst.gold < costumeNowLevelData.goldCost.value)
					buttonState = E_BUTTON_STATE.GoldLack;
				else
					buttonState = E_BUTTON_STATE.Enable;
			}
			break;
		}
	}}

	/// <summary>
	/// Handle of the polling coroutine; null when none is running. It keeps repeated OnEnable calls
	/// from starting a second loop.
	/// </summary>
	Coroutine m_coroutineUpdate = null;
	public override void OnEnable()
	{
		base.OnEnable();
		if(m_coroutineUpdate == null)
		m_coroutineUpdate = StartCoroutine(OnUpdate());
	}
	/// <summary>
	/// Stops the loop and clears the handle so the next OnEnable starts a fresh one.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		if(m_coroutineUpdate != null)
		{
			StopCoroutine(m_coroutineUpdate);
			m_coroutineUpdate = null;
		}
	}
	/// <summary>
	/// Runs until the component is disabled, checking the gold state every 0.1 s.
	/// </summary>
	private IEnumerator OnUpdate()
	{
		// One WaitForSeconds object is reused on every pass instead of being created each time.
		WaitForSeconds delay 		= new WaitForSeconds(0.1f);
		while(enabled == true)
		{
			// This polls every 0.1 s so the gold check follows gold changes made elsewhere, such
			// as a shop purchase. PieceLack is left alone because only a full refresh through id
			// can clear it. MaxLevel is left alone as well, since no price applies to it.
			if(buttonState != E_BUTTON_STATE.PieceLack && buttonState != E_BUTTON_STATE.MaxLevel)
			{
				// A price equal to the user's gold counts as affordable. For example, price 500
				// with gold 500 gives Enable.
				if(m_cvPrice.value > GSingletonMono<SAUserManager>.Inst.gold)
					buttonState = E_BUTTON_STATE.GoldLack;
				else
					buttonState = E_BUTTON_STATE.Enable;
			}
			yield return delay;
		}
	}
	/// <summary>
	/// If the base class refuses, the method returns false without refreshing. When the panel is
	/// shown, id is assigned to itself so the display reflects current pieces, levels and gold.
	/// </summary>
	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(base.Show(IsShow, ePopup, eType) == false)
			return false;

		if(IsShow == true)
			id = m_cvID.value;
		return true;
	}
	/// <summary>
	/// true plays the costume tween forward and asks the lobby camera for "CostumeNone". false
	/// reverses the tween and asks for "CostumeSet".
	/// </summary>
	public bool playCostume						{ set{ if(value == true) 
	{
		tpCostume.PlayForward();
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playAniCamera = "CostumeNone";
	}
	else
	{
		tpCostume.PlayReverse();
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playAniCamera = "CostumeSet";
	}
	}}
	/// <summary>
	/// Picks the gold label of the current type and returns without change for any other type. The
	/// label turns red only on GoldLack and is hidden on MaxLevel.
	/// </summary>
	private bool labelGoldGrayscale			{ set{ UILabel label = null;
		switch(type)
		{
		case SACSVArenaUnlock.E_TYPE.Character:		label = uiLabelCharGold;	break;
		case SACSVArenaUnlock.E_TYPE.Weapon:		label = uiLabelWeaponGold; break;
		case SACSVArenaUnlock.E_TYPE.Costume:		label = uiLabelCostumeGold; break;
		default: return;
		}
		// Grayscale is all or nothing: 1 when greyed, 0 otherwise.
		float fAmount = value ? 1f : 0f;
		label.grayscale = fAmount;
		label.color = buttonState == E_BUTTON_STATE.GoldLack ? Color.red : Color.white;
		label.gameObject.SetActive(buttonState != E_BUTTON_STATE.MaxLevel);
		}}
	/// <summary>
	/// Greys the level-up button sprite of the current type fully (1) or not at all (0).
	/// </summary>
	private bool buttonGrayscale			{ set{ float fAmount = value ? 1f : 0f;
		switch(type)
		{
		case SACSVArenaUnlock.E_TYPE.Character:		uiSpriteCharUpButton.grayscale = fAmount;	break;
		case SACSVArenaUnlock.E_TYPE.Weapon:		uiSpriteWeaponUpButton.grayscale = fAmount; break;
		case SACSVArenaUnlock.E_TYPE.Costume:		uiSpriteCostumeUpButton.grayscale = fAmount; break;
		}
		}}
	private E_BUTTON_STATE m_eButtonState = E_BUTTON_STATE.Total;
	/// <summary>
	/// Setting MaxLevel shows the max-level marker and hides the button. Leaving MaxLevel does not
	/// undo that here; the id setter's non-max branch does. The button is greyed for every state
	/// except Enable. The gold label is greyed for PieceLack, MaxLevel and Total, but not for
	/// GoldLack, where it stays coloured red instead.
	/// </summary>
	public E_BUTTON_STATE buttonState		{ 
		get{ return m_eButtonState; }
		set{ 
			m_eButtonState = value;
			if(value == E_BUTTON_STATE.MaxLevel)
			{
				switch(type)
				{
				case SACSVArenaUnlock.E_TYPE.Character:		goCharMaxLevel.SetActive(true);		uiSpriteCharUpButton.gameObject.SetActive(false);	break;
				case SACSVArenaUnlock.E_TYPE.Weapon:		goWeaponMaxLevel.SetActive(true);	uiSpriteWeaponUpButton.gameObject.SetActive(false);	break;
				case SACSVArenaUnlock.E_TYPE.Costume:		goCostumeMaxLevel.SetActive(true);	uiSpriteCostumeUpButton.gameObject.SetActive(false);	break;
				}
			}

			buttonGrayscale = m_eButtonState != E_BUTTON_STATE.Enable;
			labelGoldGrayscale = m_eButtonState != E_BUTTON_STATE.Enable && m_eButtonState != E_BUTTON_STATE.GoldLack;
		} 
	}
	/// <summary>
	/// Takes four skill description widgets from the GUI pool: one for the character, two for the
	/// weapon and one for the costume. Each is parented to its anchor with a reset local transform
	/// so it sits at the anchor's origin, and is shown as fixed. The base Awake runs only after all
	/// are in place.
	/// </summary>
	public override	void Awake()
	{
		m_uiSkillDescChar = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillDesc>(E_SHOW_TYPE.Default);
		m_uiSkillDescChar.uiLocalizeTitle.setKey = "TEXT_CHAR_SKILL_INFO_LABEL";
		m_uiSkillDescChar.tmCache.parent = tmCharDesc;
		m_uiSkillDescChar.tmCache.localPosition = Vector3.zero;
		m_uiSkillDescChar.tmCache.localRotation = Quaternion.identity;
		m_uiSkillDescChar.tmCache.localScale = Vector3.one;
		m_uiSkillDescChar.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		for(int i = 0; i < tmWeaonDesc.Length; ++i)
		{
			m_uiSkillDescWeapon[i] = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillDesc>(E_SHOW_TYPE.Default);
			m_uiSkillDescWeapon[i].tmCache.parent = tmWeaonDesc[i];
			m_uiSkillDescWeapon[i].tmCache.localPosition = Vector3.zero;
			m_uiSkillDescWeapon[i].tmCache.localRotation = Quaternion.identity;
			m_uiSkillDescWeapon[i].tmCache.localScale = Vector3.one;
			m_uiSkillDescWeapon[i].Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		}
		// Titles are set after the loop, so at least two weapon anchors must exist.
		m_uiSkillDescWeapon[0].uiLocalizeTitle.setKey = "TEXT_WEAPON_SKILL_INFO_LABEL";
		m_uiSkillDescWeapon[1].uiLocalizeTitle.setKey = "TEXT_WEAPON_CHARGE_SKILL_INFO_LABEL";
		m_uiSkillDescCostume = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillDesc>(E_SHOW_TYPE.Default);
		m_uiSkillDescCostume.uiLocalizeTitle.setKey = "TEXT_COSTUME_SKILL_INFO_LABEL";
		m_uiSkillDescCostume.tmCache.parent = tmCostumeDesc;
		m_uiSkillDescCostume.tmCache.localPosition = Vector3.zero;
		m_uiSkillDescCostume.tmCache.localRotation = Quaternion.identity;
		m_uiSkillDescCostume.tmCache.localScale = Vector3.one;
		m_uiSkillDescCostume.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

		base.Awake();
	}
	/// <summary>
	/// Rebuilds the panel after a language change so every formatted and localized text is redone.
	/// This is skipped while id is 0.
	/// </summary>
	public override void OnLocalize()
	{
		base.OnLocalize();
		if(id != 0)
			id = id;
	}
	/// <summary>
	/// Refreshes this panel first, then its neighbours. For costumes that is the simple info panel
	/// and the list's info; otherwise it is the name/piece panel. The list's object state is
	/// refreshed in every case.
	/// </summary>
	public void UpdateInfo()
	{
		id = id;
		if(type == SACSVArenaUnlock.E_TYPE.Costume)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = id;
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().UpdateInfo();
		} 
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = id;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().UpdateObjectState();
	}
	/// <summary>
	/// Sets the costume buttons. An id of 0 plays the costume tween forward. Otherwise an unowned
	/// costume (level 0) shows Get instead of Level Up, and Release is shown only when this costume
	/// is the one selected for the list's selected character.
	/// </summary>
	public void UpdateButtonState()
	{
		if(id == 0)
		{
			playCostume = true;
		}
		else
		{
			playCostume = false;
			if(GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id) == 0)
			{
				goCostumeLevelup.SetActive(false);
				goCostumeGet.SetActive(true);
			}
			else
			{
				goCostumeLevelup.SetActive(true);
				goCostumeGet.SetActive(false);
			}

			if(id == GSingletonMono<SAUserManager>.Inst.GetSelectCostume(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID))
			{
				goCostumeRelease.SetActive(true);
			}
			else
			{
				goCostumeRelease.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Turns buttonState into a yes/no answer and gives feedback on refusal. PieceLack shows a
	/// toast, and GoldLack opens a yes/no box whose yes leads to the gold shop and plays the popup
	/// sound. Total falls through to true.
	/// </summary>
	private bool _IsConditionEnough()
	{
		switch(m_eButtonState)
		{
		case E_BUTTON_STATE.Enable:
			return true;

		case E_BUTTON_STATE.MaxLevel:
			return false;

		case E_BUTTON_STATE.PieceLack:
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_LEVELUP_LACK_PIECE");
			return false;

		case E_BUTTON_STATE.GoldLack:
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxOkCB;
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_LEVELUP_LACK_GOLD_TITLE"), Localization.Get("TEXT_LEVELUP_LACK_GOLD_DESC"), SAUIMessageBox.E_BUTTON_TYPE.YesNo);
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP), false);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Does nothing while the match-setting popup is shown. Because buttonState can lag by up to
	/// 0.1 s, the level, piece and gold checks are repeated on fresh data. Gold, pieces, level and
	/// exp are changed locally before the request is sent.
	/// </summary>
	public void OnClickCharLevelUp()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow)
			return;

		if(_IsConditionEnough() == false)
			return;

		int nNowLevel			= GSingletonMono<SAUserManager>.Inst.GetCharLevel(id, 1);
		SACSVCharacterLevel.S_Data chLevelData	= GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, nNowLevel);
		if(GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(id) <= chLevelData.level.value)
			return;
		if(GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(id) < chLevelData.pieceAmount.value)
			return;
		if(GSingletonMono<SAUserManager>.Inst.gold < chLevelData.goldCost.value)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playUserExpInc = false;
		// OR-ing the flag keeps any other update flags already pending.
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Char;
		GSingletonMono<SAUserManager>.Inst.UpdateGold(-chLevelData.goldCost.value);
		GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(id, -chLevelData.pieceAmount.value);
		// The new level is the row's level plus one, for example row level 4 becomes 5.
		GSingletonMono<SAUserManager>.Inst.SetCharLevelUp(id, chLevelData.level.value + 1);
		GSingletonMono<SAUserManager>.Inst.exp += chLevelData.getUserExp.value;
		// The exp added to the user is also handed to the user info panel as expInc.
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc = chLevelData.getUserExp.value;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().type = SACSVArenaUnlock.E_TYPE.Character;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().id = id;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		SAWeb.Request<NetBase.CharLevelUp.Req>(this.OnWebResponseLevelUpCB, new NetBase.CharLevelUp.Req(id));
		SACSVCharacterVoice.S_Data characterVoiceData	= GSingleton<SACSVManager>.Inst.characterVoice.GetData(id);
		if(characterVoiceData.charLevelUp != null && 0 < characterVoiceData.charLevelUp.Length)
		{
			// Random.Range with int arguments excludes the upper bound, so the index is always
			// within the array.
			int nRandom = Random.Range(0, characterVoiceData.charLevelUp.Length);
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(characterVoiceData.charLevelUp[nRandom].value);
		}
		SAActon.Log(SAActon.E_TYPE.CharLevelUp, id, 1);
		SAAnalytics.CharLevelUp(id);
	}
	/// <summary>
	/// Follows the same checks and order as the character level-up, but plays no voice line.
	/// </summary>
	public void OnClickWeaponLevelUp()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow)
			return;

		if(_IsConditionEnough() == false)
			return;
		int nNowLevel			= GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id, 1);
		SACSVWeaponLevel.S_Data chLevelData	= GSingleton<SACSVManager>.Inst.weaponLevel.GetData(id, nNowLevel);
		if(GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(id) <= chLevelData.level.value)
			return;
		if(GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(id) < chLevelData.pieceAmount.value)
			return;
		if(GSingletonMono<SAUserManager>.Inst.gold < chLevelData.goldCost.value)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playUserExpInc = false;
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Weapon;
		GSingletonMono<SAUserManager>.Inst.UpdateGold(-chLevelData.goldCost.value);
		GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(id, -chLevelData.pieceAmount.value);
		GSingletonMono<SAUserManager>.Inst.SetWeaponLevelUp(id, chLevelData.level.value + 1);
		GSingletonMono<SAUserManager>.Inst.exp += chLevelData.getUserExp.value;
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc = chLevelData.getUserExp.value;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().type = SACSVArenaUnlock.E_TYPE.Weapon;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().id = id;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		SAWeb.Request<NetBase.WeaponLevelUp.Req>(this.OnWebResponseLevelUpCB, new NetBase.WeaponLevelUp.Req(id));

		SAActon.Log(SAActon.E_TYPE.WeaponLevelUp, id, 1);
		SAAnalytics.WeaponLevelUp(id);
	}
	/// <summary>
	/// Acts only for an owned costume (level above 0). It clears the costume selected for the
	/// list's selected character and the list's selectID, then redraws the costume buttons.
	/// </summary>
	public void OnClickCostumeRelease()
	{
		if(GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id) <= 0)
			return;

		GSingletonMono<SAUserManager>.Inst.SetSelectCostume(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID, 0);
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID = 0;
		UpdateButtonState();
		SAAnalytics.CostumeLevelUp(id);
	}
	/// <summary>
	/// A current level of 0 means this is the costume's first acquisition. The gold check below
	/// applies at every level, even though the button state exempts level 0 from GoldLack.
	/// </summary>
	public void OnClickCostumeLevelUp()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow)
			return;

		if (_IsConditionEnough() == false)
			return;

		int nNowLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id);
		SACSVCostumeLevel.S_Data chLevelData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, nNowLevel);
		if (GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(id) <= chLevelData.level.value)
			return;
		if (GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(id) < chLevelData.pieceAmount.value)
			return;
		if (GSingletonMono<SAUserManager>.Inst.gold < chLevelData.goldCost.value)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playUserExpInc = false;
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Costume;
		// The name/piece panel is pointed at this costume and shown before the pieces are
		// deducted.
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().type = type;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = id;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		GSingletonMono<SAUserManager>.Inst.UpdateGold(-chLevelData.goldCost.value);
		GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(id, -chLevelData.pieceAmount.value);
		GSingletonMono<SAUserManager>.Inst.SetCostumeLevelUp(id, chLevelData.level.value + 1);
		GSingletonMono<SAUserManager>.Inst.exp += chLevelData.getUserExp.value;
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc = chLevelData.getUserExp.value;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().type = SACSVArenaUnlock.E_TYPE.Costume;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().id = id;
		GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		SAWeb.Request<NetBase.CostumeLevelUp.Req>(this.OnWebResponseLevelUpCB, new NetBase.CostumeLevelUp.Req(id));

		int nCharID = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID;
		SACSVCharacterVoice.S_Data characterVoiceData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(nCharID);
		// On first acquisition the costume is selected for the list's selected character and its
		// "new costume" voice plays. On later levels a random level-up voice plays and the lobby
		// reloads that character wearing this costume.
		if (nNowLevel == 0)
		{
			GSingletonMono<SAUserManager>.Inst.SetSelectCostume(nCharID, id);
			UpdateButtonState();
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(characterVoiceData.newCostume.value);
		}
		else
		{
			if(characterVoiceData.charLevelUp != null && 0 < characterVoiceData.charLevelUp.Length)
			{
				int nRandom = Random.Range(0, characterVoiceData.charLevelUp.Length);
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(characterVoiceData.charLevelUp[nRandom].value);
			}
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(nCharID, id, 0, true);
		}

		SAActon.Log(SAActon.E_TYPE.CostumeLevelUp, id, 1);
		SAAnalytics.CostumeLevelUp(id);
	}
	/// <summary>
	/// Closes the message box, then switches the lobby to the shop. tabNext is set first so the
	/// shop opens on the gold tab.
	/// </summary>
	private void _OnMessageBoxOkCB()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);

		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Gold;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
	}
	/// <summary>
	/// Shared by all three level-up requests, and parses each response as a CharLevelUp.Ack.
	/// Success, Local and Redirects do nothing; Server, Web and Json errors disconnect using the
	/// request's URI.
	/// </summary>
	private void OnWebResponseLevelUpCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		NetBase.CharLevelUp.Ack ack = null;
		switch (SAWeb.Response<NetBase.CharLevelUp.Ack>(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
		case SAWeb.E_RESPONSE.Local:
			break;
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect(req.Uri.ToString());
			break;
		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}
}
