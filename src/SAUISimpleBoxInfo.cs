/*
 * One box entry in the simple box info list. It shows the gold, character and weapon reward ranges
 * and the open time for one box grade at a given arena grade, and spawns a box model under
 * tmBoxPos. arenaGrade must be set before boxGrade, because the boxGrade setter looks up the
 * reward row with the stored arena grade. PlayBoxAnimation replaces any earlier box with a new
 * pooled one, UpdateLayer shows it only while the entry is on the UITop layer, and hiding returns
 * it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUISimpleBoxInfo : GUIBase
{
    // Inspector -----------------------------------------------------------------------------------
    public UILabel        uiLabelGold;
    public UILabel        uiLabelChar;
    public UILabel        uiLabelWeapon;
    public UILabel        uiLabelTime;

    public Transform      tmBoxPos;

    // Member --------------------------------------------------------------------------------------
    SAObjectBoxUI         m_objBoxUI            = null;

    private int                          m_nArenaGrade   = 0;
    private int                          m_nBoxGrade     = 0;
    private SACSVBoxInfo.S_Data          m_stCSVBoxInfo  = new SACSVBoxInfo.S_Data();
    private SACSVBoxReward.S_Data        m_stCSVBoxReward= new SACSVBoxReward.S_Data();

    public SACSVBoxInfo.S_Data stCSVBoxInfo     { get { return m_stCSVBoxInfo; } }
    public SACSVBoxReward.S_Data stCSVBoxReward { get { return m_stCSVBoxReward; } }

    public int arenaGrade                       { set { m_nArenaGrade = value; } }
    public int boxGrade
    {
        set
        {
            m_nBoxGrade      = value;
            // The reward row is keyed by both the stored arena grade and this box grade, while the
            // info row depends on the box grade alone.
            m_stCSVBoxReward = GSingleton<SACSVManager>.Inst.boxReward.GetData(m_nArenaGrade, m_nBoxGrade);
            m_stCSVBoxInfo   = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_nBoxGrade);

            // The table's openTime is multiplied by 60 before SAConfig.TimeToString formats it.
            int openTime = m_stCSVBoxInfo.openTime.value * 60;

            // Each range is shown as "min~max", e.g. a gold range of 100 to 300 becomes "100~300".
            uiLabelGold.text   = string.Format("{0}~{1}", m_stCSVBoxReward.goldMin.value.ToString(), m_stCSVBoxReward.goldMax.value.ToString());
            uiLabelChar.text   = string.Format("{0}~{1}", m_stCSVBoxReward.characterMin.value.ToString(), m_stCSVBoxReward.characterMax.value.ToString());
            uiLabelWeapon.text = string.Format("{0}~{1}", m_stCSVBoxReward.weaponMin.value.ToString(), m_stCSVBoxReward.weaponMax.value.ToString());
            uiLabelTime.text   = SAConfig.TimeToString(openTime);
        }
    }

    // Public --------------------------------------------------------------------------------------
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        // Hiding returns the box model to the pool, so a later show has to call PlayBoxAnimation
        // again.
        if (!IsShow)
        {
            _ReleaseObject();
        }

        return true;
    }

    public void PlayBoxAnimation()
    {
        // The old box is released first, so each entry holds at most one box object.
        _ReleaseObject();

        // The prefab path comes from the box info row; if the pool returns null, nothing is set up
        // and the layer is not touched.
        if (null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(m_stCSVBoxInfo.prefab.value, true, null)))
        {
            m_objBoxUI.slot     = -1;
            m_objBoxUI.parent   = tmBoxPos;

            m_objBoxUI.animator.enabled = true;
            m_objBoxUI.action           = SAObjectBoxUI.E_ACTION.Spawn;
            m_objBoxUI.state            = SAObjectBoxUI.E_STATE.Total;

            // The new box takes its visibility from the layer tmBoxPos is on at this moment.
            UpdateLayer(tmBoxPos.gameObject.layer);
        }
    }

    public void UpdateLayer(int layer)
    {
        if (null == m_objBoxUI)
            return;

        // Only on the UITop layer is the box activated and moved to the Box layer; on any other
        // layer it is deactivated.
        if (SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop] == layer)
        {
            m_objBoxUI.gameObject.SetActive(true);
            GLayer.SetLayer(m_objBoxUI.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Box]);
        }
        else
        {
            m_objBoxUI.gameObject.SetActive(false);
        }
    }

    void _ReleaseObject()
    {
        if (null != m_objBoxUI)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBoxUI = null;
        }
    }
}
