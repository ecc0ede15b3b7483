/*
 * Reads box rows into a table keyed by grade, so each grade maps to one box's open time, visuals,
 * box type and costume group.
 */
using System.Collections.Generic;

public class SACSVBoxInfo : GCSVParser
{
	/// <summary>
	/// Numbering starts at 0 here, so Total equals the count of states before it, 3.
	/// </summary>
	public enum E_BOX_STATE
	{
		Open = 0,
		Ads,
		Cash,

		Total,
	}

	public struct S_Data
	{
		public GCryptValue<int> grade;
		public GCryptValue<int> openTime;
		public GCryptValue<string> icon;
		public GCryptValue<string> name;
		public GCryptValue<string> prefab;
		public GCryptValue<int> boxType;
		public GCryptValue<int> costumeGroup;
	}

	private Dictionary<int , S_Data> m_hashList = null;
	/// <summary>
	/// Returns the live dictionary, so changes made through it affect GetData.
	/// </summary>
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVBoxInfo()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVBoxInfo()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// The record is keyed by grade, and a second row with the same grade makes Add throw.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.grade.value = GetItem_Int(hashValue , "grade");
		xSData.openTime.value = GetItem_Int(hashValue , "open_time");
		xSData.name.value = GetItem_Str(hashValue , "name");
		xSData.icon.value = GetItem_Str(hashValue , "icon");
		xSData.prefab.value = GetItem_Str(hashValue , "prefab");
		xSData.boxType.value = GetItem_Int(hashValue , "box_type");
		xSData.costumeGroup.value = GetItem_Int(hashValue , "costume_group");
		m_hashList.Add(xSData.grade.value , xSData);
	}

	/// <summary>
	/// A grade with no row returns default.
	/// </summary>
	public S_Data GetData(int grade)
	{
		S_Data xSData;
		if(m_hashList.TryGetValue(grade , out xSData))
		{
			return xSData;
		}
		return default;
	}
}
