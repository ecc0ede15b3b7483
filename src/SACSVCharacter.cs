/*
 * Loads playable character rows keyed by id: name, description, prefab, icon, size, movement and
 * rotation speed, mp, skill id and run effect. GetData falls back to a default record for an
 * unknown id. IsValidData lets callers tell that case apart beforehand.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVCharacter : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> name;
		public GCryptValue<string> desc;
		public GCryptValue<string> prefab;
		public GCryptValue<string> icon;
		public GCryptValue<float> size;
		public GCryptValue<float> movementSpeed;
		public GCryptValue<float> rotationSpeed;
		public GCryptValue<int> mp;
		public GCryptValue<int> skillID;
		public GCryptValue<string> runEffect;
	}

	private Dictionary<int , S_Data> m_hashList = null;
	/// <summary>
	/// Returns the live dictionary, so changes made through it affect GetData and IsValidData.
	/// </summary>
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVCharacter()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVCharacter()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// Each row is stored under its id, and a second row with the same id makes Add throw.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.id.value = GetItem_Int(hashValue , "id");
		xSData.name.value = GetItem_Str(hashValue , "name");
		xSData.desc.value = GetItem_Str(hashValue , "desc");
		xSData.prefab.value = GetItem_Str(hashValue , "prefab");
		xSData.icon.value = GetItem_Str(hashValue , "icon");
		xSData.size.value = GetItem_Float(hashValue , "size");
		xSData.movementSpeed.value = GetItem_Float(hashValue , "movement_speed");
		xSData.rotationSpeed.value = GetItem_Float(hashValue , "rotation_speed");
		xSData.mp.value = GetItem_Int(hashValue , "mp");
		xSData.skillID.value = GetItem_Int(hashValue , "skill_id");
		xSData.runEffect.value = GetItem_Str(hashValue , "run_effect");
		m_hashList.Add(xSData.id.value , xSData);
	}

	/// <summary>
	/// A missing id returns default; use IsValidData to tell a miss from a loaded row.
	/// </summary>
	public S_Data GetData(int id)
	{
		S_Data xSData;
		if(m_hashList.TryGetValue(id , out xSData))
		{
			return xSData;
		}
		return default;
	}
	
	/// <summary>
	/// True only when a row with this id was loaded and Release has not cleared it since.
	/// </summary>
	public bool IsValidData(int id)
	{
		return m_hashList.ContainsKey(id);
	}
}
