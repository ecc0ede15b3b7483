using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The heart of a match: the players (room members and AI), their teams, the per-player counters,
/// the team scores and the result, the Blackout death order, the match clock, the map, the object
/// pool and the managers of summons, monsters, bullets, likes and weapon items.
/// It lives on a DontDestroyOnLoad object, so what it holds (pool, map, players) crosses the scene
/// changes from the lobby through SceneLoading to the map's scene.
/// SAPlayManager.Search.cs holds the searches, SAPlayManager.Room.cs the room sync (S_Room, raise
/// events and Photon callbacks).
/// </summary>
public partial class SAPlayManager : GSingletonMono<SAPlayManager>
{
	public enum E_RESULT
	{
		Win,
		Lose,
		Draw,

		Total,
	}

	/// <summary>
	/// What the result screens show of one player; kept after the player object is gone.
	/// </summary>
	public class S_PlayerInfo
	{
		public int				index;
		public string			uid			= string.Empty;
		public string			nickName	= string.Empty;
		public PunTeams.Team	team		= PunTeams.Team.none;
		public int				charID;
		public int				charLevel;
		public int				costumeID;
		public int				costumeLevel;
		public int				weaponID;
		public int				weaponLevel;
		public bool				isAI;
	}

	/// <summary>
	/// Pool of scene objects by resource path. Add takes an idle copy (or makes one from the
	/// resource) and places it under a parent; Remove hides it and keeps it for the next Add of the
	/// same path. The path travels with the object in its GPoolID.
	/// </summary>
	public class C_Pool
	{
		private Dictionary<string, Stack<GameObject>>	m_hashIdle = new Dictionary<string, Stack<GameObject>>();
		private Transform								m_tmRoot;

		public C_Pool(Transform root)
		{
			m_tmRoot = root;
		}

		public GameObject Add(string path, bool active = true, Transform parent = null)
		{
			if (string.IsNullOrEmpty(path))
				return null;

			GameObject go = null;
			Stack<GameObject> stack = null;
			if (m_hashIdle.TryGetValue(path, out stack))
			{
				// Copies destroyed with a former parent read as null and are dropped.
				while (0 < stack.Count && null == go)
					go = stack.Pop();
			}

			if (null == go)
			{
				GameObject prefab = GResources.Load<GameObject>(path);
				if (null == prefab)
					return null;

				go = (GameObject)Object.Instantiate(prefab);
				go.name = prefab.name;

				GPoolID poolID = go.GetComponent<GPoolID>();
				if (null == poolID)
					poolID = go.AddComponent<GPoolID>();
				poolID.id = path;
			}

			Transform tm = go.transform;
			tm.parent = (null != parent) ? parent : m_tmRoot;
			if (go.activeSelf != active)
				go.SetActive(active);

			return go;
		}

		/// <summary>
		/// The component of type T on the pooled object. A prefab that does not carry it (a plain
		/// placeholder) gets it added, as the real prefab of that path would have it.
		/// </summary>
		public T Add<T>(string path, bool active = true, Transform parent = null) where T : Component
		{
			GameObject go = Add(path, active, parent);
			if (null == go)
				return null;

			T comp = go.GetComponent<T>();
			if (null == comp)
			{
				// The model first: an active object's OnEnable already runs in AddComponent.
				if (typeof(SAObject).IsAssignableFrom(typeof(T)))
				{
					if (null == go.GetComponentInChildren<Animator>())
						go.AddComponent<Animator>();
					// a weapon is a model in a player's hand, not a body that stops others
					if (typeof(SAObjectWeapon) != typeof(T) && null == go.GetComponentInChildren<Collider>())
						go.AddComponent<CapsuleCollider>();
				}
				comp = go.AddComponent<T>();
				_AddModelParts(comp as SAObject);
			}

			return comp;
		}

		/// <summary>
		/// What a real object prefab holds and a blank placeholder lacks: the model's Animator and
		/// body collider (added above) and the attach points (hit, attack, block, bullet; a
		/// character's weapon hands).
		/// </summary>
		private static void _AddModelParts(SAObject obj)
		{
			if (null == obj)
				return;

			if (null == obj.tmHitPos)		obj.tmHitPos = _AddPart(obj, "tmHitPos");
			if (null == obj.tmBlockPos)		obj.tmBlockPos = _AddPart(obj, "tmBlockPos");
			if (null == obj.tmBullet)		obj.tmBullet = _AddPart(obj, "tmBullet");
			if (null == obj.tmAttackPos || 0 == obj.tmAttackPos.Length)
				obj.tmAttackPos = new Transform[] { _AddPart(obj, "tmAttackPos") };

			SAObjectPlayer player = obj as SAObjectPlayer;
			if (null != player)
			{
				if (null == player.tmWeaponLeft)	player.tmWeaponLeft = _AddPart(obj, "tmWeaponLeft");
				if (null == player.tmWeaponRight)	player.tmWeaponRight = _AddPart(obj, "tmWeaponRight");
			}
		}

		private static Transform _AddPart(SAObject obj, string name)
		{
			Transform tm = new GameObject(name).transform;
			tm.SetParent(obj.transform, false);
			return tm;
		}

		public void Remove(GameObject go)
		{
			Remove(go, m_tmRoot);
		}

		public void Remove(GameObject go, Transform parent)
		{
			if (null == go)
				return;

			GPoolID poolID = go.GetComponent<GPoolID>();
			if (null == poolID || string.IsNullOrEmpty(poolID.id))
			{
				// Not made by the pool: there is nothing to keep it for.
				Object.Destroy(go);
				return;
			}

			Stack<GameObject> stack = null;
			if (false == m_hashIdle.TryGetValue(poolID.id, out stack))
			{
				stack = new Stack<GameObject>();
				m_hashIdle.Add(poolID.id, stack);
			}

			// A second Remove of the same object keeps one entry.
			if (stack.Contains(go))
				return;

			go.SetActive(false);
			go.transform.parent = (null != parent) ? parent : m_tmRoot;
			stack.Push(go);
		}

		public void Remove<T>(GameObject go, Transform parent = null) where T : Component
		{
			Remove(go, parent);
		}

		/// <summary>
		/// Destroys every idle copy.
		/// </summary>
		public void Clear()
		{
			foreach (var pair in m_hashIdle)
			{
				while (0 < pair.Value.Count)
				{
					GameObject go = pair.Value.Pop();
					if (null != go)
						Object.Destroy(go);
				}
			}
			m_hashIdle.Clear();
		}
	}

	// 캐시
	private Transform						m_tmCache;
	private C_Pool							m_pool;

