/*
 * Applies area effects once damageStartDelay has passed. Every target within size is damaged or
 * healed, gets the row's buff each damageDelay and is pulled or pushed; the base LateUpdate then
 * handles expiry.
 */
using UnityEngine;

public class SAObjectSummonArea : SAObjectSummon
{
  // ===== field =====
  public bool autoScale;
  private GCryptValue<bool> m_cvEnablePush = new GCryptValue<bool>();

  // ===== interface =====
  public SAObjectSummonArea() { }

  // ===== interface =====
  public override void OnEnable()
  {
    base.OnEnable();

    // The flag is reset on every enable. For a non-looping push it is cleared after the first
    // pass, so the block below runs only once.
    m_cvEnablePush.value = true;

    if (true == autoScale)
    {
      // Scaling x and z by size matches the search diameter.
      tmCache.localScale = new Vector3(csv.size, 1.0f, csv.size);
    }
  }

  public override void LateUpdate()
  {
    if(GSingletonMono<SAPlayManager>.Inst.gameOver == true)
    {
      return;
    }

    // 지속 데미지
    int         nTime = GSingletonPun<GPhotonManager>.Inst.timeStamp;
    // For example, created at 10000 with damageStartDelay 0.5 starts at 10500.
    int         nStart = createTimestamp + (int)(csv.damageStartDelay * 1000.0f);
    if ((nTime >= nStart) && m_cvEnablePush)
    {
      if ((0 < csv.pushMoveDistance) && (false == csv.pushLoop))
      {
        m_cvEnablePush.value = false;
      }

      int         nDelay = Mathf.CeilToInt(csv.damageDelay * 1000.0f);
      if (0 < nDelay)
      {
        GList<SAObject> listObj = _SearchObject(csv.size);
        if (null != listObj)
        {
          // For example, nTime 5000 with delay 1000 gives buff expiry 6100, capped at
          // endTimestamp.
          int   nNextTime = Mathf.Min(nTime + nDelay + 100, endTimestamp);

          for (int i = 0, cnt = listObj.Count; i < cnt; ++i)
          {
            // 효과 타임스템프가 지속시간보다 작으면 반복
            while (GetPressApplyTime(listObj[i].type, listObj[i].index, csv.id, nTime) <= nTime)
            {
              if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
              {
                break;
              }

              // 닿아 있는 시간 갱신
              UpdatePressApplyTime(listObj[i].type, listObj[i].index, csv.id, nDelay, nTime);

              // 피해/회복
              _SetTargetDamage(listObj[i]);

              // 효과 버프 적용
              if (0 != csv.buffID)
              {
                listObj[i].buff.Add(csv.buffID, 0, 0, 0, nNextTime);
              }
            }
          }
        }
      }

      // 위치 갱신
      _UpdateObjectMovement(tmCache.position);
    }
    
    base.LateUpdate();
  }
}
