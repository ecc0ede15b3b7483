/// <summary>
/// 아이템 와드(탐지기) 버프
/// </summary>
public class SABuffWardItem : SABuff
{
    /// <summary>
    /// 버프 갱신
    /// </summary>
    /// <param name="nowTimestamp">현재 서버 시간</param>
    /// <returns>지속 유무(true, false = 갱신, 제거)</returns>
    public override bool Update(int nowTimestamp)
    {
        // Sets the minimap item flag on every update while the observed player holds this buff.
        // Release clears it.
        if (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget == m_objSrc)
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem = true;

        return base.Update(nowTimestamp);
    }


    public override void Release()
    {
        if (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget == m_objSrc)
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem = false;

        base.Release();
    }
}
