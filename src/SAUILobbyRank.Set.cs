/*
 * Inspector-wired widgets of the rank popup: one shared drag area, and a grid, toggle and scroll
 * view per tab.
 */
using UnityEngine;

public partial class SAUILobbyRank : GUIBase
{
    #region UI Properties
    public UIDragScrollView uiDragScrollView;

    public UIGrid uiGridTop100;
    public UIGrid uiGridFriend;

    public UIToggle uiToggleTop100;
    public UIToggle uiToggleFriend;

    public UIScrollView uiScrollViewTop100;
    public UIScrollView uiScrollViewFriend;
    #endregion
}
