/*
 * Groups tutorial step rows by tutorial id, keeping each id's rows in a list in the order they
 * arrive. OnCallback, registered in the constructor, reads one row into S_Data and appends it
 * under its id. GetData and hashList hand out those lists, and Release clears the table.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVTutorial : GCSVParser
{
    /// <summary>
    /// Number of function id columns read per row, named function_id1 to function_id10 with no
    /// separator before the digit.
    /// </summary>
    private const int   MAX_FUNCTION_COUNT  = 10;

    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<int>                 seq;
        public GCryptValue<float>               delay;
        public GCryptValue<int>[]               funcId;
        public GCryptValue<SAActon.E_TYPE>      targetType;
        public GCryptValue<int>                 targetID;
        public GCryptValue<int>                 targetCount;

        public GCryptValue<string>              progressText;
        public GCryptValue<int>                 seqSkip;
        public GCryptValue<float>               skipDelay;
    };

    /// <summary>
    /// Lists are not sorted by seq; a row's position is its arrival order, so step order depends on
    /// the order of rows in the table.
    /// </summary>
    private Dictionary<int, List<S_Data>>       m_hashList;
    public  Dictionary<int, List<S_Data>>       hashList    { get { return m_hashList; } }

    public SACSVTutorial()
    {
        m_hashList = new Dictionary<int, List<S_Data>>();
        SetCallback(OnCallback);
    }
    ~SACSVTutorial() { Release(); }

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
        data.seq.value              = GetItem_Int(hashValue, "seq");
        data.delay.value            = GetItem_Float(hashValue, "delay");
        data.funcId                 = new GCryptValue<int>[MAX_FUNCTION_COUNT];
        for(int i = 0 ; i < data.funcId.Length ; ++i)
        {
            data.funcId[i].value    = GetItem_Int(hashValue, "function_id" + (i + 1).ToString());
        }
        data.targetType.value       = GetItem_Enum<SAActon.E_TYPE>(hashValue, "target_type");
        data.targetID.value         = GetItem_Int(hashValue, "target_id");
        data.targetCount.value      = GetItem_Int(hashValue, "target_count");

        data.progressText.value     = GetItem_Str(hashValue, "progress_text");
        data.seqSkip.value          = GetItem_Int(hashValue, "seq_skip");
        data.skipDelay.value        = GetItem_Int(hashValue, "skip_delay");

        List<S_Data>    list = null;
        if (m_hashList.TryGetValue(data.id.value, out list) == false)
        {
            list = new List<S_Data>();
            m_hashList.Add(data.id.value, list);
        }
        // Appending means two rows with the same id and seq are both kept, unlike the tables that
        // use Dictionary.Add.
        list.Add(data);
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter the table; an unknown id
    /// returns null, which callers must check.
    /// </summary>
    public List<S_Data>   GetData(int id)
    {
        List<S_Data>    retVal          = null;
        if(m_hashList.TryGetValue(id, out retVal) == true)
        {
            return retVal;
        }
        return null;
    }
}
