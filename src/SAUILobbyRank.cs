/*
 * Rank popup with two tabs, a global ranking and a friend ranking, each shown in its own scroll
 * view and grid. The tab property swaps which scroll view is visible and which one the shared drag
 * area drives. Show(true) fades the screen, registers with SAUIManager, shows the banner and asks
 * SARankManager for both lists, whose callbacks fill the grids. Show(false) hides every item it
 * filled and empties both lists, so the next opening builds them again.
 */
using UnityEngine;

public partial class SAUILobbyRank : GUIBase
{
    #region Enum
    /// <summary>
    /// Total is not a real tab: the tab setter has no case for it, and setting it only stores the
    /// value.
    /// </summary>
    public enum E_TAB
    {
        Top100,
        Friend,
        Total
    }
    #endregion
    #region Member Variables
    /// <summary>
    /// Items created from the latest responses; they are released on hide.
    /// </summary>
    GList<SAUILobbyRankItem> m_listRank = new GList<SAUILobbyRankItem>();
    GList<SAUILobbyRankFriendItem> m_listFriend = new GList<SAUILobbyRankFriendItem>();

    /// <summary>
    /// Defaults to Top100, the enum's first value, which matches the scroll views Awake turns on
    /// and off.
    /// </summary>
    E_TAB m_eTab;
    #endregion
    #region Unity Methdos
    public override void Awake()
    {
        base.Awake();
        uiScrollViewTop100.gameObject.SetActive(true);
        uiScrollViewFriend.gameObject.SetActive(false);

        _FitPosition();
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }
    #endregion
    #region Public Property
    public E_TAB tab
    {
        get
        {
            return m_eTab;
        }
        set
        {
            // Only a change does any work, so setting the current tab again does not repeat the
            // reposition or toggle update.
            if (m_eTab != value)
            {
                m_eTab = value;

                switch (m_eTab)
                {
                    case E_TAB.Top100:
                        {
                            // The shared drag area is pointed at the visible scroll view, so
                            // dragging scrolls the tab being shown.
                            uiDragScrollView.scrollView = uiScrollViewTop100;
                            uiToggleTop100.value = true;
                            uiScrollViewTop100.gameObject.SetActive(true);
                            uiScrollViewFriend.gameObject.SetActive(false);

                            uiGridTop100.Reposition();
                            break;
                        }
                    case E_TAB.Friend:
                        {
                            uiDragScrollView.scrollView = uiScrollViewFriend;
                            uiToggleFriend.value = true;
                            uiScrollViewTop100.gameObject.SetActive(false);
                            uiScrollViewFriend.gameObject.SetActive(true);

                            uiGridFriend.Reposition();
                            break;
                        }
                }
            }
        }
    }
    #endregion
    #region Public Methods
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType)) { return false; }

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUILobbyRank>(this, IsShow, ePopup, true);
        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);

        if (IsShow)
        {
            // Both requests are made on every opening, and their callbacks add items.
            GSingletonMono<SARankManager>.Inst.RequestRank(OnRankDataResponseCB);
            GSingletonMono<SARankManager>.Inst.RequestFriendRank(OnFriendDataResponseCB);
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP),
                false, null, true);
        }
        else
        {
            // The items are hidden before the lists are cleared; once cleared, this popup holds no
            // reference to them.
            for (int i = 0, cnt = m_listFriend.Count; i < cnt; ++i) { m_listFriend[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide); }
            for (int i = 0, cnt = m_listRank.Count; i < cnt; ++i) { m_listRank[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide); }

            m_listFriend.Clear();
            m_listRank.Clear();
        }

        return true;
    }

    #endregion
    #region Private Methods
    /// <summary>
    /// Lays out a tab's grid even while that tab is hidden: the scroll view is switched on for
    /// Reposition and then set back to its previous active state, so the hidden tab does not
    /// appear.
    /// </summary>
    void _RepositionCrudely(E_TAB tab)
    {
        bool isActive = false;

        switch (tab)
        {
            case E_TAB.Top100:
                {
                    isActive = uiScrollViewTop100.gameObject.activeSelf;
                    uiScrollViewTop100.gameObject.SetActive(true);
                    uiGridTop100.Reposition();
                    uiScrollViewTop100.gameObject.SetActive(isActive);
                }
                break;
            case E_TAB.Friend:
                {
                    isActive = uiScrollViewFriend.gameObject.activeSelf;
                    uiScrollViewFriend.gameObject.SetActive(true);
                    uiGridFriend.Reposition();
                    uiScrollViewFriend.gameObject.SetActive(isActive);
                }
                break;
        }
    }

    #endregion
    #region UI Methods
    #endregion
}
