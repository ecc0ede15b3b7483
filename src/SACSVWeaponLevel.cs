/*
 * Loads weapon upgrade rows into lists indexed by level number under each weapon id. OnCallback,
 * registered in the constructor, pads a list with default entries so each row lands at its level
 * index. GetData clamps to the last index, GetMaxLevel reports that index, and Release clears
 * everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVWeaponLevel : GCSVParser
{
    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<int>                 level;
        public GCryptValue<int>                 pieceAmount;
        public GCryptValue<int>                 goldCost;
        public GCryptValue<int>                 normalSkillLevel;
        public GCryptValue<int>                 chargeSkillLevel;
        public GCryptValue<int>                 skillLevel;
        public GCryptValue<int>                 getUserExp;
    };

    private Dictionary<int, List<S_Data>>   m_hashList;

    public SACSVWeaponLevel()
    {
        m_hashList = new Dictionary<int, List<S_Data>>();
        SetCallback(OnCallback);
    }
    ~SACSVWeaponLevel() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value               = GetItem_Int(hashValue, "id");
        data.level.value            = GetItem_Int(hashValue, "level");
        data.pieceAmount.value      = GetItem_Int(hashValue, "piece_amount");
        data.goldCost.value         = GetItem_Int(hashValue, "gold_cost");
        data.normalSkillLevel.value = GetItem_Int(hashValue, "normal_skill_level");
        data.chargeSkillLevel.value = GetItem_Int(hashValue, "charge_skill_level");
        data.skillLevel.value       = GetItem_Int(hashValue, "skill_level");
        data.getUserExp.value       = GetItem_Int(hashValue, "get_user_exp");

        List<S_Data> list = null;
        if(m_hashList.TryGetValue(data.id.value, out list) == false)
        {
            list = new List<S_Data>();
            m_hashList.Add(data.id.value, list);
        }

        // Rows for levels 1 to 5 give a list of 6 with index 0 as a default placeholder. A
        // repeated id and level overwrites the earlier row, and a negative level makes the
        // assignment throw.
        while (list.Count <= data.level.value)
        {
            list.Add(new S_Data());
        }
        list[data.level.value] = data;
    }

    public S_Data   GetData(int id, int level)
    {
        List<S_Data>    retData = null;
        if(m_hashList.TryGetValue(id, out retData) == true)
        {
            // A level above the list is clamped to Count - 1, so asking for 8 with levels up to 5
            // returns level 5; negative levels are not clamped.
            level = Mathf.Min(level, retData.Count - 1);

            return retData[level];
        }

        return new S_Data();
    }

    /// <summary>
    /// Returns Count - 1, the highest level index stored, so levels 1 to 5 give 5 and placeholder
    /// gaps below it count as present; an unknown id gives 0.
    /// </summary>
    public int      GetMaxLevel(int id)
    {
        List<S_Data>    retData = null;
        if (m_hashList.TryGetValue(id, out retData) == true)
        {
            return retData.Count - 1;
        }

        return 0;
    }

    public bool IsValidData(int id)
    {
        return m_hashList.ContainsKey(id);
    }
}
