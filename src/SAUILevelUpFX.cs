/*
 * Plays the lobby level-up presentation for a character, costume or weapon. Setting type and then
 * id fills a list of rows comparing the previous and current level. Show hides the surrounding
 * lobby panels, copies the main camera onto a background camera and starts OnPlay. OnPlay spawns
 * an effect on the lobby character, fades its grayscale, then reveals a title and each levelled-up
 * row with value animations; their callbacks update labels and a looping sound. A close click
 * during playback raises the shared time scale, and a close click afterwards restores the panels
 * and returns pooled objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUILevelUpFX : GUIBase
{
	public Camera cameraBG;
	public GameObject goObjLevelUp;
	public GameObject goInfo;
	public Transform tmText;
	public UILabel uiLabelTitle;
	public UIGrid uiGrid;
	public GameObject goStatus;
	public GameObject goBuff;
	public UISprite uiSpriteStatusIcon;
	public UILabel uiLabelStatus;
	public UILabel uiLabelStatusValue;
	public GUIValueAnimation uiValueAniStatus;
	public UISprite uiSpriteBuffIcon;
	public UILabel uiLabelBuffValue;
	public GUIValueAnimation uiValueAniBuff;

	private SAObjectEffect m_objEffect = null;
	private GCryptValue<int> m_cvID;
	private GCryptValue<int> m_cvAmount;
	/// <summary>
	/// Rows filled by the id setter. OnPlay shows only those flagged isLevelUp, and the buff
	/// callback reads the row at m_nSelBuff.
	/// </summary>
	private List<SAUISkillDesc.S_Data> m_listSkillDesc = new List<SAUISkillDesc.S_Data>();
	/// <summary>
	/// Stays Total until id is set; OnPlay's title switch has no case for it, so the title label
	/// keeps its previous text.
	/// </summary>
	private SAUISkillDesc.E_LEVELUP_TYPE m_eLevelUp = SAUISkillDesc.E_LEVELUP_TYPE.Total;
	private int m_nSelBuff = 0;
	/// <summary>
	/// Non-null while OnPlay runs; OnClickClose uses it to choose between speeding up and closing.
	/// </summary>
	private Coroutine m_coroutinePlay = null;
	/// <summary>
	/// Looping stat sound that plays while a value animation is still counting toward its target.
	/// </summary>
	private GSound m_sound = null;
	/// <summary>
	/// Pooled text object created on the first show and returned to the pool on hide.
	/// </summary>
	private GameObject m_goText = null;
	public SACSVArenaUnlock.E_TYPE type
	{
		get;
		set;
	}

	public int id
	{
		get
		{
			return m_cvID.value;
		}
		set
		{
			// The current level is read from the user manager and compared with level - 1, so the
			// new level must already be recorded. For example, level 5 yields rows comparing 4
			// with 5. A type other than these three leaves the list and m_eLevelUp unchanged, so
			// type must be set before id.
			int level = 0;
			m_cvID.value	= value;
			switch(type)
			{
				case SACSVArenaUnlock.E_TYPE.Character:
					level = GSingletonMono<SAUserManager>.Inst.GetCharLevel(value);

					m_eLevelUp = SAUISkillDesc.GetCharData(m_listSkillDesc, value, level - 1, level, false, true);
					break;
				case SACSVArenaUnlock.E_TYPE.Costume:
					level = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(value);

					m_eLevelUp = SAUISkillDesc.GetCostumeData(m_listSkillDesc, value, level - 1, level, false);
					break;
				case SACSVArenaUnlock.E_TYPE.Weapon:
					level = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value);

					m_eLevelUp = SAUISkillDesc.GetWeaponData(m_listSkillDesc, value, level - 1, level, false, true);
					break;
			}
		}
	}
	// MonoBehaviour
	public override void		Awake()
	{
		base.Awake();

		// Both animations start disabled; OnPlay enables each one only after its start value and
		// target are filled.
		uiValueAniStatus.enabled = false;
		uiValueAniStatus.callbackChanged = this.OnValueAniStatusCB;

		uiValueAniBuff.enabled = false;
		uiValueAniBuff.callbackChanged = this.OnValueAniBuffCB;
	}
	/*----------------------------------------------------------------------------------------------*/
	public override bool		Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(base.Show(IsShow, ePopup, eType) == false)
			return false;

		if(IsShow == true)
		{
			// The text object is added only once and is reused on later shows until hide returns
			// it.
			if(null == m_goText)
			{
				m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add("Effect/Prefabs/UI_Text/text_levelup", true, tmText);
				if(null != m_goText)
				{
					Transform tm = m_goText.transform;
					tm.localPosition = Vector3.zero;
					tm.localRotation = Quaternion.identity;
					tm.localScale = Vector3.one;
					GLayer.SetLayer(m_goText, tmText.gameObject.layer);
				}
			}
			goObjLevelUp.SetActive(false);
			uiValueAniStatus.enabled = false;
			uiValueAniBuff.enabled = false;

			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().visible = false;
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().visible = false;
			// Costume uses the list and simple-info panels, other types the select panel. Hide
			// restores the pair chosen by type at that time, so type should not change while this
			// is shown.
			if(type == SACSVArenaUnlock.E_TYPE.Costume)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().visible = false;
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().visible = false;
			}
			else
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>().visible = false;

			// The background camera takes the main camera's transform and field of view, so the
			// view stays the same when the lobby camera is turned off.
			Transform tmOrig				= cameraBG.transform;
			Transform tmTarget				= Camera.main.transform;
			tmOrig.position					= tmTarget.position;
			tmOrig.rotation					= tmTarget.rotation;
			tmOrig.localScale				= tmTarget.localScale;
			cameraBG.fieldOfView			= Camera.main.fieldOfView;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = false;
			goInfo.SetActive(false);

			m_coroutinePlay = StartCoroutine(OnPlay());
		}
		else
		{
			if(null != m_goText)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_goText = null;
			}

			// Level-up display on the name piece stays set from OnPlay until this point.
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().playLevelUp = false;

			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().visible = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().visible = true;
			// Assigning the name piece its own id runs its id setter again with the same value.
			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id;
			if(type == SACSVArenaUnlock.E_TYPE.Costume)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().visible = true;
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().visible = true;
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().Show(false, E_POPUP_TYPE.Fixed);
			}
			else
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>().visible = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = true;

			// Stops OnPlay and any grayscale fades when hidden mid-playback; the effect is
			// returned to the pool just after.
			StopAllCoroutines();

			if(null != m_objEffect)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objEffect.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_objEffect = null;
			}

			GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().UpdateInfo();
			// The lobby's experience increase plays only once this popup closes.
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().playUserExpInc = true;
		}
		return true;
	}
	/*----------------------------------------------------------------------------------------------*/
	private IEnumerator			OnCharGrayscale(SAObject obj, float startDelay, float duration)
	{
		if(null == obj)
			yield break;

		// Grayscale is only animated when the object is not already near 0. The fade uses unscaled
		// time multiplied by GUIManager.TIME_SCALE, so a close click shortens it. With duration 1
		// and scale 100, a frame step of 0.01 s alone reaches the end.
		if(Mathf.Approximately(obj.grayscale, 0.0f) == false)
		{
			yield return StartCoroutine(GUIManager.OnDelay(startDelay));
			float fTime = 0.0f;
			while(true)
			{
				fTime += Time.unscaledDeltaTime * GUIManager.TIME_SCALE;
				// The fade always starts from 1, whatever grayscale value the object had.
				obj.grayscale = Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp01(fTime / duration));
				if(fTime >= duration)
					break;
				yield return null;
			}
		}
		else
			yield return null;
	}
	private IEnumerator			OnPlay()
	{
		// The effect is parented under the lobby character's transform and reset to a local
		// identity pose, so it follows the character.
		if(null != (m_objEffect = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>("Effect/Prefabs/Common/effect_common_levelup", true, GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.tmCache)))
		{
			m_objEffect.tmCache.localPosition = Vector3.zero;
			m_objEffect.tmCache.localRotation = Quaternion.identity;
			m_objEffect.tmCache.localScale = Vector3.one;
			GLayer.SetLayer(m_objEffect.gameObject, SAObject.layerMask[11]);
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().playLevelUp = true;
		StartCoroutine(OnCharGrayscale(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar, 1.0f, 1.0f));
		if(type == SACSVArenaUnlock.E_TYPE.Costume)
		{
			int nLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id);
			SACSVCostumeLevel.S_Data data = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, nLevel);
			// The costume decoration also fades, but only when that costume level's data adds
			// parts.
			if(data.addParts.value == true)
			{
				StartCoroutine(OnCharGrayscale(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco, 1.0f, 1.0f));
			}
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.animator.SetTrigger("LevelUp");
		// Each wait is followed by resetting the time scale to 1. A speed-up from OnClickClose
		// therefore lasts only through the step in progress.
		yield return StartCoroutine(GUIManager.OnDelay(2.0f));
		_UpdateTimeScale(1.0f);
		goObjLevelUp.SetActive(true);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_TEXT_POP), false);
		yield return StartCoroutine(GUIManager.OnDelay(0.5f));
		_UpdateTimeScale(1.0f);

		goInfo.SetActive(true);
		goStatus.SetActive(false);
		goBuff.SetActive(false);
		goStatus.transform.localPosition = Vector3.zero;
		goBuff.transform.localPosition = Vector3.zero;
		// The title follows the level-up kind chosen in the id setter.
		switch(m_eLevelUp)
		{
			case SAUISkillDesc.E_LEVELUP_TYPE.CharStatus:
				uiLabelTitle.text = Localization.Get("TEXT_CHAR_STAT_INFO_LABEL");
				break;
			case SAUISkillDesc.E_LEVELUP_TYPE.CharSkill:
				uiLabelTitle.text = Localization.Get("TEXT_CHAR_SKILL_INFO_LABEL");
				break;
			case SAUISkillDesc.E_LEVELUP_TYPE.WeaponNormal:
				uiLabelTitle.text = Localization.Get("TEXT_WEAPON_STAT_INFO_LABEL");
				break;
			case SAUISkillDesc.E_LEVELUP_TYPE.WaeaponSkill:
				uiLabelTitle.text = Localization.Get("TEXT_WEAPON_SKILL_INFO_LABEL");
				break;
			case SAUISkillDesc.E_LEVELUP_TYPE.WeaponCharge:
				uiLabelTitle.text = Localization.Get("TEXT_WEAPON_CHARGE_SKILL_INFO_LABEL");
				break;
			case SAUISkillDesc.E_LEVELUP_TYPE.Costume:
				uiLabelTitle.text = Localization.Get("TEXT_COSTUME_SKILL_INFO_LABEL");
				break;

		}
		yield return StartCoroutine(GUIManager.OnDelay(0.5f));
		_UpdateTimeScale(1.0f);
		GUIValueAnimation uiValueAni = null;
		// There is one status panel and one buff panel, so a later row of the same kind overwrites
		// an earlier one's labels and values.
		for(int i = 0, iMax = m_listSkillDesc.Count; i < iMax; ++i)
		{
			if(m_listSkillDesc[i].isLevelUp == false)
				continue;
			switch(m_listSkillDesc[i].type)
			{
				case SAUISkillDesc.E_TYPE.Status:
					goStatus.SetActive(true);
					uiSpriteStatusIcon.spriteName = m_listSkillDesc[i].icon;
					uiLabelStatus.text = m_listSkillDesc[i].name;
					// A status row animates from now[0] to next[0].
					uiLabelStatusValue.text = string.Format("{0}", m_listSkillDesc[i].now[0]);
					uiValueAniStatus.value = m_listSkillDesc[i].now[0];
					uiValueAniStatus.target = m_listSkillDesc[i].next[0];
					uiValueAni = uiValueAniStatus;
					break;
				case SAUISkillDesc.E_TYPE.Buff:
					// A buff row's name is a format string taking four values. selChangeValue
					// picks which index drives the animation, and m_nSelBuff records the row for
					// OnValueAniBuffCB.
					int valueIndex = m_listSkillDesc[i].selChangeValue;
					goBuff.SetActive(true);
					uiSpriteBuffIcon.spriteName = m_listSkillDesc[i].icon;
					uiLabelBuffValue.text = string.Format(m_listSkillDesc[i].name, m_listSkillDesc[i].now[0], m_listSkillDesc[i].now[1], m_listSkillDesc[i].now[2], m_listSkillDesc[i].now[3]);
					uiValueAniBuff.value = m_listSkillDesc[i].now[valueIndex];
					uiValueAniBuff.target = m_listSkillDesc[i].next[valueIndex];
					m_nSelBuff = i;
					uiValueAni = uiValueAniBuff;
					break;
			}
			// The grid is laid out after each panel turns on; the value animation starts 0.2
			// seconds later.
			uiGrid.Reposition();
			yield return StartCoroutine(GUIManager.OnDelay(0.2f));
			if(null != uiValueAni)
				uiValueAni.enabled = true;
			_UpdateTimeScale(1.0f);
		}
		yield return StartCoroutine(GUIManager.OnDelay(1.0f));
		_UpdateTimeScale(1.0f);

		// Cleared on normal completion so the next close click hides the popup.
		m_coroutinePlay = null;
	}
	/*----------------------------------------------------------------------------------------------*/
	// UI EVENT
	public void					OnClickClose()
	{
		// While playing, a click only speeds up playback; a second click after playback ends is
		// needed to close.
		if(null == m_coroutinePlay)
			Show(false, E_POPUP_TYPE.Total);
		else
			_UpdateTimeScale(100.0f);
	}
	/*----------------------------------------------------------------------------------------------*/
	// PRIVATE
	private void				_ReleaseSound()
	{
		if(null != m_sound)
		{
			GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
			m_sound = null;
		}
	}
	private void				OnValueAniStatusCB(float value)
	{
		// The looping sound starts on the first change and is released once the value is
		// approximately at its target.
		if(Mathf.Approximately(value, uiValueAniStatus.target))
			_ReleaseSound();
		else if(null == m_sound)
		{
			m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_STAT), true);
		}
	}
	private void				OnValueAniBuffCB(float value)
	{
		// 텍스트 갱신
		if(m_nSelBuff < 0 || m_listSkillDesc.Count <= m_nSelBuff)
			return;
		int changeValue = m_listSkillDesc[m_nSelBuff].selChangeValue;
		// The fraction is the animated value divided by the target, and it is applied to all four
		// fields. With now 10, next 20 and value 15, it is 0.75 and that field shows 10 + 10 *
		// 0.75 = 17.5. At the target, every field shows its next value.
		float lerpValue = value / m_listSkillDesc[m_nSelBuff].next[changeValue];
			uiLabelBuffValue.text = string.Format(m_listSkillDesc[m_nSelBuff].name,
				m_listSkillDesc[m_nSelBuff].now[0] + ((m_listSkillDesc[m_nSelBuff].next[0] - m_listSkillDesc[m_nSelBuff].now[0]) * lerpValue),
				m_listSkillDesc[m_nSelBuff].now[1] + ((m_listSkillDesc[m_nSelBuff].next[1] - m_listSkillDesc[m_nSelBuff].now[1]) * lerpValue),
				m_listSkillDesc[m_nSelBuff].now[2] + ((m_listSkillDesc[m_nSelBuff].next[2] - m_listSkillDesc[m_nSelBuff].now[2]) * lerpValue),
				m_listSkillDesc[m_nSelBuff].now[3] + ((m_listSkillDesc[m_nSelBuff].next[3] - m_listSkillDesc[m_nSelBuff].now[3]) * lerpValue));

		if(Mathf.Approximately(value, uiValueAniBuff.target))
			_ReleaseSound();
		else if(null == m_sound)
		{
			m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_STAT), true);
		}
	}
	private void				_UpdateTimeScale(float scale)
	{
		// Character animator, effect animator and the shared GUIManager.TIME_SCALE all take the
		// same speed, so animations and timed waits stay in step.
		if(null != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar)
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.animator.speed = scale;
		if(null != m_objEffect)
			m_objEffect.animator.speed = scale;
		GUIManager.TIME_SCALE = scale;
	}
}
