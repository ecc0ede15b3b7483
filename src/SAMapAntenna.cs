/*
 * Builds and queries the objects of a two-team antenna map on top of the base map. Awake runs the
 * base setup, then gives heal boxes, the two antennas, the turrets and the rockets a
 * back-reference to this map, a team and an index, and collects antennas and turrets into lookup
 * dictionaries. The enable, disable, init and destroy overrides each call the base first and then
 * handle their own object groups. The placement queries scan these objects for the first same-team
 * object close enough to the player and return its key, or -1 when none fits. Awake must have run
 * before any Find or GetEnable call, because the dictionaries are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;

/// <summary>
/// 안테나 맵
/// </summary>
public class SAMapAntenna : SAMap
{
	// 인스펙터
	// - 박스
	public SAMapObjectLikeBox likeBox;
	public SAMapObjectHealBox[] healBox;
	// - 안테나
	public SAMapObjectAntenna antennaRed;
	public SAMapObjectAntenna antennaBlue;
	public SAMapObjectDefence[] defenceRed;
	public SAMapObjectDefence[] defenceBlue;
	// - 로켓
	public SAMapObjectRocket[] rocketRed;
	public SAMapObjectRocket[] rocketBlue;

	// 안테나들
	private Dictionary<int, SAMapObjectAntenna> m_hashAntenna;
	// 포탑
	private Dictionary<int, SAMapObjectDefence> m_hashDefence;

	/// <summary>
	/// 안테나 리스트
	/// </summary>
	public Dictionary<int, SAMapObjectAntenna> hashAntenna { get { return m_hashAntenna; } }

	/// <summary>
	/// 포탑 리스트
	/// </summary>
	public Dictionary<int, SAMapObjectDefence> hashDefence { get { return m_hashDefence; } }

	//------------------------------------------------------------------------------
	// 이벤트
	//------------------------------------------------------------------------------
	public override void Awake()
	{
		// The base call wires up the item boxes and builds their dictionary first; the heal boxes
		// below get a map and an index but are never added to any dictionary, so they are reached
		// only through the array.
		base.Awake();

		// 수리만 하는 아이템 박스
		if( null != healBox )
		{
			for( int i = 0; i < healBox.Length; ++i )
			{
				if( null == healBox[i] )
					continue;

				healBox[i].map = this;
				// The index is the array position, so a null slot leaves a gap in the numbering
				// instead of shifting the later boxes down.
				healBox[i].index = i;
			}
		}

		// 안테나 ID 설정
		m_hashAntenna = new Dictionary<int, SAMapObjectAntenna>();
		if( null != antennaRed )
		{
			antennaRed.map = this;
			antennaRed.team = PunTeams.Team.red;
			// Antennas use fixed keys: 1 for red and 2 for blue. FindAntenna and the two antenna
			// placement queries return these keys.
			if( false == m_hashAntenna.ContainsKey( 1 ) )
				m_hashAntenna.Add( 1, antennaRed );
		}
		if( null != antennaBlue )
		{
			antennaBlue.map = this;
			antennaBlue.team = PunTeams.Team.blue;
			if( false == m_hashAntenna.ContainsKey( 2 ) )
				m_hashAntenna.Add( 2, antennaBlue );
		}

		// 포탑
		m_hashDefence = new Dictionary<int, SAMapObjectDefence>();
		if( null != defenceRed )
		{
			for( int i = 0; i < defenceRed.Length; i++ )
			{
				if( null == defenceRed[i] )
					continue;

				defenceRed[i].map = this;
				defenceRed[i].team = PunTeams.Team.red;
				// Turrets are keyed by their own index field, not by their array position. The red
				// loop runs first, so a blue turret with the same index as a red one is left out
				// of the dictionary.
				if( false == m_hashDefence.ContainsKey( defenceRed[i].index ) )
					m_hashDefence.Add( defenceRed[i].index, defenceRed[i] );
			}
		}
		if( null != defenceBlue )
		{
			for( int i = 0; i < defenceBlue.Length; i++ )
			{
				if( null == defenceBlue[i] )
					continue;

				defenceBlue[i].map = this;
				defenceBlue[i].team = PunTeams.Team.blue;
				if( false == m_hashDefence.ContainsKey( defenceBlue[i].index ) )
					m_hashDefence.Add( defenceBlue[i].index, defenceBlue[i] );
			}
		}

		// 로켓
		if( null != rocketRed )
		{
			for( int i = 0; i < rocketRed.Length; i++ )
			{
				if( null == rocketRed[i] )
					continue;

				// 맵 세팅
				rocketRed[i].map = this;
				// Rocket indices start at 1 and restart for each team, so red and blue both use
				// 1..n. FindRocket subtracts 1 to get back to the array slot.
				rocketRed[i].index = i + 1;
				rocketRed[i].team = PunTeams.Team.red;
			}
		}
		if( null != rocketBlue )
		{
			for( int i = 0; i < rocketBlue.Length; i++ )
			{
				if( null == rocketBlue[i] )
					continue;

				// 맵 세팅
				rocketBlue[i].map = this;
				rocketBlue[i].index = i + 1;
				rocketBlue[i].team = PunTeams.Team.blue;
			}
		}
	}

	/// <summary>
	/// 활성화
	/// </summary>
	public override void OnEnable()
	{
		// The antennas are not toggled here or in OnDisable; only the like box, heal boxes,
		// turrets and rockets follow the map's enabled state.
		base.OnEnable();

		// 좋아요 박스
		if( null != likeBox )
			likeBox.enabled = true;

		// 수리만 하는 아이템 박스
		if( null != healBox )
		{
			for( int i = 0; i < healBox.Length; ++i )
			{
				if( null == healBox[i] )
					continue;

				healBox[i].enabled = true;
			}
		}

		// 포탑
		if( null != defenceRed )
		{
			for( int i = 0; i < defenceRed.Length; i++ )
			{
				if( null == defenceRed[i] )
					continue;

				defenceRed[i].enabled = true;
			}
		}
		if( null != defenceBlue )
		{
			for( int i = 0; i < defenceBlue.Length; i++ )
			{
				if( null == defenceBlue[i] )
					continue;

				defenceBlue[i].enabled = true;
			}
		}

		// 로켓
		if( null != rocketRed )
		{
			for( int i = 0; i < rocketRed.Length; i++ )
			{
				if( null == rocketRed[i] )
					continue;

				rocketRed[i].enabled = true;
			}
		}
		if( null != rocketBlue )
		{
			for( int i = 0; i < rocketBlue.Length; i++ )
			{
				if( null == rocketBlue[i] )
					continue;

				rocketBlue[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// 비활성화
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		// 좋아요 박스
		if( null != likeBox )
			likeBox.enabled = false;

		// 수리만 하는 아이템 박스
		if( null != healBox )
		{
			for( int i = 0; i < healBox.Length; ++i )
			{
				if( null == healBox[i] )
					continue;

				healBox[i].enabled = false;
			}
		}

		// 포탑
		if( null != defenceRed )
		{
			for( int i = 0; i < defenceRed.Length; i++ )
			{
				if( null == defenceRed[i] )
					continue;

				defenceRed[i].enabled = false;
			}
		}
		if( null != defenceBlue )
		{
			for( int i = 0; i < defenceBlue.Length; i++ )
			{
				if( null == defenceBlue[i] )
					continue;

				defenceBlue[i].enabled = false;
			}
		}

		// 로켓
		if( null != rocketRed )
		{
			for( int i = 0; i < rocketRed.Length; i++ )
			{
				if( null == rocketRed[i] )
					continue;

				rocketRed[i].enabled = false;
			}
		}
		if( null != rocketBlue )
		{
			for( int i = 0; i < rocketBlue.Length; i++ )
			{
				if( null == rocketBlue[i] )
					continue;

				rocketBlue[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// 초기화
	/// </summary>
	public override void Init()
	{
		// The base call enables the map, runs CheckCreate on the item boxes and clears the
		// recorded start positions; only the heal boxes are added here.
		base.Init();

		// 수리만 하는 아이템 박스
		{
			if( null != healBox )
			{
				for( int i = 0; i < healBox.Length; ++i )
				{
					if( null == healBox[i] )
						continue;

					healBox[i].CheckCreate();
				}
			}
		}
	}

	/// <summary>
	/// 풀리
	/// </summary>
	public override void Destroy()
	{
		// Antennas are destroyed last, after the heal boxes, turrets and rockets. The like box is
		// not destroyed here.
		base.Destroy();

		// 수리만 하는 아이템 박스
		if( null != healBox )
		{
			for( int i = 0; i < healBox.Length; ++i )
			{
				if( null == healBox[i] )
					continue;

				healBox[i].Destroy();
			}
		}

		// 포탑
		if( null != defenceRed )
		{
			for( int i = 0; i < defenceRed.Length; i++ )
			{
				if( null == defenceRed[i] )
					continue;

				defenceRed[i].Destroy();
			}
		}
		if( null != defenceBlue )
		{
			for( int i = 0; i < defenceBlue.Length; i++ )
			{
				if( null == defenceBlue[i] )
					continue;

				defenceBlue[i].Destroy();
			}
		}

		// 로켓
		if( null != rocketRed )
		{
			for( int i = 0; i < rocketRed.Length; i++ )
			{
				if( null == rocketRed[i] )
					continue;

				rocketRed[i].Destroy();
			}
		}
		if( null != rocketBlue )
		{
			for( int i = 0; i < rocketBlue.Length; i++ )
			{
				if( null == rocketBlue[i] )
					continue;

				rocketBlue[i].Destroy();
			}
		}

		// 안테나
		if( null != antennaRed )
			antennaRed.Destroy();
		if( null != antennaBlue )
			antennaBlue.Destroy();
	}

	//------------------------------------------------------------------------------
	// 유틸
	//------------------------------------------------------------------------------
	public SAMapObjectAntenna FindAntenna(int index)
	{
		SAMapObjectAntenna item = null;
		// Index 1 gives the red antenna and 2 the blue one; any other key returns null.
		if( m_hashAntenna.TryGetValue( index, out item ) )
			return item;
		return null;
	}

	/// <summary>
	/// 배터리 설치 가능한 위치
	/// </summary>
	public int GetEnableBatteryPlaceAntenna( SAObjectPlayer objPlayer )
	{
		// Only antennas of the player's team whose repairEndTimestamp is non-zero count. The range
		// is half of the CSV atennaSize and the check is strict: with a size of 6, a player 2.9
		// away qualifies but one exactly 3 away does not.
		int result = -1;

		// 검색
		var enumerator = m_hashAntenna.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( null == enumerator.Current.Value )
				continue;

			// 팀이 다르면 패스
			if( objPlayer.team != enumerator.Current.Value.team )
				continue;

			// 수리 중이 아니면 패스
			if( 0 == enumerator.Current.Value.repairEndTimestamp )
				continue;

			// 사거리 안이라면
			if( GSingletonMono<SAPlayManager>.Inst.csvMap.atennaSize.value * 0.5f >
				( enumerator.Current.Value.tmCache.position - objPlayer.tmCache.position ).magnitude )
			{
				result = enumerator.Current.Key;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// 좋아요 가능한 위치
	/// </summary>
	public int GetEnableLikePlace( SAObjectPlayer objPlayer )
	{
		// This is the mirror of the battery check: only antennas with repairEndTimestamp equal to
		// 0 qualify, using the same half-size radius.
		int result = -1;

		// 검색
		var enumerator = m_hashAntenna.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( null == enumerator.Current.Value )
				continue;

			// 팀이 다르면 패스
			if( objPlayer.team != enumerator.Current.Value.team )
				continue;

			// 수리 중이면 패스
			if( 0 != enumerator.Current.Value.repairEndTimestamp )
				continue;

			// 사거리 안이라면
			if( GSingletonMono<SAPlayManager>.Inst.csvMap.atennaSize.value * 0.5f >
				( enumerator.Current.Value.tmCache.position - objPlayer.tmCache.position ).magnitude )
			{
				result = enumerator.Current.Key;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// 대포 설치 가능한 위치
	/// </summary>
	public int GetEnableRocketPlace( SAObjectPlayer objPlayer )
	{
		// If the global rocket switch is off, or the player's team is neither red nor blue,
		// rocketList stays null and the result stays -1.
		int result = -1;

		// 로켓 사용이 가능한지부터 판단
		if( GSingletonMono<SAPlayFuncManager>.Inst.enableUseRocket )
		{
			// 로켓 리스트
			SAMapObjectRocket[] rocketList = null;
			switch( objPlayer.team )
			{
				case PunTeams.Team.red: rocketList = rocketRed;break;
				case PunTeams.Team.blue: rocketList = rocketBlue; break;
			}
			if( null != rocketList )
			{
				Vector3 posPlayer = objPlayer.tmCache.position;

				// 검색
				for( int i = 0; i < rocketList.Length; i++ )
				{
					// 살아있는가?
					if( null == rocketList[i] || GSingletonPun<GPhotonManager>.Inst.serverTimestamp < rocketList[i].activeTimestamp )
						continue;

					// 리스폰 상태라면 패스
					if( 0 != rocketList[i].respawnTimestamp )
						continue;

					// 사용중이면 패스
					if( 0 != rocketList[i].playerIndex )
						continue;

					// 가능한 거리면 굿!
					if( 3f >= ( posPlayer - rocketList[i].tmCache.position).magnitude )
					{
						// A rocket qualifies only when the server time has reached its
						// activeTimestamp, it is not respawning, no player is on it (playerIndex
						// 0) and it is 3 units away or less. The first match wins and its 1-based
						// index is returned.
						result = rocketList[i].index;
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// 포탑
	/// </summary>
	public SAMapObjectDefence FindDefence(int index)
	{
		SAMapObjectDefence item = null;
		if( m_hashDefence.TryGetValue( index, out item ) )
			return item;
		return null;
	}

	/// <summary>
	/// 배터리 설치 가능한 위치
	/// </summary>
	public int GetEnableBatteryPlaceDefence( SAObjectPlayer objPlayer )
	{
		// The radius works out to size * 2 * 0.5, which is simply the turret's size: a turret of
		// size 4 accepts players closer than 4 units. As with antennas, only turrets under repair
		// count.
		int result = -1;

		// 검색
		var enumerator = m_hashDefence.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( null == enumerator.Current.Value )
				continue;

			// 팀이 다르면 패스
			if( objPlayer.team != enumerator.Current.Value.team )
				continue;

			// 수리 중이 아니면 패스
			if( 0 == enumerator.Current.Value.repairEndTimestamp )
				continue;

			// 사거리 안이라면
			if( enumerator.Current.Value.objDefence.size * 2f * 0.5f >
				( enumerator.Current.Value.tmCache.position - objPlayer.tmCache.position ).magnitude )
			{
				result = enumerator.Current.Key;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// 디펜세 인덱스 값 ( 0~ 2번째 인덱스는 0번팀의 1~3을 체크하는 것, 3~5 도 마찬가지 )
	/// </summary>
	public int GetDefenceIndex(SAMapObjectDefence mapObjDefence)
	{
		// The tens digit holds the array position plus one and the ones digit holds the team cast
		// to int. For example, the second red turret (sel 1) gives 20 + (int)red. An unknown
		// turret gives -1.
		int sel = GetDefenceSel( mapObjDefence );
		if( -1 != sel )
		{
			// 표시하는 방식은 팀 번호는 1의 자리 숫자, 사용한 숫자는 10의 자리 숫자
			return ( ( sel + 1 ) * 10 ) + (int)mapObjDefence.team;
		}
		return -1;
	}

	/// <summary>
	/// 디펜세 인덱스 값 ( 0~ 2번째 인덱스는 0번팀의 1~3을 체크하는 것, 3~5 도 마찬가지 )
	/// </summary>
	public int GetDefenceSel( SAMapObjectDefence mapObjDefence )
	{
		if( null != mapObjDefence )
		{
			// The turret is found by reference in its team's array, so the result is its array
			// position, which can differ from its own index field. A null turret or the team none
			// gives -1.
			switch( mapObjDefence.team )
			{
				case PunTeams.Team.red :
				{
					for( int i = 0; i < defenceRed.Length; i++ )
					{
						// 찾았다
						if( defenceRed[i] == mapObjDefence )
							return i;
					}
				}
				break;

				case PunTeams.Team.blue:
				{
					for( int i = 0; i < defenceBlue.Length; i++ )
					{
						// 찾았다
						if( defenceBlue[i] == mapObjDefence )
							return i;
					}
				}
				break;
			}
		}

		return -1;
	}

	/// <summary>
	/// 로켓 찾기
	/// </summary>
	public SAMapObjectRocket FindRocket(PunTeams.Team team, int index)
	{
		switch( team )
		{
			// The index must be between 1 and the array length; 0 or a larger value goes outside
			// the array. Team none returns null.
			case PunTeams.Team.red: return rocketRed[index - 1];
			case PunTeams.Team.blue: return rocketBlue[index - 1];
		}
		return null;
	}
}
