/*
 * Reads rows of id and gold into a table keyed by id. GetData returns the matching row, or a
 * default one when the id is absent.
 */
using System.Collections.Generic;

public class SACSVBlackoutReward : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> gold;
	}

	private Dictionary<int , S_Data> m_hashList = null;
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVBlackoutReward()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVBlackoutReward()
	{ 
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated id, so each id may appear in only one row.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.id.value = GetItem_Int(hashValue , "id");
		xSData.gold.value = GetItem_Int(hashValue , "gold");
		m_hashList.Add(xSData.id.value , xSData);
	}

	public S_Data GetData(int id)
	{
		S_Data xSData;
		if(m_hashList.TryGetValue(id , out xSData))
		{
			return xSData;
		}
		return default;
	}
}
