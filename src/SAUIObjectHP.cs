/*
 * Draws a world-anchored HP bar for an SAObject, with a second trailing bar that eases down to the
 * new HP after damage. Show binds the bar to objSrc and colors it by team. OnUpdateHPCB receives
 * each new HP value and sets the main bar at once. Update then lerps the trailing bar from where
 * it started toward the main bar over half a second and then hides it. m_fProgressTime and
 * m_fProgressBegin are shared by the callback and Update, and objSrc must be set before Show or
 * the callback runs.
 */
using Photon;
using UnityEngine;

public class SAUIObjectHP : GUIBase
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------
    const float PROGRESS_HP_TARGET_DELAY = 0.5f;


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public UILabel uiLabelHP = null;
    public UIProgressBar uiProgressBarHP = null;
    public UIProgressBar uiProgressBarHPTarget = null;
    public GUIWorldToScreen uiWorldToScreen = null;
    public Color colorRed = Color.white;
    public Color colorBlue = Color.white;
    public Color colorNone = Color.white;
    public UIWidget uiWidgetAlpha = null;

    /// <summary>
    /// Seconds since the latest HP drop; OnUpdateHPCB resets it and Update advances it.
    /// </summary>
    float m_fProgressTime = 0f;
    /// <summary>
    /// Trail value that the current catch-up starts from.
    /// </summary>
    float m_fProgressBegin = 0f;
    protected PunTeams.Team m_eTeam = PunTeams.Team.none;


    //-------------------------------------------------------------
    // inline function
    public SAObject objSrc
    {
        get;
        set;
    }

    public virtual PunTeams.Team team
    {
        get { return m_eTeam; }

        // Setting team recolors both bars: none gets colorNone, a team that
        // SAPlayManager.IsSameTeam accepts gets colorBlue, and any other team gets colorRed. The
        // trail is then set to half alpha so it reads as a ghost behind the main bar.
        set
        {
            m_eTeam = value;
            switch(value)
            {
                case PunTeams.Team.none:
                    uiProgressBarHP.foregroundWidget.color = colorNone;
                    uiProgressBarHPTarget.foregroundWidget.color = colorNone;
                    break;
                default:
                    if(SAPlayManager.IsSameTeam(value) == true)
                    {
                        uiProgressBarHP.foregroundWidget.color = colorBlue;
                        uiProgressBarHPTarget.foregroundWidget.color = colorBlue;
                    }
                    else
                    {
                        uiProgressBarHP.foregroundWidget.color = colorRed;
                        uiProgressBarHPTarget.foregroundWidget.color = colorRed;
                    }
                    break;
            }
            uiProgressBarHPTarget.alpha = 0.5f;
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
            // 오브젝트가 없으면
            if(null == objSrc || 1 >= objSrc.maxHP)
            {
                Show(false, GUIBase.E_POPUP_TYPE.Total);
            }
            else
            {
                team = objSrc.team;
                // The trail starts full and hidden; it only appears on the first HP drop.
                uiProgressBarHPTarget.value = 1f;
                uiProgressBarHPTarget.gameObject.SetActive(false);
            }
        }
        else
        {
            // Hidden bars are zeroed so the next Show starts from empty values rather than the
            // last object's.
            uiProgressBarHP.value = 0f;
            uiProgressBarHPTarget.value = 0f;
        }

        return true;
    }

    public virtual void Update()
    {
        if(null == objSrc)
            return;

        // The widget group follows the source: it is hidden while the source object is inactive,
        // always shown while buff.isChangeChar is true, and otherwise follows objSrc.setVisible.
        if(true == objSrc.gameObject.activeSelf)
        {
            if(true == objSrc.buff.isChangeChar)
            {
                uiWidgetAlpha.gameObject.SetActive(true);
            }
            else
            {
                uiWidgetAlpha.gameObject.SetActive(objSrc.setVisible);
            }
        }
        else
        {
            uiWidgetAlpha.gameObject.SetActive(false);
        }

        // progress 타겟
        if(true == uiProgressBarHPTarget.gameObject.activeSelf)
        {
            // Worked example: a drop from 0.8 to 0.5 starts the trail at 0.8. After 0.25 s fValue
            // is 0.5 and the trail sits at 0.65. At 0.5 s it reaches 0.5 and hides. The lerp
            // target is read live from the main bar each frame.
            m_fProgressTime += GDateTime.deltaTime;
            float fValue = Mathf.Clamp01(m_fProgressTime / PROGRESS_HP_TARGET_DELAY);
            if(1f <= fValue)
            {
                uiProgressBarHPTarget.gameObject.SetActive(false);
            }
            uiProgressBarHPTarget.value = Mathf.Lerp(m_fProgressBegin, uiProgressBarHP.value, fValue);
        }
    }

    public void OnUpdateHPCB(int value)
    {
        // HP is mapped to 0..1 by maxHP, so 30 of 120 gives 0.25.
        float fValue = (float)value/(float)objSrc.maxHP;

        // 값이 줄어드는 경우
        if(uiProgressBarHP.value > fValue)
        {
            // Any drop restarts the half-second catch-up.
            m_fProgressTime = 0f; 

            // 다시 따라가고 있는거면
            if(true == uiProgressBarHPTarget.gameObject.activeSelf)
            {
                // If the trail is still moving from an earlier hit, it continues from where it is
                // now instead of jumping back.
                m_fProgressBegin = uiProgressBarHPTarget.value;
            }
            else
            {
                // Otherwise the trail starts from the main bar's value before the drop, so the
                // lost part shows as the gap.
                m_fProgressBegin = uiProgressBarHP.value;
                uiProgressBarHPTarget.value = m_fProgressBegin;
                uiProgressBarHPTarget.gameObject.SetActive(true);
            }
        }
        else if(true == uiProgressBarHPTarget.gameObject.activeSelf 
            && uiProgressBarHPTarget.value < fValue)
        {
            // target이 현재 hp보다 작아지면 표시 x
            uiProgressBarHPTarget.gameObject.SetActive(false);
        }
        // The main bar always takes the new value immediately; only the trail is animated. A rise
        // above a trailing value has already hidden the trail in the branch above.
        uiProgressBarHP.value = fValue;
        uiLabelHP.text = string.Format("{0}", value);
    }
}
