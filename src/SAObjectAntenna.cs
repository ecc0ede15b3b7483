/*
 * Runs one team's antenna object on the map: its HP, its fade-in and fade-out, periodic scoring,
 * and how it takes damage. Changes to createTimestamp and destroyTimestamp set the alpha to match
 * how far into the 0.3 s fade the room clock already is, then schedule the respawn sound or
 * removal. While enabled, a coroutine pays the team viewPoint score once per elapsed viewPeriod.
 * SetDamage has two passes: with sendRPC it only resolves invincibility and shield and forwards
 * the hit to the sender, and without it it applies buffs, HP loss and destruction.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SAObjectAntenna : SAObject
{
	/// <summary> 생성 시점. </summary>	
	private GCryptValue<int> m_cvCreateTimestamp;
	/// <summary> 소멸 시점. </summary>
	private GCryptValue<int> m_cvDestroyTimestamp;
	/// <summary> 갱신 시점. </summary>
	private GCryptValue<int> m_cvUpdateTimestamp;

	private Coroutine m_coroutineUpdate;

	/// <summary> 맵 오브젝트 안테나. </summary>
	public SAMapObjectAntenna mapObjAntenna { get; set; }

	/// <summary> 타입. </summary>
	public override E_OBJECT type { get { return E_OBJECT.Antenna; } }
	/// <summary> 체력 용량. </summary>
	public override int maxHP
	{
		get
		{
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			// The map's base antenna HP plus the team's bonus, e.g. 100 + 20 gives 120.
			return csvMap.atennaHP.value + GSingletonMono<SAPlayManager>.Inst.GetAntennaIncHP(team);
		}//get
	}//maxHP
	/// <summary> 크기. </summary>
	public override float size { get { return 2f; } }
	/// <summary> 갱신 시점. </summary>
	public int updateTimestamp
	{
		get { return m_cvUpdateTimestamp.value; }
		set { m_cvUpdateTimestamp.value = value; }
	}//updateTimestamp
	/// <summary> 생성 시점. </summary>
	public int createTimestamp
	{
		get { return m_cvCreateTimestamp.value; }
		set
		{
			// Only a changed value restarts the fade, so setting the same value again schedules
			// nothing.
			if (m_cvCreateTimestamp.value != value)
			{
				m_cvCreateTimestamp.value = value;

				alphaTarget = 1f;
				if (0 == value)
				{
					alpha = 1f;
				}//if
				else
				{
					// Elapsed milliseconds become a fraction of the 0.3 s fade, e.g. created 150
					// ms ago gives 0.15 / 0.3 = 0.5.
					float fValue = Mathf.Clamp01((GSingletonPun<GPhotonManager>.Inst.timeStamp - value) / 1000f / 0.3f);
					alpha = fValue;
					Invoke("_InvokeRespawn", (alpha - alphaTarget) / alphaSpeed);
				}//else
			}//if
		}//set
	}//createTimestamp
	/// <summary> 소멸 시점. </summary>
	public int destroyTimestamp
	{
		get { return m_cvDestroyTimestamp.value; }
		set
		{
			if (m_cvDestroyTimestamp.value != value)
			{
				m_cvDestroyTimestamp.value = value;
				if (0 != value)
				{
					// The alpha starts at 1 minus the elapsed fraction. With alphaSpeed at 1/0.3,
					// the delay equals the remaining fade time, e.g. alpha 0.5 waits 0.15 s before
					// removal.
					float fValue = Mathf.Clamp01((GSingletonPun<GPhotonManager>.Inst.timeStamp - value) / 1000f / 0.3f);
					alpha = 1f - fValue;
					alphaTarget = 0f;
					Invoke("_InvokeRemove", (alpha - alphaTarget) / alphaSpeed);
				}//if
			}//if
		}//set
	}//destroyTimestamp

	/// <summary> 기상 시 호출 됨. </summary>
	public override void Awake()
	{
		base.Awake();

		// 공격 불가능 레이어
		GLayer.SetLayer(gameObject, layerMask[(int)E_LAYER_MASK.Default]);

		// 알파 증감 속도 변경(0.3초)
		alphaSpeed = 1f / 0.3f;

		// Places the HP UI at the configured antenna name position.
		m_vUIHPPos = SAConfig.UI_ANTENNA_NAME_POS;
	}//Awake()

	/// <summary> 오브젝트 활성화시 호출. </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		// The guard keeps a second update coroutine from starting while one is still recorded.
		if (null == m_coroutineUpdate)
		{
			m_coroutineUpdate = StartCoroutine(OnUpdate());
		}//if
	}//OnEnable()

	/// <summary> 오브젝트 비활성화시 호출. </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		if (null != m_coroutineUpdate)
		{
			StopCoroutine(m_coroutineUpdate);
			// Clearing the reference lets the next OnEnable start a fresh coroutine.
			m_coroutineUpdate = null;
		}//if
	}//OnDisable()

	/// <summary> 갱신. </summary>
	private IEnumerator OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds(0.1f);
		yield return null;

		while (enabled)
		{
			// Scoring runs only in a room with a known room timestamp, on a created antenna, with
			// the feature switch on.
			if (GSingletonPun<GPhotonManager>.Inst.inRoom
				&& 0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp
				&& 0 != createTimestamp
				&& GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaLike)
			{
				if (0 == updateTimestamp)
				{
					// The first tick counts periods from creation time.
					updateTimestamp = createTimestamp;
				}//if

				int iTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
				int iIncTimestamp;
				{
					SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
					// The period in seconds becomes milliseconds, rounded up.
					iIncTimestamp = Mathf.CeilToInt((float)(csvMap.viewPeriod.value) * 1000f);
					// 게임 종료 시간 제외
					float fLimitTime;
					{
						SACSVMap.S_Data _csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
						fLimitTime = (float)(_csvMap.limitTime.value) + (float)(_csvMap.startDelay.value);
					}
					// Game end in milliseconds, as limitTime plus startDelay. If this is 0 or
					// less, no cutoff applies.
					int iEndDelayTimeStamp = (int)(fLimitTime * 1000f);

					// Catches up on every missed period. Example: period 5000, start 10000, now
					// 26000 pays three times and leaves updateTimestamp at 25000.
					while (updateTimestamp + iIncTimestamp < iTimestamp)
					{
						// 게임 중 벗어나면 중지
						if (!GSingletonPun<GPhotonManager>.Inst.inRoom
							|| (0 < iEndDelayTimeStamp && iEndDelayTimeStamp <= updateTimestamp))
						{
							break;
						}//if

						GSingletonMono<SAPlayManager>.Inst.UpdateScore(team, csvMap.viewPoint.value);
						updateTimestamp += iIncTimestamp;
					}//while
				}
			}//if

			yield return delay;
		}//while

		// Reached once the component is disabled, so OnEnable can start the loop again.
		m_coroutineUpdate = null;
	}//OnUpdate()

	/// <summary> 소멸되었을 때 호출. </summary>
	public override void Destroy()
	{
		base.Destroy();

		// Resetting createTimestamp to 0 makes the object fully opaque, while a destroyTimestamp
		// of 0 schedules nothing.
		createTimestamp = 0;
		destroyTimestamp = 0;
		updateTimestamp = 0;
	}//Destroy()

	/// <summary> 소멸 대기. </summary>
	public void SetDestroy()
	{
		hp = 0;
		// Adds 300 to the current room timestamp. The repair end below adds antennaRegenTime
		// seconds as milliseconds on top of that.
		destroyTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(5f * 60f);
		mapObjAntenna.repairEndTimestamp = destroyTimestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.antennaRegenTime.value * 1000f);
		mapObjAntenna.visibleObjDestroyed = true;

		// Removes the map object at once instead of waiting for the scheduled fade.
		_InvokeRemove();
	}//SetDestroy()

	/// <summary> 재 생성되었을 때 호출. </summary>
	private void _InvokeRespawn()
	{
		// A createTimestamp of exactly 1 skips the install sound.
		if (1 == createTimestamp)
		{
			return;
		}//if

		GSingletonMono<GSoundManager>.Inst.Add(GSingletonMono<SAPlayManager>.Inst.csvMap.antennaInstallSound.value, false, tmCache, false, 0f, true, 2f, 10f, 1f);
	}//_InvokeRespawn()

	/// <summary> 오브젝트 제거. </summary>
	private void _InvokeRemove()
	{
		mapObjAntenna.Remove();
	}//_InvokeRemove()

	/// <summary> 회복. </summary>
	public override void SetHeal(SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex)
	{ }

	/// <summary> 피해. </summary>
	public override bool SetDamage(SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
	{
		// Scales damage by the buff damage rate and rounds up, e.g. 10 at rate 0.25 gives 13.
		int iDamage = Mathf.CeilToInt(damage * (1f + buff.status.damageRate.value));
		SABuff buffShield = buff.Find(SACSVBuff.E_TYPE.Shield);
		int iResultShieldDamage = iDamage;

		// The forwarding pass never changes HP here and always returns false.
		if (sendRPC)
		{
			//cheat invincibility
			if (GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaInvincibility)
			{
				Invincibility = true;
			}
			else//if
			if (Invincibility = buff.Has(SACSVBuff.E_TYPE.Invincibility))
			{
				// 무적
			}//if
			else
			if (null != buffShield
				&& buffShield.UpdateValue(out iResultShieldDamage, iDamage))
			{
				// 쉴드 처리
				shieldResult = iDamage - iResultShieldDamage;
			}//if

			SAObjectPlayer objPlayer = _GetSender(sendType, sendIndex, type, index);
			if (null != objPlayer)
			{
				// Sends the unscaled damage together with the invincibility and shield results
				// worked out above.
				objPlayer.SendDamageObject(sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult, bulletIndex);
			}//if

			return false;
		}//if

		// 버프 처리
		if (0 != buffID)
		{
			// Buffs are added before the invincibility check, so they apply even when the hit does
			// no damage.
			buff.Add(buffID, 0, 0, 0, timestamp);
		}//if
		if (0 != costumeBuffID)
		{
			buff.Add(costumeBuffID, 0, 0, 0, timestamp);
		}//if

		// An invincible hit shows the no-damage text and leaves HP unchanged.
		if (Invincibility)
		{
			SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
			return false;
		}//if
		else
		if (0 < shieldResult)
		{
			// 이펙트 처리!!
			iResultShieldDamage -= shieldResult;
			// The shield absorbs shieldResult, e.g. 13 damage with shieldResult 5 passes 8 and
			// lowers the shield by 5.
			if (null != buffShield)
			{
				buffShield.UpdateValue(shieldResult);
			}//if

			SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));
		}//if

		if (base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, iResultShieldDamage, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex))
		{
			// 이미 체력 바닥인 상태
			if (0 == hp)
			{
				// An antenna already at 0 HP is not destroyed a second time.
				return false;
			}//if

			hp -= iResultShieldDamage;

			if (0 >= hp)
			{
				// Destruction timing uses the hit's timestamp argument, not the current room time.
				destroyTimestamp = timestamp + Mathf.CeilToInt(5f * 60f);
				mapObjAntenna.repairEndTimestamp = destroyTimestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.antennaRegenTime.value * 1000f);
				Invoke("_InvokeRemove", (alpha - alphaTarget) / alphaSpeed);

				GSingletonMono<GSoundManager>.Inst.Add(GSingletonMono<SAPlayManager>.Inst.csvMap.antennaDestroySound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f);
				mapObjAntenna.visibleObjDestroyed = true;
				if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
				{
					if (GSingletonMono<SAPlayManager>.Inst.myPlayer.team != team)
					{
						SAActon.Log(SAActon.E_TYPE.DestroyAtenna, 0, 1);
					}//if
				}//if

				if (E_OBJECT.Player == sendType)
				{
					// Only kills by players are counted per attacker.
					GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyAntennaCount, sendIndex, 1);
				}//if
				
				// Clamps negative HP to 0 so later hits stop at the check above.
				hp = 0;

				// The voice line plays only when the local player landed the kill with a known
				// character.
				if (E_OBJECT.Player == sendType
					&& null != GSingletonMono<SAPlayManager>.Inst.myPlayer
					&& GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex
					&& 0 != charID)
				{
					SACSVCharacterVoice.S_Data csvData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(charID);
					if (null != csvData.destroyObject
						&& 0 < csvData.destroyObject.Length)
					{
						// Picks a random index from 0 up to but not including Length.
						int iRandom = Random.Range(0, csvData.destroyObject.Length);
						GSingletonMono<GSoundManager>.Inst.Add(csvData.destroyObject[iRandom].value, false, GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache, false, 0f, true, 2f, 10f, 1f);
					}//if
				}//if

				// 오브젝트 파괴 메시지
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessageKill>().Antenna(sendIndex, index);

				// 랭킹 포인트
				GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint(sendIndex, 5);
			}//if

			// Returns true whenever the base accepted the damage, whether or not the antenna was
			// destroyed.
			return true;
		}//if

		return false;
	}//SetDamage()
}//SAObjectAntenna
