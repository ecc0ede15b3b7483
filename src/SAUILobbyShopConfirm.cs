/*
 * A confirmation popup for lobby shop purchases. It shows a copy of the item the player picked,
 * checks and deducts gold or cash on the client, sends the purchase to the server and applies the
 * rewards in the response. One of SetShopItem, SetPieceItem or SetPackageItem has to run before
 * any click handler, because each of those stores the caller in uiItem and copies the item's csv
 * into the popup's own view. In-app items go through a chain of callbacks: a payload request, then
 * the billing Buy call, then a receipt validation request, then _BuyInApp. A piece purchase that
 * is not a box ends in a count-up animation; m_cvAmount stays non-zero while it runs, which keeps
 * OnClickClose from closing the popup until the completion tween schedules the close.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using BestHTTP;
using VoxelBusters.NativePlugins;

// SAUILobbyShopConfirm
public class SAUILobbyShopConfirm : GUIBase
{
    /// <summary>
    /// The popup's own item views, one for each kind of item. The Set*Item methods make exactly one
    /// of them active and fill it from the item that was clicked in the list.
    /// </summary>
    public SAUILobbyShopItem uiShopItem;
    public SAUILobbyShopPieceItem uiPieceItem;
    public SAUILobbyShopPackageItem uiPackageItem;
    /// <summary>
    /// Button sprites that the buttonEnable setter greys out. Grayscale 1 is greyed and 0 is
    /// normal.
    /// </summary>
    public UISprite[] listButton;
    public GameObject goButton;
    public GameObject goArrow;
    public GameObject goComplete;
    public GameObject goShopButton;

    /// <summary>
    /// The completion tweens are restarted in OnValueAniChangedCB when the count animation reaches
    /// its target.
    /// </summary>
    public TweenPosition tpComplete;
    public TweenScale tsComplete;


    /// <summary>
    /// Pulses the piece amount label. It is restarted only when the integer count changes and the
    /// tween is not already running.
    /// </summary>
    public TweenScale tweenScalePieceAmount;
    /// <summary>
    /// Moves its value from value to target and reports each step through callbackChanged.
    /// Show(true) sets that callback to OnValueAniChangedCB.
    /// </summary>
    public GUIValueAnimation uiValueAnimation;

    private GCryptValue<NetBase.E_ITEM> m_cvItemType;
    private GCryptValue<int> m_cvID;
    /// <summary>
    /// The integer part of the current count animation value. It is zero when no count is running.
    /// Show(true) resets it, and OnValueAniChangedCB resets it when the count reaches its target.
    /// While it is non-zero, OnClickClose does nothing.
    /// </summary>
    private GCryptValue<int> m_cvAmount;
    /// <summary>
    /// The payload returned by the InAppPayload request. It is passed to the billing Buy call and
    /// sent again in the AOSInAppValid validation request.
    /// </summary>
    private GCryptValue<string> m_cvPayload;
    /// <summary>
    /// Handle to the looping count sound. It is created on the first integer change and cleared by
    /// _ReleaseSound, so at most one loop plays at a time.
    /// </summary>
    private GSound m_soundValueChange;

    /// <summary>
    /// The list item that opened the popup. The buttonEnable getter and the in-app paths read it,
    /// so it must be set before any buy handler runs.
    /// </summary>
    public SAUILobbyShopItem uiItem { get; set; }
    /// <summary>
    /// The setter greys or restores every sprite in listButton. The getter does not read those
    /// sprites: it reads uiItem.uiSpriteBG, so the enabled state seen by the click handlers comes
    /// from the originating list item's background. That makes uiItem a precondition for every
    /// getter call.
    /// </summary>
    bool buttonEnable
    {
        set
        {
            if(true==value)
            {
                for (int i = 0, iMax = listButton.Length; i < iMax; ++i) listButton[i].grayscale = 0.0f;
            }
            else
            {
                for(int i=0,iMax= listButton.Length; i< iMax; ++i) listButton[i].grayscale = 1.0f;
            }
        }
        get
        {

            // A background grayscale of about 1 counts as disabled. Any other value, 0.5 for
            // example, counts as enabled.
            if (Mathf.Approximately(uiItem.uiSpriteBG.grayscale, 1f))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Points the count animation at a label and progress bar supplied by the caller. Otherwise the
    /// piece count-up has nothing to drive.
    /// </summary>
    public void _SetAnimationTarget(UILabel uiLabel, UIProgressBar uiProgressBar)
    {
        uiValueAnimation.uiLabelValue = uiLabel;
        uiValueAnimation.uiProgressValue = uiProgressBar;
    }

    /// <summary>
    /// Copies only the csv into the popup's shop view. Price checks and the request id then read
    /// uiShopItem, while the in-app check reads the caller through uiItem.
    /// </summary>
    public void SetShopItem(SAUILobbyShopItem uiItem)
    {
        uiShopItem.csv = uiItem.csv;

        this.uiItem = uiItem;

        uiShopItem.gameObject.SetActive(true);
        uiPieceItem.gameObject.SetActive(false);
        uiPackageItem.gameObject.SetActive(false);

        Show(true, E_POPUP_TYPE.Popup);
    }

    /// <summary>
    /// Copies csv, type, buyType and data, because OnClickBuyPieceItem branches on buyType and
    /// price and the response handler reads csv.id and csv.itemType.
    /// </summary>
    public void SetPieceItem(SAUILobbyShopPieceItem uiItem)
    {
        uiPieceItem.csv = uiItem.csv;
        uiPieceItem.type = uiItem.type;
        uiPieceItem.buyType = uiItem.buyType;

        uiPieceItem.data = uiItem.data;

        this.uiItem = uiItem;

        uiShopItem.gameObject.SetActive(false);
        uiPieceItem.gameObject.SetActive(true);
        // The popup's own notice marker is hidden whatever state the source item's notice is in.
        uiPieceItem.goNotice.SetActive(false);
        uiPackageItem.gameObject.SetActive(false);

        Show(true, E_POPUP_TYPE.Popup);
    }

    /// <summary>
    /// The copied saleData is what IncreasePackageBuyCount receives after a package purchase
    /// succeeds.
    /// </summary>
    public void SetPackageItem(SAUILobbyShopPackageItem uiItem)
    {
        uiPackageItem.data = uiItem.data;
        uiPackageItem.csv = uiItem.csv;
        uiPackageItem.saleData = uiItem.saleData;

        this.uiItem = uiItem;

        uiShopItem.gameObject.SetActive(false);
        uiPieceItem.gameObject.SetActive(false);
        uiPieceItem.goNotice.SetActive(false);
        uiPackageItem.gameObject.SetActive(true);

        Show(true, E_POPUP_TYPE.Popup);
    }

    /// <summary>
    /// Fills the piece view with a locally built row: id 1, amount 30, a Character piece priced in
    /// gold, and empty piece data. It does not assign uiItem, so buttonEnable reads whichever item
    /// was stored before. The popup opens as Fixed instead of Popup.
    /// </summary>
    public void SetTestItem()
    {
        SACSVShop.S_Data csv = new SACSVShop.S_Data();
        csv.id.value = 1;
        csv.amount.value = 30;

        uiPieceItem.csv = csv;
        uiPieceItem.type = SACSVArenaUnlock.E_TYPE.Character;
        uiPieceItem.buyType = SAUILobbyShopPieceItem.E_BUY_TYPE.Price;
        uiPieceItem.data = new SAUserManager.S_ShopPiece();

        uiShopItem.gameObject.SetActive(false);
        uiPieceItem.gameObject.SetActive(true);
        uiPieceItem.goNotice.SetActive(false);
        uiPackageItem.gameObject.SetActive(false);

        Show(true, E_POPUP_TYPE.Fixed);
    }

    /// <summary>
    /// If the base refuses the change, the method returns false before any fade, registration or
    /// reset runs. Otherwise the screen fade and the SAUIManager registration follow IsShow in both
    /// directions.
    /// </summary>
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUILobbyShopConfirm>(this, IsShow, ePopup, true);

        if (true == IsShow)
        {
            // Clearing the count here means an animation left unfinished on an earlier open cannot
            // block OnClickClose now.
            m_cvAmount.value = 0;
            goButton.SetActive(true);
            goComplete.SetActive(false);
            goArrow.SetActive(false);
            uiValueAnimation.enabled = false;
            tweenScalePieceAmount.enabled = false;

            // Reassigned on every open. _SetAnimationTarget changes only the label and progress
            // targets, so the callback always stays with this popup.
            uiValueAnimation.callbackChanged = OnValueAniChangedCB;

            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));
        }
        else
        {
            buttonEnable = true;
            // Cancels every pending Invoke on this component, including a delayed OnClickClose
            // from OnEndTweenCompleteAni. This stops a second close from firing after the popup is
            // hidden.
            CancelInvoke();
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE));
        }

        return true;
    }

    void _PlayValueAnimation(float begin, float end, float progress)
    {
        // Example: begin 7, end 10, progress 20 counts from 7 to 10 on a bar whose total is 20.
        // Enabling the component starts the steps that call OnValueAniChangedCB.
        uiValueAnimation.progressBarTotal = progress;

        uiValueAnimation.value = begin;
        uiValueAnimation.target = end;
        uiValueAnimation.enabled = true;

        // This tween is already enabled while it plays, so OnValueAniChangedCB will not restart it
        // until it finishes.
        tweenScalePieceAmount.PlayForward();
    }

    void _ReleaseSound()
    {
        // Nulling the handle lets the next count create a fresh loop instead of reusing one that
        // was stopped.
        if(null!=m_soundValueChange)
        {
            GSingletonMono<GSoundManager>.Inst.Remove(m_soundValueChange);
            m_soundValueChange = null;
        }
    }

    public void OnEndTweenCompleteAni()
    {
        // The IsInvoking guard keeps repeated tween ends from stacking several delayed closes. The
        // close runs 0.75 seconds later and only goes through if m_cvAmount is zero.
        if(false==IsInvoking())
        {
            Invoke("OnClickClose", 0.75f);
        }
    }

    void OnValueAniChangedCB(float f)
    {
        // Truncation limits the label pulse and sound to whole-number changes. From 7 the steps
        // 7.2 and 7.9 do nothing; 8.1 sets the amount to 8 and triggers both.
        if(m_cvAmount.value != (int)f)
        {
            m_cvAmount.value = (int)f;

            if(false==tweenScalePieceAmount.enabled)
            {
                tweenScalePieceAmount.ResetToBeginning();
                tweenScalePieceAmount.PlayForward();
            }

            if(null==m_soundValueChange)
            {
                m_soundValueChange = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.COUNT_INC), true);
            }
        }
        
        // Completion is detected by comparing the reported value with the target, not by counting
        // steps. The buy buttons give way to the completion visuals, the count loop stops, and the
        // amount returns to zero so the close can proceed.
        if(true == Mathf.Approximately(uiValueAnimation.target, f))
        {
            goButton.SetActive(false);
            goComplete.SetActive(true);
            tsComplete.ResetToBeginning();
            tsComplete.Play(true);
            tpComplete.Play(true);
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_REWARD_FLY));

            _ReleaseSound();
            m_cvAmount.value = 0;
        }


    }

    void OnGetItemFxChangedCB()
    {
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.COUNT_INC_GOLD));
    }

    void OnGetItemFxEndCB()
    {
        Show(false, E_POPUP_TYPE.Total);
    }

    /// <summary>
    /// Closes both popups and sends the lobby to the shop's gold tab, so the player can top up
    /// after a failed gold check.
    /// </summary>
    void OnMsgBoxGoldLackOkCB()
    {
        Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup);
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Gold;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
    }

    void OnMsgBoxCashLackOkCB()
    {
        Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup);
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Cash;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
    }

    /// <summary>
    /// Closes only the message box and leaves the confirmation open for another try.
    /// </summary>
    void OnMessageBoxNoCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup);
    }

    public void OnClickClose()
    {
        // Keeps the popup open while a piece count is still running.
        if(0 != m_cvAmount.value)
        {
            return;
        }

        Show(false, E_POPUP_TYPE.Total);
    }

    public void OnClickBuyShopItem()
    {
        // A greyed source item ignores the click, which also blocks repeat clicks while an in-app
        // purchase is pending.
        if(false==buttonEnable)
        {
            return;
        }

        // In-app items skip the local balance checks and start the payload request. No currency is
        // deducted here.
        if (SACSVShop.E_PRICE.Inapp==uiItem.csv.priceType.value)
        {
            SAWeb.Request<NetBase.InAppPayload.Req>(new OnRequestFinishedDelegate(OnWebResponsePayloadCB), new NetBase.InAppPayload.Req());
            return;
        }

        // Gold and cash prices are checked against the local balance and deducted before the
        // server is asked. Other price types reach the request without any deduction.
        switch ( uiShopItem.csv.priceType.value )
        {
            case SACSVShop.E_PRICE.Gold:
                {

                    // gold
                    if(GSingletonMono<SAUserManager>.Inst.gold < uiShopItem.price)
                    {
                        // Not Enough Money
                        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);
                        // The message box's Yes and No callbacks are set before SetText, so the
                        // buttons it shows point at this popup's handlers.
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes  = OnMsgBoxGoldLackOkCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackNo   = OnMessageBoxNoCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText( Localization.Get("TEXT_LEVELUP_LACK_GOLD_TITLE")
                                                                                     , Localization.Get("TEXT_LEVELUP_LACK_GOLD_DESC")
                                                                                     , SAUIMessageBox.E_BUTTON_TYPE.YesNo
                                                                                     );
                        return;
                    }
                }
                // Only reached when the balance covers the price, because the shortfall branch
                // returns first. Example: gold 500 and price 300 leaves 200 locally before the
                // request is sent.
                GSingletonMono<SAUserManager>.Inst.UpdateGold(-uiShopItem.price, false, null, null );
                break;
            case SACSVShop.E_PRICE.Cash:
                {
                    // cash
                    if(GSingletonMono<SAUserManager>.Inst.cash < uiShopItem.price)
                    {
                        // Not Enough Money
                        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes = OnMsgBoxCashLackOkCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackNo = OnMessageBoxNoCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_LEVELUP_LACK_CASH_TITLE")
                                                                                     , Localization.Get("TEXT_LEVELUP_LACK_CASH_DESC")
                                                                                     , SAUIMessageBox.E_BUTTON_TYPE.YesNo
                                                                                     );
                        return;
                    }
                }
                GSingletonMono<SAUserManager>.Inst.UpdateCash(-uiShopItem.price, false, null, null);
                break;
        }


        // A box closes the confirmation and opens the box popup at once, with the grade taken from
        // itemValue. The response handler then fills that popup. Any other item shows the wait
        // indicator until the response arrives.
        if(NetBase.E_ITEM.Box == uiShopItem.csv.itemType.value )
        {
            Show(false, E_POPUP_TYPE.Total);

            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = uiShopItem.csv.itemValue.value;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed );
        }

        // The request carries only the shop row id and always goes to OnWebResponseShopItemBuyCB.
        SAWeb.Request<NetBase.ShopBuyGoods.Req>(new OnRequestFinishedDelegate(OnWebResponseShopItemBuyCB),
                                                new NetBase.ShopBuyGoods.Req( uiShopItem.csv.id.value));

        
    }

    public void OnClickBuyPieceItem()
    {
        if (false==buttonEnable)
        {
            return;
        }

        // Piece purchases branch on the copied buyType, not on csv.priceType. The Price case
        // always checks and spends gold.
        switch ( uiPieceItem.buyType )
        {
            case SAUILobbyShopPieceItem.E_BUY_TYPE.Free:
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);

                    SAWeb.Request<NetBase.ShopBuyGoods.Req>(new OnRequestFinishedDelegate(OnWebResponsePieceItemBuyCB),
                                                            new NetBase.ShopBuyGoods.Req( uiPieceItem.csv.id.value));
                }
                break;
            case SAUILobbyShopPieceItem.E_BUY_TYPE.Ads:
                {
                    // The reward ad drives the whole ad flow through OnAdRewardOpen and
                    // OnAdRewarded. No purchase request is sent from here.
                    GSingletonMono<GAdmobManager>.Inst.ShowRewardAd( OnAdRewardOpen, OnAdRewarded);
                }
                break;
            case SAUILobbyShopPieceItem.E_BUY_TYPE.Price:
                {
                    // gold
                    if(GSingletonMono<SAUserManager>.Inst.gold < uiPieceItem.price)
                    {
                        // Not Enough Money
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes  = OnMsgBoxGoldLackOkCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackNo   = OnMessageBoxNoCB;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText( Localization.Get("TEXT_LEVELUP_LACK_GOLD_TITLE")
                            , Localization.Get("TEXT_LEVELUP_LACK_GOLD_DESC")
                            , SAUIMessageBox.E_BUTTON_TYPE.YesNo
                            );
                        return;
                    }


                    // The gold is deducted before the wait indicator and request, as in the shop
                    // path.
                    GSingletonMono<SAUserManager>.Inst.UpdateGold(-uiPieceItem.price, false, null, null);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed );
                    SAWeb.Request<NetBase.ShopBuyGoods.Req>(new OnRequestFinishedDelegate(OnWebResponsePieceItemBuyCB),
                                                            new NetBase.ShopBuyGoods.Req( uiPieceItem.csv.id.value));


                }
                break;
        }
    }

    /// <summary>
    /// When the lobby shop's iosReview flag is set, the enabled check and the sale-time check are
    /// both skipped. When it is clear, a greyed item or a leftTime of zero or less returns at once.
    /// After that only in-app priced packages start a request; any other price type returns without
    /// effect.
    /// </summary>
    public void OnClickBuyPackageItem()
    {
        // ios review
        if (false==GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().iosReview)
        {
            if (false==buttonEnable)
            {
                return;
            }

            if (0 >= uiPackageItem.leftTime)
            {
                return;
            }            
        }

        if (SACSVShop.E_PRICE.Inapp == uiItem.csv.priceType.value)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed );

            SAWeb.Request<NetBase.InAppPayload.Req>(new OnRequestFinishedDelegate(OnWebResponsePayloadCB), new NetBase.InAppPayload.Req());
            return;
        }
    }

    void OnAdRewardOpen()
    {
        // Raises the shared ad counter before ADBegin is sent. OnAdRewarded waits on this counter
        // before it sends ADEnd.
        SAWeb.REQ_AD_INDEX++;
        // The buy type is sent as its integer value under the FreeBox ad group.
        SAWeb.Request<NetBase.ADBegin.Req>(SAWeb.OnWebResponseADBeginCB, new NetBase.ADBegin.Req(NetBase.E_AD_GROUP.FreeBox, (int)uiPieceItem.buyType));
    }

    /// <summary>
    /// A coroutine run when the ad finishes. An error, meaning the ad was cancelled or failed to
    /// open, shows a message box and sends nothing.
    /// </summary>
    IEnumerator OnAdRewarded(bool error, int nRewardQnt)
    {
        if( error ) 
        {
            // Cancel or failed open
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_AD_NO_TITLE"), Localization.Get("TEXT_AD_NO_DESC"), SAUIMessageBox.E_BUTTON_TYPE.OK );
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed );

            // Yields one frame at a time until SAWeb.REQ_AD_INDEX is back to zero or less, so
            // ADEnd is not sent while the counter raised by OnAdRewardOpen is still pending.
            while( 0 < SAWeb.REQ_AD_INDEX )
            {
                yield return null;
            }

            // ADEnd carries SAWeb.adIndex and goes to SAWeb's own handler, not to this popup.
            SAWeb.Request<NetBase.ADEnd.Req>(SAWeb.OnWebResponseADEndCB, new NetBase.ADEnd.Req( SAWeb.adIndex ));
        }        
    }

    void OnWebResponseShopItemBuyCB(HTTPRequest req, HTTPResponse resp)
    {
        // Hidden first, so every response outcome clears the indicator shown by
        // OnClickBuyShopItem.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

        NetBase.ShopBuyGoods.Ack ack = null;
        // SAWeb.Response sorts the reply into an outcome and fills ack. Only the Success branch
        // reads ack.
        switch( SAWeb.Response<NetBase.ShopBuyGoods.Ack>(req, resp, out ack) )
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    SAAnalytics.Buy( uiShopItem.csv.id.value);

                    switch(uiShopItem.csv.itemType.value)
                    {
                        case NetBase.E_ITEM.Box:
                            {
                                // Earlier item effects are released and the box popup is reset
                                // before this response's contents are added.
                                GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type =  NetBase.E_BOX_TYPE.Normal;
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade= uiShopItem.csv.itemValue.value;

                                // Gold
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold );
                                
                                // Cash
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);

                                // Chars
                                if(null!=ack.Rewards.Chars && null!=ack.Rewards.Chars.Id)
                                {
                                    // A reward category is added only when both the container and
                                    // its Id array are present. Gold and cash are added every
                                    // time, even at zero.
                                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv);
                                }

                                // Costumes 
                                if(null!=ack.Rewards.Costumes && null!=ack.Rewards.Costumes.Id)
                                {
                                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
                                }

                                // Weapons
                                if(null!=ack.Rewards.Weapons && null!=ack.Rewards.Weapons.Id)
                                {
                                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv);
                                }
                                // The finalizer is called after every item has been added. The box
                                // popup was already shown by OnClickBuyShopItem.
                                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();
                                
                                GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);


                            }
                            break;
                        case NetBase.E_ITEM.Gold:
                            {
                                Show( false, E_POPUP_TYPE.Total );
                                // The gold flies from the shop item's icon to the lobby gold icon
                                // after the popup closes.
                                GSingletonMono<SAUserManager>.Inst.UpdateGold( ack.Rewards.Gold, true, uiShopItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);                                
                            }
                            break;
                        // A cash item has no client-side handling in this response.
                        case NetBase.E_ITEM.Cash:
                            {
                            }
                            break;
                        default:
                            {
                                Show(false, E_POPUP_TYPE.Total);
                                
                                if(null!=ack.Rewards.Chars && null!=ack.Rewards.Chars.Id)
                                {
                                    // Counts are paired with ids by index, so Cnt must have at
                                    // least as many entries as Id. Costumes update piece counts
                                    // but no quest.
                                    for( int i=0; i <ack.Rewards.Chars.Id.Length; ++i )
                                    {
                                        GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(ack.Rewards.Chars.Id[i], ack.Rewards.Chars.Cnt[i]);
                                        GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, ack.Rewards.Chars.Cnt[i]);
                                    }
                                }

                                if (null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id)
                                {
                                    for (int i = 0; i < ack.Rewards.Costumes.Id.Length; ++i)
                                    {
                                        GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(ack.Rewards.Costumes.Id[i], ack.Rewards.Costumes.Cnt[i]);
                                    }
                                }

                                if (null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id)
                                {
                                    for (int i = 0; i < ack.Rewards.Weapons.Id.Length; ++i)
                                    {
                                        GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(ack.Rewards.Weapons.Id[i], ack.Rewards.Weapons.Cnt[i]);
                                        GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, ack.Rewards.Weapons.Cnt[i]);
                                    }
                                }

                                // Gold and cash are applied even when zero, unlike _BuyInApp,
                                // which skips amounts that are not positive.
                                GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, ack.Rewards.Gold);

                                GSingletonMono<SAUserManager>.Inst.UpdateGold( ack.Rewards.Gold, true, uiShopItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);
                                GSingletonMono<SAUserManager>.Inst.UpdateCash( ack.Rewards.Cash, true, uiShopItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteCashIcon.cachedTransform);
                            }
                            break;
                    }
                }
                break;
            // Local and Redirects outcomes are left alone here.
            case SAWeb.E_RESPONSE.Local:
                break;
            // Server, transport and JSON errors all disconnect, passing the request URI.
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Network Error
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }

    void OnWebResponsePieceItemBuyCB(HTTPRequest req, HTTPResponse resp)
    {
        // Hidden first, so every outcome clears the indicator from the Free or Price branch of
        // OnClickBuyPieceItem.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

        NetBase.ShopBuyGoods.Ack ack = null;
        switch( SAWeb.Response<NetBase.ShopBuyGoods.Ack>(req, resp, out ack) )
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    SAAnalytics.Buy( uiPieceItem.csv.id.value);

                    if(NetBase.E_ITEM.Box == uiPieceItem.csv.itemType.value)
                    {
                        GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type =  NetBase.E_BOX_TYPE.Normal;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = uiPieceItem.csv.itemValue.value;

                        // Unlike the shop path, the box popup is shown here because
                        // OnClickBuyPieceItem did not open it.
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

                        // Gold
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold );
                        
                        // Cash
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);

                        // Chars
                        if(null!=ack.Rewards.Chars && null!=ack.Rewards.Chars.Id)
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv);
                        }

                        // Costumes 
                        if(null!=ack.Rewards.Costumes && null!=ack.Rewards.Costumes.Id)
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
                        }

                        // Weapons
                        if(null!=ack.Rewards.Weapons && null!=ack.Rewards.Weapons.Id)
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv);
                        }
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();
                        
                        GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);

                        // Refreshes the original list entry after a box from the piece shop is
                        // opened.
                        uiPieceItem.UpdateInfo();
                    }
                    else
                    {
                        // Anything that is not a box goes to the count-up animation, which is set
                        // up from the pieces granted below.
                        goArrow.SetActive(true);

                        // These stay zero if no category is present, and the animation then runs
                        // from 0 to 0.
                        int iID = 0;
                        int iGetCnt = 0;
                        float fAmount = 0.0f;
                        float fMax = 0.0f;
                        float fBefore = 0.0f;

                        // The Chars, Weapons and Costumes containers are each checked for null and
                        // for an Id array. When more than one category is present,
                        // the last one processed sets the values that are animated.
                        if(null!=ack.Rewards.Chars && null!=ack.Rewards.Chars.Id)
                        {
                            // Only the first id and count of a category are used. The piece is
                            // added before the total is read, so the before value is derived:
                            // having 7 and getting 3 reads back 10, which gives before 7 and after
                            // 10.
                            iID = ack.Rewards.Chars.Id[0];
                            iGetCnt = ack.Rewards.Chars.Cnt[0];

                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(iID, iGetCnt);                                
                            GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, iGetCnt);

                            // The maximum comes from the level table row for the item's current
                            // level. Its pieceAmount becomes the progress bar total.
                            var csvCharacterLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData( iID, GSingletonMono<SAUserManager>.Inst.GetCharLevel(iID));

                            fMax = csvCharacterLevel.pieceAmount.value;
                            fAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(iID);
                            fBefore = fAmount - iGetCnt;
                        }

                        if (null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id)
                        {
                            iID = ack.Rewards.Weapons.Id[0];
                            iGetCnt = ack.Rewards.Weapons.Cnt[0];

                            GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(iID, iGetCnt);
                            GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, iGetCnt);

                            var csvImprovement = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(iID, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(iID));

                            fMax = csvImprovement.pieceAmount.value;
                            fAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(iID);
                            fBefore = fAmount - iGetCnt;
                        }

                        if (null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id)
                        {
                            iID = ack.Rewards.Costumes.Id[0];
                            iGetCnt = ack.Rewards.Costumes.Cnt[0];

                            GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(iID, iGetCnt);

                            var csvImprovement = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(iID, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(iID));

                            fMax = csvImprovement.pieceAmount.value;
                            fAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(iID);
                            fBefore = fAmount - iGetCnt;
                        }

                        // Flags every item count for an update after the pieces change.
                        GSingletonMono<SAItemCountManager>.Inst.updateFlags = SAItemCountManager.E_FLAG.Total;

                        // uiItem must be the SAUILobbyShopPieceItem stored by SetPieceItem; the as
                        // cast gives null for any other type.
                        SAUILobbyShopPieceItem uiCur = uiItem as SAUILobbyShopPieceItem;

                        // The buttons are greyed before the count starts. Show(false) turns them
                        // back on.
                        buttonEnable = false;
                        _PlayValueAnimation( fBefore, fAmount, fMax );
                        GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, ack.Rewards.Gold);

                        // The gold and cash effects start from the shop view's icon even in this
                        // piece flow.
                        GSingletonMono<SAUserManager>.Inst.UpdateGold( ack.Rewards.Gold, true, uiShopItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);
                        GSingletonMono<SAUserManager>.Inst.UpdateCash( ack.Rewards.Cash, true, uiShopItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteCashIcon.cachedTransform);

                        // Marks the list entry as bought and then refreshes it.
                        uiCur.buyComplete = true;
                        uiCur.UpdateInfo();
                    }
                }
                break;
            case SAWeb.E_RESPONSE.Local:
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Network Error
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }



    void OnWebResponsePayloadCB(HTTPRequest req, HTTPResponse resp)
    {
        // The wait indicator is not hidden on success. It stays up through the billing call until
        // OnBillingBuyCB fails or the validation response arrives.
        NetBase.InAppPayload.Ack ack = null;
        switch(SAWeb.Response<NetBase.InAppPayload.Ack>(req, resp, out ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    // payload 
                    m_cvPayload.value = ack.Payload;

                    // purchase  
                    buttonEnable = false;
                    // Buys the product id from uiItem's csv. OnBillingBuyCB receives the result.
                    GSingletonMono<GVBBillingManager>.Inst.Buy(uiItem.csv.product.value, OnBillingBuyCB, m_cvPayload.value);
                }
                break;
            // A Local outcome finishes the purchase on the client: the wait indicator closes, a
            // package's buy count goes up and its entry refreshes, and the popup closes, all
            // without billing.
            case SAWeb.E_RESPONSE.Local:                
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

                    if(NetBase.E_ITEM.Package == uiItem.csv.itemType.value)
                    {
                        GSingletonMono<SAUserManager>.Inst.IncreasePackageBuyCount(uiPackageItem.saleData);

                        SAUILobbyShopPackageItem cur = uiItem as SAUILobbyShopPackageItem;
                        if( null!= cur )
                        {
                            cur.UpdateCount();
                        }
                    }

                    Show(false, E_POPUP_TYPE.Total);
                }
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Network Error
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }

    //-----------------------------------------------
    // ios InApp   
    //-----------------------------------------------
    void OnWebResponseIOSInAppValidCB(HTTPRequest req, HTTPResponse res)
    {
        // Handles a validation reply the same way as the AOS handler below, including parsing it
        // as an AOSInAppValid acknowledgement.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

        NetBase.AOSInAppValid.Ack ack = null;
        switch(SAWeb.Response<NetBase.AOSInAppValid.Ack>(req, res, out ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    _BuyInApp(ack.Rewards);
                }
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Network Error
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }

    //-----------------------------------------------
    //    AOSInAppValid
    //-----------------------------------------------
    void OnWebResponseAOSInAppValidCB(HTTPRequest req, HTTPResponse res)
    {
        // Called with the validation reply requested in OnBillingBuyCB. On success the rewards go
        // to _BuyInApp; errors disconnect; other outcomes are ignored.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

        NetBase.AOSInAppValid.Ack ack = null;
        switch(SAWeb.Response<NetBase.AOSInAppValid.Ack>(req, res, out ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    _BuyInApp(ack.Rewards);
                }
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Network Error
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }

    /// <summary>
    /// Enables the buttons and closes the popup before rewards are applied. The package count and
    /// the reward source both come from uiItem, so a package purchase relies on uiPackageItem still
    /// holding the saleData copied by SetPackageItem.
    /// </summary>
    void _BuyInApp(NetBase.BoxRewards boxReward)
    {
        SAAnalytics.Buy(uiItem.csv.id.value);
        buttonEnable = true;
        Show( false, E_POPUP_TYPE.Total );

        if(NetBase.E_ITEM.Package == uiItem.csv.itemType.value)
        {
            GSingletonMono<SAUserManager>.Inst.IncreasePackageBuyCount(uiPackageItem.saleData);
            SAUILobbyShopPackageItem cur = uiItem as SAUILobbyShopPackageItem;
            if( null!= cur )
            {
                cur.UpdateCount();
            }
        }

        // A positive Grade means the reward is a box and is shown in the box popup. A grade of
        // zero or less applies the pieces, gold and cash directly.
        if(0 < boxReward.Grade)
        {
            GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
            // The box type is cast straight from the reward's Type integer, whereas the shop and
            // piece paths always use Normal.
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type =  (NetBase.E_BOX_TYPE)boxReward.Type;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade= boxReward.Grade;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

            // Gold
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, boxReward.Gold );
            
            // Cash
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, boxReward.Cash);

            // Chars
            if(null!=boxReward.Chars && null!=boxReward.Chars.Id)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, boxReward.Chars.Id, boxReward.Chars.Cnt, boxReward.Chars.Recv);
            }

            // Costumes 
            if(null!=boxReward.Costumes && null!=boxReward.Costumes.Id)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, boxReward.Costumes.Id, boxReward.Costumes.Cnt, boxReward.Costumes.Recv);
            }

            // Weapons
            if(null!=boxReward.Weapons && null!=boxReward.Weapons.Id)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, boxReward.Weapons.Id, boxReward.Weapons.Cnt, boxReward.Weapons.Recv);
            }
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

            GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
        }
        else
        {
            // Ids and counts are paired by index, so each Cnt array must be at least as long as
            // its Id array.
            if (null != boxReward.Chars && null != boxReward.Chars.Id)
            {
                for (int i = 0; i < boxReward.Chars.Id.Length; ++i)
                {
                    GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(boxReward.Chars.Id[i], boxReward.Chars.Cnt[i]);
                    GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, boxReward.Chars.Cnt[i]);
                }
            }

            if (null != boxReward.Costumes && null != boxReward.Costumes.Id)
            {
                for (int i = 0; i < boxReward.Costumes.Id.Length; ++i)
                {
                    GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(boxReward.Costumes.Id[i], boxReward.Costumes.Cnt[i]);
                }
            }

            if (null != boxReward.Weapons && null != boxReward.Weapons.Id)
            {
                for (int i = 0; i < boxReward.Weapons.Id.Length; ++i)
                {
                    GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(boxReward.Weapons.Id[i], boxReward.Weapons.Cnt[i]);
                    GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, boxReward.Weapons.Cnt[i]);
                }
            }

            // Only positive amounts start a currency update and its fly effect from uiItem's icon.
            if(0 < boxReward.Gold)
            {
                GSingletonMono<SAUserManager>.Inst.UpdateGold( boxReward.Gold, true, uiItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteGoldIcon.cachedTransform);
            }

            if(0 < boxReward.Cash)
            {
                GSingletonMono<SAUserManager>.Inst.UpdateCash( boxReward.Cash, true, uiItem.uiSpriteIcon.cachedTransform, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteCashIcon.cachedTransform);
            }
        }
    }
    
    void OnBillingBuyCB(GVBBillingManager.E_BILLING_RESULT eResult, BillingTransaction billing )
    {
        // On success the raw purchase JSON from the billing plugin is parsed with Json.NET to get
        // the package name, product id and purchase token.
        if(GVBBillingManager.E_BILLING_RESULT.Success == eResult)
        {
            // Validation sends the stored payload along with the parsed fields, and the reply goes
            // to OnWebResponseAOSInAppValidCB.
            GVBBillingManager.RawPurchaseData rawPurchaseData = JsonConvert.DeserializeObject<GVBBillingManager.RawPurchaseData>(billing.RawPurchaseData);
            SAWeb.Request<NetBase.AOSInAppValid.Req>(new OnRequestFinishedDelegate(OnWebResponseAOSInAppValidCB), new NetBase.AOSInAppValid.Req(m_cvPayload.value, 
                                                                                                                                                rawPurchaseData.packageName, 
                                                                                                                                                rawPurchaseData.productId, 
                                                                                                                                                rawPurchaseData.purchaseToken) );
        }
        else
        {
            // A failed or cancelled purchase hides the wait indicator and re-enables the buttons
            // that were greyed in OnWebResponsePayloadCB.
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);
            buttonEnable = true;
        }
    }
}