	// 매니저
	private SASummonManager					m_summon		= new SASummonManager();
	private SAMonsterManager				m_monster		= new SAMonsterManager();
	private SABulletManager					m_bullet		= new SABulletManager();
	private SALikeManager					m_like			= new SALikeManager();
	private SAWeaponItemManager				m_weaponItem	= new SAWeaponItemManager();
	private SAAIPlayerManager				m_aiPlayer		= new SAAIPlayerManager();
	private SAPlayRespawnPos				m_respawnPos	= new SAPlayRespawnPos();

	// 플레이어
	private Dictionary<int, SAObjectPlayer>	m_hashPlayer		= new Dictionary<int, SAObjectPlayer>();
	private Dictionary<int, S_PlayerInfo>	m_hashPlayerInfo	= new Dictionary<int, S_PlayerInfo>();
	private Dictionary<int, PunTeams.Team>	m_hashTeam			= new Dictionary<int, PunTeams.Team>();
	private SAObjectPlayer					m_objMyPlayer;

	// 카운터 (player index -> count)
	private Dictionary<int, int>			m_hashKillCount				= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashDeathCount			= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashRepairCount			= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashLikeInputCount		= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashDestroyItemBoxCount	= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashDestroyAntennaCount	= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashDestroyDefenceCount	= new Dictionary<int, int>();
	private Dictionary<int, int>			m_hashUseRocketCount		= new Dictionary<int, int>();
	// player index -> (char or weapon ID -> count)
	private Dictionary<int, Dictionary<int, int>>	m_hashUseCharSkill		= new Dictionary<int, Dictionary<int, int>>();
	private Dictionary<int, Dictionary<int, int>>	m_hashUseWeaponSkill	= new Dictionary<int, Dictionary<int, int>>();

	// 점수
	private GCryptValue<int>				m_cvRedScore;
	private GCryptValue<int>				m_cvBlueScore;

	// 블랙아웃 사망 순서
	private List<SAData.S_DeathTime>		m_listDeathTime = new List<SAData.S_DeathTime>();

	// 시간 (server timestamps, ms)
	private GCryptValue<int>				m_cvRoomJoinBeginTime;
	private GCryptValue<int>				m_cvMatchSettingEnterTime;

	// 맵
	private SACSVMap.S_Data					m_csvMap;
	private SAMap							m_map;

	// 상태
	private bool							m_IsInit;
	private bool							m_IsGameOver;
	private bool							m_IsShowResult;
	private float							m_fGrayscaleTarget;
	private GCameraShakeSphere				m_cameraShake;
	private GGrayscale						m_grayscale;
	private Coroutine						m_coroutineMatching;
	private Coroutine						m_coroutineResult;

	//------------------------------------------------------------------------------
	// 프로퍼티
	//------------------------------------------------------------------------------
	public Transform tmCache { get { if (null == m_tmCache) m_tmCache = transform; return m_tmCache; } }

	public C_Pool pool { get { if (null == m_pool) m_pool = new C_Pool(tmCache); return m_pool; } }

	public SASummonManager		summon		{ get { return m_summon; } }
	public SAMonsterManager		monster		{ get { return m_monster; } }
	public SABulletManager		bullet		{ get { return m_bullet; } }
	public SALikeManager		like		{ get { return m_like; } }
	public SAWeaponItemManager	weaponItem	{ get { return m_weaponItem; } }
	public SAAIPlayerManager	aiPlayer	{ get { return m_aiPlayer; } }

	public Dictionary<int, SAObjectPlayer>	hashPlayer		{ get { return m_hashPlayer; } }
	public Dictionary<int, S_PlayerInfo>	hashPlayerInfo	{ get { return m_hashPlayerInfo; } }

	/// <summary>
	/// The local player's character (null until it is added).
	/// </summary>
	public SAObjectPlayer myPlayer
	{
		get
		{
			if (null == m_objMyPlayer && 0 < m_hashPlayer.Count && GSingletonPun<GPhotonManager>.IsValid() && null != GSingletonPun<GPhotonManager>.Inst.localUser)
				m_objMyPlayer = FindObjectPlayer(GSingletonPun<GPhotonManager>.Inst.localUser.ID);
			return m_objMyPlayer;
		}
	}

	/// <summary>
	/// The character the camera and the respawn screen follow: the one picked in watch mode, or
	/// the local player.
	/// </summary>
	public SAObjectPlayer objPlayerTarget
	{
		get
		{
			if (GSingletonMono<GUIManager>.IsValid())
			{
				SAUIPlayWatchMode uiWatch = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>();
				if (null != uiWatch && uiWatch.isShow && null != uiWatch.objPlayerTarget)
					return uiWatch.objPlayerTarget;
			}
			return myPlayer;
		}
	}

	public Dictionary<int, int>	hashKillCount			{ get { return m_hashKillCount; } }
	public Dictionary<int, int>	hashDeathCount			{ get { return m_hashDeathCount; } }
	public Dictionary<int, int>	hashRepairCount			{ get { return m_hashRepairCount; } }
	public Dictionary<int, int>	hashLikeInputCount		{ get { return m_hashLikeInputCount; } }
	public Dictionary<int, int>	hashDestroyItemBoxCount	{ get { return m_hashDestroyItemBoxCount; } }
	public Dictionary<int, int>	hashDestroyAntennaCount	{ get { return m_hashDestroyAntennaCount; } }
	public Dictionary<int, int>	hashDestroyDefenceCount	{ get { return m_hashDestroyDefenceCount; } }
	public Dictionary<int, int>	hashUseRocketCount		{ get { return m_hashUseRocketCount; } }
	public Dictionary<int, Dictionary<int, int>>	hashUseCharSkill	{ get { return m_hashUseCharSkill; } }
	public Dictionary<int, Dictionary<int, int>>	hashUseWeaponSkill	{ get { return m_hashUseWeaponSkill; } }

	public List<SAData.S_DeathTime>	listDeathTime	{ get { return m_listDeathTime; } }
	public int						deathTimeCount	{ get { return m_listDeathTime.Count; } }

	/// <summary>
	/// Players taking part in the match (room members and AI).
	/// </summary>
	public int playerJoinCount { get { return m_hashPlayer.Count; } }

	/// <summary>
	/// Room members whose team has been decided.
	/// </summary>
	public int teamCount
	{
		get
		{
			if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
				return 0;

			int count = 0;
			PhotonPlayer[] list = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
			for (int i = 0; i < list.Length; ++i)
			{
				if (m_hashTeam.ContainsKey(list[i].ID))
					count++;
			}
			return count;
		}
	}

