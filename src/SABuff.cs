/*
 * Models one buff on an SAObject: its SACSVBuff row, item and costume identity, and timestamps in
 * milliseconds, stored through GCryptValue wrappers. Init must run first. It picks the effect and
 * character-change prefab names, with non-empty costume-level names overriding the buff row. It
 * then spawns the pooled replacement model, hiding the source, and seeds the tick clock before
 * setting begin and end times. Update is then called with the current timestamp. It runs OnUpdate
 * once per whole elapsed second, blinks the effect after the notice time, and returns false on
 * expiry. Release undoes the visual changes, and subclasses override OnUpdate, Init, Release or
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class SABuff
{
	//================================================================================
	// 변수
	//================================================================================
	protected SAObject m_objSrc = null;
	/// <summary>
	/// Config row copied in Init; the id, type, showAlways and isPassive properties and the notice
	/// and effect settings all read from it.
	/// </summary>
	protected SACSVBuff.S_Data m_stCSV;

	/// <summary>
	/// These values are read and written only through the wrappers' value member, never held as
	/// plain fields.
	/// </summary>
	private GCryptValue<int> m_cvItemID;
	private GCryptValue<int> m_cvCostumeID;
	private GCryptValue<int> m_cvCostumeLevel;
	private GCryptValue<int> m_cvBeginTimestamp;
	private GCryptValue<int> m_cvEndTimestamp;
	private GCryptValue<int> m_cvUpdateTimestamp;

	/// <summary>
	/// Created lazily by the objEffect getter and forgotten there once its game object is
	/// deactivated.
	/// </summary>
	private SAObjectEffect m_objEffect = null;
	private GCryptValue<float> m_cvBuffValue;

	/// <summary>
	/// Pooled replacement model; being non-null is what makes isChangeChar true.
	/// </summary>
	private GameObject m_goChar = null;
	private Animator m_animatorChar = null;

	// 상속 능력치
	private SACSVBuff.S_Status m_stStatus;

	/// <summary>
	/// Resolved once in Init from the buff row, possibly overridden by the costume-level row.
	/// </summary>
	private string m_strPrefabEffect = string.Empty;
	private string m_strPrefabCharChange = string.Empty;

	// 종료시간 알림
	private float m_fEndNotice = 0.0f;
	/// <summary>
	/// Timestamp from which the effect starts blinking, or 0 for no blinking; for example, an end
	/// of 60000 and an effectNoticeTime of 3 give 57000.
	/// </summary>
	private int m_nEffectNoticeTime = 0;

	//================================================================================
	// 프로퍼티
	//================================================================================
	public int id { get { return m_stCSV.id.value; } }
	public SACSVBuff.E_TYPE type { get { return m_stCSV.type.value; } }
	public bool showAlways { get { return m_stCSV.showAlways.value; } }

	public SACSVBuff.S_Status status
	{
		get
		{
			return m_stStatus;
		}
		set
		{
			// Stores the row's base status plus the given value, not the value alone, so reading
			// status back returns the sum.
			m_stStatus = m_stCSV.status + value;
		}
	}

	public string prefabEffect { get { return m_strPrefabEffect; } }
	public string prefabCharChange { get { return m_strPrefabCharChange; } }

	public int itemID
	{
		set
		{
			m_cvItemID.value = value;
		}

		get
		{
			return m_cvItemID.value;
		}
	}

	public int costumeID
	{
		set
		{
			m_cvCostumeID.value = value;
		}
		get
		{
			return m_cvCostumeID.value;
		}
	}

	public int costumeLevel
	{
		set
		{
			m_cvCostumeLevel.value = value;
		}
		get
		{
			return m_cvCostumeLevel.value;
		}
	}

	public int beginTimestamp
	{
		set
		{
			m_cvBeginTimestamp.value = value;
		}
		get
		{
			return m_cvBeginTimestamp.value;
		}
	}

	public int endTimestamp
	{
		set
		{
			m_cvEndTimestamp.value = value;

			// An end of 0 means Update never expires the buff and never ticks it.
			if(0 != endTimestamp)
			{
				m_nEffectNoticeTime = value - Mathf.CeilToInt(m_stCSV.effectNoticeTime.value * 1000);

				if (null != objEffect)
				{
					// Remaining lifetime in seconds; for example, an end of 65000 at a current
					// time of 60000 gives 5.0, and reading objEffect here may spawn the effect.
					objEffect.destroyDuration = (value - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000.0f;
				}
			}
			else
			{
				m_nEffectNoticeTime = 0;
			}

			// Plays the buff sound on every end-time assignment for the local player's buff,
			// including the one from Init and an early end from Update.
			if (m_objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				GSingletonMono<GSoundManager>.Inst.Add(m_stCSV.sound.value);
			}
		}
		get
		{
			return m_cvEndTimestamp.value;
		}
	}

	public int updateTimestamp
	{
		set
		{
			m_cvUpdateTimestamp.value = value;
		}
		get
		{
			return m_cvUpdateTimestamp.value;
		}
	}

	public float buffValue
	{
		set
		{
			m_cvBuffValue.value = value;
		}
		get
		{
			return m_cvBuffValue.value;
		}
	}
	public float alpha
	{
		set
		{
			if (null != objEffect)
			{
				objEffect.alpha = value;
				objEffect.alphaTarget = value;
			}
		}
	}

	private SAObjectEffect objEffect
	{
		get
		{
			// A deactivated effect is dropped so that a fresh one is created below.
			if (null != m_objEffect &&
				false == m_objEffect.gameObject.activeSelf)
			{
				m_objEffect = null;
			}

 			if (null == m_objEffect &&
 				false == string.IsNullOrEmpty(prefabEffect))
 			{
 				// The effect is parented under the source's transform, and rotationFix is applied
 				// only if creation succeeded.
 				if (null != (m_objEffect = SAObjectEffect.Create(prefabEffect, m_objSrc.tmCache)))
 				{
 					m_objEffect.rotationFix = m_stCSV.effectRotateFix.value;
 				}
			}

 			return m_objEffect;
		}
	}

	public Animator animatorChar
	{
		get
		{
			return m_animatorChar;
		}
	}

	public bool isChangeChar
	{
		get { return null != m_goChar; }
	}

	public bool isPassive
	{
		// A duration of about zero counts as passive.
		get { return Mathf.Approximately(m_stCSV.duration.value, 0.0f); }
	}

	//================================================================================
	// 함수 - virtual
	//================================================================================
	public virtual void Init(SAObject objSrc, SACSVBuff.S_Data csv, int beginTimestamp, int endTimestamp, 
		int itemID, int costumeID, int costumeLevel)
	{
		// 변수

		m_objSrc = objSrc;
		m_stCSV = csv;
		this.itemID = itemID;
		this.costumeID = costumeID;
		this.costumeLevel = costumeLevel;

		m_strPrefabEffect = m_stCSV.prefabEffect.value;
		m_strPrefabCharChange = m_stCSV.prefabCharChange.value;

		// A costume ID of 0 means no costume, so the buff row's prefab names stand.
		if (0 != this.costumeID)
		{
			SACSVCostumeLevel.S_Data csvCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(this.costumeID, this.costumeLevel);
			if(false == string.IsNullOrEmpty(csvCostumeLevel.prefabBuffEffect.value))
			{
				m_strPrefabEffect = csvCostumeLevel.prefabBuffEffect.value;
			}

			if (false == string.IsNullOrEmpty(csvCostumeLevel.prefabBuffCharChange.value))
			{
				m_strPrefabCharChange = csvCostumeLevel.prefabBuffCharChange.value;
			}
		}

		// 오브젝트
		if (false == string.IsNullOrEmpty(m_strPrefabCharChange))
		{
			if (null != (m_goChar = GSingletonMono<SAPlayManager>.Inst.pool.Add(m_strPrefabCharChange, true, m_objSrc.tmCache)))
			{
				Transform tm = m_goChar.transform;
				// Resets the local transform so the replacement model sits exactly on the source's
				// origin.
				tm.localPosition = Vector3.zero;
				tm.localRotation = Quaternion.identity;
				tm.localScale = Vector3.one;

				m_animatorChar = m_goChar.GetComponentInChildren<Animator>();
			}

			if (null != m_objSrc)
			{
				// Hides the source so that only the replacement model shows; Release makes it
				// visible again.
				m_objSrc.visible = false;
			}
		}

		// 시간
		updateTimestamp = (GSingletonPun<GPhotonManager>.Inst.timeStamp / 1000 + 1) * 1000;
		this.beginTimestamp = beginTimestamp;
		// Set last because the setter reads the CSV notice time, the effect prefab and the source,
		// which are all assigned above.
		this.endTimestamp = endTimestamp;


		if (false == string.IsNullOrEmpty(m_stCSV.aniTrigger.value))
		{
			// The matching "End" animator bool is set in Release.
			m_objSrc.SetEmotion(m_stCSV.aniTrigger.value, true, true);
		}
	}
	public virtual void Release()
	{
 		// Uses the field rather than the getter so that no effect is created just to be destroyed.
 		if (null != m_objEffect)
 		{
 			m_objEffect.Destroy();
 			m_objEffect = null;
		}

		if (null != m_goChar)
		{
			if (null != m_objSrc)
			{
				m_objSrc.visible = true;
			}
			// Returns the model to the pool under the play manager's transform.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goChar, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goChar = null;
		}
		m_animatorChar = null;

		if (false == string.IsNullOrEmpty(m_stCSV.aniTrigger.value))
		{
			m_objSrc.animator.SetBool(Animator.StringToHash("End"), true);
		}
	}
	public virtual bool Update(int nowTimestamp)
	{
		// 업데이트
		if (0 != endTimestamp)
		{
			// Catches up on every missed second; for example, with updateTimestamp 13000 and now
			// 16500, OnUpdate runs at 14000, 15000 and 16000.
			while (updateTimestamp + 1000 <= nowTimestamp)
			{
				updateTimestamp += 1000;

				// 버프 - 업데이트
				if (false == OnUpdate())
				{
					// OnUpdate returning false ends the buff at the current time, and this setter
					// also plays the sound.
					endTimestamp = nowTimestamp;
				}

				if (endTimestamp <= nowTimestamp)
				{
					break;
				}
			}
		}

		// 이펙트 - 종료 예고
		if (null != objEffect &&
			0 != m_nEffectNoticeTime && 
			m_nEffectNoticeTime <= nowTimestamp)
		{
			// After the notice time, toggles the effect's visibility every 0.1 s of smoothed frame
			// time.
			m_fEndNotice += GDateTime.smoothDeltaTime;
			if(0.1f/*CSV*/ <= m_fEndNotice)
			{
				objEffect.visible = !objEffect.visible;
				m_fEndNotice = 0.0f;
			}
		}

		// 버프 종료
		if (0 != endTimestamp && endTimestamp <= nowTimestamp)
		{
			// False signals that the buff has expired.
			return false;
		}

		return true;
	}
	/// <summary>
	/// Per-second hook; the base version keeps the buff alive, and returning false ends it.
	/// </summary>
	public virtual bool OnUpdate()
	{
		return true;
	}
	/// <summary>
	/// The base version handles nothing: it passes the amount through unchanged and returns false.
	/// </summary>
	public virtual bool UpdateValue(out int result, int amount)
	{
		result = amount;
		return false;
	}
	public virtual bool UpdateValue(int amount)
	{
		return false;
	}
}
