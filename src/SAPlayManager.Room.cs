/*
 * Keeps a running match in step across clients by turning the local match into an SAData.S_Room
 * snapshot and applying a received one. GPhotonManager asks for the snapshot through
 * OnRoomDataReqCB and delivers one through OnRoomDataCB. _MakeRoom copies counters, players,
 * pooled objects and map objects into fresh collections, and _ApplyRoom writes them back through
 * each object's SetData or AddDataList. OnMatching polls every 0.1 s, refreshing team indexes
 * whenever the member count changes and asking _SendAIPlayer to fill the room once matching is
 * complete. The raise-event and connection callbacks share roomJoinBeginTime,
 * matchSettingEnterTime and the m_IsSendAIPlayer flag with that loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;

/// <summary>
/// Room sync: the S_Room snapshot handed to players who join or rejoin a running match (and kept in
/// the room properties), the room's raise events, the AI players sent by the master client, and
/// GPhotonManager's player-connected and master-switched callbacks.
/// </summary>
public partial class SAPlayManager
{
	// Raise event codes of the room (with IDEvent.E_TYPE.UpdateLevel).
	public const byte		EVENT_ROOM_JOIN_BEGIN_TIME		= 1;	// server time the room's matching began
	public const byte		EVENT_MATCH_SETTING_ENTER_TIME	= 2;	// server time the setting room opens

	/// <summary>
	/// Set once this client has sent the AI players. It is cleared only on a master switch when no
	/// AI players have arrived, so each client sends them at most once per master.
	/// </summary>
	private bool			m_IsSendAIPlayer;
	/// <summary>
	/// Last member count OnMatching saw; -1 outside a room. A count is never negative, so the first
	/// poll inside a room always differs and runs UpdateTeamIndex.
	/// </summary>
	private int				m_nRoomPlayerCount = -1;
	/// <summary>
	/// A snapshot that arrived before m_IsInit was set. A later snapshot replaces an earlier
	/// pending one, so only the newest is kept.
	/// </summary>
	private SAData.S_Room	m_pendingRoom;

	/// <summary>
	/// The two room-data callbacks are set on the GPhotonManager type and the rest on its instance.
	/// Each assignment replaces whatever handler was there before.
	/// </summary>
	private void _SetPhotonCallback()
	{
		GPhotonManager.callbackRPCRoomDataReq = OnRoomDataReqCB;
		GPhotonManager.callbackRPCRoomData = OnRoomDataCB;

		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		photon.callbackRaiseEvent = OnRaiseEventCB;
		photon.callbackPlayerConnected = OnPlayerConnectedCB;
		photon.callbackMasterClientSwitched = OnMasterClientSwitchedCB;
	}

	/// <summary>
	/// Runs all along, the play manager enabled or not: while a room is matching, teams follow the
	/// members, and once the matching time is over the master client fills the free places with
	/// AI players.
	/// </summary>
	IEnumerator OnMatching()
	{
		// One WaitForSeconds is reused for every pass, so the endless loop does not allocate a new
		// one every 0.1 s.
		WaitForSeconds delay = new WaitForSeconds(0.1f);

		while (true)
		{
			if (GSingletonPun<GPhotonManager>.IsValid())
			{
				GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
				// Team work runs only inside a room whose roomUpdateTimestamp is still 0 and whose
				// matching start time has arrived through EVENT_ROOM_JOIN_BEGIN_TIME.
				if (photon.inRoom && 0 == photon.roomUpdateTimestamp && 0 != roomJoinBeginTime)
				{
					int count = photon.roomPlayerList.Length;
					// For example, a third member joining moves the count from 2 to 3, and
					// UpdateTeamIndex runs once on that poll, not on every poll.
					if (count != m_nRoomPlayerCount)
					{
						m_nRoomPlayerCount = count;
						UpdateTeamIndex();
					}

					// This runs on every 0.1 s pass once matching is complete. _SendAIPlayer's own
					// flag keeps the send to a single time.
					if (matchingComlete)
						_SendAIPlayer();
				}
				else if (false == photon.inRoom)
				{
					// Outside a room the count resets to -1, so a new room with the same member
					// count still gets its teams computed.
					m_nRoomPlayerCount = -1;
				}
			}

			yield return delay;
		}
	}

	/// <summary>
	/// The master client asks every client (buffered, so later joiners get it too) to add the AI
	/// players that fill the map's free places.
	/// </summary>
	private void _SendAIPlayer()
	{
		if (m_IsSendAIPlayer)
			return;

		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		// Only the master client sends, and only on maps whose maxUser is above 1. Returning here
		// leaves the flag unset, so a later poll tries again.
		if (false == photon.inRoom || false == photon.isMasterClient || 1 >= csvMap.maxUser.value)
			return;

		// The send goes through the local player's SAObjectSync. If that object is missing or of
		// another type, the flag stays false and a later poll retries.
		SAObjectSync objSync = photon.objMyPlayer as SAObjectSync;
		if (null == objSync)
			return;

		// Team indexes are refreshed just before the send, and the flag is set only after
		// SendAIPlayer has been called.
		UpdateTeamIndex();
		objSync.SendAIPlayer();
		m_IsSendAIPlayer = true;
	}

	//------------------------------------------------------------------------------
	// 콜백
	//------------------------------------------------------------------------------
	void OnRaiseEventCB(byte eventCode, string data)
	{
		// Codes 1 and 2 carry an integer server time as text, parsed by GValueParse.IntParse. The
		// UpdateLevel code carries no data that is used here.
		switch (eventCode)
		{
			case EVENT_ROOM_JOIN_BEGIN_TIME:
				// The first one to arrive counts (it is also the one cached in the room).
				if (0 == roomJoinBeginTime)
				{
					roomJoinBeginTime = GValueParse.IntParse(data);
					UpdateTeamIndex();
				}
				break;

			case EVENT_MATCH_SETTING_ENTER_TIME:
				// As with the join time, only the first value counts. This event also tries
				// _SendAIPlayer, which still does nothing unless this client is the master.
				if (0 == matchSettingEnterTime)
				{
					matchSettingEnterTime = GValueParse.IntParse(data);
					UpdateTeamIndex();
					_SendAIPlayer();
				}
				break;

			case (byte)IDEvent.E_TYPE.UpdateLevel:
				// AI levels are updated only when AI players exist and have not been updated yet.
				if (0 < m_aiPlayer.hashPlayer.Count && false == m_aiPlayer.isUpdateLevel)
					m_aiPlayer.UpdateLevel();
				break;
		}
	}

	void OnPlayerConnectedCB(bool connected, PhotonPlayer player)
	{
		if (null == player)
			return;

		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		// Once roomUpdateTimestamp is set, joins and leaves change nothing here.
		if (0 != photon.roomUpdateTimestamp)
			return;

		// Before the match starts a member who leaves gives the place back; during the match the
		// character stays (the AI drives it).
		if (connected)
		{
			// A member who joins before the matching start time has arrived gets a team when
			// EVENT_ROOM_JOIN_BEGIN_TIME triggers UpdateTeamIndex.
			if (0 != roomJoinBeginTime)
				UpdateTeamIndex();
		}
		else
		{
			// The team entry is always removed. The player object and its info are removed only
			// while the play manager is not initialised.
			m_hashTeam.Remove(player.ID);
			if (false == m_IsInit)
			{
				RemoveObjectPlayer(player.ID);
				m_hashPlayerInfo.Remove(player.ID);
			}
		}
	}

	void OnMasterClientSwitchedCB(PhotonPlayer newMasterClient)
	{
		// A new master that has not seen the AI players arrive sends them again.
		if (0 == m_aiPlayer.hashPlayer.Count)
			m_IsSendAIPlayer = false;
	}

	/// <summary>
	/// The room's state as bytes, or null before the match has players.
	/// </summary>
	byte[] OnRoomDataReqCB()
	{
		// A serialisation failure is logged and returns null, so no exception reaches the Photon
		// callback and no data is sent.
		if (0 == m_hashPlayer.Count)
			return null;

		try
		{
			return ZeroFormatterSerializer.Serialize(_MakeRoom());
		}
		catch (System.Exception e)
		{
			Debug.LogErrorFormat("SAPlayManager room data: {0}", e);
			return null;
		}
	}

	/// <summary>
	/// Takes the room's state from another client (or the room properties). Before the map's scene
	/// has started it is kept and applied by Init.
	/// </summary>
	void OnRoomDataCB(byte[] data)
	{
		// Null or empty data is ignored. A payload that fails to deserialise is logged and
		// dropped, leaving the current state untouched.
		if (null == data || 0 == data.Length)
			return;

		SAData.S_Room room = null;
		try
		{
			room = ZeroFormatterSerializer.Deserialize<SAData.S_Room>(data);
		}
		catch (System.Exception e)
		{
			Debug.LogErrorFormat("SAPlayManager room data: {0}", e);
			return;
		}

		if (null == room)
			return;

		if (false == m_IsInit)
		{
			m_pendingRoom = room;
			return;
		}

		_ApplyRoom(room);
	}

	//------------------------------------------------------------------------------
	// S_Room
	//------------------------------------------------------------------------------
	private SAData.S_Room _MakeRoom()
	{
		// Every dictionary is a new copy, so later changes to the live counters cannot alter the
		// snapshot while it is being serialised.
		SAData.S_Room room = new SAData.S_Room();

		room.monsterAllocIndex = m_monster.allocIndex;
		room.summonAllocIndex = m_summon.allocIndex;
		room.bulletAllocIndex = m_bullet.allocIndex;
		room.redScore = m_cvRedScore.value;
		room.blueScore = m_cvBlueScore.value;

		room.hashKillCount = new Dictionary<int, int>(m_hashKillCount);
		room.hashDeathCount = new Dictionary<int, int>(m_hashDeathCount);
		room.hashRepairCount = new Dictionary<int, int>(m_hashRepairCount);
		room.hashLikeInputCount = new Dictionary<int, int>(m_hashLikeInputCount);
		room.hashDestroyItemBoxCount = new Dictionary<int, int>(m_hashDestroyItemBoxCount);
		room.hashDestroyAntennaCount = new Dictionary<int, int>(m_hashDestroyAntennaCount);
		room.hashDestroyDefenceCount = new Dictionary<int, int>(m_hashDestroyDefenceCount);
		room.hashUseRocketCount = new Dictionary<int, int>(m_hashUseRocketCount);
		// _CopyHash copies the inner dictionaries too, because a shallow copy would still share
		// them with the live per-skill counts.
		room.hashUseCharSkill = _CopyHash(m_hashUseCharSkill);
		room.hashUseWeaponSkill = _CopyHash(m_hashUseWeaponSkill);

		room.hashPlayer = new Dictionary<int, SAData.S_Player>();
		foreach (var pair in m_hashPlayer)
		{
			// Null player entries are skipped, so the snapshot can hold fewer keys than
			// m_hashPlayer.
			if (null != pair.Value)
				room.hashPlayer.Add(pair.Key, _GetPlayerData(pair.Value));
		}

		room.hashMonster = m_monster.GetDataList();
		room.hashSummon = m_summon.GetDataList();
		room.hashLike = m_like.GetDataList();
		room.hashWeaponItem = m_weaponItem.GetDataList();
		room.hashBullet = m_bullet.GetDataList();

		// The map-object dictionaries are always created, even on maps without such objects, so
		// the snapshot carries empty collections rather than nulls.
		room.hashItemBox = new Dictionary<int, SAData.S_ItemBox>();
		room.hashDefence = new Dictionary<int, SAData.S_Defence>();
		room.hashAntenna = new Dictionary<PunTeams.Team, SAData.S_Antenna>();
		room.hashHealItem = new Dictionary<int, SAData.S_HealItem>();
		room.hashRocketRed = new Dictionary<int, SAData.S_Rocket>();
		room.hashRocketBlue = new Dictionary<int, SAData.S_Rocket>();

		if (null != m_map)
		{
			if (null != m_map.hashItemBox)
			{
				foreach (var pair in m_map.hashItemBox)
				{
					if (null != pair.Value)
						room.hashItemBox.Add(pair.Key, pair.Value.GetData());
				}
			}

			SAMapAntenna mapAntenna = m_map as SAMapAntenna;
			if (null != mapAntenna)
			{
				if (null != mapAntenna.likeBox)
					room.likeBoxNextTimestamp = mapAntenna.likeBox.nextTimestamp;

				if (null != mapAntenna.hashDefence)
				{
					foreach (var pair in mapAntenna.hashDefence)
					{
						if (null != pair.Value)
							room.hashDefence[pair.Key] = pair.Value.GetData();
					}
				}

				if (null != mapAntenna.hashAntenna)
				{
					foreach (var pair in mapAntenna.hashAntenna)
					{
						if (null == pair.Value)
							continue;
						SAData.S_Antenna data = pair.Value.GetData();
						// Antennas are keyed by the team in their own data, not by the source key.
						// If two share a team, the last one wins.
						room.hashAntenna[data.team] = data;
					}
				}

				if (null != mapAntenna.healBox)
				{
					for (int i = 0; i < mapAntenna.healBox.Length; ++i)
					{
						// Heal items are keyed by their array index and null slots are skipped.
						// For example, a healBox array [a, null, c] gives keys 0 and 2.
						if (null != mapAntenna.healBox[i])
							room.hashHealItem[i] = mapAntenna.healBox[i].GetData();
					}
				}

				_GetRocketData(mapAntenna.rocketRed, room.hashRocketRed);
				_GetRocketData(mapAntenna.rocketBlue, room.hashRocketBlue);
			}

			SAMapBlackout mapBlackout = m_map as SAMapBlackout;
			if (null != mapBlackout)
			{
				room.blackout = mapBlackout.GetData();
				// The death times are copied into the blackout data, because GetData fills only
				// the map's own part.
				room.blackout.listDeathTime = new List<SAData.S_DeathTime>(m_listDeathTime);
			}
		}

		return room;
	}

	private static void _GetRocketData(SAMapObjectRocket[] arrRocket, Dictionary<int, SAData.S_Rocket> hash)
	{
		if (null == arrRocket)
			return;

		for (int i = 0; i < arrRocket.Length; ++i)
		{
			if (null != arrRocket[i])
				hash[arrRocket[i].index] = arrRocket[i].GetData();
		}
	}

	private SAData.S_Player _GetPlayerData(SAObjectPlayer obj)
	{
		SAData.S_Player data = new SAData.S_Player();

		// Position and rotation come from objSync when the player has one, otherwise from its
		// cached transform.
		Vector3 pos = (null != obj.objSync) ? obj.objSync.position : obj.tmCache.position;
		Quaternion rot = (null != obj.objSync) ? obj.objSync.rotation : obj.tmCache.rotation;

		data.pos = SAData.S_Vector3.Set(pos);
		data.rot = SAData.S_Quaternion.Set(rot);
		data.hp = obj.hp;
		data.mp = obj.skillSlot.mp;
		data.mpUseTimestamp = obj.skillSlot.useTimestamp;
		data.sp = obj.skillSlot.sp;
		data.moveSpeed = obj.movementSpeed;
		// The rotation speed sent is the character's table value, while the move speed is the
		// player's current movementSpeed.
		data.rotateSpeed = obj.csvChar.rotationSpeed.value;
		data.respawnTimestamp = obj.respawnTimestamp;
		data.listBuff = obj.buff.GetDataList();
		data.likePoint = obj.likePoint;
		data.repairItemID = obj.repairItemID;
		data.weaponID = obj.csvWeapon.id.value;
		data.weaponLevel = obj.csvWeaponLevel.level.value;
		data.weaponChangeID = obj.weaponChangeID;
		data.weaponChangeLevel = obj.weaponChangeLevel;
		data.weaponChangeEndTime = obj.weaponChangeEndTime;
		data.weaponChangeSeed = obj.weaponChangeSeed;
		data.enableWeaponChange = obj.enableWeaponChange;
		data.charSkillChargeTime = obj.charSkillChargeTime;
		data.getWeaponChangeItemCount = obj.getWeaponChangeItemCount;
		data.listGetRandomItem = obj.GetDataListGetRandomItem();
		data.targetBeginPos = SAData.S_Vector3.Set(obj.targetBeginPos);
		data.targetEndPos = SAData.S_Vector3.Set(obj.targetEndPos);
		data.targetTime = obj.targetTime;
		data.targetDuration = obj.targetDuration;
		data.targetMaxHeight = obj.targetMaxHeight;
		data.targetPriority = obj.targetPriority;
		data.isTargetPos = obj.isTargetPos;

		return data;
	}

	private void _ApplyRoom(SAData.S_Room room)
	{
		// With no players yet, all players are added and activated first so that FindObjectPlayer
		// below can find them.
		if (0 == m_hashPlayer.Count)
		{
			_AddAllPlayer();
			ActivePlayer();
		}

		m_monster.allocIndex = room.monsterAllocIndex;
		m_summon.allocIndex = room.summonAllocIndex;
		m_bullet.allocIndex = room.bulletAllocIndex;
		m_cvRedScore.value = room.redScore;
		m_cvBlueScore.value = room.blueScore;

		// Each _SetHash clears its destination first. A counter dictionary that is missing from
		// the snapshot therefore leaves the local one empty.
		_SetHash(room.hashKillCount, m_hashKillCount);
		_SetHash(room.hashDeathCount, m_hashDeathCount);
		_SetHash(room.hashRepairCount, m_hashRepairCount);
		_SetHash(room.hashLikeInputCount, m_hashLikeInputCount);
		_SetHash(room.hashDestroyItemBoxCount, m_hashDestroyItemBoxCount);
		_SetHash(room.hashDestroyAntennaCount, m_hashDestroyAntennaCount);
		_SetHash(room.hashDestroyDefenceCount, m_hashDestroyDefenceCount);
		_SetHash(room.hashUseRocketCount, m_hashUseRocketCount);
		_SetHash(room.hashUseCharSkill, m_hashUseCharSkill);
		_SetHash(room.hashUseWeaponSkill, m_hashUseWeaponSkill);

		if (null != room.hashPlayer)
		{
			foreach (var pair in room.hashPlayer)
			{
				// A player in the snapshot with no local object is skipped.
				SAObjectPlayer obj = FindObjectPlayer(pair.Key);
				if (null != obj && null != pair.Value)
					_SetPlayerData(obj, pair.Value);
			}
		}

		m_monster.AddDataList(room.hashMonster);
		m_summon.AddDataList(room.hashSummon);
		m_like.AddDataList(room.hashLike);
		m_weaponItem.AddDataList(room.hashWeaponItem);
		m_bullet.AddDataList(room.hashBullet);

		if (null != m_map)
		{
			if (null != room.hashItemBox)
			{
				foreach (var pair in room.hashItemBox)
				{
					SAMapObjectItemBox itemBox = m_map.FindItemBox(pair.Key);
					if (null != itemBox && null != pair.Value)
						itemBox.SetData(pair.Value);
				}
			}

			SAMapAntenna mapAntenna = m_map as SAMapAntenna;
			if (null != mapAntenna)
			{
				if (null != mapAntenna.likeBox)
					mapAntenna.likeBox.nextTimestamp = room.likeBoxNextTimestamp;

				if (null != room.hashDefence)
				{
					foreach (var pair in room.hashDefence)
					{
						SAMapObjectDefence defence = mapAntenna.FindDefence(pair.Key);
						if (null != defence && null != pair.Value)
							defence.SetData(pair.Value);
					}
				}

				if (null != room.hashAntenna)
				{
					foreach (var pair in room.hashAntenna)
					{
						// Only the red and blue keys map to an antenna; any other team resolves to
						// null and is skipped.
						SAMapObjectAntenna antenna = (PunTeams.Team.red == pair.Key) ? mapAntenna.antennaRed : (PunTeams.Team.blue == pair.Key) ? mapAntenna.antennaBlue : null;
						if (null != antenna && null != pair.Value)
							antenna.Add(pair.Value.createTimestamp, pair.Value.destroyTimestamp, pair.Value.updateTimestamp, pair.Value.repairTimestamp, pair.Value.hp);
					}
				}

				if (null != room.hashHealItem && null != mapAntenna.healBox)
				{
					foreach (var pair in room.hashHealItem)
					{
						// Only keys that index a non-null heal box are applied. For example, with
						// 2 boxes, keys 0 and 1 are used and 2 or -1 are skipped.
						if (0 > pair.Key || mapAntenna.healBox.Length <= pair.Key || null == mapAntenna.healBox[pair.Key] || null == pair.Value)
							continue;
						mapAntenna.healBox[pair.Key].createItemTimestamp = pair.Value.createItemTimestamp;
						mapAntenna.healBox[pair.Key].itemID = pair.Value.itemID;
					}
				}

				_SetRocketData(mapAntenna, PunTeams.Team.red, mapAntenna.rocketRed, room.hashRocketRed);
				_SetRocketData(mapAntenna, PunTeams.Team.blue, mapAntenna.rocketBlue, room.hashRocketBlue);
			}

			SAMapBlackout mapBlackout = m_map as SAMapBlackout;
			if (null != mapBlackout && null != room.blackout)
			{
				// The blackout rooms and the death list are applied separately. _UpdateDeathRank
				// recomputes ranks from the replaced list.
				if (null != room.blackout.hashBlackoutRoom)
					mapBlackout.SetData(room.blackout);

				if (null != room.blackout.listDeathTime)
				{
					m_listDeathTime.Clear();
					m_listDeathTime.AddRange(room.blackout.listDeathTime);
					_UpdateDeathRank();
				}
			}
		}

		// The score UI is refreshed last, after both scores and every counter have been set.
		_UpdateScoreUI();
	}

	private static void _SetRocketData(SAMapAntenna mapAntenna, PunTeams.Team team, SAMapObjectRocket[] arrRocket, Dictionary<int, SAData.S_Rocket> hash)
	{
		if (null == hash || null == arrRocket)
			return;

		foreach (var pair in hash)
		{
			// Rocket keys are 1-based. For example, with 3 rockets, keys 1 to 3 reach FindRocket
			// while 0 and 4 are skipped.
			if (1 > pair.Key || arrRocket.Length < pair.Key || null == pair.Value)
				continue;

			SAMapObjectRocket rocket = mapAntenna.FindRocket(team, pair.Key);
			if (null != rocket)
				rocket.SetData(pair.Value);
		}
	}

	private void _SetPlayerData(SAObjectPlayer obj, SAData.S_Player data)
	{
		if (null != data.pos)
			_SetPlayerPos(obj, data.pos.value, (null != data.rot) ? data.rot.value : obj.tmCache.rotation);

		// The weapon is reloaded only when the snapshot names one (ID not 0) that differs in ID or
		// level, so an unchanged weapon is not loaded again.
		if (0 != data.weaponID && (obj.csvWeapon.id.value != data.weaponID || obj.csvWeaponLevel.level.value != data.weaponLevel))
			obj.LoadWeapon(data.weaponID, data.weaponLevel);

		obj.hp = data.hp;
		obj.skillSlot.mp = data.mp;
		obj.skillSlot.useTimestamp = data.mpUseTimestamp;
		obj.skillSlot.sp = data.sp;
		obj.respawnTimestamp = data.respawnTimestamp;
		if (null != data.listBuff)
			obj.buff.AddDataList(data.listBuff);
		obj.likePoint = data.likePoint;
		obj.repairItemID = data.repairItemID;
		obj.weaponChangeID = data.weaponChangeID;
		obj.weaponChangeLevel = data.weaponChangeLevel;
		obj.weaponChangeEndTime = data.weaponChangeEndTime;
		obj.weaponChangeSeed = data.weaponChangeSeed;
		obj.enableWeaponChange = data.enableWeaponChange;
		obj.charSkillChargeTime = data.charSkillChargeTime;
		obj.getWeaponChangeItemCount = data.getWeaponChangeItemCount;
		if (null != data.listGetRandomItem)
			obj.SetDataListGetRandomItem(data.listGetRandomItem);

		// A target move is replayed only when flagged with both end points present. It is
		// restarted with the current Photon timestamp together with the saved targetTime.
		if (data.isTargetPos && null != data.targetBeginPos && null != data.targetEndPos)
		{
			obj.SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, data.targetBeginPos.value, data.targetEndPos.value,
				data.targetDuration, data.targetMaxHeight, data.targetPriority, data.targetTime);
		}
	}

	private static Dictionary<int, Dictionary<int, int>> _CopyHash(Dictionary<int, Dictionary<int, int>> hash)
	{
		Dictionary<int, Dictionary<int, int>> copy = new Dictionary<int, Dictionary<int, int>>();
		// A null inner dictionary becomes an empty one, so the copy never holds null values.
		foreach (var pair in hash)
			copy.Add(pair.Key, null != pair.Value ? new Dictionary<int, int>(pair.Value) : new Dictionary<int, int>());
		return copy;
	}

	private static void _SetHash(IDictionary<int, int> src, Dictionary<int, int> dst)
	{
		// Clearing first drops keys that exist locally but not in the source.
		dst.Clear();
		if (null == src)
			return;

		foreach (var pair in src)
			dst[pair.Key] = pair.Value;
	}

	private static void _SetHash(IDictionary<int, Dictionary<int, int>> src, Dictionary<int, Dictionary<int, int>> dst)
	{
		dst.Clear();
		if (null == src)
			return;

		foreach (var pair in src)
			dst[pair.Key] = (null != pair.Value) ? new Dictionary<int, int>(pair.Value) : new Dictionary<int, int>();
	}
}
