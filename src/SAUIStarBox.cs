/*
 * The daily star box button. Show refreshes it through SetDailyBoxData, which shows either a reset
 * countdown, updated every 0.1 s with a greyed icon, once the box has been rewarded, or the
 * progress toward DAILY_BOX_OPEN_GAUGE. OnClickSelect asks the user manager to open the box; on
 * success it shows the SAUIOpenBox popup at the configured grade and sends a DailyBoxOpen request.
 * OnWebResponseBoxOpenCB fills that popup with the rewards and counts one opened box for quests.
 * aniAmount animates the shown value from the progress before a gain up to the current progress.
 */
using System;
using UnityEngine;

public sealed class SAUIStarBox : GUIBase
{
    public Collider colliderButton;
    public UITexture uiTextureIcon;
    public UIProgressBar uiProgressBar;
    public UILabel uiLabelProgress;
    public UILabel uiLabelResetTime;
    public GameObject goProgress;
    public GUIValueAnimation uiValueAniAmount;
    public TweenScale tweenScaleDailyPoint;
    public UISprite uiSpriteLikeIcon;

    public int aniAmount
    {
        set
        {
            // Worked example: progress 30 and value 5 animate the display from 25 up to 30, with
            // the gauge total taken from config.
            uiValueAniAmount.value = GSingletonMono<SAUserManager>.Inst.dailyBox.progress - value;

            uiValueAniAmount.progressBarTotal = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE);
            uiValueAniAmount.target = GSingletonMono<SAUserManager>.Inst.dailyBox.progress;
            uiValueAniAmount.enabled = true;
        }
    }

    public override void Awake()
    {
        base.Awake();

        uiValueAniAmount.enabled = false;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // The base result is ignored: this always returns true, and the data is refreshed whenever
        // the button is shown.
        base.Show(IsShow, ePopup, eType);

        if (IsShow)
        {
            // Stops any pulse or value animation left running, so the refreshed data is shown as
            // it is.
            tweenScaleDailyPoint.enabled = false;
            uiValueAniAmount.enabled = false;

            SetDailyBoxData();
        }

        return true;
    }

    public void OnClickSelect()
    {
        // The popup appears before the server replies; the response handler fills it in
        // afterwards.
        if (GSingletonMono<SAUserManager>.Inst.OpenDailyBox())
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_GRADE);
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

            SAWeb.Request<NetBase.DailyBoxOpen.Req>(OnWebResponseBoxOpenCB,
                                                    new NetBase.DailyBoxOpen.Req());
            return;
        }

        // Not enough point and not yet rewarded today, send error message
        if (false == GSingletonMono<SAUserManager>.Inst.dailyBox.isRewarded)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_STARBOX_NOT_ENOUGH_LIKE_POINT");
        }
    }

    public void SetDailyBoxData()
    {
        if (GSingletonMono<SAUserManager>.Inst.dailyBox.isRewarded)
        {
            uiLabelResetTime.gameObject.SetActive(true);
            goProgress.SetActive(false);
            uiTextureIcon.grayscale = 1f;

            // The guard keeps the 0.1-second countdown from being started twice.
            if (false == IsInvoking("_OnInvokeDailyBoxResetTime"))
            {
                InvokeRepeating("_OnInvokeDailyBoxResetTime", 0f, 0.1f);
            }
        }
        else
        {
            int target = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE);
            // Progress is clamped to the target: with a target of 10, a progress of 14 shows the
            // open text and a full bar, while 4 shows "4/10" and 0.4.
            int openProgress = Mathf.Min(GSingletonMono<SAUserManager>.Inst.dailyBox.progress, target);

            if (target <= openProgress)
            {
                uiLabelProgress.text = Localization.Get("TEXT_BOXINFO_OPEN");
            }
            else
            {
                uiLabelProgress.text = string.Format("{0}/{1}", openProgress, target);
            }

            uiProgressBar.value = (float)openProgress / (float)target;

            uiLabelResetTime.gameObject.SetActive(false);
            goProgress.SetActive(true);

            // When the box can be earned again, the reset countdown is stopped.
            if (IsInvoking("_OnInvokeDailyBoxResetTime"))
            {
                CancelInvoke("_OnInvokeDailyBoxResetTime");
            }

            uiTextureIcon.grayscale = 0f;
        }
    }

    private void _OnInvokeDailyBoxResetTime()
    {
        // Seconds are rounded half up: 12.5 becomes 13, and 0.4 becomes 0, which stops the
        // countdown after this last update.
        int leftTime = (int)(GSingletonMono<SAUserManager>.Inst.dailyBox.leftRestTime + 0.5f);

        uiLabelResetTime.text = string.Format(Localization.Get("TEXT_STARBOX_RESET_TIME"), SAConfig.TimeToString(leftTime));

        if (0 >= leftTime)
        {
            CancelInvoke("_OnInvokeDailyBoxResetTime");
        }
    }

    private void OnWebResponseBoxOpenCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        NetBase.DailyBoxOpen.Ack ack = null;

        switch (SAWeb.Response<NetBase.DailyBoxOpen.Ack>(req,
                                                         resp,
                                                         out ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

                    // The popup is cleared before it is filled from this response.
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ack.Rewards.Type;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ack.Rewards.Grade;

                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);

                    // Character
                    if (ack.Rewards.Chars != null && ack.Rewards.Chars.Id != null)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv);
                    }

                    // Costume
                    if (ack.Rewards.Costumes != null && ack.Rewards.Costumes.Id != null)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
                    }

                    // Weapon
                    if (ack.Rewards.Weapons != null && ack.Rewards.Weapons.Id != null)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv);
                    }

                    // Called after every item has been added.
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

                    // Success and Local both count one opened box toward OpenBox quests.
                    GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
                }
                break;
            // A Local response fills the popup with a fixed grade and item set instead of data
            // from the response.
            case SAWeb.E_RESPONSE.Local:
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

                    // 서버 데이터 없음
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Daily;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = 1;

                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, 12345);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, 67);

                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 1, 1);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 2, 2);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 3, 3);

                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

                    GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
                }
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    // On these failures the request URI is passed to Disconnect, and the popup
                    // already shown is not filled here.
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            // Redirects are given no handling.
            case SAWeb.E_RESPONSE.Redirects:
                {
                }
                break;
        }
    }

    private void OnValueAniDailyPointCB(float value)
    {
        // The pulse starts only while the scale tween is disabled, so repeated value updates do
        // not restart it mid-play.
        if (false == tweenScaleDailyPoint.enabled)
        {
            tweenScaleDailyPoint.ResetToBeginning();
            tweenScaleDailyPoint.PlayForward();
        }
    }
}
