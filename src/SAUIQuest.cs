/*
 * Drives the daily or weekly quest popup: UpdateInfo reads the current quest from SAQuestManager
 * and switches between a reward view and a countdown-to-next view, choosing the close, get or
 * change button and the reward icon. Button handlers either post a QuestComplete request, whose
 * response updates quest state and the user's currency and pieces before redrawing, or confirm a
 * message box that plays a rewarded ad to change or add a quest. The ad callbacks send ADEnd once
 * the ADBegin counter in SAWeb returns to zero, or pick a random quest locally when no web server
 * URL is set. A pooled card for skill quests is held in m_uiCardItem and returned before each
 * redraw.
 */
using UnityEngine;
using BestHTTP;
using System.Collections;
using System.Collections.Generic; // KeyValuePair

///////////////////////////////////////////////////////////////////////////////
/// @file SAUIQuest.cs
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// @class SAUIQuest
/// </summary>
public class SAUIQuest : GUIBase {
    public UILabel			uiLabelTextID;

	public UILabel			uiLabelTarget;
	public UIProgressBar	uiProgressBarTarget;

	public UISprite			uiSpriteRewardIcon;
	public UITexture		uiTextureRewardIcon;
	public UILabel			uiLabelRewardAmount;

	public GameObject		goButtonClose;
	public GameObject		goButtonGet;
	public GameObject		goReward;
	public GameObject		goNext;
	public UILabel			uiLabelNextTime;

	public UISprite			uiSpriteButtonMore;
    public GameObject       goButtonChange;
    public GameObject       goButtonInfo;
    public GameObject       goInfo;

    public Transform        tmInfoItem;

    public Transform        tmAnchor;

    /// <summary>
    /// Pooled card shown in the info panel for skill-use quests. It is null when none is borrowed,
    /// and _ReleaseItem returns it before a new one is taken.
    /// </summary>
    private SAUICardItem    m_uiCardItem;

    // @cond
    //---------------------------------------------------------------------------
    // override <GUIBase>
    //---------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        _FitPosition();
        // Re-runs the anchor placement whenever the screen fit changes, in addition to the first
        // call above.
        SAUIFitManager.Inst.callbackResize += _FitPosition;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if( false==base.Show(IsShow, ePopup, eType) ) return false;
        
        GUIManager.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        SAUIManager.Inst.Show<SAUIQuest>(this, IsShow, ePopup, true);

		GAdmobManager.Inst.ShowBanner(IsShow);

