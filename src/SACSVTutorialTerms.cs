/*
 * Maps tutorial term ids to an E_TYPE and a skipSeq value, one record per id. OnCallback,
 * registered in the constructor, reads a row and adds it under its id. GetData reads it back, and
 * Release clears the table.
 */
using System.Collections.Generic;

public class SACSVTutorialTerms : GCSVParser
{
    /// <summary>
    /// Members are numbered implicitly from 0, so None is 0 and Total is 13.
    /// </summary>
    public enum E_TYPE : int
    {
        None,
        Lobby,
        BattleSchool,
        UserInfo,
        ArenaGrade,
        CharMenu,
        CostumeMenu,
        WeaponMenu,
        Shop,
        ModeSelect,
        TeamMake,
        CharLevelUp,
        WeaponLevelUp,
        Total,
    };

    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<E_TYPE>              type;
        public GCryptValue<int>                 skipSeq;
    };

    private Dictionary<int, S_Data>       m_hashList;
    public  Dictionary<int, S_Data>       hashList    { get { return m_hashList; } }

    public SACSVTutorialTerms()
    {
        m_hashList = new Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }
    ~SACSVTutorialTerms() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value = GetItem_Int(hashValue, "id");
        data.type.value = GetItem_Enum<E_TYPE>(hashValue, "type");
        data.skipSeq.value = GetItem_Int(hashValue, "skip_seq");

        // Dictionary.Add throws ArgumentException if an id appears in two rows.
        m_hashList.Add(data.id.value, data);
    }

    public S_Data GetData(int id)
    {
        S_Data      retData;
        if (m_hashList.TryGetValue(id, out retData) == true)
        {
            return retData;
        }

        // Unknown ids give a default S_Data rather than an error.
        return new S_Data();
    }
}
