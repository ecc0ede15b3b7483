/*
 * Keeps emoticon rows by id, filled by OnCallback after the constructor registers it with
 * SetCallback. GetData returns a default struct for an unknown id.
 */
using System.Collections.Generic;

public class SACSVEmoticon : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>			id;
		public GCryptValue<string>		text;
		public GCryptValue<string>		icon;
		public GCryptValue<string>		aniTrigger;
	}

	private Dictionary< int, S_Data >		m_hashList;
	/// <summary>
	/// Exposes the live dictionary, not a copy, so callers see and can change the loaded rows.
	/// </summary>
	public Dictionary<int, S_Data>			hashList { get { return m_hashList; } }

    public SACSVEmoticon()
    {
        m_hashList	= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVEmoticon()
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
        data.text.value			= GetItem_Str(hashValue, "text");
        data.icon.value			= GetItem_Str(hashValue, "icon");
        data.aniTrigger.value	= GetItem_Str(hashValue, "ani_trigger");

		// A repeated id makes Add throw, so ids must be unique within the table.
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
