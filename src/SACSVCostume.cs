/*
 * Builds two lookups from costume rows as the base parser passes each one to OnCallback, which the
 * constructor registers with SetCallback. One lookup maps costume id to its record. The other maps
 * each character id to the ids of its costumes, in the order the rows arrive. GetData and
 * IsValidData read the id table, and GetDataList reads the per-character lists.
 */
using System.Collections.Generic;

public class SACSVCostume : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<int>		charID;
		public GCryptValue<string>	name;
		public GCryptValue<string>	desc;
		public GCryptValue<string>	prefab;
		public GCryptValue<string>	icon;
		public GCryptValue<int>		targetItemID;
		public GCryptValue<string>	select_sound;
        public GCryptValue<int>     costumeGroup;
	}

	private Dictionary< int, S_Data >		m_hashList;
	/// <summary>
	/// Character id to costume ids. A character appears here only after at least one of its rows
	/// has been read.
	/// </summary>
	private Dictionary<int, List<int>>		m_hashCharList;
	public Dictionary<int, S_Data>			hashList { get { return m_hashList; } }

    public SACSVCostume()
    {
        m_hashList		= new Dictionary< int, S_Data>();
		m_hashCharList	= new Dictionary<int, List<int>>();
        SetCallback(OnCallback, null);
    }

	~SACSVCostume()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();
		m_hashList.Clear();
    }

	public void OnCallback(Dictionary< string, string > hashValue)
    {
		S_Data	data;
		data					= new S_Data();

        data.id.value			= GetItem_Int(hashValue, "id");
        data.charID.value		= GetItem_Int(hashValue, "char_id");
        data.name.value			= GetItem_Str(hashValue, "name");
        data.desc.value			= GetItem_Str(hashValue, "desc");
        data.prefab.value		= GetItem_Str(hashValue, "prefab");
        data.icon.value			= GetItem_Str(hashValue, "Icon");
        data.targetItemID.value	= GetItem_Int(hashValue, "target_item_id");
        data.select_sound.value = GetItem_Str(hashValue, "select_sound");
        data.costumeGroup.value = GetItem_Int(hashValue, "costume_group");

		// Add throws on a repeated id, so costume ids must be unique. The throw happens before the
		// character list is touched.
		m_hashList.Add( data.id.value, data );

		List<int>		list	= null;
		if(!m_hashCharList.TryGetValue(data.charID.value, out list))
		{
			list				= new List<int>();
			m_hashCharList.Add(data.charID.value, list);
		}
		list.Add(data.id.value);
    }

	public S_Data	GetData(int id)
	{
		S_Data	data;
		if(m_hashList.TryGetValue(id, out data))
			return data;

		return	default(S_Data);
	}

	/// <summary>
	/// Returns the stored list itself, so changes made by the caller alter the index. An unknown
	/// character gets a new empty list instead.
	/// </summary>
	public List<int> GetDataList(int charID)
	{
		List<int>	list	= null;
		if(m_hashCharList.TryGetValue(charID, out list))
			return list;

		return	new List<int>();
	}

	public bool IsValidData(int id)
	{
		return	m_hashList.ContainsKey(id);
	}
}
