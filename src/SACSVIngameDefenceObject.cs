/*
 * Loads defence object rows by id: combat stats, detection and attack ranges, timing values,
 * prefab, size and three sounds. OnCallback, registered in the constructor, copies each column
 * into an S_Data and adds it. GetData returns a default struct for an unknown id, so check
 * hashList to confirm a row exists.
 */
using System.Collections.Generic;

public class SACSVIngameDefenceObject : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		id;
		public GCryptValue<int>		hp;
		public GCryptValue<int>		damage;
		public GCryptValue<float>	searchDistance;
		public GCryptValue<float>	attackDistance;
		public GCryptValue<int>		bulletID;
		public GCryptValue<int>		summonID;
		public GCryptValue<int>		summonDamage;
		public GCryptValue<float>	wakeDelay;				// 모습 드러나는데 걸리는 시간
		public GCryptValue<float>	hideDelay;				// 숨어 있을 수 있는 유지 시간
		public GCryptValue<float>	attackDelay;			// 공격 준비 시간
		public GCryptValue<float>	regenTime;				// 재생성 시간
		public GCryptValue<string>	prefab;					// 오브젝트 프리팹
		public GCryptValue<float>	size;					// 크기
		public GCryptValue<string>	wakeUpSound;			// 유닛 배치 박스 사운드
		public GCryptValue<string>	destroySound;			// 유닛 배치 박스 파괴 사운드
		public GCryptValue<string>	attackSound;			// 유닛 배치 박스 공격 사운드
	}

	private Dictionary< int, S_Data >		m_hashList;
	/// <summary>
	/// Exposes the live dictionary rather than a copy.
	/// </summary>
	public Dictionary<int, S_Data>			hashList { get { return m_hashList; } }

    public SACSVIngameDefenceObject()
    {
        m_hashList	= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVIngameDefenceObject()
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
		data								= new S_Data();

        // Integer and float columns go through different getters. Here hp and damage are whole
        // numbers, unlike the float hp of in-game items.
        data.id.value						= GetItem_Int(hashValue, "id");
        data.hp.value						= GetItem_Int(hashValue, "hp");
        data.damage.value					= GetItem_Int(hashValue, "damage");
        data.searchDistance.value			= GetItem_Float(hashValue, "search_distance");
        data.attackDistance.value			= GetItem_Float(hashValue, "attack_distance");
        data.bulletID.value					= GetItem_Int(hashValue, "bullet_id");
        data.summonID.value					= GetItem_Int(hashValue, "summon_id");
        data.summonDamage.value				= GetItem_Int(hashValue, "summon_damage");
        data.wakeDelay.value				= GetItem_Float(hashValue, "wake_delay");
        data.hideDelay.value				= GetItem_Float(hashValue, "hide_delay");
        data.attackDelay.value				= GetItem_Float(hashValue, "attack_delay");
        data.regenTime.value				= GetItem_Float(hashValue, "regen_time");
        data.prefab.value					= GetItem_Str(hashValue, "prefab");
        data.size.value						= GetItem_Float(hashValue, "size");
        // The three sound fields read columns prefixed defence_ rather than columns matching the
        // field names; for example, wakeUpSound comes from defence_up_sound.
        data.wakeUpSound.value				= GetItem_Str(hashValue, "defence_up_sound");
        data.destroySound.value				= GetItem_Str(hashValue, "defence_destroy_sound");
        data.attackSound.value				= GetItem_Str(hashValue, "defence_attack_sound");

		// A repeated id makes Add throw, so ids must be unique.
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
