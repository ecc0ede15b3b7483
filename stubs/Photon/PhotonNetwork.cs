// Stand-in for Photon PUN (PhotonNetwork, Room, NetworkingPeer): an in-process server for this one client; rooms, properties, RPCs, events and PUN's callbacks, delivered from the frame loop; who else is online (FindFriends) comes from the game server stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkingPeer : PhotonPeer
{
	public ClientState State { get; internal set; } = ClientState.PeerCreated;
	public string MasterServerAddress { get; internal set; }
	public string mAppVersion { get; internal set; }
	public override int RoundTripTime { get { return PhotonNetwork.StandInPing; } }
	/// <summary>
	/// Only Disconnected or Connected here, chosen from ClientState, so Disconnecting still counts
	/// as Connected; Photon's peer also reports Connecting, InitializingApplication and
	/// Disconnecting while the link is built or closed.
	/// </summary>
	public override PeerStateValue PeerState
	{
		get { return (State == ClientState.PeerCreated || State == ClientState.Disconnected) ? PeerStateValue.Disconnected : PeerStateValue.Connected; }
	}
	public int ServerTimeInMilliSeconds { get { return PhotonNetwork.ServerTimestamp; } }
}

/// <summary>The room this client is in: reads and writes the in-process server's record.</summary>
public class Room : RoomInfo
{
	internal readonly PhotonNetwork.ServerRoom server;

	internal Room(PhotonNetwork.ServerRoom serverRoom) { server = serverRoom; }

	public override string Name { get { return server.name; } }
	public override int PlayerCount { get { return server.actors.Count; } }
	public override Hashtable CustomProperties { get { return server.props; } }
	public override int MaxPlayers { get { return server.maxPlayers; } set { server.maxPlayers = (byte)value; PhotonNetwork.RoomListChanged(); } }
	public override bool IsOpen { get { return server.open; } set { server.open = value; PhotonNetwork.RoomListChanged(); } }
	public override bool IsVisible { get { return server.visible; } set { server.visible = value; PhotonNetwork.RoomListChanged(); } }
	public int EmptyRoomTtl { get { return server.emptyRoomTtl; } set { server.emptyRoomTtl = value; } }
	public int PlayerTtl { get { return server.playerTtl; } set { server.playerTtl = value; } }
	public bool AutoCleanUp { get { return server.cleanupCacheOnLeave; } }
	public string[] PropertiesListedInLobby { get { return server.lobbyProps; } }
	public string[] ExpectedUsers { get { return server.expectedUsers; } }

	/// <summary>
	/// webForward is ignored in this stub; PUN passes it on so that Photon forwards the change to
	/// the app's web hooks.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (null == propertiesToSet)
			return;
		PhotonNetwork.SetRoomProperties(server, propertiesToSet, expectedValues);
	}

	public void SetPropertiesListedInLobby(string[] propsListedInLobby)
	{
		server.lobbyProps = propsListedInLobby ?? new string[0];
		PhotonNetwork.RoomListChanged();
	}

	public void ClearExpectedUsers() { server.expectedUsers = null; }
}

/// <summary>PUN's static API. The "server" lives in this process; its answers and PUN's callbacks come on later frames, from a hidden runner object.</summary>
public static class PhotonNetwork
{
	public const string versionPUN = "1.88";
	public const int MAX_VIEW_IDS = 1000;

	// ---- stand-in settings (a test or the host may set them) ----
	/// <summary>Round trip time reported by GetPing and networkingPeer.RoundTripTime, in ms.</summary>
	public static int StandInPing = 0;
	/// <summary>When true, the server refuses connections as Photon does when the app's CCU limit is reached.</summary>
	public static bool StandInMaxCcuReached = false;
	/// <summary>User ids of other players connected to the Photon server, in its lobby (another client, as a test's peer would be): FindFriends reports them online and in no room, as it does those the server stand-in knows.</summary>
	public static readonly HashSet<string> StandInOnline = new HashSet<string>();
	/// <summary>Time one server round trip takes (connect, join, leave steps), in ms; 0 = the next frame.</summary>
	public static int StandInStepMs = 30;
	/// <summary>Base URL of the web service that WebRpc calls reach (POST {base}/{name}), as the app's web hook setting on Photon's side; env SA_WEBRPC_URL at start; null answers every WebRpc with an error.</summary>
	public static string WebRpcBaseUrl = Environment.GetEnvironmentVariable("SA_WEBRPC_URL");

	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;

	public static ServerSettings PhotonServerSettings;
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static bool offlineMode;
	public static bool autoCleanUpPlayerObjects = true;
	public static bool isMessageQueueRunning = true;
	public static int MaxResendsBeforeDisconnect { get; set; } = 5;
	public static float BackgroundTimeout = 60f;
	public static bool UseRpcMonoBehaviourCache;
	public static AuthenticationValues AuthValues { get; set; }
	public static List<FriendInfo> Friends { get; internal set; }
	public static string gameVersion { get; set; }
	public static TypedLobby lobby { get; set; } = TypedLobby.Default;

	public static bool CrcCheckEnabled { get { return networkingPeer.CrcEnabled; } set { networkingPeer.CrcEnabled = value; } }

	static int s_sendRate = 20;
	static int s_sendRateOnSerialize = 10;
	/// <summary>
	/// Each rate is only clamped to at least 1 here; PUN's sendRate setter also lowers
	/// sendRateOnSerialize to the new rate when that is higher, which this one does not do.
	/// </summary>
	public static int sendRate { get { return s_sendRate; } set { s_sendRate = Math.Max(1, value); } }
	public static int sendRateOnSerialize { get { return s_sendRateOnSerialize; } set { s_sendRateOnSerialize = Math.Max(1, value); } }

	public static readonly PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
	static Room s_room;
	static bool s_insideLobby;

	public static Room room { get { return s_room; } }
	public static bool inRoom { get { return networkingPeer.State == ClientState.Joined && null != s_room; } }
	public static bool insideLobby { get { return s_insideLobby; } }
	public static ClientState connectionStateDetailed { get { return networkingPeer.State; } }

	public static bool connected
	{
		get
		{
			ClientState s = networkingPeer.State;
			return s != ClientState.PeerCreated && s != ClientState.Disconnected && s != ClientState.Disconnecting && s != ClientState.ConnectingToNameServer;
		}
	}

