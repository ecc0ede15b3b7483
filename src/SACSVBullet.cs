/*
 * Loads bullet definitions keyed by id: movement type, size, range, timing, push and pull
 * settings, and effect names. GetSearchType is a static helper that looks a bullet up through the
 * shared SACSVManager instance rather than through this object, and classifies it for the caller.
 */
using System.Collections.Generic;

public class SACSVBullet : GCSVParser
{
	/// <summary>
	/// Chase is 1, and Total is 4, one past Destination.
	/// </summary>
	public enum E_TYPE
	{
		Chase = 1,
		Directional,
		Destination,
		Total,
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> prefab;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<float> size;
		public GCryptValue<float> range;
		public GCryptValue<int> applyCount;
		public GCryptValue<float> delay;
		public GCryptValue<float> destroyDelay;
		public GCryptValue<float> movementSpeed;
		public GCryptValue<int> continuousAttackCount;
		public GCryptValue<float> continuousAttackDelay;
		public GCryptValue<int> count;
		public GCryptValue<float> dirAngle;
		public GCryptValue<float> maxHeight;
		public GCryptValue<bool> applyObjMovementMove;
		public GCryptValue<int> summonID;
		public GCryptValue<bool> penetrate;
		public GCryptValue<float> regenTime;
		public GCryptValue<float> damageDelay;
		public GCryptValue<float> pullSpeedRate;
		public GCryptValue<float> pushMoveDistance;
		public GCryptValue<float> pushMoveTime;
		public GCryptValue<float> cameraShakeTime;
		public GCryptValue<string> wallEffect;
		public GCryptValue<string> destinationEffect;
		public GCryptValue<string> pushHitEffect;
		public GCryptValue<string> pullHitEffect;
	}

	/// <summary>
	/// Live table keyed by id. hashList returns this same dictionary, so edits made through it
	/// affect GetData.
	/// </summary>
	private Dictionary<int , S_Data> m_hashList = null;
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVBullet()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVBullet()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// Each column maps onto the field of the matching snake_case name. The record is stored under
	/// id, and a repeated id makes Add throw.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.id.value = GetItem_Int(hashValue , "id");
		xSData.prefab.value = GetItem_Str(hashValue , "prefab");
		xSData.type.value = GetItem_Enum<E_TYPE>(hashValue , "type");
		xSData.size.value = GetItem_Float(hashValue , "size");
		xSData.range.value = GetItem_Float(hashValue , "range");
		xSData.applyCount.value = GetItem_Int(hashValue , "apply_count");
		xSData.delay.value = GetItem_Float(hashValue , "delay");
		xSData.destroyDelay.value = GetItem_Float(hashValue , "destroy_delay");
		xSData.movementSpeed.value = GetItem_Float(hashValue , "movement_speed");
		xSData.continuousAttackCount.value = GetItem_Int(hashValue , "continuous_attack_count");
		xSData.continuousAttackDelay.value = GetItem_Float(hashValue , "continuous_attack_delay");
		xSData.count.value = GetItem_Int(hashValue , "count");
		xSData.dirAngle.value = GetItem_Float(hashValue , "dir_angle");
		xSData.maxHeight.value = GetItem_Float(hashValue , "max_height");
		xSData.applyObjMovementMove.value = GetItem_Bool(hashValue , "apply_obj_movement_move");
		xSData.summonID.value = GetItem_Int(hashValue , "summon_id");
		xSData.penetrate.value = GetItem_Bool(hashValue , "penetrate");
		xSData.regenTime.value = GetItem_Float(hashValue , "regen_time");
		xSData.damageDelay.value = GetItem_Float(hashValue , "damage_delay");
		xSData.pullSpeedRate.value = GetItem_Float(hashValue , "pull_speed_rate");
		xSData.pushMoveDistance.value = GetItem_Float(hashValue , "push_move_distance");
		xSData.pushMoveTime.value = GetItem_Float(hashValue , "push_move_time");
		xSData.cameraShakeTime.value = GetItem_Float(hashValue , "camera_shake_time");
		xSData.wallEffect.value = GetItem_Str(hashValue , "wall_effect");
		xSData.destinationEffect.value = GetItem_Str(hashValue , "destination_effect");
		xSData.pushHitEffect.value = GetItem_Str(hashValue , "push_hit_effect");
		xSData.pullHitEffect.value = GetItem_Str(hashValue , "pull_hit_effect");
		m_hashList.Add(xSData.id.value , xSData);
	}

	/// <summary>
	/// An unknown id returns default.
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
	/// bulletID 0 is treated as the basic attack and needs no table lookup. Any other id is read
	/// from the bullet table held by GSingleton&lt;SACSVManager&gt;.Inst, so that table must be
	/// loaded first. On each of the three paths damage equals the return value: true for id 0 and
	/// for Chase bullets, false for everything else.
	/// </summary>
	public static bool GetSearchType(int bulletID, out bool damage)
	{
		if(bulletID == 0)
		{
			// 기본공격
			damage = true;
			return true;
		}

		// Goes through the singleton's bullet table, not this instance, which is why the method
		// can be static.
		SACSVBullet.S_Data xBulletData = GSingleton<SACSVManager>.Inst.bullet.GetData(bulletID);
		// Only the type decides the result, so Directional and Destination bullets fall through to
		// false.
		if(xBulletData.type.value == SACSVBullet.E_TYPE.Chase)
		{
			// 추격 탄
			damage = true;
			return true;
		}

		damage = false;
		return false;
	}
}
