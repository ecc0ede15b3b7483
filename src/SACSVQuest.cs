/*
 * Parses quest rows into a table keyed by quest id and picks quests for a player. GetDataArena
 * filters quests by arena grade, and GetDataRandom picks one of those quests at random. For
 * weapon-skill and character-skill quests, GetDataRandom also picks a weapon or character the
 * player has at level 1 or above, reading the tables through SACSVManager and the levels through
 * SAUserManager. Both methods read only m_hashList, so rows must be loaded first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SACSVQuest.csv 테이블 파서.
/// 퀘스트 정보.
/// </summary>
public class SACSVQuest : GCSVParser
{
    #region 선언
    // 변수 ────────────────────────────────────────
    private Dictionary<int, S_Data> m_hashList;

    /// <summary>
    /// None is 0, so by implicit numbering TeamBattle is 1, BattleSchool is 2 and Total is 3.
    /// </summary>
    public enum E_TARGET_MODE
    {
        None = 0,

        TeamBattle,                 // 팀전
        BattleSchool,               // 배틀스쿨
        Total,
    }

    public enum E_TARGET_TYPE
    {
        /// <summary>
        /// Numbering starts at 1, so Gold is 15 and Total is 16. GetDataRandom treats only the
        /// first two types specially.
        /// </summary>
        UseWeaponSkill = 1,
        UseCharSkill,
        InGamePlay,
        Kill,
        DestroyItemBox,
        LikeInput,
        DestroyAntenna,
        DestroyDefence,
        UseRocket,
        Rank,
        GetWeaponItem,
        OpenBox,
        GetCharPiece,
        GetWeaponPiece,
        Gold,
        Total,
    }

    // 상수 ────────────────────────────────────────
    private const int MAX_TARGET = 2;
    #endregion

    #region LifeCycle
    /// <summary>
    /// 생성자.
    /// </summary>
    public SACSVQuest()
    {
        m_hashList = new Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so adding to it or clearing it changes what GetData
    /// and GetDataArena see.
    /// </summary>
    public Dictionary<int, S_Data> hashList
    {
        get { return m_hashList; }
    }

    /// <summary>
    /// 소멸자.
    /// </summary>
    ~SACSVQuest()
    {
        Release();
    }


    /// <summary>
    /// 할당 해제.
    /// </summary>
    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }
    #endregion

    #region 콜백
    /// <summary>
    /// CSV 파일을 읽은 후 호출되는 콜백 함수.
    /// </summary>
    /// <param name="hashValue">테이블 정보.</param>
    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data s_Data = new S_Data();

        s_Data.id.value = GetItem_Int(hashValue, "id");
        s_Data.limitArenaGrade.value = GetItem_Int(hashValue, "limit_arena_grade");

        s_Data.targetMode.value = GetItem_Enum<E_TARGET_MODE>(hashValue, "target_mode");
        s_Data.targetType.value = GetItem_Enum<E_TARGET_TYPE>(hashValue, "target_type");
        // The array has two slots and is created fresh for each row, so rows never share it.
        s_Data.targetCount = new GCryptValue<int>[MAX_TARGET];

        s_Data.rewardType.value = GetItem_Enum<NetBase.E_ITEM>(hashValue, "reward_type");
        s_Data.rewardValue.value = GetItem_Int(hashValue, "reward_value");
        s_Data.rewardIcon.value = GetItem_Str(hashValue, "reward_icon");
        s_Data.rewardAmount.value = GetItem_Int(hashValue, "reward_amount");
        s_Data.textID.value = GetItem_Str(hashValue, "text_id");

        for (int i = 0; i < s_Data.targetCount.Length; ++i)
        {
            // The column name has no underscore before the number: i = 0 reads target_count1, and
            // i = 1 reads target_count2.
            s_Data.targetCount[i].value = GetItem_Int(hashValue, "target_count" + (i + 1).ToString());
        }

        // Dictionary.Add throws if two rows share the same id.
        m_hashList.Add(s_Data.id.value, s_Data);
    }

    /// <summary>
    /// id에 해당하는 정보 반환.
    /// </summary>
    /// <param name="id">검색할 id.</param>
    /// <returns>찾은 정보.</returns>
    public S_Data GetData(int id)
    {
        S_Data s_Data;
        if (m_hashList.TryGetValue(id, out s_Data) == true)
        {
            return s_Data;
        }
            
        // A missing id returns the default struct, whose targetCount array is null.
        return default(S_Data);
    }

    /// <summary>
    /// arenaGrade에 해당하는 리스트 정보 반환.
    /// </summary>
    /// <param name="arenaGrade">검색할 아레나 그레이드.</param>
    /// <returns>찾은 정보 리스트.</returns>
    public List<int> GetDataArena(int arenaGrade)
    {
        List<int> listRank = new List<int>();
            
        foreach (var pair in m_hashList)
        {
            // The check is inclusive. With grade 3, quests whose limit is 1, 2 or 3 qualify, and
            // one with limit 4 does not. Keys are added in dictionary enumeration order.
            if (arenaGrade >= pair.Value.limitArenaGrade.value)
            {
                listRank.Add(pair.Key);
            }
        }

        return listRank;
    }

    /// <summary>
    /// arenaGrade에 해당하는 퀘스트 중 하나를 랜덤으로 반환.
    /// </summary>
    /// <param name="arenaGrade">검색할 아레나 그레이드.</param>
    /// <param name="targetID">퀘스트 대상 ID.</param>
    /// <returns>찾은 퀘스트 id.</returns>
    public int GetDataRandom(int arenaGrade, out int targetID)
    {
        List<int> listGradeKey = GetDataArena(arenaGrade);

        // When no quest is open at this grade, both the returned id and targetID are 0.
        if (listGradeKey.Count == 0)
        {
            targetID = 0;
            return 0;
        }

        // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to Count
        // - 1.
        int random = Random.Range(0, listGradeKey.Count);
        S_Data rankData = GetData(listGradeKey[random]);

        List<int> listTargetKey = new List<int>();

        switch (rankData.targetType.value)
        {
            case E_TARGET_TYPE.UseWeaponSkill:

                foreach (var pair in SACSVManager.Inst.weapon.hashList)
                {
                    // Only weapons at level 1 or higher become candidates, and the candidate ids
                    // are the weapon table's keys.
                    if (GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(pair.Key) >= 1)
                    {
                        listTargetKey.Add(pair.Key);
                    }
                }

                targetID = listTargetKey[Random.Range(0, listTargetKey.Count)];
                break;
            case E_TARGET_TYPE.UseCharSkill:

                foreach (var pair in SACSVManager.Inst.character.hashList)
                {
                    if (GSingletonMono<SAUserManager>.Inst.GetCharLevel(pair.Key) >= 1)
                    {
                        listTargetKey.Add(pair.Key);
                    }
                }

                targetID = listTargetKey[Random.Range(0, listTargetKey.Count)];
                break;
            // All other target types need no specific weapon or character, so targetID is set to
            // 0.
            default:
                targetID = 0;
                break;
        }

        // Returns the id stored in the chosen row, which matches the key the row was picked by.
        return rankData.id.value;
    }
    #endregion
    #region 구조체
    /// <summary>
    /// 테이블 정보.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int> id;                 // 퀘스트 ID
        public GCryptValue<int> limitArenaGrade;    // 아레나 제한 랭크

        public GCryptValue<E_TARGET_MODE> targetMode; // 타겟_모드
        public GCryptValue<E_TARGET_TYPE> targetType; // 타겟_종류
        public GCryptValue<int>[] targetCount;        // 타겟_횟수

        public GCryptValue<NetBase.E_ITEM> rewardType; // 보상 종류
        public GCryptValue<int> rewardValue;           // 보상 값
        public GCryptValue<string> rewardIcon;         // 보상 아이콘
        public GCryptValue<int> rewardAmount;          // 보상 수량

        public GCryptValue<string> textID; // 텍스트 ID
    }
    #endregion
}
