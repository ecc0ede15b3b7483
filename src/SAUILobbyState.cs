/*
 * Runs the lobby's top status bar: level and experience, arena grade and win points, mail badge,
 * and the shop, mail, option and back buttons. Update polls the user, mail and lobby singletons
 * each frame and redraws only values that changed, using m_nExp and m_nMailCount as caches that
 * Show resets to -1 to force a full redraw. The mode property swaps between an info layout and a
 * sub-menu layout. In the sub-menu layout the user info block stays hidden except while expInc
 * plays an experience gain animation that slides it in. _FitPosition lays the widgets out for the
 * screen ratio and reruns on every resize.
 */
using System;
using UnityEngine;

public class SAUILobbyState : GUIBase
{
	public UILabel uiLabelLevel;
	public UISprite uiSpriteExp;
	public UILabel uiLabelExp;
	public UIProgressBar uiProgressBarExp;
	public UILabel uiLabelArenaGrade;
	public UISprite uiSpriteArenaGrade;
	public UISprite uiSpriteArenaGradeScoreBG;
	public UISprite uiSpriteArenaGradeBG;
	public UILabel uiLabelGold;
	public UILabel uiLabelCash;
	public UILabel uiLabelMailCount;
	public GameObject goMailCount;
	public UILabel uiLabelSubTitle;
	public GameObject goInfo;
	public GameObject goSubMenu;
	public UISprite uiSpriteBackButton;
	public TweenPosition tpUserInfo;
	public TweenAlpha taUserInfo;
	public GUIValueAnimation uiValueAniUserExp;
	public UILocalize uiLcalizeSubTitle;
	public TweenAlpha tweenAlphaExp;
	public TweenAlpha tweenAlphaGold;
	public TweenAlpha tweenAlphaCash;
	public Transform tmUserInfo;
	public Transform tmGold;
	public Transform tmCash;
	public Transform tmMail;
	public Transform tmOption;
	public UISprite uiSpriteGoldIcon;
	public UISprite uiSpriteCashIcon;

	private E_MODE m_eMode = E_MODE.Total;
	/// <summary>
	/// -1 differs from any non-negative count or exp, so it makes Update redraw the mail badge and
	/// level on the next frame.
	/// </summary>
	private int m_nMailCount = -1;
	private int m_nExp = -1;

	public Action callbackBack { get; set; }

	/// <summary>
	/// Mode requested for the next Show; Total means none, and Show sets it back to Total once
	/// applied.
	/// </summary>
	public E_MODE modeReserve { get; set; }

	public E_MODE mode
	{
		get
		{
			return m_eMode;
		}
		set
		{
			// Nothing happens when the mode is unchanged, so re-assigning the current mode does
			// not snap tweens or toggle objects; assigning Total only stores the value.
			if (m_eMode != value)
			{
				m_eMode = value;
				switch (value)
				{
				case E_MODE.Info:
					goInfo.SetActive(true);
					goSubMenu.SetActive(false);
					if (!tpUserInfo.gameObject.activeSelf)
					{
						tpUserInfo.gameObject.SetActive(true);
					}
					// The user info tweens are stopped and snapped to their end values, so the
					// info layout shows the block fully in place without animating.
					tpUserInfo.enabled = false;
					tpUserInfo.value = tpUserInfo.to;
					taUserInfo.enabled = false;
					taUserInfo.value = taUserInfo.to;
					break;
				case E_MODE.SubMenu:
					goInfo.SetActive(false);
					goSubMenu.SetActive(true);
					tpUserInfo.gameObject.SetActive(false);
					break;
				}
			}
		}
	}