	public static bool connectedAndReady
	{
		get
		{
			switch (networkingPeer.State)
			{
				case ClientState.ConnectedToMaster:
				case ClientState.JoinedLobby:
				case ClientState.Joined:
					return true;
			}
			return false;
		}
	}

	public static string playerName
	{
		get { return player.NickName; }
		set { player.SetNickNameQuiet(value); }
	}

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (null == s_room)
				return new PhotonPlayer[0];
			List<PhotonPlayer> list = new List<PhotonPlayer>(s_room.server.actors.Values);
			list.Sort();
			return list.ToArray();
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			List<PhotonPlayer> list = new List<PhotonPlayer>(playerList);
			list.Remove(player);
			return list.ToArray();
		}
	}

	/// <summary>The master client: the active player with the lowest actor number (here the local player while in a room).</summary>
	public static PhotonPlayer masterClient
	{
		get
		{
			if (null == s_room)
				return null;
			PhotonPlayer master = null;
			foreach (PhotonPlayer p in s_room.server.actors.Values)
				if (!p.IsInactive && (null == master || p.ID < master.ID))
					master = p;
			return master;
		}
	}

	public static bool isMasterClient { get { return inRoom && masterClient == player; } }
	internal static bool IsMasterActor(PhotonPlayer p) { return null != s_room && masterClient == p; }

	public static int countOfRooms { get { return s_rooms.Count; } }
	/// <summary>
	/// These counts cover only this client, 1 or 0 by its state; PUN reports the Photon server's
	/// statistics over all players of the app.
	/// </summary>
	public static int countOfPlayersInRooms { get { return inRoom ? 1 : 0; } }
	public static int countOfPlayersOnMaster { get { return connected && !inRoom ? 1 : 0; } }
	public static int countOfPlayers { get { return connected ? 1 : 0; } }

	// ---- server clock: the engine's real-time clock (advanced by the host's frames), in ms, from a non-zero base ----
	const int SERVER_TIME_BASE = 1000000;

	public static int ServerTimestamp { get { return unchecked(SERVER_TIME_BASE + (int)Now); } }
	public static double time { get { return ((double)(uint)ServerTimestamp) / 1000.0; } }
	public static int GetPing() { return networkingPeer.RoundTripTime; }
	/// <summary>
	/// Empty in this stub, because ServerTimestamp comes from the local clock; PUN asks the server
	/// for its time here.
	/// </summary>
	public static void FetchServerTimestamp() { }

	// ================================================================== server
	internal class CachedEvent { public byte code; public object content; public int sender; public bool global; }
	internal class CachedRpc { public int viewID; public string method; public object[] args; public int sender; public int timestamp; }
	internal class CachedInstantiate { public string prefab; public Vector3 position; public Quaternion rotation; public byte group; public object[] data; public int viewID; public int owner; public int timestamp; }

	internal class ServerRoom
	{
		public string name;
		public byte maxPlayers;
		public bool open = true, visible = true, cleanupCacheOnLeave = true;
		public int playerTtl, emptyRoomTtl;
		public string[] lobbyProps = new string[0];
		public string[] expectedUsers;
		public Hashtable props = new Hashtable();
		public Dictionary<int, PhotonPlayer> actors = new Dictionary<int, PhotonPlayer>();
		public Dictionary<int, long> inactiveSince = new Dictionary<int, long>();
		public int nextActor = 1;
		public long emptySince = -1;
		public List<CachedEvent> events = new List<CachedEvent>();
		public List<CachedRpc> rpcs = new List<CachedRpc>();
		public List<CachedInstantiate> instantiations = new List<CachedInstantiate>();
		public Dictionary<int, int> lastViewSubId = new Dictionary<int, int>();

		public int activeCount
		{
			get
			{
				int n = 0;
				foreach (PhotonPlayer p in actors.Values)
					if (!p.IsInactive)
						n++;
				return n;
			}
		}

		public PhotonPlayer FindByUser(string userId)
		{
			foreach (PhotonPlayer p in actors.Values)
				if (p.UserId == userId)
					return p;
			return null;
		}
	}

	static readonly Dictionary<string, ServerRoom> s_rooms = new Dictionary<string, ServerRoom>();
	static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
	static readonly List<GameObject> s_instantiated = new List<GameObject>();
	static bool s_roomListDirty;
	static ServerRoom s_seatRoom;   // the room whose seat this client took while on its way to the game server
	static bool s_connectedBefore;
	static int s_session;

	static long Now { get { return (long)(Time.realtimeSinceStartup * 1000.0); } }

	// ================================================================== frame loop
	class Pending { public long due; public Action action; }
	static readonly List<Pending> s_queue = new List<Pending>();
	static readonly List<Action> s_inbox = new List<Action>();   // filled from other threads (web RPC answers)
	static PhotonHandler s_handler;

	/// <summary>The hidden runner: flushes the server's answers and callbacks on each frame, runs OnPhotonSerializeView, ages rooms.</summary>
	public class PhotonHandler : UnityEngine.MonoBehaviour
	{
		long m_nextSerialize;

		void Update()
		{
			lock (s_inbox)
			{
				foreach (Action a in s_inbox)
					s_queue.Add(new Pending { due = 0, action = a });
				s_inbox.Clear();
			}

			if (isMessageQueueRunning)
			{
				long now = Now;
				List<Pending> due = new List<Pending>();
				for (int i = 0; i < s_queue.Count; i++)
				{
					if (s_queue[i].due <= now)
					{
						due.Add(s_queue[i]);
						s_queue.RemoveAt(i--);
					}
				}
				foreach (Pending p in due)
				{
					try { p.action(); }
					catch (Exception e) { Debug.LogException(e); }
				}

				if (inRoom && Now >= m_nextSerialize)
				{
					m_nextSerialize = Now + 1000 / sendRateOnSerialize;
					RunViewUpdate();
				}
			}

			AgeRooms();
		}
	}

	static void EnsureHandler()
	{
		if (null != s_handler)
			return;
		GameObject go = new GameObject("PhotonMono");
		go.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(go);
		s_handler = go.AddComponent<PhotonHandler>();
	}

	/// <summary>Queues an answer of the server: it runs on a later frame, once the message queue runs.</summary>
	static void Post(Action action, int delayMs)
	{
		EnsureHandler();
		s_queue.Add(new Pending { due = Now + Math.Max(0, delayMs), action = action });
	}

	static void Step(Action action)
	{
		int session = s_session;
		Post(() => { if (session == s_session) action(); }, StandInStepMs);
	}

	/// <summary>Forgets the server's rooms and this client's connection (for tests that start a fresh player).</summary>
	public static void StandInReset()
	{
		s_session++;
		s_queue.Clear();
		lock (s_inbox)
			s_inbox.Clear();
		s_rooms.Clear();
		s_views.Clear();
		s_instantiated.Clear();
		s_room = null;
		s_seatRoom = null;
		s_handler = null;
		s_insideLobby = s_connectedBefore = s_roomListDirty = false;
		networkingPeer.State = ClientState.PeerCreated;
		player.ID = -1;
		player.IsInactive = false;
		player.UserId = null;
		player.CustomProperties = new Hashtable();
		Friends = null;
		OnEventCall = null;
		AuthValues = null;
		isMessageQueueRunning = true;
		StandInMaxCcuReached = false;
		StandInOnline.Clear();
	}

	// ================================================================== callbacks
	static readonly Dictionary<string, MethodInfo> s_messageCache = new Dictionary<string, MethodInfo>();

	static MethodInfo FindMessage(Type type, string name, int argCount)
	{
		string key = type.FullName + "|" + name + "|" + argCount;
		MethodInfo found;
		if (s_messageCache.TryGetValue(key, out found))
			return found;
		MethodInfo noArgs = null;
		for (Type t = type; null != t && t != typeof(UnityEngine.MonoBehaviour) && null == found; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name)
					continue;
				int n = m.GetParameters().Length;
				if (n == argCount) { found = m; break; }
				if (0 == n && null == noArgs) noArgs = m;
			}
		}
		found = found ?? noArgs;
		s_messageCache[key] = found;
		return found;
	}

	static void InvokeMessage(UnityEngine.MonoBehaviour target, string name, object[] args)
	{
		MethodInfo m = FindMessage(target.GetType(), name, args.Length);
		if (null == m)
			return;
		try
		{
			m.Invoke(target, 0 == m.GetParameters().Length ? null : args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e);
		}
	}

	/// <summary>Sends one of PUN's callbacks to every live MonoBehaviour, as PUN does.</summary>
	static void SendMonoMessage(string name, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (null != mb && !(mb is PhotonHandler))
				InvokeMessage(mb, name, args);
		}
	}

	// ================================================================== connection
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (networkingPeer.State != ClientState.PeerCreated && networkingPeer.State != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + networkingPeer.State);
			return false;
		}
		PhotonNetwork.gameVersion = gameVersion;
		networkingPeer.mAppVersion = gameVersion;
		StartConnect(ClientState.ConnectingToNameServer);
		return true;
	}

	/// <summary>
	/// The region argument and the region ping are ignored here; both connect as
	/// ConnectUsingSettings does.
	/// </summary>
	public static bool ConnectToBestCloudServer(string gameVersion) { return ConnectUsingSettings(gameVersion); }
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) { return ConnectUsingSettings(gameVersion); }

	public static bool Reconnect()
	{
		if (!s_connectedBefore)
		{
			Debug.LogWarning("Reconnect() failed. It seems the client wasn't connected before?! Current state: " + networkingPeer.State);
			return false;
		}
		if (networkingPeer.State != ClientState.Disconnected && networkingPeer.State != ClientState.PeerCreated)
		{
			Debug.LogWarning("Reconnect() failed. Can only connect while in state 'Disconnected'. Current state: " + networkingPeer.State);
			return false;
		}
		StartConnect(ClientState.ConnectingToMasterserver);
		return true;
	}

	static void StartConnect(ClientState first)
	{
		s_session++;
		networkingPeer.State = first;
		Step(() =>
		{
			networkingPeer.State = ClientState.Authenticating;
			Step(() =>
			{
				if (StandInMaxCcuReached)
				{
					networkingPeer.State = ClientState.Disconnected;
					SendMonoMessage("OnPhotonMaxCccuReached");
					SendMonoMessage("OnConnectionFail", DisconnectCause.MaxCcuReached);
					SendMonoMessage("OnDisconnectedFromPhoton");
					return;
				}
				s_connectedBefore = true;
				// Always this fixed address in this stub; PUN takes the master server's address
				// from the name server's answer.
				networkingPeer.MasterServerAddress = "127.0.0.1:5055";
				AuthenticationValues auth = AuthValues;
				string userId = (null != auth) ? (auth.UserId ?? auth.GetAuthParameter("Id")) : null;
				player.UserId = string.IsNullOrEmpty(userId) ? (player.UserId ?? Guid.NewGuid().ToString()) : userId;
				if (null != auth && string.IsNullOrEmpty(auth.UserId))
					auth.UserId = player.UserId;
				networkingPeer.State = ClientState.ConnectedToMaster;
				SendMonoMessage("OnConnectedToPhoton");
				ArriveOnMaster();
			});
		});
	}

	static void ArriveOnMaster()
	{
		networkingPeer.State = ClientState.ConnectedToMaster;
		if (autoJoinLobby)
			JoinLobby();
		else
			SendMonoMessage("OnConnectedToMaster");
	}

	public static bool JoinLobby() { return JoinLobby(null); }

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (networkingPeer.State != ClientState.ConnectedToMaster && networkingPeer.State != ClientState.JoinedLobby)
			return false;
		lobby = typedLobby ?? TypedLobby.Default;
		Step(() =>
		{
			s_insideLobby = true;
			networkingPeer.State = ClientState.JoinedLobby;
			SendMonoMessage("OnJoinedLobby");
			SendMonoMessage("OnReceivedRoomListUpdate");
		});
		return true;
	}

	public static bool LeaveLobby()
	{
		if (!s_insideLobby)
			return false;
		Step(() =>
		{
			s_insideLobby = false;
			networkingPeer.State = ClientState.ConnectedToMaster;
			SendMonoMessage("OnLeftLobby");
		});
		return true;
	}

	public static void Disconnect()
	{
		ClientState s = networkingPeer.State;
		if (s == ClientState.PeerCreated || s == ClientState.Disconnected || s == ClientState.Disconnecting)
		{
			Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + s);
			return;
		}
		s_session++;
		networkingPeer.State = ClientState.Disconnecting;
		Step(() => Disconnected(null));
	}

	/// <summary>The connection is lost (the host's "net drop"): on the next frame, as after a timeout, OnConnectionFail, the server keeping this client's seat as inactive for the room's player TTL, OnLeftRoom and OnDisconnectedFromPhoton.</summary>
	public static void StandInDrop()
	{
		ClientState s = networkingPeer.State;
		if (s == ClientState.PeerCreated || s == ClientState.Disconnected)
			return;
		s_session++;
		Post(() => Disconnected(DisconnectCause.DisconnectByClientTimeout), 0);
	}

	static void Disconnected(DisconnectCause? cause)
	{
		if (null != cause)
		{
			Debug.Log("[Photon] connection lost: " + cause.Value);
			SendMonoMessage("OnConnectionFail", cause.Value);
		}
		if (null != s_room)
			LeaveServerRoom(0 != s_room.server.playerTtl);
		else if (null != s_seatRoom)
		{
			s_seatRoom.actors.Remove(player.ID);
			if (0 == s_seatRoom.activeCount)
				s_seatRoom.emptySince = Now;
			s_seatRoom = null;
			player.ID = -1;
		}
		s_insideLobby = false;
		networkingPeer.State = ClientState.Disconnected;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	// ================================================================== rooms
	static bool OnMaster(string what)
	{
		if (networkingPeer.State == ClientState.ConnectedToMaster || networkingPeer.State == ClientState.JoinedLobby)
			return true;
		Debug.LogError(what + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster. State: " + networkingPeer.State);
		return false;
	}

	static object[] CodeAndMsg(int code, string msg) { return new object[] { (short)code, msg }; }

	static void JoinFailed(string callback, int code, string msg)
	{
		networkingPeer.State = s_insideLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
		SendMonoMessage(callback, new object[] { CodeAndMsg(code, msg) });
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null, null); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return CreateRoom(roomName, roomOptions, typedLobby, null); }

	/// <summary>
	/// typedLobby is ignored here, so every room goes into one list; Photon keeps the rooms of each
	/// lobby apart.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
	{
		if (!OnMaster("CreateRoom"))
			return false;
		RoomOptions options = roomOptions ?? new RoomOptions();
		networkingPeer.State = ClientState.Joining;
		Step(() =>
		{
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (s_rooms.ContainsKey(name))
			{
				JoinFailed("OnPhotonCreateRoomFailed", ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist.");
				return;
			}
			ServerRoom sr = NewServerRoom(name, options, expectedUsers);
			GoToGameServer(sr, true, false);
		});
		return true;
	}

	static ServerRoom NewServerRoom(string name, RoomOptions options, string[] expectedUsers)
	{
		ServerRoom sr = new ServerRoom();
		sr.name = name;
		sr.maxPlayers = options.MaxPlayers;
		sr.open = options.IsOpen;
		sr.visible = options.IsVisible;
		sr.playerTtl = options.PlayerTtl;
		sr.emptyRoomTtl = options.EmptyRoomTtl;
		sr.cleanupCacheOnLeave = options.CleanupCacheOnLeave;
		sr.lobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0];
		sr.expectedUsers = expectedUsers;
		if (null != options.CustomRoomProperties)
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)options.CustomRoomProperties)
				if (null != pair.Value)
					sr.props[pair.Key] = pair.Value;
		s_rooms[name] = sr;
		RoomListChanged();
		return sr;
	}

	public static bool JoinRoom(string roomName) { return JoinRoom(roomName, null); }

	public static bool JoinRoom(string roomName, string[] expectedUsers)
	{
		if (!OnMaster("JoinRoom"))
			return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		networkingPeer.State = ClientState.Joining;
		Step(() => TryJoin(roomName, false, "OnPhotonJoinRoomFailed"));
		return true;
	}

	public static bool ReJoinRoom(string roomName)
	{
		if (!OnMaster("ReJoinRoom"))
			return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("ReJoinRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		networkingPeer.State = ClientState.Joining;
		Step(() => TryJoin(roomName, true, "OnPhotonJoinRoomFailed"));
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
	{
		if (!OnMaster("JoinOrCreateRoom"))
			return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		RoomOptions options = roomOptions ?? new RoomOptions();
		networkingPeer.State = ClientState.Joining;
		Step(() =>
		{
			if (s_rooms.ContainsKey(roomName))
				TryJoin(roomName, false, "OnPhotonJoinRoomFailed");
			else
				GoToGameServer(NewServerRoom(roomName, options, expectedUsers), true, false);
		});
		return true;
	}

	public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!OnMaster("JoinRandomRoom"))
			return false;
		Hashtable expected = (null == expectedCustomRoomProperties) ? null : new Hashtable(expectedCustomRoomProperties);
		networkingPeer.State = ClientState.Joining;
		Step(() =>
		{
			foreach (ServerRoom sr in s_rooms.Values)
			{
				if (!sr.open || !sr.visible || (0 != expectedMaxPlayers && sr.maxPlayers != expectedMaxPlayers) || IsFull(sr))
					continue;
				if (null != sr.FindByUser(player.UserId))
					continue;
				// Expected properties are compared with all of the room's properties here;
				// Photon's matchmaking filters only on the properties listed in the lobby.
				bool match = true;
				if (null != expected)
					foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)expected)
						if (!object.Equals(sr.props[pair.Key], pair.Value))
							match = false;
				if (match)
				{
					GoToGameServer(sr, false, false);
					return;
				}
			}
			JoinFailed("OnPhotonRandomJoinFailed", ErrorCode.NoRandomMatchFound, "No match found");
		});
		return true;
	}

	static bool IsFull(ServerRoom sr) { return 0 != sr.maxPlayers && sr.actors.Count >= sr.maxPlayers; }

	static void TryJoin(string roomName, bool rejoin, string failCallback)
	{
		ServerRoom sr;
		if (!s_rooms.TryGetValue(roomName, out sr))
		{
			JoinFailed(failCallback, ErrorCode.GameDoesNotExist, "Game does not exist");
			return;
		}
		PhotonPlayer known = sr.FindByUser(player.UserId);
		if (rejoin)
		{
			if (null == known || !known.IsInactive)
			{
				JoinFailed(failCallback, ErrorCode.JoinFailedWithRejoinerNotFound, "Rejoin failed: the user was not found in the room.");
				return;
			}
		}
		else
		{
			if (null != known)
			{
				JoinFailed(failCallback, known.IsInactive ? ErrorCode.JoinFailedFoundInactiveJoiner : ErrorCode.JoinFailedFoundActiveJoiner, "Join failed: the user is already in the room.");
				return;
			}
			if (!sr.open)
			{
				JoinFailed(failCallback, ErrorCode.GameClosed, "Game closed");
				return;
			}
			if (IsFull(sr))
			{
				JoinFailed(failCallback, ErrorCode.GameFull, "Game full");
				return;
			}
		}
		GoToGameServer(sr, false, rejoin);
	}

	/// <summary>Takes the seat on the server at once, then moves this client to the game server and into the room.</summary>
	static void GoToGameServer(ServerRoom sr, bool created, bool rejoin)
	{
		if (rejoin)
		{
			PhotonPlayer record = sr.FindByUser(player.UserId);
			player.ID = record.ID;
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)record.CustomProperties)
				if (!player.CustomProperties.ContainsKey(pair.Key))
					player.CustomProperties[pair.Key] = pair.Value;
			sr.inactiveSince.Remove(record.ID);
			Debug.Log("[Photon] rejoining room " + sr.name + " as actor " + record.ID);
		}
		else
		{
			player.ID = sr.nextActor++;
		}
		player.IsInactive = false;
		sr.actors[player.ID] = player;
		sr.emptySince = -1;
		RoomListChanged();

		s_insideLobby = false;
		s_seatRoom = sr;
		networkingPeer.State = ClientState.ConnectingToGameserver;
		Step(() =>
		{
			s_seatRoom = null;
			s_room = new Room(sr);
			networkingPeer.State = ClientState.Joined;
			if (created)
				SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
			Post(() => ReplayRoomCache(sr), 0);
		});
	}

	/// <summary>What the server sends a joining client from the room's cache: instantiations, buffered RPCs, cached events.</summary>
	static void ReplayRoomCache(ServerRoom sr)
	{
		if (null == s_room || s_room.server != sr)
			return;
		foreach (CachedInstantiate ci in sr.instantiations.ToArray())
			if (null == GetPhotonView(ci.viewID))
				DoInstantiate(ci);
		foreach (CachedRpc rpc in sr.rpcs.ToArray())
			ExecuteRpc(rpc.viewID, rpc.method, rpc.args, rpc.sender, rpc.timestamp);
		foreach (CachedEvent ev in sr.events.ToArray())
			DeliverEvent(ev.code, ev.content, ev.sender);
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room. State: " + networkingPeer.State);
			return false;
		}
		networkingPeer.State = ClientState.Leaving;
		Step(() =>
		{
			LeaveServerRoom(becomeInactive && 0 != s_room.server.playerTtl);
			networkingPeer.State = ClientState.ConnectingToMasterserver;
			Step(ArriveOnMaster);
		});
		return true;
	}

	/// <summary>The server takes this client out of its room (kept as inactive when asked and the room allows it); then PUN's local clean-up and OnLeftRoom.</summary>
	static void LeaveServerRoom(bool becomeInactive)
	{
		ServerRoom sr = s_room.server;
		int id = player.ID;
		sr.actors.Remove(id);
		if (becomeInactive)
		{
			PhotonPlayer record = new PhotonPlayer(false, id, player.NickName);
			record.UserId = player.UserId;
			record.IsInactive = true;
			record.CustomProperties = new Hashtable(player.CustomProperties);
			sr.actors[id] = record;
			sr.inactiveSince[id] = Now;
		}
		else
		{
			RemoveActorCache(sr, id);
		}
		if (0 == sr.activeCount)
			sr.emptySince = Now;
		if (0 == sr.actors.Count && 0 == sr.emptyRoomTtl)
			s_rooms.Remove(sr.name);
		RoomListChanged();

		bool cleanup = autoCleanUpPlayerObjects && sr.cleanupCacheOnLeave;
		s_room = null;
		player.ID = -1;
		if (cleanup)
		{
			foreach (GameObject go in s_instantiated)
				if (null != go)
					UnityEngine.Object.Destroy(go);
			s_instantiated.Clear();
			s_views.Clear();
		}
		SendMonoMessage("OnLeftRoom");
	}

	static void RemoveActorCache(ServerRoom sr, int actor)
	{
		if (!sr.cleanupCacheOnLeave)
			return;
		sr.instantiations.RemoveAll(ci => ci.owner == actor);
		sr.rpcs.RemoveAll(r => r.sender == actor);
		sr.events.RemoveAll(e => e.sender == actor && !e.global);
	}

	/// <summary>Ages the server's rooms: inactive players past the player TTL and empty rooms past the empty-room TTL go.</summary>
	static void AgeRooms()
	{
		long now = Now;
		foreach (ServerRoom sr in new List<ServerRoom>(s_rooms.Values))
		{
			foreach (KeyValuePair<int, long> pair in new List<KeyValuePair<int, long>>(sr.inactiveSince))
			{
				if (0 < sr.playerTtl && now - pair.Value >= sr.playerTtl)
				{
					sr.inactiveSince.Remove(pair.Key);
					sr.actors.Remove(pair.Key);
					RemoveActorCache(sr, pair.Key);
					RoomListChanged();
				}
			}
			if (0 == sr.activeCount && 0 <= sr.emptySince && now - sr.emptySince >= sr.emptyRoomTtl)
			{
				s_rooms.Remove(sr.name);
				RoomListChanged();
			}
		}
		if (s_roomListDirty && s_insideLobby && networkingPeer.State == ClientState.JoinedLobby)
		{
			s_roomListDirty = false;
			Post(() => { if (s_insideLobby) SendMonoMessage("OnReceivedRoomListUpdate"); }, 0);
		}
	}

	internal static void RoomListChanged() { s_roomListDirty = true; }

	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (!s_insideLobby)
			return list.ToArray();
		foreach (ServerRoom sr in s_rooms.Values)
		{
			if (!sr.visible)
				continue;
			Hashtable lobbyProps = new Hashtable();
			foreach (string key in sr.lobbyProps)
				if (sr.props.ContainsKey(key))
					lobbyProps[key] = sr.props[key];
			list.Add(new RoomInfo(sr.name, sr.maxPlayers, sr.open, sr.visible, sr.actors.Count, lobbyProps));
		}
		return list.ToArray();
	}

	// ================================================================== properties
	static bool MatchesExpected(Hashtable current, Hashtable expected)
	{
		if (null == expected)
			return true;
		foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)expected)
			if (!object.Equals(current[pair.Key], pair.Value))
				return false;
		return true;
	}

	static Hashtable Apply(Hashtable target, Hashtable changes)
	{
		Hashtable copy = new Hashtable();
		foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)changes)
		{
			if (null == pair.Key)
				continue;
			if (null == pair.Value)
				target.Remove(pair.Key);
			else
				target[pair.Key] = pair.Value;
			copy[pair.Key] = pair.Value;
		}
		return copy;
	}

	internal static void SetRoomProperties(ServerRoom sr, Hashtable props, Hashtable expected)
	{
		if (null == s_room || s_room.server != sr || !MatchesExpected(sr.props, expected))
			return;
		Hashtable changed = Apply(sr.props, props);
		RoomListChanged();
		Post(() => { if (null != s_room && s_room.server == sr) SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed); }, 0);
	}

	internal static void SetPlayerProperties(PhotonPlayer target, Hashtable props, Hashtable expected)
	{
		if (!MatchesExpected(target.CustomProperties, expected) && inRoom)
			return;
		Hashtable changed = Apply(target.CustomProperties, props);
		if (!inRoom)
			return;
		ServerRoom sr = s_room.server;
		Post(() => { if (null != s_room && s_room.server == sr) SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { target, changed } }); }, 0);
	}

	// ================================================================== views, instantiate
	internal static void RegisterView(PhotonView view) { s_views[view.viewID] = view; }

	internal static void UnregisterView(PhotonView view)
	{
		PhotonView known;
		if (0 != view.viewID && s_views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view))
			s_views.Remove(view.viewID);
	}

	public static PhotonView GetPhotonView(int viewID)
	{
		PhotonView view;
		if (s_views.TryGetValue(viewID, out view) && null != view)
			return view;
		return null;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + networkingPeer.State);
			return null;
		}
		ServerRoom sr = s_room.server;
		CachedInstantiate ci = new CachedInstantiate();
		ci.prefab = prefabName;
		ci.position = position;
		ci.rotation = rotation;
		ci.group = group;
		ci.data = data;
		ci.owner = player.ID;
		ci.viewID = AllocateViewID(sr, player.ID);
		ci.timestamp = ServerTimestamp;
		GameObject go = DoInstantiate(ci);
		if (null != go)
			sr.instantiations.Add(ci);
		return go;
	}

	static int AllocateViewID(ServerRoom sr, int actor)
	{
		int sub;
		sr.lastViewSubId.TryGetValue(actor, out sub);
		for (int i = 0; i < MAX_VIEW_IDS - 1; i++)
		{
			sub = sub % (MAX_VIEW_IDS - 1) + 1;
			int id = actor * MAX_VIEW_IDS + sub;
			if (null == GetPhotonView(id) && !sr.instantiations.Exists(ci => ci.viewID == id))
			{
				sr.lastViewSubId[actor] = sub;
				return id;
			}
		}
		throw new Exception(string.Format("AllocateViewID() failed. Room (user {0}) is out of 'subIds', as all viewIDs are used.", actor));
	}

	static GameObject DoInstantiate(CachedInstantiate ci)
	{
		GameObject prefab = Resources.Load<GameObject>(ci.prefab);
		if (null == prefab)
		{
			Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + ci.prefab + "]. Please verify you have this gameobject in a Resources folder.");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, ci.position, ci.rotation);
		PhotonView view = go.GetComponent<PhotonView>();
		if (null == view)
			view = go.AddComponent<PhotonView>();
		view.ownerId = ci.owner;
		view.CreatorActorNr = ci.owner;
		view.group = ci.group;
		view.instantiationData = ci.data;
		view.isRuntimeInstantiated = true;
		view.viewID = ci.viewID;
		// When the view observes nothing, this stub adds every component that has an
		// OnPhotonSerializeView(stream, info); PUN observes only the components set on the
		// PhotonView.
		if (0 == view.ObservedComponents.Count)
			foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
				if (!(mb is PhotonView) && null != FindMessage(mb.GetType(), "OnPhotonSerializeView", 2))
					view.ObservedComponents.Add(mb);
		s_instantiated.Add(go);

		PhotonPlayer sender = PhotonPlayer.Find(ci.owner);
		object[] args = new object[] { new PhotonMessageInfo(sender, ci.timestamp, view) };
		foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
			if (null != mb)
				InvokeMessage(mb, "OnPhotonInstantiate", args);
		return go;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (null != targetView)
			Destroy(targetView.gameObject);
	}

	/// <summary>
	/// No ownership check here, so any view may be destroyed; PUN lets only the owner or the master
	/// client destroy a networked object and logs an error otherwise.
	/// </summary>
	public static void Destroy(GameObject targetGo)
	{
		if (null == targetGo)
			return;
		PhotonView view = targetGo.GetComponent<PhotonView>();
		if (null != view && null != s_room)
		{
			int id = view.viewID;
			s_room.server.instantiations.RemoveAll(ci => ci.viewID == id);
			s_room.server.rpcs.RemoveAll(r => r.viewID == id);
			UnregisterView(view);
		}
		s_instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>OnPhotonSerializeView with a writing stream for the owned views; nobody else is in the room to read what is written.</summary>
	static void RunViewUpdate()
	{
		foreach (PhotonView view in new List<PhotonView>(s_views.Values))
		{
			if (null == view || !view.isMine || view.synchronization == ViewSynchronization.Off || !view.gameObject.activeInHierarchy)
				continue;
			PhotonStream stream = new PhotonStream(true, null);
			PhotonMessageInfo info = new PhotonMessageInfo(player, ServerTimestamp, view);
			foreach (Component c in view.ObservedComponents)
			{
				UnityEngine.MonoBehaviour mb = c as UnityEngine.MonoBehaviour;
				if (null != mb)
					InvokeMessage(mb, "OnPhotonSerializeView", new object[] { stream, info });
			}
		}
	}

	// ================================================================== RPC
	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (!inRoom)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		if (null == view || 0 == view.viewID)
		{
			Debug.LogError("Illegal view ID for RPC \"" + methodName + "\". Did you instantiate the view with PhotonNetwork.Instantiate?");
			return;
		}
		object[] args = parameters ?? new object[0];
		int viewID = view.viewID;
		int sender = player.ID;
		int ts = ServerTimestamp;

		// A targeted RPC runs only when it names this client and is otherwise dropped, because no
		// other client is served in this stub; PUN sends it to that player.
		if (null != targetPlayer)
		{
			if (targetPlayer.ID == player.ID)
				ExecuteRpc(viewID, methodName, args, sender, ts);
			return;
		}

		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer)
			s_room.server.rpcs.Add(new CachedRpc { viewID = viewID, method = methodName, args = args, sender = sender, timestamp = ts });

		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
			// MasterClient runs locally without checking isMasterClient here; PUN runs it locally
			// only on the master client and otherwise sends it to that client.
			case PhotonTargets.MasterClient:
				ExecuteRpc(viewID, methodName, args, sender, ts);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				ServerRoom sr = s_room.server;
				Post(() => { if (null != s_room && s_room.server == sr) ExecuteRpc(viewID, methodName, args, sender, ts); }, 0);
				break;
		}
	}

	static bool ArgsFit(ParameterInfo[] ps, object[] args, int count)
	{
		for (int i = 0; i < count; i++)
		{
			Type pt = ps[i].ParameterType;
			object a = args[i];
			if (null == a)
			{
				if (pt.IsValueType && null == Nullable.GetUnderlyingType(pt))
					return false;
			}
			else if (!pt.IsInstanceOfType(a) && !(pt.IsEnum && a.GetType() == Enum.GetUnderlyingType(pt)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>Runs an RPC on the [PunRPC] methods of the view's MonoBehaviours (PhotonMessageInfo appended where the method takes it).</summary>
	static void ExecuteRpc(int viewID, string methodName, object[] args, int senderId, int timestamp)
	{
		PhotonView view = GetPhotonView(viewID);
		if (null == view)
		{
			Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewID + " but this PhotonView does not exist!");
			return;
		}
		PhotonMessageInfo info = new PhotonMessageInfo(PhotonPlayer.Find(senderId), timestamp, view);
		int candidates = 0, invoked = 0;
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (null == mb)
				continue;
			HashSet<MethodInfo> done = new HashSet<MethodInfo>();
			for (Type t = mb.GetType(); null != t && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true) || !done.Add(m.GetBaseDefinition()))
						continue;
					candidates++;
					ParameterInfo[] ps = m.GetParameters();
					object[] callArgs = null;
					if (ps.Length == args.Length && ArgsFit(ps, args, args.Length))
						callArgs = (object[])args.Clone();
					else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && ArgsFit(ps, args, args.Length))
					{
						callArgs = new object[args.Length + 1];
						Array.Copy(args, callArgs, args.Length);
						callArgs[args.Length] = info;
					}
					if (null == callArgs)
						continue;
					for (int i = 0; i < args.Length; i++)
						if (null != callArgs[i] && ps[i].ParameterType.IsEnum && !ps[i].ParameterType.IsInstanceOfType(callArgs[i]))
							callArgs[i] = Enum.ToObject(ps[i].ParameterType, callArgs[i]);
					invoked++;
					try { m.Invoke(mb, callArgs); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
				}
			}
		}
		if (0 == candidates)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + args.Length);
		else if (0 == invoked)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s) of the types sent.");
	}

	// ================================================================== events
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (!inRoom || eventCode >= 200)
		{
			Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
			return false;
		}
		RaiseEventOptions o = options ?? RaiseEventOptions.Default;
		ServerRoom sr = s_room.server;
		int sender = player.ID;
		switch (o.CachingOption)
		{
			case EventCaching.RemoveFromRoomCache:
				sr.events.RemoveAll(e => e.code == eventCode && (null == eventContent || object.Equals(e.content, eventContent))
					&& (null == o.TargetActors || Array.IndexOf(o.TargetActors, e.sender) >= 0));
				return true;
			case EventCaching.RemoveFromRoomCacheForActorsLeft:
				sr.events.RemoveAll(e => !sr.actors.ContainsKey(e.sender));
				return true;
			case EventCaching.AddToRoomCache:
			case EventCaching.AddToRoomCacheGlobal:
				sr.events.Add(new CachedEvent { code = eventCode, content = eventContent, sender = sender, global = o.CachingOption == EventCaching.AddToRoomCacheGlobal });
				break;
		}
		bool toMe;
		if (null != o.TargetActors)
			toMe = Array.IndexOf(o.TargetActors, player.ID) >= 0;
		else
			toMe = o.Receivers == ReceiverGroup.All || (o.Receivers == ReceiverGroup.MasterClient && isMasterClient);
		if (toMe)
			Post(() => { if (null != s_room && s_room.server == sr) DeliverEvent(eventCode, eventContent, sender); }, 0);
		return true;
	}

	static void DeliverEvent(byte code, object content, int sender)
	{
		if (null == OnEventCall)
			return;
		foreach (EventCallback cb in OnEventCall.GetInvocationList())
		{
			try { cb(code, content, sender); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// ================================================================== friends, web RPC
	/// <summary>
	/// Who of them is online: the Photon server is asked (POST http://{server}/FindFriends {"UserIds": [...]},
	/// answer {"Online": [...]}; the server is the settings' ServerAddress, else PUN's name server), which the
	/// host map (SA_HOSTMAP) points at the game server stand-in, where the logged-in players are known. An
	/// address not mapped to this machine, or no answer, leaves only this player and StandInOnline online.
	/// </summary>
	public static bool FindFriends(string[] friendsToFind)
	{
		if (networkingPeer.State != ClientState.ConnectedToMaster && networkingPeer.State != ClientState.JoinedLobby)
			return false;
		string[] ids = (string[])(friendsToFind ?? new string[0]).Clone();
		string host = (null != PhotonServerSettings && !string.IsNullOrEmpty(PhotonServerSettings.ServerAddress)) ? PhotonServerSettings.ServerAddress : "ns.exitgames.com";
		Uri url = BestHTTP.HTTPHostMap.Map(new Uri("http://" + host + "/FindFriends"));
		int session = s_session;
		EnsureHandler();
		System.Threading.Tasks.Task.Run(async () =>
		{
			HashSet<string> online = new HashSet<string>();
			try
			{
				if (null != url)
				{
					string body = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string[]> { { "UserIds", ids } });
					System.Net.Http.HttpResponseMessage res = await s_http.PostAsync(url, new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json"));
					using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(await res.Content.ReadAsStringAsync()))
						foreach (System.Text.Json.JsonElement e in doc.RootElement.GetProperty("Online").EnumerateArray())
							online.Add(e.GetString());
				}
			}
			catch (Exception)
			{
			}
			lock (s_inbox)
				s_inbox.Add(() =>
				{
					if (session != s_session)
						return;
					List<FriendInfo> list = new List<FriendInfo>();
					foreach (string id in ids)
					{
						FriendInfo f = new FriendInfo();
						f.UserId = id;
						f.IsOnline = connected && (id == player.UserId || StandInOnline.Contains(id) || online.Contains(id));
						f.Room = (f.IsOnline && id == player.UserId && null != s_room) ? s_room.Name : string.Empty;
						list.Add(f);
					}
					Friends = list;
					SendMonoMessage("OnUpdatedFriendList");
				});
		});
		return true;
	}

	static readonly System.Net.Http.HttpClient s_http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(15) };

	/// <summary>Photon's web hook: POST {WebRpcBaseUrl}/{name} with the parameters as JSON; the answer {ResultCode, Message, Data} comes back as OnWebRpcResponse.</summary>
	public static bool WebRpc(string name, object parameters)
	{
		if (!connected)
			return false;
		string baseUrl = WebRpcBaseUrl;
		string userId = player.UserId;
		if (string.IsNullOrEmpty(baseUrl))
		{
			Step(() => SendMonoMessage("OnWebRpcResponse", WebRpcAnswer(name, -1, "No web service is set for WebRpc (PhotonNetwork.WebRpcBaseUrl).", null)));
			return true;
		}
		string url = baseUrl.TrimEnd('/') + "/" + name + "?AppVersion=" + Uri.EscapeDataString(gameVersion ?? "") + "&UserId=" + Uri.EscapeDataString(userId ?? "");
		string body;
		try
		{
			object content = (parameters is System.Collections.IDictionary || null == parameters) ? parameters : new Dictionary<string, object> { { "RpcParams", parameters } };
			body = System.Text.Json.JsonSerializer.Serialize(content, null == content ? typeof(object) : content.GetType());
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return false;
		}
		EnsureHandler();
		System.Threading.Tasks.Task.Run(async () =>
		{
			OperationResponse answer;
			try
			{
				System.Net.Http.StringContent payload = new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json");
				System.Net.Http.HttpResponseMessage res = await s_http.PostAsync(url, payload);
				string text = await res.Content.ReadAsStringAsync();
				answer = ParseWebRpcAnswer(name, (int)res.StatusCode, text);
			}
			catch (Exception e)
			{
				answer = WebRpcAnswer(name, -1, e.Message, null);
			}
			lock (s_inbox)
				s_inbox.Add(() => SendMonoMessage("OnWebRpcResponse", answer));
		});
		return true;
	}

	static OperationResponse WebRpcAnswer(string name, int resultCode, string message, Dictionary<string, object> data)
	{
		OperationResponse r = new OperationResponse();
		r.OperationCode = 219;
		r.ReturnCode = 0;
		r[WebRpcResponse.ParamUriPath] = name;
		r[WebRpcResponse.ParamWebRpcReturnCode] = resultCode;
		r[WebRpcResponse.ParamWebRpcReturnMessage] = message;
		if (null != data)
			r[WebRpcResponse.ParamWebRpcParameters] = data;
		return r;
	}

	static OperationResponse ParseWebRpcAnswer(string name, int httpStatus, string text)
	{
		if (httpStatus < 200 || httpStatus >= 300)
			return WebRpcAnswer(name, -1, "HTTP " + httpStatus, null);
		try
		{
			using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(text))
			{
				System.Text.Json.JsonElement root = doc.RootElement;
				System.Text.Json.JsonElement e;
				int code = (root.ValueKind == System.Text.Json.JsonValueKind.Object && root.TryGetProperty("ResultCode", out e) && e.ValueKind == System.Text.Json.JsonValueKind.Number) ? e.GetInt32() : -1;
				string msg = (root.ValueKind == System.Text.Json.JsonValueKind.Object && root.TryGetProperty("Message", out e) && e.ValueKind == System.Text.Json.JsonValueKind.String) ? e.GetString() : null;
				Dictionary<string, object> data = (root.ValueKind == System.Text.Json.JsonValueKind.Object && root.TryGetProperty("Data", out e)) ? JsonValue(e) as Dictionary<string, object> : null;
				return WebRpcAnswer(name, code, msg, data);
			}
		}
		catch (Exception ex)
		{
			return WebRpcAnswer(name, -1, "Bad answer: " + ex.Message, null);
		}
	}

	static object JsonValue(System.Text.Json.JsonElement e)
	{
		switch (e.ValueKind)
		{
			case System.Text.Json.JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (System.Text.Json.JsonProperty p in e.EnumerateObject())
					d[p.Name] = JsonValue(p.Value);
				return d;
			case System.Text.Json.JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (System.Text.Json.JsonElement i in e.EnumerateArray())
					l.Add(JsonValue(i));
				return l.ToArray();
			case System.Text.Json.JsonValueKind.String: return e.GetString();
			case System.Text.Json.JsonValueKind.Number:
				int n; long ln;
				if (e.TryGetInt32(out n)) return n;
				if (e.TryGetInt64(out ln)) return ln;
				return e.GetDouble();
			case System.Text.Json.JsonValueKind.True: return true;
			case System.Text.Json.JsonValueKind.False: return false;
			default: return null;
		}
	}
}
