/*
 * Loads buff definitions keyed by id. Each row carries a type, duration, value and presentation
 * fields, plus an S_Status block of stat modifiers read from its own columns. S_Status can be
 * summed with + and reset to a neutral zero, so several statuses can be folded into one by
 * starting from zero and adding each in turn.
 */
using System.Collections.Generic;

public class SACSVBuff : GCSVParser
{
	/// <summary>
	/// Values start at 1, and Total is 13, one past the last type.
	/// </summary>
	public enum E_TYPE
	{
		Status = 1,
		Damage,
		Heal,
		Stun,
		InvDir,
		Invincibility,
		Shield,
		Immune,
		Hiding,
		Vision,
		Ward,
		WardItem,
		Total,
	}

	/// <summary>
	/// Holds the stat modifiers of one buff. Every field except stop is a float that adds with +.
	/// </summary>
	public struct S_Status
	{
		public GCryptValue<float> attackRate;
		public GCryptValue<float> attackSpeedRate;
		public GCryptValue<float> damageRate;
		public GCryptValue<float> movementSpeedRate;
		public GCryptValue<float> mpFillTimeRate;
		public GCryptValue<bool> stop;
		public GCryptValue<float> hpRecoveryRate;
		public GCryptValue<float> maxHPRate;

		/// <summary>
		/// Assigns each field through value, leaving every rate at 0 and stop false.
		/// </summary>
		public void Clear()
		{
			attackRate.value = 0f;
			attackSpeedRate.value = 0f;
			damageRate.value = 0f;
			movementSpeedRate.value = 0f;
			mpFillTimeRate.value = 0f;
			stop.value = false;
			hpRecoveryRate.value = 0f;
			maxHPRate.value = 0f;
		}

		/// <summary>
		/// Rates add field by field and stop is an OR, so one stopping status makes the sum stop.
		/// For example, attackRate 0.5 + 0.25 gives 0.75, and stop false + true gives true.
		/// </summary>
		public static S_Status operator +(S_Status lhs, S_Status rhs)
		{
			S_Status xSStatus = new S_Status();
			xSStatus.attackRate.value = lhs.attackRate.value + rhs.attackRate.value;
			xSStatus.attackSpeedRate.value = lhs.attackSpeedRate.value + rhs.attackSpeedRate.value;
			xSStatus.damageRate.value = lhs.damageRate.value + rhs.damageRate.value;
			xSStatus.movementSpeedRate.value = lhs.movementSpeedRate.value + rhs.movementSpeedRate.value;
			xSStatus.mpFillTimeRate.value = lhs.mpFillTimeRate.value + rhs.mpFillTimeRate.value;
			xSStatus.stop.value = lhs.stop.value || rhs.stop.value ? true : false;
			xSStatus.hpRecoveryRate.value = lhs.hpRecoveryRate.value + rhs.hpRecoveryRate.value;
			xSStatus.maxHPRate.value = lhs.maxHPRate.value + rhs.maxHPRate.value;
			return xSStatus;
		}

		/// <summary>
		/// Returns a freshly cleared status on each read. It is the neutral start for summing with
		/// +, since adding it changes no field.
		/// </summary>
		public static S_Status zero
		{
			get
			{
				S_Status xStatus = new S_Status();
				xStatus.Clear();
				return xStatus;
			}
		}
	}

	/// <summary>
	/// One buff row. The stat columns land in status rather than on the record itself.
	/// </summary>
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<float> duration;
		public GCryptValue<string> prefabEffect;
		public GCryptValue<float> value;
		public GCryptValue<bool> targetApply;
		public S_Status status;
		public GCryptValue<string> prefabCharChange;
		public GCryptValue<string> aniTrigger;
		public GCryptValue<bool> showAlways;
		public GCryptValue<float> effectNoticeTime;
		public GCryptValue<string> buffDesc;
		public GCryptValue<bool> isBuff;
		public GCryptValue<string> sound;
		public GCryptValue<bool> effectRotateFix;
	}

	private Dictionary<int , S_Data> m_hashList = null;
	/// <summary>
	/// Live table; edits made through it change what GetData returns.
	/// </summary>
	public Dictionary<int , S_Data> hashList { get { return m_hashList; } }

	public SACSVBuff()
	{
		m_hashList = new Dictionary<int , S_Data>();
		SetCallback(OnCallback);
	}

	~SACSVBuff()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	/// <summary>
	/// Reads one row, fills status from its eight stat columns, and stores the record under id. A
	/// repeated id makes Add throw.
	/// </summary>
	public void OnCallback(Dictionary<string , string> hashValue)
	{
		S_Data xSData = new S_Data();
		xSData.id.value = GetItem_Int(hashValue , "id");
		xSData.type.value = GetItem_Enum<E_TYPE>(hashValue , "type");
		xSData.duration.value = GetItem_Float(hashValue , "duration");
		xSData.prefabEffect.value = GetItem_Str(hashValue , "prefab_effect");
		xSData.value.value = GetItem_Float(hashValue , "value");
		xSData.targetApply.value = GetItem_Bool(hashValue , "target_apply");
		xSData.status.attackRate.value = GetItem_Float(hashValue , "attack_rate");
		xSData.status.attackSpeedRate.value = GetItem_Float(hashValue , "attack_speed_rate");
		xSData.status.damageRate.value = GetItem_Float(hashValue , "damage_rate");
		xSData.status.movementSpeedRate.value = GetItem_Float(hashValue , "movement_speed_rate");
		xSData.status.mpFillTimeRate.value = GetItem_Float(hashValue , "mp_fill_time_rate");
		xSData.status.stop.value = GetItem_Bool(hashValue , "stop");
		xSData.status.hpRecoveryRate.value = GetItem_Float(hashValue , "hp_recovery_rate");
		xSData.status.maxHPRate.value = GetItem_Float(hashValue , "max_hp_rate");
		xSData.prefabCharChange.value = GetItem_Str(hashValue , "prefab_char_change");
		xSData.aniTrigger.value = GetItem_Str(hashValue , "ani_trigger");
		xSData.showAlways.value = GetItem_Bool(hashValue , "show_always");
		xSData.effectNoticeTime.value = GetItem_Float(hashValue , "effect_notice_time");
		xSData.buffDesc.value = GetItem_Str(hashValue , "buff_desc");
		xSData.isBuff.value = GetItem_Bool(hashValue , "is_buff");
		xSData.sound.value = GetItem_Str(hashValue , "sound");
		xSData.effectRotateFix.value = GetItem_Bool(hashValue, "effect_rotate_fix");
		m_hashList.Add(xSData.id.value , xSData);
	}

	/// <summary>
	/// An id with no row returns default.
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
}
