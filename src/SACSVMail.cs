/*
 * Loads mail templates by id, each with a title, body and duration. GetData returns a default
 * struct for an unknown id.
 */
using System.Collections.Generic;

public class SACSVMail : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<string>	title;
		public GCryptValue<string>	body;
		public GCryptValue<float>	duration;						//!< 지속기간.	0은 영구.
	};

	private Dictionary< int, S_Data >	m_hashList;
	/// <summary>
	/// The live dictionary, so callers see rows as they load.
	/// </summary>
	public Dictionary<int, S_Data>		hashList { get { return m_hashList; } }

    public SACSVMail()
    {
        m_hashList			= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVMail()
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
		S_Data	data				= new S_Data();

        data.id.value				= GetItem_Int(hashValue, "id");
        data.title.value			= GetItem_Str(hashValue, "title");
        data.body.value				= GetItem_Str(hashValue, "body");
        data.duration.value			= GetItem_Float(hashValue, "duration");

		// Add throws on a repeated id, so mail ids must be unique within the table.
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
