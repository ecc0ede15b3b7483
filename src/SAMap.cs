using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;

/// <summary>
/// 맵 클래스
/// </summary>
public class SAMap : MonoBehaviour
{
	// 구조체
	[System.Serializable]
	public class S_Respawn
	{
		public S_RespawnIndex[] index;
	}
	[System.Serializable]
	public class S_RespawnIndex
	{
		public Transform[] tmPos;

		/// <summary>
		/// Unity's int Random.Range excludes the max, so any entry can be picked. An empty array
		/// throws.
		/// </summary>
		public Transform randomPos { get { int r = Random.Range( 0, tmPos.Length ); return tmPos[r]; } }
	}

	// 인스펙터
	// - 아이템 박스
	public SAMapObjectItemBox[] itemBox;
	// - 부활 위치
	public S_Respawn respawnRed;
	public S_Respawn respawnBlue;
	public S_Respawn respawnNone;
	public S_Respawn respawnItemBox;

	// 캐시
	private Transform m_tmCache;

	// 아이템 박스들
	private Dictionary<int, SAMapObjectItemBox> m_hashItemBox;
	private GList<SAMapObjectItemBox> m_listSearchItem = new GList<SAMapObjectItemBox>();

	/// <summary>
	/// 캐시 트랜스폼
	/// </summary>
	public Transform tmCache { get { if( null == m_tmCache ) m_tmCache = transform; return m_tmCache; } }

	/// <summary>
	/// 아이템 박스 리스트
	/// </summary>
	public Dictionary<int, SAMapObjectItemBox> hashItemBox { get { return m_hashItemBox; } }

	//------------------------------------------------------------------------------
	// 초기화
	//------------------------------------------------------------------------------
	/// <summary>
	/// 초기화 
	/// </summary>
	public virtual void Awake()
	{
		// 아이템 박스
		m_hashItemBox = new Dictionary<int, SAMapObjectItemBox>();
		if( null != itemBox )
		{
			for( int i = 0; i < itemBox.Length; ++i )
			{
				if( null == itemBox[i] )
					continue;

				// The index is the slot in the inspector array, not a running count. A box in slot
				// 3 stays 3 even when slot 1 is null.
				itemBox[i].map = this;
				itemBox[i].index = i;
				m_hashItemBox.Add( i, itemBox[i] );
			}
		}
	}



	/// <summary>
	/// 부활 지점 섞어 놓기
	/// </summary>
	public void MakePlayerRespawnShuffle(int seed)
	{
		// All three lists use the same seed. Every client passing the same seed gets the same
		// order per team.
		m_listRedShuffle	= _GetListShuffle( seed, respawnRed );
		m_listBlueShuffle	= _GetListShuffle( seed, respawnBlue );
		m_listNoneShuffle	= _GetListShuffle( seed, respawnNone );
	}

	private List<int> m_listRedShuffle = new List<int>();
	private List<int> m_listBlueShuffle = new List<int>();
	private List<int> m_listNoneShuffle = new List<int>();

	private Dictionary<int,int> m_hashInitPlayerPos = new Dictionary<int, int>();

	private List<int> _GetListShuffle(int seed, S_Respawn stRespawn)
	{
		// 넣어주기
		List<int> listShuffle = new List<int>();
		List<int> listTarget = new List<int>();
		for( int i = 0; i < stRespawn.index.Length; i++ )
		{
			listTarget.Add( i );
		}

		// 섞어주기
		for( int i = 0, iMax = listTarget.Count; i < iMax; i++ )
		{
			// Reseeding at each step with seed + i makes the order depend only on seed and count.
			// With 3 groups, the first pick is from 3 using seed, the next from the remaining 2
			// using seed + 1.
			Random.InitState( seed + i );
			int index = Random.Range( 0, listTarget.Count );
			listShuffle.Add( listTarget[index] );
			listTarget.RemoveAt( index );
		}

		return listShuffle;
	}