	/// <summary>
	/// Server time (ms) at which the room's matching began: event 1, the first one sent wins.
	/// Seeds the AI names, tables and start positions on every client alike.
	/// </summary>
	public int roomJoinBeginTime
	{
		get { return m_cvRoomJoinBeginTime.value; }
		set { m_cvRoomJoinBeginTime.value = value; }
	}

	/// <summary>
	/// Server time (ms) at which the setting room opens: event 2. 0 while matching goes on.
	/// </summary>
	public int matchSettingEnterTime
	{
		get { return m_cvMatchSettingEnterTime.value; }
		set { m_cvMatchSettingEnterTime.value = value; }
	}

	/// <summary>
	/// Matching is over once the setting room time is known, or once the map's search time has run
	/// out since the room's matching began (the AI players then fill the free places).
	/// </summary>
	public bool matchingComlete
	{
		get
		{
			if (0 != matchSettingEnterTime)
				return true;

			if (0 == roomJoinBeginTime || false == GSingletonPun<GPhotonManager>.Inst.inRoom)
				return false;

			int elapsed = GSingletonPun<GPhotonManager>.Inst.serverTimestamp - roomJoinBeginTime;
			return elapsed >= Mathf.CeilToInt(searchTimeLimit * 1000f);
		}
	}

	private float searchTimeLimit
	{
		get
		{
			SACSVConfig.E_TYPE eType = (SACSVMap.E_TYPE.Blackout == csvMap.type.value) ? SACSVConfig.E_TYPE.BLACKOUT_SEARCH_TIME_LIMIT : SACSVConfig.E_TYPE.MATCH_SEARCH_TIME_LIMIT;
			return GSingleton<SACSVManager>.Inst.config.GetData(eType);
		}
	}

	/// <summary>
	/// Seconds since the room clock started (the start delay included); 0 before it.
	/// </summary>
	public float progressTime
	{
		get
		{
			if (false == GSingletonPun<GPhotonManager>.Inst.inRoom || 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
				return 0f;
			return GSingletonPun<GPhotonManager>.Inst.timeStamp / 1000f;
		}
	}

	/// <summary>
	/// Seconds left of the map's limit time, counted after the start delay; never below 0.
	/// </summary>
	public float leftTime
	{
		get
		{
			float endTime = csvMap.startDelay.value + csvMap.limitTime.value;
			return Mathf.Max(0f, endTime - progressTime);
		}
	}

	public SACSVMap.S_Data csvMap
	{
		get { return m_csvMap; }
		set { m_csvMap = value; }
	}

	public SAMap map { get { return m_map; } }

	public bool gameOver { get { return m_IsGameOver; } }

	/// <summary>
	/// Set by the result screen when the reward request must go out with the next heart beat.
	/// </summary>
	public bool isReqGameResult { get; set; }

	public GCameraShakeSphere cameraShake
	{
		get
		{
			if (null == m_cameraShake && null != Camera.main)
			{
				m_cameraShake = Camera.main.GetComponent<GCameraShakeSphere>();
				if (null == m_cameraShake)
					m_cameraShake = Camera.main.GetComponentInParent<GCameraShakeSphere>();
			}
			return m_cameraShake;
		}
	}

	/// <summary>
	/// Amount (0..1) the screen's grayscale moves towards, e.g. 1 while the followed player is dead.
	/// </summary>
	public float grayscaleTarget
	{
		get { return m_fGrayscaleTarget; }
		set { m_fGrayscaleTarget = Mathf.Clamp01(value); }
	}

	//------------------------------------------------------------------------------
	// 이벤트
	//------------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		// Only the match turns it on (Init); SAUserManager reads enabled as "in a match".
		enabled = false;

		_SetPhotonCallback();

		if (null == m_coroutineMatching)
			m_coroutineMatching = StartCoroutine(OnMatching());
	}

	void Update()
	{
		if (false == m_IsInit)
			return;

		_UpdateGameOver();
		_UpdateRespawn();
		_UpdateGrayscale();
	}

	void LateUpdate()
	{
		if (false == m_IsInit)
			return;

		SACamera cam = SACamera.Inst;
		SAObjectPlayer target = objPlayerTarget;
		if (null != cam && null != target)
			cam.target = target.tmCache;
	}

	//------------------------------------------------------------------------------
	// 초기화
	//------------------------------------------------------------------------------
	/// <summary>
	/// Starts the match in the map's scene: map on, start positions, players active, pending room
	/// data applied.
	/// </summary>
	public void Init()
	{
		_SetPhotonCallback();

		if (null == m_map)
			LoadMap();

		m_IsInit = true;
		m_IsGameOver = false;
		m_IsShowResult = false;
		m_cameraShake = null;
		m_grayscale = null;
		enabled = true;

		// Players that joined in the loading scene are all known now.
		if (0 == m_hashPlayer.Count)
			_AddAllPlayer();

		// A map whose authored parts are missing must not keep the players from starting.
		try
		{
			_InitMap();
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}

		ActivePlayer();

		if (null != m_pendingRoom)
		{
			SAData.S_Room room = m_pendingRoom;
			m_pendingRoom = null;
			_ApplyRoom(room);
		}

		// 점수 UI
		_UpdateScoreUI();
	}

	private void _InitMap()
	{
		if (null == m_map)
			return;

		m_map.gameObject.SetActive(true);
		m_map.Init();
		m_map.MakePlayerRespawnShuffle(roomJoinBeginTime);

		// Start positions: the same slots on every client (SAPlayRespawnPos sorts by user id). A
		// running match's positions come with its room data instead.
		if (null != m_pendingRoom)
			return;

		m_respawnPos.Init();
		foreach (var pair in m_hashPlayer)
		{
			if (null == pair.Value)
				continue;

			Vector3 pos;
			Quaternion rot;
			m_respawnPos.GetPos(pair.Key, out pos, out rot);
			_SetPlayerPos(pair.Value, pos, rot);
		}
	}

	/// <summary>
	/// Loads the map prefab of csvMap under this object (kept hidden until Init).
	/// </summary>
	public void LoadMap()
	{
		if (null != m_map)
		{
			m_map.Destroy();
			pool.Remove(m_map.gameObject, tmCache);
			m_map = null;
		}

		if (string.IsNullOrEmpty(csvMap.prefab.value))
			return;

		GameObject go = pool.Add(csvMap.prefab.value, false, tmCache);
		if (null == go)
			return;

		m_map = go.GetComponent<SAMap>();
		if (null == m_map)
		{
			switch (csvMap.type.value)
			{
				case SACSVMap.E_TYPE.Blackout:	m_map = go.AddComponent<SAMapBlackout>();	break;
				case SACSVMap.E_TYPE.Practice:	m_map = go.AddComponent<SAMapPractice>();	break;
				default:						m_map = go.AddComponent<SAMapAntenna>();	break;
			}
		}

		Transform tm = go.transform;
		tm.localPosition = Vector3.zero;
		tm.localRotation = Quaternion.identity;
		tm.localScale = Vector3.one;
	}

