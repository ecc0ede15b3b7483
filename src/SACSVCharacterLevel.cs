/*
 * Loads per-level stats for each character id into a list indexed directly by level, padding gaps
 * with default records. GetData reads a slot with the level clamped to the highest slot, and
 * GetMaxLevel reports that highest index.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVCharacterLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> level;
		public GCryptValue<int> pieceAmount;
		public GCryptValue<int> goldCost;
		public GCryptValue<int> hp;
		public GCryptValue<int> skillLevel;
		public GCryptValue<int> getUserExp;
	}

	private Dictionary<int , List<S_Data>> m_hashList = null;

	public SACSVCharacterLevel()
	{
		m_hashList = new Dictionary<int , List<S_Data>>();
		SetCallback(OnCallback);
	}

	~SACSVCharacterLevel()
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
		xSData.id.value = GetItem_Int(hashValue , "id");
		xSData.level.value = GetItem_Int(hashValue , "level");
		xSData.pieceAmount.value = GetItem_Int(hashValue , "piece_amount");
		xSData.goldCost.value = GetItem_Int(hashValue , "gold_cost");
		xSData.hp.value = GetItem_Int(hashValue , "hp");
		xSData.skillLevel.value = GetItem_Int(hashValue , "skill_level");
		xSData.getUserExp.value = GetItem_Int(hashValue , "get_user_exp");

		List<S_Data> xSDataList = null;
		if(!m_hashList.TryGetValue(xSData.id.value , out xSDataList))
		{
			xSDataList = new();
			m_hashList.Add(xSData.id.value , xSDataList);
		}

		// Grows the list until index level exists. Rows for levels 1 to 3 give [default, L1, L2,
		// L3], so slot 0 stays default unless a level-0 row exists. A repeated level overwrites
		// the earlier row, and a negative level throws on the assignment.
		while(xSDataList.Count <= xSData.level.value)
		{
			xSDataList.Add(default);
		}
		xSDataList[xSData.level.value] = xSData;
	}

	/// <summary> 레벨 에러 방지를 위해 넉넉한 클램프 처리 추가 </summary>
	public S_Data GetData(int id , int level)
	{
		List<S_Data> xSDataList;
		if(m_hashList.TryGetValue(id , out xSDataList))
		{
			// Only the top is clamped: with max level 3, GetData(id, 10) reads slot 3, while a
			// negative level still throws.
			level = Mathf.Min(level , xSDataList.Count-1);
			return xSDataList[level];
		}
		return default;
	}

	/// <summary> 최대 레벨을 얻는다. </summary>
	public int GetMaxLevel(int id)
	{
		List<S_Data> xSDataList;
		if(m_hashList.TryGetValue(id , out xSDataList))
		{
			// Count - 1 is the highest level index written. An unknown id gives 0.
			return xSDataList.Count-1;
		}
		return 0;
	}
	
	public bool IsValidData(int id)
	{
		return m_hashList.ContainsKey(id);
	}
}
