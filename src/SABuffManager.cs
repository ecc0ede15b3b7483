/*
 * Keeps the buffs applied to the SAObject on the same GameObject and folds their stats into one
 * total. Buffs with a nonzero CSV duration live in m_hashData by id and are indexed by type in
 * m_hashType, while zero-duration buffs go to m_listPassive and are never ticked or looked up. Add
 * builds or refreshes a buff and raises m_IsUpdateStatus. Update ticks the timed buffs against the
 * Photon timestamp, removes ended ones after its loop, and rebuilds status from all buffs when the
 * flag is set. The component enables itself on Add and RemoveAll disables it, while GetDataList
 * and AddDataList save and restore the same buffs.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 버프 관리자
/// </summary>
public class SABuffManager : MonoBehaviour
{
    /// <summary>
    /// 버프 정보
    /// </summary>
    public struct S_Desc
    {
        public int id;
        public string desc;
        public bool isBuff;
    }


    SAObject m_objSrc; /// <summary> 버프를 적용할 객체 </summary>
    Animator m_animatorChar; /// <summary> 버프 적용 캐릭터 애니메이터 </summary>
    /// <summary>
    /// Only timed buffs are indexed here, in the order they were added, so Find(type), Has and
    /// Remove(type) see the first timed buff of a type and never a passive one.
    /// </summary>
    Dictionary<SACSVBuff.E_TYPE, List<int>> m_hashType = new Dictionary<SACSVBuff.E_TYPE, List<int>>(); /// <summary> 버프 유형별 정보 </summary>
    Dictionary<int, SABuff> m_hashData = new Dictionary<int, SABuff>(); /// <summary> 버프 정보 </summary>
    List<SABuff> m_listPassive = new List<SABuff>(); /// <summary> 패시브 버프 </summary>
    /// <summary>
    /// Ids to drop are collected during the Update loop because the dictionary cannot be changed
    /// while it is being enumerated.
    /// </summary>
    GList<int> m_listRemove = new GList<int>(); /// <summary> 삭제 리스트 </summary>
    List<SABuff> m_listRelease = new List<SABuff>(); /// <summary> 해제 임시 버퍼 </summary>
    /// <summary>
    /// Holds at most one entry per timed buff id, and only for buffs whose CSV description is not
    /// empty.
    /// </summary>
    List<S_Desc> m_listBuffDesc = new List<S_Desc>(); /// <summary> 버프 설명 </summary>

    bool m_IsUpdateStatus; /// <summary> 버프정보 갱신 유무 </summary>
    bool m_IsChangeChar; /// <summary> 캐릭터 변화 유무 </summary>




    #region 프로퍼티
    /// <summary> 버프 정보 </summary>
    public SACSVBuff.S_Status status
    {
        get;
        set;
    }


    /// <summary> 패시브 버프 정보 </summary>
    public SACSVBuff.S_Status statusPassive
    {
        get;
        set;
    }


    /// <summary> 버프를 적용할 객체 </summary>
    public SAObject objSrc
    {
        get
        {
            if (null == m_objSrc)
                m_objSrc = GetComponent<SAObject>();

            return m_objSrc;
        }
    }


    /// <summary> 버프 적용 캐릭터 애니메이터 </summary>
    public Animator animatorChar
    {
        get { return m_animatorChar; }
    }


    /// <summary> 캐릭터 변화 유무 </summary>
    public bool isChangeChar
    {
        get { return m_IsChangeChar; }
    }


    /// <summary> 버프 설명 </summary>
    public List<S_Desc> listBuffDesc
    {
        get { return m_listBuffDesc; }
    }
    #endregion // 프로퍼티




    #region 초기화
    protected void Awake()
    {
        status = SACSVBuff.S_Status.zero;
        statusPassive = SACSVBuff.S_Status.zero;
    }
    #endregion // 초기화




    #region 갱신
    void Update()
    {
        // Character-change state is rebuilt from scratch each frame; when several buffs change the
        // character, the last one with an animator in dictionary order wins.
        m_IsChangeChar = false;
        m_animatorChar = null;

        if(0 < m_hashData.Count)
        {
            int nowTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
            m_listRemove.Clear();

            var iter = m_hashData.GetEnumerator();
            while (iter.MoveNext())
            {
                // A buff whose own Update returns false has ended; it leaves the type index now
                // and is removed through Remove after the loop.
                if (null == iter.Current.Value || false == iter.Current.Value.Update(nowTimestamp))
                {
                    _RemoveType(iter.Current.Value.type, iter.Current.Value.id);
                    m_listRemove.Add(iter.Current.Value.id);
                }
                else
                {
                    // 표시
                    if (objSrc.setVisible)
                    {
                        if (iter.Current.Value.showAlways)
                            iter.Current.Value.alpha = 1.0f;
                        else
                            iter.Current.Value.alpha = objSrc.alpha;
                    }
                    else
                        iter.Current.Value.alpha = 0.0f;


                    // 캐릭터 변화
                    if (iter.Current.Value.isChangeChar)
                    {
                        if (null != iter.Current.Value.animatorChar)
                            m_animatorChar = iter.Current.Value.animatorChar;

                        m_IsChangeChar = true;
                    }
                }
            }

            // 버프 삭제
            if(0 < m_listRemove.Count)
            {
                // Remove releases each buff and raises m_IsUpdateStatus, so the rebuild below runs
                // in this same frame.
                for (int i = 0, icount = m_listRemove.Count; i < icount; i++)
                    Remove(m_listRemove[i]);

                m_listRemove.Clear();
            }
        }


        if (m_IsUpdateStatus)
        {
            // Max HP is sampled before the totals change so current HP can be rescaled below; the
            // cached field is used, so this step is skipped if objSrc has never been read.
            int preMaxHP = (null != m_objSrc) ? m_objSrc.maxHP : 0;  // 갱신 전 최대체력

            status = SACSVBuff.S_Status.zero;
            statusPassive = SACSVBuff.S_Status.zero;

            // 버프
            var iter = m_hashData.GetEnumerator();
            while(iter.MoveNext())
            {
                // Totals are rebuilt from zero rather than adjusted, so any order of adds and
                // removes gives the same result; statusPassive gets only zero-duration buffs,
                // which status also includes.
                status += iter.Current.Value.status;
            }
            
            // 패시브
            for(int i = 0, icount = m_listPassive.Count; i < icount; i++)
            {
                status += m_listPassive[i].status;
                statusPassive += m_listPassive[i].status;
            }

            // 최대체력 변경
            if (null != m_objSrc && preMaxHP < m_objSrc.maxHP)
            {
                float val = (float)m_objSrc.maxHP / (float)preMaxHP;
                m_objSrc.hp = (int)(m_objSrc.hp * val);
            }

            m_IsUpdateStatus = false;
        }
    }
    #endregion // 갱신




    #region 버프 정보

    /// <summary>
    /// 버프 전부 삭제
    /// </summary>
    public void RemoveAll()
    {
        m_IsChangeChar = false;

        if(0 < m_hashData.Count)
        {
            // Buffs are copied out and the dictionary cleared before any Release runs, so Release
            // works on buffs the manager no longer holds. Passive buffs are dropped from their
            // list without Release.
            m_listRelease.Clear();

            var iter = m_hashData.GetEnumerator();
            while(iter.MoveNext())
            {
                if(null != iter.Current.Value)
                    m_listRelease.Add(iter.Current.Value);
            }

            m_hashData.Clear();


            if(0 < m_listRelease.Count)
            {
                for(int i = 0, icount = m_listRelease.Count; i < icount; i++)
                    m_listRelease[i].Release();

                m_listRelease.Clear();
            }
        }


        m_hashType.Clear();
        m_listRemove.Clear();
        m_listPassive.Clear();
        m_listBuffDesc.Clear();


        // Calling Update directly resets status and statusPassive to zero now; disabling then
        // stops per-frame updates until the next Add re-enables the component.
        m_IsUpdateStatus = true;
        Update();
        enabled = false;
    }


    /// <summary>
    /// 버프 설정
    /// </summary>
    /// <param name="id">버프 식별 ID</param>
    /// <param name="itemID">코스튬 대상 아이템(BattleItem)</param>
    /// <param name="costumeID">코스튬 ID</param>
    /// <param name="costumeLevel">코스튬 레벨</param>
    /// <param name="timestamp">시작 시간</param>
    /// <returns>버프 무시 유무</returns>
    public bool Add(int id, int itemID, int costumeID, int costumeLevel, int timestamp)
    {
        // Durations are in seconds and timestamps in milliseconds. Returns false for id 0 without
        // changing anything.
        if (id == 0)
            return false;

        SACSVBuff.S_Data csv = GSingleton<SACSVManager>.Inst.buff.GetData(id);


        // 최종 버프 지속시간 계산
        float duration = csv.duration.value;
        float buffValue = csv.value.value;
        int endTimestamp = 0;

        // A zero duration marks a passive buff and leaves endTimestamp at 0. For a player whose
        // costume targets itemID, duration grows by incTime and the value by targetApply times
        // itself: 3 s plus 1 s from timestamp 10000 ends at 14000, and value 10 with targetApply
        // 0.5 becomes 15. CeilToInt rounds any fraction of a millisecond up.
        if(false == Mathf.Approximately(duration, 0.0f))
        {
            if(0 != itemID && SAObject.E_OBJECT.Player == objSrc.type)
            {
                SAObjectPlayer player = (objSrc as SAObjectPlayer);

                // 코스튬 추가 효과가 있을 경우
                if (0 != player.csvCostume.id.value && player.csvCostume.targetItemID.value == itemID)
                {
                    duration += player.csvCostumeLevel.incTime.value;
                    buffValue += buffValue * player.csvCostumeLevel.targetApply.value;
                }
            }

            endTimestamp = timestamp + Mathf.CeilToInt(duration * 1000.0f);
        }
        


        return Add(id, itemID, costumeID, costumeLevel, timestamp, endTimestamp, buffValue);
    }


    /// <summary>
    /// Takes an already computed end time and value without costume scaling, so restored buffs are
    /// not scaled twice. Returns true when a new buff is created, and false for id 0, an object
    /// with no HP left, a filtered-out buff, or a timed buff that was only refreshed.
    /// </summary>
    public bool Add(int id, int itemID, int costumeID, int costumeLevel, int beginTimestamp, int endTimestamp, float buffValue)
    {
        if (id == 0 || (null != objSrc && 0 >= objSrc.hp))
            return false;

        SABuff buff;
        SACSVBuff.S_Data csv = GSingleton<SACSVManager>.Inst.buff.GetData(id);


        // 버프 유형 검사
        switch(objSrc.type)
        {
            case SAObject.E_OBJECT.Player:
            case SAObject.E_OBJECT.Monster:
            case SAObject.E_OBJECT.Practice:
            break;

            case SAObject.E_OBJECT.Summon:
            case SAObject.E_OBJECT.ItemBox:
            case SAObject.E_OBJECT.Defence:
            case SAObject.E_OBJECT.Antenna:
                {
                    if (SACSVBuff.E_TYPE.Damage != csv.type.value)
                        return false;
                }
            break;

            case SAObject.E_OBJECT.Rocket:
                return false;

            default:
                return false;
        }


        // Passive buffs are never looked up, so adding the same passive id twice keeps two entries
        // in m_listPassive.
        buff = (UnityEngine.Mathf.Approximately(csv.duration.value, 0.0f)) ? null : Find(id);
        
        // 갱신
        bool returnValue = true;
        // A refresh replaces timing and value but does not raise m_IsUpdateStatus, so totals are
        // not rebuilt for it unless something else sets the flag.
        if (null != buff)
        {
            buff.beginTimestamp = beginTimestamp;
            buff.endTimestamp = endTimestamp;
            buff.buffValue = buffValue;

            returnValue = false;
        }
        // 추가
        else
        {
            // 면역, 무적일 경우 CC기 무시
            if(SACSVBuff.E_TYPE.Stun == csv.type.value || SACSVBuff.E_TYPE.InvDir == csv.type.value || csv.status.stop.value)
            {
                if (Has(SACSVBuff.E_TYPE.Invincibility) || Has(SACSVBuff.E_TYPE.Immune))
                    return false;
            }

            // Buff types without a listed subclass get a plain SABuff.
            switch (csv.type.value)
            {
                case SACSVBuff.E_TYPE.Damage:       buff = new SABuffDamage();          break;
                case SACSVBuff.E_TYPE.Heal:         buff = new SABuffHeal();            break;
                case SACSVBuff.E_TYPE.Shield:       buff = new SABuffShield();          break;
                case SACSVBuff.E_TYPE.Hiding:       buff = new SABuffHiding();          break;
                case SACSVBuff.E_TYPE.Vision:       buff = new SABuffVision();          break;
                case SACSVBuff.E_TYPE.Ward:         buff = new SABuffWard();            break;
                case SACSVBuff.E_TYPE.WardItem:     buff = new SABuffWardItem();        break;
                case SACSVBuff.E_TYPE.Invincibility:buff = new SABuffInvincibility();   break;

                default:                            buff = new SABuff();                break;
            }
            
            buff.Init(objSrc, csv, beginTimestamp, endTimestamp, itemID, costumeID, costumeLevel);
            buff.buffValue = buffValue;



            if (UnityEngine.Mathf.Approximately(csv.duration.value, 0.0f))
                m_listPassive.Add(buff);
            else
            {
                m_hashData.Add(id, buff);
                _AddType(buff.type, id);

                // m_objSrc is already set here because objSrc was read above. A new
                // character-changing or stun buff on a player clears the pressed skill and sets
                // the SkillEnd animator flag.
                if ((buff.isChangeChar || SACSVBuff.E_TYPE.Stun == csv.type.value) && SAObject.E_OBJECT.Player == m_objSrc.type)
                {
                    SAObjectPlayer player = m_objSrc as SAObjectPlayer;
                    player.skill.pressSkillID = 0;
                    player.animator.SetBool("SkillEnd", true);
                }
            }

            // Summing is deferred to Update, which is why buff.status can still be set below and
            // be counted.
            m_IsUpdateStatus = true;
        }


        // 코스튬 상태 변화
        SACSVBuff.S_Status costumeStatus = SACSVBuff.S_Status.zero;

        // New and refreshed buffs alike get their status replaced: attack and movement speed rates
        // from the costume level when the player's costume targets itemID, all zero otherwise.
        if(0 != itemID && SAObject.E_OBJECT.Player == objSrc.type)
        {
            SAObjectPlayer player = (objSrc as SAObjectPlayer);

            // 코스튬 추가 효과가 있을 경우
            if (0 != player.csvCostume.id.value && player.csvCostume.targetItemID.value == itemID)
            {
                costumeStatus.attackRate.value = player.csvCostumeLevel.attackRate.value;
                costumeStatus.movementSpeedRate.value = player.csvCostumeLevel.movementSpeedRate.value;
            }
        }

        buff.status = costumeStatus;


        // Re-enables Update even after RemoveAll has disabled the component.
        enabled = true;
        return returnValue;
    }


    public void Remove(int id)
    {
        // Only timed buffs can be removed by id; passive buffs are not in m_hashData.
        SABuff buff = Find(id);

        if (null != buff)
        {
            buff.Release();

            _RemoveType(buff.type, id);

            m_hashData.Remove(id);
            m_IsUpdateStatus = true;
        }
    }


    public void Remove(SACSVBuff.E_TYPE type)
    {
        // Removes just the first timed buff registered for the type; others of the same type stay.
        SABuff buff = Find(type);

        if (null != buff)
            Remove(buff.id);
    }


    public bool Has(SACSVBuff.E_TYPE type)
    {
        return null != Find(type);
    }


    public SABuff Find(int id)
    {
        SABuff buff = null;

        if (m_hashData.TryGetValue(id, out buff))
            return buff;

        return null;
    }


    /// <summary>
    /// 버프 유형으로 버프 정보 찾기
    /// </summary>
    /// <param name="type">버프 유형</param>
    /// <returns>버프 정보</returns>
    public SABuff Find(SACSVBuff.E_TYPE type)
    {
        List<int> listBuff = null;

        // The Count check covers an empty list, though _RemoveType drops a type once its last id
        // leaves.
        if (m_hashType.TryGetValue(type, out listBuff) && 0 < listBuff.Count)
            return Find(listBuff[0]);

        return null;
    }
    #endregion // 버프 정보




    #region 저장, 로드
    /// <summary>
    /// 저장할 버프 목록
    /// </summary>
    /// <returns>버프 목록</returns>
    public List<SAData.S_Buff> GetDataList()
    {
        // Timed buffs come first, then passive ones, whose endTimestamp is whatever they were
        // added with, 0 when they came through the first Add.
        List<SAData.S_Buff> listData = new List<SAData.S_Buff>();

        // 데이터
        var iter = m_hashData.GetEnumerator();
        while (iter.MoveNext())
        {
            SAData.S_Buff buff = new SAData.S_Buff();

            buff.id = iter.Current.Key;
            buff.itemID = iter.Current.Value.itemID;
            buff.costumeID = iter.Current.Value.costumeID;
            buff.costumeLevel = iter.Current.Value.costumeLevel;
            buff.buffValue = iter.Current.Value.buffValue;
            buff.beginTimestamp = iter.Current.Value.beginTimestamp;
            buff.endTimestamp = iter.Current.Value.endTimestamp;

            listData.Add(buff);
        }


        // 패시브
        for(int i = 0, icount = m_listPassive.Count; i < icount; i++)
        {
            SAData.S_Buff buff = new SAData.S_Buff();

            buff.id = m_listPassive[i].id;
            buff.itemID = m_listPassive[i].itemID;
            buff.costumeID = m_listPassive[i].costumeID;
            buff.costumeLevel = m_listPassive[i].costumeLevel;
            buff.buffValue = m_listPassive[i].buffValue;
            buff.beginTimestamp = m_listPassive[i].beginTimestamp;
            buff.endTimestamp = m_listPassive[i].endTimestamp;

            listData.Add(buff);
        }



        return listData;
    }


    /// <summary>
    /// 저장된 버프 추가
    /// </summary>
    /// <param name="listData">추가할 버프 목록</param>
    public void AddDataList(List<SAData.S_Buff> listData)
    {
        // Clearing first makes the saved list replace the current buffs instead of merging. Each
        // entry passes the same HP and object-type checks, so rejected entries are dropped, and
        // saved values already include costume scaling.
        RemoveAll();


        if (null == listData)
            return;


        for (int i = 0, icount = listData.Count; i < icount; i++)
        {
            Add(listData[i].id,
                listData[i].itemID,
                listData[i].costumeID,
                listData[i].costumeLevel,
                listData[i].beginTimestamp,
                listData[i].endTimestamp,
                listData[i].buffValue);
        }

        // Runs the status rebuild at once instead of waiting for the next frame.
        Update();
    }
    #endregion // 저장, 로드




    #region 버프 설명
    void _AddType(SACSVBuff.E_TYPE type, int id)
    {
        List<int> listBuff;

        if (false == m_hashType.TryGetValue(type, out listBuff))
        {
            listBuff = new List<int>();
            m_hashType.Add(type, listBuff);
        }

        listBuff.Add(id);



        // Guards against a second description for an id already listed.
        if(-1 == _GetSelBuffDesc(id))
        {
            SACSVBuff.S_Data csv = GSingleton<SACSVManager>.Inst.buff.GetData(id);

            if (false == string.IsNullOrEmpty(csv.buffDesc.value))
            {
                S_Desc stBuffDesc;

                stBuffDesc.id = id;
                stBuffDesc.desc = Localization.Get(csv.buffDesc.value);
                stBuffDesc.isBuff = csv.isBuff.value;

                m_listBuffDesc.Add(stBuffDesc);
            }
        }
    }


    /// <summary>
    /// Linear search over the descriptions; returns the index of the first entry with this id, or
    /// -1.
    /// </summary>
    int _GetSelBuffDesc(int id)
    {
        for (int i = 0, icount = m_listBuffDesc.Count; i < icount; i++)
            if (m_listBuffDesc[i].id == id)
                return i;

        return -1;
    }


    void _RemoveType(SACSVBuff.E_TYPE type, int id)
    {
        List<int> listBuff;

        // 버프지속 설명 삭제
        if (m_hashType.TryGetValue(type, out listBuff))
        {
            // The description is removed only when the type list exists, and the type entry is
            // dropped once its last id leaves so Find(type) returns null.
            int selIndex = _GetSelBuffDesc(id);
            if (-1 != selIndex)
                m_listBuffDesc.RemoveAt(selIndex);


            listBuff.Remove(id);
            if (0 == listBuff.Count)
                m_hashType.Remove(type);
        }
    }
    #endregion // 버프 설명
}