	/// <summary>
	/// Shows and starts every player; AI players (no sync object) get their AI on. Also the way a
	/// single-user room comes back after a rejoin.
	/// </summary>
	public void ActivePlayer()
	{
		m_objMyPlayer = null;

		foreach (var pair in m_hashPlayer)
		{
			SAObjectPlayer obj = pair.Value;
			if (null == obj)
				continue;

			if (false == obj.gameObject.activeSelf)
			{
				obj.gameObject.SetActive(true);
				// Hidden while loading: the skill list that its OnDisable dropped comes back.
				obj.skill.Init(obj.csvWeapon.defaultAttackID.value, obj.csvWeapon.skillID.value, obj.csvChar.skillID.value);
			}

			obj.enabled = true;
			obj.team = GetTeam(pair.Key);

			if (null == obj.objSync)
				obj.objectAI.enabled = true;
		}

		SAObjectPlayer my = myPlayer;
		if (null != my && null != SACamera.Inst)
			SACamera.Inst.target = my.tmCache;
	}

	//------------------------------------------------------------------------------
	// 해제
	//------------------------------------------------------------------------------
	public void Destroy()
	{
		Destroy(true);
	}

	/// <summary>
	/// Clears the match: players, counters, scores, teams, times, managers and the map. With
	/// IsReleasePool the pool's idle copies are destroyed too (leaving the match's scenes);
	/// without, only the room state is dropped (matching cancelled in the lobby). csvMap stays: the
	/// team-make popup keeps its map id.
	/// </summary>
	public void Destroy(bool IsReleasePool)
	{
		m_IsInit = false;
		m_IsGameOver = false;
		m_IsShowResult = false;
		m_IsSendAIPlayer = false;
		m_pendingRoom = null;
		enabled = false;

		if (null != m_coroutineResult)
		{
			StopCoroutine(m_coroutineResult);
			m_coroutineResult = null;
		}

		m_summon.Destroy();
		m_monster.Destroy();
		m_bullet.Destroy();
		m_like.Destroy();
		m_weaponItem.Destroy();
		m_aiPlayer.Destroy();
		m_respawnPos.Destroy();

		// 플레이어
		List<int> listIndex = new List<int>(m_hashPlayer.Keys);
		for (int i = 0; i < listIndex.Count; ++i)
			RemoveObjectPlayer(listIndex[i]);
		m_hashPlayer.Clear();
		m_hashPlayerInfo.Clear();
		m_hashTeam.Clear();
		m_objMyPlayer = null;

		// 카운터
		m_hashKillCount.Clear();
		m_hashDeathCount.Clear();
		m_hashRepairCount.Clear();
		m_hashLikeInputCount.Clear();
		m_hashDestroyItemBoxCount.Clear();
		m_hashDestroyAntennaCount.Clear();
		m_hashDestroyDefenceCount.Clear();
		m_hashUseRocketCount.Clear();
		m_hashUseCharSkill.Clear();
		m_hashUseWeaponSkill.Clear();
		m_listDeathTime.Clear();

		m_cvRedScore.value = 0;
		m_cvBlueScore.value = 0;
		roomJoinBeginTime = 0;
		matchSettingEnterTime = 0;
		m_nRoomPlayerCount = -1;

		// 맵
		if (null != m_map)
		{
			m_map.Destroy();
			pool.Remove(m_map.gameObject, tmCache);
			m_map = null;
		}

		grayscaleTarget = 0f;
		if (null != m_grayscale)
			m_grayscale.amount = 0f;
		m_cameraShake = null;
		m_grayscale = null;

		if (IsReleasePool)
			pool.Clear();
	}

