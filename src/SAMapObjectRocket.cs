/*
 * Runs one team's launch cannon on the map. Assigning a team spawns the cannon, and the cannon
 * counts down to activation. After that, respawnTimestamp drives a timeline: a rider is attached
 * to the cannon, launched on a bullet toward one of tmTargetPos, and the cannon later becomes
 * usable again. Update walks that timeline each frame from the Photon clocks, while SetRide,
 * GetData and SetData carry the timestamps, indices and in-flight bullet pose. _SetFire is shared
 * by Update and SetData. The countdown widget is fetched lazily and released by assigning null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAMapObjectRocket : MonoBehaviour
{
	public const float SIZE = 3.0f;

	/// <summary>
	/// Landing points for the rocket; _SetFire reads the entry at targetIndex, so targetIndex has
	/// to stay inside this array.
	/// </summary>
	public Transform[]					tmTargetPos			= null;
	/// <summary>
	/// Parent for the spawned cannon; the team setter zeroes the cannon's local transform so it
	/// sits exactly here.
	/// </summary>
	public Transform					tmPos				= null;

	public SAMap map { get; set; }
	public int index { get; set; }
	public PunTeams.Team team
	{
		get { return m_eTeam; }
		// The cannon is spawned only while none exists, so a later team change keeps the first
		// cannon; a team other than red or blue spawns nothing and Update then returns early.
		set
		{
			m_eTeam = value;
			if(null == m_objCannon)
			{
				switch(m_eTeam)
				{
				case PunTeams.Team.red:		m_objCannon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectCannon>("Map_Common/Object/Prefabs/object_cannon_red", true, tmPos); break;
				case PunTeams.Team.blue:	m_objCannon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectCannon>("Map_Common/Object/Prefabs/object_cannon_blue", true, tmPos); break;
				}
			}
			if(null != m_objCannon)
			{
				m_objCannon.tmCache.localPosition = Vector3.zero;
				m_objCannon.tmCache.localRotation = Quaternion.identity;
				m_objCannon.tmCache.localScale = Vector3.one;
			}
		}
	}
	public Transform tmCache
	{
		get
		{
			// Cached on the first read after the cannon exists; before that it returns null.
			if(null == m_tmCache && null != m_objCannon) { m_tmCache = m_objCannon.tmCache; }
			return m_tmCache;
		}
	}

	public SAUIObjectRocketTime uiObjTime
	{
		get
		{
			if(null == m_uiObjTime)
			{
				// The first read pulls a widget from the UI pool, pins it to the cannon in world
				// space and shows it; if the pool gives none, null is returned and the next read
				// tries again.
				if(null != (m_uiObjTime = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectRocketTime>()))
				{
					m_uiObjTime.uiWorldToScreen.target			= m_objCannon.tmCache;
					m_uiObjTime.uiWorldToScreen.wolrdLocalPos	= SAConfig.UI_ROCKET_TIME_POS;
					m_uiObjTime.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
				}
			}
			return m_uiObjTime;
		}
		set
		{
			// Only null is acted on: it hides the widget and drops the reference so the next read
			// fetches a fresh one; assigning a non-null value does nothing.
			if(null == value && null != m_uiObjTime)
			{
				m_uiObjTime.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
				m_uiObjTime = null;
			}
		}
	}

	/// <summary>
	/// Timestamps and indices are held in GCryptValue fields and exposed as plain ints.
	/// </summary>
	public int activeTimestamp										{ get { return m_cvActiveTimestamp.value; } set { m_cvActiveTimestamp.value = value; } }
	public int respawnTimestamp										{ get { return m_cvRespawnTimestamp.value; } set { m_cvRespawnTimestamp.value = value; } }
	public int countdownEndTimestamp								
	{ 
		get 
		{
			// Launch time in ms: rocketRespawnTime seconds before respawnTimestamp. Example:
			// respawnTimestamp 50000 with rocketRespawnTime 10 gives 40000, so the flight phase
			// runs from 40000 to 50000.
			return respawnTimestamp - (int)(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000.0f);
		}
	}
	/// <summary>
	/// Seconds until launch, clamped to 0; like respawnLeftTime it is measured against timeStamp,
	/// not serverTimestamp.
	/// </summary>
	public float countdownLeftTime									{ get { if(countdownEndTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp) return 0.0f; return (float)(countdownEndTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000.0f; } }
	/// <summary>
	/// Not clamped, so it goes negative once respawnTimestamp has passed.
	/// </summary>
	public float respawnLeftTime									{ get { return (float)(respawnTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000.0f; } }
	public int targetIndex											{ get { return m_cvTargetIndex.value; } set { m_cvTargetIndex.value = value; } }
	public int playerIndex											{ get { return m_cvPlayerIndex.value; } set { m_cvPlayerIndex.value = value; } }

	public SAObjectBullet objBullet									{ get { return m_objBullet; } }
	public bool enableUse 
	{
		get 
		{
			// True once the activation time is reached and no flight is pending; Update sets
			// respawnTimestamp back to 0 when a flight ends.
			if(	GSingletonPun<GPhotonManager>.Inst.serverTimestamp >= activeTimestamp && 0 == respawnTimestamp)
				return true;
			return false;
		}
	}
	
	void Update()
	{
		// Nothing runs outside a room, before the room start time is known, after game over, or
		// before a cannon exists.
		if(false == GSingletonPun<GPhotonManager>.Inst.inRoom) { return; }
		if(0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp) { return; }
		if(true == GSingletonMono<SAPlayManager>.Inst.gameOver) { return; }
		if(null == m_objCannon) { return; }

		//! 발사 대기시간 체크
		if(	GSingletonPun<GPhotonManager>.Inst.serverTimestamp	< 
			GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + Mathf.CeilToInt((GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value * 1000.0f)))
		{ return; }

		//! 캐논 활성화 시간 체크
		if(0 == activeTimestamp) 
		{ 
			// Derived once from the room start as roomUpdateTimestamp + startDelay +
			// rocketActiveTime in ms, each rounded up. Example: 100000 + 3000 + 30000 = 133000. A
			// nonzero value received through SetData skips this.
			activeTimestamp = 
				GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + 
				Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value * 1000.0f) +
				Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketActiveTime.value * 1000.0f);
		}
		// Before activation the cap stays shown and the widget counts down the seconds left to
		// activeTimestamp.
		if(activeTimestamp > GSingletonPun<GPhotonManager>.Inst.serverTimestamp )
		{
			m_objCannon.visibleCap = true;
			uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Active, (activeTimestamp-GSingletonPun<GPhotonManager>.Inst.serverTimestamp) / 1000.0f, this);
			return;
		}
		else
		{
			//! 로켓 발사 후 폭파된 경우 
			if(null != m_objBullet && null == m_objBullet.objRiderPlayer)
			{
				if(null != m_objPlayer)
				{
					GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_BOOM), false, m_objPlayer.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
				}
				// A bullet whose rider is gone counts as exploded. Clearing the bullet and setting
				// playerIndex to 0 keeps _SetFire from launching a second bullet for the same
				// flight.
				m_objBullet = null;
				m_objPlayer = null;
				playerIndex = 0;
			}
			
			//! 쿨타임 중 비시전 상태라면 
			if(false == GSingletonMono<SAPlayFuncManager>.Inst.enableUseRocket)
			{
				// Rocket use is disabled, so the widget shows a full bar and no time.
				uiObjTime.uiLabelTime.text = "N/A";
				uiObjTime.uiProgressBarTime.value = 1.0f;
			}
			//! 시전 처리 
			else if(0 != respawnTimestamp)
			{
				// The rider phase opens 2000 ms before launch. With respawnTimestamp 50000 and
				// rocketRespawnTime 10: 38000 to 40000 is the countdown, 40000 to 50000 the
				// flight, and at 50000 the rocket resets.
				if(respawnTimestamp - (int)(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000.0f) - 2000 <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
				{
					if(respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp) 
					{
						// Flight over: hiding the widget and zeroing respawnTimestamp makes
						// enableUse true again.
						uiObjTime		= null;
						respawnTimestamp = 0;
					}
					else 
					{
						// _SetFire returns false until launch, so the else branch is the
						// two-second countdown. From launch on it runs every frame, creating the
						// bullet once and keeping the rider attached to it.
						if(_SetFire(true))
						{
							uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Respawn, respawnLeftTime, this);
							// The cap is shown again only while the cannon reports its idle state.
							if(true == m_objCannon.isIdleState) 
							{ 
								m_objCannon.visibleCap = true;
							}
						}
						else 
						{ 
							uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Countdown, countdownLeftTime, this);
							m_objCannon.motion = SAObjectCannon.E_MOTION.Ready;
							m_objCannon.visibleCap = false;

							// The rider is looked up by playerIndex each frame so its pose follows
							// the cannon's Ready motion.
							SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
							if(null != objPlayer)
							{
								objPlayer.cannonMotion = SAObjectPlayer.E_CANNON_MOTION.Ready;
							}
						}
					}
				}
			}
			else
			{
                // No flight pending: cap hidden and widget released.
                m_objCannon.visibleCap		= false;
				uiObjTime					= null;
			}
		}
	}

	/// <summary>
	/// Releases the widget, clears the indices and returns the cannon to the play manager's pool; a
	/// later team assignment would spawn a new cannon.
	/// </summary>
	public void Destroy()
	{
		uiObjTime		= null;
		targetIndex		= 0;
		playerIndex		= 0;
		if(null != m_objCannon)
		{
			m_objCannon.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objCannon.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objCannon		= null;
		}
	}

	/// <summary>
	/// Records a flight's timing, target and rider. With senderIndex -1 the values are stored but
	/// no one is attached; otherwise the rider is parented at the cannon's ready point with a
	/// zeroed local transform.
	/// </summary>
	public void SetRide(int senderIndex, int respawnTimestamp, int targetIndex)
	{
		this.respawnTimestamp	= respawnTimestamp;
		this.targetIndex		= targetIndex;
		playerIndex				= senderIndex;
		if(-1 != senderIndex)	
		{
			SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
			if(null != objPlayer)
			{
				objPlayer.ride					= true;
				objPlayer.tmCache.parent		= m_objCannon.tmReadyPos;
				objPlayer.tmCache.localPosition	= Vector3.zero;				
				objPlayer.tmCache.localRotation	= Quaternion.identity;
				objPlayer.tmCache.localScale	= Vector3.one;
				if(null != objPlayer.objSync)
				{
					// The sync object's position and targets are reset to the new world pose so
					// its interpolation starts from the ready point.
					objPlayer.objSync.position	= objPlayer.tmCache.position;
					objPlayer.objSync.rotation	= objPlayer.tmCache.rotation;
					objPlayer.objSync.ResetPos();
					objPlayer.objSync.ResetTargetPos();
				}
			}
		}
	}
	
	
    //! Private Variables 
	SAUIObjectRocketTime					m_uiObjTime				= null;
	GCryptValue<int>						m_cvActiveTimestamp		= 0;
	GCryptValue<int>						m_cvRespawnTimestamp	= 0;
	GCryptValue<int>						m_cvTargetIndex			= 0;
	GCryptValue<int>						m_cvPlayerIndex			= 0;
	PunTeams.Team							m_eTeam					= PunTeams.Team.none;

	Transform								m_tmCache				= null;

	SAObjectCannon							m_objCannon				= null;
	SAObjectBullet							m_objBullet				= null;
	SAObjectPlayer							m_objPlayer				= null;
	/// <summary>
	/// Returns false before launch time and true from then on. A bullet is created only when none
	/// exists and playerIndex is nonzero; the rider is re-parented to the bullet on every call.
	/// </summary>
	bool _SetFire(bool playSound)
    {
		if (respawnTimestamp - (int)(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000.0f) > GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            return false;
        }
        
        if (null == m_objBullet && 0 != playerIndex)
        {
            Vector3 vFirePos	= m_objCannon.tmFirePos.position;
            Vector3 vTargetPos	= tmTargetPos[targetIndex].position;

            // The bullet gets the normalized direction from the fire point to the target, that
            // distance as its range, and the target point itself.
            Vector3 vDir = vTargetPos - vFirePos;
			bool bSearchType = false;
			SACSVBullet.GetSearchType(GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value, out bSearchType);
			// Damage is the map's rocket damage plus the team's cannon attack increase.
			m_objBullet = SAObjectBullet.Create(
                GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value,
				null, 
				vFirePos, vDir.normalized, vDir.magnitude, vTargetPos,
				playerIndex, SAObject.E_OBJECT.Rocket, 0,
				GSingletonMono<SAPlayManager>.Inst.csvMap.rocketDamage.value + GSingletonMono<SAPlayManager>.Inst.GetCannonIncAttack(team),
				0, 0, 0, 0, 0, 0,
				SACSVSkill.E_TARGET.Both, 0, team, vFirePos);
            m_objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
            // Update treats this rider becoming null as the rocket having exploded.
            m_objBullet.objRiderPlayer = m_objPlayer;

			// The Fire motion and fire sound happen only in the call that creates the bullet.
			if(true == playSound)
			{
				m_objCannon.motion = SAObjectCannon.E_MOTION.Fire;
				if(null != m_objPlayer)
				{
					GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_FIRE), false, m_objPlayer.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
				}
			}
		}
		if(null != m_objBullet && null != m_objPlayer)
		{
			m_objPlayer.cannonMotion		= SAObjectPlayer.E_CANNON_MOTION.Fire;
			// Parenting to the bullet with a zeroed local transform makes the rider travel with
			// the rocket.
			m_objPlayer.tmCache.parent		= m_objBullet.tmCache;
			m_objPlayer.tmCache.localPosition= Vector3.zero;				
			m_objPlayer.tmCache.localRotation= Quaternion.identity;
			m_objPlayer.tmCache.localScale	= Vector3.one;
		}
		return true;
    }

	public SAData.S_Rocket GetData()
	{
		// Snapshot of the rocket's state for SetData; pos and rot are filled only while a bullet
		// exists and otherwise keep their defaults.
		SAData.S_Rocket data			= new SAData.S_Rocket();
		data.index						= index;
		data.activeTimestamp			= activeTimestamp;
		data.respawnTimestamp			= respawnTimestamp;
		data.targetIndex				= targetIndex;
		data.playerIndex				= playerIndex;
		if(null != m_objBullet)
		{
			data.pos					= SAData.S_Vector3.Set(m_objBullet.tmCache.position);
			data.rot					= SAData.S_Quaternion.Set(m_objBullet.tmCache.rotation);
		}
		return data;
	}
	public void SetData(SAData.S_Rocket data)
	{
		// Any local rider and bullet are torn down first, because SetRide re-parents the rider and
		// _SetFire creates a bullet only when none exists.
		activeTimestamp = data.activeTimestamp;
		//! 잔환경 정리 
		if(null != m_objPlayer)
		{
			// The rider goes back under the play manager's transform before the bullet it is
			// parented to is pooled.
			m_objPlayer.tmCache.parent		= GSingletonMono<SAPlayManager>.Inst.tmCache;
			m_objPlayer						= null;
		}
		if(null != m_objBullet)
		{
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBullet.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objBullet						= null;
		}

		//! Ride 설정
		SetRide(data.playerIndex, data.respawnTimestamp, data.targetIndex);

		//! cannon 초기화
		if(null != m_objCannon) 
		{ 
			// The cannon's motion is reset so a previous Fire or Ready pose does not carry over.
			m_objCannon.motion				= SAObjectCannon.E_MOTION.Default;
		}

		//! 발사 처리 
		if(0 != playerIndex && true == _SetFire(true) && null != m_objBullet)
		{
			// If the snapshot is past launch time, the freshly fired bullet is moved to the
			// snapshot pose so the flight continues from where it was.
			m_objBullet.tmCache.position	= data.pos.value;
			m_objBullet.tmCache.rotation	= data.rot.value;
		}
	}
}
