/*
 * Fills a grid with the local user's friends who are in the lobby, as items that can be invited
 * into a team. Show makes the local user the team owner, adds them to the team, hooks the lobby
 * back button and starts _OnInvokeUpdateList once per second; hiding stops it. Each run removes
 * items whose friend has left the lobby and adds items for friends who entered it. m_listFriend
 * and m_hashItem are kept in step on every add and remove. The Set methods take a uid from other
 * UI and change that item's state and its linked uiChildItem.
 */
using UnityEngine;
using System.Collections.Generic;
using ZeroFormatter;

public class SAUITeamMake : GUIBase
{
    public GameObject goEmptyDesc;
    public UIGrid uiGridFriend;
    public Transform tmAnchor;

    /// <summary>
    /// The list keeps grid order and the dictionary gives lookup by uid; every add or remove below
    /// changes both, so they always hold the same items.
    /// </summary>
    private List<SAUITeamMakeItem> m_listFriend = new List<SAUITeamMakeItem>();
    private Dictionary<string, SAUITeamMakeItem> m_hashItem = new Dictionary<string, SAUITeamMakeItem>();

    //-------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // The anchor is placed once here and again on every resize the fit manager reports.
        _FitPosition();
        var inst = GSingletonMono<SAUIFitManager>.Inst;
        inst.callbackResize += _FitPosition;
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            GSingletonMono<SAFriendManager>.Inst.teamOwnerID = SAWeb.UID;

            // The first refresh runs with zero delay, then once every second while shown.
            InvokeRepeating("_OnInvokeUpdateList", 0, 1f);

            // Items in the middle of an invite keep Inviting so their countdown goes on; every
            // other item is reset to Invite.
            for (int i = 0, cnt = m_listFriend.Count; i < cnt; ++i)
                if(m_listFriend[i].state != SAUITeamMakeItem.E_STATE.Inviting)
                    m_listFriend[i].state = SAUITeamMakeItem.E_STATE.Invite;

            GSingletonMono<SAFriendManager>.Inst.AddTeam(SAWeb.UID);