	/// <summary>
	/// Leaves the Photon room; the scene's leave-room callback tears the match down.
	/// </summary>
	public void LeaveRoom()
	{
		if (GSingletonPun<GPhotonManager>.Inst.inRoom && null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
			GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync = false;

		GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
	}

	//------------------------------------------------------------------------------
	// 플레이어
	//------------------------------------------------------------------------------
	/// <summary>
	/// Adds (or updates) the character of a room member (objSync set) or of an AI player (objSync
	/// null). A changed character or costume makes a new one.
	/// </summary>
	public SAObjectPlayer AddObjectPlayer(int index, int charID, int charLevel, int weaponID, int weaponLevel, int costumeID, int costumeLevel, SAObjectSync objSync)
	{
		// A member whose setting has not arrived yet has no character to show.
		if (0 == charID)
			return null;

		SAObjectPlayer obj = FindObjectPlayer(index);
		if (null != obj && (obj.csvChar.id.value != charID || obj.csvCostume.id.value != costumeID))
		{
			RemoveObjectPlayer(index);
			obj = null;
		}

		bool IsNew = (null == obj);
		if (IsNew)
		{
			string prefab = (0 != costumeID) ?
				GSingleton<SACSVManager>.Inst.costume.GetData(costumeID).prefab.value :
				GSingleton<SACSVManager>.Inst.character.GetData(charID).prefab.value;

			obj = pool.Add<SAObjectPlayer>(prefab, true, tmCache);
			if (null == obj)
				return null;

			m_hashPlayer[index] = obj;
		}

		obj.index = index;
		obj.objSync = objSync;
		if (null != objSync)
		{
			objSync.objSrc = obj;
			// The sync object moves the character: its position and rotation drive this transform.
			objSync.tmTarget = obj.tmCache;
		}
		obj.team = GetTeam(index);

		SAAIPlayerManager.S_Data aiData = m_aiPlayer.Find(index);
		if (null != aiData)
			obj.nickName = aiData.nickName;

		if (IsNew)
		{
			obj.Init(charID, charLevel, costumeID, costumeLevel, weaponID, weaponLevel);
			obj.tmCache.localScale = Vector3.one;
			if (null != objSync)
			{
				obj.tmCache.position = objSync.position;
				obj.tmCache.rotation = objSync.rotation;
			}
		}
		else if (obj.csvWeapon.id.value != weaponID || obj.csvWeaponLevel.level.value != weaponLevel)
		{
			obj.LoadWeapon(weaponID, weaponLevel);
		}
		// the name, HP and MP bar over the player, shown as the player's gauge is (hidden with
		// the player's release, so the pooled widget goes back to the pool)
		obj.uiName.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);

		// 결과 화면용 정보
		S_PlayerInfo info = null;
		if (false == m_hashPlayerInfo.TryGetValue(index, out info))
		{
			info = new S_PlayerInfo();
			m_hashPlayerInfo.Add(index, info);
		}
		info.index = index;
		info.isAI = (null != aiData);
		info.uid = string.Empty;
		if (null == aiData)
		{
			PhotonPlayer player = GSingletonPun<GPhotonManager>.Inst.GetPlayerData(index);
			if (null != player && null != player.UserId)
				info.uid = player.UserId;
		}
		info.nickName = obj.nickName;
		info.team = obj.team;
		info.charID = charID;
		info.charLevel = charLevel;
		info.costumeID = costumeID;
		info.costumeLevel = costumeLevel;
		info.weaponID = weaponID;
		info.weaponLevel = weaponLevel;

		if (GSingletonPun<GPhotonManager>.Inst.inRoom && index == GSingletonPun<GPhotonManager>.Inst.localUser.ID)
			m_objMyPlayer = obj;

		// Before Init (loading scene) the characters wait hidden; a player coming in during the
		// match starts at once.
		if (m_IsInit)
		{
			if (IsNew && null != m_map)
			{
				Vector3 pos;
				Quaternion rot;
				try
				{
					m_map.GetPlayerRespawnPos(obj.team, out pos, out rot, roomJoinBeginTime + index);
					_SetPlayerPos(obj, pos, rot);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
			obj.enabled = true;
			if (null == objSync)
				obj.objectAI.enabled = true;
		}
		else if (IsNew)
		{
			obj.gameObject.SetActive(false);
		}

		return obj;
	}

	public void RemoveObjectPlayer(int index)
	{
		SAObjectPlayer obj = null;
		if (false == m_hashPlayer.TryGetValue(index, out obj))
			return;

		m_hashPlayer.Remove(index);
		if (m_objMyPlayer == obj)
			m_objMyPlayer = null;

		if (null == obj)
			return;

		if (null != obj.objSync && obj.objSync.objSrc == obj)
			obj.objSync.objSrc = null;
		obj.objSync = null;

		obj.Destroy();
		pool.Remove(obj.gameObject, tmCache);
	}

	public SAObjectPlayer FindObjectPlayer(int index)
	{
		SAObjectPlayer obj = null;
		if (m_hashPlayer.TryGetValue(index, out obj))
			return obj;
		return null;
	}

	public S_PlayerInfo FindPlayerInfo(int index)
	{
		S_PlayerInfo info = null;
		if (m_hashPlayerInfo.TryGetValue(index, out info))
			return info;
		return null;
	}

	/// <summary>
	/// Adds every room member whose setting has arrived, then every AI player: what SceneLoading
	/// does at a fresh start, and what a client joining a running room needs before its data.
	/// </summary>
	private void _AddAllPlayer()
	{
		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		if (false == photon.inRoom)
			return;

		PhotonPlayer[] list = photon.roomPlayerList;
		for (int i = 0; i < list.Length; ++i)
		{
			SAObjectSync obj = photon.GetPlayerObject(list[i].ID) as SAObjectSync;
			if (null == obj)
				continue;

			AddObjectPlayer(list[i].ID,
				obj.settingRoomCharID.value, obj.settingRoomCharLevel.value,
				obj.settingRoomWeaponID.value, obj.settingRoomWeaponLevel.value,
				obj.settingRoomCostumeID.value, obj.settingRoomCostumeLevel.value,
				obj);
		}

		foreach (var ai in m_aiPlayer.hashPlayer)
		{
			AddObjectPlayer(ai.Value.index,
				ai.Value.charID, m_aiPlayer.GetCharLevel(ai.Key),
				ai.Value.weaponID, m_aiPlayer.GetWeaponLevel(ai.Key),
				ai.Value.costumeID, m_aiPlayer.GetCostumeLevel(ai.Key),
				null);
		}
	}

	private void _SetPlayerPos(SAObjectPlayer obj, Vector3 pos, Quaternion rot)
	{
		if (null != obj.objSync)
		{
			obj.objSync.position = pos;
			obj.objSync.rotation = rot;
			obj.objSync.ResetPos();
			obj.objSync.ResetTargetPos();
		}
		obj.tmCache.position = pos;
		obj.tmCache.rotation = rot;
	}

	//------------------------------------------------------------------------------
	// 팀
	//------------------------------------------------------------------------------
	public PunTeams.Team GetTeam(int index)
	{
		PunTeams.Team team = PunTeams.Team.none;
		if (m_hashTeam.TryGetValue(index, out team))
			return team;
		return PunTeams.Team.none;
	}

	public void SetTeam(int index, PunTeams.Team team)
	{
		m_hashTeam[index] = team;

		SAObjectPlayer obj = FindObjectPlayer(index);
		if (null != obj)
			obj.team = team;

		S_PlayerInfo info = FindPlayerInfo(index);
		if (null != info)
			info.team = team;
	}

	/// <summary>
	/// Room members (not AI) on the team.
	/// </summary>
	public List<int> GetTeamList(PunTeams.Team team)
	{
		List<int> list = new List<int>();
		if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
			return list;

		PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		for (int i = 0; i < players.Length; ++i)
		{
			PunTeams.Team value;
			if (m_hashTeam.TryGetValue(players[i].ID, out value) && value == team)
				list.Add(players[i].ID);
		}
		list.Sort();
		return list;
	}

	/// <summary>
	/// Gives a team to every room member without one, the same way on every client: free-for-all
	/// maps have none; team maps put the room owner's party (room property "Team") together on
	/// blue, then each other member (by actor id) on the smaller side, each side holding at most
	/// half the map's places.
	/// </summary>
	public void UpdateTeamIndex()
	{
		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		if (false == photon.inRoom)
			return;

		PhotonPlayer[] players = photon.roomPlayerList;
		List<PhotonPlayer> listPlayer = new List<PhotonPlayer>(players);
		listPlayer.Sort((lhs, rhs) => lhs.ID.CompareTo(rhs.ID));

		if (SACSVMap.E_MODE.Team != csvMap.mode.value)
		{
			for (int i = 0; i < listPlayer.Count; ++i)
			{
				if (false == m_hashTeam.ContainsKey(listPlayer[i].ID))
					SetTeam(listPlayer[i].ID, PunTeams.Team.none);
			}
			return;
		}

		List<string> listParty = new List<string>();
		string strParty = photon.GetRoomProperties<string>(SAProperties.Team);
		if (false == string.IsNullOrEmpty(strParty))
		{
			try
			{
				List<string> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(strParty);
				if (null != list)
					listParty = list;
			}
			catch (System.Exception e)
			{
				Debug.LogWarningFormat("SAPlayManager.UpdateTeamIndex party={0} error={1}", strParty, e.Message);
			}
		}

		int nHalf = Mathf.Max(1, csvMap.maxUser.value / 2);
		int nBlue = 0;
		int nRed = 0;
		foreach (var pair in m_hashTeam)
		{
			if (PunTeams.Team.blue == pair.Value) nBlue++;
			else if (PunTeams.Team.red == pair.Value) nRed++;
		}

		// 파티 먼저
		for (int i = 0; i < listPlayer.Count; ++i)
		{
			PhotonPlayer player = listPlayer[i];
			if (m_hashTeam.ContainsKey(player.ID) || false == listParty.Contains(player.UserId ?? string.Empty))
				continue;

			PunTeams.Team team = (nBlue < nHalf) ? PunTeams.Team.blue : PunTeams.Team.red;
			SetTeam(player.ID, team);
			if (PunTeams.Team.blue == team) nBlue++; else nRed++;
		}

		for (int i = 0; i < listPlayer.Count; ++i)
		{
			PhotonPlayer player = listPlayer[i];
			if (m_hashTeam.ContainsKey(player.ID))
				continue;

			PunTeams.Team team = (nBlue <= nRed && nBlue < nHalf) || nRed >= nHalf ? PunTeams.Team.blue : PunTeams.Team.red;
			SetTeam(player.ID, team);
			if (PunTeams.Team.blue == team) nBlue++; else nRed++;
		}
	}

	/// <summary>
	/// The local player's index: the character's, or the Photon actor's before it exists.
	/// </summary>
	private static int myIndex
	{
		get
		{
			if (false == IsValid())
				return -1;

			if (null != g_Instance.myPlayer)
				return g_Instance.myPlayer.index;

			if (GSingletonPun<GPhotonManager>.IsValid())
			{
				GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
				if (null != photon.objMyPlayer && null != photon.objMyPlayer.photonView)
					return photon.objMyPlayer.photonView.ownerId;
				if (null != photon.localUser)
					return photon.localUser.ID;
			}
			return -1;
		}
	}

	/// <summary>
	/// Is the player with this index on the local player's side? Team "none" (free-for-all) sides
	/// with nobody but itself.
	/// </summary>
	public static bool IsSameTeam(int index)
	{
		return IsSameTeam(myIndex, index);
	}

	public static bool IsSameTeam(PunTeams.Team team)
	{
		if (PunTeams.Team.none == team)
			return false;

		return Inst.GetTeam(myIndex) == team;
	}

	public static bool IsSameTeam(int lhs, int rhs)
	{
		if (lhs == rhs)
			return true;

		PunTeams.Team teamLhs = Inst.GetTeam(lhs);
		if (PunTeams.Team.none == teamLhs)
			return false;

		return teamLhs == Inst.GetTeam(rhs);
	}

	/// <summary>
	/// Nearest first, by the searchDistance the AI sets before sorting.
	/// </summary>
	public static int CompareDistance(SAObject lhs, SAObject rhs)
	{
		return lhs.searchDistance.CompareTo(rhs.searchDistance);
	}

	//------------------------------------------------------------------------------
	// 카운터
	//------------------------------------------------------------------------------
	public int GetCountInfo(Dictionary<int, int> hash, int index)
	{
		int count = 0;
		if (null != hash && hash.TryGetValue(index, out count))
			return count;
		return 0;
	}

	/// <summary>
	/// All uses by the player, whatever the character or weapon.
	/// </summary>
	public int GetCountInfo(Dictionary<int, Dictionary<int, int>> hash, int index)
	{
		Dictionary<int, int> hashID = null;
		if (null == hash || false == hash.TryGetValue(index, out hashID) || null == hashID)
			return 0;

		int count = 0;
		foreach (var pair in hashID)
			count += pair.Value;
		return count;
	}

	/// <summary>
	/// Uses of one character or weapon id by the player; id 0 counts them all.
	/// </summary>
	public int GetCountInfo(Dictionary<int, Dictionary<int, int>> hash, int id, int index)
	{
		if (0 == id)
			return GetCountInfo(hash, index);

		Dictionary<int, int> hashID = null;
		if (null == hash || false == hash.TryGetValue(index, out hashID) || null == hashID)
			return 0;

		int count = 0;
		if (hashID.TryGetValue(id, out count))
			return count;
		return 0;
	}

	public void UpdateCountInfo(Dictionary<int, int> hash, int index, int count)
	{
		if (null == hash)
			return;

		int value = 0;
		hash.TryGetValue(index, out value);
		hash[index] = value + count;
	}

	public void UpdateCountInfo(Dictionary<int, Dictionary<int, int>> hash, int index, int id, int count)
	{
		if (null == hash)
			return;

		Dictionary<int, int> hashID = null;
		if (false == hash.TryGetValue(index, out hashID) || null == hashID)
		{
			hashID = new Dictionary<int, int>();
			hash[index] = hashID;
		}

		int value = 0;
		hashID.TryGetValue(id, out value);
		hashID[id] = value + count;
	}

	//------------------------------------------------------------------------------
	// 점수
	//------------------------------------------------------------------------------
	public int GetScore(PunTeams.Team team)
	{
		switch (team)
		{
			case PunTeams.Team.red:		return m_cvRedScore.value;
			case PunTeams.Team.blue:	return m_cvBlueScore.value;
		}
		return 0;
	}

	public void UpdateScore(PunTeams.Team team, int score)
	{
		switch (team)
		{
			case PunTeams.Team.red:		m_cvRedScore.value += score;	break;
			case PunTeams.Team.blue:	m_cvBlueScore.value += score;	break;
			default:					return;
		}

		_UpdateScoreUI();
	}

	private void _UpdateScoreUI()
	{
		if (false == m_IsInit || SACSVMap.E_MODE.Team != csvMap.mode.value)
			return;

		SAUIPlayStatus uiStatus = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>();
		if (null == uiStatus)
			return;

		uiStatus.OnUpdateScoreBlueCB(m_cvBlueScore.value);
		uiStatus.OnUpdateScoreRedCB(m_cvRedScore.value);
	}

	/// <summary>
	/// Gives like points to a player (the setter keeps them in 0..20).
	/// </summary>
	public void UpdateLikePoint(int index, int point)
	{
		SAObjectPlayer obj = FindObjectPlayer(index);
		if (null == obj || 0 >= obj.hp)
			return;

		obj.likePoint += point;
	}

	/// <summary>
	/// The local player's result. Team maps: the room's "WinTeam" once the match is decided,
	/// otherwise the scores. Blackout: a win for the last one standing.
	/// </summary>
	public E_RESULT GetWinResuit()
	{
		SAObjectPlayer my = myPlayer;
		if (null == my)
			return E_RESULT.Total;

		if (SACSVMap.E_TYPE.Blackout == csvMap.type.value)
		{
			if (null == FindDeathTimestamp(my.index) && 0 < my.hp && 1 >= playerJoinCount - deathTimeCount)
				return E_RESULT.Win;
			return E_RESULT.Lose;
		}

		PunTeams.Team myTeam = GetTeam(my.index);
		if (GSingletonPun<GPhotonManager>.Inst.ContainsRoomProperties(SAProperties.WinTeam))
		{
			PunTeams.Team winTeam = (PunTeams.Team)GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>(SAProperties.WinTeam);
			if (PunTeams.Team.none == winTeam)
				return E_RESULT.Draw;
			return (winTeam == myTeam) ? E_RESULT.Win : E_RESULT.Lose;
		}

		PunTeams.Team otherTeam = (PunTeams.Team.red == myTeam) ? PunTeams.Team.blue : PunTeams.Team.red;
		int myScore = GetScore(myTeam);
		int otherScore = GetScore(otherTeam);
		if (myScore > otherScore)
			return E_RESULT.Win;
		if (myScore < otherScore)
			return E_RESULT.Lose;
		return E_RESULT.Draw;
	}

	private PunTeams.Team _GetWinTeam()
	{
		int red = GetScore(PunTeams.Team.red);
		int blue = GetScore(PunTeams.Team.blue);
		if (red > blue)
			return PunTeams.Team.red;
		if (blue > red)
			return PunTeams.Team.blue;
		return PunTeams.Team.none;
	}

	/// <summary>
	/// Team maps end at the limit time or when a side reaches the target score; Blackout ends when
	/// one player is left. The result screen follows (in Blackout also when the local player dies).
	/// </summary>
	private void _UpdateGameOver()
	{
		GPhotonManager photon = GSingletonPun<GPhotonManager>.Inst;
		if (false == photon.inRoom || 0 == photon.roomUpdateTimestamp || 0 == m_hashPlayer.Count)
			return;

		if (false == m_IsGameOver)
		{
			bool IsOver = false;
			if (SACSVMap.E_TYPE.Blackout == csvMap.type.value)
			{
				IsOver = 1 < playerJoinCount && deathTimeCount >= playerJoinCount - 1;
			}
			else
			{
				if (photon.ContainsRoomProperties(SAProperties.WinTeam))
					IsOver = true;
				else if (0f < csvMap.limitTime.value && progressTime >= csvMap.startDelay.value + csvMap.limitTime.value)
					IsOver = true;
				else if (0 < csvMap.target.value && (csvMap.target.value <= GetScore(PunTeams.Team.red) || csvMap.target.value <= GetScore(PunTeams.Team.blue)))
					IsOver = true;

				if (IsOver && photon.isMasterClient && false == photon.ContainsRoomProperties(SAProperties.WinTeam))
					photon.SetRoomProperties(SAProperties.WinTeam, (int)_GetWinTeam(), false);
			}

			if (IsOver)
				m_IsGameOver = true;
		}

		if (false == m_IsShowResult && null != myPlayer)
		{
			bool IsShow = m_IsGameOver;
			if (false == IsShow && SACSVMap.E_TYPE.Blackout == csvMap.type.value && null != FindDeathTimestamp(myPlayer.index))
			{
				SAObjectSync objSync = photon.objMyPlayer as SAObjectSync;
				IsShow = (null == objSync || false == objSync.inGameReward.value);
			}

			if (IsShow && null == m_coroutineResult)
				m_coroutineResult = StartCoroutine(OnShowResult());
		}
	}

	IEnumerator OnShowResult()
	{
		m_IsShowResult = true;

		// A moment for the last hit to be seen.
		yield return new WaitForSeconds(2f);

		if (m_IsInit && null != myPlayer)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);
		}

		m_coroutineResult = null;
	}

