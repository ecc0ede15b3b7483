using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Actor_ai.csv 테이블 파서.
/// AI 정보.
/// </summary>
public class SACSVMonster : GCSVParser
{
    #region 선언
    // 변수 ────────────────────────────────────────
    private Dictionary<int, S_Data> m_hashList;

    public enum E_TYPE
    {
        Normal = 1,
        Total,
    }
    #endregion

    #region LifeCycle
    /// <summary>
    /// 생성자.
    /// </summary>
    public SACSVMonster()
    {
        // Rows are keyed by id; one row per id.
        m_hashList = new Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }

    /// <summary>
    /// 소멸자.
    /// </summary>
    ~SACSVMonster()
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
        s_Data.prefab.value = GetItem_Str(hashValue, "prefab");
        // Type column must parse as E_TYPE; only Normal (1) is defined.
        s_Data.type.value = GetItem_Enum<E_TYPE>(hashValue, "type");

        s_Data.movementSpeed.value = GetItem_Float(hashValue, "movement_speed");
        s_Data.hp.value = GetItem_Int(hashValue, "hp");
        s_Data.attack.value = GetItem_Int(hashValue, "attack");
        s_Data.bulletID.value = GetItem_Int(hashValue, "bullet_id");
        // The size column is parsed as a float, so fractional sizes in the file are kept.
        s_Data.size.value = GetItem_Float(hashValue, "size");

        // A repeated id throws on Add during load.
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

        // An unknown id returns a zeroed struct, so hp, attack and size read as 0 and prefab as
        // null.
        return default(S_Data);
    }
    #endregion
    #region 구조체
    /// <summary>
    /// 테이블 정보.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int> id;
        public GCryptValue<string> prefab;
        public GCryptValue<E_TYPE> type;

        public GCryptValue<float> movementSpeed;        // 기본 이동 속도
        public GCryptValue<int> hp;                     // 체력
        public GCryptValue<int> attack;                 // 공격력
        public GCryptValue<int> bulletID;               // 원거리 공격 총알 ID
        public GCryptValue<float> size;                 // 스케일
    }
    #endregion
}
