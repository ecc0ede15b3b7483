/*
 * Runs a networked AI character on a nav-mesh agent base. While this client owns the object, the
 * OnUpdate coroutine runs every SYNC_DELAY seconds: it calls the virtual _OnUpdate to pick an
 * action and passes the agent's selected path to SyncPos. Each frame, Update does one of three
 * things: it advances a scripted arc move set by SetTargetPos, cancels everything when hp is zero,
 * or drives nav-mesh movement and re-aims a chase. Random rolls are reseeded from the shared seed
 * property. Repeated rolls inside one seed window therefore give equal results. SendUseSkill picks
 * a skill through _IsAttackState and either marks a press skill or runs OnUsedSkill; that
 * coroutine handle doubles as the busy flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAObjectAI : SANavMeshAgent
{
	/// <summary>
	/// Total is both the loop bound in _OnUpdate and the "no action" value held by m_eAction at
	/// start and after _ResetAction.
	/// </summary>
	protected	enum E_ACTION
	{
		GetItem,			// 아이템을 얻는다.
		GetLikePoint,		// 좋아요 좌표로 이동한다.
		GetHealItem,		// 최대 HP x 10% 회복
		LikeInput,			// 좋아요를 입력한다.
		MovingAntenna,		// 안태나 가까이 이동
		MovingDefence,		// 수호대 가까이 이동
		MovingLikeBox,		// 적 좋아요 박스를 따라 이동
		MovingTeamPlayer,	// 같은 팀을 따라 이동
		UseRocket,			// 로켓을 타고 상대 진영에 안테나를 공격한다.
		Chase,				// 맞은 상대를 쫓아간다.
		Attack,				// 상대를 공격한다.
		AttackItemBox,		// ItemBox 공격
		AttackDefence,		// 수호대를 파괴한다.
		AttackAntenna,		// 상대 안테나 부근으로 이동한다.
		RepairDefence,		// 수호대 수리  
		RepairAntenna,		// 안테나 수리  
		GetWeaponItem,		// 무기 아이템 탐색
		MovingRoom,			// 방이동(유저 또는 안테나)
		MovingCloseRoom,	// 가까운 방이동 
		MovingItemRespawn,	// 무기 아이템 리스폰 위치로 이동
		MovingRandomPos,	// 임의의 위치로 이동
		Total,
	}

	/// <summary>
	/// Sets the period of the OnUpdate coroutine; _GetAttackDistance also uses it as the smallest
	/// fraction cut from a spread weapon's range.
	/// </summary>
	public const		float				SYNC_DELAY					= 0.1f;								// 싱크 딜레이
	/// <summary>
	/// Divisor on the timestamp inside seed, so the seed changes once every 500 timestamp units;
	/// other code here treats the timestamp as milliseconds (limitTime * 1000).
	/// </summary>
	public const		int					SEED_TIMESTAMP				= 500;								// 시드 타임

	public	const		float				RESET_CHASE_DISTANCE		= 6f;								// 공격 해제 거리
	/// <summary>
	/// Update drops m_tObjDamage once that attacker is this far away or more.
	/// </summary>
	public	const		float				RESET_LIKE_INPUT_DAMAGE_DISTANCE = 8f;							// 좋아요 입력 파괴 해제 거리
	public	const		float				RESET_LIKE_INPUT_DISTANCE	= 6f;								// 좋아요 입력 해제 거리
	public	const		float				RESET_REPAIR_DISTANCE		= 8f;								// 수리 해제 거리

	public const		float				ATTACK_MIN_DISTANCE			= 2f;								// 공격 최소 거리
	public const		float				ATTACK_MAX_DISTANCE			= 4f;								// 공격 최대 거리

	public	const		float				LIKE_INPUT_DISTANCE_MAX		= 1.2f;								// 좋아요 입력 최대 거리
	public	const		float				MOVING_ANTENNA_DISTANCE_MIN	= 1.6f;								// 안태나 가까이 이동 최소 거리
	public	const		float				MOVING_ANTENNA_DISTANCE_MAX	= 3f;								// 안태나 가까이 이동 최대 거리
	public	const		float				MOVING_DEFENCE_DISTANCE_MIN	= 2f;								// 수호대 가까이 이동 최소 거리
	public	const		float				MOVING_LIKEBOX_DISTANCE_MIN	= 0f;								// 적 좋아요 박스를 따라 이동 최소 거리
	public	const		float				MOVING_LIKEBOX_DISTANCE_MAX	= 6f;								// 적 좋아요 박스를 따라 이동 최대 거리
	public	const		float				MOVING_TEAM_PLAYER_DISTANCE_MIN	= 2f;							// 같은 팀을 따라 이동 최소 거리
	public	const		float				MOVING_TEAM_PLAYER_DISTANCE_MAX = 4f;							// 같은 팀을 따라 이동 최대 거리
	public	const		float				USE_ROCKET_DISTANCE_MIN		= 1.5f;								// 로켓 최소 거리
	public	const		float				USE_ROCKET_DISTANCE_MAX		= 1.5f;								// 로켓 최대 거리
	public	const		float				REPAIR_DEFENCE_DISTANCE_MAX = 1.4f;								// 수리 수호대 최대 거리
	public	const		float				REPAIR_ANTENNA_DISTANCE_MAX = 1.4f;								// 수리 안테나 최대 거리

	public	const		float				MOVING_RANDOM_DISTANCE_MIN = 3f;								// 임의의 최소 거리
	public	const		float				MOVING_RANDOM_DISTANCE_MAX = 5f;								// 임의의 최대 거리

	/// <summary>
	/// Together with the fields below up to m_vTargetEndPos, this holds the arc move state that
	/// Update advances while m_IsTargetPos is true; the SetTargetPos overloads fill it in.
	/// </summary>
	private				float				m_fTargetTime;													// 목표 시간
	private				float				m_fTargetDuration;												// 목표 시간 지연
	private				float				m_fTargetMaxHeight;												// 목표 최대 높이
	/// <summary>
	/// A SetTargetPos call with a lower priority than this is rejected while an arc is still
	/// running.
	/// </summary>
	private				int					m_nTargetPriority;												// 목표우선순위
	/// <summary>
	/// While positive, Update passes each frame's lerp point through SAObjectSync.Moving to clip it
	/// against walls, then counts this down by the frame delta.
	/// </summary>
	private				float				m_fTargetCheckDuration;											// 목표 체크 지연
	private				bool				m_IsTargetCharCollision;										// 타겟 캐릭터 충돌 여부
	private				bool				m_IsTargetPos;													// 목표 위치 이동
	private				Vector3				m_vTargetBeginPos				= Vector3.zero;					// 목표 시작 위치
	private				Vector3				m_vTargetEndPos					= Vector3.zero;					// 목표 종료 위치
	private				Coroutine			m_coroutineUpdate;												// 업데이트 코루틴
	/// <summary>
	/// Update spreads this extra time over later frames: each frame adds m_fSyncDeltaTime /
	/// m_fSyncDiff * delta and subtracts the same amount; e.g. 0.2 left, diff 1, delta 0.016 adds
	/// 0.0032 and leaves 0.1968.
	/// </summary>
	private				float				m_fSyncDeltaTime;												// 싱크 딜레이
	private				float				m_fSyncDiff;													// 싱크 차이
	private				Coroutine			m_coroutineSkill;												// 스킬 코루틴
	/// <summary>
	/// Seconds since the last hit or skill attempt; at 7 or more, _IsAttackState and
	/// _GetAttackDistance switch to the attack skill's press (charge) skill.
	/// </summary>
	private				float				m_fChargeTime;													// 충전 시간
	/// <summary>
	/// Timestamp before which no new emoticon is started; OnPlayEmoticon sets it 5000 units ahead.
	/// </summary>
	private				int					m_nEmoticonTime;												// 이모티콘 시간
	
	public int respawnRoomIndex { set; get; }																// 리스폰 방인덱스
	public float rotationSpeed { set; get; }																// 회전속도
	public int roomIndex { set; get; }																		// 내방 인덱스
	public bool isMoving { set; get; }																		// 이동중인지 체크
	/// <summary>
	/// Scales the per-tick think rates in _IsEnableAction; base rates are not scaled.
	/// </summary>
	public float actionRate { set; get; }																	// 액션의 확률

	public bool isTargetPos { get { return m_IsTargetPos; } }												// 타겟위치 판별

	/// <summary>
	/// Picks a random horizontal unit vector by lifting a point in the unit circle onto the XZ
	/// plane.
	/// </summary>
	protected	Vector3			randomDir	{ get { var v = Random.insideUnitCircle;		return new Vector3(v.x, 0, v.y).normalized; } }

	/// <summary>
	/// Example: timestamp 123456 gives 123456 / 500 = 246 by integer division, plus the room join
	/// time and this object's index, so each object gets its own seed that stays fixed for one
	/// 500-unit window.
	/// </summary>
	private		int				seed		{ get { return GSingletonPun<GPhotonManager>.Inst.timeStamp / SEED_TIMESTAMP + GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + objSrc.index; } }

	/// <summary>
	/// These search lists are refilled by the _Search helpers; enemies and weapon items come out
	/// sorted by searchDistance, the item lists keep map order.
	/// </summary>
	protected	GList<SAObject>			m_listSearchEnemy			= new GList<SAObject>();			// 가장 가까운 오브젝트 ID
	protected	GList<SAMapObjectItemBox>	m_listSearchItem		= new GList<SAMapObjectItemBox>();	// 가장 가까운 오브젝트 ID
	protected	GList<SAMapObjectItemBox>	m_listSearchItemBox		= new GList<SAMapObjectItemBox>();	// 가장 가까운 오브젝트 ID
	protected	GList<SAObjectWeaponItem>	m_listSearchWeaponItem	= new GList<SAObjectWeaponItem>();	// 가장 가까운 무기 아이템
	protected	GList<SAObjectBullet>		m_listSearchBullet		= new GList<SAObjectBullet>();		// 가장 가까운 총알
	protected	GList<E_ACTION>				m_listAction			= new GList<E_ACTION>();			// 액션 리스트
	/// <summary>
	/// Base chances out of 10000 for each action; _IsEnableAction adds the think rate to this
	/// before rolling.
	/// </summary>
	protected	Dictionary<E_ACTION, int>	m_hashActionRate		= new Dictionary<E_ACTION, int>();	// 액션별 확률	
	/// <summary>
	/// Per-tick extra chances, zeroed by _OnUpdate each tick and multiplied by actionRate when
	/// read.
	/// </summary>
	protected	Dictionary<E_ACTION, int>	m_hashActionThinkRate = new Dictionary<E_ACTION, int>();	// 액션별 생각 확률

	protected	E_ACTION					m_eAction				= E_ACTION.Total;					// 실행 액션
	protected	int							m_nWeaponItemCount;											// 무기 아이템 개수
	protected SAMapObjectItemBox			m_tMapObjItemBox;											// 아이템 박스
	protected SAMapObjectItemBox			m_tMapObjItem;												// 아이템
	protected	SAObjectItem				m_tObjHealItem;												// 회복 아이템
	protected	SAObjectLike				m_tObjLike;													// 좋아요
	/// <summary>
	/// -1 means no enemy is selected.
	/// </summary>
	protected	int							m_nSelEnemyMin			= -1;								// 가장 가까운 적 번호
	protected	SAObject					m_tObjAttack;												// 공격 대상자
	protected	SAObjectWeaponItem			m_tObjWeaponItem;											// 무기 아이템
	protected	SAObject					m_tObjDamage;												// 데미지

	public SAObjectAI() { }
	public override void Awake()
	{
		base.Awake();

		// Update turns toward a pressed-skill target and moves at 0.8 of this value.
		rotationSpeed = 15f;

		roomIndex = -1;

		// 10000 always beats the roll in _IsEnableAction, so GetItem and MovingCloseRoom are
		// always allowed; entries set to 0 are allowed only by their think rate.
		m_hashActionRate[ E_ACTION.GetItem ]			= 10000;
		m_hashActionRate[ E_ACTION.GetLikePoint ]		= 5000;
		m_hashActionRate[ E_ACTION.GetHealItem ]		= 5000;
		m_hashActionRate[ E_ACTION.LikeInput ]			= 5000;
		m_hashActionRate[ E_ACTION.MovingAntenna ]		= 2000;
		m_hashActionRate[ E_ACTION.MovingDefence ]		= 2000;
		m_hashActionRate[ E_ACTION.MovingLikeBox ]		= 5000;
		m_hashActionRate[ E_ACTION.MovingTeamPlayer ]	= 0;
		m_hashActionRate[ E_ACTION.UseRocket ]			= 3000;
		m_hashActionRate[ E_ACTION.Chase ]				= 0;
		m_hashActionRate[ E_ACTION.Attack ]				= 5000;
		m_hashActionRate[ E_ACTION.AttackItemBox ]		= 3000;
		m_hashActionRate[ E_ACTION.AttackDefence ]		= 0;
		m_hashActionRate[ E_ACTION.AttackAntenna ]		= 0;
		m_hashActionRate[ E_ACTION.RepairDefence ]		= 5000;
		m_hashActionRate[ E_ACTION.RepairAntenna ]		= 5000;
		m_hashActionRate[ E_ACTION.GetWeaponItem ]		= 5000;
		m_hashActionRate[ E_ACTION.MovingRoom ]			= 5000;
		m_hashActionRate[ E_ACTION.MovingCloseRoom ]	= 10000;
		m_hashActionRate[ E_ACTION.MovingItemRespawn ]	= 5000;
		m_hashActionRate[ E_ACTION.MovingRandomPos ]		= 2000;
	}

	/// <summary>
	/// Registers with the AI player manager under objSrc.index and starts the think coroutine;
	/// without objSrc nothing starts, and OnDisable then skips the removal too.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		if (null == objSrc)
			return;

		GSingletonMono<SAPlayManager>.Inst.aiPlayer.AddObject(objSrc.index, this);
		m_coroutineUpdate = StartCoroutine(OnUpdate());
        respawnRoomIndex = -1;
	}

	/// <summary>
	/// Undoes OnEnable: removes the registration and stops both coroutines. Clearing
	/// m_coroutineSkill here also ends isUsedSkill, since the stopped coroutine never reaches its
	/// own reset.
	/// </summary>
	private void OnDisable()
	{
		if (null == objSrc)
			return;

		GSingletonMono<SAPlayManager>.Inst.aiPlayer.RemoveObject(objSrc.index);

		if (null != m_coroutineUpdate)
		{
			StopCoroutine(m_coroutineUpdate);
			m_coroutineUpdate = null;
		}

		if (null != m_coroutineSkill)
		{
			StopCoroutine(m_coroutineSkill);
			m_coroutineSkill = null;
		}
	}

	public	virtual void Update()
	{
		// Nothing runs per frame until the room has an update timestamp.
		if (GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp == 0) return;
		var delta = GDateTime.smoothDeltaTime;
		// isMoving stays false unless the movement step below reports that it moved this frame.
		isMoving = false;

		// 싱크 딜레이
		if (0 < m_fSyncDeltaTime)
		{
			// The catch-up part is proportional to what is still owed, so the owed time shrinks in
			// smaller and smaller steps rather than being paid in one frame.
			var smoothDelta = m_fSyncDeltaTime / m_fSyncDiff * delta;
			delta += smoothDelta;
			m_fSyncDeltaTime -= smoothDelta;
		}

		// 별도로 이동에 관련된 처리
		if (m_IsTargetPos)
		{
			// An active arc move takes precedence over both the death check and normal movement
			// for the whole frame.
			var pos = objSrc.tmCache.position;

			// 시간 연산
			m_fTargetTime += delta;
			// rate runs from 0 at the start to 1 once m_fTargetDuration has elapsed.
			float rate = Mathf.Clamp01(m_fTargetTime / m_fTargetDuration);

			// 대상위치 Lerp 구하기
			Vector3 targetPos = Vector3.Lerp(m_vTargetBeginPos, m_vTargetEndPos, rate);

			// The collision check runs at the lerp point's height so the test is horizontal only.
			if (0 < m_fTargetCheckDuration)
			{
				bool isHit = false;

				//높이를 동일하게 맞춰줌
				pos.y = targetPos.y;

				// 대상 위치가 이동불가에 위치하는지 재확인
				targetPos = SAObjectSync.Moving(pos, targetPos, objSrc.tmCache.rotation, float.MaxValue, float.MaxValue, m_IsTargetCharCollision, out isHit, objSrc.layerMaskCharWall, gameObject.layer, objSrc.colliderCast, false);
				m_fTargetCheckDuration -= delta;
			}

			// 최대 높이를 더해줌
			targetPos.y += Mathf.Sin(Mathf.PI * rate) * m_fTargetMaxHeight;

			// 위치에 적용
			objSrc.tmCache.position = targetPos;

			// 목표영역에 도달하면 기존 위치 동기화
			if (m_fTargetDuration <= m_fTargetTime)
			{
				m_IsTargetPos = false;
				m_fTargetMaxHeight = 0f;
			}
			
		}	
		// 사망상태면 액션 취소
		else if (0 >= objSrc.hp)
		{
			// A dead object drops any held press skill, its action and the recorded attacker every
			// frame until hp is restored.
			objSrc.skill.pressSkillID = 0;

			_ResetAction();

			m_tObjDamage = null;
		}
		// 평상시 상황
		else
		{
			// All movement waits while a skill RPC is pending.
			if (!objSrc.isSendRPC)
			{
				// 공격 액션이면 타겟의 거리를 추적
				if (m_eAction == E_ACTION.Chase && null != m_tObjAttack)
				{
					// Chasing re-aims every frame at a point one attack range beyond the target,
					// turned by a seeded angle in -90..90 off the line from self to target. The
					// seed is fixed within a window, so the point only moves as the two positions
					// move.
					float fAttackDistance = _GetAttackDistance(false);

					SetDestination(_GetRandomPos(seed, m_tObjAttack.tmCache.position, fAttackDistance, fAttackDistance, -90, 90));
				}

				m_fChargeTime += GDateTime.deltaTime;

				// Nav movement is skipped while a skill coroutine runs, at the destination, when
				// moving is disabled or during an emotion.
				if (!isUsedSkill && !isDestinationPos && objSrc.enableMoving && !objSrc.playEmotion && Moving(objSrc.movementSpeed, rotationSpeed * 0.8f, delta))
				{
					isMoving = true;
				}
			}

			// 데미지 대상이 있을경우
			if (null != m_tObjDamage)
			{
				// 대상이 사망하거나 거리가 멀어질 경우 해제             
				if (0 >= m_tObjDamage.hp || RESET_LIKE_INPUT_DAMAGE_DISTANCE <= (m_tObjDamage.tmCache.position - objSrc.tmCache.position).magnitude)
					m_tObjDamage = null;
			}
		}

		// 스킬 사용 중
		if (0 != objSrc.skill.pressSkillID)
		{
			// A held press skill is released as soon as the attack target is gone or dead;
			// otherwise the body keeps turning toward it.
			if (null == m_tObjAttack || 0 >= m_tObjAttack.hp)
			{
				objSrc.skill.pressSkillID = 0;
			}
			else
			{
				// 타겟 방향으로 천천히 회전
				Vector3 vDir = (m_tObjAttack.tmCache.position - objSrc.tmCache.position).normalized;

				objSrc.tmCache.rotation = GPhotonObject.UpdateRotation(objSrc.tmCache.rotation, vDir, rotationSpeed * 0.8f);
			}
		}
	}


	// ####################################################################################
	// 함 수 : _OnUpdate
	// 설 명 : 갱신
	// ####################################################################################
	public	virtual void _OnUpdate(int seed)
	{
		// 확률들을 초기화한다.
		for (int i = 0; i < (int)E_ACTION.Total; ++i)
			m_hashActionThinkRate[(E_ACTION)i] = 0;
	}

	//-------------------------------------------------------------------------------------------------------
	/// <summary> 
	/// 목표위치 동기화하기
	/// </summary>
	/// <param name="pos">근사치 확인위치</param>
	/// <param name="target">목표위치</param>
	/// <param name="syncDiff">싱크 차이</param>
	//-------------------------------------------------------------------------------------------------------
	public	void	SyncPos( Vector3 pos, Vector3 target, float syncDiff )
	{
		// Skips dead or missing objects. Without an enabled map it moves directly from pos toward
		// target with movement speed and syncDiff and faces along that step; with one it just sets
		// the nav destination.
		if(null == objSrc || 0 >= objSrc.hp)
			return;

		if (null == GSingletonMono<SAPlayManager>.Inst.map || !GSingletonMono<SAPlayManager>.Inst.map.enabled)
		{
			bool isHit = false;

			objSrc.tmCache.position = SAObjectSync.Moving(pos, target, objSrc.tmCache.rotation, objSrc.movementSpeed, syncDiff, true, out isHit, colLayerMask, objSrc.gameObject.layer, objSrc.colliderCast, true);

			objSrc.tmCache.rotation = Quaternion.LookRotation((objSrc.tmCache.position - pos).normalized, Vector3.up);
		}
		else
		{
			SetDestination( target );
		}
	}

	protected	void	_ResetAction()
	{
		// Total marks the AI as having no action.
		m_eAction = E_ACTION.Total;
	}

	// ####################################################################################
	// 함 수 : SetDamage
	// 설 명 : 피해 설정
	// ####################################################################################
	public	void	SetDamage(SAObject.E_OBJECT sendType, int sendIndex, int damage)
	{
		// Any hit restarts the charge timer. The attacker is recorded only during like input,
		// rocket or repair actions; Update clears it later.
		m_fChargeTime = 0f;

		if (m_eAction == E_ACTION.LikeInput || m_eAction == E_ACTION.UseRocket || m_eAction == E_ACTION.RepairAntenna || m_eAction == E_ACTION.RepairDefence)
			m_tObjDamage = SAObject.GetIndexTarget(new SAObject.S_Index(sendType, sendIndex));
	}

	// ####################################################################################
	// 함 수 : SendEmoticon
	// 설 명 : 이모티콘 발생
	// ####################################################################################
	public enum E_EMOTICON
	{
		/// <summary>
		/// Each entry maps to one chance roll in SendEmoticon; Total has no case there.
		/// </summary>
		Cover,
		LikeInput,
		Kill,
		Death,
		ReadyCharSkill,
		Total
	}
	public	void	SendEmoticon( E_EMOTICON emoticon )
	{
		// Only player-type objects send emoticons, and only once m_nEmoticonTime has passed; only
		// the owning client rolls.
		if (SAObject.E_OBJECT.Player != objSrc.type || GSingletonPun<GPhotonManager>.Inst.timeStamp < m_nEmoticonTime)
			return;

		if(GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(objSrc.index))
		{
			// Seeding makes these rolls repeat for the same seed window; each Range call after the
			// seed still gives the next value in the sequence.
			Random.InitState(seed);

			switch(emoticon)
			{
			case E_EMOTICON.Cover:
				// Rolls below 2500 out of 10000, a 25% chance.
				if (2500 > Random.Range(0, 10000))
					StartCoroutine( OnPlayEmoticon( emoticon, 8 ) );
				break;
			case E_EMOTICON.LikeInput:
				if (2500 > Random.Range(0, 10000))
					StartCoroutine( OnPlayEmoticon( emoticon, 7 ) );
				break;
			case E_EMOTICON.Kill:
				// 15% to react at all, then an even split between ids 2 and 4; the second roll
				// continues the same seeded sequence.
				if (1500 > Random.Range(0, 10000))
				{
					if (5000 > Random.Range(0, 10000))
						StartCoroutine( OnPlayEmoticon( emoticon, 2 ) );
					else
						StartCoroutine( OnPlayEmoticon( emoticon, 4 ) );
				}
				break;
			case E_EMOTICON.Death:
				var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
				// Death emoticons happen only on Antenna-type maps, with a 10% chance.
				if(SACSVMap.E_TYPE.Antenna == csvMap.type.value && 1000 > Random.Range(0, 10000))
				{
					if (5000 > Random.Range(0, 10000))
						StartCoroutine( OnPlayEmoticon( emoticon, 1 ) );
					else
						StartCoroutine( OnPlayEmoticon( emoticon, 3 ) );
				}
				break;
			case E_EMOTICON.ReadyCharSkill:
				// This plays when the roll is above 1000, which is about 90% of rolls.
				if (1000 < Random.Range(0, 10000))
					StartCoroutine( OnPlayEmoticon( emoticon, 5 ) );
				break;
			}
		}
	}

	private	IEnumerator OnPlayEmoticon( E_EMOTICON emoticon, int id )
	{
		// The 5-second cooldown starts as soon as the coroutine begins, even if the emoticon is
		// later cancelled.
		m_nEmoticonTime = GSingletonPun<GPhotonManager>.Inst.timeStamp + (1000 * 5);

		switch (emoticon)
		{
		case E_EMOTICON.Cover:
			// Reads the antenna through SAObjectAIAntenna and waits until this object is within 4
			// units of it. It gives up with id 0 if the cooldown window ends first or the action
			// is no longer LikeInput.
			var objAIAntenna = (SAObjectAIAntenna)this;
			while (4f < (objSrc.tmCache.position - objAIAntenna.mapObjAntenna.tmCache.position).magnitude)
			{
				if (GSingletonPun<GPhotonManager>.Inst.timeStamp > m_nEmoticonTime || E_ACTION.LikeInput != m_eAction)
				{
					id = 0;
					break;
				}
				yield return null;
			}
			break;
		case E_EMOTICON.LikeInput:
			break;
		case E_EMOTICON.Kill:
			// After half a second the kill emoticon is dropped if this object died meanwhile.
			yield return new WaitForSeconds(0.5f);
			if (0 >= objSrc.hp)
				id = 0;
			break;
		case E_EMOTICON.Death:
			yield return new WaitForSeconds(0.5f);
			break;
		}

		// LikeInput and ReadyCharSkill fall straight through to here; every emoticon is sent only
		// with a nonzero id and only inside the cooldown window.
		if (0 != id && GSingletonPun<GPhotonManager>.Inst.timeStamp < m_nEmoticonTime)
		{
			var objPlayer = objSrc as SAObjectPlayer;
			objPlayer.SendEmoticon( id );
		}
	}

	// ####################################################################################
	// 함 수 : OnUpdate
	// 설 명 : AI 로딩 업데이트
	// ####################################################################################
	private	IEnumerator OnUpdate()
	{
		// The delay object is created once and reused; the start delay is read once when the
		// coroutine starts.
		var delay = new WaitForSeconds(SYNC_DELAY);

		var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
		var fStartDelay = csvMap.startDelay.value;

		while (enabled)
		{
			if (GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp != 0)
			{
				if (GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(objSrc.index))
				{
					// Thinking waits for the map's start delay and needs a live, enabled map,
					// positive hp and no ride.
					if (null != objSrc && fStartDelay <= GSingletonMono<SAPlayManager>.Inst.progressTime
						&& null != GSingletonMono<SAPlayManager>.Inst.map && GSingletonMono<SAPlayManager>.Inst.map.enabled
						&& 0 < objSrc.hp && !objSrc.ride)
					{
						// Think first, then push the path the base agent selected, so a new
						// decision takes effect in the same tick.
						_OnUpdate(seed);

						SyncPos( objSrc.tmCache.position, selPath, 0f );
					}
				}
			}

			yield return delay;
		}

		// Reached only when the loop sees enabled false; OnDisable also clears this handle when it
		// stops the coroutine.
		m_coroutineUpdate = null;
	}

	public	void	ResetTargetCheck()
	{
		// Does nothing unless an arc is running with its collision check still active.
		if (false == m_IsTargetPos || 0 >= m_fTargetCheckDuration)
			return;

		// Pins both ends of the arc to the current spot at the start height, so the rest of the
		// arc only plays its hop in place and the check stops.
		var y = m_vTargetBeginPos.y;

		m_fTargetCheckDuration = 0f;
		m_vTargetBeginPos = objSrc.tmCache.position;
		m_vTargetEndPos = objSrc.tmCache.position;
		m_vTargetBeginPos.y = y;
		m_vTargetEndPos.y = y;
	}

	//-------------------------------------------------------------------------------------------------------
	/// <summary> 
	/// 목표위치 동기화하기 
	/// <param name="target">목표위치</param>
	/// <param name="duration">목표위치 도달시간</param>
	//-------------------------------------------------------------------------------------------------------
	public bool SetTargetPos( Vector3 target, float duration, float maxHeight, int priority, float checkDuration, bool charCollision )
	{
		// 이전에 예약된 목표가 있고 우선순위가 낮은 경우는 작동을 하지 않음
		if(m_IsTargetPos && priority < m_nTargetPriority)
			return false;

		// A near-zero duration moves the object at once without starting an arc. Any running arc
		// state is then left as it is.
		if( Mathf.Approximately(duration, 0) )
		{
			objSrc.tmCache.position = target;
		}
		else
		{
			m_vTargetBeginPos		= objSrc.tmCache.position;
			m_vTargetEndPos			= target;
			m_fTargetMaxHeight		= maxHeight;
			m_fTargetDuration		= duration;
			m_fTargetTime			= 0f;
			m_nTargetPriority		= priority;
			m_fTargetCheckDuration	= checkDuration;
			m_IsTargetCharCollision = charCollision;
			m_IsTargetPos			= true;
		}

		// The nav path is cleared whether the move was instant or an arc; true means the request
		// beat any running arc.
		ResetPath();

		return true;
	}

	/// <summary>
	/// Overwrites any running arc without a priority check and starts at the given elapsed time; it
	/// has no collision check and leaves the nav path alone.
	/// </summary>
	public void SetTargetPos( Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time )
	{
		m_vTargetBeginPos		= pos;
		m_vTargetEndPos			= target;
		m_fTargetMaxHeight		= maxHeight;
		m_fTargetDuration		= duration;
		m_fTargetTime			= time;
		m_nTargetPriority		= priority;
		m_fTargetCheckDuration	= 0f;
		m_IsTargetCharCollision = false;
		m_IsTargetPos			= true;
	}

	//-------------------------------------------------------------------------------------------------------
	/// <summary> 
	/// 목표위치 동기화하기 
	/// <param name="pos">현재 위치</param>
	/// <param name="target">목표 위치</param>
	/// <param name="rot">목표 방향</param>
	/// <param name="duration">목표위치 도달시간</param>
	//-------------------------------------------------------------------------------------------------------
	public void SetTargetPos( Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect )
	{
		// 이전에 예약된 목표가 있고 우선순위가 낮은 경우는 작동을 하지 않음
		if(m_IsTargetPos && priority < m_nTargetPriority)
			return;
			
		// Starts from the given pos rather than the current position, with no wall clipping during
		// the arc.
		m_vTargetBeginPos		= pos;
		m_vTargetEndPos			= target;
		m_fTargetTime			= 0f;
		m_fTargetDuration		= duration;
		m_fTargetMaxHeight		= maxHeight;
		m_nTargetPriority		= priority;
		m_fTargetCheckDuration	= 0f;
		m_IsTargetCharCollision = false;
		m_IsTargetPos			= true;

		ResetPath();
	}

	//-------------------------------------------------------------------------------------------------------
	/// <summary> 
	/// 목표위치 동기화하기 
	/// <param name="pos">현재 위치</param>
	/// <param name="dir">목표 방향</param>
	/// <param name="distance">목표 거리</param>
	/// <param name="duration">목표위치 도달시간</param>
	//-------------------------------------------------------------------------------------------------------
	public void SetTargetPos( Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect )
	{
		// 이전에 예약된 목표가 있고 우선순위가 낮은 경우는 작동을 하지 않음
		if(m_IsTargetPos && priority < m_nTargetPriority)
			return;

		m_vTargetBeginPos		= pos;
		// Example: pos (0,0,0), dir (1,0,0) and distance 3 end the arc at (3,0,0); dir is used as
		// given, without normalizing.
		m_vTargetEndPos			= pos + dir * distance;
		m_fTargetTime			= 0f;
		m_fTargetDuration		= duration;
		m_fTargetMaxHeight		= maxHeight;
		m_nTargetPriority		= priority;
		m_fTargetCheckDuration	= 0f;
		m_IsTargetCharCollision = false;
		m_IsTargetPos			= true;

		ResetPath();
	}

	protected Vector3	_GetTargetPos( SAObject objTarget )
	{
		var pos = objSrc.tmCache.position;
		var target = objTarget.tmCache.position;
		var dir = target - pos;
		var distance = dir.magnitude;

		// Returns the point on the line toward the target that stops half the target's size short;
		// e.g. 10 away with size 2 gives the point 9 units along.
		return pos + dir.normalized * (distance - objTarget.size * 0.5f);
	}

	// ####################################################################################
	// 함 수 : _GetRandomPos
	// 설 명 : 범위내의 임의 위치를 구한다.
	// ####################################################################################
	protected	Vector3	_GetRandomPos(int seed, Vector3 pos, float min, float max)
	{
		// Distance comes from seed and direction from seed + 1, so the same seed always gives the
		// same point; e.g. min 3, max 5 places it 3 to 5 units from pos.
		Random.InitState(seed);
		var distance = Random.Range(min, max);
		Random.InitState(seed + 1);
		var randomPos = pos + (randomDir * distance);

		return randomPos;
	}

	protected Vector3 _GetRandomPos( int seed, Vector3 pos, float min, float max, float minAngle, float maxAngle)
	{
		Random.InitState(seed);
		float distance = Random.Range(min, max);
		Random.InitState(seed + 1);
		// Turns the direction from self to pos by a seeded angle between minAngle and maxAngle,
		// then steps distance from pos along it.
		return pos + GMath.GetAnglePos((pos - objSrc.tmCache.position).normalized, Random.Range(minAngle, maxAngle)) * distance;
	}

	// ####################################################################################
	// 함 수 : GetPosRoomIndex
	// 설 명 : 포지션의 방 구하기
	// ####################################################################################
	protected	int	_GetPosRoomIndex(Vector3 pos)
	{
		// Returns -1 on any map type other than Blackout. The searches read -1 as "any room", so a
		// room filter other than -1 matches nothing on those maps.
		var map = GSingletonMono<SAPlayManager>.Inst.csvMap;

		if (map.type.value != SACSVMap.E_TYPE.Blackout)
			return -1;

		return (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomIndex(pos);
	}

	// ####################################################################################
	// 함 수 : _IsEnableAction
	// 설 명 : 액션이 가능한지?
	// ####################################################################################
	protected	bool	_IsEnableAction(int seed, E_ACTION action)
	{
		int rate1 = 0, rate2 = 0;

		// Example: base 5000 plus think 2000 at actionRate 0.5 gives 6000, which passes for rolls
		// 0 to 5999, a 60% chance.
		rate1 = (m_hashActionRate.TryGetValue(action, out rate1)) ? rate1 : 0;
		rate2 = (m_hashActionThinkRate.TryGetValue(action, out rate2)) ? (int)((rate2 * actionRate)) : 0;

		if (0 < rate1 + rate2)
		{
			// Reseeding with the same seed gives the same roll for every action tested in one
			// tick; the actions are compared against a single shared draw.
			Random.InitState(seed);
			if (rate1 + rate2 > Random.Range(0, 10000))
				return true;
		}

		return false;
	}

	// ####################################################################################
	// 함 수 : _ResetTarget
	// 설 명 : 타겟 해제
	// ####################################################################################
	protected	void	_ResetTarget()
	{
		// Clears the chosen target references only; the current action and the recorded attacker
		// stay.
		m_tMapObjItemBox = null;
		m_tMapObjItem = null;
		m_tObjHealItem = null;
		m_tObjLike = null;
		m_tObjAttack = null;
		m_tObjWeaponItem = null;
	}

	// ####################################################################################
	// 함 수 : SeachItemBox
	// 설 명 : 아이템 박스 탐색
	// ####################################################################################
	protected	void	_SeachItemBox(int roomIndex, float distance)
	{
		// Each map slot counts either as a closed box (nonzero itemBoxID) or as a dropped item
		// (nonzero itemID). Closed boxes go into m_listSearchItemBox and dropped items into
		// m_listSearchItem, each only when strictly inside the distance and in the room asked for.
		Vector3 srcPos = objSrc.tmCache.position;

		m_listSearchItem.Clear();
		m_listSearchItemBox.Clear();

		// 가장 근접한 아이템 박스를 찾는다.
		for (int i = 0; i < GSingletonMono<SAPlayManager>.Inst.map.itemBox.Length; ++i)
		{
			if (null == GSingletonMono<SAPlayManager>.Inst.map.itemBox[i])
				continue;

			var itemBoxID = GSingletonMono<SAPlayManager>.Inst.map.itemBox[i].itemBoxID;
			if (0 != itemBoxID)
			{
				Vector3 pos = GSingletonMono<SAPlayManager>.Inst.map.itemBox[i].objItemBox.tmCache.position;
				if (distance > (pos - srcPos).magnitude)
				{
					if (-1 == roomIndex || roomIndex == _GetPosRoomIndex(pos))
					{
						m_listSearchItemBox.Add(GSingletonMono<SAPlayManager>.Inst.map.itemBox[i]);
					}
				}
			}
			else if (0 != GSingletonMono<SAPlayManager>.Inst.map.itemBox[i].itemID)
			{
				Vector3 pos = GSingletonMono<SAPlayManager>.Inst.map.itemBox[i].objItem.tmCache.position;
				if (distance > (pos - srcPos).magnitude)
				{
					if (-1 == roomIndex || roomIndex == _GetPosRoomIndex(pos))
					{
						m_listSearchItem.Add(GSingletonMono<SAPlayManager>.Inst.map.itemBox[i]);
					}
				}
			}
		}

		// 가장 근접한 방에 있는 무기 아이템을 찾는다.
		m_listSearchWeaponItem.Clear();
		m_nWeaponItemCount = 0;

		// Weapon items are searched only while the minimap room UI is shown; otherwise both the
		// list and the count stay empty.
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().isShow)
		{
			// With showCharTime running, every weapon item within range is taken and its
			// searchDistance refreshed. Otherwise only the room's items that share this object's
			// forest collider or are fully opaque are taken, and the count is the whole room list,
			// in range or not.
			if (0 < GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showCharTime ? true : false)
			{	
				var hashWeaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.hashData;
				using (var iter = hashWeaponItem.GetEnumerator())
				{
					while (iter.MoveNext())
					{
						iter.Current.Value.searchDistance = (iter.Current.Value.tmCache.position - srcPos).magnitude;
						if (distance > iter.Current.Value.searchDistance)
							m_listSearchWeaponItem.Add(iter.Current.Value);
					}
				}

				m_nWeaponItemCount = m_listSearchWeaponItem.Count;
			}
			else
			{
				var listWeaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.FindRoomList(roomIndex);
				if (null != listWeaponItem)
				{
					for (int i = 0, cnt = listWeaponItem.Count; cnt > i; ++i)
					{
						if(listWeaponItem[i].colliderForest == objSrc.colliderForest || 1f <= listWeaponItem[i].alpha )
						{
							Vector3 pos = listWeaponItem[i].tmCache.position;
							if (distance > (pos - srcPos).magnitude)
								m_listSearchWeaponItem.Add(listWeaponItem[i]);
						}
					}
					m_nWeaponItemCount = listWeaponItem.Count;
				}			
			}

			if (0 < m_listSearchWeaponItem.Count)
			{
				m_listSearchWeaponItem.Sort(SAPlayManager.CompareDistance);
			}		
		}
	}

	// ####################################################################################
	// 함 수 : SearchEnemy
	// 설 명 : 적 탐색
	// ####################################################################################
	protected	void	_SearchEnemy(int roomIndex, float distance)
	{
		// The list is cleared before the null check, so a missing objSrc leaves it empty.
		m_listSearchEnemy.Clear();

		if (null == objSrc)
			return;

		Vector3 srcPos = objSrc.tmCache.position;

		{// 각 객체확인
			using (var iter = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator())
			{
				while (iter.MoveNext())
				{
					if (null == iter.Current.Value)
						continue;

					// Players skip themselves, teammates in Team mode, and anyone inactive,
					// transparent, not visible, dead, riding or invincible; they may be filtered
					// by room. The distance check is inclusive.
					if (SAObject.E_OBJECT.Player == objSrc.type)
					{
						if (iter.Current.Key == objSrc.index)
							continue;
					}

					if (SACSVMap.E_MODE.Team == GSingletonMono<SAPlayManager>.Inst.csvMap.mode.value)
					{
						if (SAPlayManager.IsSameTeam(objSrc.index, iter.Current.Key))
							continue;
					}

					if (false == iter.Current.Value.gameObject.activeSelf || 0 >= iter.Current.Value.alpha || false == iter.Current.Value.visible)
						continue;

					if (0 >= iter.Current.Value.hp || iter.Current.Value.ride)
						continue;

					if (!iter.Current.Value.buff.Has(SACSVBuff.E_TYPE.Invincibility))
					{
						Vector3 dstPos = iter.Current.Value.tmCache.position;
						Vector3 vDistance = dstPos - srcPos;
						float playerDistance = vDistance.magnitude;

						if (distance >= playerDistance)
						{
							if (-1 == roomIndex || roomIndex == _GetPosRoomIndex(dstPos))
							{
								iter.Current.Value.searchDistance = playerDistance;
								m_listSearchEnemy.Add(iter.Current.Value);
							}
						}
					}
				}
			}
		}

		{// 각 객체확인
			// Monsters count as enemies only for player-type AIs, with no room filter.
			if(SAObject.E_OBJECT.Player == objSrc.type)
			{
				using( var iter = GSingletonMono<SAPlayManager>.Inst.monster.hashData.GetEnumerator() ) 
				{
					while( iter.MoveNext() )
					{
						if( null == iter.Current.Value )
							continue;

						if( !iter.Current.Value.gameObject.activeSelf || 0f >= iter.Current.Value.alpha )
							continue;

						if(  0 >= iter.Current.Value.hp )
							continue;
						
						if( !iter.Current.Value.buff.Has( SACSVBuff.E_TYPE.Invincibility ) )
						{
							Vector3 dstPos		= iter.Current.Value.tmCache.position - srcPos;
							float playerDistance	= dstPos.magnitude;
			
							if( distance >= playerDistance )
							{
								iter.Current.Value.searchDistance = playerDistance;
								m_listSearchEnemy.Add( iter.Current.Value );
							}
						}
					}
				}
			} 
		}

		{// 각 객체확인
			// Summons are added for every AI type, without any team or room check.
			using( var iter = GSingletonMono<SAPlayManager>.Inst.summon.hashData.GetEnumerator() ) 
			{
				while( iter.MoveNext() )
				{
					if( null == iter.Current.Value )
						continue;

					if( !iter.Current.Value.gameObject.activeSelf || 0f >= iter.Current.Value.alpha )
						continue;

					if(  0 >= iter.Current.Value.hp )
						continue;
						
					if( !iter.Current.Value.buff.Has( SACSVBuff.E_TYPE.Invincibility ) )
					{
						Vector3 dstPos		= iter.Current.Value.tmCache.position - srcPos;
						float playerDistance	= dstPos.magnitude;
			
						if( distance >= playerDistance )
						{
							iter.Current.Value.searchDistance = playerDistance;
							m_listSearchEnemy.Add( iter.Current.Value );
						}
					}
				}
			} 
		}

		// Sorted by the searchDistance stored above, nearest first.
		if(1 < m_listSearchEnemy.Count)
			m_listSearchEnemy.Sort (SAPlayManager.CompareDistance);
	}

	// ####################################################################################
	// 함 수 : _SearchBullet
	// 설 명 : 총알 탐색
	// ####################################################################################
	protected	void	_SearchBullet(float min, float max)
	{
		m_listSearchBullet.Clear();

		{// 가장 근접한 총알을 탐색한다.
			using (var iter = GSingletonMono<SAPlayManager>.Inst.bullet.hashData.GetEnumerator())
			{
				while (iter.MoveNext())
				{
					// Bullets from this object's own team are skipped.
					if (null == iter.Current.Value || iter.Current.Value.team == objSrc.team)
					{
						continue;
					}

					// 내위치를 구한다.
					Vector3 srcPos = objSrc.tmCache.position;

					// 상대 위치를 구한다.
					Vector3 dstPos = iter.Current.Value.tmCache.position;

					// 도착 위치를 구한다.
					Vector3 dstTarget = (iter.Current.Value.targetPos - dstPos).normalized;

					// 총알에서 나의 위치를 구한다.
					Vector3 srcTarget = (iter.Current.Value.targetPos - srcPos).normalized;

					// 두 위치의 거리를 구한다.
					float distance = (dstPos - srcPos).magnitude;

					// 가까운 적을 찾는다.
					if (0.8f <= Vector3.Dot(dstTarget, srcTarget))
					{
						if (min < distance && max > distance)
							m_listSearchBullet.Add(iter.Current.Value);
					}
				}
			}
		}
	}

	// ####################################################################################
	// 함 수 : isUsedSkill
	// 설 명 : 사용 스킬 체크
	// ####################################################################################
	public	bool	isUsedSkill
	{
		// True from the start of OnUsedSkill until it finishes or OnDisable stops it.
		get { return (null != m_coroutineSkill); }
	}

	// ####################################################################################
	// 함 수 : skillCount
	// 설 명 : 스킬 개수
	// ####################################################################################
	public	int		skillCount
	{
		// Counts the filled slots among attack, weapon skill and char skill, so 0 to 3.
		get
		{
			int iRtn = 0;

			if (null != objSrc)
			{
				if (0 != objSrc.skillSlot.attackID)
					++iRtn;
				if (0 != objSrc.skillSlot.weaponSkillID)
					++iRtn;
				if (0 != objSrc.skillSlot.charSkillID)
					++iRtn;
			}

			return iRtn;
		}
	}

	/// <summary>
	/// Failed and Request let callers tell a refused use from one that must wait for a pending RPC.
	/// </summary>
	public enum E_RESULT_USE_SKILL
	{
		Success,			// 스킬 사용
		Failed,				// 스킬 사용 불가
		Request,			// 스킬 사용 요청
		Distance,			// 스킬 거리가 멈
		Total,
	}

	// ####################################################################################
	// 함 수 : SendUseSkill
	// 설 명 : 스킬 사용 시도
	// ####################################################################################
	public	E_RESULT_USE_SKILL	SendUseSkill( SAObject objTarget )
	{
		if (null == objTarget)
		{
			return E_RESULT_USE_SKILL.Failed;       // 타겟 못찾음
		}

		// The gates run in order, and the first one that fails decides the result; only a pending
		// RPC gives Request.
		if (isTargetPos)
		{
			return E_RESULT_USE_SKILL.Failed;       // 목표 위치 이동중에는 공격을 못함
		}

		if (objSrc.isSendRPC)
		{
			return E_RESULT_USE_SKILL.Request;      // 다른 작업중
		}

		if (isUsedSkill)
		{
			return E_RESULT_USE_SKILL.Failed;       // 스킬 사용중
		}

		if (0 != objSrc.skill.pressSkillID)
		{
			return E_RESULT_USE_SKILL.Failed;       // 프레스 사용중
		}

		int skillID = 0, skillLevel = 0;
		if (false == _IsAttackState(objTarget, out skillID, out skillLevel))
		{
			return E_RESULT_USE_SKILL.Failed;       // 공격 가능 상태 체크
		}

		if (false == objSrc.IsSkillReady(skillID, true))
		{
			return E_RESULT_USE_SKILL.Failed;       // 스킬을 사용할 수 없다.
		}

		// 내 위치를 구한다.
		Vector3 srcPos = objSrc.tmCache.position;

		// 상대 위치를 구한다.
		int arenaGrade = GSingletonMono<SAPlayManager>.Inst.aiPlayer.GetArenaGrade(objSrc.index);
		// The arena grade decides how far the aim point may scatter around the target.
		SACSVArenaGrade.S_Data data = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);

		// 원 범위에 랜덤한 위치 지정
		var v2TargetDistancePos	= Random.insideUnitCircle * data.aiTargetDistance.value;
		// Aims at a random point within aiTargetDistance of the target on the horizontal plane, so
		// shots can miss; this draw continues whatever sequence Random was last seeded with.
		var dstPos				= objTarget.tmCache.position + new Vector3( v2TargetDistancePos.x, 0f, v2TargetDistancePos.y );

		// 스킬 정보 기준으로 거리 방향을 구한다.
		var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

		Vector3 vDistance = GMath.GetDistanceXZ(dstPos, srcPos);
		Vector3 vDir = vDistance.normalized;
		float distance = vDistance.magnitude;

		// 선택 가능 거리인 경우 선택 가능 거리로 지정
		if (SACSVSkill.E_UI_INPUT.UIRot == stCSVSkill.uiInput.value)
		{
			var stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
			if (0 != stCSVSkillLevel.summonID.value)
			{
				distance = stCSVSkill.summonDistance.value;
			}
			else
			{
				distance = stCSVSkill.distance.value;
			}
		}

		// The charge timer restarts on every attempt that reaches this point, whether or not the
		// send succeeds.
		m_fChargeTime = 0;

		// 스킬을 사용한다.
		if (true == objSrc.skill.SendSkillReady(skillID, skillLevel, vDir, false))
		{
			// 프레스 스킬인 경우
			if (SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value)
			{
				objSrc.skill.pressSkillID = stCSVSkill.id.value;
				objSrc.skill.pressSkillLevel = skillLevel;
				// A press skill is only recorded here, and Update keeps it aimed; the limit is the
				// current timestamp plus limitTime in ms, e.g. 1.25 gives now + 1250.
				objSrc.skill.skillLimitTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(stCSVSkill.limitTime.value * 1000);
			}
			else
			{
				// Other skills run in OnUsedSkill; the handle makes isUsedSkill true until that
				// coroutine ends.
				m_coroutineSkill = StartCoroutine(OnUsedSkill(srcPos, vDir, skillID, skillLevel,
								objSrc.skillSlot.costumeBuffID, objSrc.skillSlot.costumeTarget, srcPos + vDir * distance));
			}

			return E_RESULT_USE_SKILL.Success;
		}


		return E_RESULT_USE_SKILL.Failed;
	}

	// ####################################################################################
	// 함 수 : OnUsedSkill
	// 설 명 : 스킬을 사용한다.
	// ####################################################################################
	private	IEnumerator OnUsedSkill(Vector3 pos, Vector3 dir, int skillID, int skillLevel,
				int costumeBuffID, SACSVSkill.E_TARGET costumeTarget, Vector3 uiPos)
	{
		// Waits out castTime, then sends the use. On success it waits until isSendRPC clears; on
		// failure it marks the animation as ended and clears isSendRPC itself.
		if (null != objSrc)
		{
			var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
			if (0 < stCSVSkill.castTime.value)
				yield return new WaitForSeconds(stCSVSkill.castTime.value);

			if (objSrc.skill.SendSkillUse(skillID, skillLevel, dir, costumeBuffID, costumeTarget, uiPos))
			{
				while (objSrc.isSendRPC)
					yield return null;
			}
			else
			{
				objSrc.animator.SetBool("SkillEnd", true);
				objSrc.isSendRPC = false;
			}
		}

		// Always restarts the charge timer and frees the skill slot, even when objSrc was missing.
		m_fChargeTime = 0;

		m_coroutineSkill = null;
	}

	// ####################################################################################
	// 함 수 : _IsAttackDistance
	// 설 명 : 타겟과의 거리가 공격 범위 안에 들었는지 확인
	// ####################################################################################
	protected	bool	_IsAttackDistance(SAObject objTarget, float rate)
	{
		int skillID = 0, skillLevel = 0;

		if (null == objTarget)
			return false;

		if(false == _IsAttackState(objTarget, out skillID, out skillLevel))
			return false;

		// 스킬 정보를 구한다.
		var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

		// 내 위치를 구한다.
		Vector3 srcPos = objSrc.tmCache.position;

		// 상대 위치를 구한다.
		Vector3 dstPos = objTarget.tmCache.position;

		// 거리를 구한다.
		Vector3 vDistance = dstPos - srcPos;

		//최대 거리에 있는지 판별
		if (stCSVSkill.distance.value * rate > vDistance.magnitude)
		{
			return true;
		}

		return false;
	}

	// ####################################################################################
	// 함 수 : _IsAttackState
	// 설 명 : 공격 가능여부 확인
	// ####################################################################################
	protected	bool	_IsAttackState(SAObject objTarget, out int skillID, out int skillLevel)
	{
		// Outputs are zero whenever false is returned.
		skillID = 0;
		skillLevel = 0;

		if (null != objSrc && null != objTarget)
		{
			// 차지 스킬이 가능할 경우
			if (0 != objSrc.skillSlot.attackID && 7f <= m_fChargeTime)
			{
				var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(objSrc.skillSlot.attackID);
				if (_IsEnableSkill(objTarget, stCSVSkill.pressSkillID.value, objSrc.skillSlot.weaponSkillLevel))
				{
					skillID = stCSVSkill.pressSkillID.value;
					skillLevel = objSrc.skillSlot.weaponSkillLevel;
					return true;
				}
			}

			// Item boxes are hit only with the basic attack; other targets try char skill, then
			// weapon skill, then basic attack.
			if (SAObject.E_OBJECT.ItemBox == objTarget.type)
			{
				if (_IsEnableSkill(objTarget, objSrc.skillSlot.attackID, objSrc.skillSlot.attackLevel))
				{
					skillID = objSrc.skillSlot.attackID;
					skillLevel = objSrc.skillSlot.attackLevel;
					return true;
				}
			}
			else
			{
				if (_IsEnableSkill(objTarget, objSrc.skillSlot.charSkillID, objSrc.skillSlot.charSkillLevel))
				{
					skillID = objSrc.skillSlot.charSkillID;
					skillLevel = objSrc.skillSlot.charSkillLevel;
					return true;
				}

				if (_IsEnableSkill(objTarget, objSrc.skillSlot.weaponSkillID, objSrc.skillSlot.weaponSkillLevel))
				{
					skillID = objSrc.skillSlot.weaponSkillID;
					skillLevel = objSrc.skillSlot.weaponSkillLevel;
					return true;
				}

				if (_IsEnableSkill(objTarget, objSrc.skillSlot.attackID, objSrc.skillSlot.attackLevel))
				{
					skillID = objSrc.skillSlot.attackID;
					skillLevel = objSrc.skillSlot.attackLevel;
					return true;
				}
			}

			// 활성화 할 수 있는 스킬이 없습니다
		}

		return false;
	}

	/// <summary>
	/// Char skills spend sp and all others spend mp, each against the skill's mp cost.
	/// </summary>
	protected	bool	_IsEnaleSkillMP(int skillID, int skillLevel)
	{
		var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

		if (stCSVSkill.isCharSkill.value)
		{
			if (objSrc.skillSlot.sp < stCSVSkill.mp.value)
				return false;
		}
		else
		{
			if (objSrc.skillSlot.mp < stCSVSkill.mp.value)
				return false;
		}

		return true;
	}

	// ####################################################################################
	// 함 수 : _IsEnableSkill
	// 설 명 : 타겟에게 스킬을 정상적으로 사용 가능한지 확인
	// ####################################################################################
	protected	bool	_IsEnableSkill(SAObject objTarget, int skillID, int skillLevel)
	{
		// An empty slot (id 0) is never usable.
		if (0 == skillID)
			return false;

		// 스킬 정보들을 구한다.
		var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

		var stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);

		
		if(false == _IsEnaleSkillMP( skillID, skillLevel ))
			return false;

		// 내 위치를 구한다.
		Vector3 srcPos = objSrc.tmCache.position;

		// 상대 위치를 구한다.
		Vector3 dstPos = objTarget.tmCache.position;

		// 거리를 구한다.
		Vector3 vDistance = dstPos - srcPos;

		// 방향을 구한다.
		float distance = vDistance.magnitude;
		Vector3 vDir = vDistance.normalized;


		// 유저나 몬스터 혹은 연습 타겟에게 사용시
		if ((SAObject.E_OBJECT.Player == objTarget.type || SAObject.E_OBJECT.Monster == objTarget.type ||
			SAObject.E_OBJECT.Practice == objTarget.type))
		{
			// 이동 가능 스킬인 경우 이동 가능한지 확인
			if (!Mathf.Approximately(stCSVSkill.moveDistance.value, 0))
			{
				var isTargetColl = objSrc.IsCollsion(srcPos, vDir, objSrc.tmCache.rotation, distance, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject]);
				if (SAObject.E_COLLISION.Object == isTargetColl || SAObject.E_COLLISION.Wall == isTargetColl)
				{
					return false;
				}
			}
			else
			{
				float tempDistance = 0;
				if (GColliderCast.RayCast(srcPos, vDir, out tempDistance, distance, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject]))
				{
					return false;
				}
			}
		}

		// 방향 지정 스킬인 경우
		if (SACSVSkill.E_UI_INPUT.UIRot == stCSVSkill.uiInput.value)
		{
			// 공격형 스킬인 경우 선택 가능 범위 확인
			if (0 != stCSVSkillLevel.bulletID.value)
			{
				var stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(stCSVSkillLevel.bulletID.value);
				Vector3 vUIDistance = dstPos = (srcPos + (vDir * stCSVSkill.distance.value));
				if (stCSVBullet.size.value < (vUIDistance - dstPos).magnitude)
				{
					return false;
				}
			}
			// 소환 스킬인 경우
			else if (0 != stCSVSkillLevel.summonID.value)
			{
				var stCSVSummon = GSingleton<SACSVManager>.Inst.summon.GetData(stCSVSkillLevel.summonID.value);
				Vector3 vUIDistance = dstPos = (srcPos + (vDir * stCSVSkill.summonDistance.value));
				if (stCSVSummon.size.value < (vUIDistance - dstPos).magnitude)
				{
					return false;
				}
			}
		}

		// 정확도가 중요한 무기는 사거리의 절반이하로 해서 확률을 높인다.
		if (0 != stCSVSkillLevel.bulletID.value)
		{
			// 정확도가 중요한 스킬인 경우 사거리의 절반이상에서는 불가능하다.
			var stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(stCSVSkillLevel.bulletID.value);
			if (1 < stCSVBullet.count.value)
			{
				if (stCSVSkill.distance.value * 0.5f > distance)
				{
					return true;
				}
				return false;
			}
		}

		if (stCSVSkill.distance.value >= distance)
		{
			return true;
		}

		return false;
	}

	// ####################################################################################
	// 함 수 : _GetAttackDistance
	// 설 명 : 사용할 스킬의 공격 거리를 구함
	// ####################################################################################
	protected	float	_GetAttackDistance(bool isAttackItemBox)
	{
		// Follows the same order as _IsAttackState, charge skill first, so a chase closes to the
		// range of the skill that will be picked; 0 means no usable skill.
		if (null != objSrc)
		{
			// 차지 스킬이 가능할 경우
			var stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(objSrc.skillSlot.attackID);
			if (0 != objSrc.skillSlot.attackID && 7f <= m_fChargeTime)
			{
				var stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skill.GetData(stCSVSkill.pressSkillID.value);
				return stCSVSkillLevel.distance.value;
			}

			// For item boxes the basic attack range is halved when it fires more than one bullet.
			if (isAttackItemBox)
			{
				if (0 != objSrc.skillSlot.attackID)
				{
					var stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(objSrc.skillSlot.attackID, objSrc.skillSlot.attackLevel);
					if (0 != stCSVSkillLevel.bulletID.value)
					{
						var stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(stCSVSkillLevel.bulletID.value);
						if (1 < stCSVBullet.count.value)
						{
							return stCSVSkill.distance.value * 0.5f;
						}

					}

					return stCSVSkill.distance.value;
				}
			}
			else
			{
				// 특수공격이 우선
				var csvSpSkill = GSingleton<SACSVManager>.Inst.skill.GetData(objSrc.skillSlot.charSkillID);
				if (csvSpSkill.mp.value <= objSrc.skillSlot.sp)
				{
					return csvSpSkill.distance.value;
				}

				var csvWeaponSkill = GSingleton<SACSVManager>.Inst.skill.GetData(objSrc.skillSlot.weaponSkillID);
				if (csvWeaponSkill.mp.value <= objSrc.skillSlot.mp)
				{
					const float RANDOM_DISTANCE = 0.15f;
					float result = csvWeaponSkill.distance.value;
					var csvWeaponLevelSkill = GSingleton<SACSVManager>.Inst.skillLevel.GetData(objSrc.skillSlot.weaponSkillID, objSrc.skillSlot.weaponSkillLevel);
					if (0 != csvWeaponLevelSkill.bulletID.value)
					{
						// 여러 발이 퍼지는 총알은 공격 거리를 줄인다.
						const int RANDOM_CHECK = 1;
						var csvBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(csvWeaponLevelSkill.bulletID.value);
						if (RANDOM_CHECK < csvBullet.count.value)
						{
							var csvBulletSpace = GSingleton<SACSVManager>.Inst.bullet.GetData(csvWeaponLevelSkill.bulletID.value);
							if (1 < csvBulletSpace.count.value && false == Mathf.Approximately(csvBulletSpace.dirAngle.value, 0f))
							{
								// A spreading multi-bullet weapon loses max(0.1, count * 0.15) of
								// its range; e.g. 3 bullets cut 0.45, so range 10 becomes 5.5.
								float sum = csvBulletSpace.count.value * RANDOM_DISTANCE;
								result -= Mathf.Max(SAObjectAI.SYNC_DELAY, sum) * result;
							}
						}
					}

					return result;
				}

				if (0 != objSrc.skillSlot.attackID)
				{
					// 일반적인 공격 거리
					return stCSVSkill.distance.value;
				}
			}
		}

		return 0f;
	}

	// ####################################################################################
	// 함 수 : _GetAttackDamage
	// 설 명 : 공격시 데미지 계산
	// ####################################################################################
	protected	int		_GetAttackDamage( SAObject objTarget )
	{
		int skillID = 0, skillLevel = 0;

		if( true == _IsAttackState( objTarget, out skillID, out skillLevel ) )
		{
			var stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData( skillID, skillLevel );
			// Summon skills report the summon's damage, and all others report their first damage
			// entry; 0 when no skill is usable.
			if( 0 != stCSVSkillLevel.summonID.value )
			{
				return stCSVSkillLevel.summonDamage.value;
			}
			else
			{
				return stCSVSkillLevel.damage[0].value;
			}
		}

		return 0;
	}
}
