/*
 * Runs a friend-search popup that looks up one player by nickname and shows the result in a single
 * reusable friend item. A search first checks the friend manager's local data and only calls the
 * UserSearch web request when nothing is found there. Either way, the found player is checked
 * against the friend manager's incoming, friend, outgoing and block lists, and that sets the
 * item's mode and buttons and shows a toast. The item's button callbacks refresh or extend the
 * main friend screen's list and may close this popup.
 */
using BestHTTP;
using System;
using UnityEngine;

public class SAUIFriendSearch : GUIBase
{
    public UIInput uiInputNick;

    public Transform tmItem;

    public UILocalize uiLocalizeNobody;

    public GameObject goMsg;

    public TweenPosition tpMsg;

    public UILocalize uiLocalizeMsg;

    private SAUIFriendItem m_uiItem;

    private bool m_IsPlaying;

    /// <summary>
    /// Stops early when the base class refuses the change. The screen fade, UI manager registration
    /// and ad banner follow IsShow on both open and close.
    /// </summary>
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIFriendSearch>(this, IsShow, ePopup, true);
        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);
        // Opening resets the popup: the previous result is hidden, its agree callback is dropped,
        // the nickname field is cleared and the "nobody" label is hidden. Closing only matters
        // while a toast is playing, so that the toast does not carry over to the next opening.
        if (IsShow)
        {
            this.m_uiItem.visible = false;
            this.m_uiItem.callbackAgree = null;
            this.uiInputNick.value = string.Empty;
            this.uiLocalizeNobody.gameObject.SetActive(false);
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
        }
        else if (this.m_IsPlaying)
        {
            this.m_IsPlaying = false;
            this.tpMsg.PlayReverse();
            this.goMsg.SetActive(false);
        }
        return true;
    }

    /// <summary>
    /// Takes one item from the GUI pool and keeps it for the popup's whole lifetime. Every search
    /// result reuses this item instead of creating a new one.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // The item is parented under tmItem, starts in Search mode, and has its request and block
        // callbacks wired once here. Later code changes only its type and its other callbacks.
        this.m_uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>(GUIBase.E_SHOW_TYPE.Default);
        this.m_uiItem.parent = this.tmItem;
        this.m_uiItem.type = SAUIFriendItem.E_TYPE.Search;
        this.m_uiItem.callbackRequest = new Action<SAUIFriendItem>(this.OnRequestItemCB);
        this.m_uiItem.callbackBlock = new Action<SAUIFriendItem>(this.OnBlockItemCB);
        this.m_uiItem.visible = true;
        this.m_uiItem.goStatus.SetActive(false);
        this.goMsg.SetActive(false);
    }

    /// <summary>
    /// Needs m_uiItem.data to be set first, because its uid is what gets matched. The lists are
    /// checked in a fixed order and the first match wins. For example, a uid found in both
    /// listResponse and listFriend ends in Response mode with the "already received" toast. A uid
    /// found in none of the lists falls through to plain Search mode.
    /// </summary>
    private void _UpdateButtonState()
    {
        if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listResponse, this.m_uiItem.data.uid))
        {
            this.m_uiItem.type = SAUIFriendItem.E_TYPE.Response;
            this.m_uiItem.callbackAgree = new Action<SAUIFriendItem>(this.OnClickButtonCB);
            this.m_uiItem.callbackRefuse = new Action<SAUIFriendItem>(this.OnClickButtonCB);
            this._ShowToastMessage("TEXT_FRIEND_ALREADY_RECV");
            return;
        }
        if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listFriend, this.m_uiItem.data.uid))
        {
            this.m_uiItem.type = SAUIFriendItem.E_TYPE.Friend;
            this.m_uiItem.callbackDelete = new Action<SAUIFriendItem>(this.OnClickButtonCB);
            this._ShowToastMessage("TEXT_FRIEND_ALREADY");
            return;
        }
        if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listRequest, this.m_uiItem.data.uid))
        {
            this.m_uiItem.type = SAUIFriendItem.E_TYPE.Request;
            this._ShowToastMessage("TEXT_FRIEND_ALREADY_SEND");
            return;
        }
        if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, this.m_uiItem.data.uid))
        {
            this.m_uiItem.type = SAUIFriendItem.E_TYPE.Block;
            this.m_uiItem.callbackBlockRelease = new Action<SAUIFriendItem>(this.OnClickButtonCB);
            this._ShowToastMessage("TEXT_FRIEND_ALREADY_BLOCK");
            return;
        }
        this.m_uiItem.type = SAUIFriendItem.E_TYPE.Search;
    }

    /// <summary>
    /// The toast tween is reset before it plays forward, so a second search restarts the animation
    /// instead of continuing it. m_IsPlaying lets Show hide the toast when the popup closes.
    /// </summary>
    private void _ShowToastMessage(string message)
    {
        this.goMsg.SetActive(true);
        this.uiLocalizeMsg.setKey = message;
        this.m_IsPlaying = true;
        this.tpMsg.ResetToBeginning();
        this.tpMsg.PlayForward();
    }

    public void OnClickClose()
    {
        this.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null, true, 0f, false, 1f, 100f, 1f);
    }

    /// <summary>
    /// Entering your own nickname shows a toast and returns before any lookup or button sound. An
    /// empty field skips the self check and is searched like any other nickname.
    /// </summary>
    public void OnClickSearch()
    {
        if (!string.IsNullOrEmpty(this.uiInputNick.value) && string.Equals(this.uiInputNick.value, GSingletonMono<SAUserManager>.Inst.nickName))
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_CANT_SEARCH_SELF");
            return;
        }
        string nick = this.uiInputNick.value;
        // A local hit fills the item at once without a network call. A miss hides the item, puts
        // up the wait overlay and sends UserSearch, and the rest is finished in
        // OnWebResponseFriendSearchCB.
        SAFriendManager.S_Data sdata2 = GSingletonMono<SAFriendManager>.Inst.FindDataNickName(nick);
        this.uiLocalizeNobody.gameObject.SetActive(false);
        if (sdata2 != null)
        {
            this.m_uiItem.visible = true;
            this.m_uiItem.uid = sdata2.uid;
            this.m_uiItem.data = sdata2;
            // Agree is bound before _UpdateButtonState runs. Only the Response branch rebinds it,
            // and it binds the same handler.
            this.m_uiItem.callbackAgree = new Action<SAUIFriendItem>(this.OnClickButtonCB);
            this._UpdateButtonState();
        }
        else
        {
            this.m_uiItem.visible = false;
            this.m_uiItem.callbackAgree = null;
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            SAWeb.Request<NetBase.UserSearch.Req>(new OnRequestFinishedDelegate(this.OnWebResponseFriendSearchCB), new NetBase.UserSearch.Req(nick));
        }
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0f, false, 1f, 100f, 1f);
    }

    /// <summary>
    /// Always removes the wait overlay first, whatever the outcome. On success, the summary is
    /// passed to the friend manager's AddData with the current time, and the returned data becomes
    /// the item's data before the button state is worked out.
    /// </summary>
    public void OnWebResponseFriendSearchCB(HTTPRequest req, HTTPResponse resp)
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        NetBase.UserSearch.Ack response = null;
        switch (SAWeb.Response<NetBase.UserSearch.Ack>(req, resp, out response))
        {
            case SAWeb.E_RESPONSE.Success:
                this.m_uiItem.visible = true;
                this.m_uiItem.uid = response.Summary.Uid;
                this.m_uiItem.data = GSingletonMono<SAFriendManager>.Inst.AddData(response.Summary.Uid, response.Summary.Nick, response.Summary.Exp, response.Summary.WP, null, GDateTime.Now);
                this._UpdateButtonState();
                break;
            // Server and Local results both count as "no such player" and show the nobody label
            // instead of an error. Web and Json failures disconnect using the request URI.
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Local:
                this.uiLocalizeNobody.value = "TEXT_FRIEND_SEARCH_NOBODY";
                this.uiLocalizeNobody.gameObject.SetActive(true);
                break;
            case SAWeb.E_RESPONSE.Web:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Json:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }

    /// <summary>
    /// When the main friend screen is on its Request tab, the uid is added to that list directly,
    /// so the tab shows the new request while this popup closes.
    /// </summary>
    private void OnRequestItemCB(SAUIFriendItem uiFriendItem)
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().tab == SAUIFriendItem.E_TYPE.Request)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Request, uiFriendItem.uid);
        }
        this.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0f, false, 1f, 100f, 1f);
    }

    /// <summary>
    /// Hides the result and runs the toast tween in reverse, then refreshes the main friend list
    /// that matches the item's mode. Response maps to the Friend list. Search mode refreshes
    /// nothing.
    /// </summary>
    private void OnClickButtonCB(SAUIFriendItem uiFriendItem)
    {
        uiFriendItem.visible = false;
        this.tpMsg.PlayReverse();
        switch (uiFriendItem.type)
        {
            case SAUIFriendItem.E_TYPE.Friend:
                GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Friend);
                break;
            case SAUIFriendItem.E_TYPE.Block:
                GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Block);
                break;
            case SAUIFriendItem.E_TYPE.Response:
                GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Friend);
                break;
            case SAUIFriendItem.E_TYPE.Request:
                GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Request);
                break;
        }
    }

    /// <summary>
    /// Works the same way as OnRequestItemCB, but for the Block tab.
    /// </summary>
    private void OnBlockItemCB(SAUIFriendItem uiFriendItem)
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().tab == SAUIFriendItem.E_TYPE.Block)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Block, uiFriendItem.uid);
        }
        this.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0f, false, 1f, 100f, 1f);
    }
}
