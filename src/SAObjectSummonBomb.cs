/*
 * Bomb summon: during the countdown it only pulls; at its end time it damages every object within
 * size once and pushes them, and then the base LateUpdate removes it.
 */
using UnityEngine;

public class SAObjectSummonBomb : SAObjectSummon
{
  // ===== interface =====
  public SAObjectSummonBomb() { }
  
  // ===== interface =====
  public override void LateUpdate()
  {
    if (GSingletonMono<SAPlayManager>.Inst.gameOver == true)
    {
      return;
    }

    int         nTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
    // This end time matches endTimestamp, so in a room the explosion frame is also the frame in
    // which the base removes the summon.
    int         nEnd = createTimestamp + Mathf.CeilToInt(csv.duration * 1000.0f);
    // 작동 했음
    if (nTimestamp >= nEnd)
    {
      // 소환 오브젝트 타일 영역. 폭발
      GList<SAObject> listObj = _SearchObject(csv.size);
      if (null != listObj)
      {
        for (int i = 0, cnt = listObj.Count; i < cnt; ++i)
        {
          _SetTargetDamage(listObj[i]);
        }
      }
      // 위치 갱신
      _UpdateObjectMovement(tmCache.position);
    }
    // 소환 연출중
    else if (nTimestamp >= (createTimestamp + csv.damageStartDelay * 1000.0f))
    {
      // 이동 보정
      if (0.0f < csv.pullSpeedRate)
      {
        // Before the explosion only pull movement is applied, and only when a pull speed is set.
        _UpdateObjectMovement(tmCache.position);
      }
    }

    base.LateUpdate();
  }
}