        // The popup sound is queued on both show and hide calls, because it comes before the
        // IsShow check.
        GSoundManager.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));

		if( IsShow )
        {
            // An id of 0 means there is no active quest, so only the reward area and the close
            // button are shown and any held card is returned.
            if( SAQuestManager.Inst.id!=0 )
            {
                UpdateInfo();
            }
            else
            {
		        goReward.SetActive(true);
				goNext.SetActive(false);

				goButtonClose.SetActive(true);
				goButtonGet.SetActive(false);

                _ReleaseItem();
            }
        }
		return true;
	}
    
    public void UpdateInfo()
    {
        int nValue = SAQuestManager.Inst.progress;
        int nTarget = SAQuestManager.Inst.targetCount;

        SAQuestManager.Inst.SetText(uiLabelTextID);
        
        // A recv value of 1 means the current quest's reward has already been received, so the
        // view switches to the next-quest countdown.
        if( SAQuestManager.Inst.recv==1 )
        {
		    goReward.SetActive(false);
			goNext.SetActive(true);

			goButtonClose.SetActive(true);
			goButtonGet.SetActive(false);
			goButtonChange.SetActive(false);

			// Grayscale also serves as the enabled flag that OnClickMore reads back.
			if( SAQuestManager.Inst.enableMore ) uiSpriteButtonMore.grayscale = 0.0f;
			else									uiSpriteButtonMore.grayscale = 1.0f;

			// The guard keeps repeated UpdateInfo calls from stacking timers. The timer fills the
			// countdown label at once and then every 0.1 seconds.
			if( !IsInvoking("_InvokeNextTime") )
			{
				InvokeRepeating("_InvokeNextTime", 0.0f, 0.1f);	
			}

            // A received quest is drawn as full: with a target of 5 it shows "5 / 5" whatever
            // progress holds.
            nValue = nTarget;
		}
        else
        {
		    goReward.SetActive(true);
			goNext.SetActive(false);

            // Reaching the target offers the get button. Otherwise the close button stays, and the
            // change button appears only if the manager allows it.
            if( SAQuestManager.Inst.progress>=nTarget )
            {
			    goButtonClose.SetActive(false);
				goButtonGet.SetActive(true);
				goButtonChange.SetActive(false);
            }
            else
            {
			    goButtonClose.SetActive(true);
				goButtonGet.SetActive(false);
				goButtonChange.SetActive(SAQuestManager.Inst.enableChange);
            }

            // Gold and cash use a sprite name from the quest table. Item rewards look up their
            // table row by rewardValue and load its icon texture, with boxes loaded from under
            // UI/Textures/Box/. Any other reward type leaves both icons as they were.
            switch(SAQuestManager.Inst.csv.rewardType.value)
            {
                case NetBase.E_ITEM.Gold:
                case NetBase.E_ITEM.Cash:
                    uiSpriteRewardIcon.gameObject.SetActive(true);
                    uiTextureRewardIcon.gameObject.SetActive(false);
                    uiSpriteRewardIcon.spriteName = SAQuestManager.Inst.csv.rewardIcon.value;
                    break;

                case NetBase.E_ITEM.Char:
                {
                    uiSpriteRewardIcon.gameObject.SetActive(false);
                    uiTextureRewardIcon.gameObject.SetActive(true);
                    SACSVCharacter.S_Data data = GSingleton<SACSVManager>.Inst.character.GetData(SAQuestManager.Inst.csv.rewardValue.value);
                    uiTextureRewardIcon.mainTexture = GResources.Load<Texture>(data.icon.value);
                    break;
                }
                case NetBase.E_ITEM.Costume:
                {
                    uiSpriteRewardIcon.gameObject.SetActive(false);
                    uiTextureRewardIcon.gameObject.SetActive(true);
                    SACSVCostume.S_Data data = GSingleton<SACSVManager>.Inst.costume.GetData(SAQuestManager.Inst.csv.rewardValue.value);
                    uiTextureRewardIcon.mainTexture = GResources.Load<Texture>(data.icon.value);
                    break;
                }
                case NetBase.E_ITEM.Weapon:
                {
                    uiSpriteRewardIcon.gameObject.SetActive(false);
                    uiTextureRewardIcon.gameObject.SetActive(true);
                    SACSVWeapon.S_Data data = GSingleton<SACSVManager>.Inst.weapon.GetData(SAQuestManager.Inst.csv.rewardValue.value);
                    uiTextureRewardIcon.mainTexture = GResources.Load<Texture>(data.icon.value);
                    break;
                }
                case NetBase.E_ITEM.Box:
                {
                    uiSpriteRewardIcon.gameObject.SetActive(false);
                    uiTextureRewardIcon.gameObject.SetActive(true);
                    SACSVBoxInfo.S_Data data = GSingleton<SACSVManager>.Inst.boxInfo.GetData(SAQuestManager.Inst.csv.rewardValue.value);
                    uiTextureRewardIcon.mainTexture = GResources.Load<Texture>(string.Format("UI/Textures/Box/{0}", data.icon.value));
                    break;
                }
            }

			uiLabelRewardAmount.text = string.Format("x{0}", SAQuestManager.Inst.csv.rewardAmount.value);

            // Stops any countdown still running from an earlier received state.
            CancelInvoke("_InvokeNextTime");
        }

        uiLabelTarget.text = string.Format("{0} / {1}", nValue, nTarget);
        // For example, progress 3 of 5 gives "3 / 5" and a bar at 0.6. A target of 0 makes this
        // float division yield NaN or infinity rather than throw.
        uiProgressBarTarget.value = (float)nValue/(float)nTarget;

        // The info panel and card are reset on every redraw. Only skill-use quests get a new card,
        // which turns the info button and panel back on.
        goInfo.SetActive(false);
        _ReleaseItem();
        switch(SAQuestManager.Inst.csv.targetType.value)
        {
            case SACSVQuest.E_TARGET_TYPE.UseWeaponSkill:
                m_uiCardItem = GUIManager.Inst.GetPool<SAUICardItem>(E_SHOW_TYPE.Default);
                m_uiCardItem.type = SACSVArenaUnlock.E_TYPE.Weapon;
                break;

            case SACSVQuest.E_TARGET_TYPE.UseCharSkill:
                m_uiCardItem = GUIManager.Inst.GetPool<SAUICardItem>(E_SHOW_TYPE.Default);
                m_uiCardItem.type = SACSVArenaUnlock.E_TYPE.Character;
                break;

            default:
                goButtonInfo.SetActive(false);
                break;
        }

        // The card shows the quest's target id, without a level and unselected, parented under
        // tmInfoItem.
        if( null!=m_uiCardItem )
        {
            m_uiCardItem.parent = tmInfoItem;
            m_uiCardItem.id = SAQuestManager.Inst.targetID;
            m_uiCardItem.visibleLevel = false;
            m_uiCardItem.selected = false;
            m_uiCardItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

            goButtonInfo.SetActive(true);
            goInfo.SetActive(true);
        }
    }

    private void _FitPosition()
    {
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._18x9:
            {
                break;
            }
            case SAUIFitManager.E_RATIO._16x9:
            {
                break;
            }
            case SAUIFitManager.E_RATIO._16x10:
            {
                break;
            }
            case SAUIFitManager.E_RATIO._4x3:
            {
                break;
            }
            case SAUIFitManager.E_RATIO._IPhoneX:
            {
                break;
            }
        }

        // Every ratio case reaches this line, so the anchor always ends 30 units up from its
        // parent origin.
        tmAnchor.localPosition = new Vector3(0.0f, 30.0f, 0.0f);
    }

    private void _ReleaseItem()
    {
        // Hiding with Total and dropping the reference hands the card back to the pool. The method
        // does nothing when no card is held.
        if( null!=m_uiCardItem )
        {
            m_uiCardItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            m_uiCardItem = null;
        }
    }
    // @endcond

    /// @brief OnClick 닫기버튼
	public void OnClickClose()
    {
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		// Show(false) has already queued the popup sound, so closing plays that sound and then the
		// close sound.
		GSoundManager.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE));
	}

    /// @brief OnClick 일퀘/주퀘 보상버튼
    public void OnClickGetReward()
    {
        // The wait overlay blocks input until OnWebResponseQuestCompleteCB hides it. The request
        // carries no fields of its own.
        GUIManager.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		NetBase.QuestComplete.Req req = new NetBase.QuestComplete.Req();

        SAWeb.Request<NetBase.QuestComplete.Req>(OnWebResponseQuestCompleteCB, req);
    }

    /// @brief OnClick 퀘스트 변경버튼
    public void OnClickQuestChange()
    {
		// The yes callback is set before the text, so confirming runs _OnMessageBoxChangeCB, which
		// closes the box and starts the rewarded ad.
		GUIManager.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxChangeCB;
		GUIManager.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_MISSION_AD_TITLE"), Localization.Get("TEXT_MISSION_AD_REFRESH"), SAUIMessageBox.E_BUTTON_TYPE.YesNo);

		GSoundManager.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP));
	}

    /// @brief OnClick 퀘스트 더하기버튼
    public void OnClickMore()
    {
        // A gray button means UpdateInfo found that no extra quest is allowed, so the click is
        // ignored. Approximately avoids an exact float comparison.
        if( Mathf.Approximately(uiSpriteButtonMore.grayscale, 1.0f) ) return;

		GUIManager.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxMoreCB;
		GUIManager.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_MISSION_AD_TITLE"), Localization.Get("TEXT_MISSION_AD_AGAIN"), SAUIMessageBox.E_BUTTON_TYPE.YesNo);

		GSoundManager.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP));
	}

    public void OnClickBG()
    {
        goInfo.SetActive(false);
    }

    /// @brief OnClick 퀘스트 정보버튼
    public void OnClickInfo()
    {
        // OnClickBG closes this same panel when the background is tapped.
        goInfo.SetActive(!goInfo.activeSelf);
    }

    /// @brief 퀘스트 초기화될 시간 갱신
    private void _InvokeNextTime()
    {
		// leftRestTime is cut to a whole number before it is formatted.
		uiLabelNextTime.text = SAConfig.TimeToString( (int)SAQuestManager.Inst.leftRestTime );
    }

    /// @brief 리워드 광고 보기(퀘스트 변경)
    private void OnAdRewardOpenChangeQuest()
    {
        // The counter is raised before ADBegin is sent. The rewarded callbacks wait for it to fall
        // back to zero before sending ADEnd.
        SAWeb.REQ_AD_INDEX++;
        SAWeb.Request<NetBase.ADBegin.Req>(SAWeb.OnWebResponseADBeginCB, new NetBase.ADBegin.Req(NetBase.E_AD_GROUP.Quest, (int)SAConfig.E_AD_EVENT.ChangeQuest));
    }

    /// @brief 리워드 광고 성공(퀘스트 변경)
    private IEnumerator OnAdRewardedChangeQuest(bool error, int nRewardQnt)
    {
        // An ad error only shows a message; the quest is not changed.
        if( error )
        {
  		    GUIManager.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_AD_NO_TITLE"), Localization.Get("TEXT_AD_NO_DESC"), SAUIMessageBox.E_BUTTON_TYPE.OK);
        }
        else
        {
            // With a server, the wait overlay stays up and the coroutine yields one frame at a
            // time while ADBegin requests are still counted. It then sends ADEnd with
            // SAWeb.adIndex and leaves the outcome to SAWeb's handler.
            if( !string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL) )
            {
                GUIManager.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);            
                while(0<SAWeb.REQ_AD_INDEX)
                {
                    yield return null;
                }

                NetBase.ADEnd.Req req = new NetBase.ADEnd.Req(SAWeb.adIndex);
                SAWeb.Request<NetBase.ADEnd.Req>(SAWeb.OnWebResponseADEndCB, req);
            }
            else
            {
                // Without a server URL, a random quest for the user's arena grade is picked
                // locally. Unlike the add path below, this change path does not redraw here.
                int nIndex = 0;
               	int nID = GSingleton<SACSVManager>.Inst.quest.GetDataRandom(GSingletonMono<SAUserManager>.Inst.arenaGrade, out nIndex);
                SAQuestManager.Inst.Change(nID, nIndex);            
            }
        }
	}

    /// @brief 리워드 광고 보기(퀘스트 더하기)
    private void OnAdRewardOpenMoreQuest()
    {
        SAWeb.REQ_AD_INDEX++;
        SAWeb.Request<NetBase.ADBegin.Req>(SAWeb.OnWebResponseADBeginCB, new NetBase.ADBegin.Req(NetBase.E_AD_GROUP.Quest, (int)SAConfig.E_AD_EVENT.AddQuest));
    }

    /// @brief 리워드 광고 성공(퀘스트 더하기)	
    private IEnumerator OnAdRewardedMoreQuest(bool error, int nRewardQnt)
    {
        if( error )
        {
  		    GUIManager.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_AD_NO_TITLE"), Localization.Get("TEXT_AD_NO_DESC"), SAUIMessageBox.E_BUTTON_TYPE.OK);
        }
        else
        {
            if( !string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL) )
            {
                GUIManager.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                while(0<SAWeb.REQ_AD_INDEX)
                {
                    yield return null;
                }

                NetBase.ADEnd.Req req = new NetBase.ADEnd.Req(SAWeb.adIndex);
                SAWeb.Request<NetBase.ADEnd.Req>(SAWeb.OnWebResponseADEndCB, req);
            }
            else
            {
                int nIndex = 0;
               	int nID = GSingleton<SACSVManager>.Inst.quest.GetDataRandom(GSingletonMono<SAUserManager>.Inst.arenaGrade, out nIndex);
                SAQuestManager.Inst.More(nID, nIndex);
                // Redraws so the added quest shows at once.
                UpdateInfo();
            }
        }
	}

    /// @brief 일퀘/주퀘 보상 웹 응답(CB)
    private void OnWebResponseQuestCompleteCB(HTTPRequest req, HTTPResponse resp)
    {
        // The overlay is hidden first, so it clears for every response kind.
        GUIManager.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			
		NetBase.QuestComplete.Ack ack = null;
        switch(SAWeb.Response<NetBase.QuestComplete.Ack>(req, resp, out ack))
        {
            case SAWeb.E_RESPONSE.Success:
            {
                // Setting recv to 1 makes the UpdateInfo call below switch to the countdown view.
                GSingletonMono<SAQuestManager>.Inst.recv = 1;
                GSingletonMono<SAQuestManager>.Inst.enableReward = false;
				GSingletonMono<SAQuestManager>.Inst.recvCount++;

                // Gold and cash rise with an animation that runs from the reward icon to the lobby
                // counters.
                if( 0 < ack.Reward.Gold )
                {
                    GSingletonMono<SAUserManager>.Inst.UpdateGold(ack.Reward.Gold, true, uiSpriteRewardIcon.cachedTransform, GUIManager.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);
                }
                if( 0 < ack.Reward.Cash )
                {
                    GSingletonMono<SAUserManager>.Inst.UpdateCash(ack.Reward.Cash, true, uiSpriteRewardIcon.cachedTransform, GUIManager.Inst.Get<SAUILobbyState>().uiSpriteCashIcon.cachedTransform);
                }

                // Each piece entry is applied by its Id and Amount. The item count flag is set
                // once per category so those counts refresh.
                if( 0 < ack.Reward.Chars.Count )
                {
                    foreach(KeyValuePair<string, NetBase.Item> e in ack.Reward.Chars)
                    {
                        GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(e.Value.Id, e.Value.Amount);
                    }
					GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Char;
                }

                if( 0 < ack.Reward.Weapons.Count )
                {
                    foreach(KeyValuePair<string, NetBase.Item> e in ack.Reward.Weapons)
                    {
                        GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(e.Value.Id, e.Value.Amount);
                    }
					GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Weapon;
                }

                if( 0 < ack.Reward.Costumes.Count )
                {
                    foreach(KeyValuePair<string, NetBase.Item> e in ack.Reward.Costumes)
                    {
                        GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(e.Value.Id, e.Value.Amount);
                    }
					GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Costume;
                }

                UpdateInfo();
                break;
            }
            
            case SAWeb.E_RESPONSE.Local:
            {
                // Local mode has no server reward, so the amount comes from the quest table, and
                // only gold and cash change user state.
                GSingletonMono<SAQuestManager>.Inst.recv = 1;
                GSingletonMono<SAQuestManager>.Inst.enableReward = false;
				GSingletonMono<SAQuestManager>.Inst.recvCount++;

                switch(GSingletonMono<SAQuestManager>.Inst.csv.rewardType.value)
                {
                    case NetBase.E_ITEM.Gold:
                        GSingletonMono<SAUserManager>.Inst.UpdateGold(GSingletonMono<SAQuestManager>.Inst.csv.rewardAmount.value, true, uiSpriteRewardIcon.cachedTransform, GUIManager.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);
                        break;
                    case NetBase.E_ITEM.Cash:
                        GSingletonMono<SAUserManager>.Inst.UpdateCash(GSingletonMono<SAQuestManager>.Inst.csv.rewardAmount.value, true, uiSpriteRewardIcon.cachedTransform, GUIManager.Inst.Get<SAUILobbyState>().uiSpriteCashIcon.cachedTransform);
                        break;

                    case NetBase.E_ITEM.Char:
                        break;

                    case NetBase.E_ITEM.Costume:
                        break;

                    case NetBase.E_ITEM.Weapon:
                        break;

                    case NetBase.E_ITEM.Box:
                        break;

					case NetBase.E_ITEM.Package:
						break;
                }

                UpdateInfo();
                break;
            }        

            case SAWeb.E_RESPONSE.Json:
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            {
                // Every failure kind disconnects with the request's URI and leaves quest state
                // unchanged.
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            }
        }
    }

    private void _OnMessageBoxChangeCB()
    {
		GUIManager.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		// The first callback runs when the ad opens; the second runs when it finishes, with an
		// error flag and a reward count.
		GAdmobManager.Inst.ShowRewardAd(OnAdRewardOpenChangeQuest, OnAdRewardedChangeQuest);
	}

    private void _OnMessageBoxMoreCB()
    {
		GUIManager.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		GAdmobManager.Inst.ShowRewardAd(OnAdRewardOpenMoreQuest, OnAdRewardedMoreQuest);
	}
}
