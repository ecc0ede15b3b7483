/*
 * Loads per-level skill rows into a table keyed by skill id. The constructor registers OnCallback
 * with the base parser, and each call turns one dictionary of column values into an S_Data and
 * stores it at its level in that id's list. GetData reads from the same table. Release clears the
 * table after the base release, so later lookups behave as for unknown ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVSkillLevel : GCSVParser
{
    /// <summary>
    /// Number of numbered damage and heal columns read per row, from damage_1 to damage_3 and
    /// heal_1 to heal_3.
    /// </summary>
    private const int MAX_VALUE_COUNT = 3;

    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<int>                 level;
        public GCryptValue<int>[]               damage;
        public GCryptValue<int>[]               heal;
        public GCryptValue<int>                 bulletID;
        public GCryptValue<int>                 summonID;
        public GCryptValue<int>                 summonDamage;
        public GCryptValue<int>                 buffID;
        public GCryptValue<int>                 extBuffID;
    };

    /// <summary>
    /// Each list is indexed directly by level number; for id 7 with rows for levels 1 and 2 the
    /// list is [placeholder, level 1, level 2].
    /// </summary>
    private Dictionary<int, List<S_Data>>   m_hashList;

    public SACSVSkillLevel()
    {
        m_hashList = new Dictionary<int, List<S_Data>>();
        SetCallback(OnCallback);
    }
    ~SACSVSkillLevel() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value                   = GetItem_Int(hashValue, "id");
        data.level.value                = GetItem_Int(hashValue, "level");
        data.damage                     = new GCryptValue<int>[MAX_VALUE_COUNT];
        data.heal                       = new GCryptValue<int>[MAX_VALUE_COUNT];
        for(int i = 0 ; i < MAX_VALUE_COUNT ; ++i)
        {
            string      valueIndexString = (i + 1).ToString();
            data.damage[i].value        = GetItem_Int(hashValue, "damage_" + valueIndexString);
            data.heal[i].value          = GetItem_Int(hashValue, "heal_" + valueIndexString);
        }
        data.bulletID.value             = GetItem_Int(hashValue, "bullet_id");
        data.summonID.value             = GetItem_Int(hashValue, "summon_id");
        data.summonDamage.value         = GetItem_Int(hashValue, "summon_damage");
        data.buffID.value               = GetItem_Int(hashValue, "buff_id");
        data.extBuffID.value            = GetItem_Int(hashValue, "ext_buff_id");

        List<S_Data> list = null;
        if(m_hashList.TryGetValue(data.id.value, out list) == false)
        {
            list = new List<S_Data>();
            m_hashList.Add(data.id.value, list);
        }

        // Pads the list with default structs up to the row's level so the row can be stored at
        // index level. A row at level 3 arriving first leaves indices 0 to 2 as placeholders whose
        // damage and heal arrays stay null until their own rows arrive. A later row with the same
        // id and level overwrites the earlier one. A negative level skips the loop and makes the
        // index assignment throw.
        while(list.Count <= data.level.value)
        {
            list.Add(new S_Data());
        }
        list[data.level.value] = data;
    }

    public S_Data GetData(int id, int level)
    {
        List<S_Data>     retData = null;
        if(m_hashList.TryGetValue(id, out retData) == true)
        {
            // Levels above the highest stored index are clamped down to it, so GetData(id, 9) on a
            // list of length 3 returns index 2; a negative level is not clamped and throws.
            level = Mathf.Min(level, retData.Count - 1);

            return retData[level];
        }

        // Unknown ids give a default S_Data whose damage and heal arrays are null.
        return new S_Data();
    }

    public bool IsValidData(int id)
    {
        return m_hashList.ContainsKey(id);
    }
}
