/*
 * Builds the lobby's arena grade list: one pooled grade card per row of the arena grade table, all
 * created in Awake, parented to a grid and kept for the screen's lifetime. Each Show refreshes
 * every card and scrolls the view to the card for the player's current grade, or to the first card
 * during the tutorial. The scroll panel and grid are laid out for the current screen ratio in
 * Awake and again on every resize the fit manager reports.
 */
using UnityEngine;
using System.Collections.Generic;


public class SAUILobbyArenaGrade : GUIBase
{
    // Inspector -----------------------------------------------------------------------------------
    public UIGrid                       uiGrid;
    public UIScrollView                 uiScrollView;
    public UIPanel                      uiPanelScroll;

    /// <summary>
    /// Cards are added in hashList enumeration order, and Show indexes this list by grade minus
    /// one, so grade N must sit at index N-1.
    /// </summary>
    List<SAUILobbyArenaGradeItem>       m_listItem = new List<SAUILobbyArenaGradeItem>();
    // MonoBehaviour -------------------------------------------------------------------------------

    public override void Awake()
    {
        base.Awake();

        _FitPosition();
        // _FitPosition runs once now for the current screen and again on each resize callback.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

        foreach (var pair in GSingleton<SACSVManager>.Inst.arenaGrade.hashList)
        {
            SAUILobbyArenaGradeItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyArenaGradeItem>(GUIBase.E_SHOW_TYPE.Default);
            // Zero-padding to three digits keeps text order equal to numeric order, e.g. key 7
            // becomes "007" and comes before "012".
            uiItem.name = pair.Key.ToString("000");
            uiItem.csv  = pair.Value;

            uiItem.tmCache.parent = uiGrid.transform;
            uiItem.tmCache.localPosition = Vector3.zero;
            uiItem.tmCache.localRotation = Quaternion.identity;
            uiItem.tmCache.localScale    = Vector3.one;

            m_listItem.Add(uiItem);

            // Showing a card runs its UpdateInfo, so each card's marker and icons are current on
            // creation.
            uiItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }

        // The grid is laid out once, after all cards have been parented to it.
        uiGrid.Reposition();
    }
    // Public --------------------------------------------------------------------------------------
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        // The banner ad is shown and hidden together with this screen.
        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);

        if (IsShow)
        {
            int userGrade = GSingletonMono<SAUserManager>.Inst.arenaGrade;
            // Every card is refreshed on each show because the user's grade and item levels can
            // change while the screen is closed.
            for (int i = 0, max = m_listItem.Count; i < max; i++)
                m_listItem[i].UpdateInfo();

            // The tutorial override affects only the scroll target; the cards above were already
            // refreshed against the real grade.
            if (GSingletonMono<SATutorialManager>.Inst.isPlay)
                userGrade = 1;

            // Grades are 1-based, e.g. grade 3 scrolls to m_listItem[2], so the grade must lie
            // between 1 and the number of cards.
            GUIManager.SetScrollViewPos(uiScrollView, m_listItem[userGrade - 1].tmCache.position, float.MaxValue);
        }

        return true;
    }

    void _FitPosition()
    {
        // The panel is reset to the same offset every time; only the grid's Y and the clip size
        // depend on the ratio.
        uiPanelScroll.cachedTransform.localPosition = new Vector3(0.0f, 67.0f, 0.0f);
        // The NGUI clip region is centre x, centre y, width and height: 18x9 widens it to 1350 and
        // IPhoneX to 1500, other ratios keep 1200, and the grid Y is 360 for 16x10, 434 for 4x3
        // and 315 otherwise.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
            {
                uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 360.0f, uiGrid.transform.localPosition.z);
                uiPanelScroll.baseClipRegion   = new Vector4(0.0f, 370.0f, 1200.0f, 750.0f);
            }
            break;

            case SAUIFitManager.E_RATIO._4x3:
            {
                uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 434.0f, uiGrid.transform.localPosition.z);
                uiPanelScroll.baseClipRegion   = new Vector4(0.0f, 370.0f, 1200.0f, 750.0f);
            }
            break;

            case SAUIFitManager.E_RATIO._18x9:
            {
                uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315.0f, uiGrid.transform.localPosition.z);
                uiPanelScroll.baseClipRegion   = new Vector4(0.0f, 370.0f, 1350.0f, 750.0f);
            }
            break;

            case SAUIFitManager.E_RATIO._IPhoneX:
            {
                uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315.0f, uiGrid.transform.localPosition.z);
                uiPanelScroll.baseClipRegion   = new Vector4(0.0f, 370.0f, 1500.0f, 750.0f);
            }
            break;

            default:
            {
                uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315.0f, uiGrid.transform.localPosition.z);
                uiPanelScroll.baseClipRegion   = new Vector4(0.0f, 370.0f, 1200.0f, 750.0f);
            }
            break;
        }
    }
}
