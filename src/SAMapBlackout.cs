/*
 * Runs a blackout map of six rooms in a 3-by-2 grid (index = x + y * 3) whose shared doors close
 * one at a time on a timer until no door is open, after which players lose 1% of their max HP each
 * second. Awake builds the room and door model, Init binds scene objects to it and replays door
 * closes that arrived earlier, and Update picks the next door with a seeded Random, raises the
 * notice and close callbacks and applies the damage ticks. LateUpdate kills disconnected and AI
 * players standing in a sealed room, which is a room whose closeRoomTimestamp is nonzero.
 * Position-to-room lookups raycast down onto the Room layer and cache each collider's parsed
 * index, and GetData/SetData snapshot and restore the door state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SAMapBlackout : SAMap {

	/// <summary>
	/// Door slots in S_Room.door and S_RoomObject.goDoor are indexed by these values; Total doubles
	/// as "no direction chosen".
	/// </summary>
	public enum E_DIR {
		Left,
		Right,
		Top,
		Bottom,
		Total,
	}

	/// <summary>
	/// Scene side of one room: background, floor object hit by the room raycast, the four door
	/// visuals (an active door object means that door is shown closed) and the overlay whose alpha
	/// hides the room.
	/// </summary>
	public class S_RoomObject {
		public GameObject goBG;
		public GameObject goRoom;
		public GameObject[] goDoor = new GameObject[4];
		public SAObject objHide;
	}

	/// <summary>
	/// One door shared by two neighbouring rooms, so closing it from either side closes it for
	/// both.
	/// </summary>
	public class S_Door {
		private GCryptValue<bool> m_cvIsOpen;
		public S_Door() { 
			// Doors start open; only SetCloseDoor and RestoreRoom change this afterwards.
			isOpen = true;
		}
		public bool isOpen { get { return m_cvIsOpen.value; } set { m_cvIsOpen.value = value; } }
	}

	/// <summary>
	/// Logical room at grid cell (x, y); door slots stay null on grid edges where no neighbour
	/// exists.
	/// </summary>
	public class S_Room {
		private GCryptValue<int> m_cvX;		public int x { get { return m_cvX.value; } set { m_cvX.value = value; } }
		private GCryptValue<int> m_cvY;		public int y { get { return m_cvY.value; } set { m_cvY.value = value; } }
		private GCryptValue<E_DIR> m_cvDirRandom; public E_DIR dirRandom { get { return m_cvDirRandom.value; } set { m_cvDirRandom.value = value; } }
		private GCryptValue<int> m_cvCloseRoomTimestamp; public int closeRoomTimestamp { get { return m_cvCloseRoomTimestamp.value; } set { m_cvCloseRoomTimestamp.value = value; } }
		public S_Door[] door;
		/// <summary>
		/// Scratch list reused by randomOpenDoor so each call does not allocate.
		/// </summary>
		private List<int> listRandom;

		public S_Room() {
			x = 0;
			y = 0;
			door = new S_Door[4];
			dirRandom = E_DIR.Total;
			listRandom = new List<int>();
		}
		/// <summary>
		/// Row-major index, e.g. x = 2, y = 1 gives 5, matching the slot in m_room and
		/// m_roomObject.
		/// </summary>
		public int index { get { return x + y * 3; } }
		/// <summary>
		/// Null slots (walls) are skipped, so a room counts as sealed once every door it actually
		/// has is closed.
		/// </summary>
		public bool allCloseDoor { 
			get {
				for(int i = 0 ; i < door.Length ; ++i) {
					if(null == door[i]) continue; 
					if(true == door[i].isOpen) return false; 
				}
				return true;
			}
		}
		public int openDoorCount { 
			get {
				int count = 0;
				for(int i = 0 ; i < door.Length ; ++i) {
					if(null == door[i]) continue; 
					if(true == door[i].isOpen) count++; 
				}
				return count;
			}
		}
		/// <summary>
		/// Picks a random open door and records its direction in dirRandom, which Update later
		/// reads as selectDoorIndex. The room needs at least one open door, since Range(0, 0)
		/// returns 0 and listRandom[0] would then be out of range; _GetSelCloseDoor only calls this
		/// on rooms with a nonzero count.
		/// </summary>
		public S_Door randomOpenDoor { 
			get {
				listRandom.Clear();
				for(int i = 0 ; i < door.Length ; ++i) {
					if(null != door[i] && true == door[i].isOpen) listRandom.Add(i);
				}
				int random = UnityEngine.Random.Range(0, listRandom.Count);
				dirRandom = (E_DIR)listRandom[random];
				return door[listRandom[random]];
			}
		}
	}
			
	/// <summary>
	/// The door and room currently scheduled to close; null means no close is pending.
	/// </summary>
	private S_Door m_stSelectDoor;
	private S_Room m_stSelectRoom;

	/// <summary>
	/// Filled in Init; a null slot tells SetCloseDoor that scene binding has not happened yet.
	/// </summary>
	private S_RoomObject[] m_roomObject = new S_RoomObject[6];
	private S_Room[] m_room = new S_Room[6];
	/// <summary>
	/// Scratch list of the candidate rooms in _GetSelCloseDoor.
	/// </summary>
	private List<S_Room> m_listCloseDoor = new List<S_Room>();
	private int m_nLayerRoom;
	private GameObject m_goCloseRoomFX;
	/// <summary>
	/// Caches collider to room index so the collider name is parsed only on its first hit.
	/// </summary>
	private Dictionary<Collider, int> m_hashColRoom = new Dictionary<Collider, int>();
	/// <summary>
	/// Door closes per room index that arrived before Init built m_roomObject; Init replays and
	/// clears them.
	/// </summary>
	private Dictionary<int, List<int>> m_hashCloseDoorReserve = new Dictionary<int, List<int>>();
	/// <summary>
	/// Scratch list of the allowed respawn point indices in GetRoomRandomPos.
	/// </summary>
	private List<int> m_listRoomRandomPosTable = new List<int>();

	private GCryptValue<int> m_cvSelectRoomIndex; public int selectRoomIndex { get { return m_cvSelectRoomIndex.value; } set { m_cvSelectRoomIndex.value = value; } }
	private GCryptValue<int> m_cvSelectDoorIndex; public int selectDoorIndex { get { return m_cvSelectDoorIndex.value; } set { m_cvSelectDoorIndex.value = value; } }

	private GCryptValue<int> m_cvLastRoomIndex; public int lastRoomIndex { get { return m_cvLastRoomIndex.value; } set { m_cvLastRoomIndex.value = value; } }
	private GCryptValue<int> m_cvLastDoorIndex; public int lastDoorIndex { get { return m_cvLastDoorIndex.value; } set { m_cvLastDoorIndex.value = value; } }
	private GCryptValue<int> m_cvLastCloseTimestamp; public int lastCloseTimestamp { get { return m_cvLastCloseTimestamp.value; } set { m_cvLastCloseTimestamp.value = value; } }
	private GCryptValue<int> m_cvNoticeTimestamp; public int noticeTimestamp { get { return m_cvNoticeTimestamp.value; } set { m_cvNoticeTimestamp.value = value; } }
	/// <summary>
	/// Setting the close time also moves the notice time to 10000 ms earlier, so every write here
	/// reschedules the "closing soon" notice.
	/// </summary>
	private GCryptValue<int> m_cvCloseTimestamp; public int closeRoomTimestamp { get { return m_cvCloseTimestamp.value; } set { m_cvCloseTimestamp.value = value; noticeTimestamp = value - 10000; } }
	private GCryptValue<int> m_cvDamageDebuffTimestamp; public int damageDebuffTimestamp { get { return m_cvDamageDebuffTimestamp.value; } set { m_cvDamageDebuffTimestamp.value = value; } }
	private GCryptValue<bool> m_cvAllCloseRoom; public bool allCloseRoom { get { return m_cvAllCloseRoom.value; } set { m_cvAllCloseRoom.value = value; } }

	/// <summary>
	/// Room indices that may receive a new weapon item in _CloseDoor.
	/// </summary>
	private GList<int> m_listRespawnWeaponItem = new GList<int>();

	/// <summary>
	/// FX entries are the pooled FX prefab's children in child order, looked up by room index
	/// through selectRoomIndex.
	/// </summary>
	private List<SAMapObjectCloseRoomFX> m_listCloseRoomFx = new List<SAMapObjectCloseRoomFX>(); public SAMapObjectCloseRoomFX selectObjCloseRoomFX { get { return m_listCloseRoomFx[selectRoomIndex]; } }
	/// <summary>
	/// The range check lets a selectRoomIndex of -1 pass without throwing.
	/// </summary>
	public bool playSelectObjCloseRoomFX { set { int index = selectRoomIndex; if(0 <= index && m_listCloseRoomFx.Count > index) selectObjCloseRoomFX.play = value; } }

	/// <summary>
	/// Arguments: room index, door index, whether this close seals the room, and milliseconds left
	/// until the close.
	/// </summary>
	public Action< int, int, bool, int > callbackCloseDoorNotice { get; set; }
	/// <summary>
	/// Arguments: room index, door index, and whether the room is now fully closed.
	/// </summary>
	public Action< int, int, bool > callbackCloseDoor { get; set; }
	public Action< int, int > callbackOpenDoor { get; set; }
	/// <summary>
	/// Argument: milliseconds left before the all-closed damage starts.
	/// </summary>
	public Action< int > callbackDamageDebuffNotice{ get; set; }

	/////////////////////////////////////////////////////////////////////////////////////
	// property
	/////////////////////////////////////////////////////////////////////////////////////

	public S_RoomObject[] roomObject { get { return m_roomObject; } }
	public S_Room[] room { get { return m_room; } }
	public S_Door selectDoor { get { return m_stSelectDoor; } }
	public S_Room selectRoom { get { return m_stSelectRoom; } }
	/// <summary>
	/// True when the selected room is down to its last open door, so the pending close will seal
	/// it.
	/// </summary>
	public bool closeRoom { get { return (1 >= m_room[selectRoomIndex].openDoorCount) ? true : false; } }
	/// <summary>
	/// Returns the selected room's index only once the notice time has passed and this close will
	/// seal the room; otherwise -1.
	/// </summary>
	public int noticeRoomIndex { 
		get {
			if(null != m_stSelectRoom && 1 >= m_stSelectRoom.openDoorCount) {
				int realTime = GSingletonPun<GPhotonManager>.Inst.timeStamp;
				if(noticeTimestamp <= realTime) {
					return m_stSelectRoom.index;
				}
			}
			return -1;
		}
	}
	public int closeRoomCount { 
		get {
			int count = 0;
			for(int i = 0 ; i < m_room.Length ; ++i) {
				if(true == m_room[i].allCloseDoor) count++;
			}
			return count;
		}
	}
	/// <summary>
	/// Sums the per-room counts, so each shared door counts once for each room it belongs to: with
	/// all 7 inner doors open the result is 14. Update uses it in the Random seed.
	/// </summary>
	public int openDoorCount { 
		get {
			int count = 0;
			for(int i = 0 ; i < m_room.Length ; ++i) {
				count += m_room[i].openDoorCount;
			}
			return count;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////
	// monobehavior
	/////////////////////////////////////////////////////////////////////////////////////

	public override void Awake()
	{
		base.Awake();

		// -1 marks that no door is selected.
		selectRoomIndex = -1;
		selectDoorIndex = -1;

		// Room i gets x = i % 3 and y = i / 3, e.g. i = 4 gives (1, 1).
		for(int i = 0 ; i < 6 ; ++i) {
			m_room[i] = new S_Room();
			m_room[i].x = i % 3;
			m_room[i].y = i / 3;
		}

		// Ascending order matters: a room's left and upper neighbours are processed first, so
		// their Right and Bottom doors already exist when this room takes the same objects as its
		// Left and Top.
		for(int i = 0 ; i < m_room.Length ; ++i) {
			if(0 <= m_room[i].x - 1) {
				m_room[i].door[(int)E_DIR.Left] = m_room[(m_room[i].x - 1) + m_room[i].y * 3].door[(int)E_DIR.Right];
			}
			// Only columns 0 and 1 create a Right door; likewise only row 0 creates a Bottom door.
			if(3 > m_room[i].x + 1) {
				m_room[i].door[(int)E_DIR.Right] = new S_Door();
			}
			if(0 <= m_room[i].y - 1) {
				m_room[i].door[(int)E_DIR.Top] = m_room[m_room[i].x + (m_room[i].y - 1) * 3].door[(int)E_DIR.Bottom];
			}
			if(2 > m_room[i].y + 1) {
				m_room[i].door[(int)E_DIR.Bottom] = new S_Door();
			}
		}

		// Bit mask for the raycasts in the room lookups below.
		m_nLayerRoom = 1 << LayerMask.NameToLayer("Room");

		m_listCloseRoomFx.Clear();
		// Each child of the pooled FX object becomes one entry in m_listCloseRoomFx; the
		// components start disabled.
		if(null != (m_goCloseRoomFX = GSingletonMono<SAPlayManager>.Inst.pool.Add(GSingletonMono<SAPlayManager>.Inst.csvMap.prefabCloseRoomFX.value, false, tmCache))) {
			Transform tm = m_goCloseRoomFX.transform;
			tm.localPosition = Vector3.zero;
			tm.localRotation = Quaternion.identity;
			tm.localScale = Vector3.one;
			for(int i = 0 ; i < tm.childCount ; ++i) {
				Transform child = tm.GetChild(i);
				SAMapObjectCloseRoomFX objChild = child.GetComponent<SAMapObjectCloseRoomFX>();
				objChild.enabled = false;
				m_listCloseRoomFx.Add(objChild);
			}
			m_goCloseRoomFX.SetActive(true);
		}

		lastRoomIndex = -1;
		lastDoorIndex = -1;
		lastCloseTimestamp = 0;
	}

	/// <summary>
	/// Truncates 1% of max HP, e.g. maxHP 250 gives 2, and maxHP below 100 gives 0.
	/// </summary>
	private int _GetDamageDebuff(SAObjectPlayer objPlayer)
	{
		int damage = (int)(objPlayer.maxHP * 0.01f);
		return damage;
	}

	public override void Update()
	{
		base.Update();

		// Nothing below runs outside a network room.
		if(false == GSingletonPun<GPhotonManager>.Inst.inRoom) return;

		// Shows the room the target player stands in (target alpha 0) and hides the rest (target
		// alpha 1). Backgrounds are turned off only after the overlay has faded fully opaque.
		if(null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget) {
			S_RoomObject roomObjectMe = GetRoomObject(GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.tmCache.position);
			for(int i = 0 ; i < m_roomObject.Length ; ++i) {
				if(null == m_roomObject[i]) continue;
				if(m_roomObject[i] == roomObjectMe) {
					m_roomObject[i].objHide.alphaTarget = 0f;
				}
				else {
					m_roomObject[i].objHide.alphaTarget = 1f;
				}

				if(Mathf.Approximately(m_roomObject[i].objHide.alpha, 1f)) {
					if(null != m_roomObject[i].goBG)
						m_roomObject[i].goBG.SetActive(false);
				}
				else {
					if(null != m_roomObject[i].goBG)
						m_roomObject[i].goBG.SetActive(true);
				}
			}
		}

		// Marks each player as hidden or visible depending on whether their room is currently
		// hidden.
		foreach(KeyValuePair<int, SAObjectPlayer> pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
			if(null == pair.Value) continue;

			S_RoomObject roomObjectHP = GetRoomObject(pair.Value.tmCache.position);
			SetRoomHideObject(roomObjectHP, pair.Value);
		}

		// Stops the timers once game over is set and the death count has reached the join count
		// minus one.
		if(GSingletonMono<SAPlayManager>.Inst.gameOver && GSingletonMono<SAPlayManager>.Inst.deathTimeCount >= GSingletonMono<SAPlayManager>.Inst.playerJoinCount - 1) return;
        
		int realTime = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		if(true == GSingletonMono<SAPlayFuncManager>.Inst.enableCloseRoomTime) {
			bool isAllCloseRoom = this.allCloseRoom;
			// Chooses the next door to close when none is pending and the map is not fully closed
			// yet.
			if(null == m_stSelectDoor && false == isAllCloseRoom) {
								
				int openDoorCount = this.openDoorCount;
				
				// Seeding from the room timestamp plus the open-door count makes the pick depend
				// only on these two values, so any client computing the same seed picks the same
				// door.
				int roomUpdateTimestamp = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + openDoorCount * 2;
				UnityEngine.Random.InitState(roomUpdateTimestamp);
				// A null result means no door is open anywhere: the map becomes fully closed, and
				// the damage ticks start 11000 ms after the last close time, 1000 ms after the
				// notice window ends.
				if(null == (m_stSelectDoor = _GetSelCloseDoor())) {
					this.damageDebuffTimestamp = this.closeRoomTimestamp + 10000 + 1000;

					this.selectRoomIndex = -1;
					this.selectDoorIndex = -1;
					this.allCloseRoom = true;
				}
				else {
					// Reseeding with seed + 1 makes the delay independent of the door pick;
					// Range(25, 35) yields 25 to 34, so the next close is 25000 to 34000 ms after
					// the previous close time.
					UnityEngine.Random.InitState(roomUpdateTimestamp + 1);
					this.damageDebuffTimestamp = 0;
					this.closeRoomTimestamp += UnityEngine.Random.Range(25, 35) * 1000;

					this.selectRoomIndex = m_stSelectRoom.index;
					this.selectDoorIndex = (int)m_stSelectRoom.dirRandom;
					this.allCloseRoom = false;
				}

				if(false == isAllCloseRoom) {
					// Applies the choice, or clears it with -1/-1. With both indices set,
					// SetCloseDoorData calls Update once more; that inner pass skips this block
					// because m_stSelectDoor is already set.
					SetCloseDoorData(this.closeRoomTimestamp, this.selectRoomIndex, this.selectDoorIndex);
				}
			}
			else {
				if(true == isAllCloseRoom) {
					// Before damageCloseTimestamp the UI gets a countdown; after it, one damage
					// tick runs each time damageDebuffTimestamp is reached, and that timestamp
					// then moves 1000 ms ahead.
					int damageCloseTimestamp = this.closeRoomTimestamp + 10000;
					if(realTime < damageCloseTimestamp) {
						if(null != this.callbackDamageDebuffNotice) this.callbackDamageDebuffNotice((int)(damageCloseTimestamp - realTime));
					}
					else if(this.damageDebuffTimestamp <= realTime) {
						// 내 화면 피깍고
						GSingletonMono<SAPlayManager>.Inst.myPlayer.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, _GetDamageDebuff(GSingletonMono<SAPlayManager>.Inst.myPlayer), 0, true, this.damageDebuffTimestamp, false, 0, 0);
		
						// rpc 태우기 전에 마스터가 접속 끊은 놈들 피깍으라고 하기
						if(GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
							// Only the master client damages players that are disconnected, active
							// and still alive, so this damage is not applied more than once.
							foreach(KeyValuePair<int, SAObjectPlayer> pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
								if(null == pair.Value) continue;
								if(true == pair.Value.connected) continue;
								if(false == pair.Value.gameObject.activeSelf || 0 >= pair.Value.hp) continue;

								pair.Value.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, _GetDamageDebuff(pair.Value), 0, true, this.damageDebuffTimestamp, false, 0, 0);
							}
						}

						// AI players are damaged with a different flag passed to SetDamage than
						// the human players.
						foreach(KeyValuePair<int, SAAIPlayerManager.S_Data> pair in GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer) {
							SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(pair.Key);
							if(null != objPlayer && 0 < objPlayer.hp) {
								objPlayer.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, _GetDamageDebuff(objPlayer), 0, false, this.damageDebuffTimestamp, false, 0, 0);
							}
						}
						this.damageDebuffTimestamp+= 1000;
					}
				}
			}
		}
		
		if(null != m_stSelectDoor) {
			// The notice repeats every frame from noticeTimestamp until the close, carrying the
			// remaining milliseconds.
			if(noticeTimestamp <= realTime) {
				// 곧 닫힙니다 라는 유아이 안내를 넣어주고
				if(null != callbackCloseDoorNotice) callbackCloseDoorNotice(selectRoomIndex, selectDoorIndex, 1 >= m_room[selectRoomIndex].openDoorCount ? true : false, this.closeRoomTimestamp - realTime);
			}

			// 이때 닫음
			if(closeRoomTimestamp <= realTime) {
				// _CloseDoor runs before SetCloseDoor marks the door closed, so it still counts
				// this door as open; this is why it subtracts one.
				_CloseDoor(m_stSelectRoom);
				SetCloseDoor(selectRoomIndex, selectDoorIndex);

				if(null != callbackCloseDoor) callbackCloseDoor(selectRoomIndex, selectDoorIndex, m_stSelectRoom.allCloseDoor);
				if(true == m_stSelectRoom.allCloseDoor) {
					// A nonzero timestamp marks the room as sealed; LateUpdate and GetData rely on
					// this.
					m_stSelectRoom.closeRoomTimestamp = this.closeRoomTimestamp;

					playSelectObjCloseRoomFX = false;

					if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer) {
						// If the local player is inside the room that just sealed, it reports
						// itself with the close time.
						int index = GetRoomIndex(GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
						if(m_stSelectRoom.index == index) {
							// 나는 방에 갇혔다!
							GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCloseRoomPlayer(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, this.closeRoomTimestamp);
						}
					}
					// Clears each living AI player's room index after a room seals.
					foreach(KeyValuePair<int, SAAIPlayerManager.S_Data> pair in GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer) {
						SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(pair.Value.index);
						if(null != objPlayer && 0 < objPlayer.hp) {
							objPlayer.objectAI.roomIndex = -1;
						}
					}
				}

				// Remembered so that RestoreRoom can reopen this door and GetAllCloseLastRoomIndex
				// can step through it.
				lastRoomIndex = selectRoomIndex;
				lastDoorIndex = selectDoorIndex;
				lastCloseTimestamp = closeRoomTimestamp;
	
				// Clearing the selection lets the next Update choose another door.
				m_stSelectDoor = null;
				m_stSelectRoom = null;
				selectRoomIndex = -1;
				selectDoorIndex = -1;
			}
		}
	}
        
	private void LateUpdate()
	{
		foreach(KeyValuePair<int, SAObjectPlayer> pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
			if(null == pair.Value) continue;
			if(pair.Value == GSingletonMono<SAPlayManager>.Inst.myPlayer) continue;
			// Only remote, disconnected players are handled here; connected players and the local
			// player are skipped.
			if(true == pair.Value.connected) continue;

			int index = GetRoomIndex(pair.Value.tmCache.position);
			// Sets hp to 0 and records a death stamped with the room's seal time. The check
			// repeats every frame while the player stands in the sealed room.
			if(0 <= index && m_room.Length > index && 0 != m_room[index].closeRoomTimestamp) {
				pair.Value.hp = 0;
				GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp(pair.Key, pair.Value.nickName, pair.Value.csvChar.id.value, pair.Value.csvCharLevel.level.value, pair.Value.csvWeapon.id.value, pair.Value.csvWeaponLevel.level.value, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, pair.Key), m_room[index].closeRoomTimestamp);
			}
		}

		// AI players still alive in a sealed room are killed the same way.
		foreach(KeyValuePair<int, SAAIPlayerManager.S_Data> pair in GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer) {
			SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(pair.Key);
			if(null != objPlayer && 0 < objPlayer.hp) {

				int index = GetRoomIndex(objPlayer.tmCache.position);
				if(0 <= index && m_room.Length > index) {
					if(0 != m_room[index].closeRoomTimestamp) {
						objPlayer.hp = 0;
						GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp(pair.Key, objPlayer.nickName, objPlayer.csvChar.id.value, objPlayer.csvCharLevel.level.value, objPlayer.csvWeapon.id.value, objPlayer.csvWeaponLevel.level.value, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, pair.Key), m_room[index].closeRoomTimestamp);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the FX object to the pool and drops the cached FX and collider lookups.
	/// </summary>
	private void OnDestroy()
	{
		if(null != m_goCloseRoomFX) {
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goCloseRoomFX, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goCloseRoomFX = null;
		}
		m_listCloseRoomFx.Clear();
		m_hashColRoom.Clear();
	}

	/////////////////////////////////////////////////////////////////////////////////////
	// derived method 
	/////////////////////////////////////////////////////////////////////////////////////

	public override void Init()
	{
		base.Init();

		// Since i % 3 + (i / 3) * 3 equals i, each scene room and background lands in slot i.
		for(int i = 0 ; i < SAScenePlay.g_inst.goRoom.Length ; ++i) {
			int x = i % 3;
			int y = i / 3;
			m_roomObject[x + y * 3] = new S_RoomObject(); 
			m_roomObject[x + y * 3].goRoom = SAScenePlay.g_inst.goRoom[i];
			m_roomObject[x + y * 3].goBG = SAScenePlay.g_inst.goBG[i];
		}

		// Every overlay starts fully opaque, so all rooms are hidden until Update fades one in.
		for(int i = 0 ; i < SAScenePlay.g_inst.objHide.Length ; ++i) {
			SAObject objHide = SAScenePlay.g_inst.objHide[i];
			int x = i % 3;
			int y = i / 3;
			objHide.alpha = 1f;
			objHide.alphaTarget = 1f;
			objHide.alphaSpeed = 3f;
			objHide.enableRoomHide = false;
			m_roomObject[x + y * 3].objHide = objHide;
		}

		Transform tmDoor = GameObject.Find("[Door]").transform;
		// Door objects are named "x_y_r" or "x_y_b": a right door is also the right neighbour's
		// Left door, and a bottom door is also the lower neighbour's Top door. Other suffixes are
		// ignored.
		for(int i = 0 ; i < SAScenePlay.g_inst.goDoor.Length ; ++i) {
			string[] split = SAScenePlay.g_inst.goDoor[i].name.Split(new char[] { '_' });
			int x = GValueParse.IntParse(split[0]);
			int y = GValueParse.IntParse(split[1]);
			switch(split[2]) {
				case "r" :
					m_roomObject[x + y * 3].goDoor[(int)E_DIR.Right] = SAScenePlay.g_inst.goDoor[i];
					if(3 > x + 1) m_roomObject[(x + 1) + y * 3].goDoor[(int)E_DIR.Left] = SAScenePlay.g_inst.goDoor[i];
					break;

				case "b" :
					m_roomObject[x + y * 3].goDoor[(int)E_DIR.Bottom] = SAScenePlay.g_inst.goDoor[i];
					if(2 > y + 1) m_roomObject[x + (y + 1) * 3].goDoor[(int)E_DIR.Top] = SAScenePlay.g_inst.goDoor[i];
					break;
			}
		}

		// Hides every door visual, showing all doors open, before reserved closes are replayed
		// below.
		for(int i = 0 ; i < m_room.Length ; ++i) {
			for(int j = 0 ; j < 4 ; ++j) {
				GameObject goDoor = m_roomObject[i].goDoor[j];
				if(null != goDoor) goDoor.SetActive(false);
			}
		}
		
		// Each room's weapon item position is seeded with the room timestamp plus the room index.
		if(true == GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnWeaponItem) {
			for(int i = 0 ; i < m_room.Length ; ++i) {
				
				int csvRespawnWeaponItemIndex = -1;
				Vector3 posWeaponItem = GetWeaponRespawnPos(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + i, i, out csvRespawnWeaponItemIndex);
				GSingletonMono<SAPlayManager>.Inst.weaponItem.Add(i, posWeaponItem, posWeaponItem, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, csvRespawnWeaponItemIndex);
			}
		}

		// Replays closes that SetCloseDoor had reserved before the room objects existed.
		if(0 < m_hashCloseDoorReserve.Count) {
			foreach(KeyValuePair<int, List<int>> pair in m_hashCloseDoorReserve) {
				for(int i = 0, iMax = pair.Value.Count ; i < iMax ; ++i) {
					SetCloseDoor(pair.Key, pair.Value[i]);
				}
			}
			m_hashCloseDoorReserve.Clear();
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().OnUpdateDeathCountCB(GSingletonMono<SAPlayManager>.Inst.deathTimeCount);
	}

	/////////////////////////////////////////////////////////////////////////////////////
	// method 
	/////////////////////////////////////////////////////////////////////////////////////

	public void SetCloseDoorData(int closeRoomTimestamp, int roomIndex, int doorIndex)
	{
		// 문 닫힘 예약되있으면 대기타지말고 예약 갱신시 즉시 업데이트시킨다.
		if(selectRoomIndex != -1 && selectDoorIndex != -1) {
			// When a close is already pending, Update runs first so a due notice or close is
			// handled before the pending data is replaced.
			Update();
		}
		this.closeRoomTimestamp = closeRoomTimestamp;
		this.selectRoomIndex = roomIndex;
		this.selectDoorIndex = doorIndex;
		// Both indices must be valid to select a door; any -1 clears the selection.
		if(roomIndex != -1 && doorIndex != -1) {
			m_stSelectRoom = m_room[roomIndex];
			m_stSelectDoor = m_room[roomIndex].door[doorIndex];
		}
		else {
			m_stSelectDoor = null;
			m_stSelectRoom = null;
		}
	}

	public GameObject SetCloseDoor(int roomIndex, int doorIndex)
	{
		// Before Init, the close is reserved and replayed later; no door state changes yet.
		if(null == m_roomObject[roomIndex]) {
			List<int> listDoorIndex = null;
			if(false == m_hashCloseDoorReserve.TryGetValue(roomIndex, out listDoorIndex)) {
				listDoorIndex = new List<int>();
				m_hashCloseDoorReserve.Add(roomIndex, listDoorIndex);
			}
			listDoorIndex.Add(doorIndex);

			return null;
		}

		// A direction with no door visual (a grid edge) leaves the state untouched and returns
		// null.
		if(null == m_roomObject[roomIndex].goDoor[doorIndex]) return null;

		GameObject goRoom = m_roomObject[roomIndex].goRoom;
		GameObject goDoor = m_roomObject[roomIndex].goDoor[doorIndex];
		// Showing the door object is the visual for a closed door; the returned room object lets
		// the caller act on that room.
		goDoor.SetActive(true);
		m_room[roomIndex].door[doorIndex].isOpen = false;
		return goRoom;
	}

	/// <summary>
	/// Closes every open door of the room at once, firing the close callback and updating the
	/// last-closed record for each.
	/// </summary>
	public void SetCloseRoom(int roomIndex)
	{
		for(int i = 0 ; i < m_room[roomIndex].door.Length ; ++i) {
			if(null == m_room[roomIndex].door[i]) continue;
			if(true == m_room[roomIndex].door[i].isOpen) {
				SetCloseDoor(roomIndex, i);
				if(null != callbackCloseDoor) callbackCloseDoor(roomIndex, i, m_room[roomIndex].allCloseDoor);

				lastRoomIndex = roomIndex;
				lastDoorIndex = i;
				lastCloseTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			}
		}
		// If this room had the due notice, the pending close time becomes now, which also moves
		// the notice time back by 10000 ms.
		if(noticeRoomIndex == roomIndex) {
			closeRoomTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		}
	}

	/// <summary>
	/// Selects the room's first open door in Left, Right, Top, Bottom order, with the close set
	/// 10000 ms from now; the notice time therefore equals now. A room with no open door leaves the
	/// selection unchanged.
	/// </summary>
	public void SetCloseRoomNotice(int roomIndex)
	{
		for(int i = 0 ; i < m_room[roomIndex].door.Length ; ++i) {
			if(null == m_room[roomIndex].door[i]) continue;
			if(true == m_room[roomIndex].door[i].isOpen) {
				m_stSelectDoor = m_room[roomIndex].door[i];
				m_stSelectRoom = m_room[roomIndex];
				selectDoorIndex = i;
				closeRoomTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + 10000; // 갇히는 시간은 동일함(10초)
				selectRoomIndex = m_stSelectRoom.index;
				break;
			}
		}
	}

	public void GetRoomRandomPos(int roomIndex, out Vector3 pos, out Quaternion rot)
	{
		m_listRoomRandomPosTable.Clear();
		// Leaves out the spawn point used by this room's item box, then picks among the rest with
		// the current Random state, which is not reseeded here.
		for(int i = 0 ; i < respawnNone.index[roomIndex].tmPos.Length ; ++i) {
			if(i == GSingletonMono<SAPlayManager>.Inst.map.itemBox[roomIndex].posIndex) continue;
			m_listRoomRandomPosTable.Add(i);
		}
		int random = UnityEngine.Random.Range(0, m_listRoomRandomPosTable.Count);
		Transform tm = respawnNone.index[roomIndex].tmPos[m_listRoomRandomPosTable[random]];
		pos = tm.position;
		rot = tm.rotation;
	}

	public bool IsInCloseRoom(Vector3 pos)
	{
		// 마스크는 1 << layer Number
			RaycastHit hitInfo;
			// Casts down from one unit above pos onto the Room layer; true only when the floor hit
			// belongs to the room selected for closing, not to a room that is already sealed.
			if(null != m_stSelectRoom && Physics.Raycast(pos + Vector3.up, Vector3.down, out hitInfo, float.PositiveInfinity, m_nLayerRoom)) {
				int roomIndex = m_stSelectRoom.x + m_stSelectRoom.y * 3;
				if(null != m_roomObject[roomIndex] && m_roomObject[roomIndex].goRoom == hitInfo.collider.gameObject) {
					return true;
				}
			}
		return false;
	}

	public S_RoomObject GetRoomObject(Vector3 pos)
	{
		// 마스크는 1 << layer Number
			RaycastHit hitInfo;
			if(Physics.Raycast(pos + Vector3.up, Vector3.down, out hitInfo, float.PositiveInfinity, m_nLayerRoom)) {
				int index = -1;
				// A collider named "x_y..." maps to x + y * 3, e.g. "2_1" gives 5; the result is
				// cached for later hits.
				if(false == m_hashColRoom.TryGetValue(hitInfo.collider, out index)) {
					string[] split = hitInfo.collider.gameObject.name.Split(new char[] { '_' });
					int x = GValueParse.IntParse(split[0]);
					int y = GValueParse.IntParse(split[1]);
					index = x + y * 3;
					m_hashColRoom.Add(hitInfo.collider, index);
				}	
				return m_roomObject[index];
			}
		return null;
	}

	/// <summary>
	/// Same lookup as GetRoomObject but returns the index; -1 when nothing on the Room layer lies
	/// below pos.
	/// </summary>
	public int GetRoomIndex(Vector3 pos)
	{
		// 마스크는 1 << layer Number
		RaycastHit hitInfo;
		if(Physics.Raycast(pos + Vector3.up, Vector3.down, out hitInfo, float.PositiveInfinity, m_nLayerRoom)) {
			int index = -1;
			if(false == m_hashColRoom.TryGetValue(hitInfo.collider, out index)) {
				string[] split = hitInfo.collider.gameObject.name.Split(new char[] { '_' });
				int x = GValueParse.IntParse(split[0]);
				int y = GValueParse.IntParse(split[1]);
				index = x + y * 3;
				m_hashColRoom.Add(hitInfo.collider, index);
			}	
			return index;
		}
		return -1;
	}

	/// <summary>
	/// Once all six rooms are sealed, returns the neighbour on the other side of the last closed
	/// door, e.g. last room 4 (1, 1) closed on Top gives (1, 0), index 1; otherwise -1.
	/// </summary>
	public int GetAllCloseLastRoomIndex()
	{
		int roomIndex = -1;
		if(m_room.Length == closeRoomCount) {
			int x = lastRoomIndex % 3;
			int y = lastRoomIndex / 3;
			switch((E_DIR)lastDoorIndex) {
				case E_DIR.Left : x --; break;	
				case E_DIR.Right : x ++; break;	
				case E_DIR.Top : y --; break;	
				case E_DIR.Bottom : y ++; break;	
			}
			roomIndex = x + y * 3;
		}
		return roomIndex;
	}

	/// <summary>
	/// Reopens the last closed door for both rooms sharing it and hides its visual; nothing happens
	/// until a door has been recorded.
	/// </summary>
	public void RestoreRoom()
	{
		if(-1 == this.lastRoomIndex || -1 == this.lastDoorIndex) return;

		// RestoreRoom does not clear lastRoomIndex or lastDoorIndex.
		m_room[lastRoomIndex].door[lastDoorIndex].isOpen = true;
		if(null != m_roomObject[lastRoomIndex]) {
			m_roomObject[lastRoomIndex].goDoor[lastDoorIndex].SetActive(false);
		}

		if(null != callbackOpenDoor) callbackOpenDoor(lastRoomIndex, lastDoorIndex);
	}

	/// <summary>
	/// Snapshots the timers, the selection, the last-closed record and each room's door flags into
	/// a dictionary keyed by room index 0 to 5.
	/// </summary>
	public SAData.S_Blackout GetData()
	{
		SAData.S_Blackout data = new SAData.S_Blackout();
		data.closeTimestamp = closeRoomTimestamp;
		data.damageDebuffTimestamp = this.damageDebuffTimestamp;
		data.selectRoomIndex = this.selectRoomIndex;
		data.selectDoorIndex = this.selectDoorIndex;
		data.hashBlackoutRoom = new Dictionary<int, SAData.S_BlackoutRoom>();
		data.lastRoomIndex = this.lastRoomIndex;
		data.lastDoorIndex = this.lastDoorIndex;
		data.lastCloseTimestamp = this.lastCloseTimestamp;
		for(int i = 0 ; i < m_room.Length ; ++i) {
			SAData.S_BlackoutRoom room = new SAData.S_BlackoutRoom();
			room.isDoorOpen = new bool[4];
			for(int j = 0 ; j < m_room[i].door.Length ; ++j) {
				room.closeRoomTimestamp = m_room[i].closeRoomTimestamp;
				// Missing edge doors are written as open so SetData never tries to close them.
				if(null == m_room[i].door[j]) {
					room.isDoorOpen[j] = true;
				}
				else {
					room.isDoorOpen[j] = m_room[i].door[j].isOpen;
				}
			}
			data.hashBlackoutRoom.Add(i, room);
		}
		return data;
	}

	/// <summary>
	/// Restores each sealed time and re-closes each door marked closed, which is reserved if Init
	/// has not run. The pending selection is applied last, through SetCloseDoorData.
	/// </summary>
	public void SetData(SAData.S_Blackout data)
	{
		this.damageDebuffTimestamp = data.damageDebuffTimestamp;
		this.lastRoomIndex = data.lastRoomIndex;
		this.lastDoorIndex = data.lastDoorIndex;
		this.lastCloseTimestamp = data.lastCloseTimestamp;
		foreach(KeyValuePair<int, SAData.S_BlackoutRoom> pair in data.hashBlackoutRoom) {
			this.m_room[pair.Key].closeRoomTimestamp = pair.Value.closeRoomTimestamp;
			for(int i = 0 ; i < pair.Value.isDoorOpen.Length ; ++i) {
				if(true == pair.Value.isDoorOpen[i])continue;
				SetCloseDoor(pair.Key, i);
			}
		}
		SetCloseDoorData(data.closeTimestamp, data.selectRoomIndex, data.selectDoorIndex);
	}

	/////////////////////////////////////////////////////////////////////////////////////
	// private method 
	/////////////////////////////////////////////////////////////////////////////////////

	private S_Door _GetSelCloseDoor()
	{
		// Finds the smallest nonzero open-door count and picks a random room among those with
		// exactly that count, so rooms nearest to sealing close first. E.g. counts {0,2,1,1,2,0}
		// give min 1 and candidates 2 and 3.
		int min = int.MaxValue;

		m_listCloseDoor.Clear();
		for(int i = 0 ; i < m_room.Length ; ++i) {
			if(0 == m_room[i].openDoorCount) continue;
			if(min > m_room[i].openDoorCount) min = m_room[i].openDoorCount;
		}
		for(int i = 0 ; i < m_room.Length ; ++i) {
			if(m_room[i].openDoorCount == min)
				m_listCloseDoor.Add(m_room[i]);
		}

		// If every room has 0 open doors, min stays int.MaxValue, no room matches, and null means
		// everything is closed.
		if(0 == m_listCloseDoor.Count) return null;

		int random = UnityEngine.Random.Range(0, m_listCloseDoor.Count);
		m_stSelectRoom = m_listCloseDoor[random];
		// Sets m_stSelectRoom and that room's dirRandom as side effects; Update reads both.
		return m_stSelectRoom.randomOpenDoor;
	}

	public void CheckCloseRoomCloseDoor(Vector3 pos)
	{
		// 나는 방에 갇히지 않았을 때
		int roomIndex = GetRoomIndex(pos);
		// Runs when pos is outside every room or inside a sealed room. With every room sealed, the
		// report is sent only from the last closed room.
		if(0 > roomIndex || m_room.Length <= roomIndex || m_room[roomIndex].allCloseDoor) {
			if(closeRoomCount == m_room.Length && this.lastRoomIndex != roomIndex) {
				return;
			}
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCloseRoomPlayer(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, lastCloseTimestamp);
		}
	}

	/// <summary>
	/// Opens the minimap character display for 5 seconds and redistributes weapon items based on
	/// which rooms remain open.
	/// </summary>
	private void _CloseDoor(S_Room roomClose)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showCharTime = 5f;

		// 다닫힘 아이템 뿌림
		m_listRespawnWeaponItem.Clear();
		int closeCount = 0;
		for(int i = 0 ; i < m_room.Length ; ++i) {
			SAObjectWeaponItem GWeaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.Find(i);
			// The closing room counts as sealed if this door is its last open one (openDoorCount -
			// 1 <= 0), since the door is not marked closed yet; sealed rooms lose their weapon
			// item.
			if((roomClose == m_room[i] && 0 >= roomClose.openDoorCount - 1) || m_room[i].allCloseDoor) {
				closeCount ++;
				GSingletonMono<SAPlayManager>.Inst.weaponItem.Remove(GWeaponItem);
			}
			else if(null == GWeaponItem && true == GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnWeaponItem) {
				m_listRespawnWeaponItem.Add(i);
			}
		}

		int respawnWeaponItemCount = m_listRespawnWeaponItem.Count;
		if(0 < respawnWeaponItemCount) {
			// Rounds count times the table rate to the nearest integer, e.g. 4 candidates with a
			// rate of 0.5 give (int)(2.0 + 0.5) = 2; the table is indexed by the candidate count,
			// up to 6.
			int createWeaponItem = (int)(respawnWeaponItemCount * SAConfig.BLACK_OUT_WEAPON_ITEM_DROP_RATE[respawnWeaponItemCount] + 0.5f);
			for(int i = 0 ; i < createWeaponItem ; ++i) {
				// Each item gets its own seed derived from the close time, and the chosen room is
				// removed so no room receives two items.
				UnityEngine.Random.InitState(closeRoomTimestamp + i	* 2);
				int random = UnityEngine.Random.Range(0, m_listRespawnWeaponItem.Count);
				int csvRespawnWeaponItemIndex = -1;
				int respawnWeaponItemIndex = m_listRespawnWeaponItem[random];
				Vector3 posWeaponItem = GetWeaponRespawnPos(closeRoomTimestamp + i * 2 + 1, respawnWeaponItemIndex, out csvRespawnWeaponItemIndex);
				GSingletonMono<SAPlayManager>.Inst.weaponItem.Add(respawnWeaponItemIndex, posWeaponItem, posWeaponItem, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, csvRespawnWeaponItemIndex);
				m_listRespawnWeaponItem.RemoveAt(random);
			}
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().SetMessage(Localization.Get("TEXT_INGAME_SPECIAL_ITEM_MODE"), Color.red);
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////
	// static method 
	/////////////////////////////////////////////////////////////////////////////////////

	public static void SetRoomHideObject(SAObject obj)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map) return;
		SetRoomHideObject((GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomObject(obj.tmCache.position), obj);	
	}

	// map 정보를 사용하지 않고도 적용시키게 외부에서 쓰일수있게 함수 뺌
	public static void SetRoomHideObject(SAMapBlackout.S_RoomObject roomObject, SAObject obj)
	{
		// Nothing changes when pos is outside every room, and a room's own overlay is never
		// marked.
		if(null == roomObject) return;
		if(roomObject.objHide == obj) return;

		// An object counts as hidden when its room's overlay is fading toward, or sits at, full
		// opacity.
		if(null != roomObject && Mathf.Approximately(roomObject.objHide.alphaTarget, 1f)) {
			obj.roomHide = true;
		}
		else {
			obj.roomHide = false;
		}
	}

}