	//------------------------------------------------------------------------------
	// 블랙아웃 사망 순서
	//------------------------------------------------------------------------------
	/// <summary>
	/// Records a player's death once; the rank follows the order of death (the first to die gets
	/// the last place).
	/// </summary>
	public void AddDeathTimestamp(int playerID, string nickName, int charID, int charLevel, int weaponID, int weaponLevel, int killCount, int timestamp)
	{
		if (null != FindDeathTimestamp(playerID))
			return;

		SAData.S_DeathTime data = new SAData.S_DeathTime();
		data.playerID = playerID;
		data.szNick = Encoding.UTF8.GetBytes(nickName ?? string.Empty);
		data.charID = charID;
		data.charLevel = charLevel;
		data.weaponID = weaponID;
		data.weaponLevel = weaponLevel;
		data.killCount = killCount;
		data.timestamp = timestamp;
		m_listDeathTime.Add(data);

		_UpdateDeathRank();
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().OnUpdateDeathCountCB(deathTimeCount);
	}

	public SAData.S_DeathTime FindDeathTimestamp(int playerID)
	{
		for (int i = 0; i < m_listDeathTime.Count; ++i)
		{
			if (m_listDeathTime[i].playerID == playerID)
				return m_listDeathTime[i];
		}
		return null;
	}

