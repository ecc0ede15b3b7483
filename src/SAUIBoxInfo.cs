/*
 * Shows one reward-box slot as a popup and offers three ways to open the box. Setting slot loads
 * the box record, spawns a pooled box model under tmBoxPos, fills in the reward ranges and picks
 * which open buttons are active from the box state. Update keeps the remaining-time label, the
 * cash cost and the progress bar current, and it closes the popup once time runs out. The Open
 * button starts a timed open and sends BoxUse. The Ads button plays a reward ad and then sends the
 * ADBegin and ADEnd requests. The cash button spends the cost cached in m_cvOpenCash, shows
 * SAUIOpenBox and fills it from the BoxOpenImmediately ack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

public class SAUIBoxInfo : GUIBase
{
	// 코드 상에서 사용하는 UI컴퍼넌트들
	public UILabel uiLabelGold;
	public UILabel uiLabelChar;
	public UILabel uiLabelWeapon;
	public UILabel uiLabelTime;
	public UILabel uiLabelOpenCash;
	public UILabel uiLabelAd;
	public UILabel uiLabelAdTooltip;
	public GameObject goButtonOpen;
	public GameObject goButtonCash;
	public GameObject goButtonAds;
	public GameObject goAdsTooltip;
	public UIGrid uiGridButton;

	public Transform tmBoxPos;
	public UIProgressBar uiProgressBarTime;
	public Camera cameraObject;

	// AD 보상 버튼을 컨트롤
	public UISprite uiSpriteAdButton;

	/// <summary>
	/// Box record for m_nSlot. It stays null when the slot has no box, which makes Update do
	/// nothing.
	/// </summary>
	private SAUserManager.S_Box m_stBox = null;
	private int m_nSlot = -1;
	/// <summary>
	/// Cash cost of an immediate open. Update writes it only when the remaining time changes, and
	/// OnClickOpenCash charges exactly this cached value.
	/// </summary>
	private GCryptValue<int> m_cvOpenCash;
	/// <summary>
	/// Pooled 3D box model owned by this popup. It is returned to the pool on hide or before a new
	/// one is spawned.
	/// </summary>
	private SAObjectBoxUI m_objBoxUI = null;
    /// <summary>
    /// Last remaining-time value Update reacted to. Show sets it to -1 so the next Update rebuilds
    /// the labels and the cost.
    /// </summary>
    private int m_nTime = 0;
    
    /// <summary>
    /// Set this before or while the popup shows. The setter releases any earlier model first, so
    /// switching slots never leaves two pooled models attached. If the slot has no box, labels and
    /// buttons keep their previous values.
    /// </summary>
    public int slot
	{
		set
		{
			m_nSlot = value;

			if(null != (m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData(m_nSlot)))
			{
				var stCSVUserLevel = GSingleton<SACSVManager>.Inst.userLevel.GetData(GSingletonMono<SAUserManager>.Inst.level);
				var eBoxState = GSingletonMono<SAUserManager>.Inst.GetBoxState(m_nSlot);

				var stCSVBoxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stBox.boxGrade);
				var stCSVBoxReward = GSingleton<SACSVManager>.Inst.boxReward.GetData(m_stBox.arenaGrade, m_stBox.boxGrade);

				_ReleaseObject();

				if(null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(stCSVBoxInfo.prefab.value)))
				{
					m_objBoxUI.slot = m_nSlot;
					m_objBoxUI.parent = tmBoxPos;
					m_objBoxUI.animator.enabled = true;
					m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
				}

				// Example: goldMin 10, goldMax 20 and boxGoldInc 5 give "10~20 (+5)". With an
				// increase of 0 the text is "10~20 " with a trailing space.
				uiLabelGold.text = string.Format("{0}~{1} {2}", stCSVBoxReward.goldMin.value, stCSVBoxReward.goldMax.value, stCSVUserLevel.boxGoldInc.value == 0? string.Empty : string.Format("(+{0})", stCSVUserLevel.boxGoldInc.value));
				uiLabelChar.text = string.Format("{0}~{1} {2}", stCSVBoxReward.characterMin.value, stCSVBoxReward.characterMax.value, stCSVUserLevel.boxCharInc.value == 0? string.Empty : string.Format("(+{0})", stCSVUserLevel.boxCharInc.value));
				uiLabelWeapon.text = string.Format("{0}~{1} {2}", stCSVBoxReward.weaponMin.value, stCSVBoxReward.weaponMax.value, stCSVUserLevel.boxWeaponInc.value == 0? string.Empty : string.Format("(+{0})", stCSVUserLevel.boxWeaponInc.value));

				// Any other state leaves all three buttons as they were.
				switch(eBoxState)
				{
					case SACSVBoxInfo.E_BOX_STATE.Open:
						goButtonOpen.SetActive(true);
						goButtonCash.SetActive(true);
						goButtonAds.SetActive(false);

						break;

					case SACSVBoxInfo.E_BOX_STATE.Ads:
						goButtonOpen.SetActive(false);
						goButtonCash.SetActive(true);
						goButtonAds.SetActive(true);

						break;

					case SACSVBoxInfo.E_BOX_STATE.Cash:
						goButtonOpen.SetActive(false);
						goButtonCash.SetActive(true);
						goButtonAds.SetActive(false);

						break;
				}

				// The grid lays the buttons out again because the set of active ones may have
				// changed.
				uiGridButton.repositionNow = true;
			}

			// Called directly so the time label and cost are filled in at once, provided leftTime
			// differs from the cached m_nTime.
			Update();
		}
	}

	/// <summary>
	/// The model's visibility is re-checked against the new parent's layer.
	/// </summary>
	public override Transform parent
	{
		set
		{
			base.parent = value;
			UpdateLayer(value.gameObject.layer);
		}
	}

	public override void Awake()
	{
		base.Awake();

		// The camera FOV is set once here, and the resize callback re-applies it whenever the
		// screen ratio changes.
		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// When the base refuses the change, the fade, the registration, the label refresh and the
		// model release are all skipped.
		if(!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIBoxInfo>(this, IsShow, ePopup, true);

		if(IsShow)
		{
			uiLabelAdTooltip.text = string.Format(Localization.Get("TEXT_BOX_ADS_DEC_TIME"), (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.AD_BOX_OPEN_DEC_TIME));
			UpdateLayer(gameObject.layer);
			UpdateAdLimit();

			// -1 differs from any non-negative leftTime, so the next Update recomputes the time
			// text and cash cost.
			m_nTime = -1;

            var uuHash = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP);
            GSingletonMono<GSoundManager>.Inst.Add(uuHash, false);
        }
		else
		{
			// Hiding returns the model to the pool. It only comes back when slot is set again.
			_ReleaseObject();
		}

		return true;
	}

	public void Update()
	{
		if(null == m_stBox)
		{
			return;
		}

		// On a show, Update runs when the slot setter calls it; it also runs when Show has forced
		// a refresh through m_nTime. The label and cost work happens only when leftTime changes,
		// but the progress bar below is updated on every call.
		var nTime = m_stBox.leftTime;

		if(m_nTime != nTime)
		{
			m_nTime = nTime;

			// When time reaches zero or below, the popup closes itself and returns early, so the
			// progress bar is not touched.
			if(0 >= m_nTime)
			{
				OnClickClose();
				return;
			}

			uiLabelTime.text = SAConfig.TimeToString(nTime);

			// cost = ceil(leftTime / 60 / CRITERIA_MIN * CASH_PER_MIN). Example: leftTime 900,
			// CRITERIA_MIN 10, CASH_PER_MIN 6 gives 15 / 10 * 6 = 9. A leftTime of 61 gives 0.61,
			// which rounds up to 1.
			m_cvOpenCash.value = Mathf.CeilToInt(((float)nTime / 60f / GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.CRITERIA_MIN)) * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.CASH_PER_MIN));
			uiLabelOpenCash.text = string.Format("{0}", m_cvOpenCash.value);
		}

		// The bar runs opposite to the rate: a progressTimeRate of 0.25 shows 0.75.
		uiProgressBarTime.value = 1f - m_stBox.progressTimeRate;
	}

	/// <summary>
	/// Shows the ads-used count against the configured limit as "(used/limit)". Once the count
	/// reaches the limit, the tooltip is hidden and the button is only greyed, so OnClickAds has to
	/// check the limit again.
	/// </summary>
	public void UpdateAdLimit()
	{
		var nAdLimit = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.AD_BOX_OPEN_LIMIT);
        
        uiLabelAd.text = string.Format("{0}\n({1}/{2})", Localization.Get("TEXT_BOXINFO_ADS"), GSingletonMono<SAUserManager>.Inst.adOpenBoxLimit, nAdLimit);

		if(nAdLimit <= GSingletonMono<SAUserManager>.Inst.adOpenBoxLimit)
		{
			goAdsTooltip.SetActive(false);
			uiSpriteAdButton.grayscale = 1;
		}
		else
		{
			goAdsTooltip.SetActive(true);
			uiSpriteAdButton.grayscale = 0;
		}
	}

	/// <summary>
	/// The model is shown, and moved to the Box layer, only when the given layer equals the UITop
	/// mask value; any other layer hides it. It does nothing when no model is spawned.
	/// </summary>
	public void UpdateLayer(int layer)
	{
		if(null == m_objBoxUI)
		{
			return;
		}

		if(SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop] == layer)
		{
			m_objBoxUI.gameObject.SetActive(true);
			GLayer.SetLayer(m_objBoxUI.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Box]);
		}
		else
		{
			m_objBoxUI.gameObject.SetActive(false);
		}
	}

	private void _ReleaseObject()
	{
		// Clearing the reference after returning the model to the pool makes repeated calls
		// harmless.
		if(null != m_objBoxUI)
		{
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objBoxUI = null;
		}
	}

	private void _FitPosition()
	{
		// 4:3 screens get the wider 20-degree field of view. 16:9 and every other ratio use 15.
		switch(SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._16x9:
			default:
				cameraObject.fieldOfView = 15f;
				break;

			case SAUIFitManager.E_RATIO._4x3:
				cameraObject.fieldOfView = 20f;
				break;
		}
	}

	/// <summary>
	/// "Yes" on the not-enough-cash prompt: it sets the shop's next tab to Cash, switches the lobby
	/// menu to Shop and closes this popup.
	/// </summary>
	private void _OnMessageBoxOkCB()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Cash;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	private void _OnMessageBoxNoCB()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		// "No" keeps the popup open, so the model's visibility is re-checked against this popup's
		// layer.
		UpdateLayer(gameObject.layer);
	}

	public void OnClickOpen()
	{
		// The box is marked as opening locally before the popup closes and the BoxUse request goes
		// out. The shared SAWeb callback handles the reply.
		GSingletonMono<SAUserManager>.Inst.OpenBoxStart(m_nSlot);
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		SAWeb.Request<NetBase.BoxUse.Req>(SAWeb.OnWebResponseCB, new NetBase.BoxUse.Req(m_nSlot));

		var uuSoundHash = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON);
		GSingletonMono<GSoundManager>.Inst.Add(uuSoundHash, false);
	}

	public void OnClickAds()
	{
		// Repeats the limit check from UpdateAdLimit, because the greyed button can still be
		// clicked.
		if(GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.AD_BOX_OPEN_LIMIT) <= GSingletonMono<SAUserManager>.Inst.adOpenBoxLimit)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_AD_OPENBOX_LIMIT"));
			return;
		}

		GSingletonMono<GAdmobManager>.Inst.ShowRewardAd(OnAdRewardOpen, OnAdRewarded);
	}

	private void OnAdRewardOpen()
	{
		// REQ_AD_INDEX is raised before ADBegin is sent. OnAdRewarded waits on this counter.
		++SAWeb.REQ_AD_INDEX;
		SAWeb.Request<NetBase.ADBegin.Req>(SAWeb.OnWebResponseADBeginCB, new NetBase.ADBegin.Req(NetBase.E_AD_GROUP.BoxOpen, m_nSlot));
	}

	private IEnumerator OnAdRewarded(bool bError, int nRewardQnt)
	{
		if(bError)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_AD_NO_TITLE"), Localization.Get("TEXT_AD_NO_DESC"), SAUIMessageBox.E_BUTTON_TYPE.OK);
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			// A wait screen stays up while REQ_AD_INDEX is above zero, one frame at a time. Only
			// after that is ADEnd sent with SAWeb.adIndex.
			while(0 < SAWeb.REQ_AD_INDEX)
			{
				yield return null;
			}

			SAWeb.Request<NetBase.ADEnd.Req>(SAWeb.OnWebResponseADEndCB, new NetBase.ADEnd.Req(SAWeb.adIndex));
		}
	}

    public void OnClickOpenCash()
	{
        // Not enough cash opens a Yes/No prompt that leads to the shop. Nothing is spent.
        if(m_cvOpenCash.value > GSingletonMono<SAUserManager>.Inst.cash)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxOkCB;
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackNo = _OnMessageBoxNoCB;
			GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_LEVELUP_LACK_CASH_TITLE"), Localization.Get("TEXT_LEVELUP_LACK_CASH_DESC"), SAUIMessageBox.E_BUTTON_TYPE.YesNo);

			var uuSoundHash = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP);
			GSingletonMono<GSoundManager>.Inst.Add(uuSoundHash, false);

			return;
		}

        // Cash is deducted locally and the open screen is shown before the server replies. The
        // grade is read here, before OpenBox and the hide run.
        GSingletonMono<SAUserManager>.Inst.UpdateCash(-m_cvOpenCash.value);

		GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
		GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;
		GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		SAWeb.Request<NetBase.BoxOpenImmediately.Req>(OnWebResponseBoxOpenCashCB, new NetBase.BoxOpenImmediately.Req(m_nSlot));

		GSingletonMono<SAUserManager>.Inst.OpenBox(m_nSlot);
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		var uuSoundHash2 = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON);
		GSingletonMono<GSoundManager>.Inst.Add(uuSoundHash2, false);
	}

	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		var uuSoundHash = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE);
		GSingletonMono<GSoundManager>.Inst.Add(uuSoundHash, false);
	}
	
	/// <summary>
	/// Fills SAUIOpenBox from a BoxOpen ack in the same way as the cash-open handler below, except
	/// ReleaseGetItemFX is called without a cash value.
	/// </summary>
	private void OnWebResponseBoxOpenCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.BoxOpen.Ack ackPacket = null;

		switch(SAWeb.Response(req, resp, out ackPacket))
		{
			case SAWeb.E_RESPONSE.Success:
			{
				GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ackPacket.Rewards.Type;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ackPacket.Rewards.Grade;

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ackPacket.Rewards.Gold);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ackPacket.Rewards.Cash);

				if(null != ackPacket.Rewards.Chars && null != ackPacket.Rewards.Chars.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ackPacket.Rewards.Chars.Id, ackPacket.Rewards.Chars.Cnt, ackPacket.Rewards.Chars.Recv);
				}

				if(null != ackPacket.Rewards.Costumes && null != ackPacket.Rewards.Costumes.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ackPacket.Rewards.Costumes.Id, ackPacket.Rewards.Costumes.Cnt, ackPacket.Rewards.Costumes.Recv);
				}

				if(null != ackPacket.Rewards.Weapons && null != ackPacket.Rewards.Weapons.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ackPacket.Rewards.Weapons.Id, ackPacket.Rewards.Weapons.Cnt, ackPacket.Rewards.Weapons.Recv);
				}

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox);
			}
			break;

			// Builds the open-box screen from fixed amounts and the local box grade without
			// reading an ack.
			case SAWeb.E_RESPONSE.Local:
			{
				GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, 12345);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, 67);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 1, 1);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 2, 2);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 3, 3);

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox);
			}
			break;

			case SAWeb.E_RESPONSE.Server:
			case SAWeb.E_RESPONSE.Web:
			case SAWeb.E_RESPONSE.Json:
			{
				// Server, web or JSON failures disconnect using the request URI. Redirects do
				// nothing.
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;

			case SAWeb.E_RESPONSE.Redirects:
			{
			}
			break;
		}
	}

	private void OnWebResponseBoxOpenCashCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.BoxOpenImmediately.Ack ackPacket = null;

		switch(SAWeb.Response(req, resp, out ackPacket))
		{
			case SAWeb.E_RESPONSE.Success:
			{
			    // The cash passed on excludes the box's cash reward. Example: an ack Cash of 500
			    // with a reward Cash of 20 passes 480.
			    GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX(-1, ackPacket.Cash - ackPacket.Rewards.Cash);

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

				// The type and grade from the server replace the Normal type and local grade set
				// in OnClickOpenCash.
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ackPacket.Rewards.Type;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ackPacket.Rewards.Grade;

				// Gold and cash entries are always added. Character, costume and weapon entries
				// are added only when both the group and its Id are present.
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ackPacket.Rewards.Gold);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ackPacket.Rewards.Cash);

				if(null != ackPacket.Rewards.Chars && null != ackPacket.Rewards.Chars.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ackPacket.Rewards.Chars.Id, ackPacket.Rewards.Chars.Cnt, ackPacket.Rewards.Chars.Recv);
				}

				if(null != ackPacket.Rewards.Costumes && null != ackPacket.Rewards.Costumes.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ackPacket.Rewards.Costumes.Id, ackPacket.Rewards.Costumes.Cnt, ackPacket.Rewards.Costumes.Recv);
				}

				if(null != ackPacket.Rewards.Weapons && null != ackPacket.Rewards.Weapons.Id)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ackPacket.Rewards.Weapons.Id, ackPacket.Rewards.Weapons.Cnt, ackPacket.Rewards.Weapons.Recv);
				}

				// The finalizer runs after every item has been added. The quest counter is raised
				// once per successful open.
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox);
			}
			break;

			case SAWeb.E_RESPONSE.Local:
			{
				GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, 12345);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, 67);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, new int[] {1, 2, 3}, new int[] {1, 2, 3}, -1);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 2, 2);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 3, 3);

				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox);
			}
			break;

			case SAWeb.E_RESPONSE.Server:
			case SAWeb.E_RESPONSE.Web:
			case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;

			case SAWeb.E_RESPONSE.Redirects:
			{
			}
			break;
		}
	}
}
