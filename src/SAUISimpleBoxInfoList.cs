/*
 * Popup that lists the three box grades for one arena grade, with a gold reward line. Setting
 * arenaGrade builds the entries only while the list is empty. Showing plays each entry's box
 * animation, and hiding hides every entry and clears the list so the next arenaGrade assignment
 * builds it again. Reparenting the popup passes the new parent's layer to every entry so their box
 * models follow it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUISimpleBoxInfoList : GUIBase
{
	// Inspector -----------------------------------------------------------------------------------
	public UIGrid   uiGrid;
    public UILabel  uiLabelGoldDesc;
    public UILabel  uiLabelGold;

    int m_nArenaGrade = 0;

    List<SAUISimpleBoxInfo> m_listItem = new List<SAUISimpleBoxInfo>();
    public List<SAUISimpleBoxInfo> listItem     { get { return m_listItem; } }
    public int arenaGrade
    {
        set
        {
            // While entries exist, a new value is ignored, so a different grade takes effect only
            // after the popup has been hidden.
            if (0 == m_listItem.Count)
            {
                m_nArenaGrade = value;
                // Box grades 1 through 3 are added in order, giving exactly three entries.
                for (int i = 1; i <= 3; i++)
                    _AddItem(i);

				uiGrid.Reposition();

                // The description is formatted with a config value, and the gold label shows the
                // win reward looked up by this arena grade.
                uiLabelGoldDesc.text = string.Format(Localization.Get("TEXT_TEAMBATTLE_REWARD_DESC"), GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.TEAM_BATTLE_WIN_REWARD_GOLD_LIMIT));
				uiLabelGold.text     = string.Format("{0}", GSingleton<SACSVManager>.Inst.winReward.GetData(value));
            }
        }
    }

    public override Transform parent
    {
        set
        {
            base.parent = value;
            // Each entry shows its box model only if the new parent is on the UITop layer.
            for (int i = 0, max = m_listItem.Count; i < max; i++)
                m_listItem[i].UpdateLayer(value.gameObject.layer);
        }
    }

    // MonoBehaviour -------------------------------------------------------------------------------

    // Public --------------------------------------------------------------------------------------
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        // The screen fade and the UI manager registration follow IsShow in both directions.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show(this, IsShow, ePopup, true);

        if (IsShow)
        {
            // Each entry replaces its box model with a new one, so the boxes animate again on
            // every show.
            for (int i = 0; i < m_listItem.Count; i++)
                m_listItem[i].PlayBoxAnimation();

            GSingletonMono<GSoundManager>.Inst.Add   (
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null,
                true, 0.0f, false, 1.0f, 100.0f, 1.0f);
        }
        else
        {

            // Entries are hidden and the list is emptied, which lets the next arenaGrade
            // assignment rebuild them.
            for (int i = 0; i < m_listItem.Count; i++)
                m_listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

            m_listItem.Clear();
        }

        return true;
    }

    void _AddItem(int boxGrade)
    {
        SAUISimpleBoxInfo uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUISimpleBoxInfo>(GUIBase.E_SHOW_TYPE.Default);

        // arenaGrade goes before boxGrade because the boxGrade setter reads the stored arena
        // grade.
        uiItem.arenaGrade = m_nArenaGrade;
        uiItem.boxGrade = boxGrade;

        // Each entry is named by its box grade, "1" to "3".
        uiItem.name = boxGrade.ToString();
        uiItem.tmCache.parent = uiGrid.transform;
        uiItem.tmCache.localPosition = Vector3.zero;
        uiItem.tmCache.localRotation = Quaternion.identity;
        uiItem.tmCache.localScale = Vector3.one;

        uiItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);

        m_listItem.Add(uiItem);
    }

    // UIButtonMessage Callback --------------------------------------------------------------------
    public void OnClickClose()
    {
        // The close sound plays after the popup has been hidden.
        Show (false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add   (
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null,
            true, 0.0f, false, 1.0f, 100.0f, 1.0f);
    }
}
