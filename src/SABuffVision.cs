/*
 * Vision buff that, when it belongs to the local player, plays the vision UI forward on Init and
 * calls PlayReserve on it on Release before the base cleanup.
 */
using UnityEngine;


public class SABuffVision : SABuff
{
    public override void Init(SAObject objSrc, SACSVBuff.S_Data csv, int beginTimestamp, int endTimestamp, int itemID, int costumeID, int costumeLevel)
    {
        base.Init(objSrc, csv, beginTimestamp, endTimestamp, itemID, costumeID, costumeLevel);

        if (null != m_objSrc && GSingletonMono<SAPlayManager>.Inst.myPlayer == m_objSrc)
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayVision>().PlayForward();
    }


    public override void Release()
    {
        if (GSingletonMono<SAPlayManager>.Inst.myPlayer == m_objSrc)
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayVision>().PlayReserve();

        base.Release();
    }
}
