/*
 * Keeps summoned objects keyed by an integer index, spawning each from the play manager's pool
 * with a prefab chosen by the summon CSV type and an optional costume override, and returning it
 * to the pool on removal. Locally created summons take indices from a counter that starts at
 * 100000. AddDataList replays a snapshot built by GetDataList: it removes entries missing from the
 * snapshot, re-adds or refreshes the rest, and raises the counter to the highest index seen. Add
 * also enforces a per-sender cap, shakes the camera for the local player, and records each
 * summon's sender for GetPlayerIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class SASummonManager {
  const int          ALLOC_INDEX_INIT = 100000;
  /// <summary>
  /// Allocation counter, read and written only through allocIndex.
  /// </summary>
  GCryptValue<int>   m_cvAllocIndex;

  /// <summary>
  /// Live summons by index; Destroy and GetDataList skip null values and Find purges them.
  /// </summary>
  Dictionary<int, SAObjectSummon> m_hashData = new Dictionary<int, SAObjectSummon>();

  /// <summary>
  /// Scratch list reused by Add's per-sender cap scan and cleared at the start of each scan.
  /// </summary>
  GList<int> m_listDelete = new GList<int>();

  /// <summary>
  /// Summon index to sender index, written by Add and cleared only by Destroy; Remove leaves
  /// entries here, so GetPlayerIndex still answers for removed summons.
  /// </summary>
  Dictionary<int, int> m_hashPlayerIndex = new Dictionary<int, int>();

  public SASummonManager() {
    // With the counter at 100000, the first nextAllocIndex read yields 100001.
    allocIndex = ALLOC_INDEX_INIT;
  }

  public Dictionary<int, SAObjectSummon> hashData { get { return m_hashData; } }

  public int allocIndex { get { return m_cvAllocIndex.value; } set { m_cvAllocIndex.value = value; } }

  /// <summary>
  /// Pre-increments, so every read consumes an index and returns the new value.
  /// </summary>
  public int nextAllocIndex { get { return ++allocIndex; } }

#region Method

  //================================================
  //!< 제거 요청
  //================================================
  public void Destroy() {
    // Each non-null summon runs its own Destroy before its game object goes back to the pool; the
    // map is then cleared in one step instead of through Remove.
    if (0 < m_hashData.Count) {
      var eList = m_hashData.GetEnumerator();
      while (eList.MoveNext()) {
        if (null == eList.Current.Value)
          continue;
        eList.Current.Value.Destroy();
        GSingletonMono<SAPlayManager>.Inst.pool.Remove(eList.Current.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
      }

      m_hashData.Clear();
    }

    // Resets to 0, not ALLOC_INDEX_INIT, so local Adds afterwards hand out 1, 2, ... until
    // AddDataList raises the counter.
    allocIndex = 0;
    m_hashPlayerIndex.Clear();
  }

  //================================================
  //!< 데이터 리스트를 리턴
  //================================================
  public Dictionary<int, SAData.S_Summon> GetDataList() {
    // Each entry keeps its map key as index and reads position and rotation from the live
    // transform, matching the shape AddDataList consumes.
    var hash = new Dictionary<int, SAData.S_Summon>();

    var eList = m_hashData.GetEnumerator();
    while (eList.MoveNext()) {
      if (null == eList.Current.Value)
        continue;

      //!< 데이터 추가해준다
      var data = new SAData.S_Summon {
        index = eList.Current.Key,
        sendType = eList.Current.Value.sendType,
        senderIndex = eList.Current.Value.senderIndex,
        id = eList.Current.Value.csv.id.value,

        hp = eList.Current.Value.hp,

        createTimestamp = eList.Current.Value.createTimestamp,

        charID = eList.Current.Value.charID,
        skillID = eList.Current.Value.skillID,
        costumeBuffID = eList.Current.Value.costumeBuffID,
        costumeID = eList.Current.Value.costumeID,
        costumeLevel = eList.Current.Value.costumeLevel,
        damage = eList.Current.Value.damage,
        heal = eList.Current.Value.heal,

        pos = SAData.S_Vector3.Set(eList.Current.Value.tmCache.position),
        rot = SAData.S_Quaternion.Set(eList.Current.Value.tmCache.rotation),
      };
      hash.Add(eList.Current.Key, data);
    }

    return hash;
  }

  //================================================
  //!< 가지고 있는 소환물을 지우고 정보를 적용시킨다
  //================================================
  public void AddDataList(Dictionary<int, SAData.S_Summon> hashData) {
    if (null == hashData || 0 == hashData.Count) {
      Destroy();
      return;
    }

    //!< 가지고 있는 정보중에 없는 애들을 날려준다
    var listRemove = new List<SAObjectSummon>();
    // Removals are collected first and applied after the loop, because Remove edits m_hashData and
    // changing a dictionary during enumeration throws.
    var iter1 = m_hashData.GetEnumerator();
    while (iter1.MoveNext()) {
      if (!hashData.ContainsKey(iter1.Current.Key))
        listRemove.Add(iter1.Current.Value);
    }

    if (0 < listRemove.Count) {
      for (int i = 0, iMax = listRemove.Count; i < iMax; ++i) {
        Remove(listRemove[i]);
      }
      listRemove.Clear();
    }

    var eList = hashData.GetEnumerator();
    while (eList.MoveNext()) {
      var data = eList.Current.Value;

      // The explicit-index Add reuses any summon already stored under data.index and refreshes its
      // fields, so summons present on both sides are updated in place rather than respawned.
      var target = Add(data.index, data.sendType, data.senderIndex, data.id, data.pos.value, data.rot.value, data.charID, data.skillID, data.damage, data.heal, data.costumeBuffID, data.costumeID, data.costumeLevel, data.createTimestamp);
      // A null target means the summon type had no matching case, so no hp is applied.
      if (null != target) {
        target.hp = data.hp;
      }

      // Keeps the counter at or above every restored index: with the counter at 100004 and a
      // snapshot index of 100010, the next local summon gets 100011.
      allocIndex = Mathf.Max(allocIndex, data.index);
    }
  }

  //================================================
  //!< 소환물 정보 추가
  //================================================
  public SAObjectSummon Add(SAObject.E_OBJECT sendType, int senderID, int id, Vector3 pos, Quaternion rot, int charID, int skillID, int damage, int heal, int costumeBuffID, int costumeID, int costumeLevel) {
    // Local creation takes the next counter value and stamps the current Photon timestamp.
    return Add(nextAllocIndex, sendType, senderID, id, pos, rot, charID, skillID, damage, heal, costumeBuffID, costumeID, costumeLevel, GSingletonPun<GPhotonManager>.Inst.timeStamp);
  }

  //================================================
  //!< 소환물 정보 추가
  //================================================
  public SAObjectSummon Add(int index, SAObject.E_OBJECT sendType, int senderID, int id, Vector3 pos, Quaternion rot, int charID, int skillID, int damage, int heal, int costumeBuffID, int costumeID, int costumeLevel, int createTimestamp) {
    var csv     = GSingleton<SACSVManager>.Inst.summon.GetData(id);

    //!< maxCount업데이트 할꺼 업데이트 하고
    if (0 < csv.maxCount.value) {
      m_listDelete.Clear();

      //!< 최대 개수를 넘으면 오래된 것부터 제거
      var eList = m_hashData.GetEnumerator();
      while (eList.MoveNext()) {
        // Counts only this sender's other summons; the entry under the incoming index is skipped,
        // so an update never evicts itself.
        if (eList.Current.Value.senderIndex != senderID || eList.Current.Key == index)
          continue;

        m_listDelete.Add(eList.Current.Key);

        // Once maxCount of this sender's keys are collected, the oldest of them is removed and the
        // loop stops, freeing one slot for the incoming summon. Dictionary order stands in for age
        // here. With maxCount 3, the third matching entry triggers removal of the first collected
        // key.
        if (csv.maxCount.value <= m_listDelete.Count) {
          // The break that follows also stops the enumeration before it continues over the
          // dictionary Remove has just changed.
          Remove(m_listDelete[0]);
          break;
        }
      }
    }

    //!< 새로 생성 또는 업데이트
    string   prefab    = csv.prefab.value;

    // A costume level row can replace the summon prefab; an empty value keeps the CSV prefab.
    if (0 != costumeID) {
      var data = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, costumeLevel);
      if (!string.IsNullOrEmpty(data.prefabSummon.value))
        prefab = data.prefabSummon.value;
    }

    // A summon reused from the map keeps its existing component type even if csv.type differs.
    var summon = Find(index);
    if (null == summon) {
      switch (csv.type.value) {
      case SACSVSummon.E_TYPE.Bomb:
        summon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonBomb>(prefab, false, GSingletonMono<SAPlayManager>.Inst.tmCache);
        break;
      case SACSVSummon.E_TYPE.Area:
        summon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonArea>(prefab, false, GSingletonMono<SAPlayManager>.Inst.tmCache);
        break;
      case SACSVSummon.E_TYPE.Object:
        summon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonObject>(prefab, false, GSingletonMono<SAPlayManager>.Inst.tmCache);
        break;
      default:
        // Returns before storing anything or writing the sender map, though a cap eviction may
        // already have happened.
        return null;
      }
      m_hashData.Add(index, summon);
    }

    //!< 소환물만 필요한 정보 갱신
    var csvSkill        = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
    // Only yaw survives: euler angles (30, 90, 10) are applied as (0, 90, 0).
    var rotationCorrect = rot.eulerAngles;

    summon.index          = index;
    summon.sendType       = sendType;
    summon.senderIndex    = senderID;
    summon.senderTeam     = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderID);
    summon.target         = csvSkill.target.value;
    summon.csv            = csv;
    summon.createTimestamp = createTimestamp;
    summon.charID         = charID;
    summon.skillID        = skillID;
    summon.costumeBuffID  = costumeBuffID;
    summon.costumeID      = costumeID;
    summon.costumeLevel   = costumeLevel;
    summon.damage         = damage;
    summon.heal           = heal;
    summon.tmCache.position = pos;
    summon.tmCache.rotation = Quaternion.Euler(new Vector3(0f, rotationCorrect.y, 0f));
    summon.tmCache.localScale = Vector3.one;
    // Init runs after every field and the transform are set, for both new and reused summons.
    summon.Init();

    if (0 < summon.maxHP)
      summon.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);

    //!< 카메라 흔들기
    if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderID == GSingletonMono<SAPlayManager>.Inst.myPlayer.index) {
      if (0.0f < csv.myCameraShakeTime.value && null != GSingletonMono<SAPlayManager>.Inst.cameraShake) {
        GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csv.myCameraShakeTime.value;
        GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
      }
    }
    else if (0.0f < csv.cameraShakeTime.value) {
      var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
      bool isEffectBlackout = SACSVMap.E_TYPE.Blackout == csvMap.type.value;
      //!< 내 케릭터 체크 안해서 범위 조사 한번 해준다
      var listObj = GSingletonMono<SAPlayManager>.Inst.Search(pos, Vector3.forward, Quaternion.identity, 360.0f, csv.size.value * 0.5f, 0.0f, summon.index, summon.type, PunTeams.Team.none, SACSVSkill.E_TARGET.Both, true, isEffectBlackout);
      if (null != listObj && 0 < listObj.Count) {
        for (int i = 0; i < listObj.Count; ++i) {
          if (listObj[i] == GSingletonMono<SAPlayManager>.Inst.myPlayer) {
            if (null != GSingletonMono<SAPlayManager>.Inst.cameraShake) {
              GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csv.cameraShakeTime.value;
              GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
            }
            break;
          }
        }
      }
    }

    //!< SAObjectSummon은 Sender 매칭을 위해서 가진다.
    m_hashPlayerIndex[index] = senderID;

    return summon;

  }

  //================================================
  //!< 소환물 제거
  //================================================
  public void Remove(int index) {
    // An unknown index resolves to null, which the other overload ignores.
    Remove(Find(index));
  }

  //================================================
  //!< 소환물 제거
  //================================================
  public void Remove(SAObjectSummon obj) {
    if (null == obj)
      return;

    obj.Destroy();

    GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);

    obj.enabled = false;
    // Keyed by obj.index, which Add sets to the same key the summon was stored under.
    m_hashData.Remove(obj.index);
  }

  //================================================
  //!< 소환물 찾기
  //================================================
  public SAObjectSummon Find(int index) {
    SAObjectSummon obj = null;
    if (m_hashData.TryGetValue(index, out obj)) {
      // A key mapped to null is purged on lookup, and null is returned.
      if (null == obj) {
        m_hashData.Remove(index);
      }
      return obj;
    }
    return null;
  }

  //================================================
  //!< 소유한 플레이어 인덱스 찾기
  //================================================
  public int GetPlayerIndex(int summonIndex) {
    int index = 0;
    if (m_hashPlayerIndex.TryGetValue(summonIndex, out index))
      return index;
    // 0 is returned both for an unknown summon and for a sender whose index is 0, so callers
    // cannot tell these apart.
    return 0;
  }
  #endregion  //!< Method
}
