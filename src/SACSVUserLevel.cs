/*
 * Loads user level rows keyed by level number and converts accumulated experience into a level.
 * OnCallback, registered in the constructor, stores each row and raises maxLevel to the highest
 * level seen. GetLevel then walks levels from a start level up to maxLevel through GetData,
 * comparing each row's totalExp. Release clears the rows but does not reset m_cvMaxLevel.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVUserLevel : GCSVParser
{
    public struct S_Data
    {
        public GCryptValue<int>                 level;
        public GCryptValue<int>                 needExp;
        public GCryptValue<int>                 totalExp;
        public GCryptValue<int>                 boxGoldInc;
        public GCryptValue<int>                 boxWeaponInc;
        public GCryptValue<int>                 boxCharInc;
        public GCryptValue<int>                 boxOpenDesc;
        public GCryptValue<int>                 towerHPInc;
        public GCryptValue<int>                 defenceHPInc;
        public GCryptValue<int>                 defenceAtkInc;
        public GCryptValue<int>                 cannonAtkInc;
    };

    private Dictionary<int, S_Data>       m_hashList;
    public  Dictionary<int, S_Data>       hashList { get { return m_hashList; } }

    /// <summary>
    /// Running maximum of loaded levels, updated in OnCallback; GetLevel uses it as the upper bound
    /// of its scan.
    /// </summary>
    private GCryptValue<int>                    m_cvMaxLevel;
    public  int                                 maxLevel { get { return m_cvMaxLevel.value; } set { m_cvMaxLevel.value = value; } }

    public SACSVUserLevel()
    {
        m_hashList = new Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }
    ~SACSVUserLevel() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data                            = new S_Data();
        data.level.value                = GetItem_Int(hashValue, "level");
        data.needExp.value              = GetItem_Int(hashValue, "need_exp");
        data.totalExp.value             = GetItem_Int(hashValue, "total_exp");
        data.boxGoldInc.value           = GetItem_Int(hashValue, "box_gold_inc");
        data.boxWeaponInc.value         = GetItem_Int(hashValue, "box_weapon_inc");
        data.boxCharInc.value           = GetItem_Int(hashValue, "box_char_inc");
        data.boxOpenDesc.value          = GetItem_Int(hashValue, "box_open_desc");
        data.towerHPInc.value           = GetItem_Int(hashValue, "tower_hp_inc");
        data.defenceHPInc.value         = GetItem_Int(hashValue, "defence_hp_inc");
        data.defenceAtkInc.value        = GetItem_Int(hashValue, "defence_atk_inc");
        data.cannonAtkInc.value         = GetItem_Int(hashValue, "cannon_atk_inc");

        // Rows can arrive in any level order, since this keeps the largest level seen so far.
        maxLevel = Mathf.Max(maxLevel, data.level.value);

        // A repeated level makes Dictionary.Add throw ArgumentException.
        m_hashList.Add(data.level.value, data);
    }

    public S_Data   GetData(int level)
    {
        S_Data      retData;
        if(m_hashList.TryGetValue(level, out retData) == true)
        {
            return retData;
        }

        return new S_Data();
    }

    public int  GetLevel(int totalExp)
    {
        return GetLevel(1, totalExp);
    }

    /// <summary>
    /// Returns one less than the first level, counting up from nowLevel, whose totalExp exceeds the
    /// given total. With rows for level 1 at 0, level 2 at 100 and level 3 at 250, GetLevel(1, 120)
    /// passes levels 1 and 2. It stops at 3 because 250 &gt; 120 and returns 2.
    /// </summary>
    public int  GetLevel(int nowLevel, int totalExp)
    {
        // A total of exactly 0 returns level 1 without any lookup, whatever nowLevel is.
        if (totalExp == 0)
            return 1;

        // Start levels below 1 are raised to 1. If nowLevel's own row already exceeds totalExp,
        // the result is nowLevel - 1; GetLevel(3, 120) returns 2 with the rows above.
        nowLevel    = Mathf.Max(nowLevel, 1);

        for(int i = nowLevel ; i <= maxLevel ; ++i)
        {
            S_Data      data    = GetData(i);
            if(data.totalExp.value > totalExp)
            {
                return (i - 1);
            }
        }

        // A value at or beyond every row's totalExp gives maxLevel.
        return maxLevel;
    }

    public bool IsValidData(int id)
    {
        return m_hashList.ContainsKey(id);
    }
}
