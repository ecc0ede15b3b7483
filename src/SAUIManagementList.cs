/*
 * Runs the scrollable card lists of a lobby management screen for characters, weapons and
 * costumes, and turns a tapped card into the player's current selection. Awake builds the
 * character and weapon cards once from the CSV tables. Show rebuilds the costume cards for the
 * selected character, applies a reserved tab and lines the selection up with the ids the user
 * manager has stored. Setting type swaps the visible list and scroll view, then re-assigns
 * selectID. The selectID setter pushes the id to the info panels and the user manager, highlights
 * and scrolls to the card, and reloads the lobby model and voice through _SelectItem and
 * UpdateObjectState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SAUIManagementList : GUIBase
{
    /// <summary>
    /// Root objects of the three tabs; the type setter keeps only the one matching the tab active.
    /// </summary>
    public GameObject       goChar;
    public GameObject       goWeapon;
    public GameObject       goCostume;
    public UIScrollView     uiScrollViewChar;
    public UIScrollView     uiScrollViewWeapon;
    public UIScrollView     uiScrollViewCostume;
    public UIGrid           uiGridChar;
    public UIGrid           uiGridWeapon;
    public UIGrid           uiGridCostume;
    /// <summary>
    /// Tween that the costume tab plays forward or backward through playCostume.
    /// </summary>
    public TweenPosition    tpCostume;
    /// <summary>
    /// Pivot that _FitPosition moves whenever the screen ratio is set or changes.
    /// </summary>
    public Transform        tmPivot;

    // 기획 쪽 요청으로 미리보기 상태란 미보유 캐릭터/무기에 대한 보기 상태입니다.
    public bool             IsPreviewMode       = false;
    /// <summary>
    /// Last character id whose level was above zero when it was selected; selecting an unowned
    /// character for preview leaves it unchanged.
    /// </summary>
    public int              recentValidCharID   = 0;

    /// <summary>
    /// Scroll view and list of the active tab. Both point at one of the per-tab fields and are
    /// switched together by the type setter, so they stay null until a tab other than Total is
    /// first set.
    /// </summary>
    private UIScrollView            m_uiScrollViewSelect    = null;
    private List<SAUICardItemPiece> m_listSelect            = null;
    /// <summary>
    /// Per-tab card lists. The character and weapon lists are filled once in Awake, while the
    /// costume list is cleared and refilled in Show.
    /// </summary>
    private List<SAUICardItemPiece> m_listChar              = new List<SAUICardItemPiece>();
    private List<SAUICardItemPiece> m_listWeapon            = new List<SAUICardItemPiece>();
    private List<SAUICardItemPiece> m_listCostume           = new List<SAUICardItemPiece>();

    /// <summary>
    /// Tab to switch to on the next Show. Show applies it and resets it to Total, so Total means no
    /// pending change.
    /// </summary>
    public SACSVArenaUnlock.E_TYPE typeReserve  { get; set; }
    /// <summary>
    /// Current tab. It starts at Total so that the first real assignment always passes the change
    /// check in the setter.
    /// </summary>
    private SACSVArenaUnlock.E_TYPE m_eType = SACSVArenaUnlock.E_TYPE.Total;
    public SACSVArenaUnlock.E_TYPE type
    {
        private get { return m_eType; }
        set
        {
            // Only a real tab change runs the switch; assigning the current tab again does
            // nothing.
            if(m_eType != value)
            {
                m_eType = value;
                // Resetting to -1 makes the selectID assignments below always differ from the
                // stored value. The new tab's stored id is therefore reapplied even when it equals
                // the id selected on the previous tab.
                m_nSelectID = -1;
                switch(value)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        goChar      .SetActive(true);
                        goWeapon    .SetActive(false);
                        goCostume   .SetActive(false);

                        // The list and scroll view must be switched before selectID is set,
                        // because its setter walks m_listSelect and scrolls m_uiScrollViewSelect.
                        m_listSelect            = m_listChar;
                        m_uiScrollViewSelect    = uiScrollViewChar;
                        selectID                = m_nSelCharID;

                        tpCostume.enabled       = false;
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        goChar      .SetActive(false);
                        goWeapon    .SetActive(true);
                        goCostume   .SetActive(false);

                        m_listSelect            = m_listWeapon;
                        m_uiScrollViewSelect    = uiScrollViewWeapon;
                        selectID                = m_nSelWeaponID;

                        tpCostume.enabled       = false;
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        // On the costume tab the tween is rewound, then played forward when a
                        // costume id is stored and backward when the stored id is 0.
                        if(0 == m_nSelCosutmeID) playCostume = false;
                        else playCostume = true;

                        tpCostume.ResetToBeginning();

                        goChar      .SetActive(false);
                        goWeapon    .SetActive(false);
                        goCostume   .SetActive(true);

                        m_listSelect            = m_listCostume;
                        m_uiScrollViewSelect    = uiScrollViewCostume;
                        selectID                = m_nSelCosutmeID;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stored per-tab ids, kept across tab switches so that each tab reopens on its own last
    /// choice.
    /// </summary>
    private int m_nSelCharID = 0;
    public int selectCharID
    {
        get { return m_nSelCharID; }
        set { m_nSelCharID = value; }
    }

    private int m_nSelWeaponID = 0;
    public int selectWeaponID
    {
        get { return m_nSelWeaponID; }
        set { m_nSelWeaponID = value; }
    }

    private int m_nSelCosutmeID = 0;
    public int selectCostumeID
    {
        get { return m_nSelCosutmeID; }
        set
        {
            m_nSelCosutmeID = value;

            // Writing a costume id also drives the costume tween through playCostume.
            if(0 == m_nSelCosutmeID) playCostume = true;
            else playCostume = false;
        }
    }

    /// <summary>
    /// Id of the selected card in the active tab; -1 means none is selected.
    /// </summary>
    private int m_nSelectID = -1;
    public int selectID
    {
        get { return m_nSelectID; }
        set
        {
            // Writes of the same value are ignored, so no sound, save or model reload is repeated.
            if(m_nSelectID != value)
            {
                m_nSelectID = value;

                // The switch sees the new tab, because the type setter stores m_eType before it
                // assigns selectID.
                switch(type)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        {
                            selectCharID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>().charID = value;
                            // A level above zero marks an owned character, which becomes the saved
                            // current character and recentValidCharID. An unowned character turns
                            // preview mode on and is still set on the user manager, but Save is
                            // not called.
                            if (0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(value))
                            {
                                IsPreviewMode = false;
                                recentValidCharID = value;
                                GSingletonMono<SAUserManager>.Inst.charID = value;
                                GSingletonMono<SAUserManager>.Inst.Save();
                            }
                            else
                            {
                                IsPreviewMode = true;
                                GSingletonMono<SAUserManager>.Inst.charID = value;
                            }
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        {
                            selectWeaponID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = value;
                            // A weapon is stored and saved only when owned; an unowned weapon is
                            // displayed while the user manager keeps its current weapon.
                            if(0 < GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value))
                            {
                                GSingletonMono<SAUserManager>.Inst.weaponID = value;
                                GSingletonMono<SAUserManager>.Inst.Save();
                            }
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        {
                            selectCostumeID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = value;
                            // Only an owned costume is applied to selectCharID; an unowned one is
                            // just displayed.
                            if(0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(value))
                            {
                                GSingletonMono<SAUserManager>.Inst.SetSelectCostume(selectCharID, value);
                            }
                        }
                        break;
                }

                // Only the card with the new id is marked selected and scrolled to, and m_nSelList
                // takes that card's index in the list.
                for(int n = 0; n < m_listSelect.Count; ++n)
                {
                    if(m_listSelect[n].id == value)
                    {
                        m_listSelect[n].selected = true;
                        float anchorPos = 0f;
                        // The anchor passed to the scroll helper is 10 when the lobby state is
                        // Total and this screen is shown, and 10000 otherwise.
                        if(SAUISceneLobby.E_STATE.Total == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state && isShow)
                        {
                            anchorPos = 10f;
                        }
                        else
                        {
                            anchorPos = 10000f;
                        }

                        GUIManager.SetScrollViewPosRect(m_uiScrollViewSelect, m_listSelect[n].tmCache, m_listSelect[n].bounds, anchorPos);
                        m_nSelList = n;
                    }
                    else m_listSelect[n].selected = false;
                }
                // Reloads the lobby model, voice and grayscale for the new selection.
                _SelectItem();
            }
        }
    }

    /// <summary>
    /// Index in m_listSelect of the selected card, or -1 while nothing has matched.
    /// </summary>
    private int m_nSelList = -1;
    public int selectList
    {
        get { return m_nSelList; }
        set
        {
            // Out-of-range indices wrap around. With 5 cards, -1 selects index 4 and 5 selects
            // index 0, so stepping to the previous or next card cycles. The card's id then goes
            // through selectID.
            if(0 > value)
            {
                m_nSelList = m_listSelect.Count - 1;
            }
            else if(m_listSelect.Count <= value)
            {
                m_nSelList = 0;
            }
            else
            {
                m_nSelList = value;
            }

            selectID = m_listSelect[m_nSelList].id;
        }
    }

    /// <summary>
    /// Write-only: true plays tpCostume forward and false plays it in reverse.
    /// </summary>
    public bool playCostume
    {
        set
        {
            if(value) tpCostume.PlayForward();
            else tpCostume.PlayReverse();
        }
    }

    /// <summary>
    /// Registering _FitPosition on the resize callback keeps the pivot adjusted after the screen
    /// ratio changes.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        
        _FitPosition();

        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

        // The character and weapon grids order their cards with _Compare; the costume grid gets no
        // custom sort here.
        uiGridChar      .onCustomSort   = _Compare;
        uiGridWeapon    .onCustomSort   = _Compare;

        // char
        foreach(KeyValuePair<int, SACSVCharacter.S_Data> data in GSingleton<SACSVManager>.Inst.character.hashList)
        {
            // One pooled card per row of the character table. Each card is named by its id padded
            // to three digits (id 7 becomes "007"), parented to the grid with a reset transform
            // and shown at once.
            SAUICardItemPiece oPiece        = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>(GUIBase.E_SHOW_TYPE.Default);
            oPiece      .name               = data.Key.ToString("000");
            oPiece      .type               = SACSVArenaUnlock.E_TYPE.Character;
            oPiece      .id                 = data.Key;
            oPiece      .callbackClick      = OnClickSelectItemCB;
            oPiece      .visibleLevel       = true;
            oPiece      .tmCache.parent     = uiGridChar.transform;
            oPiece      .tmCache.localPosition  = Vector3.zero;
            oPiece      .tmCache.localRotation  = Quaternion.identity;
            oPiece      .tmCache.localScale     = Vector3.one;
            oPiece      .Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            m_listChar  .Add(oPiece);
        }

        // weapon
        foreach(KeyValuePair<int, SACSVWeapon.S_Data> data in GSingleton<SACSVManager>.Inst.weapon.hashList)
        {
            // Weapon cards are built the same way under the weapon grid.
            SAUICardItemPiece oPiece        = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>(GUIBase.E_SHOW_TYPE.Default);
            oPiece      .name               = data.Key.ToString("000");
            oPiece      .type               = SACSVArenaUnlock.E_TYPE.Weapon;
            oPiece      .id                 = data.Key;
            oPiece      .callbackClick      = OnClickSelectItemCB;
            oPiece      .visibleLevel       = true;
            oPiece      .tmCache.parent     = uiGridWeapon.transform;
            oPiece      .tmCache.localPosition  = Vector3.zero;
            oPiece      .tmCache.localRotation  = Quaternion.identity;
            oPiece      .tmCache.localScale     = Vector3.one;
            oPiece      .Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            m_listWeapon.Add(oPiece);
        }
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        // When the base refuses to show or hide, nothing here runs and false is returned.
        if(!base.Show(IsShow, ePopup, eType)) return false;

        if(IsShow)
        {
            // Stored character and weapon ids are reloaded every time the screen opens, so the
            // lists follow the user manager.
            selectCharID    = GSingletonMono<SAUserManager>.Inst.charID;
            selectWeaponID  = GSingletonMono<SAUserManager>.Inst.weaponID;

            if(SACSVArenaUnlock.E_TYPE.Costume == typeReserve)
            {
                // Costume cards depend on the selected character. The old cards are hidden and
                // dropped, then one card is added per costume id that the costume table lists for
                // m_nSelCharID.
                List<int> listID    = GSingleton<SACSVManager>.Inst.costume.GetDataList(m_nSelCharID);
                if(0 < m_listCostume.Count)
                {
                    for(int n = 0; n < m_listCostume.Count; ++n)
                    {
                        m_listCostume[n].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                    }

                    m_listCostume.Clear();
                }

                for(int n = 0; n < listID.Count; ++n)
                {
                    SAUICardItemPiece oPiece        = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>(GUIBase.E_SHOW_TYPE.Default);
                    oPiece      .name               = listID[n].ToString("000");
                    oPiece      .type               = SACSVArenaUnlock.E_TYPE.Costume;
                    oPiece      .id                 = listID[n];
                    oPiece      .callbackClick      = OnClickSelectItemCB;
                    oPiece      .visibleLevel       = true;
                    oPiece      .tmCache.parent     = uiGridCostume.transform;
                    oPiece      .tmCache.localPosition  = Vector3.zero;
                    oPiece      .tmCache.localRotation  = Quaternion.identity;
                    oPiece      .tmCache.localScale     = Vector3.one;
                    oPiece      .Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
                    m_listCostume.Add(oPiece);
                }
            }

            // The reserved tab is applied after the costume rebuild, so the type setter selects
            // within the fresh costume list.
            if(SACSVArenaUnlock.E_TYPE.Total != typeReserve)
            {
                type        = typeReserve;
                typeReserve = SACSVArenaUnlock.E_TYPE.Total;
            }

            // The selection is then made to match the stored id. For characters and weapons the
            // scroll view first focuses the card of the current selectID, and the lobby animation
            // is refreshed only when the id actually changes.
            switch(type)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        _SetScrollViewFocus(type, selectID);

                        if(selectID != selectCharID)
                        {
                            selectID = selectCharID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;
                case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        _SetScrollViewFocus(type, selectID);

                        if(selectID != selectWeaponID)
                        {
                            selectID = selectWeaponID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;
                case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        if(selectID != selectCostumeID)
                        {
                            selectID = selectCostumeID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;
            }

            // Repositioning lays out the costume cards that were just added.
            if(SACSVArenaUnlock.E_TYPE.Costume == type) uiGridCostume.Reposition();

            // UpdateInfo sorts and re-indexes the list before _SelectItem reloads the model.
            // _SelectItem runs here even when selectID did not change.
            UpdateInfo();
            _SelectItem();
        }
        else
        {
            // Hiding stops any voice line that a selection started.
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().StopVoice();
        }

        return true;
    }

    /// <summary>
    /// Refreshes each card in the active tab and repositions its grid. It then sorts m_listSelect
    /// with the same key as _Compare, so list indices follow the grid order that selectList steps
    /// through, and finally recomputes m_nSelList.
    /// </summary>
    public void UpdateInfo()
    {
        for(int n = 0; n < m_listSelect.Count; ++n)
        {
            m_listSelect[n].UpdateInfo();
        }

        _GetGrid(type).Reposition();

        m_listSelect.Sort(
            delegate(SAUICardItemPiece _lhs, SAUICardItemPiece _rhs)
            {
                // Unowned cards get 10000 added, so owned cards come first and each group runs by
                // ascending id. An owned id 12 keys as 12 and an unowned id 3 as 10003, so 12
                // sorts before 3 while ids stay below 10000.
                int left    = _lhs.id + (_lhs.hasItem ? 0 : 10000);
                int right   = _rhs.id + (_rhs.hasItem ? 0 : 10000);
                if(left > right) return 1;
                else if(left < right) return -1;
                return 0;
            }
        );

        // Sorting shifts indices, so the selected card's new index is found again. If no card has
        // the id, m_nSelList keeps its old value.
        for(int n = 0; n < m_listSelect.Count; ++n)
        {
            if(m_listSelect[n].id == m_nSelectID) m_nSelList = n;
        }
    }

    /// <summary>
    /// Sets the grayscale of the lobby character: 0 shows an owned selection in colour and 1 greys
    /// out an unowned one.
    /// </summary>
    public void UpdateObjectState()
    {
        switch(type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                {
                    if(0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(selectID))
                          GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 0f;
                    else  GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 1f;
                }
                break;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                {
                    // The weapon tab loads the character model first when none is present, because
                    // the grayscale is set on that model.
                    if(null == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(true);
                    }

                    if(0 < GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(selectID))
                          GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 0f;
                    else  GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 1f;
                }
                break;
            case SACSVArenaUnlock.E_TYPE.Costume:
                {
                    // 캐릭터 컬러 처리.
                    if (IsPreviewMode)
                    {
                        // In preview mode the character and its decoration, when present, are
                        // greyed whatever costume is chosen. Otherwise costume id 0 or an owned
                        // costume keeps the character in colour.
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 1f;
                        if(null != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco)
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco.grayscale   = 1f;
                    }
                    else if (0 == selectID || 0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(selectID))
                          GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 0f;
                    else  GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale   = 1f;

                    // 코스튬 장식물
                    SACSVCostumeLevel.S_Data    sDataLevel  = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(m_nSelCosutmeID, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_nSelCosutmeID));
                    // The decoration follows the addParts flag of the costume level data for the
                    // stored costume and its level, and costume 0 keeps it in colour. Because this
                    // runs after the preview branch, it sets the decoration's final grayscale.
                    if(null != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco)
                    {
                        if(0 == m_nSelCosutmeID)   GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco.grayscale   = 0f;
                        else                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.objCostumeDeco.grayscale   = sDataLevel.addParts.value ? 0f : 1f;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Maps a tab to its grid; any other value, such as Total, gives null.
    /// </summary>
    private UIGrid _GetGrid(SACSVArenaUnlock.E_TYPE type)
    {
        switch(type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                return uiGridChar;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                return uiGridWeapon;
            case SACSVArenaUnlock.E_TYPE.Costume:
                return uiGridCostume;
        }

        return null;
    }

    /// <summary>
    /// Grid sort callback using the same ordering key as UpdateInfo. Both transforms are expected
    /// to carry a SAUICardItemPiece.
    /// </summary>
    private int _Compare(Transform t1, Transform t2)
    {
        SAUICardItemPiece oPiece1   = t1.GetComponent<SAUICardItemPiece>();
        SAUICardItemPiece oPiece2   = t2.GetComponent<SAUICardItemPiece>();

        int left    = oPiece1.id + (oPiece1.hasItem ? 0 : 10000);
        int right   = oPiece2.id + (oPiece2.hasItem ? 0 : 10000);
        if(left > right) return 1;
        else if(left < right) return -1;
        return 0;
    }

    /// <summary>
    /// The _IPhoneX ratio lifts the pivot by 22 units; every other ratio resets it to zero.
    /// </summary>
    private void _FitPosition()
    {
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmPivot.localPosition = new Vector3(0, 22f, 0f);
                break;
            default:
                tmPivot.localPosition = Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// Finds the card with targetID in m_listSelect, repositions the grid and scrolls
    /// m_uiScrollViewSelect to it with anchor 10000. If no card has that id, nothing moves.
    /// </summary>
    private void _SetScrollViewFocus(SACSVArenaUnlock.E_TYPE type, int targetID)
    {
        UIScrollView uiSvFocus = null;
        switch(type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                uiSvFocus = uiScrollViewChar;
                break;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                uiSvFocus = uiScrollViewWeapon;
                break;
            case SACSVArenaUnlock.E_TYPE.Costume:
                uiSvFocus = uiScrollViewCostume;
                break;
        }

        for(int n = 0; n < m_listSelect.Count; ++n)
        {
            if(m_listSelect[n].id == targetID)
            {
                _GetGrid(type).Reposition();
                GUIManager.SetScrollViewPosRect(m_uiScrollViewSelect, m_listSelect[n].tmCache, m_listSelect[n].bounds, 10000f);
            }
        }
    }

    // ui 연동
    private void OnClickSelectItemCB(int id)
    {
        // Click callback of every card. The button sound plays only when a different card is
        // chosen, and tapping the selected card again changes nothing because the setter ignores
        // the same id.
        if(selectID != id) GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        selectID = id;
    }

    private void _SelectItem()
    {
        // Voice lines are looked up by the stored character on every tab. Random.Range with int
        // arguments excludes the upper bound, so the index is always within 0 to Length - 1.
        SACSVCharacterVoice.S_Data sDataVoice   = GSingleton<SACSVManager>.Inst.characterVoice.GetData(m_nSelCharID);
        switch(type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                {
                    // The character tab shows the model with its stored costume and weapon 0.
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(m_nSelCharID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume(m_nSelCharID), 0, true);
                    if(null != sDataVoice.selectChar && 0 < sDataVoice.selectChar.Length)
                    {
                        int nStart      = UnityEngine.Random.Range(0, sDataVoice.selectChar.Length);
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(sDataVoice.selectChar[nStart].value);
                    }
                }
                break;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                {
                    // The weapon tab shows the stored costume together with the selected weapon.
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(m_nSelCharID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume(m_nSelCharID), m_nSelWeaponID, true);
                    if(null != sDataVoice.selectWeapon && 0 < sDataVoice.selectWeapon.Length)
                    {
                        int nStart      = UnityEngine.Random.Range(0, sDataVoice.selectWeapon.Length);
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(sDataVoice.selectWeapon[nStart].value);
                    }
                }
                break;
            case SACSVArenaUnlock.E_TYPE.Costume:
                {
                    // The costume tab previews the selected costume on the selected character,
                    // refreshes the info panel buttons and plays that costume's select sound.
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().LoadChar(m_nSelCharID, m_nSelCosutmeID, 0, true);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().UpdateButtonState();

                    SACSVCostume.S_Data sDataCostume = GSingleton<SACSVManager>.Inst.costume.GetData(selectCostumeID);
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(sDataCostume.select_sound.value);
                }
                break;
        }

        // Grayscale is applied after the model is loaded, because UpdateObjectState works on the
        // lobby's current character object.
        UpdateObjectState();
    }
}