	private void _UpdateDeathRank()
	{
		// Earliest death first; equal times keep the order they came in.
		List<SAData.S_DeathTime> listSort = new List<SAData.S_DeathTime>(m_listDeathTime);
		m_listDeathTime.Clear();
		for (int i = 0; i < listSort.Count; ++i)
		{
			int pos = m_listDeathTime.Count;
			while (0 < pos && m_listDeathTime[pos - 1].timestamp > listSort[i].timestamp)
				pos--;
			m_listDeathTime.Insert(pos, listSort[i]);
		}

		int count = Mathf.Max(playerJoinCount, m_listDeathTime.Count);
		for (int i = 0; i < m_listDeathTime.Count; ++i)
			m_listDeathTime[i].rank = count - i;
	}

	//------------------------------------------------------------------------------
	// 맵
	//------------------------------------------------------------------------------
	/// <summary>
	/// Where a thrown object coming from 'from' lands near 'target': short of a wall in between,
	/// on the floor below.
	/// </summary>
	public Vector3 GetFloorPos(Vector3 from, Vector3 target)
	{
		Vector3 dir = target - from;
		dir.y = 0f;
		float distance = dir.magnitude;

		RaycastHit hit;
		if (0.0001f < distance)
		{
			dir /= distance;
			int maskWall = SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_Wall] | SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject];
			if (Physics.Raycast(from + Vector3.up * 0.5f, dir, out hit, distance, maskWall))
			{
				float fDist = Mathf.Max(0f, hit.distance - 0.5f);
				target = from + dir * fDist;
			}
		}

		// the floor (the map's ground and room floors), not a character or an object standing there
		target.y = from.y;
		if (Physics.Raycast(target + Vector3.up * 5f, Vector3.down, out hit, 20f, LayerMask.GetMask("BG", "Room")))
			target.y = hit.point.y;

		return target;
	}

	/// <summary>
	/// Seconds before a dead player comes back: the practice time on practice maps, otherwise the
	/// base time plus the table's addition for the deaths so far.
	/// </summary>
	public float GetPlayerRespawnTime(int index)
	{
		if (SACSVMap.E_TYPE.Practice == csvMap.type.value)
			return SAConfig.PRACTICE_PLAYER_RESPAWN_TIME;

		int deathCount = GetCountInfo(m_hashDeathCount, index);
		return SAConfig.PLAYER_RESPAWN_TIME + GSingleton<SACSVManager>.Inst.inGameRespawn.GetData(deathCount);
	}

	/// <summary>
	/// Highest user level on the team (room members' "UL" property, the AI's assigned level).
	/// </summary>
	private int _GetTeamUserLevel(PunTeams.Team team)
	{
		int level = 0;
		foreach (var pair in m_hashPlayer)
		{
			if (GetTeam(pair.Key) != team)
				continue;

			int userLevel = (null != m_aiPlayer.Find(pair.Key)) ?
				m_aiPlayer.GetUserLevel(pair.Key) :
				GSingletonPun<GPhotonManager>.Inst.GetPlayerProperties<int>(pair.Key, SAProperties.UserLevel);
			level = Mathf.Max(level, userLevel);
		}
		return level;
	}

	private SACSVUserLevel.S_Data _GetTeamUserLevelData(PunTeams.Team team)
	{
		return GSingleton<SACSVManager>.Inst.userLevel.GetData(_GetTeamUserLevel(team));
	}

	public int GetAntennaIncHP(PunTeams.Team team)		{ return _GetTeamUserLevelData(team).towerHPInc.value; }
	public int GetDefenceIncHP(PunTeams.Team team)		{ return _GetTeamUserLevelData(team).defenceHPInc.value; }
	public int GetDefenceIncAttack(PunTeams.Team team)	{ return _GetTeamUserLevelData(team).defenceAtkInc.value; }
	public int GetCannonIncAttack(PunTeams.Team team)	{ return _GetTeamUserLevelData(team).cannonAtkInc.value; }

	//------------------------------------------------------------------------------
	// 아이템
	//------------------------------------------------------------------------------
	/// <summary>
	/// A player picks up an in-game item: hp/mp/sp, its buffs (the enemy buff goes to the other
	/// side), a repair battery, or a weapon-change item (with its random buff).
	/// </summary>
	public void GetItem(int ownerId, int itemID, int createTime, int timestamp)
	{
		SAObjectPlayer obj = FindObjectPlayer(ownerId);
		if (null == obj || 0 >= obj.hp)
			return;

		SACSVInGameItem.S_Data csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(itemID);
		if (0 == csv.id.value)
			return;

		int buffTimestamp = (0 != timestamp) ? timestamp : GSingletonPun<GPhotonManager>.Inst.timeStamp;

		if (0f < csv.hp.value)
		{
			// Up to 1 the value is a share of the max HP, above it a number of points.
			int heal = (1f >= csv.hp.value) ? Mathf.CeilToInt(obj.maxHP * csv.hp.value) : Mathf.CeilToInt(csv.hp.value);
			obj.hp = Mathf.Min(obj.maxHP, obj.hp + heal);
		}
		if (0 != csv.mp.value)
			obj.skillSlot.mp = Mathf.Max(0, obj.skillSlot.mp + csv.mp.value);
		if (0 != csv.sp.value)
			obj.skillSlot.sp = Mathf.Max(0, obj.skillSlot.sp + csv.sp.value);

		if (0 != csv.buffID.value)
			obj.buff.Add(csv.buffID.value, itemID, 0, 0, buffTimestamp);

		if (0 != csv.buffIDEnemy.value)
		{
			foreach (var pair in m_hashPlayer)
			{
				if (null == pair.Value || 0 >= pair.Value.hp || IsSameTeam(ownerId, pair.Key))
					continue;
				pair.Value.buff.Add(csv.buffIDEnemy.value, itemID, 0, 0, buffTimestamp);
			}
		}

		if (0f < csv.regenSpeed.value)
			obj.repairItemID = itemID;

		if (csv.weaponChange.value)
		{
			obj.enableWeaponChange = true;

			// The random buff is drawn from the shared times, so every client draws the same one.
			// The rate past the buffs' is the weapon change's (SACSVInGameItem), drawn as buff id 0.
			int total = 0;
			for (int i = 0; i < csv.weaponChangeRandomRate.Length; ++i)
				total += csv.weaponChangeRandomRate[i].value;

			int buffID = 0;
			if (0 < total)
			{
				Random.InitState(createTime + timestamp + ownerId);
				int rand = Random.Range(0, total);
				for (int i = 0; i < csv.weaponChangeRandomRate.Length; ++i)
				{
					rand -= csv.weaponChangeRandomRate[i].value;
					if (0 > rand)
					{
						buffID = i < csv.weaponChangeRandomBuffID.Length ? csv.weaponChangeRandomBuffID[i].value : 0;
						break;
					}
				}
			}
			obj.AddGetRandomItem(buffID, itemID, buffTimestamp);
		}

		if (obj == myPlayer && false == string.IsNullOrEmpty(csv.sound.value))
			GSingletonMono<GSoundManager>.Inst.Add(csv.sound.value);
	}

	//------------------------------------------------------------------------------
	// 연출
	//------------------------------------------------------------------------------
	/// <summary>
	/// The followed player dead and waiting to respawn: the respawn screen, which turns the grayscale
	/// on until the wait is over.
	/// </summary>
	private void _UpdateRespawn()
	{
		SAObjectPlayer target = objPlayerTarget;
		if (m_IsGameOver || null == target || 0 < target.hp || GSingletonPun<GPhotonManager>.Inst.timeStamp >= target.respawnTimestamp)
			return;
		SAUIPlayRespawn respawn = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayRespawn>();
		if (false == respawn.isShow)
			respawn.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
	}

	private void _UpdateGrayscale()
	{
		if (null == m_grayscale && null != Camera.main)
			m_grayscale = Camera.main.GetComponent<GGrayscale>();
		if (null == m_grayscale)
			return;

		m_grayscale.amount = Mathf.MoveTowards(m_grayscale.amount, m_fGrayscaleTarget, Time.unscaledDeltaTime * 2f);
		bool IsOn = 0f < m_grayscale.amount;
		if (m_grayscale.enabled != IsOn)
			m_grayscale.enabled = IsOn;
	}
}