	public int expInc
	{
		set
		{
			// A positive gain animates the bar from the pre-gain experience up to the current one.
			// Example: user exp 1200 and value 300 give startExp 900; the level and bar bounds
			// come from 900 and the animation targets 1200, with delay and duration taken from the
			// lobby's experience item effect.
			if (0 < value)
			{
				int startExp = GSingletonMono<SAUserManager>.Inst.exp - value;
				int level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(startExp);
				SACSVUserLevel.S_Data levelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(level);
				uiValueAniUserExp.startDelay = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().uiGetItemFXExp.startTime;
				uiValueAniUserExp.duration = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().uiGetItemFXExp.endTime;
				uiValueAniUserExp.value = startExp;
				uiValueAniUserExp.progressBarTotal = levelData.needExp.value;
				uiValueAniUserExp.progressBarStart = levelData.totalExp.value;
				uiValueAniUserExp.valueStart = levelData.totalExp.value;
				// OnValueAniExpCB is called as the value changes and replaces the bar bounds once
				// the value reaches progressBarTotal.
				uiValueAniUserExp.callbackChanged = OnValueAniExpCB;
				uiValueAniUserExp.target = startExp + value;
				uiValueAniUserExp.enabled = true;
				if (m_eMode == E_MODE.SubMenu)
				{
					tpUserInfo.gameObject.SetActive(true);
					tpUserInfo.delay = 0f;
					taUserInfo.delay = 0f;
					tpUserInfo.PlayForward();
					taUserInfo.PlayForward();
				}
			}
			else if (m_eMode == E_MODE.SubMenu)
			{
				// A zero or negative gain in sub-menu mode slides the block back out. When the
				// block is visible the reverse waits 0.5 seconds, and OnEndTweenPositionUserInfo
				// deactivates it when the reverse ends.
				if (tpUserInfo.gameObject.activeSelf)
				{
					tpUserInfo.delay = 0.5f;
					taUserInfo.delay = 0.5f;
				}
				tpUserInfo.PlayReverse();
				taUserInfo.PlayReverse();
			}
		}
	}

	public string titleID
	{
		set
		{
			if (!uiLcalizeSubTitle.key.Equals(value))
			{
				uiLcalizeSubTitle.setKey = value;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Layout is applied once on wake and then again on each resize reported by SAUIFitManager.
		_FitPosition();
		SAUIFitManager fitManager = GSingletonMono<SAUIFitManager>.Inst;
		fitManager.callbackResize += _FitPosition;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			int arenaGrade = GSingletonMono<SAUserManager>.Inst.arenaGrade;
			SACSVArenaGrade.S_Data gradeData = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
			m_nMailCount = -1;
			m_nExp = -1;
			uiSpriteArenaGrade.spriteName = gradeData.icon.value;
			uiSpriteArenaGradeScoreBG.spriteName = gradeData.iconScore.value;
			uiSpriteArenaGradeBG.spriteName = gradeData.iconBG.value;
			uiLabelArenaGrade.text = string.Format("{0}", GSingletonMono<SAUserManager>.Inst.winPoint);
			// This block runs only when modeReserve differs from the current mode. It then stops
			// the running exp and user info tweens and hides the exp, gold and cash fade effects.
			// It does this even when modeReserve is Total and the mode stays as it is.
			if (mode != modeReserve)
			{
				uiValueAniUserExp.enabled = false;
				tpUserInfo.enabled = false;
				taUserInfo.enabled = false;
				if (modeReserve != E_MODE.Total)
				{
					mode = modeReserve;
					modeReserve = E_MODE.Total;
				}
				tweenAlphaExp.gameObject.SetActive(false);
				tweenAlphaGold.gameObject.SetActive(false);
				tweenAlphaCash.gameObject.SetActive(false);
			}
		}
		return true;
	}

	private void Update()
	{
		// While the exp animation runs, it drives the level display itself through
		// OnValueAniExpCB, so the real exp is shown only once the animation is disabled.
		if (!uiValueAniUserExp.enabled)
		{
			_UpdateUserLevel(GSingletonMono<SAUserManager>.Inst.exp);
		}
		if (m_nMailCount != GSingletonMono<SAMailManager>.Inst.count)
		{
			if (0 < GSingletonMono<SAMailManager>.Inst.count)
			{
				uiLabelMailCount.text = string.Format("{0}", GSingletonMono<SAMailManager>.Inst.count);
				goMailCount.SetActive(true);
			}
			else
			{
				goMailCount.SetActive(false);
			}
			m_nMailCount = GSingletonMono<SAMailManager>.Inst.count;
		}
		// The back button is grayed while the lobby is in team making and the team wait screen is
		// inviting; OnClickBack refuses clicks on a grayed button.
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.TeamMake && GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().IsInvitingState())
		{
			uiSpriteBackButton.grayscale = 1f;
		}
		else
		{
			uiSpriteBackButton.grayscale = 0f;
		}
	}

