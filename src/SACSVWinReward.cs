/*
 * Maps an arena grade to a gold reward read from the arena_grade and reward_gold columns, filled
 * by OnCallback and read by GetData.
 */
using System.Collections.Generic;

public class SACSVWinReward : GCSVParser
{
    private Dictionary<int, GCryptValue<int>>   m_hashList;

    public SACSVWinReward()
    {
        m_hashList  = new Dictionary<int, GCryptValue<int>>();
        SetCallback(OnCallback);
    }
    ~SACSVWinReward() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        int     grade   = GetItem_Int(hashValue, "arena_grade");
        int     reward  = GetItem_Int(hashValue, "reward_gold");

        // A grade listed twice makes Dictionary.Add throw ArgumentException.
        m_hashList.Add(grade, new GCryptValue<int>(reward));
    }

    public int      GetData(int arenaGrade)
    {
        GCryptValue<int>    retVal;
        if(m_hashList.TryGetValue(arenaGrade, out retVal) == true)
        {
            return retVal.value;
        }

        // Grades without a row give 0 gold.
        return 0;
    }
}
