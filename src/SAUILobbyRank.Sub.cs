/*
 * Fills the rank popup from SARankManager responses and handles its tab and close buttons. Each
 * callback takes one pooled item per entry, fills it, parents it under its tab's grid, shows it
 * and records it in a list so Show(false) can hide it again. After the loop, the grid is laid out
 * through _RepositionCrudely. A null list is ignored and leaves the grid as it was.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SAUILobbyRank
{
    #region Private Methods
    void _FitPosition()
    {
    }
    void OnRankDataResponseCB(List<SARankManager.S_Data> listRank)
    {
        if (null == listRank) { return; }

        for (int i = 0; i < listRank.Count; ++i)
        {
            SAUILobbyRankItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyRankItem>(E_SHOW_TYPE.Default);
            SARankManager.S_Data data = listRank[i];

            {
                uiItem.rank = data.rank;
                uiItem.currWinPoint = data.currWinPoint;
                uiItem.prevWinPoint = data.prevWinPoint;
                uiItem.level = data.userLevel;
                uiItem.nickname = data.nickName;
                uiItem.uid = data.uid;
                uiItem.parent = uiGridTop100.transform;
                // The upturn arrow appears only when the score rose; an equal or lower score hides
                // it. For example, prev 120 and curr 150 shows it, while 150 and 150 does not.
                uiItem.isUpturn = data.prevWinPoint < data.currWinPoint;
            }

            uiItem.Show(true, E_POPUP_TYPE.Fixed);
            // Tracking the item here is what lets Show(false) hide it later.
            m_listRank.Add(uiItem);
        }
        _RepositionCrudely(E_TAB.Top100);
    }

    void OnFriendDataResponseCB(List<SARankManager.S_Data> listRank)
    {
        if (null == listRank) { return; }

        for (int i = 0, cnt = listRank.Count; i < cnt; ++i)
        {
            SARankManager.S_Data data = listRank[i];

            SAUILobbyRankFriendItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyRankFriendItem>(E_SHOW_TYPE.Default);

            {
                uiItem.uid = data.uid;
                uiItem.parent = uiGridFriend.transform;
                uiItem.winPoint = data.currWinPoint;
                uiItem.rank = data.rank;
            }

            uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
            m_listFriend.Add(uiItem);
        }
        _RepositionCrudely(E_TAB.Friend);
    }
    #endregion
    #region UI Methods
    public void OnClickTop100()
    {
        // The click sound plays only when the tab actually changes; the tab setter also ignores a
        // repeat value.
        if (E_TAB.Top100 != tab)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                false, null, true);
        }
        tab = E_TAB.Top100;
    }

    public void OnClickFriend()
    {
        if (tab != E_TAB.Friend)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                false, null, true);
        }
        tab = E_TAB.Friend;
    }

    public void OnClickClose()
    {
        // Total is passed as the popup type when closing; Show(false) also hides and forgets every
        // rank item.
        Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE),
            false, null, true);
    }
    #endregion
}
