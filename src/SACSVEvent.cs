/*
 * Loads event rows and keeps one per event group, parsing the group and reward type columns into
 * the two enums. OnCallback stores each row's fields as read. GetData hands back the stored object
 * for a group, or null when none was loaded.
 */
using System.Collections.Generic;

public class SACSVEvent : GCSVParser
{
	/// <summary>
	/// Values are set explicitly and start at 1, so the default value 0 matches none of the named
	/// members.
	/// </summary>
	public enum E_TYPE
	{
		Gold			= 1,
		Cash			= 2,
		CharPiece		= 3,
		CostumePiece	= 4,
		WeaponPiece		= 5,
		Box				= 6,
		StorePiece		= 7,

		Total			= 8,
	}

	public enum E_GROUP
	{
		Visit			= 1,
		Inspect			= 2,
		Message			= 3,

		Announce		= 101,

		BattleSchool	= 201,
		TeamBattle		= 202,

		Total			= 203,
	}

	/// <summary>
	/// A class rather than a struct, so GetData returns the stored instance and changes made
	/// through it persist in the table.
	/// </summary>
	public class S_Data
	{
		public GCryptValue<E_GROUP>		group;
		public GCryptValue<int>			index;
		public GCryptValue<string>		begin;
		public GCryptValue<string>		end;
		public GCryptValue<int>			mailID;				//!< 우편함 보상
		public GCryptValue<E_TYPE>		itemType;			//!< 아이템 타입
		public GCryptValue<int>			itemValue;			//!< 아이템 항목
		public GCryptValue<int>			itemAmount;			//!< 아이템 수량
		public GCryptValue<int>			value;				//!< 이벤트 세부항목
		public GCryptValue<string>		url;				//!< 공지 - 웹으로 바로가기 URL
		public GCryptValue<string>		textID;				//!< 공지 - 텍스트ID (현재 StringID)

		public S_Data()
		{

		}
	}

	private Dictionary< E_GROUP, S_Data >	m_hashValue;

    public SACSVEvent()
    {
        m_hashValue		= new Dictionary< E_GROUP, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVEvent()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();
		m_hashValue.Clear();
    }

	public void OnCallback(Dictionary< string, string > hashValue)
    {
		S_Data	data			= new S_Data();

        data.group.value		= GetItem_Enum<E_GROUP>(hashValue, "group");
        data.index.value		= GetItem_Int(hashValue, "index");
        data.begin.value		= GetItem_Str(hashValue, "begin");
        data.end.value			= GetItem_Str(hashValue, "end");
        data.mailID.value		= GetItem_Int(hashValue, "mail_id");
        data.itemType.value		= GetItem_Enum<E_TYPE>(hashValue, "item_type");
        data.itemValue.value	= GetItem_Int(hashValue, "item_value");
        data.itemAmount.value	= GetItem_Int(hashValue, "item_amount");
        data.value.value		= GetItem_Int(hashValue, "value");
        data.url.value			= GetItem_Str(hashValue, "url");
        data.textID.value		= GetItem_Str(hashValue, "text_id");

		// Only the first row of a group is kept. Later rows with the same group are parsed and
		// then dropped without error, unlike the id tables elsewhere here, which throw on repeats.
		if(!m_hashValue.ContainsKey(data.group.value ))
			m_hashValue.Add(data.group.value, data );
    }

	public S_Data	GetData(E_GROUP group)
	{
		S_Data	data	= null;
		if(m_hashValue.TryGetValue(group, out data))
			return	data;

		return	null;
	}
}
