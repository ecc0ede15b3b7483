/*
 * Loads voice line names per character id. Most events hold two or three alternatives in
 * fixed-size arrays, and a few hold one. OnCallback sizes each array, then fills slot i from the
 * column with suffix i + 1, so the array lengths decide which numbered columns are read.
 */
using System.Collections.Generic;

public class SACSVCharacterVoice : GCSVParser
{
	/// <summary>
	/// Array fields are null in a default record, such as the one GetData returns for an unknown
	/// id. Only records built by OnCallback have them allocated.
	/// </summary>
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string>[] gameStart;
		public GCryptValue<string>[] death;
		public GCryptValue<string>[] destroyObject;
		public GCryptValue<string> likeUp;
		public GCryptValue<string>[] win;
		public GCryptValue<string>[] lose;
		public GCryptValue<string>[] getItem;
		public GCryptValue<string>[] charSkill;
		public GCryptValue<string>[] skill;
		public GCryptValue<string>[] selectChar;
		public GCryptValue<string>[] selectWeapon;
		public GCryptValue<string>[] charLevelUp;
		public GCryptValue<string> newCostume;
	}

	private Dictionary<int , S_Data> m_hashList = null;
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVCharacterVoice()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVCharacterVoice()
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
		// Arrays are allocated anew for each row, so no two rows share them. Changing a length
		// here changes how many numbered columns are read for that event; for example,
		// destroyObject's length of 3 reads destroy_object1 to destroy_object3.
		xSData.gameStart = new GCryptValue<string>[2];
		xSData.death = new GCryptValue<string>[2];
		xSData.destroyObject = new GCryptValue<string>[3];
		xSData.win = new GCryptValue<string>[2];
		xSData.lose = new GCryptValue<string>[2];
		xSData.getItem = new GCryptValue<string>[2];
		xSData.charSkill = new GCryptValue<string>[3];
		xSData.skill = new GCryptValue<string>[3];
		xSData.selectChar = new GCryptValue<string>[2];
		xSData.selectWeapon = new GCryptValue<string>[3];
		xSData.charLevelUp = new GCryptValue<string>[2];
		// Slot 0 reads game_start1 and slot 1 reads game_start2. The same 1-based suffix pattern
		// holds in every loop below.
		for(int i = 0; i < xSData.gameStart.Length; i++)
		{
			xSData.gameStart[i].value = GetItem_Str(hashValue , $"game_start{i + 1}");
		}
		for(int i = 0; i < xSData.death.Length; i++)
		{
			xSData.death[i].value = GetItem_Str(hashValue , $"death{i + 1}");
		}
		for(int i = 0; i < xSData.destroyObject.Length; i++)
		{
			xSData.destroyObject[i].value = GetItem_Str(hashValue , $"destroy_object{i + 1}");
		}
		xSData.likeUp.value = GetItem_Str(hashValue , "like_up");
		for(int i = 0; i < xSData.win.Length; i++)
		{
			xSData.win[i].value = GetItem_Str(hashValue , $"win{i + 1}");
		}
		for(int i = 0; i < xSData.lose.Length; i++)
		{
			xSData.lose[i].value = GetItem_Str(hashValue , $"lose{i + 1}");
		}
		for(int i = 0; i < xSData.getItem.Length; i++)
		{
			xSData.getItem[i].value = GetItem_Str(hashValue , $"get_item{i + 1}");
		}
		for(int i = 0; i < xSData.charSkill.Length; i++)
		{
			xSData.charSkill[i].value = GetItem_Str(hashValue , $"char_skill{i + 1}");
		}
		for(int i = 0; i < xSData.skill.Length; i++)
		{
			xSData.skill[i].value = GetItem_Str(hashValue , $"skill{i + 1}");
		}
		for(int i = 0; i < xSData.selectChar.Length; i++)
		{
			xSData.selectChar[i].value = GetItem_Str(hashValue , $"select_char{i + 1}");
		}
		for(int i = 0; i < xSData.selectWeapon.Length; i++)
		{
			// selectWeapon reads the select_item columns, not a select_weapon name.
			xSData.selectWeapon[i].value = GetItem_Str(hashValue , $"select_item{i + 1}");
		}
		for(int i = 0; i < xSData.charLevelUp.Length; i++)
		{
			xSData.charLevelUp[i].value = GetItem_Str(hashValue , $"char_levelup{i + 1}");
		}
		xSData.newCostume.value = GetItem_Str(hashValue , "new_costume");
		// The record is stored under id, and a repeated id makes Add throw.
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
