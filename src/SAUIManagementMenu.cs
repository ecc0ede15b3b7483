/*
 * Drives the side menu of the management screen. Setting type toggles the character and weapon
 * panels, and setting charID fills the costume button with a character's owned-costume count and
 * notice badge. The click handlers switch the lobby to a submenu unless the lobby is tweening, and
 * SAUIManagementList supplies the current character and costume ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SAUIManagementMenu : GUIBase
{
    public GameObject       goChar;
    public GameObject       goWeapon;
    public GameObject       goCostumeNotice;
    public UISprite         uiSpriteCostumeBtn;
    public UILabel          uiLabelCostumeCount;
    public UILabel          uiLabelCostumeNoticeCount;
    public Transform        tmPivot;

    /// <summary>
    /// Starts at Total so the first assignment always applies; the costume tab hides both panels.
    /// </summary>
    private SACSVArenaUnlock.E_TYPE m_eType = SACSVArenaUnlock.E_TYPE.Total;
    public SACSVArenaUnlock.E_TYPE type
    {
        private get { return m_eType; }
        set
        {
            if(m_eType != value)
            {
                m_eType = value;
                switch(value)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        goChar      .SetActive(true);
                        goWeapon    .SetActive(false);
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        goChar      .SetActive(false);
                        goWeapon    .SetActive(true);
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        goChar      .SetActive(false);
                        goWeapon    .SetActive(false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Write-only; id 0 is ignored and the labels keep their previous text. Costumes with a level
    /// above zero count as owned, so 4 listed costumes with 2 owned show "2/4".
    /// </summary>
    public int charID
    {
        set
        {
            if(0 != value)
            {
                List<int> listID        = GSingleton<SACSVManager>.Inst.costume.GetDataList(value);
                int nAmount             = 0;
                if(null != listID)
                {
                    for(int n = 0; n < listID.Count; ++n)
                    {
                        if(0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(listID[n]))
                        {
                            ++nAmount;
                        }
                    }
                }

                noticeCount             = GSingletonMono<SAItemCountManager>.Inst.GetCostumeNoticeCount(value);
                uiLabelCostumeCount     .text   = string.Format("{0}/{1}", nAmount, listID.Count);
                // The button is greyed when the character has no costumes, and OnClickCostume
                // reads this grayscale back to treat the button as disabled.
                uiSpriteCostumeBtn      .grayscale  = (listID.Count.Equals(0)) ? 1f : 0f;
            }
        }
    }

    /// <summary>
    /// The badge shows only for a positive count, while its label is always updated.
    /// </summary>
    private int noticeCount
    {
        set
        {
            goCostumeNotice             .SetActive(0 < value);
            uiLabelCostumeNoticeCount   .text           = value.ToString();
        }
    }

    public override void Awake()
    {
        base.Awake();

        _FitPosition();

        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }

    /// <summary>
    /// Applies a per-ratio offset to the pivot; Awake also hooks it to the resize callback so the
    /// offset follows ratio changes.
    /// </summary>
    private void _FitPosition()
    {
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                tmPivot.localPosition = new Vector3(-70f, 40f, 0f);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmPivot.localPosition = new Vector3(-70f, 51f, 0f);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                tmPivot.localPosition = new Vector3(-21f, 0f, 0f);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmPivot.localPosition = new Vector3(-30f, 0f, 0f);
                break;
            default:
                tmPivot.localPosition = new Vector3(-70f, 0f, 0f);
                break;
        }
    }

    public void OnClickCostume()
    {
        // Ignored when the button is greyed or the lobby is tweening. Before the costume menu
        // opens, the list's costume id is set to the costume stored for the list's character, so
        // the tab starts on that costume.
        if(Mathf.Approximately(uiSpriteCostumeBtn.grayscale, 1f)) return;
        if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) return;
        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID   = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu                  = SAUISceneLobby.E_MENU.Costume;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    public void OnClickCharLevelUp()
    {
        // The level-up handlers share the tweening guard and the menu-in sound.
        if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) return;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.CharLevelUp;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    public void OnClickWeaponLevelUp()
    {
        if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) return;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.WeaponLevelUp;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    public void OnClickCostumeSelect()
    {
        if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) return;
        // Only an owned costume is applied to the list's current character; choosing an unowned
        // one does nothing.
        if(0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID))
        {
            GSingletonMono<SAUserManager>.Inst.SetSelectCostume(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID);
        }
    }
}
