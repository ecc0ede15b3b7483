/*
 * Groups costume level rows by costume id into lists indexed by level, so a level number reads
 * straight from its list. OnCallback, registered in the constructor, fills the lists as rows
 * arrive in any order. GetData clamps a requested level to the highest one stored, and GetMaxLevel
 * reports that highest index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SACSVCostumeLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<int>		level;
		public GCryptValue<int>		pieceAmount;
		public GCryptValue<int>		goldCost;
		public GCryptValue<int>		getUserExp;
		public GCryptValue<float>	incTime;				//!< 기간제 종료시간
		public GCryptValue<float>		targetApply;			//!< 대상 적용 %
		public GCryptValue<float>		attackRate;				//!< 공격력 %
		public GCryptValue<float>		movementSpeedRate;		//!< 이동속도 %
		public GCryptValue<float>		hp;						//!< 체력
		public GCryptValue<bool>	addParts;				//!< 파츠 추가
        public GCryptValue<string>  prefabSummon;			//!< 소환물 프리팹
        public GCryptValue<string>  pullHitEffect;			//!< 당길 때 타격 이펙트
        public GCryptValue<string>  destructionEffect;	//!< 파괴시 이펙트
        public GCryptValue<string>  prefabBuffEffect;		//!< 버프 이펙트
        public GCryptValue<string>  prefabBuffCharChange;//!< 버프 캐릭터 변경시 이펙트
        public GCryptValue<string>  nextLVDesc;			//!< 다음 레벨 설명
	}

	/// <summary>
	/// Costume id to its rows, where the list position equals the level value and positions not yet
	/// filled hold default structs.
	/// </summary>
	private Dictionary< int, List< S_Data > >		m_hashList;

    public SACSVCostumeLevel()
    {
		m_hashList	= new Dictionary< int, List< S_Data > >();
        SetCallback(OnCallback, null);
    }

	~SACSVCostumeLevel()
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
		data							= new S_Data();

        data.id.value					= GetItem_Int(hashValue, "id");
        data.level.value				= GetItem_Int(hashValue, "level");
        data.pieceAmount.value			= GetItem_Int(hashValue, "piece_amount");
        data.goldCost.value				= GetItem_Int(hashValue, "gold_cost");
        data.getUserExp.value			= GetItem_Int(hashValue, "get_user_exp");
        data.incTime.value				= GetItem_Float(hashValue, "inc_time");
        data.targetApply.value			= GetItem_Float(hashValue, "target_apply");
        data.attackRate.value			= GetItem_Float(hashValue, "attack_rate");
        data.movementSpeedRate.value	= GetItem_Float(hashValue, "movement_speed_rate");
        data.hp.value					= GetItem_Float(hashValue, "hp");
        
		data.addParts.value				= GetItem_Bool(hashValue, "add_parts");
        data.prefabSummon.value			= GetItem_Str(hashValue, "summon_prefab");
        data.pullHitEffect.value		= GetItem_Str(hashValue, "summon_pull_hit_effect");
        data.destructionEffect.value	= GetItem_Str(hashValue, "summon_destruction_effect");
        data.prefabBuffEffect.value     = GetItem_Str(hashValue, "buff_prefab_effect");
        data.prefabBuffCharChange.value	= GetItem_Str(hashValue, "buff_prefab_char_change");
        data.nextLVDesc.value           = GetItem_Str(hashValue, "next_lv_desc");

		List<S_Data >	hashLevel	= null;
		if(!m_hashList.TryGetValue(data.id.value, out hashLevel))
		{
			hashLevel				= new List<S_Data>();
			m_hashList.Add(data.id.value, hashLevel);
		}
		// Pads with default entries until the level's slot exists. A first row for id 7 at level 3
		// adds four entries and writes index 3, leaving indices 0 to 2 empty until their rows
		// come. A repeated id and level overwrites the earlier row, and a negative level makes the
		// indexer below throw.
		while(hashLevel.Count <= data.level.value)
		{
			hashLevel.Add(default(S_Data));
		}
		hashLevel[data.level.value]	= data;
    }

	public S_Data	GetData(int id, int level)
	{
		List<SACSVCostumeLevel.S_Data >	hashLevel	= null;
		if(m_hashList.TryGetValue(id, out hashLevel))
		{
			// Levels past the end fall back to the top level: with levels 0 to 5 stored, a request
			// for 9 returns level 5. A negative level is not clamped and makes the indexer throw.
			level	= Mathf.Min(level, hashLevel.Count - 1);
			return hashLevel[level];
		}
		return	default(S_Data);
	}

	public int	GetMaxLevel(int id)
	{
		List<SACSVCostumeLevel.S_Data >	hashLevel	= null;
		if(m_hashList.TryGetValue(id, out hashLevel))
		{
			// The highest level index read. This is 0 both for an unknown id and for an id with
			// only a level 0 row, and IsValidData tells the two apart.
			return hashLevel.Count - 1;
		}
		return 0;
	}

	public bool IsValidData(int id)
	{
		return	m_hashList.ContainsKey(id);
	}
}
