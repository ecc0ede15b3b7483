#if UNITY_EDITOR
	#define CONSOLE_LOG
#endif

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAObjectAIAntenna : SAObjectAI {
	#region class
	public class S_Area{
		public E_AREA area = E_AREA.Total;
		public float distance;

		public S_Area(){}
		public S_Area( E_AREA _area){
			area = _area;
		}
	}

	public class CompArea : IComparer<S_Area>{
		public int Compare( S_Area lhs, S_Area rhs){
			if( lhs.distance < rhs.distance){
				return -1;
			}
			else
			if( lhs.distance > rhs.distance){
				return 1;
			}
			return 0;
		}
	}
	#endregion

	#region enum
	public enum E_AREA{
		Rocket = 0,
		Antenna,
		Center,
		EnemyAntenna,
		EnemuRocket,
		Total,
	}
	#endregion

	#region const var
	public const float ESCAPE_MIN_HP_RATE = 0.4f;
	#endregion

	#region var
	SAMapAntenna m_map;
	GList<SAObjectItem> m_listSearchHealItem = new GList<SAObjectItem>();
	GList<SAObjectPlayer> m_listTeamPlayer = new GList<SAObjectPlayer>();
	GList<SAObjectPlayer> m_listTeamEnemy = new GList<SAObjectPlayer>();
	List<S_Area> m_listArea = new List<S_Area>();
	GList<SAObjectLike> m_listSearchLike;
	int m_nTeamAliveCount;
	int m_nEnemyAliveCount;
	int m_nLikeInputTime;
	SAObjectPlayer m_objPlayerLikeInput;
	int m_nSP;
	#endregion

	#region property
	public SAMapAntenna map{
		get{
			if( null == m_map && null != GSingletonMono< SAPlayManager>.Inst.map){
				m_map = GSingletonMono< SAPlayManager>.Inst.map as SAMapAntenna;
			}
			return m_map;
		}
	}

	SAMapObjectDefence mapObjDefence{
		get{
			if( PunTeams.Team.blue == objSrc.team){
				return map.defenceBlue[ 0];
			}
			return map.defenceRed[ 0];
		}
	}

	public SAMapObjectAntenna mapObjAntenna{
		get{
			if( PunTeams.Team.blue == objSrc.team){
				return map.antennaBlue;
			}
			return map.antennaRed;
		}
	}

	SAMapObjectRocket mapObjRocket{
		get{
			if( PunTeams.Team.blue == objSrc.team){
				return map.rocketBlue[ 0];
			}
			return map.rocketRed[ 0];
		}
	}

	SAMapObjectDefence mapObjDefenceEnemy{
		get{
			if( PunTeams.Team.red == objSrc.team){
				return map.defenceBlue[ 0];
			}
			return map.defenceRed[ 0];
		}
	}

	SAMapObjectAntenna mapObjAntennaEnemy{
		get{
			if( PunTeams.Team.red == objSrc.team){
				return map.antennaBlue;
			}
			return map.antennaRed;
		}
	}

	SAMapObjectRocket mapObjRocketEnemy{
		get{
			if( PunTeams.Team.blue == objSrc.team){
				return map.rocketRed[ 0];
			}
			return map.rocketBlue[ 0];
		}
	}
	#endregion

	#region method
	public override void Awake(){
		base.Awake();
		m_listArea.Add( new S_Area( E_AREA.Rocket));
		m_listArea.Add( new S_Area( E_AREA.Antenna));
		m_listArea.Add( new S_Area( E_AREA.Center));
		m_listArea.Add( new S_Area( E_AREA.EnemyAntenna));
		m_listArea.Add( new S_Area( E_AREA.EnemuRocket));
	}

	public override void _OnUpdate( int seed){
		if( GSingletonMono< SAPlayManager>.Inst.gameOver){
			return;
		}
		base._OnUpdate( seed);
		_UpdateTeamPlayer();
		_UpdateTeamEnemy();
		_SearchBullet( 3f, 7f);
		_SearchEnemy( roomIndex, 8f);
		_SeachItemBox( roomIndex, 7f);
		_SearchLike( 8f);
		_SearchHealItem( 8f);
		_SearchTeamPlayer();

		Vector3	tmPos = objSrc.tmCache.position;
		int nCount, nIdx;
		for( nIdx = 0, nCount = m_listArea.Count; nIdx < nCount; ++nIdx){
			switch( m_listArea[ nIdx].area){
			case E_AREA.Rocket:
				m_listArea[ nIdx].distance = ( mapObjRocket.tmPos.position - tmPos).sqrMagnitude;
				break;
			case E_AREA.Antenna:
				m_listArea[ nIdx].distance = ( mapObjAntenna.tmCache.position - tmPos).sqrMagnitude;
				break;
			case E_AREA.Center:
				m_listArea[ nIdx].distance = ( map.likeBox.tmCache.position - tmPos).sqrMagnitude;
				break;
			case E_AREA.EnemyAntenna:
				m_listArea[ nIdx].distance = ( mapObjAntennaEnemy.tmCache.position - tmPos).sqrMagnitude;
				break;
			case E_AREA.EnemuRocket:
				m_listArea[ nIdx].distance = ( mapObjRocketEnemy.tmPos.position - tmPos).sqrMagnitude;
				break;
			}
		}
		m_listArea.Sort( new CompArea());

		_UpdateActionList(seed);
		_UpdateAction(seed + SEED_TIMESTAMP);

		if( m_nLikeInputTime < GSingletonPun< GPhotonManager>.Inst.timeStamp){
			m_objPlayerLikeInput = null;
			if( 0 == mapObjAntenna.repairEndTimestamp){
				for( nIdx = 0, nCount = m_listTeamPlayer.Count; nIdx < nCount; ++nIdx){
					Vector3	tmPosPlayer = m_listTeamPlayer[ nIdx].tmCache.position;
					if( 8f <= ( mapObjAntenna.tmCache.position - tmPosPlayer).magnitude){
						if( 8f > ( tmPos - tmPosPlayer).magnitude && 10 <= m_listTeamPlayer[ nIdx].likePoint){
							m_nLikeInputTime = GSingletonPun< GPhotonManager>.Inst.timeStamp + 20000;
							m_objPlayerLikeInput = m_listTeamPlayer[ nIdx];
							SendEmoticon( E_EMOTICON.LikeInput);
							break;
						}
					}
				}
			}
		}
		else
		if( null != m_objPlayerLikeInput && 0 == m_objPlayerLikeInput.likePoint){
			m_nLikeInputTime = 0;
		}

		if( m_nSP != objSrc.skillSlot.sp){
			m_nSP = objSrc.skillSlot.sp;
			if( objSrc.skillSlot.maxSP <= m_nSP){
				SendEmoticon( E_EMOTICON.ReadyCharSkill);
			}
		}
	}

	void _UpdateAction( int seed){
		bool bInit = false;
		if( E_ACTION.Total != m_eAction && _IsResetAction( m_eAction, false)){
			_ResetAction();
		}
		if( E_ACTION.Total == m_eAction){
			//행동결정
			Random.InitState( seed + 1);
			_ResetTarget();
			if( m_listAction.Contains( E_ACTION.AttackItemBox) && m_listAction.Contains( E_ACTION.Attack)){
				if( m_listSearchEnemy[ 0].hp > objSrc.hp){
					m_listAction.Remove( E_ACTION.AttackItemBox);
				}
			}
			if( m_listAction.Contains( E_ACTION.LikeInput)){
				if( 0 == m_listSearchEnemy.Count){
					if( 0 != mapObjDefenceEnemy.repairEndTimestamp && m_listAction.Contains( E_ACTION.AttackAntenna)){
						m_listAction.Remove( E_ACTION.LikeInput);
					}
				}
				else{
					if( E_AREA.Antenna == m_listArea[ 0].area){
						if( 6f > ( m_listSearchEnemy[ 0].tmCache.position - objSrc.tmCache.position).magnitude){
							m_listAction.Remove( E_ACTION.LikeInput);
						}
					}
				}
			}

			if( m_listAction.Contains( E_ACTION.GetLikePoint)){
				m_eAction = E_ACTION.GetLikePoint;
			}
			else
			if( m_listAction.Contains( E_ACTION.GetItem)){
				m_eAction = E_ACTION.GetItem;
			}
			else
			if( m_listAction.Contains( E_ACTION.GetHealItem)){
				m_eAction = E_ACTION.GetHealItem;
			}
			else
			if( m_listAction.Contains( E_ACTION.LikeInput)){
				m_eAction = E_ACTION.LikeInput;
			}
			else
			if( m_listAction.Contains( E_ACTION.RepairAntenna)){
				m_eAction = E_ACTION.RepairAntenna;
			}
			else
			if( m_listAction.Contains( E_ACTION.RepairDefence)){
				m_eAction = E_ACTION.RepairDefence;
			}
			else
			if( m_listAction.Contains( E_ACTION.Chase)){
				m_eAction = E_ACTION.Chase;
			}
			else
			if( m_listAction.Contains( E_ACTION.Attack)){
				m_eAction = E_ACTION.Attack;
			}
			else
			if( m_listAction.Contains( E_ACTION.AttackItemBox)){
				m_eAction = E_ACTION.AttackItemBox;
			}
			else
			if( m_listAction.Contains( E_ACTION.UseRocket)){
				m_eAction = E_ACTION.UseRocket;
			}
			else
			if( 0 < m_listAction.Count){
				m_eAction = m_listAction[ UnityEngine.Random.Range( 0, m_listAction.Count)];
			}
			switch( m_eAction){
			case E_ACTION.GetItem:
				m_tMapObjItem = m_listSearchItem[ 0];
				break;
			case E_ACTION.GetLikePoint:
				m_tObjLike = m_listSearchLike[ 0];
				break;
			case E_ACTION.GetHealItem:
				m_tObjHealItem = m_listSearchHealItem[ 0];
				break;
			case E_ACTION.Chase:
				m_tObjAttack = m_listSearchEnemy[ m_nSelEnemyMin];
				break;
			case E_ACTION.Attack:
				m_tObjAttack = m_listSearchEnemy[ 0];
				break;
			case E_ACTION.AttackItemBox:
				m_tMapObjItemBox = m_listSearchItemBox[ 0];
				break;
			}
			bInit = true;
		}
		_ProcessAction( seed, bInit);
	}

	void _ProcessAction( int seed, bool init){
		if( E_ACTION.Total == m_eAction){
			return;
		}

		//공격거리
		float fAttackDistanceMin = _GetAttackDistance( false);
		float fAttackDistanceMax = _GetAttackDistance( true);
		float fAttackDistanceDefence;
		SACSVIngameDefenceObject.S_Data csv = mapObjDefenceEnemy.objDefence.csv;
		fAttackDistanceDefence = csv.attackDistance.value;

		SAObjectPlayer objPlayer = null;
		if( SAObject.E_OBJECT.Player == objSrc.type){
			objPlayer = objSrc as SAObjectPlayer;
		}
		switch( m_eAction){
		case E_ACTION.GetItem:
			SetDestination( m_tMapObjItem.objItem.tmCache.position);
			break;
		case E_ACTION.GetLikePoint:
			SetDestination( m_tObjLike.tmCache.position);
			break;
		case E_ACTION.GetHealItem:
			SetDestination( m_tObjHealItem.tmCache.position);
			break;
		case E_ACTION.LikeInput:
			if( null != objPlayer && objPlayer.showUIProgress){
				ResetPath();
			}
			else{
				if( init){
					SendEmoticon( E_EMOTICON.Cover);
				}
				if( init || isDestinationPos){
					SetDestination( _GetRandomPos( seed + 2, mapObjAntenna.tmCache.position, 0f, LIKE_INPUT_DISTANCE_MAX));
				}
			}
			break;
		case E_ACTION.MovingAntenna:
			SetDestination( _GetRandomPos( seed + 3, mapObjAntenna.tmCache.position, MOVING_ANTENNA_DISTANCE_MIN, 3f));
			break;
		case E_ACTION.MovingDefence:
			SetDestination( _GetRandomPos( seed + 4, mapObjDefence.objDefence.tmCache.position, 2f, mapObjDefence.objDefence.csv.attackDistance.value));
			break;
		case E_ACTION.MovingLikeBox:
			SetDestination( _GetRandomPos( seed + 5, map.likeBox.tmCache.position, 0f, 6f));
			break;
		case E_ACTION.MovingTeamPlayer:
			if( init){
				SAObject objTeamPlayer = _GetNearTeamPlayer();
				if( null != objTeamPlayer){
					SetDestination( _GetRandomPos( seed + 6, objTeamPlayer.tmCache.position, 2f, 4f));
				}
			}
			break;
		case E_ACTION.UseRocket:
			if( null != objPlayer && objPlayer.showUIProgress){
				ResetPath();
			}
			else
			if( init || isDestinationPos){
				SetDestination( _GetRandomPos( seed + 7, mapObjRocket.tmCache.position, 1.5f, 1.5f));
			}
			break;
		case E_ACTION.Chase:
			if( SAObjectAI.E_RESULT_USE_SKILL.Request != SendUseSkill( m_tObjAttack)){
				SetDestination( _GetRandomPos( seed + 8, m_tObjAttack.tmCache.position, Mathf.Max( LIKE_INPUT_DISTANCE_MAX, fAttackDistanceMin - 2f), fAttackDistanceMin, -90f, 90f));
			}
			break;
		case E_ACTION.Attack:
			if( init || isDestinationPos || (!isDestinationPos && ( m_tObjAttack.tmCache.position - objSrc.tmCache.position).magnitude > fAttackDistanceMin * 0.5f)){
				switch( SendUseSkill( m_tObjAttack)){
				case E_RESULT_USE_SKILL.Success:
					_UpdateAction( seed);
					break;
				case E_RESULT_USE_SKILL.Failed:
					if( init || isDestinationPos){
						SetDestination( _GetRandomPos( seed + 9, m_tObjAttack.tmCache.position, Mathf.Max( LIKE_INPUT_DISTANCE_MAX, fAttackDistanceMin - 2f), fAttackDistanceMin + 4f, -90f, 90f));
					}
					break;
				case E_RESULT_USE_SKILL.Request:
					break;
				}
			}
			break;
		case E_ACTION.AttackItemBox:
			switch( SendUseSkill( m_tMapObjItemBox.objItemBox)){
			case E_RESULT_USE_SKILL.Success:
				_UpdateAction( seed);
				break;
			case E_RESULT_USE_SKILL.Failed:
				if( init || isDestinationPos){
					SetDestination( _GetRandomPos( seed + 10, m_tMapObjItemBox.objItemBox.tmCache.position, fAttackDistanceMax, fAttackDistanceMax, -90f, 90f));
				}
				break;
			case E_RESULT_USE_SKILL.Request:
				break;
			}
			break;
		case E_ACTION.AttackDefence:
			if( !init && SAMapObjectDefence.E_STATE.Hide != mapObjDefenceEnemy.state && fAttackDistanceMin > fAttackDistanceDefence){
				SetDestination( _GetRandomPos( seed + 11, mapObjDefenceEnemy.objDefence.tmCache.position, fAttackDistanceDefence - 4f, fAttackDistanceDefence - 1f, -90f, 90f));
			}
			else{
				switch( SendUseSkill( mapObjDefenceEnemy.objDefence)){
				case E_RESULT_USE_SKILL.Success:
				case E_RESULT_USE_SKILL.Failed:
					if( init || isDestinationPos){
						SetDestination( _GetRandomPos( seed + 12, mapObjDefenceEnemy.objDefence.tmCache.position, Mathf.Max( LIKE_INPUT_DISTANCE_MAX, fAttackDistanceMin - 2f), fAttackDistanceMin + 4f, -90f, 90f));
					}
					break;
				case E_RESULT_USE_SKILL.Request:
					break;
				}
			}
			break;
		case E_ACTION.AttackAntenna:
			if( !init && SAMapObjectDefence.E_STATE.Hide != mapObjDefenceEnemy.state && fAttackDistanceMin > fAttackDistanceDefence){
				SetDestination( _GetRandomPos( seed + 11, mapObjDefenceEnemy.objDefence.tmCache.position, fAttackDistanceDefence - 4f, fAttackDistanceDefence - 1f, -90f, 90f));
			}
			else{
				switch( SendUseSkill( mapObjAntennaEnemy.objAntenna)){
				case E_RESULT_USE_SKILL.Success:
				case E_RESULT_USE_SKILL.Failed:
					if( init || isDestinationPos){
						SetDestination( _GetRandomPos( seed + 13, mapObjAntennaEnemy.objAntenna.tmCache.position, Mathf.Max( LIKE_INPUT_DISTANCE_MAX, fAttackDistanceMin - 2f), fAttackDistanceMin + 4f, -90f, 90f));
					}
					break;
				case E_RESULT_USE_SKILL.Request:
					break;
				}
			}
			break;
		case E_ACTION.RepairDefence:
			if( null != objPlayer && objPlayer.showUIProgress){
				ResetPath();
			}
			else
			if( init || isDestinationPos){
				SetDestination( _GetRandomPos( seed + 14, mapObjDefence.tmCache.position, 0f, 1.4f));
			}
			break;
		case E_ACTION.RepairAntenna:
			if( null != objPlayer && objPlayer.showUIProgress){
				ResetPath();
			}
			else
			if( init || isDestinationPos){
				SetDestination( _GetRandomPos( seed + 15, mapObjAntenna.tmCache.position, 0f, 1.4f));
			}
			break;
		case E_ACTION.MovingRandomPos:
			if( init){
				SetDestination( _GetRandomPos( seed + 16, objSrc.tmCache.position, 3f, 5f));
			}
			else
			if( isDestinationPos){
				_ResetAction();
			}
			break;
		}
	}

	bool _IsResetAction( E_ACTION acton, bool init){
		float fRateHp = ( float)objSrc.hp / ( float)objSrc.maxHP;
		int nNearTeamCount = _GetNearTeamCount( 6f);
		int nNearEnemyCount = 0 < m_listSearchEnemy.Count ? _GetNearEnemyCount( m_listSearchEnemy[ 0], 6f) : 0;

		SAObjectPlayer objPlayer = null;
		if( SAObject.E_OBJECT.Player == objSrc.type){
			objPlayer = objSrc as SAObjectPlayer;
		}
		switch( acton){
		case E_ACTION.GetItem:
			if( null == m_tMapObjItem || 0 == m_tMapObjItem.itemID){
				return true;
			}
			break;
		case E_ACTION.GetLikePoint:
			if( null == m_tObjLike || null == GSingletonMono< SAPlayManager>.Inst.like.Find( m_tObjLike.index) || m_tObjLike.destroyTimestamp <= GSingletonPun< GPhotonManager>.Inst.timeStamp){
				return true;
			}
			break;
		case E_ACTION.GetHealItem:
			if( null == m_tObjHealItem || 0 == m_listSearchHealItem.Count || m_tObjHealItem != m_listSearchHealItem[ 0]){
				return true;
			}
			break;
		case E_ACTION.LikeInput:
			if( null == objPlayer || 0 == ( objSrc as SAObjectPlayer).likePoint || 0 != mapObjAntenna.repairEndTimestamp || null != m_tObjDamage
				|| (objPlayer.showUIProgress && 0 < m_listSearchEnemy.Count && (( m_listSearchEnemy[ 0].tmCache.position - objSrc.tmCache.position).magnitude / m_listSearchEnemy[ 0].movementSpeed) < objPlayer.uiProgress.leftTime)
				|| 0 < m_listSearchBullet.Count){
				return true;
			}
			break;
		case E_ACTION.MovingAntenna:
			if( !init && isDestinationPos
					|| (ESCAPE_MIN_HP_RATE < fRateHp && 0 < m_listSearchLike.Count || nNearTeamCount < nNearEnemyCount)){
				return true;
			}
			break;
		case E_ACTION.MovingDefence:
			if( !init && isDestinationPos
					|| (ESCAPE_MIN_HP_RATE < fRateHp && 0 < m_listSearchLike.Count || nNearTeamCount < nNearEnemyCount)){
				return true;
			}
			break;
		case E_ACTION.MovingLikeBox:
			if( !init && isDestinationPos
					|| (0 < m_listSearchItem.Count || 0 < m_listSearchLike.Count || 0 < m_listSearchEnemy.Count)){
				return true;
			}
			break;
		case E_ACTION.MovingTeamPlayer:
			if( !init && isDestinationPos || null == _GetNearTeamPlayer()){
				return true;
			}
			break;
		case E_ACTION.UseRocket:
			if( null == objPlayer || 0 != mapObjRocket.respawnTimestamp || null != m_tObjDamage || 0 < m_listSearchItem.Count || 0 < m_listSearchLike.Count || 0 < m_listSearchHealItem.Count){
				return true;
			}
			break;
		case E_ACTION.Chase:
			if( null == m_tObjAttack || 0 >= m_tObjAttack.hp || 6f <= ( m_tObjAttack.tmCache.position - objSrc.tmCache.position).magnitude
					|| (0 == mapObjDefenceEnemy.repairEndTimestamp && ( mapObjDefenceEnemy.objDefence.csv.attackDistance.value + 2f) >= ( mapObjDefenceEnemy.objDefence.tmCache.position - objSrc.tmCache.position).magnitude)
					|| ( ESCAPE_MIN_HP_RATE >= fRateHp)){
				return true;
			}
			if( SAObject.E_OBJECT.Summon == m_tObjAttack.type && null == GSingletonMono< SAPlayManager>.Inst.summon.Find( m_tObjAttack.index)){
				return true;
			}
			break;
		case E_ACTION.Attack:
			if( null == m_tObjAttack || 0 >= m_tObjAttack.hp
					|| (0 == mapObjDefenceEnemy.repairEndTimestamp && ( mapObjDefenceEnemy.objDefence.csv.attackDistance.value + 2f) >= ( mapObjDefenceEnemy.objDefence.tmCache.position - objSrc.tmCache.position).magnitude)
					|| ( ESCAPE_MIN_HP_RATE >= fRateHp)){
				return true;
			}
			if( SAObject.E_OBJECT.Summon == m_tObjAttack.type && null == GSingletonMono< SAPlayManager>.Inst.summon.Find( m_tObjAttack.index)){
				return true;
			}
			break;
		case E_ACTION.AttackItemBox:
			if( null == m_tMapObjItemBox || 0 == m_tMapObjItemBox.itemBoxID){
				return true;
			}
			break;
		case E_ACTION.AttackDefence:
			if( 0 != mapObjDefenceEnemy.repairEndTimestamp
					|| ( 0 < m_listSearchEnemy.Count && ( objSrc.tmCache.position - m_listSearchEnemy[ 0].tmCache.position).sqrMagnitude <= ( objSrc.tmCache.position - mapObjDefenceEnemy.tmCache.position).sqrMagnitude)
					|| ( 0 < m_listSearchEnemy.Count && null != objPlayer && 0 < objPlayer.likePoint)){
				return true;
			}
			break;
		case E_ACTION.AttackAntenna:
			if( 0 != mapObjAntennaEnemy.repairEndTimestamp || ( 0 < m_listSearchEnemy.Count && null != objPlayer && 0 < objPlayer.likePoint)){
				return true;
			}
			break;
		case E_ACTION.RepairDefence:
			if( null == objPlayer || 0 == objPlayer.repairItemID || 0 == mapObjDefence.repairEndTimestamp
					|| ( 0 < m_listSearchEnemy.Count && 8f > ( m_listSearchEnemy[ 0].tmCache.position - objSrc.tmCache.position).magnitude)
					|| ( null != m_tObjDamage || 0 < m_listSearchBullet.Count)){
				return true;
			}
			break;
		case E_ACTION.RepairAntenna:
			if( null == objPlayer || 0 == objPlayer.repairItemID || 0 == mapObjAntenna.repairEndTimestamp
					|| ( 0 < m_listSearchEnemy.Count && 8f > ( m_listSearchEnemy[ 0].tmCache.position - objSrc.tmCache.position).magnitude)
					|| ( null != m_tObjDamage || 0 < m_listSearchBullet.Count)){
				return true;
			}
			break;
		case E_ACTION.MovingRandomPos:
			if( 0 < m_listSearchItem.Count || 0 < m_listSearchLike.Count || 0 < m_listTeamEnemy.Count){
				return true;
			}
			break;
		}
		return false;
	}

	void _UpdateActionList( int seed){
		SAObjectPlayer objPlayer = null;
		Vector3	tmPos = objSrc.tmCache.position;
		if( SAObject.E_OBJECT.Player == objSrc.type){
			objPlayer = objSrc as SAObjectPlayer;
		}
		//최소 hp
		m_nSelEnemyMin = -1;
		if( 0 < m_listSearchEnemy.Count){
			int nHPMin = int.MaxValue;
			for( int i = 0, nCount = m_listSearchEnemy.Count; i < nCount; ++i){
				if( m_listSearchEnemy[ i].hp <= nHPMin){
					nHPMin = m_listSearchEnemy[ i].hp;
					m_nSelEnemyMin = i;
				}
			}
		}
		int nBlueScore = GSingletonMono< SAPlayManager>.Inst.GetScore( PunTeams.Team.blue);
		int nRedScore = GSingletonMono< SAPlayManager>.Inst.GetScore( PunTeams.Team.red);
		int nNearTeamCount = _GetNearTeamCount( 6f);
		int nNearEnemyCount = 0 < m_listSearchEnemy.Count ? _GetNearEnemyCount( m_listSearchEnemy[ 0], 6f) : 0;
		float fRateHp = ( float)objSrc.hp / ( float)objSrc.maxHP;

		m_listAction.Clear();
		//생존
		//hp 일정 이하 일 때
		if( 0 < m_listSearchItem.Count && _IsTeamNearObject( m_listSearchItem[ 0].objItem.tmCache) ){
			m_listAction.Add( E_ACTION.GetItem);
		}
		if( 0 < m_listSearchLike.Count)
		{
			m_hashActionThinkRate[ E_ACTION.GetLikePoint] += 5000;
			if( _IsEnableAction( seed + 1, E_ACTION.GetLikePoint) && _IsTeamNearObject( m_listSearchLike[ 0].tmCache) )
			{
				m_listAction.Add( E_ACTION.GetLikePoint);
			}
		}
		if( ESCAPE_MIN_HP_RATE >= fRateHp && 0 < m_listSearchHealItem.Count){
			m_hashActionThinkRate[ E_ACTION.GetHealItem] += 5000;
			if( _IsEnableAction( seed + 2, E_ACTION.GetHealItem)){
				m_listAction.Add( E_ACTION.GetHealItem);
			}
		}

		//공격
		if( null == m_tObjDamage && null != objPlayer && 0 < objPlayer.likePoint)
		{
			if( 0 == mapObjAntenna.repairEndTimestamp)
			{
				m_hashActionThinkRate[ E_ACTION.LikeInput] += 5000;
				if( _IsEnableAction( seed + 3, E_ACTION.LikeInput)){
					m_listAction.Add( E_ACTION.LikeInput);
				}
			}
			else{
				m_hashActionThinkRate[ E_ACTION.MovingAntenna] += 5000;
			}
		}
		m_hashActionThinkRate[ E_ACTION.MovingAntenna] += ( int)( ( 1f - fRateHp) * 5000);
		if( 0 != mapObjAntenna.repairEndTimestamp && null != objPlayer && 10 <= objPlayer.likePoint){
			m_hashActionThinkRate[ E_ACTION.MovingAntenna] += 3000;
		}
		if( _IsEnableAction( seed + 4, E_ACTION.MovingAntenna)){
			m_listAction.Add( E_ACTION.MovingAntenna);
		}
		m_hashActionThinkRate[ E_ACTION.MovingDefence] += ( int)( ( 1f - fRateHp) * 5000);
		if( 0 != mapObjAntenna.repairEndTimestamp && null != objPlayer && 10 <= objPlayer.likePoint){
			m_hashActionThinkRate[ E_ACTION.MovingDefence] += 3000;
		}
		if( nNearTeamCount < nNearEnemyCount){
			m_hashActionThinkRate[ E_ACTION.MovingDefence] += 5000;
		}
		if( _IsEnableAction( seed + 5, E_ACTION.MovingDefence)){
			m_listAction.Add( E_ACTION.MovingDefence);
		}
		if( 0 < m_listArea.Count && E_AREA.Center != m_listArea[ 0].area){
			if( _IsEnableAction( seed + 6, E_ACTION.MovingLikeBox)){
				m_listAction.Add( E_ACTION.MovingLikeBox);
			}
		}

		if( m_nTeamAliveCount < m_nEnemyAliveCount)
		{
			m_hashActionThinkRate[ E_ACTION.MovingTeamPlayer] += 5000;
		}
		if( 0 != mapObjAntenna.repairEndTimestamp && null != objPlayer && 10 <= objPlayer.likePoint){
			m_hashActionThinkRate[ E_ACTION.MovingTeamPlayer] += 3000;
		}
		m_hashActionThinkRate[ E_ACTION.MovingTeamPlayer] += ( int)( ( 1f - fRateHp) * 5000);
		if( nNearTeamCount < nNearEnemyCount){
			m_hashActionThinkRate[ E_ACTION.MovingTeamPlayer] += 3000;
		}
		if( _IsEnableAction( seed + 7, E_ACTION.MovingTeamPlayer)){
			m_listAction.Add( E_ACTION.MovingTeamPlayer);
		}
		if( 0 < m_listArea.Count && E_AREA.Rocket == m_listArea[ 0].area)
		{
			if( null == m_tObjDamage)
			{
				float fRocketDistance = ( mapObjRocket.tmPos.position - tmPos).magnitude;
				if( 9f >= fRocketDistance){
					m_hashActionThinkRate[ E_ACTION.UseRocket] += ( int)( ( 9f - fRocketDistance) / 9f * 2000) + 2000;
				}
				if( 0 == mapObjAntennaEnemy.repairEndTimestamp){
					m_hashActionThinkRate[ E_ACTION.UseRocket] += 2000;
				}
				if( 0 == mapObjDefenceEnemy.repairEndTimestamp){
					m_hashActionThinkRate[ E_ACTION.UseRocket] += 2000;
				}
			}
			if( mapObjRocket.enableUse && SAObject.E_OBJECT.Player == objSrc.type && _IsTeamNearObject( mapObjRocket.tmCache)
					&& _IsEnableAction( seed + 8, E_ACTION.UseRocket)){
				m_listAction.Add( E_ACTION.UseRocket);
			}
		}

		if( 0 < m_listSearchEnemy.Count)
		{
			if( objSrc.hp > m_listSearchEnemy[ m_nSelEnemyMin].hp)
			{
				float fChaseDistance = ( m_listSearchEnemy[ m_nSelEnemyMin].tmCache.position - tmPos).magnitude;
				if( 6f >= fChaseDistance){
					m_hashActionThinkRate[ E_ACTION.Chase] += ( int)( ( 6f - fChaseDistance) / 6f * 10000);
				}
			}
			if( _IsEnableAction( seed + 9, E_ACTION.Chase))
			{
				m_listAction.Add( E_ACTION.Chase);
			}
			float fAttackDistance = _GetAttackDistance( false);
			float fEnemyDistance = ( m_listSearchEnemy[ 0].tmCache.position - tmPos).magnitude;
			if( fAttackDistance >= fEnemyDistance)
			{
				m_hashActionThinkRate[ E_ACTION.Attack] += 3000;
			}
			if( objSrc.skillSlot.maxMP <= objSrc.skillSlot.mp)
			{
				m_hashActionThinkRate[ E_ACTION.Attack] += 5000;
			}
			if( 0 == mapObjDefence.repairEndTimestamp){
				float fDefenceDistance = ( mapObjDefence.objDefence.tmCache.position - tmPos).magnitude;
				if( mapObjDefence.objDefence.csv.attackDistance.value >= fDefenceDistance){
					m_hashActionThinkRate[ E_ACTION.Attack] += ( int)( ( fAttackDistance - fDefenceDistance) / fAttackDistance * 3000);
				}
			}
			if( _IsEnableAction( seed + 10, E_ACTION.Attack))
			{
				m_listAction.Add( E_ACTION.Attack);
			}
		}
		if( 0 < m_listSearchItemBox.Count)
		{
			if( 0 == m_listSearchEnemy.Count)
			{
				m_hashActionThinkRate[ E_ACTION.AttackItemBox] += 5000;
			}
			if( 0 != mapObjAntenna.repairEndTimestamp || 0 != mapObjDefence.repairEndTimestamp)
			{
				m_hashActionThinkRate[ E_ACTION.AttackItemBox] += 5000;
			}
			if( _IsEnableAction( seed + 11, E_ACTION.AttackItemBox))
			{
				m_listAction.Add( E_ACTION.AttackItemBox);
			}
		}
		if( null == m_tObjDamage && null != objPlayer && 0 != objPlayer.repairItemID)
		{
			if( 0 != mapObjDefence.repairEndTimestamp)
			{
				m_hashActionThinkRate[ E_ACTION.RepairDefence] += 5000;
				if( _IsEnableAction( seed + 12, E_ACTION.RepairDefence)){
					m_listAction.Add( E_ACTION.RepairDefence);
				}
			}
			if( 0 != mapObjAntenna.repairEndTimestamp)
			{
				m_hashActionThinkRate[ E_ACTION.RepairAntenna] += 5000;
				if( _IsEnableAction( seed + 13, E_ACTION.RepairAntenna)){
					m_listAction.Add( E_ACTION.RepairAntenna);
				}
			}
		}
		if( 0 == mapObjDefenceEnemy.repairEndTimestamp)
		{
			if( 0 == m_listSearchEnemy.Count){
				m_hashActionThinkRate[ E_ACTION.AttackDefence] += 5000;
			}
			if( m_nTeamAliveCount > m_nEnemyAliveCount){
				if( PunTeams.Team.blue == objSrc.team)
				{
					if( nBlueScore < nRedScore)
					{
						m_hashActionThinkRate[ E_ACTION.AttackDefence] += 5000;
					}
				}
				else
				if( nBlueScore > nRedScore)
				{
					m_hashActionThinkRate[ E_ACTION.AttackDefence] += 5000;
				}
			}
			float fDefenceDistance = ( mapObjDefenceEnemy.tmCache.position - tmPos).magnitude;
			if( 6f >= fDefenceDistance){
				m_hashActionThinkRate[ E_ACTION.AttackDefence] += ( int)( ( 6f - fDefenceDistance) / 6f * 7000);
			}
			if( _IsEnableAction( seed + 14, E_ACTION.AttackDefence))
			{
				m_listAction.Add( E_ACTION.AttackDefence);
			}
		}
		if( 0 == mapObjAntennaEnemy.repairEndTimestamp)
		{
			if( 0 != mapObjDefenceEnemy.repairEndTimestamp){
				if( 0 == m_listSearchEnemy.Count){
					m_hashActionThinkRate[ E_ACTION.AttackAntenna] += 5000;
				}
				if( m_nTeamAliveCount > m_nEnemyAliveCount){
					if( PunTeams.Team.blue == objSrc.team)
					{
						if( nBlueScore < nRedScore)
						{
							m_hashActionThinkRate[ E_ACTION.AttackAntenna] += 5000;
						}
					}
					else
					if( nBlueScore > nRedScore)
					{
						m_hashActionThinkRate[ E_ACTION.AttackAntenna] += 5000;
					}
				}
			}
			if( 0 < m_listArea.Count)
			{
				if( E_AREA.EnemyAntenna == m_listArea[ 0].area || E_AREA.EnemuRocket == m_listArea[ 0].area)
				{
					m_hashActionThinkRate[ E_ACTION.AttackAntenna] = 10000;
				}
			}
			if( _IsEnableAction( seed + 15, E_ACTION.AttackAntenna))
			{
				m_listAction.Add( E_ACTION.AttackAntenna);
			}
		}
		if( 0 < m_listArea.Count && E_AREA.Rocket != m_listArea[ 0].area){
			if( _IsEnableAction( seed + 16, E_ACTION.MovingRandomPos)){
				m_listAction.Add( E_ACTION.MovingRandomPos);
			}
		}
	}

	void _SearchLike( float distance){
		if( null == objSrc){
			m_listSearchLike = null;
		}
		else{
			m_listSearchLike = GSingletonMono< SAPlayManager>.Inst.like.FindList( objSrc.tmCache.position, distance);
		}
	}

	void _SearchHealItem( float distance){
		Vector3	tmPos = objSrc.tmCache.position;
		SAMapAntenna map = GSingletonMono< SAPlayManager>.Inst.map as SAMapAntenna;
		m_listSearchHealItem.Clear();
		for( int i = 0; i < map.healBox.Length; ++i){
			if( null != map.healBox[ i] && 0 != map.healBox[ i].itemID){
				Vector3	tmBoxPos = map.healBox[ i].tmCache.position;
				float fDistance = ( tmBoxPos - tmPos).magnitude;
				Vector3	tmAntennaPos = mapObjAntenna.tmCache.position - tmBoxPos;
				float fAntennaDistance = tmAntennaPos.magnitude;
				if( 10f >= fAntennaDistance || ( 10f < fAntennaDistance && distance > fDistance)){
					map.healBox[ i].objItem.searchDistance = fDistance;
					m_listSearchHealItem.Add( map.healBox[ i].objItem);
				}
			}
		}
		if( 0 < m_listSearchHealItem.Count){
			m_listSearchHealItem.Sort( SAPlayManager.CompareDistance);
		}
	}

	void _UpdateTeamPlayer(){
		if( 0 == m_listTeamPlayer.Count){
			List< int> listIndex = GSingletonMono< SAPlayManager>.Inst.GetTeamList( objSrc.team);
			for( int i = 0, nCount = listIndex.Count; i < nCount; ++i){
				SAObjectPlayer objPlayer = GSingletonMono< SAPlayManager>.Inst.FindObjectPlayer( listIndex[ i]);
				if( null != objPlayer && objPlayer != objSrc){
					m_listTeamPlayer.Add( objPlayer);
				}
			}
		}
		m_nTeamAliveCount = 1;
		for( int i = 0, nCount = m_listTeamPlayer.Count; i < nCount; ++i){
			if( null != m_listTeamPlayer[ i] && 0 < m_listTeamPlayer[ i].hp){
				++m_nTeamAliveCount;
			}
		}
	}

	void _UpdateTeamEnemy(){
		if( 0 == m_listTeamEnemy.Count){
			PunTeams.Team team = (PunTeams.Team.blue == objSrc.team) ? PunTeams.Team.red: PunTeams.Team.blue;
			List< int> listIndex = GSingletonMono< SAPlayManager>.Inst.GetTeamList( team);
			for( int i = 0, nCount = listIndex.Count; i < nCount; ++i){
				SAObjectPlayer objPlayer = GSingletonMono< SAPlayManager>.Inst.FindObjectPlayer( listIndex[ i]);
				if( null != objPlayer && objPlayer != objSrc){
					m_listTeamEnemy.Add( objPlayer);
				}
			}
		}
		m_nEnemyAliveCount = 0;
		for( int i = 0, nCount = m_listTeamEnemy.Count; i < nCount; ++i){
			if( null != m_listTeamEnemy[ i] && 0 < m_listTeamEnemy[ i].hp){
				++m_nEnemyAliveCount;
			}
		}
	}

	void _SearchTeamPlayer(){
		Vector3 tmPos = objSrc.tmCache.position;
		for( int i = 0, nCount = m_listTeamPlayer.Count; i < nCount; ++i){
			m_listTeamPlayer[ i].searchDistance = ( m_listTeamPlayer[ i].tmCache.position - tmPos).magnitude;
		}
		m_listTeamPlayer.Sort( SAPlayManager.CompareDistance);
	}

	SAObject _GetNearTeamPlayer(){
		for( int i = 0, nCount = m_listTeamPlayer.Count; i < nCount; ++i){
			if( 0 < m_listTeamPlayer[ i].hp){
				return m_listTeamPlayer[ i];
			}
		}
		return null;
	}

	bool _IsTeamNearObject( Transform tmTarget){
		Vector3 tmPos = objSrc.tmCache.position;
		float fDistance = ( tmTarget.position - tmPos).magnitude;
		for( int i = 0, nCount = m_listTeamPlayer.Count; i < nCount; ++i){
			if( 0 >= m_listTeamPlayer[ i].hp){ continue;}
			if( fDistance > ( tmTarget.position - m_listTeamPlayer[ i].tmCache.position).magnitude){
				return false;
			}
		}
		return true;
	}

	int _GetNearTeamCount( float distance){
		int nCount = 0;
		Vector3 tmPos = objSrc.tmCache.position;
		for( int i = 0, nMax = m_listTeamPlayer.Count; i < nMax; ++i){
			if( 0 >= m_listTeamPlayer[ i].hp){ continue;}
			if( distance > ( tmPos - m_listTeamPlayer[ i].tmCache.position).magnitude){
				++nCount;
			}
		}
		return nCount;
	}

	int _GetNearEnemyCount( SAObject objTarget, float distance){
		int nCount = 0;
		Vector3 tmPos = objTarget.tmCache.position;
		for( int i = 0, nMax = m_listTeamEnemy.Count; i < nMax; ++i){
			if( m_listTeamEnemy[ i] == objTarget || 0 >= m_listTeamEnemy[ i].hp){ continue;}
			if( distance > ( tmPos - m_listTeamEnemy[ i].tmCache.position).magnitude){
				++nCount;
			}
		}
		return nCount;
	}
	#endregion
}