	private void _FitPosition()
	{
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._18x9:
			goInfo.transform.localPosition = new Vector3(-90f, 0f, 0f);
			goSubMenu.transform.localPosition = new Vector3(-29f, 0f, 0f);
			tmUserInfo.localPosition = new Vector3(-420f, 0f, 0f);
			tmGold.localPosition = new Vector3(-200f, -13f, 0f);
			tmCash.localPosition = new Vector3(140f, -13f, 0f);
			tmMail.localPosition = new Vector3(570f, -57f, 0f);
			tmOption.localPosition = new Vector3(660f, -57f, 0f);
			break;
		case SAUIFitManager.E_RATIO._IPhoneX:
			goInfo.transform.localPosition = new Vector3(-116f, 0f, 0f);
			goSubMenu.transform.localPosition = new Vector3(-89f, 0f, 0f);
			tmUserInfo.localPosition = new Vector3(-401f, 0f, 0f);
			tmGold.localPosition = new Vector3(-180f, -13f, 0f);
			tmCash.localPosition = new Vector3(150f, -13f, 0f);
			tmMail.localPosition = new Vector3(621f, -57f, 0f);
			tmOption.localPosition = new Vector3(712f, -57f, 0f);
			break;
		default:
			goInfo.transform.localPosition = new Vector3(0f, 0f, 0f);
			goSubMenu.transform.localPosition = new Vector3(0f, 0f, 0f);
			tmUserInfo.localPosition = new Vector3(-334f, 0f, 0f);
			tmGold.localPosition = new Vector3(-128f, -13f, 0f);
			tmCash.localPosition = new Vector3(170f, -13f, 0f);
			tmMail.localPosition = new Vector3(489f, -57f, 0f);
			tmOption.localPosition = new Vector3(580f, -57f, 0f);
			break;
		}
		// From and to share the laid-out x, so sliding in and out moves the block only along the
		// axes where from and to differ, and it always lands at the current layout's x.
		tpUserInfo.from.x = tmUserInfo.localPosition.x;
		tpUserInfo.to.x = tmUserInfo.localPosition.x;
	}

	public void OnClickUserInfo()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc = 0;
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
	}

	public void OnClickMail()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
	}

	public void OnClickOption()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
	}

	public void OnClickArenaGrade()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ArenaGrade;
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN), false, null, true, 0f, false, 1f, 100f, 1f);
	}

	public void OnClickBack()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		// Back is accepted only when no lobby tween runs, the lobby state is Total, the button is
		// active in the hierarchy and it is not grayed.
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state != SAUISceneLobby.E_STATE.Total)
		{
			return;
		}
		if (!uiSpriteBackButton.gameObject.activeInHierarchy)
		{
			return;
		}
		if (Mathf.Approximately(uiSpriteBackButton.grayscale, 1f))
		{
			return;
		}
		// callbackBack runs at most once: it is cleared after being called and before the lobby
		// goes back.
		if (callbackBack != null)
		{
			callbackBack();
			callbackBack = null;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Back();
	}

	public void OnClickShopGold()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		// Inside the shop the tab is switched directly. From another menu, the menu-in sound plays
		// and tabNext is stored before the menu changes to Shop.
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.Shop)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Gold;
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN), false, null, true, 0f, false, 1f, 100f, 1f);
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Gold;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
		}
	}

	public void OnClickShopCash()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
		{
			return;
		}
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.Shop)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Cash;
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN), false, null, true, 0f, false, 1f, 100f, 1f);
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Cash;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
		}
	}

	private void _UpdateUserLevel(int exp)
	{
		// m_nExp holds the last drawn exp, so the labels and bar are rebuilt only on change.
		if (m_nExp == exp)
		{
			return;
		}
		int level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(exp);
		SACSVUserLevel.S_Data levelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(level);
		// Example: exp 1500, with totalExp 1000 and needExp 800 for its level, gives levelExp 500,
		// the label 500 / 800 and a bar value of 0.625.
		int levelExp = exp - levelData.totalExp.value;
		uiLabelLevel.text = string.Format("{0}", level);
		uiLabelExp.text = string.Format("{0:N0} / {1:N0}", levelExp, levelData.needExp.value);
		uiProgressBarExp.value = (float)levelExp / (float)levelData.needExp.value;
		m_nExp = exp;
	}

	public void OnEndTweenPositionUserInfo()
	{
		// Only the end of a reverse play hides the block; the end of a forward play leaves it
		// visible.
		if (tpUserInfo.direction == AnimationOrTween.Direction.Reverse)
		{
			tpUserInfo.gameObject.SetActive(false);
		}
	}

	public void OnEndTweenAlphaExpCB()
	{
		tweenAlphaExp.gameObject.SetActive(false);
	}

	public void OnEndTweenAlphaGoldCB()
	{
		tweenAlphaGold.gameObject.SetActive(false);
	}

	public void OnEndTweenAlphaCashCB()
	{
		tweenAlphaCash.gameObject.SetActive(false);
	}

	private void OnValueAniExpCB(float value)
	{
		// The first change of a burst reactivates the fade effect and restarts it from the
		// beginning; OnEndTweenAlphaExpCB deactivates it when the fade ends, so a later change
		// starts it again.
		if (!tweenAlphaExp.gameObject.activeSelf)
		{
			tweenAlphaExp.ResetToBeginning();
			tweenAlphaExp.PlayForward();
			tweenAlphaExp.gameObject.SetActive(true);
		}
		// Once the animated value reaches progressBarTotal, the level is looked up for that value.
		// The bar's total, start and value start are replaced with that level's bounds, and the
		// labels are redrawn for the same value.
		if (uiValueAniUserExp.progressBarTotal <= value)
		{
			int exp = (int)value;
			int level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(exp);
			SACSVUserLevel.S_Data levelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(level);
			uiValueAniUserExp.progressBarTotal = levelData.needExp.value;
			uiValueAniUserExp.progressBarStart = levelData.totalExp.value;
			uiValueAniUserExp.valueStart = levelData.totalExp.value;
			_UpdateUserLevel(exp);
		}
	}

	/// <summary>
	/// Same restart-once pattern as the exp effect, ended by OnEndTweenAlphaGoldCB; the cash
	/// callback below pairs with OnEndTweenAlphaCashCB.
	/// </summary>
	public void OnValueAniGoldCB()
	{
		if (!tweenAlphaGold.gameObject.activeSelf)
		{
			tweenAlphaGold.ResetToBeginning();
			tweenAlphaGold.PlayForward();
			tweenAlphaGold.gameObject.SetActive(true);
		}
	}

	public void OnValueAniCashCB()
	{
		if (!tweenAlphaCash.gameObject.activeSelf)
		{
			tweenAlphaCash.ResetToBeginning();
			tweenAlphaCash.PlayForward();
			tweenAlphaCash.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Total serves as the none value: the initial mode and the empty modeReserve.
	/// </summary>
	public enum E_MODE
	{
		Info = 0,
		SubMenu = 1,
		Total = 2,
	}
}
