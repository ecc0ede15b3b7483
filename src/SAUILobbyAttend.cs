/*
 * Runs the lobby attendance popup, which has a scrolling grid with one pooled item per attendance
 * CSV row for the user's current cycle, plus a reward popup for today. RequestAttendOnDayPass
 * checks that no blocking state is active, then sends the Attend web request. Its callback stores
 * the ack, grants the reward, and then either builds the table straight away or first shows a
 * message box whose OK builds it. When no web server URL is configured, a locally held ack stands
 * in for the server reply, and each Local response advances its count. m_listItem holds the items
 * currently in the grid, and visibleTable both shows them and, when hiding, clears the list.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SAUILobbyAttend : GUIBase
{
    public Transform tmPopupAnchor;
    public UIGrid uiGrid;
    public UIScrollView uiScrollView;
    public TweenScale tweenScale;

    private List<SAUILobbyAttendItem> m_listItem;
    private bool m_IsCallMsgBox;

    /// <summary>
    /// Used only for Local responses. Awake fills it when SAConfig.WEB_SERVER_URL is empty.
    /// </summary>
    public NetBase.Attend.Ack ackLocal = new NetBase.Attend.Ack();

    /// <summary>
    /// Does nothing when the list is empty. True shows every held item and repositions the grid.
    /// False hides them and empties m_listItem, so the next build starts from scratch.
    /// </summary>
    public bool visibleTable
    {
        set
        {
            if (this.m_listItem.Count > 0)
            {
                int i = 0;
                int count = this.m_listItem.Count;
                while (i < count)
                {
                    this.m_listItem[i].Show(value, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                    i++;
                }
                if (value)
                {
                    this.uiGrid.Reposition();
                }
                else
                {
                    this.m_listItem.Clear();
                }
            }
        }
    }

    /// <summary>
    /// True rebuilds the reward popup from scratch. If it is already open it is hidden first, then
    /// it is reparented under tmPopupAnchor with its local transform reset. The shared popup item
    /// is placed under the popup's info anchor, undimmed, and filled from the CSV row for the
    /// user's current cycle and count.
    /// </summary>
    public bool visiblePopup
    {
        set
        {
            if (value)
            {
                SAUILobbyAttendPopup popup = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttendPopup>();
                if (popup.isShow)
                {
                    popup.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                }

                popup.tmCache.parent = this.tmPopupAnchor;
                popup.tmCache.localPosition = Vector3.zero;
                popup.tmCache.localRotation = Quaternion.identity;
                popup.tmCache.localScale = Vector3.one;

                SAUILobbyAttendPopupItem item = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttendPopupItem>();
                item.tmCache.parent = popup.tmAnchorInfo;
                item.tmCache.localPosition = Vector3.zero;
                item.tmCache.localRotation = Quaternion.identity;
                item.tmCache.localScale = Vector3.one;
                item.dim = false;

                SACSVAttend.S_Data csv = GSingleton<SACSVManager>.Inst.attend.GetData(GSingletonMono<SAUserManager>.Inst.attend.attendCycle, GSingletonMono<SAUserManager>.Inst.attend.attendCount);
                // The CSV type is cast by number to NetBase.E_ITEM, which assumes the two enums
                // line up value for value.
                item.type = (NetBase.E_ITEM)csv.type.value;
                item.id = csv.value.value;
                item.amount = csv.amount.value;
                item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                // The item is shown before the popup that holds it.
                popup.uiItem = item;
                popup.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            }
            else
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttendPopup>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        this.m_listItem = new List<SAUILobbyAttendItem>();

        // Awake builds the local ack only when no web server URL is set. AttendCount starts one
        // below the user's count because each Local response adds one before using it, which
        // brings it back to the user's own count on the first reply. The abort reward holds one
        // character entry.
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            this.ackLocal.AttendCycle = GSingletonMono<SAUserManager>.Inst.attend.attendCycle;
            this.ackLocal.AttendCount = GSingletonMono<SAUserManager>.Inst.attend.attendCount - 1;
            this.ackLocal.AbortReward = new NetBase.BoxRewards();
            this.ackLocal.AbortReward.Chars = new NetBase.SelectReward();
            this.ackLocal.AbortReward.Chars.Cnt = new int[1];
            this.ackLocal.AbortReward.Chars.Id = new int[1];
            this.ackLocal.AbortReward.Chars.Id[0] = 1;
            this.ackLocal.AbortReward.Chars.Cnt[0] = 100;
        }
    }

    /// <summary>
    /// Opening shows any held items and restarts the scale tween from its start. Closing hides and
    /// clears the items, plays the close sound, and also closes the shop confirm popup if it is
    /// open.
    /// </summary>
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType)) { return false; }

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUILobbyAttend>(this, IsShow, ePopup, true);

        if (IsShow)
        {
            this.visibleTable = true;
            this.tweenScale.ResetToBeginning();
            this.tweenScale.PlayForward();
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
        }
        else
        {
            this.visibleTable = false;
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null, true, 0f, false, 1f, 100f, 1f);
            if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().isShow)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
        }
        return true;
    }

    /// <summary>
    /// Show runs first, then any earlier items are hidden and dropped, and then one pooled item is
    /// created for each CSV row of the current cycle.
    /// </summary>
    private void _CreateTableFromResponse()
    {
        this.Show(true, E_POPUP_TYPE.Popup);

        int attendCount = GSingletonMono<SAUserManager>.Inst.attend.attendCount;
        int cycle = GSingletonMono<SAUserManager>.Inst.attend.attendCycle;

        List<SACSVAttend.S_Data> list = GSingleton<SACSVManager>.Inst.attend.GetListOrNull(cycle);

        if (this.m_listItem.Count > 0)
        {
            this.visibleTable = false;
        }

        for (int i = 0, imax = list.Count; i < imax; i++)
        {
            SAUILobbyAttendItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyAttendItem>(E_SHOW_TYPE.Default);
            SACSVAttend.S_Data csv = list[i];

            item.csv = csv;
            // Items are named by their zero-padded index, so index 5 becomes "05".
            item.name = i.ToString("00");
            item.tmCache.parent = this.uiGrid.transform;
            item.tmCache.localPosition = Vector3.zero;
            item.tmCache.localRotation = Quaternion.identity;
            item.tmCache.localScale = Vector3.one;
            item.uiDragScrollView.scrollView = this.uiScrollView;
            // The rows before today are marked attended. For example, with attendCount 3, indices
            // 0 and 1 are marked (1 < 3 and 2 < 3), and index 2, which is today, is not.
            item.IsAttended = i + 1 < attendCount;
            item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

            this.m_listItem.Add(item);
        }

        this.uiGrid.Reposition();
        this.uiScrollView.ResetPosition();

        // The scroll view is moved to today's item at index attendCount - 1 only after the grid
        // has been repositioned and reset, so its position is final.
        GUIManager.SetScrollViewPos(this.uiScrollView, this.m_listItem[attendCount - 1].tmCache.position, float.MaxValue);

        this.visiblePopup = true;
    }

    /// <summary>
    /// Returns without doing anything when the index is beyond the built items. Otherwise it only
    /// plays that item's tween. IsAttend is not read.
    /// </summary>
    public void SetAttendanceAtIndex(int index, bool IsAttend)
    {
        if (this.m_listItem.Count <= index) { return; }

        this.m_listItem[index].PlayTweenAnimation();
    }
    
    /// <summary>
    /// Returns false and sends nothing while there is no nickname, while the box-open or level-up
    /// effect is showing, while the team count is 2 or more, or while a match-setting entry time is
    /// set. Otherwise it closes any open message box, shows the wait overlay, sends the request and
    /// records whether the reply should go through a message box.
    /// </summary>
    public bool RequestAttendOnDayPass(bool callMsgBox)
    {
        if (string.IsNullOrEmpty(GSingletonMono<SAUserManager>.Inst.nickName)) { return false; }
        if (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow) { return false; }
        if (GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().isShow) { return false; }
        if (2 <= GSingletonMono<SAFriendManager>.Inst.teamCount) { return false; }
        if (0 != GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime) { return false; }

        if (GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().isShow)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        SAWeb.Request<NetBase.Attend.Req>(new OnRequestFinishedDelegate(this.OnWebResponseAttendRewardCB), new NetBase.Attend.Req());
        this.m_IsCallMsgBox = callMsgBox;

        return true;
    }

    public void OnClickClose()
    {
        this.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }

    /// <summary>
    /// This is the OK handler set by _ShowMessageBox. It builds the table, closes the message box
    /// and switches the lobby menu to Lobby.
    /// </summary>
    private void OnMessageBoxCloseCB()
    {
        this._CreateTableFromResponse();

        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
    }

    /// <summary>
    /// The OK callback is the same in both cases. Only the text changes, depending on whether the
    /// lobby menu is already active.
    /// </summary>
    private void _ShowMessageBox()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackOK = new Action(this.OnMessageBoxCloseCB);
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.Lobby)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_ATTNED_IN_LOBBY"), SAUIMessageBox.E_BUTTON_TYPE.OK);
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_ATTEND_GO_LOBBY"), SAUIMessageBox.E_BUTTON_TYPE.OK);
        }
    }

    /// <summary>
    /// A row that is not a box grants its single CSV item and returns. A box row ignores the CSV
    /// item and grants every character, costume and weapon entry in the server rewards instead.
    /// Each Id is paired with Cnt at the same index, so Cnt must be at least as long as Id. Opening
    /// the box then adds one to the OpenBox quest progress.
    /// </summary>
    private void _PreUpdateGetItem(NetBase.BoxRewards rewards, SACSVAttend.S_Data stData)
    {
        NetBase.E_ITEM type = (NetBase.E_ITEM)stData.type.value;
        if (type != NetBase.E_ITEM.Box)
        {
            GSingletonMono<SAUserManager>.Inst.UpdateGetItem(type, stData.value.value, stData.amount.value);
            return;
        }
        if (rewards.Chars != null && rewards.Chars.Id != null)
        {
            for (int i = 0; i < rewards.Chars.Id.Length; i++)
            {
                GSingletonMono<SAUserManager>.Inst.UpdateGetItem(NetBase.E_ITEM.Char, rewards.Chars.Id[i], rewards.Chars.Cnt[i]);
            }
        }
        if (rewards.Costumes != null && rewards.Costumes.Id != null)
        {
            for (int j = 0; j < rewards.Costumes.Id.Length; j++)
            {
                GSingletonMono<SAUserManager>.Inst.UpdateGetItem(NetBase.E_ITEM.Costume, rewards.Costumes.Id[j], rewards.Costumes.Cnt[j]);
            }
        }
        if (rewards.Weapons != null && rewards.Weapons.Id != null)
        {
            for (int k = 0; k < rewards.Weapons.Id.Length; k++)
            {
                GSingletonMono<SAUserManager>.Inst.UpdateGetItem(NetBase.E_ITEM.Weapon, rewards.Weapons.Id[k], rewards.Weapons.Cnt[k]);
            }
        }
        GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
    }

    /// <summary>
    /// Success and Local share the same steps: store the ack on the user manager, look up the CSV
    /// row for its cycle and count, grant the reward, then show the message box or the table
    /// according to m_IsCallMsgBox. Server, Web and Json failures disconnect.
    /// </summary>
    private void OnWebResponseAttendRewardCB(HTTPRequest req, HTTPResponse resp)
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        NetBase.Attend.Ack response = null;
        switch (SAWeb.Response<NetBase.Attend.Ack>(req, resp, out response))
        {
            case SAWeb.E_RESPONSE.Success:
                GSingletonMono<SAUserManager>.Inst.attend.ack = response;
                SACSVAttend.S_Data sdata = GSingleton<SACSVManager>.Inst.attend.GetData(response.AttendCycle, response.AttendCount);
                this._PreUpdateGetItem(response.AbortReward, sdata);
                if (this.m_IsCallMsgBox)
                {
                    this._ShowMessageBox();
                }
                else
                {
                    this._CreateTableFromResponse();
                }
                break;
            case SAWeb.E_RESPONSE.Server:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Web:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Local:
                // The local count wraps after 28. For example, 28 becomes 29, which is over the
                // limit, so it is set back to 1.
                this.ackLocal.AttendCount++;
                if (28 < this.ackLocal.AttendCount)
                {
                    this.ackLocal.AttendCount = 1;
                }

                GSingletonMono<SAUserManager>.Inst.attend.ack = this.ackLocal;
                SACSVAttend.S_Data sdata2 = GSingleton<SACSVManager>.Inst.attend.GetData(this.ackLocal.AttendCycle, this.ackLocal.AttendCount);
                this._PreUpdateGetItem(this.ackLocal.AbortReward, sdata2);
                if (this.m_IsCallMsgBox)
                {
                    this._ShowMessageBox();
                }
                else
                {
                    this._CreateTableFromResponse();
                }
                break;
            case SAWeb.E_RESPONSE.Json:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }
}
