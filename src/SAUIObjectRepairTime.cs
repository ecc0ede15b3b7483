/*
 * Pops up a localized repair-time message over a target and animates it with its child tweens.
 * Create takes a pooled instance, sets its anchor and text, and then shows it, and Show replays
 * every child UITweener from the start. OnEndTweenAlpha, when bound to a tween's end, hides it.
 */
using UnityEngine;

public class SAUIObjectRepairTime : GUIBase 
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public UILabel uiLabelValue         = null;
    public GUIWorldToScreen uiWorldToScreen = null;

    UITweener[] m_tween                 = null;


    //-------------------------------------------------------------
    // inline function
    //-------------------------------------------------------------
    // function
    public override void Awake()
    {
        base.Awake();

        // Tweens are collected once so each Show can replay them without searching again.
        m_tween = GetComponentsInChildren<UITweener>();
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            for(int i=0;i<m_tween.Length;++i)
            {
                // Reset before play so a reused instance starts its tweens from the beginning.
                m_tween[i].ResetToBeginning();
                m_tween[i].PlayForward();
            }
        }

        return true;
    }

    public void OnEndTweenAlpha()
    {
        Show(false, GUIBase.E_POPUP_TYPE.Total);
    }

    public static void Create(Transform target, float value, Vector3 wolrdLocalPos)
    {
        SAUIObjectRepairTime Repair = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectRepairTime>(GUIBase.E_SHOW_TYPE.Default);
        Repair.uiWorldToScreen.wolrdLocalPos = wolrdLocalPos;
        Repair.uiWorldToScreen.target = target;
        // The value fills the first placeholder of the localized format string.
        Repair.uiLabelValue.text = string.Format(Localization.Get("TEXT_INGAME_OBJECT_REPAIR_TIME"), value);
        Repair.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
    }
}
