/*
 * Extends the simple info panel with a piece-progress bar for a character, weapon or costume.
 * Setting id reads the owned pieces and the pieces the current level requires, fills the bar and
 * label, and prepares a value animation. playLevelUp starts or stops that animation. Its callback
 * pulses a scale tween, keeps one progress sound and refreshes the base info when the target is
 * reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIManagementNamePiece : SAUIManagementSimpleInfo
{
    public UIProgressBar    uiProgressBarAmount;
    public UILabel          uiLabelAmount;
    public GameObject       goLevelup;
    public GUIValueAnimation uiValueAniAmount;
    public TweenScale       tweenScalePieceAmount;

    /// <summary>
    /// Handle of the progress sound, kept so only one plays at a time and it can be removed later.
    /// </summary>
    private GSound m_sound  = null;

    public override int id
    {
        get { return base.id; }
        set
        {
            base.id = value;

            int nPieceAmount    = 0;
            int nMaxPieceAmount = 0;
            int nLevel          = _GetLevel(type, value);
            // Character and weapon levels are raised to at least 1, so an unowned item reads the
            // level-1 requirement; a costume keeps level 0.
            if(SACSVArenaUnlock.E_TYPE.Costume != type) nLevel = Mathf.Max(nLevel, 1);

            switch(type)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        SACSVCharacterLevel.S_Data sDataLevel   = GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, nLevel);
                        nPieceAmount    = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(value);
                        nMaxPieceAmount = sDataLevel.pieceAmount.value;
                    }
                    break;
                case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        SACSVWeaponLevel.S_Data sDataLevel  = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, nLevel);
                        nPieceAmount    = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(value);
                        nMaxPieceAmount = sDataLevel.pieceAmount.value;
                    }
                    break;
                case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        SACSVCostumeLevel.S_Data    sDataLevel  = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(value, nLevel);
                        nPieceAmount    = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(value);
                        nMaxPieceAmount = sDataLevel.pieceAmount.value;
                    }
                    break;
            }

            // A requirement of 0 shows the owned count against MAX with a full bar and no level-up
            // badge.
            if(0 == nMaxPieceAmount)
            {
                uiProgressBarAmount .value  = 1f;
                uiLabelAmount       .text   = string.Format("{0} / MAX", nPieceAmount);
                goLevelup           .SetActive(false);
            }
            else
            {
                // The animation runs from the owned count down by the requirement. For 12 pieces
                // against 10 needed, the bar clamps to full, the label reads "12 / 10", the badge
                // shows and the target is 2.
                uiValueAniAmount    .value          = nPieceAmount;
                uiValueAniAmount    .progressBarTotal= nMaxPieceAmount;
                uiValueAniAmount    .progressBarStart= nPieceAmount - nMaxPieceAmount;
                uiValueAniAmount    .target         = nPieceAmount - nMaxPieceAmount;

                uiProgressBarAmount .value          = Mathf.Clamp01((float)nPieceAmount / (float)nMaxPieceAmount);
                uiLabelAmount       .text           = string.Format("{0} / {1}", nPieceAmount, nMaxPieceAmount);

                if(nPieceAmount >= nMaxPieceAmount)
                {
                    goLevelup.SetActive(true);
                }
                else
                {
                    goLevelup.SetActive(false);
                }
            }
        }
    }

    public bool playLevelUp
    {
        set
        {
            // True hides the badge and starts the value animation; false stops the tween and
            // animation and drops the sound.
            if(value)
            {
                goLevelup                       .SetActive(false);
                uiValueAniAmount                .enabled        = true;
            }
            else
            {
                tweenScalePieceAmount           .enabled        = false;
                uiValueAniAmount                .enabled        = false;
                _ReleaseSound();
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        uiValueAniAmount    .callbackChanged    = OnValueAniLevelUpCB;
        uiValueAniAmount                        .enabled        = false;
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if(!base.Show(IsShow, ePopup, eType)) return false;

        // Reopening resets any animation, tween or sound left from an earlier level-up.
        if(IsShow)
        {
            uiValueAniAmount        .enabled        = false;
            tweenScalePieceAmount   .enabled        = false;
            _ReleaseSound();
        }

        return true;
    }

    private void _ReleaseSound()
    {
        if(null != m_sound)
        {
            GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
            m_sound = null;
        }
    }

    private void OnValueAniLevelUpCB(float value)
    {
        // The scale tween restarts only when it is not already running, so each change does not
        // cut it short.
        if(!tweenScalePieceAmount.enabled)
        {
            tweenScalePieceAmount   .ResetToBeginning();
            tweenScalePieceAmount   .PlayForward();
        }

        // At the target the sound is released and base.id is re-set with the current id, which
        // runs only the base setter and not this override's progress computation.
        if(Mathf.Approximately(value, uiValueAniAmount.target))
        {
            _ReleaseSound();
            base.id = id;
        }
        else
        {
            // Before the target, the progress sound is added once and then reused on later
            // callbacks.
            if(null == m_sound) m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_PROGRESS));
        }
    }
}
