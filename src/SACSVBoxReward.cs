/*
 * Reads box reward rows into a two-level table: the outer key is the arena grade and the inner key
 * is the box grade. Each cell holds a gold range plus the cash, weapon, character and costume
 * rates and ranges. OnCallback builds the inner tables on demand, and GetData walks both levels,
 * falling back to a default record when either key is missing.
 */
using System.Collections.Generic;

public class SACSVBoxReward : GCSVParser
{
	/// <summary>
	/// Each reward kind has a min/max pair, and weapon, character and costume also carry a separate
	/// new-item rate beside their rate. Every field is filled from the column of the same
	/// snake_case name.
	/// </summary>
	public struct S_Data
	{
		public GCryptValue<int> arenaGrade;
		public GCryptValue<int> boxGrade;
		public GCryptValue<int> goldMin;
		public GCryptValue<int> goldMax;
		public GCryptValue<int> cashRate;
		public GCryptValue<int> cashMin;
		public GCryptValue<int> cashMax;
		public GCryptValue<int> weaponRate;
		public GCryptValue<int> newWeaponRate;
		public GCryptValue<int> weaponMin;
		public GCryptValue<int> weaponMax;
		public GCryptValue<int> characterRate;
		public GCryptValue<int> newCharacterRate;
		public GCryptValue<int> characterMin;
		public GCryptValue<int> characterMax;
		public GCryptValue<int> costumeRate;
		public GCryptValue<int> newCostumeRate;
		public GCryptValue<int> costumeMin;
		public GCryptValue<int> costumeMax;
	}

	/// <summary>
	/// The outer key is the arena grade and the inner key is the box grade. hashList hands out this
	/// live nested dictionary.
	/// </summary>
	private Dictionary<int , Dictionary<int , S_Data>> m_hashList = null;
	public Dictionary<int , Dictionary<int , S_Data>> hashList { get { return m_hashList; } }

	public SACSVBoxReward()
	{
		m_hashList = new Dictionary<int , Dictionary<int , S_Data>>();
		SetCallback(OnCallback);
	}

	~SACSVBoxReward()
	{ 
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.arenaGrade.value = GetItem_Int(hashValue , "arena_grade");
		xSData.boxGrade.value = GetItem_Int(hashValue , "box_grade");
		xSData.goldMin.value = GetItem_Int(hashValue , "gold_min");
		xSData.goldMax.value = GetItem_Int(hashValue , "gold_max");
		xSData.cashRate.value = GetItem_Int(hashValue , "cash_rate");
		xSData.cashMin.value = GetItem_Int(hashValue , "cash_min");
		xSData.cashMax.value = GetItem_Int(hashValue , "cash_max");
		xSData.weaponRate.value = GetItem_Int(hashValue , "weapon_rate");
		xSData.newWeaponRate.value = GetItem_Int(hashValue , "new_weapon_rate");
		xSData.weaponMin.value = GetItem_Int(hashValue , "weapon_min");
		xSData.weaponMax.value = GetItem_Int(hashValue , "weapon_max");
		xSData.characterRate.value = GetItem_Int(hashValue , "character_rate");
		xSData.newCharacterRate.value = GetItem_Int(hashValue , "new_character_rate");
		xSData.characterMin.value = GetItem_Int(hashValue , "character_min");
		xSData.characterMax.value = GetItem_Int(hashValue , "character_max");
		xSData.costumeRate.value = GetItem_Int(hashValue , "costume_rate");
		xSData.newCostumeRate.value = GetItem_Int(hashValue , "new_costume_rate");
		xSData.costumeMin.value = GetItem_Int(hashValue , "costume_min");
		xSData.costumeMax.value = GetItem_Int(hashValue , "costume_max");

		// The first row for an arena grade creates its inner table. A repeated box grade within
		// one arena grade makes the inner Add throw, while the same box grade under different
		// arena grades is allowed.
		Dictionary<int , S_Data> xList = null;
		if(!m_hashList.TryGetValue(xSData.arenaGrade.value , out xList))
		{
			xList = new Dictionary<int , S_Data>();
			m_hashList.Add(xSData.arenaGrade.value , xList);
		}
		xList.Add(xSData.boxGrade.value , xSData);
	}

	/// <summary>
	/// Both lookups must hit: GetData(3, 2) needs arena grade 3 loaded and box grade 2 inside it,
	/// otherwise default comes back.
	/// </summary>
	public S_Data GetData(int arenaGrade , int boxGrade)
	{
		Dictionary<int , S_Data> xList = null;
		S_Data xSData;
		if(m_hashList.TryGetValue(arenaGrade , out xList) && xList.TryGetValue(boxGrade , out xSData))
		{
			return xSData;
		}
		return default;
	}
}
