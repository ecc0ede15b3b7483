/*
 * Loads attendance reward rows and groups them by cycle, keeping each cycle's rows in arrival
 * order. Lookups then pick rows by their position in that order.
 */
using System.Collections.Generic;

public class SACSVAttend : GCSVParser
{
	public enum E_TYPE
	{
		Gold = 1,
		Cash,
		Character,
		Costume,
		Weapon,
		Box,
		Total,
	}

	public struct S_Data
	{
		public GCryptValue<int> cycle;
		public GCryptValue<int> count;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<int> value;
		public GCryptValue<int> amount;
	}

	private Dictionary<int , List<S_Data>> m_hashList = null;

	public SACSVAttend()
	{
		m_hashList = new Dictionary<int , List<S_Data>>();
		SetCallback(OnCallback);
	}

	~SACSVAttend()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// A new cycle gets its own list. The row's count value is stored but never used as an index.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.cycle.value = GetItem_Int(hashValue , "cycle");
		xSData.count.value = GetItem_Int(hashValue , "count");
		xSData.type.value = GetItem_Enum<E_TYPE>(hashValue , "reward_type");
		xSData.value.value = GetItem_Int(hashValue , "reward_value");
		xSData.amount.value = GetItem_Int(hashValue , "reward_amount");

		List<S_Data> xSDataList = null;
		if(!m_hashList.TryGetValue(xSData.cycle.value , out xSDataList))
		{
			xSDataList = new();
			m_hashList.Add(xSData.cycle.value , xSDataList);
		}
		xSDataList.Add(xSData);
	}

	/// <summary>
	/// count is a 1-based position: GetData(2, 3) returns the third row added for cycle 2, and
	/// count 0 or past the end throws.
	/// </summary>
	public S_Data GetData(int cycle , int count)
	{
		List<S_Data> xSDataList = null;
		if(m_hashList.TryGetValue(cycle , out xSDataList))
		{
			return xSDataList[count-1];
		}

		return default;
	}

	/// <summary>
	/// An unknown cycle yields a new empty list, not null, and that list is not stored.
	/// </summary>
	public List<S_Data> GetListOrNull(int cycle)
	{
		List<S_Data> xSDataList = null;
		if(m_hashList.TryGetValue(cycle , out xSDataList))
		{
			return xSDataList;
		}
		
		return new();
	}
}
