/*
 * Moves a pooled projectile each frame from its start toward a fixed point or a tracked target,
 * optionally along a sine height arc. When its path ends, it applies damage, heal, pull or push,
 * summons and effects. Create fills every field from the bullet CSV and the caller's arguments,
 * picks the target point and speed, and activates the object. Update then advances it, stopping
 * early at walls or, for directional bullets, at the first target hit. At path end, Update may
 * first wait out the CSV destroy delay. It then releases any rider player at the end point,
 * applies area damage, and returns the bullet to its pool or bullet list before disabling itself.
 */
using UnityEngine;

public class SAObjectBullet : SAObject {
	/// <summary>
	/// Straight-line length from the start to the initial target point, set once in Create. The arc
	/// height divides the remaining distance by it.
	/// </summary>
	private float m_fTotalDistance;
	private float m_fHeight;						// 높이
	/// <summary>
	/// Counts down by frame time. Directional bullets hit only when it is at or below 0, and
	/// penetrating ones reset it to damageDelay after each hit.
	/// </summary>
	private float m_fApplyTime;						// damage or heal 주기
	private SAObject m_objSearchIgnore;				// 해당 object와 충돌 대상 제외 ( 서치에서 첫번째로 있는 object )
	private GCryptValue<int> m_cvDamage;
	private GCryptValue<int> m_cvSummonDamage;
	private GCryptValue<int> m_cvHeal;
	private GCryptValue<int> m_cvSenderIndex;
	private GCryptValue<int> m_cvCharID;
	private GCryptValue<int> m_cvSkillID;
	private GCryptValue<int> m_cvCostumeBuffID;
	private GCryptValue<int> m_cvBuffID;
	private GCryptValue<int> m_cvSeq;
	private GCryptValue<float> m_cvMoveSpeed;
	private GCryptValue<float> m_cvDestroyDelay;
	private GCryptValue<E_OBJECT> m_cvSendType;
	private GCryptValue<SACSVSkill.E_TARGET> m_cvTargetType;
	/// <summary>
	/// Point the bullet flies toward. While objTarget is set, it is overwritten each frame with the
	/// target's hit position.
	/// </summary>
	private Vector3 m_vTargetPos = Vector3.zero;

	public SACSVBullet.S_Data csv { get; set; }     // csv bullet
	public PunTeams.Team senderTeam { get; set; }           // team
	public SAObjectPlayer objRiderPlayer { get; set; }          // 같이 날아가는 플레이어
	public Vector3 initPos { get; set; }        // 위치
	public Vector3 initMoveDir { get; set; }        // 방향
	public int colLayerMask { get; set; }       // 충돌 오브젝트 마스크
	public SAObject objTarget { get; set; }     // 타겟 지정
	public float initDistance { get; set; }     // 시작시 거리
	public Vector3 initTargetPos { get; set; }      // 미사일 타겟 지정
	public Vector3 senderPos { get; set; }      // 발사하는 캐릭터의 위치

	// get size ( 상태이상인 것을 위해 따로 둔다 )
	public override float size {
		get {
			var csv = this.csv;
			return csv.range.value;
		}
	}

	// get,set damage ( for test )
	public int damage {
		get { return m_cvDamage.value; }
		set { m_cvDamage.value = value; }
	}

	// get,set summon damage ( for test )
	public int summonDamage {
		get { return m_cvSummonDamage.value; }
		set { m_cvSummonDamage.value = value; }
	}

	// get,set heal ( for test )
	public int heal {
		get { return m_cvHeal.value; }
		set { m_cvHeal.value = value; }
	}

	// get,set sender index ( 자신의 인덱스 0 = player, 1~19 = characters )
	public int senderIndex {
		get { return m_cvSenderIndex.value; }
		set { m_cvSenderIndex.value = value; }
	}

	// get,set char id
	public int charID {
		get { return m_cvCharID.value; }
		set { m_cvCharID.value = value; }
	}

	// get,set skill id
	public int skillID {
		get { return m_cvSkillID.value; }
		set { m_cvSkillID.value = value; }
	}