	//------------------------------------------------------------------------------
	// 갱신
	//------------------------------------------------------------------------------
	/// <summary>
	/// 갱신
	/// </summary>
	public virtual void Update()
	{
		if( null == GSingletonMono<SAPlayManager>.Inst.myPlayer )
			return;

		// 어떤 상태일수록 보이지 않아요
		var enumerator = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( null == enumerator.Current.Value )
				continue;

			// 은신 제외
			if( enumerator.Current.Value.buff.Has( SACSVBuff.E_TYPE.Hiding ) )
				continue;

			// 숲 안이 아니라면 항상 보인다
			if( null == enumerator.Current.Value.colliderForest )
			{
				enumerator.Current.Value.alphaTarget = 1f;
			}
			else
			{
				// 같은 팀이라면 안이라면 보인다
				if( SAPlayManager.IsSameTeam( enumerator.Current.Key ) )
				{
					// Teammates inside a forest are drawn half transparent rather than hidden.
					enumerator.Current.Value.alphaTarget = 0.5f;
				}
				else
				{
					// 내 팀원이 숲안에 있는게 아니라면, 이 녀석을 볼수 없다
					enumerator.Current.Value.alphaTarget = IsMyTeamInForest( enumerator.Current.Value ) ? 0.5f : 0f;
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	// 이벤트
	//------------------------------------------------------------------------------
	/// <summary>
	/// 활성화
	/// </summary>
	public virtual void OnEnable()
	{
		if( null != itemBox )
		{
			for( int i = 0; i < itemBox.Length; ++i )
			{
				if( null != itemBox[i] ) itemBox[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// 비활성화
	/// </summary>
	public virtual void OnDisable()
	{
		if( null != itemBox )
		{
			for( int i = 0; i < itemBox.Length; ++i )
			{
				if( null != itemBox[i] ) itemBox[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// 초기화
	/// </summary>
	public virtual void Init()
	{
		enabled = true;

		// 아이템 박스
		{
			if( null != itemBox )
			{
				for( int i = 0; i < itemBox.Length; ++i )
				{
					if( null != itemBox[i] ) itemBox[i].CheckCreate();
				}
			}
		}

		// This clears the record of start slots, so item boxes stop avoiding slots that were taken
		// in an earlier round.
		m_hashInitPlayerPos.Clear();
	}

	/// <summary>
	/// 풀리
	/// </summary>
	public virtual void Destroy()
	{
		// 아이템 박스
		{
			if( null != itemBox )
			{
				for( int i = 0; i < itemBox.Length; ++i )
				{
					if( null != itemBox[i] ) itemBox[i].Destroy();
				}
			}
		}

		m_hashInitPlayerPos.Clear();
	}

	//------------------------------------------------------------------------------
	// 유틸
	//------------------------------------------------------------------------------
	/// <summary>
	/// 내팀이 숲안에 있니?
	/// </summary>
	public bool IsMyTeamInForest( SAObjectPlayer objTarget )
	{
		// 대상 인덱스
		int targetIndex = objTarget.index;

		// 탐색
		var enumerator = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			if( null == enumerator.Current.Value )
				continue;

			// 대상 자신은 패스한다
			if( enumerator.Current.Key == targetIndex )
				continue;

			// 대상과 팀이 같다면 패스한다 ( NONE 의 경우 모두 서로 다른 팀으로 취급한다 )
			if( objTarget.team == enumerator.Current.Value.team )
			{
				// Players on the same team are skipped, except when both are none. In that case
				// each player counts as their own team.
				if( objTarget.team != PunTeams.Team.none )
					continue;

				if( enumerator.Current.Value.team != PunTeams.Team.none )
					continue;
			}

			// 숲안에 있다면
			if( null != enumerator.Current.Value.colliderForest )
			{
				// The target is revealed only when an enemy shares the same forest collider, not
				// just any forest.
				if( objTarget.colliderForest == enumerator.Current.Value.colliderForest )
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 아이템 박스 찾기
	/// </summary>
	public SAMapObjectItemBox FindItemBox(int index)
	{
		SAMapObjectItemBox item = null;
		if( m_hashItemBox.TryGetValue( index, out item ) )
			return item;
		return null;
	}

	/// <summary>
	/// 무기 아이템 리스폰 지역 얻어가기
	/// </summary>
	public Vector3 GetWeaponRespawnPos(int seed, int index, out int sel )
	{
		// 맵은 모두의 리스폰 위치가 동일해야되다.
		Random.InitState( seed );
		// Reseeding with the shared seed makes every client pick the same sel. It is returned so
		// the same point can be replayed through the overload below.
		sel = Random.Range( 0, respawnItemBox.index[index].tmPos.Length );
		return respawnItemBox.index[index].tmPos[sel].position;
	}

	/// <summary>
	/// 무기 아이템 리스폰 지역 얻어가기
	/// </summary>
	public Vector3 GetWeaponRespawnPos(int index, int sel )
	{
		// 맵은 모두의 리스폰 위치가 동일해야되다.
		return respawnItemBox.index[index].tmPos[sel].position;
	}

	/// <summary>
	/// 게임 시작시 넣어주는 플레이어 위치 정보 ( 팀은 다르기 때문에 같은 자리는 없다 )
	/// </summary>
	public Transform GetInitPlayerPos(PunTeams.Team team, int index, int seed)
	{
		SAMap.S_Respawn list = null;
		List<int> shuffle = null;
		switch (team)
		{
			case PunTeams.Team.none: list = respawnNone; shuffle = m_listNoneShuffle; break;
			case PunTeams.Team.red: list = respawnRed; shuffle = m_listRedShuffle; break;
			case PunTeams.Team.blue: list = respawnBlue; shuffle = m_listBlueShuffle; break;
		}

		// 판단
		if( 0 > index || shuffle.Count <= index )
			return null;

		// The shuffled order maps a player's start index to a spawn group.
		// MakePlayerRespawnShuffle must run first for this to return anything.
		int pos = shuffle[index];
		// The seed fixes which point inside the group is chosen, so every client agrees.
		Random.InitState( seed );
		int sel = Random.Range( 0, list.index[pos].tmPos.Length );

		// 같은레벨의 아이템을 가지는 박스를 찾을때 콜리는 곳에 놈을 안넣어준다
		m_hashInitPlayerPos[pos] = sel;

		return list.index[pos].tmPos[sel];
	}

	/// <summary>
	/// 플레이어 위치 셋팅
	/// </summary>
	public void SetPlayerRespawnPos(SAObjectPlayer objPlayer, int seed)
	{
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		GetPlayerRespawnPos( objPlayer.team, out pos, out rot, seed );

		// 싱크 오브젝트가 잡혀있다면 그 개체로 무빙 처리 한다.
		if( null != objPlayer.objSync )
		{
			objPlayer.objSync.position = pos;
			objPlayer.objSync.rotation = rot;
			objPlayer.objSync.ResetPos();
			objPlayer.objSync.ResetTargetPos();
		}
		else
		{
			objPlayer.tmCache.position = pos;
			objPlayer.tmCache.rotation = rot;
		}
	}

	/// <summary>
	/// 플레이어 위치 얻기
	/// </summary>
	public void GetPlayerRespawnPos(PunTeams.Team team, out Vector3 pos, out Quaternion rot, int seed)
	{
		// 플레이 테이블 검색
		var csv = GSingletonMono<SAPlayManager>.Inst.csvMap;

		// 팀없는 모드라면 팀을 바꿔준다
		if( csv.mode.value == SACSVMap.E_MODE.FreeForAll )
		{
			// Free-for-all ignores the player's team and always uses the none spawn points.
			team = PunTeams.Team.none;
		}

		// 팀에 따른 리스트 검색
		SAMap.S_Respawn list = null;
		switch( team )
		{
			case PunTeams.Team.none: list = respawnNone; break;
			case PunTeams.Team.red: list = respawnRed; break;
			case PunTeams.Team.blue: list = respawnBlue; break;
		}
		if( null == list )
		{
			pos = Vector3.zero;
			rot = Quaternion.identity;
			return;
		}

		// 랜덤 넣어주기
		if( 0 != seed )
		{
			Random.InitState( seed );
		}
		int index = Random.Range( 0, list.index.Length );
		int sel = 0;

		// 어느 종류의 맵인가?
		csv = GSingletonMono<SAPlayManager>.Inst.csvMap;
		switch( csv.type.value )
		{
			case SACSVMap.E_TYPE.Blackout :
			{
				// On Blackout maps the point inside the group comes from the item-box picker,
				// seeded with the room timestamp.
				GetItemRespawnPos( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp, index, out sel );
				pos = list.index[index].tmPos[sel].position;
				rot = list.index[index].tmPos[sel].rotation;
			}
			break;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
			{
				sel = Random.Range( 0, list.index[index].tmPos.Length );
				pos = list.index[index].tmPos[sel].position;
				rot = list.index[index].tmPos[sel].rotation;
			}
			break;

			default:
			{
				pos = Vector3.zero;
				rot = Quaternion.identity;
			}
			break;
		}
	}

	/// <summary>
	/// 블랙아웃시 아이템 박스 얻어가기 ( 안테나에서는 무기 박스가 된다 )
	/// </summary>
	public Vector3 GetItemRespawnPos(int seed, int index, out int sel)
	{
		var csv = GSingletonMono<SAPlayManager>.Inst.csvMap;
		switch( csv.type.value )
		{
			case SACSVMap.E_TYPE.Blackout:
			{
				// 한가운데를 잠시 체크한다
				int initSel = -1;
				Random.InitState( seed );
				if( m_hashInitPlayerPos.TryGetValue( index, out initSel ) )
				{
					// 마지막에 캔 위치가, 이번에 잡는 인덱스가 동일하고 last 부터 뽑는 인덱스가 last 면 예외처리
					sel = Random.Range( 0, respawnNone.index[index].tmPos.Length - 1 );
					if( initSel == sel )
					{
						sel = respawnNone.index[index].tmPos.Length - 1;
					}
				}
				else
				{
					sel = Random.Range( 0, respawnNone.index[index].tmPos.Length );
				}
				return respawnNone.index[index].tmPos[sel].position;
			}

			case SACSVMap.E_TYPE.Antenna :
			case SACSVMap.E_TYPE.Practice :
			{
				return GetWeaponRespawnPos( seed, index, out sel );
			}
		}

		// Other map types return sel 0 and the zero vector.
		sel = 0;
		return Vector3.zero;
	}

	/// <summary>
	/// 블랙아웃시 아이템 박스 얻어가기 ( 안테나에서는 무기 박스가 된다 )
	/// </summary>
	public Vector3 GetItemRespawnPos(int index, int sel)
	{
		var csv = GSingletonMono<SAPlayManager>.Inst.csvMap;
		switch( csv.type.value )
		{
			case SACSVMap.E_TYPE.Blackout :
			{
				return respawnNone.index[index].tmPos[sel].position;
			}

			case SACSVMap.E_TYPE.Antenna :
			case SACSVMap.E_TYPE.Practice :
			{
				return GetWeaponRespawnPos( index, sel );
			}
		}

		return Vector3.zero;
	}
}
