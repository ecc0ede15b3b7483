/*
 * Drives a bot on the blackout map, whose rooms sit in a 3 by 2 grid. Each _OnUpdate call takes a
 * seed and first reacts to room changes: it remembers the room left, refills the respawn points
 * and recomputes the open neighbouring rooms. It then runs the searches and may request a random
 * weapon change. _UpdateActionList builds the candidate actions using think-rate bonuses and
 * _IsEnableAction rolls. _UpdateAction keeps the current action until _IsResetAction rejects it,
 * then picks by priority and moves through _ProcessAction. Random.InitState reseeds Unity's global
 * generator from the seed, so a given seed yields the same picks.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAObjectAIBlackout : SAObjectAI
{
	/// <summary>
	/// A cached cast of the play manager's map; it stays null while that map is not an
	/// SAMapBlackout.
	/// </summary>
	private SAMapBlackout m_map = null;
	/// <summary>
	/// Neighbouring room indices reachable through an open door, filled by _SearchNearRoom.
	/// </summary>
	private List<int> m_listOpenRoom = new List<int>();
	/// <summary>
	/// Indices into the current room's respawn transforms that have not yet been visited; they are
	/// refilled on a room change and consumed by _GetItemRespawnPos.
	/// </summary>
	private List<int> m_listItemRespawnPos = new List<int>();
	/// <summary>
	/// Scratch list used by _GetOpenRoomPos when filtering out the previous room.
	/// </summary>
	private List<int> m_listMoveRoom = new List<int>();

	/// <summary>
	/// The room the bot left, or -1 until its first room is known.
	/// </summary>
	private int m_nOldRoomIndex = -1;

	//================================================================================
	// 함수
	//================================================================================

	public SAMapBlackout map
	{
		get
		{
			if (null == m_map &&
				null != GSingletonMono<SAPlayManager>.Inst.map)
			{
				m_map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			}
			return m_map;
		}
	}

	public override void _OnUpdate(int seed)
	{
		base._OnUpdate(seed);

		SAObjectPlayer objPlayer = null;

		// Only players get objPlayer, so other object types skip the weapon change.
		switch (objSrc.type)
		{
			case SAObject.E_OBJECT.Player: objPlayer = objSrc as SAObjectPlayer; break;
		}

		// 방
		int nowRoomIndex = GetPosRoomIndex(objSrc.tmCache.position);
		// On the first call, the old room is set to the current one; after that it holds the room
		// just left, so moving from room 1 to room 4 gives old 1 and current 4.
		if (-1 == roomIndex ||
			roomIndex != nowRoomIndex)
		{
			if (-1 == m_nOldRoomIndex)
			{
				m_nOldRoomIndex = nowRoomIndex;
			}
			else
			{
				m_nOldRoomIndex = roomIndex;
			}

			roomIndex = nowRoomIndex;
			m_listItemRespawnPos.Clear();
			// Lists every respawn point of the new room as unvisited.
			for (int i = 0; i < map.respawnItemBox.index[roomIndex].tmPos.Length; ++i)
			{
				m_listItemRespawnPos.Add(i);
			}
			// Runs after roomIndex is updated because it reads the current position's room.
			_SearchNearRoom();
		}

		// 총알
		_SearchBullet(3.0f/*CSV*/, 7.0f/*CSV*/);
		// 적
		_SearchEnemy(roomIndex, 8.0f/*CSV*/);
		// 아이템 박스
		_SeachItemBox(roomIndex, 8.0f/*CSV*/);

		// 무기 교체
		if (null != objPlayer &&
			objPlayer.enableWeaponChange)
		{
			// Picks a random weapon ID from the weapon table and asks for the change one second
			// ahead, once for each time enableWeaponChange is set.
			Random.InitState(seed);

			List<int> listWeaponID = new List<int>(GSingleton<SACSVManager>.Inst.weapon.hashList.Keys);
			int nSelWeaponID = Random.Range(0, listWeaponID.Count);
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponChange(objSrc.index,
				listWeaponID[nSelWeaponID], 
				GSingletonMono<SAPlayManager>.Inst.aiPlayer.GetWeaponLevel(objSrc.index),
				GSingletonPun<GPhotonManager>.Inst.timeStamp + 1000);

			objPlayer.enableWeaponChange = false;
		}

		// The list is built before the action is chosen, and the action's seed is offset by
		// SEED_TIMESTAMP from the one used for the list.
		_UpdateActionList(seed);
		_UpdateAction(seed + SEED_TIMESTAMP);
	}

	// 액션 갱신
	private void _UpdateAction(int seed)
	{
		bool startInit = false;

		// 액션 초기화 검사
		if (SAObjectAI.E_ACTION.Total != m_eAction &&
			_IsResetAction(m_eAction, false))
		{
			_ResetAction();
		}

		// 액션 선택
		if (SAObjectAI.E_ACTION.Total == m_eAction)
		{
			Random.InitState(seed + 1);

			_ResetTarget();

			// One chain, in order of priority (as the Antenna AI picks): fleeing a closing room, a
			// weapon item, an item, then chase, the item box, or a random pick.
			if (m_listAction.Contains(E_ACTION.MovingCloseRoom))
			{
				m_eAction = SAObjectAI.E_ACTION.MovingCloseRoom;
			}
			else if (m_listAction.Contains(E_ACTION.GetWeaponItem))
			{
				m_eAction = SAObjectAI.E_ACTION.GetWeaponItem;
			}
			else if (m_listAction.Contains(E_ACTION.GetItem))
			{
				m_eAction = SAObjectAI.E_ACTION.GetItem;
			}
			else if (m_listAction.Contains(E_ACTION.Chase))
			{
				m_eAction = SAObjectAI.E_ACTION.Chase;
			}
			else if (m_listAction.Contains(E_ACTION.AttackItemBox))
			{
				m_eAction = SAObjectAI.E_ACTION.AttackItemBox;
			}
			else if (0 < m_listAction.Count)
			{
				// Reached only when the list holds nothing but Attack, MovingRoom,
				// MovingItemRespawn or MovingRandomPos.
				m_eAction = m_listAction[Random.Range(0, m_listAction.Count)];
			}

			// Chase targets the weakest enemy found in _UpdateActionList, and the other targeting
			// actions take the first search result; movement actions need no target.
			switch (m_eAction)
			{
				case SAObjectAI.E_ACTION.GetItem: m_tMapObjItem = m_listSearchItem[0]; break;
				case SAObjectAI.E_ACTION.Chase: m_tObjAttack = m_listSearchEnemy[m_nSelEnemyMin]; break;
				case SAObjectAI.E_ACTION.Attack: m_tObjAttack = m_listSearchEnemy[0]; break;
				case SAObjectAI.E_ACTION.AttackItemBox: m_tMapObjItemBox = m_listSearchItemBox[0]; break;
				case SAObjectAI.E_ACTION.GetWeaponItem: m_tObjWeaponItem = m_listSearchWeaponItem[0]; break;
			}

			// Marks a fresh start so that the movement actions set their destination only once.
			startInit = true;
		}

		// 처리
		_ProcessAction(seed, startInit);
	}

	private void _ProcessAction(int seed, bool init)
	{
		if (SAObjectAI.E_ACTION.Total == m_eAction) return;

		float fAttackDistanceMin = _GetAttackDistance(false);
		float fAttackDistanceMax = _GetAttackDistance(true);
		switch (m_eAction)
		{
			case SAObjectAI.E_ACTION.GetItem:
				if (null != m_tMapObjItem.objItem)
				{
					SetDestination(m_tMapObjItem.objItem.tmCache.position);
				}
				break;

			// 추격
			case SAObjectAI.E_ACTION.Chase:
				// If the skill request is not accepted, the bot moves to a random point around the
				// target using the minimum attack distance for both bounds.
				if (E_RESULT_USE_SKILL.Request != SendUseSkill(m_tObjAttack))
				{// 요청 실패
					SetDestination(_GetRandomPos(seed + 1, m_tObjAttack.tmCache.position, fAttackDistanceMin, fAttackDistanceMin, -90, 90));
				}
				break;

			// 공격
			case SAObjectAI.E_ACTION.Attack:
				// Attacks on the first frame, on arrival, or while moving with the target farther
				// than half the minimum distance; a minimum of 4 means farther than 2.
				if (init ||
					isDestinationPos ||
					(!isDestinationPos &&
					fAttackDistanceMin * 0.5f < (m_tObjAttack.tmCache.position - objSrc.tmCache.position).magnitude))
				{
					switch (SendUseSkill(m_tObjAttack))
					{
						case E_RESULT_USE_SKILL.Success:
							// On success, the action is re-evaluated in the same call with the
							// same seed.
							_UpdateAction(seed);
							break;

						case E_RESULT_USE_SKILL.Failed:
							if (init || isDestinationPos)
							{
								// The lower bound is never below LIKE_INPUT_DISTANCE_MAX; for
								// example, a minimum of 5 gives bounds of
								// max(LIKE_INPUT_DISTANCE_MAX, 3) and 9.
								SetDestination(_GetRandomPos(seed + 2, m_tObjAttack.tmCache.position, Mathf.Max(LIKE_INPUT_DISTANCE_MAX, fAttackDistanceMin - 2), fAttackDistanceMin + 4, -90, 90));
							}
							break;
					}
				}
				break;

			// 공격(아이템 박스)
			case SAObjectAI.E_ACTION.AttackItemBox:
				switch (SendUseSkill(m_tMapObjItemBox.objItemBox))
				{
					case E_RESULT_USE_SKILL.Success:
						_UpdateAction(seed);
						break;

					case E_RESULT_USE_SKILL.Failed:
						if (init || isDestinationPos)
						{
							SetDestination(_GetRandomPos(seed + 3, m_tMapObjItemBox.objItemBox.tmCache.position, fAttackDistanceMax, fAttackDistanceMax));
						}
						break;
				}
				break;

			// 무기 아이템
			case SAObjectAI.E_ACTION.GetWeaponItem:
				SetDestination(m_tObjWeaponItem.tmCache.position);
				break;

			// 방 이동
			case SAObjectAI.E_ACTION.MovingRoom:
				if (init)
				{
					// True filters out the room just left, while a closing room flees to any open
					// neighbour.
					SetDestination(_GetOpenRoomPos(seed + 4, true));
				}
				break;

			// 방 이동(닫힘 예고)
			case SAObjectAI.E_ACTION.MovingCloseRoom:
				if (init)
				{
					SetDestination(_GetOpenRoomPos(seed + 5, false));
				}
				break;

			// 아이템 재생성지역 이동
			case SAObjectAI.E_ACTION.MovingItemRespawn:
				if (init &&
					0 < m_listItemRespawnPos.Count)
				{
					// Heads to the nearest unvisited respawn point, which that call also removes
					// from the list.
					SetDestination(_GetItemRespawnPos(objSrc.tmCache.position));
				}
				break;

			// 무작위 이동
			case SAObjectAI.E_ACTION.MovingRandomPos:
				if (init)
				{
					// Wanders to a random point 3 to 5 units from the bot's own position.
					SetDestination(_GetRandomPos(seed + 7, objSrc.tmCache.position, 3/*CSV*/, 5/*CSV*/));
				}
				break;
		}
	}

	// 액션 초기화 검사
	private bool _IsResetAction(SAObjectAI.E_ACTION acton, bool init)
	{
		// Standing in the notice room resets any action except MovingCloseRoom, so that the flight
		// from the closing room can be chosen next.
		if (false == init &&
			SAObjectAI.E_ACTION.MovingCloseRoom != acton &&
			roomIndex == map.noticeRoomIndex)
		{
			return true;
		}

		switch (m_eAction)
		{
			case SAObjectAI.E_ACTION.GetItem:
				if (null == m_tMapObjItem ||
					0 == m_tMapObjItem.itemID)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.Chase:
				// The 6-unit limit matches the chase range used when weighting Chase.
				if (null == m_tObjAttack ||
					0 >= m_tObjAttack.hp ||
					6/*CSV*/ <= (m_tObjAttack.tmCache.position - objSrc.tmCache.position).magnitude)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.Attack:
				// Attack is dropped once the target has more HP than the bot or a weapon item is
				// in sight.
				if (null == m_tObjAttack ||
					0 >= m_tObjAttack.hp ||
					m_tObjAttack.hp > objSrc.hp ||
					0 < m_listSearchWeaponItem.Count)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.AttackItemBox:
				if (null == m_tMapObjItemBox ||
					0 == m_tMapObjItemBox.itemBoxID)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.GetWeaponItem:
				// The item counts as gone once the play manager can no longer find it by index.
				if (null == m_tObjWeaponItem ||
					null == GSingletonMono<SAPlayManager>.Inst.weaponItem.Find(m_tObjWeaponItem.index))
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.MovingRoom:
				if ((!init && isDestinationPos) ||
					0 < m_listSearchItemBox.Count ||
					0 < m_listSearchItem.Count)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.MovingCloseRoom:
				// Stops fleeing when no neighbour is open, no room is announced, or the bot is no
				// longer in the announced room.
				if (0 == m_listOpenRoom.Count ||
					-1 == map.noticeRoomIndex ||
					(-1 != map.noticeRoomIndex && roomIndex != map.noticeRoomIndex))
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.MovingItemRespawn:
				// Respawn movement ends on arrival, when anything worth picking up appears, or
				// when every point has been visited.
				if ((!init && isDestinationPos) ||
					0 < m_listSearchItemBox.Count ||
					0 < m_listSearchItem.Count ||
					0 < m_listSearchWeaponItem.Count ||
					0 == m_listItemRespawnPos.Count)
				{
					return true;
				}
				break;

			case SAObjectAI.E_ACTION.MovingRandomPos:
				if ((!init && isDestinationPos) ||
					0 < m_listSearchItemBox.Count ||
					0 < m_listSearchItem.Count ||
					0 < m_listSearchWeaponItem.Count)
				{
					return true;
				}
				break;
		}
		return false;
	}

	// 액션 리스트 갱신
	private void _UpdateActionList(int seed)
	{
		Vector3 myPos = objSrc.tmCache.position;

		// 인게임 유저 숫자
		int nPlayerInGameCount = GSingletonMono<SAPlayManager>.Inst.playerJoinCount - GSingletonMono<SAPlayManager>.Inst.deathTimeCount;

		// 방 축소 숫자
		int nTotalCloseRoomCount = 6 - map.closeRoomCount;

		// 제일 약한 적
		m_nSelEnemyMin = -1;
		if (0 < m_listSearchEnemy.Count)
		{
			int nMinHP = System.Int32.MaxValue;

			for (int i = 0, len = m_listSearchEnemy.Count; i < len; ++i)
			{
				// The >= test lets ties take the later index, so HP values [50, 30, 30] select
				// index 2.
				if (nMinHP >= m_listSearchEnemy[i].hp)
				{
					nMinHP = m_listSearchEnemy[i].hp;
					m_nSelEnemyMin = i;
				}
			}
		}

		m_listAction.Clear();

		// 근접한 방으로 이동
		if (0 < m_listOpenRoom.Count &&
			(-1 != map.noticeRoomIndex && roomIndex == map.noticeRoomIndex))
		{
			// Added without a roll, and it has top priority in _UpdateAction.
			m_listAction.Add(E_ACTION.MovingCloseRoom);
		}

		// 아이템
		if (0 < m_listSearchItem.Count &&
			_IsEnableAction(seed + 1, E_ACTION.GetItem))
		{
			m_listAction.Add(E_ACTION.GetItem);
		}

		// 아이템 박스 공격
		if (0 < m_listSearchItemBox.Count)
		{
			// 적이 인식 되지 않을때 우선
			if (0 == m_listSearchEnemy.Count)
			{
				m_hashActionThinkRate[E_ACTION.AttackItemBox] += 5000;
			}

			if (_IsEnableAction(seed + 2, E_ACTION.AttackItemBox))
			{
				m_listAction.Add(E_ACTION.AttackItemBox);
			}
		}

		// 무기 아이템
		if (0 < m_listSearchWeaponItem.Count)
		{
			// 무기 아이템 찾으면 우선
			m_hashActionThinkRate[E_ACTION.GetWeaponItem] += 5000;

			// Added without a roll, and since it precedes GetItem, Chase and AttackItemBox in the
			// pick order, it wins whenever MovingCloseRoom is absent.
			m_listAction.Add(E_ACTION.GetWeaponItem);
		}

		if (0 < m_listSearchEnemy.Count)
		{
			// 공격
			if (objSrc.skillSlot.maxMP <= objSrc.skillSlot.mp ||
				(SAObject.E_OBJECT.Player == m_listSearchEnemy[0].type &&
				 false == (m_listSearchEnemy[0] as SAObjectPlayer).objectAI.enabled))
			{
				m_hashActionThinkRate[E_ACTION.Attack] += 5000;
			}

			// Also favours attacking when more players remain than open rooms.
			if (nPlayerInGameCount > nTotalCloseRoomCount)
			{
				m_hashActionThinkRate[E_ACTION.Attack] += 5000;
			}

			if (_IsEnableAction(seed + 3, E_ACTION.Attack))
			{
				m_listAction.Add(E_ACTION.Attack);
			}

			// 추격
			if (objSrc.hp > m_listSearchEnemy[m_nSelEnemyMin].hp)
			{// 내가 더 HP가 높으면
				
				float fChaseLimitDistance = 6/*CSV*/;

				float fDistance = (m_listSearchEnemy[m_nSelEnemyMin].tmCache.position - myPos).magnitude;

				if (fChaseLimitDistance >= fDistance)
				{
					// The bonus falls off linearly with distance: 0 units gives +10000, 3 gives
					// +5000 and 6 gives 0.
					m_hashActionThinkRate[E_ACTION.Chase] += (int)((fChaseLimitDistance - fDistance) / fChaseLimitDistance * 10000.0f);
				}
			}

			if (_IsEnableAction(seed + 4, E_ACTION.Chase))
			{
				m_listAction.Add(E_ACTION.Chase);
			}
		}

		// 방(아이템 없을시, 탐색 적이 2명이상일때)
		if (0 == m_nWeaponItemCount ||
			1 < m_listSearchEnemy.Count)
		{
			if(0 < m_listOpenRoom.Count)
			{
				if (0 == m_nWeaponItemCount)
				{
					// Each condition adds 4000, so a bot with no weapon item that sees two or more
					// enemies gets +8000.
					m_hashActionThinkRate[E_ACTION.MovingRoom] += 4000;
				}

				if (1 < m_listSearchEnemy.Count)
				{
					m_hashActionThinkRate[E_ACTION.MovingRoom] += 4000;
				}

				if (_IsEnableAction(seed + 5, E_ACTION.MovingRoom))
				{
					m_listAction.Add(E_ACTION.MovingRoom);
				}
			}
		}

		// 아이템 재생성지역(총알이 있을때, 탐색적이 2명이상일때)
		if (0 < m_listItemRespawnPos.Count)
		{
			if (0 < m_nWeaponItemCount)
			{
				// Having weapon items adds 5000, and seeing two or more enemies adds 3000.
				m_hashActionThinkRate[E_ACTION.MovingItemRespawn] += 5000;
			}

			if (1 < m_listSearchEnemy.Count)
			{
				m_hashActionThinkRate[E_ACTION.MovingItemRespawn] += 3000;
			}

			if (_IsEnableAction(seed + 6, E_ACTION.MovingItemRespawn))
			{
				m_listAction.Add(E_ACTION.MovingItemRespawn);
			}
		}

		// Random wandering is rolled on every rebuild.
		if (_IsEnableAction(seed + 7, E_ACTION.MovingRandomPos))
		{
			m_listAction.Add(E_ACTION.MovingRandomPos);
		}
	}

	protected int GetPosRoomIndex(Vector3 pos)
	{
		if (null == map)
		{
			return -1;
		}

		// Returns -1 when there is no blackout map.
		return map.GetRoomIndex(pos);
	}

	/// <summary>
	/// Returns false for cells outside the 3 by 2 grid or for the announced room; otherwise it
	/// reports whether the given side's door of that neighbour is open.
	/// </summary>
	private bool _IsOpenDoor(int x, int y, SAMapBlackout.E_DIR eDir)
	{
		if (null == map)
		{
			return false;
		}

		if (0 > x ||
			3 <= x)
		{
			return false;
		}

		if (0 > y ||
			2 <= y)
		{
			return false;
		}

		// Rooms are indexed row-major in a 3-wide, 2-high grid: index = x + y*3, so (1,1) is 4.
		int nRoomIndex = x + (y * 3);

		// 알림 방은 제외
		if (nRoomIndex == map.noticeRoomIndex)
		{
			return false;
		}

		// A missing door counts as closed.
		SAMapBlackout.S_Door stDoor = map.room[nRoomIndex].door[(int)eDir];
		if (null == stDoor)
		{
			return false;
		}

		return stDoor.isOpen;
	}

	// 인접방 탐색
	private void _SearchNearRoom()
	{
		int nRoomIndex = GetPosRoomIndex(objSrc.tmCache.position);
		// For example, room 4 gives X 1 and Y 1, so rooms 3, 5 and 1 are checked, and row 2 is
		// outside the grid.
		int X = nRoomIndex % 3;
		int Y = nRoomIndex / 3;

		m_listOpenRoom.Clear();

		// Each neighbour is checked through its door facing the current room, so the room to the
		// left uses its Right door.
		if (_IsOpenDoor(X - 1, Y, SAMapBlackout.E_DIR.Right))
		{
			m_listOpenRoom.Add(X - 1 + (Y * 3));
		}

		if (_IsOpenDoor(X + 1, Y, SAMapBlackout.E_DIR.Left))
		{
			m_listOpenRoom.Add(X + 1 + (Y * 3));
		}

		if (_IsOpenDoor(X, Y - 1, SAMapBlackout.E_DIR.Bottom))
		{
			m_listOpenRoom.Add(X + ((Y - 1) * 3));
		}

		if (_IsOpenDoor(X, Y + 1, SAMapBlackout.E_DIR.Top))
		{
			m_listOpenRoom.Add(X + ((Y + 1) * 3));
		}
	}

	// 열린 방 좌표 획득
	private Vector3 _GetOpenRoomPos(int seed, bool isOldRoom)
	{
		// 열린 방이 없음
		if (0 == m_listOpenRoom.Count)
		{
			return objSrc.tmCache.position;
		}

		// Refers to the open-room list itself unless the filter below finds another choice.
		List<int> listRoom = m_listOpenRoom;

		if (isOldRoom)
		{// 이전방 제거
			m_listMoveRoom.Clear();

			for(int i = 0, len = m_listOpenRoom.Count; i < len; ++i)
			{
				if(m_nOldRoomIndex != m_listOpenRoom[i])
				{
					m_listMoveRoom.Add(m_listOpenRoom[i]);
				}
			}

			// If the only open neighbour is the previous room, the bot falls back to all open
			// rooms.
			if(0 < m_listMoveRoom.Count)
			{
				listRoom = m_listMoveRoom;
			}
		}

		// The pre-increment makes the draw use seed + 1.
		Random.InitState(++seed);

		Vector3 result = Vector3.zero;
		Quaternion quaternion = Quaternion.identity;

		int nRandom = Random.Range(0, listRoom.Count);
		map.GetRoomRandomPos(listRoom[nRandom], out result, out quaternion);

		return result;
	}

	// 아이템 재생성지역 좌표 획득
	private Vector3 _GetItemRespawnPos(Vector3 pos)
	{
		int nSelPos = 0;
		float fMinDistance = float.MaxValue;

		for (int i = 0, len = m_listItemRespawnPos.Count; i < len; ++i)
		{
			Vector3 direction =
				map.respawnItemBox.index[roomIndex].tmPos[m_listItemRespawnPos[i]].position -
				pos;

			float sizeDist = direction.sqrMagnitude;
			// Skips points within about 0.03 units of the bot; if all are skipped, the first entry
			// is used.
			if (0.001f <= sizeDist &&
				fMinDistance > sizeDist)
			{
				nSelPos = i;
				fMinDistance = sizeDist;
			}
		}

		int temp = m_listItemRespawnPos[nSelPos];
		// Removed so that each point is visited once per stay in a room.
		m_listItemRespawnPos.RemoveAt(nSelPos);
		return map.respawnItemBox.index[roomIndex].tmPos[temp].position;
	}
}
