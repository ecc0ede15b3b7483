/*
 * Shows a popup when the player's arena grade changes. It scales in with a tween, fades the screen
 * behind it and displays one pooled grade card, filled from the arena grade row for the user's
 * current grade. The card is taken from the GUI pool once in Awake and reused on every show;
 * ReleaseUI clears its old unlock cards before csv is assigned again. When state is Up, a text
 * prefab and an effect prefab are pulled from the play manager's pool, put on the UITop layer and
 * a sound is played; hiding returns both to the pool. Awake leaves state at Total, so state must
 * be set to Up before Show for the rank-up text and effect to appear.
 */
using UnityEngine;



public class SAUIArenaGradeChange : GUIBase
{
    public static bool KeyLock  = false;
    /// <summary>
    /// Total works as the no-change value: Show's switch has no case for it, so only the grade card
    /// is shown.
    /// </summary>
    public enum E_STATE
    {
        Up, Down, Total
    }

    /// <summary>
    /// tmAnchor parents the grade card, and tmText and tmEffect parent the pooled text and effect
    /// objects.
    /// </summary>
    public UnityEngine.Transform    tmAnchor;
    public TweenScale               tweenScale;
    public UnityEngine.Transform    tmText;
    public UnityEngine.Transform    tmEffect;

    SAUILobbyArenaGradeItem         m_uiItem    = null;
    GameObject                      m_goText    = null;
    GameObject                      m_goEffect  = null;
    // Property ------------------------------------------------------------------------------------
    public E_STATE state                { get; set; }

    /// <summary>
    /// Reparenting under the UI manager's top transform re-applies the UITop layer to any live text
    /// and effect objects; any other parent leaves their layers unchanged.
    /// </summary>
    public override Transform parent
    {
        set
        {
            base.parent = value;

            if (value == GSingletonMono<SAUIManager>.Inst.tmTop)
            {
                if (null != m_goText)
                    GLayer.SetLayer(m_goText, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop]);
                if (null != m_goEffect)
                    GLayer.SetLayer(m_goEffect, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop]);
            }
        }
    }
    // MonoBehaviour -------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // The card stays under tmAnchor with an identity local transform and hidden until Show
        // fills it with data.
        m_uiItem                = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyArenaGradeItem>(GUIBase.E_SHOW_TYPE.Default);
        m_uiItem.tmCache.parent = tmAnchor;
        m_uiItem.tmCache.localPosition = Vector3.zero;
        m_uiItem.tmCache.localRotation = Quaternion.identity;
        m_uiItem.tmCache.localScale    = Vector3.one;
        m_uiItem.Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        state = E_STATE.Total;
    }
    // Public --------------------------------------------------------------------------------------
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // If the base class refuses the change, nothing below runs and false is returned.
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        // While the box-opening screen is up, this popup hides itself instead and returns the
        // result of that hide, so the grade change is not shown over it.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow)
            return Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

        if(GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().isShow)
            GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        // The screen fade and the UI manager registration follow IsShow for both showing and
        // hiding.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show(this, IsShow, ePopup, true);

        if (IsShow)
        {
            // Restarting from the beginning makes every show replay the scale-in, not only the
            // first one.
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();

            switch (state)
            {
                case E_STATE.Up:
                {
                    // These null checks make a repeated Show while still visible reuse the
                    // existing objects instead of adding a second copy.
                    if (null == m_goText)
                    {
                        // pool.Add can return null; the field then stays null and the next Up show
                        // tries again.
                        if (null != (m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add(   "Effect/Prefabs/UI_Text/text_rankup", true, tmText)))
                        {
                            UnityEngine.Transform tm = m_goText.transform;
                            tm.localPosition = Vector3.zero;
                            tm.localRotation = Quaternion.identity;
                            tm.localScale    = Vector3.one;
                            GLayer.SetLayer(m_goText, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop]);
                        }
                    }

                    if (null == m_goEffect)
                    {
                        if (null != (m_goEffect = GSingletonMono<SAPlayManager>.Inst.pool.Add("Effect/Prefabs/UI_Text/effect_mvp_win", true, tmEffect)))
                        {
                            UnityEngine.Transform tm = m_goEffect.transform;
                            tm.localPosition = Vector3.zero;
                            tm.localRotation = Quaternion.identity;
                            tm.localScale    = Vector3.one;
                            GLayer.SetLayer(m_goEffect, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop]);
                        }
                    }

                    GSingletonMono<GSoundManager>.Inst.Add   (
                        GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ARENA_RANK_UP), false, null,
                        true, 0.0f, false, 1.0f, 100.0f, 1.0f);
                }
                break;

                case E_STATE.Down:
                break;
            }

            // ReleaseUI returns the previous show's unlock cards to the pool; the csv setter only
            // adds cards, so skipping it would stack a second set in the card's grids.
            m_uiItem.ReleaseUI();
            // The grade is read from the user manager at show time, so the card always matches the
            // grade already stored there.
            m_uiItem.csv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(GSingletonMono<SAUserManager>.Inst.arenaGrade);
            m_uiItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            // The card's Show runs UpdateInfo, which turns the marker on when the card's grade
            // equals the user's grade, and that is always true here, so it is switched off
            // afterwards.
            m_uiItem.goMeMarker.SetActive(false);
        }
        else
        {
            // Hiding returns the effect and text to the play manager's pool under its tmCache and
            // clears the fields, so the next Up show adds fresh copies.
            if (null != m_goEffect)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goEffect, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_goEffect = null;
            }

            if (null != m_goText)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_goText = null;
            }
        }

        return true;
    }
    // UIButtonMessage Callback --------------------------------------------------------------------
    public void OnClickClose()
    {
        Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
    }
}
