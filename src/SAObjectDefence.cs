/*
 * Runs a defence turret: it turns a head toward an aim point, fires bullets, queued damage or a
 * summon from its CSV row, takes hits through buffs and shields, and drives its animator through
 * hide, wake, attack and destroy states. SetAttack reads a JSON list of target indices and chooses
 * an aim point. It then assigns targetPos, which clamps the point to the attack distance and
 * restarts the head turn that Update plays over moveDelay seconds. SetDamage runs in two passes:
 * with sendRPC it settles invincibility and shield absorption and forwards the hit through the
 * sending player without touching hp, and without sendRPC it applies buffs, shield and hp loss and
 * handles destruction. csv and mapObjDefence must be assigned before most members are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZeroFormatter;
using Newtonsoft.Json;

public class SAObjectDefence : SAObject
{
	public static int		ANI_ID_ATTACK			= Animator.StringToHash("Attack");
	public static int		ANI_ID_VISIBLE			= Animator.StringToHash("Visible");

	public enum	E_STATE
	{
		Hide,
		Wake,
		Attack,
		Destroy,
		//-------
		Total
	}

	/// <summary>
	/// isAniAttack compares ANI_STR_ATTACK with the tag of the current state on animator layer 0.
	/// </summary>
	public const string		ANI_STR_ATTACK			= "Attack";
	public const string		ANI_STR_OFF				= "Off";
	public const string		ANI_STR_READY			= "Ready";

	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public const float		moveDelay				= 0.1f;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public Transform		tmHead;
	/// <summary>
	/// Disabled in OnEnable and enabled only by SetState(Wake), so the head stays invisible until
	/// the defence wakes.
	/// </summary>
	public Renderer			rendererHead;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private float			m_fTime					= 0f;
	/// <summary>
	/// Head rotation captured when a new aim point is accepted; Update slerps from it toward
	/// m_qTarget.
	/// </summary>
	private Quaternion		m_qNow					= Quaternion.identity;
	private Quaternion		m_qTarget				= Quaternion.identity;
	/// <summary>
	/// Aim point already clamped to attackDistance; SetAttack also uses it as the bullet target and
	/// the summon position.
	/// </summary>
	private Vector3			m_vTargetPos			= Vector3.zero;
	/// <summary>
	/// Total means no state has been set yet; SetState overwrites it on every call.
	/// </summary>
	private E_STATE			m_eState				= E_STATE.Total;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public SACSVIngameDefenceObject.S_Data	csv
	{
		get; set;
	}
	public SAMapObjectDefence	mapObjDefence
	{
		get; set;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override E_OBJECT		type
	{
		get
		{
			return E_OBJECT.Defence;
		}
	}
	public override int				id
	{
		get
		{
			return csv.id.value;
		}
	}
	public override PunTeams.Team	team
	{
		get
		{
			return base.team;
		}
		set
		{
			// Also pushes the team to uiHP, so uiHP must exist when team is set; SetState(Destroy)
			// sets uiHP to null.
			base.team	= value;

			uiHP.team	= team;
		}
	}
	public override int				maxHP
	{
		get
		{
			// Base hp from the CSV row plus a team-dependent bonus, read on every access: 1000 +
			// 200 gives 1200, and the result changes if team changes.
			return csv.hp.value + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncHP( team );
		}
	}
	public override float			size
	{
		get
		{
			return csv.size.value;
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public Vector3					targetPos
	{
		set
		{
			// Changes with a squared distance under 0.001 (about 0.032 units) are ignored, so
			// re-sending nearly the same point does not restart the head turn.
			if( 0.001f <= ( m_vTargetPos - value ).sqrMagnitude )
			{
				Vector3	vPos	= tmCache.position;
				Vector3	vDir	= value - vPos;
				float	fDist	= vDir.magnitude;
						// Keeps the direction but caps the reach: a point 30 units away with
						// attackDistance 20 becomes the point 20 units along the same line.
						fDist	= Mathf.Min( fDist, csv.attackDistance.value );

				// Restarting the timer and taking the current head rotation as the start lets
				// Update blend from wherever the head points now.
				m_fTime		= 0f;
				m_vTargetPos= vPos + vDir.normalized * fDist;
				m_qNow		= tmHead.rotation;
			}
		}
	}
	public bool						isAniAttack
	{
		get
		{
			AnimatorStateInfo	animationInfo	= animator.GetCurrentAnimatorStateInfo( 0 );
			if( animationInfo.IsTag( ANI_STR_ATTACK ) )
			{
				// normalizedTime under 1 means the first pass of the tagged clip is unfinished;
				// once it reaches 1 the attack counts as over even if the state is still playing.
				if( 1f > animationInfo.normalizedTime )
				{
					return true;
				}
			}
			return false;
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		GLayer.SetLayer( this.gameObject, layerMask[ 12 ] );

		m_vUIHPPos	= SAConfig.UI_DEFENCE_NAME_POS;
	}
	public override void Update()
	{
		base.Update();

		// Only a living defence turns its head; at 0 hp it keeps its last rotation.
		if( 0 < hp )
		{
			// The turn lasts moveDelay seconds after each new aim point: with a 0.02 s
			// smoothDeltaTime, fLerp goes 0.2, 0.4 … 1.0 over five frames, after which the
			// rotation is left alone.
			if( m_fTime < moveDelay )
			{
				m_fTime += GDateTime.smoothDeltaTime;

				Vector3	vDir	= m_vTargetPos - tmCache.position;
				if( 0.001f <= vDir.sqrMagnitude )
				{
					Vector3	vEuler		= Quaternion.LookRotation( vDir.normalized, Vector3.up ).eulerAngles;
							vEuler.y	-= 90f;

					m_qTarget		= Quaternion.Euler( vEuler );
					float	fLerp	= Mathf.Clamp01( m_fTime / moveDelay );
					tmHead.rotation	= Quaternion.Slerp( m_qNow, m_qTarget, fLerp );
				}
			}
		}
	}
	public override void OnEnable()
	{
		base.OnEnable();

		rendererHead.enabled	= false;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override void SetHeal( E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex )
	{
	}
	public override bool SetDamage( E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex )
	{
		float	fDamage		= damage;
		float	fRate		= 1f;
		// Damage is scaled by one plus the buff damage rate and rounded up: 100 damage with a 0.15
		// rate gives ceil(115) = 115, and a -0.5 rate gives 50.
		int		calcDamage	= Mathf.CeilToInt( fDamage * ( fRate + buff.status.damageRate.value ) );



		SABuff	buffShield	= buff.Find( SACSVBuff.E_TYPE.Shield );
		// shieldSub begins as the full hit and ends as the part that gets past the shield.
		int		shieldSub	= calcDamage;
		// Sending pass: the hit is settled here and forwarded through the sending player with the
		// raw damage value plus the invincibility and shield results; local hp is not changed and
		// false is returned.
		if( sendRPC )
		{
			// The assignment stores the invincibility check in the parameter so the forwarded call
			// carries it.
			if( false == ( Invincibility = buff.Has( SACSVBuff.E_TYPE.Invincibility ) ) )
			{
				if( null != buffShield )
				{
					if( buffShield.UpdateValue( out shieldSub, calcDamage ) )
					{
						// shieldResult is the hit minus what UpdateValue left in shieldSub: 115
						// with 40 left gives 75.
						shieldResult	= calcDamage - shieldSub;
					}

				}
			}
			SAObjectPlayer	sender	= _GetSender( sendType, sendIndex, this.type, this.index );
			if( null != sender )
			{
				sender.SendDamageObject( sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult, bulletIndex );
			}
			return false;
		}
		// Receiving pass: buffs carried by the hit are added even when the defence is invincible.
		if( 0 != buffID )		buff.Add( buffID, 0, 0, 0, timestamp );
		if( 0 != costumeBuffID )buff.Add( costumeBuffID, 0, 0, 0, timestamp );

		// Invincibility arrives from the sender, so the receiver only shows the no-damage text and
		// stops.
		if( Invincibility )
		{
			SAUIPlayDamage.Create( tmCache, Localization.Get( "TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE" ) );
			return false;
		}
		else
		{
			if( 0 < shieldResult )
			{
				// The receiver recomputes calcDamage from its own buffs, then removes the absorbed
				// part the sender reported: 115 - 75 leaves 40 for hp, and the shield buff is
				// charged 75.
				shieldSub	-= shieldResult;
				if( null != buffShield )
				{
					buffShield.UpdateValue( shieldResult );
				}
				SAUIPlayDamage.Create( tmCache, Localization.Get( "TEXT_INGAME_DAMAGE_TEXT_SHIELD" ) );
			}
		}

		// hp changes only when the base SetDamage accepts the hit; the hp == 0 check keeps a
		// defence already at 0 from being destroyed and counted again.
		if( base.SetDamage( sendType, sendIndex, charID, skillID, buffID, costumeBuffID, shieldSub, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex ) )
		{
			if( hp == 0 )
				return false;

			hp	-= shieldSub;
			if( 0 >= hp )
			{
				// Destruction: the map object records the repair timestamp, then stats, messages
				// and voice follow, and hp is clamped so overkill never leaves it negative.
				mapObjDefence.SetRepairTimestamp( timestamp );

				// The action log is written only when the local player is on a different team from
				// the defence.
				if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.team != mapObjDefence.team )
				{
					SAActon.Log( SAActon.E_TYPE.DestroyDefence, 0, 1 );
				}

				// Only a player attacker is credited: one destroy count, 5 like points and a kill
				// message naming the attacker and this defence.
				if( E_OBJECT.Player == sendType )
				{
					GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo( GSingletonMono<SAPlayManager>.Inst.hashDestroyDefenceCount, sendIndex, 1 );
					GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint( sendIndex, 5 );

					GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessageKill>().Defence( sendIndex, index );
				}

				hp	= 0;

				// Only the client whose player made the kill plays a voice line; Random.Range with
				// ints excludes the upper bound, so any index from 0 to Length - 1 can be picked.
				if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex )
				{
					SACSVCharacterVoice.S_Data	voice	= GSingleton<SACSVManager>.Inst.characterVoice.GetData( charID );
					if( null != voice.destroyObject && 0 < voice.destroyObject.Length )
					{
						int	count	= UnityEngine.Random.Range( 0, voice.destroyObject.Length );
						GSingletonMono<GSoundManager>.Inst.Add( voice.destroyObject[ count ].value, false, GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache, false, 0f, true, 2f, 10f, 1f );
					}
				}
			}
			// true means the base accepted the hit, whether or not it destroyed the defence.
			return true;
		}
		return false;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public void	SetAttack( int damage, string jsonSearchIndex, int timestamp )
	{
		Vector3	vTargetPos	= Vector3.zero;

		// A null or empty list keeps the default aim straight ahead of the head from the first
		// attack point at attackDistance.
		List<S_Index>	listIndex	= JsonConvert.DeserializeObject<List<S_Index>>( jsonSearchIndex );
		vTargetPos	= tmAttackPos[0].position + tmHead.forward * csv.attackDistance.value;
		if( null != listIndex && 0 < listIndex.Count )
		{
			SAObject	objIndexTarget	= SAObject.GetIndexTarget( listIndex[0] );
			if( null != objIndexTarget )
			{
				SACSVBullet.S_Data	sCSV	= GSingleton<SACSVManager>.Inst.bullet.GetData( csv.bulletID.value );
				// Bullets whose data has a positive maxHeight aim at the target's root position,
				// others at its hit point.
				if( 0f <  sCSV.maxHeight.value )
				{
					vTargetPos	= objIndexTarget.tmCache.position;
				}
				else
				{
					vTargetPos	= objIndexTarget.tmHitPos.position;
				}
			}
		}

		// Going through targetPos clamps the point and may restart the head turn; every later use
		// reads the clamped m_vTargetPos.
		targetPos	= vTargetPos;
		Vector3	vBulletBeginPos	= tmAttackPos[0].position;
		Vector3	vDir			= ( m_vTargetPos - vBulletBeginPos ).normalized;

		GSingletonMono<GSoundManager>.Inst.Add( csv.attackSound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f );

		// A non-zero summonID spawns a summon at the aim point in addition to the attack below.
		if( 0 != csv.summonID.value )
		{
			GSingletonMono<SAPlayManager>.Inst.summon.Add( type, index, csv.summonID.value,
															m_vTargetPos, tmCache.rotation,
															0, 0, csv.summonDamage.value,
															0, 0, 0, 0 );
		}
		// With no bullet, the damage is queued straight onto the searched targets, and only when
		// it is positive.
		if( 0 == csv.bulletID.value )
		{
			if( 0 < damage )
			{
				skill.AddQueueDamage(	0, damage, 0, 0,
										listIndex,
										this.type, this.index,
										0, 0,
										0, 0, timestamp );
			}
		}
		else
		{
			SACSVBullet.S_Data	sCSV	= GSingleton<SACSVManager>.Inst.bullet.GetData( csv.bulletID.value );
			float	fDist	= csv.attackDistance.value;
			int		delayMS	= 0;
			// At least one shot is fired, and each further shot waits continuousAttackDelay more
			// seconds in whole milliseconds rounded up: 3 shots at 0.15 s go out at 0, 150 and 300
			// ms.
			int		attackCount	= Mathf.Max( 1, sCSV.continuousAttackCount.value );
			bool	searchType	= false;
					SACSVBullet.GetSearchType( csv.bulletID.value, out searchType );
			for( int i0=0; i0<attackCount; i0++ )
			{
				// Both the bullet damage and the summon damage get the team's defence attack
				// bonus.
				skill.AddQueueBullet( delayMS,
										csv.bulletID.value,
										vBulletBeginPos, vDir, fDist, m_vTargetPos,
										index, E_OBJECT.Defence,
										damage + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncAttack( team ), csv.summonDamage.value + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncAttack( team ),
										0, 0,
										listIndex, searchType,
										0, 0, 0,
										SACSVSkill.E_TARGET.Enemy, 0,
										team, timestamp,
										tmCache.position, layerMask[ 1 ] );
				delayMS	+= Mathf.CeilToInt( sCSV.continuousAttackDelay.value * 1000f );
			}
		}
	}
	//------------------------------------------------------------------------
	// 
	//------------------------------------------------------------------------
	public void	SetState( E_STATE state, bool playSound )
	{
		// Every state but Hide can play its sound when playSound is set; only Destroy sets the map
		// object's visibleObjDestroyed to true, and the others reset it to false.
		m_eState	= state;
		switch( state )
		{
		case E_STATE.Hide:
			{
				animator.SetBool( ANI_ID_VISIBLE, false );
				mapObjDefence.visibleObjDestroyed	= false;
			}
			break;
		case E_STATE.Wake:
			{
				animator.SetBool( ANI_ID_VISIBLE, true );
				rendererHead.enabled				= true;

				if( playSound )
				{
					GSingletonMono<GSoundManager>.Inst.Add( csv.wakeUpSound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f );
				}

				mapObjDefence.visibleObjDestroyed	= false;
			}
			break;
		case E_STATE.Attack:
			{
				animator.SetTrigger( ANI_ID_ATTACK );

				if( playSound )
				{
					GSingletonMono<GSoundManager>.Inst.Add( csv.attackSound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f );
				}

				mapObjDefence.visibleObjDestroyed	= false;
			}
			break;
		case E_STATE.Destroy:
			{
				// Clearing uiHP detaches the health display; the team setter writes to uiHP, so a
				// new one is needed before team is set again.
				uiHP								= null;
				animator.SetBool( ANI_ID_VISIBLE, false );

				if( playSound )
				{
					GSingletonMono<GSoundManager>.Inst.Add( csv.destroySound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f );
				}

				mapObjDefence.visibleObjDestroyed	= true;
			}
			break;
		}
	}
}
