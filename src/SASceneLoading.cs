/*
 * Drives the loading scene between the room and the map scene through two coroutines started
 * together. OnDataLoading adds effect prefabs and sounds from the CSV tables and then releases
 * them. It also reports its own loading complete and clears m_coroutineData when it ends.
 * OnNetworkLoading waits for room data, readiness, player setup and every player's loading, then
 * stamps the room start and loads the map scene. It polls m_coroutineData to learn when the data
 * side is done. The Photon callbacks registered in Start can restart the network coroutine or drop
 * back to the lobby.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SASceneLoading : MonoBehaviour
{
	/// <summary>
	/// True only while connected and no connected room player is still below 1.0 loading; players
	/// without an object or not connecting are skipped. Each read while the local player's
	/// loadingState is not about 1.0 also sets the loading UI to full.
	/// </summary>
	public bool isAllPlayerLoadingComplete
	{
		get
		{
			if (false == connected)
			{
				return false;
			}

			if (null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer
				&& false == Mathf.Approximately(GSingletonPun<GPhotonManager>.Inst.objMyPlayer.loadingState, 1.0f))
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().SetLoadingState(1.0f);
			}

			for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++i)
			{
				var player = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(
					GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

				if (null != player
					&& true == player.connectting
					&& 1.0f > player.loadingState)
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Counts only room players that have an object and are connecting. Returns false as soon as
	/// one has not set settingRoomReadyComplete, and true when connected with no such players.
	/// </summary>
	public static bool isAllPlayerReadyComplete
	{
		get
		{
			if (false == connected)
			{
				return false;
			}

			for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++i)
			{
				var player = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(
					GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

				var obj = player as SAObjectSync;

				if (null != player
					&& true == player.connectting
					&& true == player.connectting)
				{
					if (false == obj.settingRoomReadyComplete.value)
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Same test as isAllPlayerReadyComplete, but skips the local player's object.
	/// </summary>
	public static bool isOtherPlayerReadyComplete
	{
		get
		{
			if (false == connected)
			{
				return false;
			}

			for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++i)
			{
				var player = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(
					GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

				if (GSingletonPun<GPhotonManager>.Inst.objMyPlayer == player)
				{
					continue;
				}

				var obj = player as SAObjectSync;

				if (null != player
					&& true == player.connectting
					&& true == player.connectting)
				{
					if (false == obj.settingRoomReadyComplete.value)
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Needs both a local player object and a connected Photon manager. The wait loops below poll
	/// this before they use objMyPlayer.
	/// </summary>
	private static bool connected
	{
		get
		{
			if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
				|| false == GSingletonPun<GPhotonManager>.Inst.connected)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// OnDataLoading sets this back to null as its last step, and OnNetworkLoading waits for that
	/// null before setting the bar to full.
	/// </summary>
	private Coroutine m_coroutineData = null;
	private Coroutine m_coroutineNetwrk = null;
	/// <summary>
	/// Progress the current network coroutine has added so far. OnPhotonJoinCB subtracts it from
	/// the loading UI before a restart, so the fresh run adds its steps again without counting them
	/// twice.
	/// </summary>
	private float m_fNetworkLoading = 0f;

	private Dictionary<string, GameObject> m_hashPrefab = new Dictionary<string, GameObject>();
	private Dictionary<string, GSound> m_hashSound = new Dictionary<string, GSound>();

	private void Start()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		GSingletonMono<GSoundManager>.Inst.StopBGM();

		GSingletonPun<GPhotonManager>.Inst.callbackConnect = OnPhotonConnectCB;
		GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;
		GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;

		m_coroutineData = StartCoroutine(OnDataLoading());
		m_coroutineNetwrk = StartCoroutine(OnNetworkLoading());
		
		// When AI players exist but their levels are not updated, an UpdateLevel event is raised
		// and cached in the room. OnNetworkLoading later waits on aiPlayer.isUpdateLevel before it
		// adds the AI players.
		if (0 < GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.Count 
			&& false == GSingletonMono<SAPlayManager>.Inst.aiPlayer.isUpdateLevel)
		{
			GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent((byte)IDEvent.E_TYPE.UpdateLevel, string.Empty, EventCaching.AddToRoomCacheGlobal, false, true, null);
		}
	}

	/// <summary>
	/// Covers leaving mid-load: coroutines stop and any prefabs and sounds still registered are
	/// released. After a full OnDataLoading run both dictionaries are already empty.
	/// </summary>
	private void OnDisable()
	{
		m_coroutineData = null;
		m_coroutineNetwrk = null;
		StopAllCoroutines();

		_ReleasePrefab();
		_ReleaseSound();
	}

	/// <summary>
	/// Keyed by resource path, so a path shared by several CSV rows enters the pool once; null or
	/// empty paths are ignored. The returned object is kept so _ReleasePrefab removes exactly what
	/// this scene added.
	/// </summary>
	private void _LoadPrefab(string res)
	{
		if (false == string.IsNullOrEmpty(res))
		{
			if (m_hashPrefab.ContainsKey(res))
			{
				return;
			}

			m_hashPrefab.Add(res, GSingletonMono<SAPlayManager>.Inst.pool.Add(res, true, GSingletonMono<SAPlayManager>.Inst.tmCache));
		}
	}

	/// <summary>
	/// Same de-duplication as _LoadPrefab, but for sounds registered with the sound manager.
	/// </summary>
	private void _LoadSound(string res)
	{
		if (false == string.IsNullOrEmpty(res))
		{
			if (m_hashSound.ContainsKey(res))
			{
				return;
			}

			m_hashSound.Add(res, GSingletonMono<GSoundManager>.Inst.Add(res, false, null));
		}
	}

	/// <summary>
	/// Yields after each table and after each skill row, spreading the work over frames. The
	/// increments passed to UpdateLoadingState here sum to 0.6: three of 0.05, four of 0.1, then a
	/// final 0.05.
	/// </summary>
	private IEnumerator OnDataLoading()
	{
		GSingletonMono<SAPlayManager>.Inst.LoadMap();
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
		yield return null;

		// 아이템
		foreach (var data in SACSVManager.Inst.inGameItem.hashList)
		{
			_LoadPrefab(data.Value.prefab.value);
		}
		_LoadPrefab("Common/Prefabs/Item/item_like");
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
		yield return null;

		// 버프
		foreach (var data in SACSVManager.Inst.buff.hashList)
		{
			_LoadPrefab(data.Value.prefabEffect.value);
			_LoadSound(data.Value.sound.value);
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
		yield return null;

		// 스킬
		foreach (var data in SACSVManager.Inst.skill.hashList)
		{
			for (int i = 0; i < data.Value.damageEffect.Length; ++i) { _LoadPrefab(data.Value.damageEffect[i].value); }
			for (int i = 0; i < data.Value.damageSound.Length; ++i) { _LoadSound(data.Value.damageSound[i].value); }
			for (int i = 0; i < data.Value.useEffect.Length; ++i) { _LoadPrefab(data.Value.useEffect[i].value); }
			for (int i = 0; i < data.Value.useSound.Length; ++i) { _LoadSound(data.Value.useSound[i].value); }
			_LoadPrefab(data.Value.pullHitEffect.value);
			_LoadPrefab(data.Value.pushHitEffect.value);
			_LoadPrefab(data.Value.beamPrefab.value);
			_LoadPrefab(data.Value.prefabIndicator.value);

			yield return null;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;

		// 소환수
		foreach (var data in SACSVManager.Inst.summon.hashList)
		{
			_LoadPrefab(data.Value.prefab.value);
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;

		// 불릿
		foreach (var data in SACSVManager.Inst.bullet.hashList)
		{
			_LoadPrefab(data.Value.prefab.value);

			_LoadSound(data.Value.pushHitEffect.value);
			_LoadSound(data.Value.pullHitEffect.value);
			_LoadSound(data.Value.wallEffect.value);
			_LoadSound(data.Value.destinationEffect.value);
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;


		// Data loading is reported to the room only once a local player object exists and the
		// client is connected.
		while (false == connected)
		{
			yield return null;
		}
		(GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).SendDataLoadingComplete();
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;


		// Everything added above is removed from the pool and the sound manager after completion
		// has been sent.
		_ReleasePrefab();
		yield return null;


		_ReleaseSound();
		yield return null;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
		yield return null;

		m_coroutineData = null;
	}

	private void _ReleasePrefab()
	{
		if (0 < m_hashPrefab.Count)
		{
			foreach (var data in m_hashPrefab)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(data.Value, GSingletonMono<SAPlayManager>.Inst.tmCache);
			}

			m_hashPrefab.Clear();
		}
	}

	private void _ReleaseSound()
	{
		if (0 < m_hashSound.Count)
		{
			foreach (var data in m_hashSound)
			{
				GSingletonMono<GSoundManager>.Inst.Remove(data.Value);
			}

			m_hashSound.Clear();
		}
	}

	/// <summary>
	/// OnPhotonJoinCB stops and restarts this coroutine on each successful join, so it can run from
	/// the top more than once per scene.
	/// </summary>
	private IEnumerator OnNetworkLoading()
	{
		if (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
		{
			// Maps for one user need no room data. Otherwise the room property RS decides. None is
			// accepted at once, and MatchSettingEnter is accepted but first waits for a nonzero
			// matchSettingEnterTime. RoomUpdateTime, which this coroutine sets further down once a
			// start timestamp is requested, needs the data to arrive or be read from room
			// properties.
			if (1 >= GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)
			{
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
			}
			else
			{
				switch (GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS"))
				{
					case SAProperties.E_ROOM_STATE.None:
						GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
						break;

					case SAProperties.E_ROOM_STATE.MatchSettingEnter:
						{
							GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;

							while (0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
							{
								yield return null;
							}
						}
						break;

					case SAProperties.E_ROOM_STATE.RoomUpdateTime:
						{
							GSingletonPun<GPhotonManager>.Inst.recvRoomData = false;

							while (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
							{
								yield return null;
							}

							// Ends early if room data arrives by another path while waiting for
							// all users to sync.
							while (false == GSingletonPun<GPhotonManager>.Inst.allUserEnableSync)
							{
								if (GSingletonPun<GPhotonManager>.Inst.recvRoomData)
								{
									break;
								}
								yield return null;
							}

							// Only when there is still no data and connectedUserCount is below 1
							// are the room properties read here and passed to callbackRPCRoomData.
							// A null or empty result leaves recvRoomData false, so the timeout
							// below applies.
							if (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData
								&& 1 > GSingletonPun<GPhotonManager>.Inst.connectedUserCount)
							{
								var data = GSingletonPun<GPhotonManager>.Inst.GetRoomPropertiesData();
								if (null != data
									&& 0 < data.Length)
								{
									GPhotonManager.callbackRPCRoomData.Invoke(data);
									GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
								}
							}
						}
						break;
				}
			}
		}

		// deltaTime is summed while no room data arrives; at 10 seconds every coroutine on this
		// object is stopped and the room is left.
		float fTime = 0.0f;
		while (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
		{
			fTime += Time.deltaTime;
			if (10.0f <= fTime)
			{
				StopAllCoroutines();
				GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
			}

			yield return null;
		}

		while (false == connected)
		{
			yield return null;
		}
		// The ready flag is sent only if not already set, for instance when this coroutine runs
		// again after a rejoin.
		if (false == (GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).settingRoomReadyComplete.value)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().SendReady();
		}

		// Only JoinWait maps hold here until every connected player is ready.
		if (SACSVMap.E_JOIN.JoinWait == GSingletonMono<SAPlayManager>.Inst.csvMap.join.value)
		{
			while (false == isAllPlayerReadyComplete)
			{
				yield return null;
			}
		}

		m_fNetworkLoading += 0.1f;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;

		while (false == connected)
		{
			yield return null;
		}
		// A zero roomUpdateTimestamp means no start timestamp exists yet. Player objects are then
		// created for each room player that has an object, and for each AI player, using the
		// synced character, weapon and costume IDs and levels.
		if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
		{
			while (false == GSingletonMono<SAPlayManager>.Inst.aiPlayer.isUpdateLevel)
			{
				yield return null;
			}

			for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++i)
			{
				var player = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(
					GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

				if (null != player)
				{
					var obj = player as SAObjectSync;

					GSingletonMono<SAPlayManager>.Inst.AddObjectPlayer(
						GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID,
						obj.settingRoomCharID.value, obj.settingRoomCharLevel.value,
						obj.settingRoomWeaponID.value, obj.settingRoomWeaponLevel.value,
						obj.settingRoomCostumeID.value, obj.settingRoomCostumeLevel.value,
						obj
					);
				}
			}

			foreach (var ai in GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer)
			{
				GSingletonMono<SAPlayManager>.Inst.AddObjectPlayer(
					ai.Value.index,
					ai.Value.charID, GSingletonMono<SAPlayManager>.Inst.aiPlayer.GetCharLevel(ai.Key),
					ai.Value.weaponID, GSingletonMono<SAPlayManager>.Inst.aiPlayer.GetWeaponLevel(ai.Key),
					ai.Value.costumeID, GSingletonMono<SAPlayManager>.Inst.aiPlayer.GetCostumeLevel(ai.Key),
					null
				);
			}

			yield return null;
		}

		m_fNetworkLoading += 0.1f;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;

		// Waits for OnDataLoading to finish before setting the bar to full. m_fNetworkLoading
		// still grows by 0.1 even though the UI is set here rather than advanced.
		while (false == connected
			|| null != m_coroutineData)
		{
			yield return null;
		}

		m_fNetworkLoading += 0.1f;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().SetLoadingState(1.0f);
		yield return null;

		while (false == isAllPlayerLoadingComplete)
		{
			yield return null;
		}

		m_fNetworkLoading += 0.1f;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
		yield return null;

		while (false == connected)
		{
			yield return null;
		}
		// With no start timestamp yet, this client sets RS to RoomUpdateTime, which later joiners
		// meet in the switch above. It then requests a start timestamp and waits for it to become
		// nonzero. A rejoining client in a started room waits for room data instead.
		if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
		{	
			while (false == connected)
			{
				yield return null;
			}
			GSingletonPun<GPhotonManager>.Inst.SetRoomProperties("RS", SAProperties.E_ROOM_STATE.RoomUpdateTime, false);
			GSingletonPun<GPhotonManager>.Inst.UpdateRoomStartTimestamp(false);
			yield return null;

			while (false == connected
				|| 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
			{
				yield return null;
			}
		}
		else if (true == GSingletonPun<GPhotonManager>.Inst.isRejoinRoom)
		{
			while (false == connected
				|| false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
			{
				yield return null;
			}
		}

		// The scene change waits for the loading UI's completeLoading. Sync is switched on for the
		// local player just before the map's scene from the CSV map loads.
		while (false == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().completeLoading)
		{
			yield return null;
		}

		GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync = true;

		GSingletonPun<GPhotonManager>.Inst.LoadLevel(GSingletonMono<SAPlayManager>.Inst.csvMap.scene.value);
	}

	/// <summary>
	/// MaxCcuReached shows the in-game CCU popup. Client and server timeouts are ignored, and any
	/// other error disconnects through SAWeb with the cause. A successful connect hides that popup.
	/// </summary>
	private void OnPhotonConnectCB(bool error, DisconnectCause cause)
	{
		if (error)
		{
			switch (cause)
			{
				case DisconnectCause.MaxCcuReached:
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					break;

				case DisconnectCause.DisconnectByClientTimeout:
				case DisconnectCause.DisconnectByServerTimeout:
					// 그냥 넘긴다
					break;

				default:
					SAWeb.Disconnect("Photon connection error=" + cause.ToString());
					break;
			}
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}

	/// <summary>
	/// Ignored once SAWeb.DISCONNECT is set. A failed join ends one-user maps through SAWeb and
	/// sends other maps down the leave-room path. A successful join restarts OnNetworkLoading after
	/// undoing its progress on the loading UI; OnDataLoading is not restarted.
	/// </summary>
	public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if (true == SAWeb.DISCONNECT)
		{
			return;
		}

		if (error)
		{
			if (1 >= GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)
			{
				SAWeb.Disconnect("tutorial timeout");
			}
			else
			{
				OnPhotonLeaveRoomCB();
			}
		}
		else
		{
			if (null != m_coroutineNetwrk)
			{
				StopCoroutine(m_coroutineNetwrk);
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(-m_fNetworkLoading);
				m_fNetworkLoading = 0.0f;
			}
			m_coroutineNetwrk = StartCoroutine(OnNetworkLoading());
		}
	}

	/// <summary>
	/// With rejoin disabled, all loading stops, Practice maps preselect the lobby weapon menu, play
	/// state is destroyed and the lobby loads. With rejoin enabled nothing happens here.
	/// </summary>
	private void OnPhotonLeaveRoomCB()
	{
		if (true == SAWeb.DISCONNECT)
		{
			return;
		}

		if (false == GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
		{
			StopAllCoroutines();

			if (SACSVMap.E_TYPE.Practice == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.Weapon;
			}
			GSingletonMono<SAPlayManager>.Inst.Destroy(true);

			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
	}
}
