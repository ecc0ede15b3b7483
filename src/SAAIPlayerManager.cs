/*
 * Creates and tracks the bot players of a match, giving each a repeatable name, character, costume
 * and weapon, and deriving their levels from the human players in the room. Add fills the roster
 * and builds shuffled character and weapon queues on the first call. UpdateLevel later copies
 * human levels, with bonuses, into m_hashLevel, which GetActionRate and the level getters read.
 * AddObject links a bot's scene object; on each sync the local client writes only the bots that
 * IsObjectOwner assigns to it, and ReadPhotonObject applies the matching updates from others. Most
 * random picks reseed from roomJoinBeginTime, so equal seeds give equal picks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAAIPlayerManager
{
	public class S_Data
	{
		public int index;
		public string nickName;
		public int charID;
		public int weaponID;
		public int costumeID;
		/// <summary>
		/// weaponID stays 0 when team is none, since Add only draws a weapon for a red or blue bot.
		/// </summary>
		public PunTeams.Team team = PunTeams.Team.none;
	}

	public class S_Level
	{
		public int arenaGrade;
		public int userLevel;
		public int charLevel;
		public int weaponLevel;
		/// <summary>
		/// Not folded into arenaGrade; GetActionRate adds it only when picking the arena grade row.
		/// </summary>
		public int incArenaGrade;
	}

	/// <summary>
	/// Orders levels strongest first: higher charLevel, then higher weaponLevel, then higher
	/// userLevel comes earlier, so index 0 of a sorted list is the strongest entry; e.g. char
	/// levels 5 and 7 sort as 7, 5.
	/// </summary>
	public class CompLevel : IComparer<S_Level>
	{
		public int Compare(S_Level lhs, S_Level rhs)
		{
			if(lhs.charLevel < rhs.charLevel)
				return 1;
			else if(lhs.charLevel > rhs.charLevel)
				return -1;

			if(lhs.weaponLevel < rhs.weaponLevel)
				return 1;
			else if(lhs.weaponLevel > rhs.weaponLevel)
				return -1;

			if(lhs.userLevel < rhs.userLevel)
				return 1;
			else if(lhs.userLevel > rhs.userLevel)
				return -1;

			return 0;
		}
	}

	/// <summary>
	/// Scene objects of bots, keyed by bot index; only these are considered for network writes.
	/// </summary>
	Dictionary<int, SAObjectAI> m_hashObject = new Dictionary<int, SAObjectAI>();
    /// <summary>
    /// Sorted cache of room player IDs used by IsObjectOwner, rebuilt whenever its size differs
    /// from the room player list.
    /// </summary>
    List<int> m_listUser = new List<int>();
	/// <summary>
	/// Reused buffer returned by _GetWritePhotonObjectList, so its contents change on every call.
	/// </summary>
	List<int> m_listWriteObject = new List<int>();

	/// <summary>
	/// Bot roster keyed by index, which starts at PhotonNetwork.MAX_VIEW_IDS and grows by one per
	/// Add.
	/// </summary>
	Dictionary<int, S_Data> m_hashPlayer = new Dictionary<int, S_Data>();
	Dictionary<int, S_Level> m_hashLevel = new Dictionary<int, S_Level>();
	/// <summary>
	/// Levels of human players per team, filled and sorted by UpdateLevel; in FreeForAll every
	/// human goes to the blue list.
	/// </summary>
	List<S_Level> m_listRedUserLevel = new List<S_Level>();
	List<S_Level> m_listBlueUserLevel = new List<S_Level>();
	/// <summary>
	/// Bot indices per team, in the order they were added.
	/// </summary>
	List<int> m_listRed = new List<int>();
	List<int> m_listBlue = new List<int>();
	/// <summary>
	/// Rotating queues built by _MakeTable; each draw moves the front item to the back.
	/// </summary>
	GQueue<int> m_queueCharList = new GQueue<int>();
	GQueue<int> m_queueWeaponList = new GQueue<int>();

	public Dictionary<int, S_Data> hashPlayer
	{
		get
		{
			return m_hashPlayer;
		}
	}

	/// <summary>
	/// Scans the whole roster on each read rather than using m_listRed.
	/// </summary>
	public int redCount
	{
		get
		{
			int result = 0;
			var enumerator = m_hashPlayer.GetEnumerator();

			while(enumerator.MoveNext())
			{
				if(enumerator.Current.Value.team == PunTeams.Team.red)
					result ++;
			}

			return result;
		}
	}

	public int blueCount
	{
		get
		{
			int result = 0;
			var enumerator = m_hashPlayer.GetEnumerator();

			while(enumerator.MoveNext())
			{
				if(enumerator.Current.Value.team == PunTeams.Team.blue)
					result ++;
			}

			return result;
		}
	}

	public bool isUpdateLevel
	{
		get
		{
			// True when there are no bots, otherwise only once UpdateLevel has stored at least one
			// bot level.
			return m_hashPlayer.Count > 0 ? 0 < m_hashLevel.Count : true;
		}
	}

	/// <summary>
	/// The draw queues are not cleared here; the next first Add rebuilds them through _MakeTable.
	/// </summary>
	public void Destroy()
	{
		m_hashPlayer.Clear();
		m_hashLevel.Clear();
		m_listBlue.Clear();
		m_listRed.Clear();
		m_hashObject.Clear();
		m_listUser.Clear();
	}

	public void Add(PunTeams.Team team)
	{
		// Indices are sequential from MAX_VIEW_IDS, e.g. the third bot gets MAX_VIEW_IDS + 2; if
		// that key already exists the call adds nothing.
		int index = PhotonNetwork.MAX_VIEW_IDS + m_hashPlayer.Count;

		if(m_hashPlayer.ContainsKey(index))
			return;

		// The first bot triggers the unlock tables so the character and weapon queues are filled
		// before any draw.
		if(m_hashPlayer.Count == 0)
			_MakeTable();

		S_Data data = new S_Data();

		// The seed mixes the room join time with the index, so each bot gets its own but
		// repeatable name and costume.
		int seed = GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + index;

		data.index = index;
		data.nickName = GSingleton<SACSVManager>.Inst.aiPlayerName.GetData(seed);
		data.charID = _GetCharID();
		data.costumeID = _GetCostumeID(data.charID, seed);
		data.team = team;

		if(team != PunTeams.Team.none)
		{
			data.weaponID = _GetWeaponID();

			switch(team)
			{
			case PunTeams.Team.blue:
				m_listBlue.Add(index);
				break;

			case PunTeams.Team.red:
				m_listRed.Add(index);
				break;
			}
		}

		m_hashPlayer.Add(index, data);
		GSingletonMono<SAPlayManager>.Inst.SetTeam(index, team);
	}

	public S_Data Find(int index)
	{
		S_Data result = null;

		if(m_hashPlayer.TryGetValue(index, out result))
			return result;

		return null;
	}

	public void AddObject(int index, SAObjectAI objectAI)
	{
		if(null == objectAI)
			return;

		// The rate is read at registration, so it comes from m_hashLevel only if UpdateLevel
		// already stored a level for this index.
		objectAI.actionRate = GetActionRate(index);
		m_hashObject[index] = objectAI;
	}

	public void RemoveObject(int index)
	{
		m_hashObject.Remove(index);
	}

	/// <summary>
	/// Decides whether the local client drives this bot: the owner is the room player at position
	/// index modulo player count in the ascending ID list, moving forward past players whose object
	/// is missing or not connected. E.g. IDs [3, 5, 8] and index 1001 start at 1001 % 3 = 2, ID 8;
	/// if 8 is offline, 1002 % 3 = 0 gives ID 3.
	/// </summary>
	public bool IsObjectOwner(int index)
	{
		if(GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length != m_listUser.Count)
			m_listUser.Clear();

		if(m_listUser.Count == 0)
		{
			for(int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++ i)
				m_listUser.Add(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

			m_listUser.Sort();
		}

		// Each player is tried at most once; if none is connected id stays -1, and with no players
		// the loop never runs, so no modulo by zero occurs.
		int remain = m_listUser.Count;
		int id = -1;

        while(remain > 0)
        {
            int tempId = m_listUser[index % m_listUser.Count];

            GPhotonObject pObject = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(tempId);
            if(null == pObject || false == pObject.connected)
            {
                index ++;
                remain --;
            }
            else
            {
                id = tempId;
                break;
            }
        }
			
		if(id == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
			return true;

		return false;
	}

	public void WritePhotonObject(PhotonStream stream)
	{
		List<int> list = _GetWritePhotonObjectList();
		// The count goes first; ReadPhotonObject expects it, followed by an index, a position and
		// a Vector3 for each bot, in that order.
		stream.SendNext(list.Count);
		
		if(0 < list.Count)
		{
			for(int i = 0, imax = list.Count; i < imax; ++ i)
			{
				SAObjectAI objAI = null;
				
				if(m_hashObject.TryGetValue(list[i], out objAI))
				{
					stream.SendNext(list[i]);
					// Keys come from m_hashObject itself, so the lookup succeeds for each listed
					// index.
					stream.SendNext(objAI.objSrc.tmCache.position);
					stream.SendNext(objAI.selPath);
				}
			}
		}
	}

	public void ReadPhotonObject(PhotonStream stream, float syncDiff)
	{
		int count = (int)stream.ReceiveNext();
		
		for(int i = 0; i < count; ++ i)
		{
			int index = (int)stream.ReceiveNext();
			Vector3 pos = (Vector3)stream.ReceiveNext();
			// The third value is the writer's selPath, handed to SyncPos as the normal.
			Vector3 normal = (Vector3)stream.ReceiveNext();
			
			SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(index);
			// Entries for bots with no local player object are still read, keeping the stream
			// aligned, and then dropped.
			if(null != objPlayer)
				objPlayer.objectAI.SyncPos(pos, normal, syncDiff);
		}
	}

	List<int> _GetWritePhotonObjectList()
	{
		var enumerator = m_hashObject.GetEnumerator();

		m_listWriteObject.Clear();

		while(enumerator.MoveNext())
		{
			if(IsObjectOwner(enumerator.Current.Key))
				m_listWriteObject.Add(enumerator.Current.Key);
		}

		return m_listWriteObject;
	}

	public int GetArenaGrade(int index)
	{
		S_Level level = null;

		if(m_hashLevel.TryGetValue(index, out level))
			return level.arenaGrade;

		// Indices without a stored bot level fall back to the player's "AG" property.
		return GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(index, "AG");
	}

	public float GetActionRate(int index)
	{
		S_Level level = null;

		if(m_hashLevel.TryGetValue(index, out level))
		{
			// Bots pick aiActionRate from their grade raised by incArenaGrade; anyone else gets
			// userAIActionRate from their own grade's row.
			var csvData = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(level.arenaGrade + level.incArenaGrade);
			return csvData.aiActionRate.value;
		}

		var enemyCsv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(index, "AG"));
		return enemyCsv.userAIActionRate.value;
	}

	public int GetUserLevel(int index)
	{
		S_Level level = null;

		if(m_hashLevel.TryGetValue(index, out level))
			return level.userLevel;

		// 0 when no level has been stored for this index.
		return 0;
	}

	public int GetCharLevel(int index)
	{
		S_Level level = null;

		if(m_hashLevel.TryGetValue(index, out level))
			return level.charLevel;

		return 0;
	}

	public int GetWeaponLevel(int index)
	{
		S_Level level = null;

		if(m_hashLevel.TryGetValue(index, out level))
			return level.weaponLevel;

		return 0;
	}

	public int GetCostumeLevel(int index)
	{
		// The result ignores index: it comes only from the room's arena grade row.
		var arenaGrade = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("AG");
		var arenacsv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
		
		return arenacsv.aiCostumeLevel.value;
	}

	/// <summary>
	/// Derives bot levels from the humans present. Each human with a player object contributes
	/// arena grade, user level, and character and weapon levels; the lists are sorted strongest
	/// first, then bots without a level are filled according to the map mode.
	/// </summary>
	public void UpdateLevel()
	{
		int arenaGradeAverage = 0;

		m_listRedUserLevel.Clear();
		m_listBlueUserLevel.Clear();

		for(int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++ i)
		{
			GPhotonObject pv = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

			if(null != pv)
			{
				SAObjectSync objSync = pv as SAObjectSync;

				List<S_Level> listLevel = null;

				S_Level level = new S_Level();
                SACSVMap.S_Data map = GSingletonMono<SAPlayManager>.Inst.csvMap;

                if(map.mode.value == SACSVMap.E_MODE.FreeForAll || 
                	GSingletonMono<SAPlayManager>.Inst.GetTeam(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID) == PunTeams.Team.blue)
				{
					listLevel = m_listBlueUserLevel;
				}
				else
				{
					listLevel = m_listRedUserLevel;
				}

				level.arenaGrade = GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID, "AG");
				level.userLevel = GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID, "UL");

				// A room setting of 0 means no override, so the player's own property is used; the
				// weapon level below follows the same rule.
				if(objSync.settingRoomCharLevel.value == 0)
					level.charLevel = GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID, "CRL");				
				else
					level.charLevel = objSync.settingRoomCharLevel.value;
				
				if(objSync.settingRoomWeaponLevel.value == 0)
					level.weaponLevel = GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID, "WPL");
				else
					level.weaponLevel = objSync.settingRoomWeaponLevel.value;

				arenaGradeAverage += level.arenaGrade;
				listLevel.Add(level);
			}
		}

		// The divisor counts every room player, including any without a player object; e.g. grades
		// 3, 5 and 6 give 14 / 3 = 4 after truncation, then capped at maxGrade.
		arenaGradeAverage = (int)((float)arenaGradeAverage / GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length);
		arenaGradeAverage = Mathf.Min(arenaGradeAverage, GSingleton<SACSVManager>.Inst.arenaGrade.maxGrade);

		m_listRedUserLevel.Sort(new CompLevel());
		m_listBlueUserLevel.Sort(new CompLevel());

        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;

        if(csvMap.mode.value == SACSVMap.E_MODE.FreeForAll)
		{
			// Each new bot takes the average grade, the strongest human's user level, and that
			// human's character level plus half the bot count truncated, e.g. 5 bots add 2; this
			// needs at least one human in the blue list.
			var enumerator = m_hashPlayer.GetEnumerator();

			while(enumerator.MoveNext())
			{
				if(m_hashLevel.ContainsKey(enumerator.Current.Key))
					continue;

				S_Level temp = new S_Level();

				// Reseeding per bot makes its weapon level repeatable; integer Random.Range
				// excludes its max, hence the +1 to include aiWeaponMax.
				Random.InitState(GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + enumerator.Current.Key);
				
				// The weapon range comes from the local user's arena grade row, not from the
				// average.
				var user = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(GSingletonMono<SAUserManager>.Inst.arenaGrade);
				
				temp.arenaGrade = arenaGradeAverage;
				temp.userLevel = m_listBlueUserLevel[0].userLevel;
				temp.charLevel = m_listBlueUserLevel[0].charLevel + (int)(m_hashPlayer.Count * 0.5f);
				temp.weaponLevel = Random.Range(user.aiWeaponMin.value, user.aiWeaponMax.value + 1);
				
				m_hashLevel.Add(enumerator.Current.Key, temp);
			}
		}
		else
		{
			int roomArenaGrade = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("AG");
			int incCharLevel = 0;
			int incWeaponLevel = 0;
			int incArenaGrade = 0;

			// At room grade 1, only blue bots get +2 arena grade for their action-rate lookup.
			if(roomArenaGrade == 1)
				incArenaGrade = 2;

			// Blue bots copy red humans' levels first and red bots copy blue humans'. The flag
			// gives the level bonus to the side with more bots, blue on a tie, so with 3 blue and
			// 2 red bots only blue gets it.
			_UpdateTeamLevel(m_listBlue, m_listRedUserLevel, m_listBlueUserLevel, 
				m_listBlue.Count < m_listRed.Count ? false : true, 
				roomArenaGrade, incCharLevel, incWeaponLevel, incArenaGrade);	
			_UpdateTeamLevel(m_listRed, m_listBlueUserLevel, m_listRedUserLevel, 
				m_listBlue.Count < m_listRed.Count ? true : false, 
				roomArenaGrade, 0, 0, 0);
		}
	}

	/// <summary>
	/// Assigns levels to bots in listIndex that have none yet, copying entries of listUser in order
	/// and falling back to listEnemy when listUser is empty. Once the source runs out it repeats
	/// entry 0, the strongest; e.g. two sources and three bots copy entries 0, 1, 0. The increments
	/// are added on top.
	/// </summary>
	void _UpdateTeamLevel(List<int> listIndex, List<S_Level> listUser, List<S_Level> listEnemy, 
		bool inc, int arenaGrade, int incCharLevel, int incWeaponLevel, int incArenaGrade)
	{
		int calcCharLevel = incCharLevel;
		int calcWeaponLevel = incWeaponLevel;

		int enemyIndex = 0;

		// With inc, the room grade row's aiCharLevel and aiWeaponLevel are added to the passed
		// increments.
		if(inc)
		{
			var arenacsv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
			
			calcCharLevel += arenacsv.aiCharLevel.value;
			calcWeaponLevel += arenacsv.aiWeaponLevel.value;
		}

		for(int i = 0, imax = listIndex.Count; i < imax; ++ i)
		{
			if(m_hashLevel.ContainsKey(listIndex[i]))
				continue;

			S_Level level = new S_Level();
			
			if(listUser.Count == 0)
			{
				if(listEnemy.Count <= enemyIndex)
				{
					level.arenaGrade = listEnemy[0].arenaGrade;
					level.userLevel = listEnemy[0].userLevel;
					level.charLevel = listEnemy[0].charLevel;
					level.weaponLevel = listEnemy[0].weaponLevel;
				}
				else
				{
					level.arenaGrade = listEnemy[enemyIndex].arenaGrade;
					level.userLevel = listEnemy[enemyIndex].userLevel;
					level.charLevel = listEnemy[enemyIndex].charLevel;
					level.weaponLevel = listEnemy[enemyIndex].weaponLevel;

					enemyIndex ++;
				}
			}
			else
			{
				if(listUser.Count <= enemyIndex)
				{
					level.arenaGrade = listUser[0].arenaGrade;
					level.userLevel = listUser[0].userLevel;
					level.charLevel = listUser[0].charLevel;
					level.weaponLevel = listUser[0].weaponLevel;
				}
				else
				{
					level.arenaGrade = listUser[enemyIndex].arenaGrade;
					level.userLevel = listUser[enemyIndex].userLevel;
					level.charLevel = listUser[enemyIndex].charLevel;
					level.weaponLevel = listUser[enemyIndex].weaponLevel;

					enemyIndex ++;
				}
			}
			
			// A new level starts with incArenaGrade 0, since it is not copied from the source.
			level.incArenaGrade += incArenaGrade;
			level.charLevel += calcCharLevel;
			level.weaponLevel += calcWeaponLevel;

			m_hashLevel.Add(listIndex[i], level);
		}
	}

	/// <summary>
	/// Returns the front ID and re-queues it, so bots cycle through the shuffled list; e.g. queue
	/// [4, 9] yields 4, 9, 4.
	/// </summary>
	int _GetCharID()
	{
		int id = m_queueCharList.Dequeue();
		m_queueCharList.Enqueue(id);

		return id;
	}

	int _GetWeaponID()
	{
		int id = m_queueWeaponList.Dequeue();
		m_queueWeaponList.Enqueue(id);

		return id;
	}

	int _GetCostumeID(int charID, int seed)
	{
		var arenaGrade = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("AG");
		var arenacsv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);

		Random.InitState(seed);
		// aiCostumeRate is out of 10000: a rate of 2500 beats Range(0, 10000) for draws 0 to 2499,
		// a quarter of outcomes.
		if(arenacsv.aiCostumeRate.value > Random.Range(0, 10000))
		{
			List<int> listCostume = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
			if(null != listCostume && 0 < listCostume.Count)
			{
				// Reseeding with seed + 1 gives the costume pick a sequence separate from the
				// chance roll.
				Random.InitState(seed + 1);
				int index = Random.Range(0, listCostume.Count);
				return listCostume[index];
			}
		}

		// 0 means no costume, either because the roll failed or because the character has no
		// listed costumes.
		return 0;
	}

	/// <summary>
	/// Builds the draw queues from arena unlocks up to one grade above the room's grade, clamped to
	/// the table's range; e.g. room grade 3 with min 1 and max 10 reads grades 1 to 4.
	/// </summary>
	void _MakeTable()
	{
		List<int> listChar = new List<int>();
		List<int> listWeapon = new List<int>();
		
		m_queueCharList.Clear();
		m_queueWeaponList.Clear();
		
		int arenaGrade = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("AG");
		arenaGrade = Mathf.Min(GSingleton<SACSVManager>.Inst.arenaGrade.maxGrade, 
		         Mathf.Max(GSingleton<SACSVManager>.Inst.arenaGrade.minGrade, arenaGrade) + 1);
		
		for(int i = 1; i <= arenaGrade; ++ i)
		{
			List<SACSVArenaUnlock.S_Data> data = null;
			
			if(null != (data = GSingleton<SACSVManager>.Inst.arenaUnlock.GetData(i)))
			{
				for(int j = 0, jmax = data.Count; j < jmax; ++ j)
				{
					switch(data[j].unlockType.value)
					{
					case SACSVArenaUnlock.E_TYPE.Character:
						listChar.Add(data[j].unlockID.value);
						break;

					case SACSVArenaUnlock.E_TYPE.Weapon:
						listWeapon.Add(data[j].unlockID.value);
						break;
					}
				}
			}
		}
		
		while(0 < listChar.Count)
		{
			// Each pick reseeds with the join time plus the remaining count, so the shuffle order
			// is the same for the same join time.
			Random.InitState(GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + listChar.Count);
			int index = Random.Range(0, listChar.Count);
			m_queueCharList.Enqueue(listChar[index]);
			listChar.RemoveAt(index);
		}
		
		while(0 < listWeapon.Count)
		{
			// The extra 1000 keeps the weapon draws from reusing the character seeds.
			Random.InitState(GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + listWeapon.Count + 1000);
			int index = Random.Range(0, listWeapon.Count);
			m_queueWeaponList.Enqueue(listWeapon[index]);
			listWeapon.RemoveAt(index);
		}

		// Also rebuilds the name table that Add reads nicknames from.
		GSingleton<SACSVManager>.Inst.aiPlayerName.MakeTable();
	}
}
