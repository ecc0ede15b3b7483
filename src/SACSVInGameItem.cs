/*
 * Loads in-game item rows by id, each with stats, buff ids, display strings and a small set of
 * random weapon-change buffs. OnCallback, registered in the constructor, turns a row into an
 * S_Data and adds it. GetData returns the struct by value, or a default one for an unknown id.
 */
using System.Collections.Generic;

public class SACSVInGameItem : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<string>	prefab;
		public GCryptValue<float>	size;
		public GCryptValue<float>	hp;
		public GCryptValue<int>		mp;
		public GCryptValue<int>		sp;
		public GCryptValue<int>		buffID;
		public GCryptValue<int>		buffIDEnemy;
		public GCryptValue<string>	name;
		public GCryptValue<float>	regenSpeed;
		public GCryptValue<bool>	weaponChange;
		/// <summary>
		/// Two entries read from the columns buff_id1 and buff_id2, separate from the buff_id
		/// column stored in buffID.
		/// </summary>
		public GCryptValue<int>[]	weaponChangeRandomBuffID;
		/// <summary>
		/// Three entries: indices 0 and 1 come from buff_rate1 and buff_rate2, and index 2 comes
		/// from weapon_change_rate.
		/// </summary>
		public GCryptValue<int>[]	weaponChangeRandomRate;
		public GCryptValue<string>	icon;
		public GCryptValue<string>	desc;
		public GCryptValue<string>	sound;
    }

	private Dictionary< int, S_Data >	m_hashList;
	public Dictionary<int, S_Data>		hashList { get { return m_hashList; } }

    public SACSVInGameItem()
    {
        m_hashList	= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVInGameItem()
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
		data						= new S_Data();

        data.id.value				= GetItem_Int(hashValue, "id");
        data.prefab.value			= GetItem_Str(hashValue, "prefab");
        data.size.value				= GetItem_Float(hashValue, "size");
        data.hp.value				= GetItem_Float(hashValue, "hp");
        data.mp.value				= GetItem_Int(hashValue, "mp");
        data.sp.value				= GetItem_Int(hashValue, "sp");
        data.buffID.value			= GetItem_Int(hashValue, "buff_id");
        data.buffIDEnemy.value		= GetItem_Int(hashValue, "buff_id_enemy");
        data.name.value				= GetItem_Str(hashValue, "name");
        data.regenSpeed.value		= GetItem_Float(hashValue, "regen_speed");
        data.weaponChange.value		= GetItem_Bool(hashValue, "weapon_change");
		data.weaponChangeRandomBuffID	= new GCryptValue<int>[ 2 ];
		data.weaponChangeRandomRate	= new GCryptValue<int>[ 3 ];
		// Fills the first two slots of both arrays from suffixed columns. The rate array's third
		// slot is set after the loop from its own column.
		for( int i = 0; i < 2; i++ )
		{
			string	strIndex	= (i+1).ToString();
			data.weaponChangeRandomBuffID[ i ].value = GetItem_Int(hashValue, "buff_id" + strIndex );
			data.weaponChangeRandomRate[ i ].value = GetItem_Int(hashValue, "buff_rate" + strIndex );
		}
		data.weaponChangeRandomRate[ 2 ].value = GetItem_Int(hashValue, "weapon_change_rate" );
        data.icon.value				= GetItem_Str(hashValue, "icon");
        data.desc.value				= GetItem_Str(hashValue, "desc");
        data.sound.value			= GetItem_Str(hashValue, "sound");

		// Add throws on a repeated id. The struct holds array references, so copies returned by
		// GetData share these arrays with the stored row.
		m_hashList.Add( data.id.value, data );
    }

	public S_Data	GetData(int id)
	{
		S_Data	data;
		if(m_hashList.TryGetValue(id, out data))
			return data;

		return	default(S_Data);
	}
}
