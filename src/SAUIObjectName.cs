/*
 * Extends the HP bar into a player name plate with several parts. The plate shows either the name
 * or rotating buff text, and has a row of MP pips with a fill gauge for the pip being recharged.
 * It also has a highlight for MP about to be spent, plus like and weapon-change counters. Show
 * sizes the pip row to skillSlot.maxMP and starts the OnUpdate coroutine, which every 0.1 s
 * recolors the name by connection state and swaps it for buff descriptions, while Update handles
 * the pips every frame. skillSlot and objSrc must be set before Show, and OnEndTweenAlphaBuffDesc
 * must be wired to the buff text fade so descriptions cycle.
 */
using Photon;
using System.Collections;
using UnityEngine;

public class SAUIObjectName : SAUIObjectHP
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public UILabel uiLabelName          = null;
    public UILabel uiLabelBuff          = null;
    public UIGrid uiGridMP              = null;
    public UIToggle[] uiToggleMP        = null;
    public UIProgressBar[] uiProgressBarMP = null;
    public TweenAlpha[] tweenAlphaUseMP = null;
    public UISprite[] uiSpriteMP        = null;
    public Color colorName              = Color.white;
    public Color colorDisconnect        = Color.white;
    public GameObject goLike            = null;
    public UILabel uiLabelLike          = null;
    public GameObject goLikeRed         = null;
    public GameObject goLikeBlue        = null;
    public GameObject goWeaponChange    = null;
    public UILabel uiLabelWeaponChange  = null;
    public TweenAlpha tweenAlphaBuffDesc = null;

    /// <summary>
    /// Handle of the running OnUpdate loop, kept so Show never starts a second one and hiding can
    /// stop it.
    /// </summary>
    Coroutine m_coroutineUpdate     = null;
    /// <summary>
    /// Counts finished fade cycles; taken modulo the number of buff descriptions to pick which one
    /// is shown.
    /// </summary>
    int m_nSelBuffDesc              = 0;
    /// <summary>
    /// Pips currently lit, cached so the mp setter can skip unchanged values and Update can detect
    /// a change.
    /// </summary>
    int m_nMP                       = 0;
    /// <summary>
    /// Amount last passed to UseMP, replayed when MP changes while the highlight is on.
    /// </summary>
    int m_nUseMP                    = 0;
    bool m_IsUseMP                  = false;


    //-------------------------------------------------------------
    // inline function
    public SABuffManager buff
    {
        get;
        set;
    }

    public SAPlayerSkillSlot skillSlot
    {
        get;
        set;
    }

    public override PunTeams.Team team
    {
        get { return base.team; }

        // Besides the base bar colors, the like badge follows the team: blue and red each show one
        // badge, and none leaves both as they were.
        set
        {
            base.team = value;
            switch(value)
            {
                case PunTeams.Team.blue:
                    goLikeRed.SetActive(false);
                    goLikeBlue.SetActive(true);
                    break;
                case PunTeams.Team.red:
                    goLikeRed.SetActive(true);
                    goLikeBlue.SetActive(false);
                    break;
            }
        }
    }

    public int mp
    {
        set
        {
            // The value is capped at maxMP, so with maxMP 3 and a value of 5, three pips light.
            int nValue = Mathf.Min(value, skillSlot.maxMP);

            if(m_nMP == nValue)
                return;

            // Pips from index nValue up to maxMP are turned off, so a drop from 3 to 1 clears pips
            // 1 and 2.
            for(int i=0;i<skillSlot.maxMP;++i)
            {
                if(i < nValue)
                {
                    uiToggleMP[i].value = true;
                }
                else
                {
                    uiToggleMP[i].value = false;
                }
            }

            m_nMP = nValue;
        }
    }

    public int likePoint
    {
        set
        {
            // Zero hides the like badge; any other value, negative included, shows it with that
            // number.
            if(0 == value)
            {
                goLike.SetActive(false);
            }
            else
            {
                goLike.SetActive(true);
                uiLabelLike.text = string.Format("{0}", value);
            }
        }
    }

    public int weaponChangeCount
    {
        set
        {
            // Same rule as likePoint: zero hides the counter and any other value shows it.
            if(0 == value)
            {
                goWeaponChange.SetActive(false);
            }
            else
            {
                goWeaponChange.SetActive(true);
                uiLabelWeaponChange.text = string.Format("{0}", value);
            }
        }
    }


    //-------------------------------------------------------------
    // function
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            // Only the first maxMP pips are active, and the grid is repositioned so they pack
            // together.
            for(int i=0;i<uiToggleMP.Length;++i)
            {
                if(i < skillSlot.maxMP)
                {
                    uiToggleMP[i].gameObject.SetActive(true);
                }
                else
                {
                    uiToggleMP[i].gameObject.SetActive(false);
                }
            }
            uiGridMP.Reposition();

            for(int i=0;i<tweenAlphaUseMP.Length;++i)
            {
                tweenAlphaUseMP[i].gameObject.SetActive(false);
            }

            uiLabelName.gameObject.SetActive(true);
            uiLabelBuff.gameObject.SetActive(false);

            // Update runs once right away so the pips are correct on the first shown frame.
            Update();
            if(null == m_coroutineUpdate)
            {
                m_coroutineUpdate = StartCoroutine(OnUpdate());
            }
        }
        else
        {
            if(null != m_coroutineUpdate)
            {
                StopCoroutine(m_coroutineUpdate);
                m_coroutineUpdate = null;
            }
        }

        return true;
    }

    IEnumerator OnUpdate()
    {
        WaitForSeconds delay = new WaitForSeconds(0.1f);
        // The first yield skips one frame before the 0.1 s loop starts.
        yield return null;

        // The loop ends by itself once isShow turns false, and then clears its handle so a later
        // Show can start it again.
        while(true == isShow)
        {
            if(null != objSrc)
            {
                SAObjectPlayer objPlayer = objSrc as SAObjectPlayer;
                // Disconnected players get colorDisconnect on their name.
                if(true == objPlayer.connected)
                {
                    uiLabelName.color = colorName;
                }
                else
                {
                    uiLabelName.color = colorDisconnect;
                }

                // Buff text is only handled once skillSlot and buff are set and the room has a
                // nonzero update timestamp.
                if(null != skillSlot 
                    && 0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp
                    && null != buff)
                {
                    if(0 < buff.listBuffDesc.Count)
                    {
                        // A fade that is not running means the list has just become non-empty, so
                        // the cycle restarts at the first description.
                        if(false == tweenAlphaBuffDesc.gameObject.activeSelf)
                        {
                            m_nSelBuffDesc = 0;
                            tweenAlphaBuffDesc.ResetToBeginning();
                            tweenAlphaBuffDesc.PlayForward();
                        }

                        // Modulo keeps the index in range when the list shrinks or the counter
                        // passes the end; with 3 descriptions, a count of 4 shows index 1.
                        int nIndex = m_nSelBuffDesc % buff.listBuffDesc.Count;
                        uiLabelName.gameObject.SetActive(false);
                        uiLabelBuff.gameObject.SetActive(true);
                        uiLabelBuff.text = buff.listBuffDesc[nIndex].desc;
                        // Buffs and debuffs get different outline colors.
                        if(true == buff.listBuffDesc[nIndex].isBuff)
                        {
                            uiLabelBuff.effectColor = new Color32(9, 88, 69, 255);
                        }
                        else
                        {
                            uiLabelBuff.effectColor = new Color32(179, 34, 37, 255);
                        }
                    }
                    else
                    {
                        // With no descriptions the name comes back.
                        uiLabelName.gameObject.SetActive(true);
                        uiLabelBuff.gameObject.SetActive(false);
                    }
                }
            }

            yield return delay;
        }

        m_coroutineUpdate = null;
    }

    public override void Update()
    {
        base.Update();

        if(null == objSrc || null == skillSlot)
            return;

        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        // The old pip count is kept so a change in MP can be detected after the mp setter runs.
        int nPrevMP = m_nMP;
        this.mp = skillSlot.mp;

        for(int i = 0; i < uiProgressBarMP.Length; ++i)
        {
            // Only the gauge whose index equals skillSlot.mp is shown, filled to mpFillTime, which
            // is the next pip being refilled. For example, with mp 2, gauge 2 shows and the others
            // hide.
            if(i < skillSlot.mp || i > skillSlot.mp)
            {
                uiProgressBarMP[i].gameObject.SetActive(false);
            }
            else
            {
                uiProgressBarMP[i].gameObject.SetActive(true);
                uiProgressBarMP[i].value = skillSlot.mpFillTime;
            }
        }

        // While a spend highlight is on, any MP change moves it onto the new top pips.
        if(true == m_IsUseMP)
        {
            if(nPrevMP != m_nMP)
            {
                ResetUseMP();
                UseMP(m_nUseMP);
            }
        }
    }

    // 사용하기
    public void UseMP(int mp)
    {
        // Zero does nothing and leaves any current highlight in place.
        if(0 == mp)
            return;

        m_nUseMP = mp;
        m_IsUseMP = true;

        for(int i = 0;i < mp;++i)
        {
            int nPos = 0;
            // If enough pips are lit, the highlight covers the top mp lit pips, so with 4 lit and
            // mp 2 it covers pips 3 and 2. Otherwise it starts from pip 0.
            if(m_nMP >= mp)
            {
                nPos = m_nMP - i - 1;
            }
            else
            {
                nPos = i;
            }

            if(false == tweenAlphaUseMP[nPos].gameObject.activeSelf)
            {
                tweenAlphaUseMP[nPos].gameObject.SetActive(true);
            }

            // A tween left in reverse is toggled back to forward so PlayForward runs it from its
            // start value.
            if(tweenAlphaUseMP[nPos].direction == AnimationOrTween.Direction.Reverse)
            {
                tweenAlphaUseMP[nPos].Toggle();
            }
            tweenAlphaUseMP[nPos].ResetToBeginning();
            tweenAlphaUseMP[nPos].PlayForward();
        }
    }

    // UseMP 리셋
    public void ResetUseMP()
    {
        // Clears the flag and hides every highlight up to maxMP.
        m_IsUseMP = false;

        for(int i = 0;i < skillSlot.maxMP;++i)
        {
            if(true == tweenAlphaUseMP[i].gameObject.activeSelf)
            {
                tweenAlphaUseMP[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnEndTweenAlphaBuffDesc()
    {
        // Called when the buff text fade ends. After fading in, the text fades back out; after
        // fading out, it moves to the next description and fades in again. This ping-pong cycles
        // through the list.
        if(tweenAlphaBuffDesc.direction == AnimationOrTween.Direction.Forward)
        {
            tweenAlphaBuffDesc.PlayReverse();
        }
        else
        {
            ++m_nSelBuffDesc;
            tweenAlphaBuffDesc.PlayForward();
        }
    }
}