            // While this screen is up, the lobby back button sends party out for the team and
            // destroys it, through OnClickBackCB.
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().callbackBack = OnClickBackCB;
        }
        else
        {
            CancelInvoke("_OnInvokeUpdateList");
        }

        return true;
    }

    //-------------------------------------------------------------------------

    // 친구 초대 팝업 묻기
    public void SetInvitePopup(string uid, bool show)
    {
        SAUITeamMakeItem item = _GetFriendItem(uid);
        // A grayscale of 1 greys the item's button, and SAUITeamMakeItem.OnClickInvite ignores
        // clicks while it is 1; an unknown uid is ignored.
        if(null != item)
            item.uiSpriteButton.grayscale = show?1f:0f;
    }

    // 팀원의 초대 수락
    public void SetTeamInviteAccept(string uid)
    {
        SAUITeamMakeItem item = _GetFriendItem(uid);

        if(null != item)
        {
            // On acceptance the item and its linked child both go to Wait.
            item.state = SAUITeamMakeItem.E_STATE.Wait;

            if(null != item.uiChildItem)
                item.uiChildItem.state = SAUITeamMakeItem.E_STATE.Wait;
        }
    }

    // 팀원의 초대 거부
    public void SetTeamInviteReject(string uid)
    {
        SAUITeamMakeItem item = _GetFriendItem(uid);

        if(null != item)
        {
            item.state = SAUITeamMakeItem.E_STATE.Invite;

            // 소셜 친구까지 처리
            if(null != item.uiChildItem)
            {
                // On rejection the child row is emptied and unlinked, and the item goes back to
                // Invite.
                item.uiChildItem.state = SAUITeamMakeItem.E_STATE.Empty;
                item.uiChildItem = null;
            }
        }
    }

    // 소셜 친구 탈퇴
    public void SetTeamOut(string uid)
    {
        SAUITeamMakeItem item = _GetFriendItem(uid);

        if(null != item)
        {
            // Leaving the team resets the rows in the same way as a rejection.
            item.state = SAUITeamMakeItem.E_STATE.Invite;

            if(null != item.uiChildItem)
            {
                item.uiChildItem.state = SAUITeamMakeItem.E_STATE.Empty;
                item.uiChildItem = null;
            }
        }
    }

    // 친구 아이템 찾기
    private SAUITeamMakeItem _GetFriendItem(string uid)
    {
        SAUITeamMakeItem item = null;
        if(m_hashItem.TryGetValue(uid, out item))
            return item;

        return null;
    }

    // 친구 아이템 만들기
    private void _AddItem(string uid)
    {
        // The item comes from the GUI pool; its parent and local transform are reset so it sits at
        // the grid origin until Reposition lays it out.
        SAUITeamMakeItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUITeamMakeItem>(E_SHOW_TYPE.Default);

        item.state = SAUITeamMakeItem.E_STATE.Invite;
        item.uid = uid;

        item.tmCache.parent = uiGridFriend.transform;
        item.tmCache.localPosition = Vector3.zero;
        item.tmCache.localRotation = Quaternion.identity;
        item.tmCache.localScale = Vector3.one;

        item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        m_listFriend.Add(item);
        // Dictionary.Add throws on a duplicate uid; the refresh loop checks ContainsKey before it
        // calls this.
        m_hashItem.Add(uid, item);
    }

    // 좌표 보정
    private void _FitPosition()
    {
        // Moves the anchor to suit the current aspect ratio; the default case covers every ratio
        // not listed.
        switch(SAUIFitManager.ratio)
        {
        case SAUIFitManager.E_RATIO._16x10:     // 1280 : 800
            tmAnchor.localPosition = new Vector3(-640, 50, 0);
            break;

        case SAUIFitManager.E_RATIO._18x9:      // 1600 : 900
            tmAnchor.localPosition = new Vector3(-583, 0, 0);
            break;

        case SAUIFitManager.E_RATIO._4x3:      // 1280 : 960
            tmAnchor.localPosition = new Vector3(-640, 64, 0);
            break;

        case SAUIFitManager.E_RATIO._IPhoneX:   // 1624 : 750
            tmAnchor.localPosition = new Vector3(-550, 0, 0);
            break;

        default:                                // 1280 : 720
            tmAnchor.localPosition = new Vector3(-640, 0, 0);
            break;
        }
    }

    // 유저 제거
    public void RemoveFriend(string id)
    {
        SAUITeamMakeItem item = null;

        // An id with no item is ignored.
        if( false == m_hashItem.TryGetValue(id, out item) ) return;

        // A linked item is kicked out first, which sends the kick and resets the rows through
        // SetTeamOut.
        if(item.uiChildItem != null)
            item.OnClickOut();

        item.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        m_hashItem.Remove(id);
        m_listFriend.Remove(item);

        uiGridFriend.Reposition();
    }


    private void _OnInvokeUpdateList()
    {
        bool bChanged = false;

        // 친구 목록에서 제거
        for (int i = m_listFriend.Count; 0 < i; --i)
        {
            SAUITeamMakeItem item = m_listFriend[i-1];
            if (GSingletonMono<SAFriendManager>.Inst.GetStatus(item.uid) != SAFriendManager.E_STATUS.Lobby)
            {
                if (null != item.uiChildItem)
                    item.OnClickOut();

                item.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                m_listFriend.RemoveAt(i-1);
                m_hashItem.Remove(item.uid);
                bChanged = true;
            }
        }

        // 친구 목록 추가
        for (int i = 0, cnt = GSingletonMono<SAFriendManager>.Inst.listFriend.Count; i < cnt; ++i)
        {
            // Only friends whose status is Lobby get an item; uids already in the dictionary are
            // skipped.
            if (GSingletonMono<SAFriendManager>.Inst.GetStatus(GSingletonMono<SAFriendManager>.Inst.listFriend[i]) != SAFriendManager.E_STATUS.Lobby)
                continue;

            string uid = GSingletonMono<SAFriendManager>.Inst.listFriend[i];
            if(!m_hashItem.ContainsKey(uid))
            {
                _AddItem(uid);
                bChanged = true;

                // While an invite popup is open, the inviter's item is greyed again, so an item
                // just created for the inviter is blocked too.
                if(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().isShow)
                {
                    string ownerID = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().ownerID;
                    SetInvitePopup(ownerID, true);
                }
            }
        }

        // The grid is laid out again only when an item was added or removed.
        if(bChanged)
            uiGridFriend.Reposition();

        goEmptyDesc.SetActive(m_listFriend.Count == 0);
    }

    //-------------------------------------------------------------------------

    private void OnClickBackCB()
    {
        // Sends party out for every uid on the current team list, then destroys the team in the
        // friend manager.
        GSingletonMono<SAWebSocketManager>.Inst.SendPartyOut(GSingletonMono<SAFriendManager>.Inst.GetTeamList().ToArray());
        GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
    }
}