	// get,set costume buff id
	public int costumeBuffID {
		get { return m_cvCostumeBuffID.value; }
		set { m_cvCostumeBuffID.value = value; }
	}

	// get,set buff id
	public int buffID {
		get { return m_cvBuffID.value; }
		set { m_cvBuffID.value = value; }
	}

	// get,set seq ( for test )
	public int seq {
		get { return m_cvSeq.value; }
		set { m_cvSeq.value = value; }
	}

	// get,set moveSpeed ( for test )
	public float moveSpeed {
		get { return m_cvMoveSpeed.value; }
		set { m_cvMoveSpeed.value = value; }
	}

	// get,set destroyDelay	( timeout, 발사하고 난뒤 시간이 지나면 destroy 체크 )
	public float destroyDelay {
		get { return m_cvDestroyDelay.value; }
		set { m_cvDestroyDelay.value = value; }
	}

	// get,set type ( bullet sender type ) ( for test )
	public E_OBJECT sendType {
		get { return m_cvSendType.value; }
		set { m_cvSendType.value = value; }
	}

	public SACSVSkill.E_TARGET targetType {
		get { return m_cvTargetType.value; }
		set { m_cvTargetType.value = value; }
	}

	public Vector3 targetPos {
		get { return m_vTargetPos; }
	}

