/*
 * Loads item box rows by id, each with up to ten item ids and their weights, and turns the weights
 * into shares of 10000 as the row is read. GetData returns the struct, or a default one when the
 * id is unknown.
 */
using System.Collections.Generic;

public class SACSVInGameItemBox : GCSVParser
{
	/// <summary>
	/// Number of item slots read per row, from columns item_id_1 to item_id_10 and item_rate_1 to
	/// item_rate_10.
	/// </summary>
	private const int MAX_ITEM = 10;

	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<string>	prefab;
		public GCryptValue<float>	size;
		public GCryptValue<int>		hp;
		public GCryptValue<int>[]	itemID;
		public GCryptValue<int>[]	itemRate;
		public GCryptValue<int>[]	itemRateCount;
		public GCryptValue<string>	destroySound;
	}

	private Dictionary< int, S_Data >	m_hashList;
	public Dictionary<int, S_Data>		hashList { get { return m_hashList; } }
    public SACSVInGameItemBox()
    {
        m_hashList	= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVInGameItemBox()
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
		data.hp.value				= GetItem_Int(hashValue, "hp");
		data.itemID					= new GCryptValue<int>[ MAX_ITEM ];
		data.itemRate				= new GCryptValue<int>[ MAX_ITEM ];
		data.itemRateCount			= new GCryptValue<int>[ MAX_ITEM ];
		int	iAllRate				= 0;
		for( int i = 0; i < MAX_ITEM; i++ )
		{
			string	strIndex		= (i+1).ToString();
			data.itemID[ i ].value	= GetItem_Int( hashValue, "item_id_" + strIndex );
			data.itemRateCount[ i ].value = GetItem_Int( hashValue, "item_rate_" + strIndex );

			iAllRate				+= data.itemRateCount[ i ].value;
		}
		for( int i = 0; i < data.itemRate.Length; i++ )
		{
			// Integer share out of 10000. Weights of 1, 1 and 1 with the rest 0 give 3333 each, so
			// shares can sum to less than 10000. All-zero weights give 0 everywhere, and a weight
			// above 214748 overflows the product.
			data.itemRate[ i ].value = iAllRate != 0 ? data.itemRateCount[ i ].value * 10000 / iAllRate : 0;
		}
		data.destroySound.value		= GetItem_Str(hashValue, "itembox_sound");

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
