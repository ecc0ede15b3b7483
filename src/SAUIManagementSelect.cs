/*
 * Buttons that step the management list selection back or forward. After each step, the list's
 * selectID is pushed to the name piece and info panels, and the basic button sound plays.
 */
using UnityEngine;
using System;

public class SAUIManagementSelect : GUIBase
{
    public GameObject goPrev;
    public GameObject goNext;

    public SACSVArenaUnlock.E_TYPE type { private get; set; }
    public Action callbackPrev { private get; set; }
    public Action callbackNext { private get; set; }

    public void OnClickPrev()
    {
        // selectID is read only after selectList changes, so both panels get the value the list
        // reports once the step is made.
        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectList--;

        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id
            = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id
            = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

        GSingletonMono<GSoundManager>.Inst.Add
            (GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
    }


    public void OnClickNext()
    {
        // Same order as OnClickPrev: the step comes first, then the selectID read feeds both
        // panels.
        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectList++;

        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id
            = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id
            = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

        GSingletonMono<GSoundManager>.Inst.Add
            (GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
    }
}