	/*
	 * update
	 */
	public override void Update() {
		base.Update();
		float fDelta = GDateTime.smoothDeltaTime;
		var vPos = tmCache.position;

		// pos, dir, distance ready
		var vTargetPos = vPos - ( Vector3.up * m_fHeight );
		if( null != objTarget ) {
			m_vTargetPos = objTarget.tmHitPos.position;
		}
		var vDir = m_vTargetPos - vTargetPos;
		var vNDir = vDir.normalized;
		var fDistance = vDir.magnitude;

		// update distance
		var fDeltaMove = moveSpeed * fDelta;
		var bPathEnd = false;
		// Height is sin(pi * remaining/total) * maxHeight, so it is 0 at both ends and peaks
		// halfway. E.g. total 10, remaining 5 and maxHeight 2 give sin(pi/2) * 2 = 2.
		if( 0f < csv.maxHeight.value ) {
			m_fHeight = Mathf.Sin( Mathf.PI * Mathf.Clamp01( fDistance / m_fTotalDistance ) ) * csv.maxHeight.value;
		}
		// Never steps past the target point, so the last frame lands exactly on it.
		fDeltaMove = Mathf.Min( fDistance, fDeltaMove );

		// update pos
		vTargetPos += ( vNDir * fDeltaMove ) + ( Vector3.up * m_fHeight );
		// vDir becomes this frame's real displacement, arc included. It drives the cast, the
		// facing and the rider's final facing.
		vDir = ( vTargetPos - vPos );

		// apply time
		m_fApplyTime -= fDelta;

		// wall or object collider
		if( null == objTarget && Mathf.Approximately( destroyDelay, 0f ) ) {
			if( 0 != colLayerMask ) {
				float fCastDistance = vDir.magnitude;
				vDir.Normalize();
				GColliderCast.S_Collider stCollider;
				// Casts the bullet's own collider shape from the new position along the
				// displacement.
				if( colliderCast.colliderCast.Cast( vTargetPos, tmCache.rotation, vDir, out stCollider, fCastDistance, colLayerMask ) ) {
					// item box
					if( null != stCollider.collider.gameObject.GetComponentInParent<SAObjectItemBox>() ) {
					}
					else {
						// defence 면 자기팀 방어벽인지 체크
						var componentDefence = stCollider.collider.gameObject.GetComponentInParent<SAObjectDefence>();
						// Item boxes never stop the bullet, and a defence stops it only if it is
						// on the sender's team. Any other hit stops it at the contact point and
						// spawns the wall effect.
						if( null == componentDefence || senderTeam == componentDefence.team ) {
							// pos 조절
							vTargetPos = stCollider.point;
							bPathEnd = true;
							// create collider effect
							SAObjectEffect.Create( csv.wallEffect.value, tmCache, true, false );
						}
					}
				}
			}
			// apply ( directional type )
			if( SACSVBullet.E_TYPE.Directional == csv.type.value && 0f >= m_fApplyTime ) {
				// Directional bullets search a circle whose diameter is csv.size. On a hit, a
				// penetrating bullet re-arms the timer. A non-penetrating one snaps to the first
				// target, ends its path and remembers that target so the end-point area damage
				// skips it.
				var listTarget = _SetDamage( csv.size.value );
				if( null != listTarget && 0 < listTarget.Count ) {
					// penetrate
					if( csv.penetrate.value ) {
						m_fApplyTime = csv.damageDelay.value;
					}
					// not penetrate
					else {
						// 타겟
						vTargetPos = listTarget[ 0 ].tmCache.position;
						m_objSearchIgnore = listTarget[ 0 ];
						bPathEnd = true;
					}
				}
			}
		}

		tmCache.position = vTargetPos;
		// Rotation is kept when the step is shorter than 0.01 units, which avoids looking along a
		// near-zero vector.
		if( 0.0001f <= vDir.sqrMagnitude ) {
			tmCache.rotation = Quaternion.LookRotation( vDir );
		}

		// Pull or push can run every frame from the pre-move position, and runs again at the end
		// point below.
		if( csv.applyObjMovementMove.value ) {
			_UpdateObjectMovement( vPos );
		}

		// distance and time check
		if( Mathf.Approximately( fDeltaMove, 0f ) || fDeltaMove >= fDistance ) {
			bPathEnd = true;
		}

		if( bPathEnd ) {
			// delay destroy
			if( 0f < csv.destroyDelay.value ) {
				destroyDelay += fDelta;
				if( csv.destroyDelay.value > destroyDelay ) {
					return;
				}
			}

			// set damage
			if( null != objTarget ) {
				// A tracked target takes a direct hit once, before the area damage.
				_SetTargetDamage( objTarget );
				objTarget = null;
			}

			// create destination effect
			var objEffect = SAObjectEffect.Create( csv.destinationEffect.value, tmCache, true, false );
			if( null != objEffect ) {
				objEffect.tmCache.localRotation = Quaternion.identity;
			}

			// release rider player
			if( null != objRiderPlayer ) {
				// camera shake
				if( objRiderPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer && null != GSingletonMono<SAPlayManager>.Inst.cameraShake ) {
					GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csv.cameraShakeTime.value;
					GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
				}
				// Flattens the last displacement so the released rider faces horizontally along
				// the flight.
				vDir.y = 0f;
				objRiderPlayer.cannonMotion = SAObjectPlayer.E_CANNON_MOTION.Total;
				objRiderPlayer.ride = false;
				objRiderPlayer.tmCache.parent = GSingletonMono<SAPlayManager>.Inst.tmCache;
				// A synced rider is moved through its sync object; otherwise its transform is set
				// directly.
				if( null != objRiderPlayer.objSync ) {
					objRiderPlayer.objSync.position = tmCache.position;
					objRiderPlayer.objSync.rotation = Quaternion.LookRotation( vDir, Vector3.up );
					objRiderPlayer.objSync.ResetPos();
				}
				else {
					objRiderPlayer.tmCache.position = tmCache.position;
					objRiderPlayer.tmCache.rotation = Quaternion.LookRotation( vDir, Vector3.up );
				}
			}

			// Area damage runs at the end point while the rider is still known, so the rider is not
			// hit by its own bullet.
			_SetDamage( csv.range.value );
			objRiderPlayer = null;

			// movement objects
			_UpdateObjectMovement( tmCache.position );

			// summon
			if( 0 != csv.summonID.value ) {
				// The summon gets summonDamage rather than damage, but the same heal as the
				// bullet.
				GSingletonMono<SAPlayManager>.Inst.summon.Add( sendType, senderIndex, csv.summonID.value, tmCache.position, tmCache.rotation, charID, skillID, summonDamage, heal, costumeBuffID, 0, 0 );
			}
			
			// destroy
			if( 0 == index ) {
				Destroy();
				GSingletonMono<SAPlayManager>.Inst.pool.Remove( gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			}
			else {
				GSingletonMono<SAPlayManager>.Inst.bullet.Remove( this );
			}
			enabled = false;
		}
	}

	/*
	 * set damage
	 */
	private GList<SAObject> _SetDamage(float range) {
		// on range
		if( false == Mathf.Approximately( range, 0f ) ) {
			// 안개일 때 안개 밖에 가는 타겟은 검색하지 않음
			var isBlackout = false;
			{
				// range is a diameter: a range of 4 searches radius 2 in all directions around the
				// bullet. A range of 0 skips the search and returns null.
				var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
				isBlackout = ( SACSVMap.E_TYPE.Blackout == csvMap.type.value ) ? true : false;
			}
			// search target
			GList<SAObject> listTarget = GSingletonMono<SAPlayManager>.Inst.Search( tmCache.position, tmCache.forward,
				tmCache.rotation, 360f, range * 0.5f, 0f,
				senderIndex, sendType, senderTeam, targetType, true, isBlackout );

			// has target
			if( null != listTarget && 0 < listTarget.Count ) {
				// target count
				var nTargetCount = ( 0 == csv.applyCount.value ) ? listTarget.Count : csv.applyCount.value;
				// applyCount 0 means every found target. Otherwise only the first applyCount list
				// entries are considered, and skipped ignore or rider entries still use up a slot.
				for( var i = 0; i < listTarget.Count && i < nTargetCount; i++ ) {
					// ignore
					if( m_objSearchIgnore == listTarget[ i ] || objRiderPlayer == listTarget[ i ] ) {
						continue;
					}
					// set target damage
					_SetTargetDamage( listTarget[ i ] );
				}
				// Returns the whole list, including skipped and uncounted entries, so the caller
				// can read listTarget[0].
				return listTarget;
			}
		}
		return null;
	}

	/*
	 * set target damage for object
	 */
	protected bool _SetTargetDamage(SAObject objTarget) {
		// After game over nothing is applied and the method returns false. Otherwise it returns
		// true for any non-null target, even when damage and heal are both 0.
		if( GSingletonMono<SAPlayManager>.Inst.gameOver ) {
			return false;
		}
		if( null != objTarget ) {
			if( 0 < damage ) {
				// Damage and heal are applied independently, so one bullet can do both.
				objTarget.SetDamage( sendType, senderIndex, charID, skillID, buffID, costumeBuffID, damage, seq, true, 0, false, 0, index );
			}
			if( 0 < heal ) {
				objTarget.SetHeal( sendType, senderIndex, charID, skillID, buffID, costumeBuffID, heal, seq, true, 0, index );
			}
			// camera shake
			if( 0f < csv.cameraShakeTime.value && objTarget == GSingletonMono<SAPlayManager>.Inst.myPlayer && null != GSingletonMono<SAPlayManager>.Inst.cameraShake ) {
				// Shakes the camera only when the local player is the target.
				GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csv.cameraShakeTime.value;
				GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
			}
			return true;
		}
		return false;
	}

	/*
	 * update object movement
	 */
	protected void _UpdateObjectMovement(Vector3 pos) {
		// Skips the manager call unless the CSV defines a pull or a push.
		if( 0f < csv.pullSpeedRate.value ||
			0f < csv.pushMoveDistance.value ) {
			GSingletonMono<SAPlayManager>.Inst.UpdateObjectMovement( pos, senderIndex, type, senderTeam, targetType, 
				csv.range.value, csv.pullSpeedRate.value, csv.pullHitEffect.value, 
				csv.pushMoveDistance.value, csv.pushMoveTime.value, 0f, csv.pushHitEffect.value, false );
		}
	}

	/*
	 * create
	 */
	public static SAObjectBullet Create( int bulletID, SAObject target, Vector3 pos, Vector3 moveDir, float distance, Vector3 targetPos, int senderIndex, E_OBJECT sendType, int layerMask, int damage, int summonDamage, int heal, int skillID, int charID, int costumeBuffID, int seq, SACSVSkill.E_TARGET targetType, int buffID, PunTeams.Team senderTeam, Vector3 senderPos ) {
		// cache
		var csv = GSingleton<SACSVManager>.Inst.bullet.GetData( bulletID );

		// make object
		var objBullet = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBullet>( csv.prefab.value, false, null );

		// view pos
		var vPos = pos + ( moveDir * distance );

		// init
		objBullet.index = 0;
		// The pool entry is added inactive and is activated only after every field is set.
		objBullet.csv = csv;
		objBullet.objTarget = target;
		// init
		objBullet.initPos = pos;
		objBullet.initMoveDir = moveDir;
		objBullet.initDistance = distance;
		objBullet.initTargetPos = targetPos;
		// get
		objBullet.senderIndex = senderIndex;
		objBullet.sendType = sendType;
		objBullet.colLayerMask = layerMask;
		objBullet.damage = damage;
		objBullet.summonDamage = summonDamage;
		objBullet.heal = heal;
		objBullet.skillID = skillID;
		objBullet.charID = charID;
		objBullet.costumeBuffID = costumeBuffID;
		objBullet.seq = seq;
		objBullet.buffID = buffID;
		objBullet.senderTeam = senderTeam;
		objBullet.senderPos = senderPos;
		objBullet.targetType = targetType;
		// The timer and the ignore target are reset here because pooled bullets keep the values
		// from their previous flight.
		objBullet.m_fApplyTime = 0f;
		objBullet.m_objSearchIgnore = null;
		// Target point: the given object's hit position if there is one. Otherwise targetPos,
		// unless it is the zero vector. Otherwise the point distance units along moveDir from pos.
		if( null != target ) {
			objBullet.m_vTargetPos = target.tmHitPos.position;
		}
		else if( Mathf.Approximately( targetPos.sqrMagnitude, 0f ) ) {
			objBullet.m_vTargetPos = vPos;
		}
		else {
			objBullet.m_vTargetPos = targetPos;
		}
		objBullet.m_fTotalDistance = ( objBullet.m_vTargetPos - pos ).magnitude;
		objBullet.m_fHeight = 0f;
		objBullet.destroyDelay = 0f;
		// Arcing bullets scale their speed by total/distance, so the flight lasts
		// distance/movementSpeed. E.g. movementSpeed 10, a target 15 away and distance 10 give
		// speed 15.
		if( 0f < csv.maxHeight.value ) {
			var fRate = objBullet.m_fTotalDistance / distance;
			objBullet.moveSpeed = csv.movementSpeed.value * fRate;
		}
		else {
			objBullet.moveSpeed = csv.movementSpeed.value;
		}

		// set
		objBullet.tmCache.position = pos;
		objBullet.tmCache.rotation = Quaternion.LookRotation( (objBullet.m_vTargetPos - pos).normalized );
		objBullet.enabled = true;
		objBullet.gameObject.SetActive( true );

		// 비너스 스킬 시 벽 근처에서 발사되면 벽 너머 타겟한테 도달하지 못해 날아가다 터지는 현상 해결을 위해 층돌체크
		if( objBullet.colliderCast.colliderCast != null ) {
			var vMoveDir = GMath.GetDistanceXZ( objBullet.initPos, objBullet.senderPos );
			var vNMoveDir = vMoveDir.normalized;
			GColliderCast.S_Collider stCollider;
			if( objBullet.colliderCast.colliderCast.Cast(
				pos - vNMoveDir * 0.05f, objBullet.tmCache.rotation, vNMoveDir, out stCollider, vMoveDir.magnitude, objBullet.colLayerMask ) ) {
				// item box
				if( null != stCollider.collider.gameObject.GetComponentInParent<SAObjectItemBox>() ) {
				}
				else {
					// defence 면 자기팀 방어벽인지 체크
					var componentDefence = stCollider.collider.gameObject.GetComponentInParent<SAObjectDefence>();
					if( null == componentDefence || senderTeam == componentDefence.team ) {
						objBullet.m_vTargetPos = objBullet.initPos;
					}
				}
			}
		}

		return objBullet;
	}
}
