/*
 * Groups unlock rows by arena grade. Each parsed row becomes an S_Data holding its unlock type and
 * id, and rows that share a grade are appended to one list in file order. GetData returns that
 * stored list, or null for a grade with no rows.
 */
using System.Collections.Generic;

using UnityEngine;

public class SACSVArenaUnlock : GCSVParser {

    public SACSVArenaUnlock() {
        m_hashList = new Dictionary<int, List<S_Data>>();

        SetCallback(OnCallback);
    }

    public Dictionary<int, List<S_Data>> hashList {
        get { return m_hashList; }
    }


    /// <summary>
    /// Character is 1, Costume 2, Weapon 3, and Total 4 marks the end of the range.
    /// </summary>
    public enum E_TYPE : int {
        Character = 1,
        Costume,
        Weapon,
        Total,
    }

    #region SADataType
    public struct S_Data {
        public GCryptValue<int> arenaGrade;
        public GCryptValue<E_TYPE> unlockType;
        public GCryptValue<int> unlockID;
    }

    #endregion
    #region variable

    private Dictionary<int, List<S_Data>> m_hashList;

    #endregion

    ~SACSVArenaUnlock() {
        Release();
    }

    #region public-method

    public override void Release() {
        base.Release();
        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue) {
        S_Data data = new S_Data();

        data.arenaGrade.value = GetItem_Int(hashValue, "arena_grade");
        data.unlockType.value = GetItem_Enum<E_TYPE>(hashValue, "unlock_type");
        data.unlockID.value = GetItem_Int(hashValue, "unlock_id");

        List<S_Data> listData = null;
        // The first row seen for a grade creates and registers its list; later rows reuse it.
        if(false == m_hashList.TryGetValue(data.arenaGrade.value, out listData)) {
            listData = new List<S_Data>();
            m_hashList.Add(data.arenaGrade.value, listData);
        }
        listData.Add(data);
    }

    /// <summary>
    /// The returned list is the stored one, so a caller that changes it changes the table.
    /// </summary>
    public List<S_Data> GetData(int arenaGrade) {
        List<S_Data> list = null;
        if(m_hashList.TryGetValue(arenaGrade, out list)) {
            return list;
        }

        return null;
    }

    #endregion
}
