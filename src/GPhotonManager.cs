/*
 * Wraps Photon PUN in a single manager that connects, creates, joins and rejoins rooms, tracks one
 * networked object per player, and passes Photon callbacks on to delegates the game can assign. A
 * room request made while the client is not yet at the master server or in the lobby is handed to
 * a coroutine that retries it every 0.1 s. Each such coroutine is kept in its own field so
 * Disconnect can stop it. Joining a room saves its name in PlayerPrefs, so the next connect to
 * master or lobby rejoins it. Two more coroutines poll in the background: one watches the local
 * IPv4 address and forces a reconnect when it changes, and one uploads room data while the local
 * player is the only one connected.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GPhotonManager : GSingletonPun<GPhotonManager>
{
  /// <summary>
  /// Given to networkingPeer.DisconnectTimeout in Awake, which counts in milliseconds, so 3000 is
  /// three seconds.
  /// </summary>
  public const int CLIENT_DISCONNECT_TIMEOUT = 3000;
      
  /// <summary>
  /// Upper limit in seconds for the emptyRoomTTL setter; 300 s becomes 300000 ms on the room.
  /// </summary>
  const float MAX_EMPTY_TTL_TIME = 300f;

  /// <summary>
  /// SendRaiseEvent encrypts with this key and OnRaiseEventCB decrypts with it, so every client has
  /// to hold the same value for event payloads to be read back.
  /// </summary>
  const string CRYPT_KEY = "YOUR_EVENT_CRYPT_KEY_PLACEHOLDER"; // AES-256: 32 bytes

  Transform m_tmCache;
  
  /// <summary>
  /// Started in OnEnable and stopped in OnDisable; the null check there keeps a second IP poller
  /// from starting.
  /// </summary>
  Coroutine                 m_coroutineChangedIP;
  /// <summary>
  /// While non-null, a CreateRoom retry is pending, and further CreateRoom calls made before the
  /// client is ready return false.
  /// </summary>
  Coroutine                 m_coroutineCreateRoom;
  /// <summary>
  /// Pending JoinRoom retry; it follows the same rules as m_coroutineCreateRoom.
  /// </summary>
  Coroutine                 m_coroutineJoinRoom;
  /// <summary>
  /// Pending JoinOrCreateRoom retry; it follows the same rules as m_coroutineCreateRoom.
  /// </summary>
  Coroutine                 m_coroutineJoinOrCreateRoom;
  /// <summary>
  /// Started in OnJoinedRoom and stopped in OnLeftRoom.
  /// </summary>
  Coroutine                 m_coroutineUpdateRoomData;

  public  static float TIME_SCALE = 1f;
  
  
  /// <summary>
  /// Kept sorted by AddQueueRPCIgnore, because EnqueueRPC looks names up with BinarySearch.
  /// </summary>
  List<string>              m_listQueueData = new List<string>();
  /// <summary>
  /// WebRPC response handlers keyed by RPC name. Registering the same name again replaces the
  /// earlier handler.
  /// </summary>
  Dictionary<string, funcWebRPC>            m_hashWebRPCRecv = new Dictionary<string, funcWebRPC>();
  /// <summary>
  /// Player objects keyed by the owner ID of their photonView, so each player has at most one
  /// entry.
  /// </summary>
  Dictionary<int, GPhotonObject>      m_hashPlayer = new Dictionary<int, GPhotonObject>();
  /// <summary>
  /// Set only by CreateRoom and JoinOrCreateRoom while their request is in flight. A disconnect
  /// while it is set makes callbackJoin report failure.
  /// </summary>
  bool m_IsJoinRoom;
  /// <summary>
  /// Holds the user ID only under webAuth, because that path sends the ID as an auth parameter and
  /// leaves AuthValues.UserId unset.
  /// </summary>
  string m_strID = string.Empty;
  string m_gameVersion = string.Empty;
  /// <summary>
  /// The same list instance is returned by every UpdateRoomList call, so its contents change when
  /// the method is called again.
  /// </summary>
  List<RoomInfo>  m_listRoom = new List<RoomInfo>();
  
  /// <summary>
  /// Host name read once in Awake; _GetIPAddress resolves it on every poll.
  /// </summary>
  string  m_strHostName = string.Empty;
  /// <summary>
  /// Last IPv4 address seen. It starts as null, so the first poll that finds an address counts as a
  /// change.
  /// </summary>
  string  m_ipAddress;
  
  string  m_strLastRoomID   = string.Empty;
  /// <summary>
  /// Lets the lastRoomID getter read PlayerPrefs only on its first access.
  /// </summary>
  bool    m_IsLoadLastRoomID = false;

  /// <summary>
  /// Zero means no room start time has been received. It is reset to zero on both join and leave.
  /// </summary>
  GCryptValue<int> m_cvRoomUpdateTimestamp;
    
  /// <summary>
  /// Master-client raise events still waiting for their echo, at most one per event code. An entry
  /// is removed when that code arrives in OnRaiseEventCB, and all entries are removed on leaving
  /// the room.
  /// </summary>
  Dictionary<byte, Coroutine> m_hashSendRaiseEvent = new Dictionary<byte, Coroutine>();

  /// <summary>
  /// Room-relative time when the app was paused. Zero means the app was not in a room, and the
  /// resume callback is then skipped.
  /// </summary>
  int m_nPauseTimestamp;
  
  public bool                  webAuth               { get; set; }

  public GPhotonObject         objMyPlayer           { get; set; }  
  
  /// <summary>
  /// Set from isEnableRejoin when the client reaches master or the lobby. While true, Instantiate
  /// does nothing and OnJoinedRoom keeps the existing player objects.
  /// </summary>
  public bool                  isRejoinRoom          { get; set; }
  
  public bool                  changedMasterClient   { get; set; }

  /// <summary>
  /// When true, OnDisconnectedFromPhoton calls PhotonNetwork.Reconnect. Connect sets it to true;
  /// Disconnect takes it from its argument.
  /// </summary>
  public bool                  isReConnect           { get; set; }

  public bool                  recvRoomData          { get; set; }

  /// <summary>
  /// Called about once a second by OnUpdateRoomData; the bytes it returns are compressed into the
  /// "__room_data" room property, and a null return skips the write.
  /// </summary>
  public static funcDataReq               callbackRPCRoomDataReq;

  public static Action<byte[]>            callbackRPCRoomData;

  public static funcInstantiate           callbackRPCInstantiate;

  /// <summary>
  /// Assigned by Connect. The first master or lobby callback invokes it with false and then clears
  /// it. OnConnectionFail invokes it with true and the cause, but does not clear it.
  /// </summary>
  public Action<bool, DisconnectCause>    callbackConnect               { get; set; }

  /// <summary>
  /// Only Disconnect assigns it, and OnDisconnectedFromPhoton clears it after invoking it once.
  /// </summary>
  public Action                           callbackDisconnect            { get; private set; }

  public Action                           callbackMaxCCU                { get; set; }

  public Action<bool, object[]>           callbackJoin                  { get; set; }

  public Action                           callbackLeaveRoom             { get; set; }

  public Action<bool, PhotonPlayer>       callbackPlayerConnected { get; set; }

  public Action<PhotonPlayer>             callbackMasterClientSwitched { get; set; }

  public Action<PhotonPlayer>             callbackPlayerPropertiesChanged { get; set; }

  public Action<Hashtable>                callbackRoomPropertiesChanged { get; set; }

  public Action<bool, Dictionary<string, object>> callbackCustomAuthentication { get; set; }

  public Action<List<FriendInfo>>         callbackUpdateFriendList { get; set; }

  public Action<byte, string>             callbackRaiseEvent { get; set; }

  public Action                           callbackChangeIPAddr { get; set; }

  /// <summary>
  /// Receives how many milliseconds the room clock moved on while the app was paused.
  /// </summary>
  public Action<int>                      callbackResumeUpdate { get; set; }

  /// <summary>
  /// Code 199 is handled by OnRaiseEventCB itself; every other code is passed to
  /// callbackRaiseEvent. Total is 200.
  /// </summary>
  public enum E_RAISE_EVENT : byte
  {
    RoomUpdateTime = 199,
        
    Total,
  }

  public Transform    tmCache     { get { if (null == m_tmCache)   m_tmCache = transform; return m_tmCache; } }

  public bool         connected   { get { return PhotonNetwork.connected; } }
  
  public bool         messageQueueRunning 
  {
    get { return PhotonNetwork.isMessageQueueRunning; }
    
    set { PhotonNetwork.isMessageQueueRunning = value; }
  }

  public string       userID
  {
    // Under webAuth the ID is read from m_strID, because the setter's webAuth branch never fills
    // AuthValues.UserId.
    get { return webAuth ? m_strID : (PhotonNetwork.AuthValues != null ? PhotonNetwork.AuthValues.UserId : string.Empty); }

    set 
    { 
      // Each set replaces AuthValues completely, so webAuth has to be chosen before setting the
      // ID. Flipping it afterwards makes the getter read the other source.
      PhotonNetwork.AuthValues = new AuthenticationValues();
      if (webAuth)
      {
        m_strID = value;
        PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
        PhotonNetwork.AuthValues.AddAuthParameter("Id", value);
      }
      else
      {
        PhotonNetwork.AuthValues.UserId = value;
      }
    }
  }

  public string       nickName    
  {
    get { return PhotonNetwork.playerName; }
    
    set { PhotonNetwork.playerName = value; }
  }

  public bool         lockedRoom
  {
    set
    {
      // Only the master client can open or close the room; other callers are ignored without
      // notice. Setting true makes IsOpen false, and UpdateRoomList then leaves the room out.
      if (false == PhotonNetwork.isMasterClient)
        return;
      
      PhotonNetwork.room.IsOpen = !value;
    }
  }

  public float        emptyRoomTTL
  {
    // The room stores the value in milliseconds and the getter returns seconds, for example 12500
    // → 12.5. It returns 0 outside a room.
    get { return null != PhotonNetwork.room ? PhotonNetwork.room.EmptyRoomTtl / 1000f : 0f; }

    set
    {
      if (false == PhotonNetwork.isMasterClient)
        return;

      // Values are only clamped from above, for example 600 s → 300 s → 300000 ms, while 12.5 s →
      // 12500 ms.
      float newValue = Mathf.Min(MAX_EMPTY_TTL_TIME, value);
      PhotonNetwork.room.EmptyRoomTtl = (int)(newValue * 1000f);
    }
  }

  public string       roomName    { get { return inRoom ? PhotonNetwork.room.Name : string.Empty; } }

  public string       lastRoomID
  {
    get
    {
      // Loaded on first access. PlayerPrefs.GetString returns an empty string when the key has
      // never been written.
      if (false == m_IsLoadLastRoomID)
      {
        m_strLastRoomID = PlayerPrefs.GetString("__LastRoomID");
        m_IsLoadLastRoomID = true;
      }

      return m_strLastRoomID;
    }

    set
    {
      // Compares against the cached value and writes to PlayerPrefs and disk only when the value
      // differs.
      if (false == m_strLastRoomID.Equals(value))
      {
        m_strLastRoomID = value;
        PlayerPrefs.SetString("__LastRoomID", value);
        PlayerPrefs.Save();
      }
    }
  }

  public int          roomUpdateTimestamp
  { 
    get { return m_cvRoomUpdateTimestamp.value; } 

    set { m_cvRoomUpdateTimestamp.value = value; }
  }

  public void         UpdateRoomStartTimestamp(bool webForward)
  {
    // Sends only while no start time is known. The event is cached with AddToRoomCacheGlobal so
    // later joiners get it from the room cache. The masterClient flag routes it through the retry
    // coroutine, and duplicate sends for the same code are refused while one is pending.
    if (0 == roomUpdateTimestamp)
    {
      SendRaiseEvent((byte)E_RAISE_EVENT.RoomUpdateTime, PhotonNetwork.ServerTimestamp.ToString(), EventCaching.AddToRoomCacheGlobal, webForward, true, null);
    }
  }

  /// <summary>
  /// Milliseconds since the room start, for example server 1050000 − start 1000000 = 50000. Before
  /// any start time arrives, this is the raw server timestamp.
  /// </summary>
  public int          timeStamp   { get { return serverTimestamp - roomUpdateTimestamp; } }

  public int          serverTimestamp { get { return PhotonNetwork.ServerTimestamp; } }

  public bool         isMasterClient          { get { return PhotonNetwork.isMasterClient; } }

  /// <summary>
  /// -1 when there is no master client, for example outside a room.
  /// </summary>
  public int          masterClientID          { get { return null != PhotonNetwork.masterClient ? PhotonNetwork.masterClient.ID : -1; } }

  public PhotonPlayer localUser               { get { return PhotonNetwork.player; } }
  
  public PhotonPlayer[] roomPlayerList        { get { return PhotonNetwork.playerList; } }

  public bool           allPlayerLoadingComplete
  {
    get
    {
      // False as soon as one tracked object has loadingState below 1. It is true when no objects
      // are tracked, and players without an object are not checked.
      Dictionary<int, GPhotonObject>.Enumerator iter = m_hashPlayer.GetEnumerator();
      while (iter.MoveNext())
      {
        if (1f > iter.Current.Value.loadingState)
          return false;
      }
        
      return true;
    }
  }



  public  bool     lagSimulation
  {
    set
    {
      if (value)
      {
        // Adds the lag-simulation component only if it is missing, so enabling twice adds one
        // component.
        PhotonLagSimulationGui lagSimulateObj = GetComponent<PhotonLagSimulationGui>();
        if (null == lagSimulateObj)
        {
          gameObject.AddComponent<PhotonLagSimulationGui>();
        }
      }
      else
      {
        PhotonLagSimulationGui lagSimulateObj = GetComponent<PhotonLagSimulationGui>();
        if (null != lagSimulateObj)
        {
          // The simulation is switched off on the peer before the component is destroyed, because
          // the peer setting is not tied to the component's lifetime.
          if (null != lagSimulateObj.Peer)
            lagSimulateObj.Peer.IsSimulationEnabled = false;

          UnityEngine.Object.Destroy(lagSimulateObj);
        }
      }
    }
  }

  public bool isEnableRejoin
  {
    get
    {
      // A stored last room ID is the only condition for an automatic rejoin.
      if (!string.IsNullOrEmpty(lastRoomID))
        return true;

      return false;
    }
  }

  public bool enabledLobby
  {
    get { return PhotonNetwork.autoJoinLobby; }

    set { PhotonNetwork.autoJoinLobby = value; }
  }

  public bool inRoom
  {
    get { return PhotonNetwork.inRoom; }
  }

  public int playerObjectCount
  {
    get { return m_hashPlayer.Count; }
  }

  public bool         connectingState   { get {
      // Covers the three connect phases; Connect refuses to start while any of them is active.
      if (PhotonNetwork.networkingPeer.State == ClientState.ConnectingToGameserver ||
        PhotonNetwork.networkingPeer.State == ClientState.ConnectingToMasterserver ||
        PhotonNetwork.networkingPeer.State == ClientState.ConnectingToNameServer
        )
        return true;

      return false;
    } }

  public bool         joinedLobby       {
    get
    {
      // True only at the master server or in the lobby, which are the two states where the room
      // calls act at once instead of queueing a retry.
      if (connectingState || (PhotonNetwork.networkingPeer.State != ClientState.ConnectedToMaster && PhotonNetwork.networkingPeer.State != ClientState.JoinedLobby))
        return false;

      return true;
    } }

  public bool         disconnectingState { get {
      // Disconnect returns early in any of these four states.
      if (PhotonNetwork.networkingPeer.State == ClientState.Disconnecting ||
        PhotonNetwork.networkingPeer.State == ClientState.DisconnectingFromGameserver ||
        PhotonNetwork.networkingPeer.State == ClientState.DisconnectingFromMasterserver ||
        PhotonNetwork.networkingPeer.State == ClientState.DisconnectingFromNameServer
        )
        return true;

      return false;
    } }

  
  /// <summary>
  /// 접속해 있는 유저들의 수가 리턴됩니다 (로컬 유저가 포함됨)
  /// </summary>
  public int          connectedUserCount
  {
    get 
    {
      // Counts room players whose tracked object reports connected. Players without a tracked
      // object are not counted.
      int nUser = 0;
      for (int i = 0; i < roomPlayerList.Length; i++)
      {
        GPhotonObject obj = GetPlayerObject(roomPlayerList[i].ID);
        if (null != obj && obj.connected)
          nUser++;
      }

      return nUser;       
    }
  }


  /// <summary>
  /// 로컬 유저를 포함한 다른 유저들이 움직임 동기를 받아들일 준비가 되면 리턴됩니다
  /// </summary>
  public bool         allUserEnableSync
  {
    get
    {
      // The local object is skipped and a player with no object fails the check. An object that is
      // not connectting is ignored; any other object needs recvEnableSync. For example, a remote
      // player that is connectting with recvEnableSync false makes the result false.
      for (int i = 0; i < roomPlayerList.Length; i++)
      {
        GPhotonObject obj = GetPlayerObject(roomPlayerList[i].ID);
        if (objMyPlayer == obj)
        {
          continue;
        }
        else if (null == obj)
        {
          return false;
        }
        else if (false == obj.connectting)
        {
          continue;
        }
        else if (false == obj.recvEnableSync)
        {
          return false;
        }
      }

      return true;  
    }
  }


  //-------------------------------------------------------------
  public override void Awake()
  {
    base.Awake();
    
    PhotonNetwork.logLevel                  = PhotonLogLevel.ErrorsOnly;
    PhotonNetwork.CrcCheckEnabled           = true;

    enabledLobby                            = true;
    PhotonNetwork.offlineMode               = false;
    PhotonNetwork.automaticallySyncScene    = false;
    // Every raise event received by this client, its own included, is routed to OnRaiseEventCB.
    PhotonNetwork.OnEventCall               += OnRaiseEventCB;
    // Ten sends per second for both RPC traffic and serialization.
    PhotonNetwork.sendRate                  = 10;
    PhotonNetwork.sendRateOnSerialize       = 10;

    // Turns the message queue back on after a scene load, because LoadLevel paused it.
    SceneManager.sceneLoaded                += OnLevelFinishedLoading;

    // 3 s timeout and up to 5 resends before Photon reports a disconnect.
    PhotonNetwork.networkingPeer.DisconnectTimeout  = CLIENT_DISCONNECT_TIMEOUT;
    PhotonNetwork.MaxResendsBeforeDisconnect = 5;
    
    m_strHostName = Dns.GetHostName();
  }

  private void OnEnable()
  {
    if (null == m_coroutineChangedIP)
    {
      m_coroutineChangedIP = StartCoroutine(OnChangedIP());
    }
  }

  private void OnDisable()
  {
    if (null != m_coroutineChangedIP)
    {
      StopCoroutine(m_coroutineChangedIP);
      m_coroutineChangedIP = null;
    }
  }

  private void OnApplicationPause(bool pause)
  {
    if (pause)
    {
      // Records the room time only when in a room, then disconnects with reconnect set, so
      // OnDisconnectedFromPhoton calls Reconnect.
      m_nPauseTimestamp = 0;
      if (PhotonNetwork.inRoom)
        m_nPauseTimestamp = timeStamp;
      Disconnect(null, true);
    }
    else if (0 != m_nPauseTimestamp && null != callbackResumeUpdate)
    {
      // For example, paused at 40000 and resumed at 100000 gives 60000. A pause recorded at
      // exactly 0 is treated like a pause outside a room.
      callbackResumeUpdate(timeStamp - m_nPauseTimestamp);
    }
  }

  public byte[] GetRoomPropertiesData()
  {
    // Reads what OnUpdateRoomData wrote. A missing or empty value returns null without calling
    // GCompress.Decoding.
    byte[] data = GetRoomProperties<byte[]>("__room_data");
    if (null != data && 0 < data.Length)
      return GCompress.Decoding(data);
    else
      return null;
  }

  IEnumerator OnUpdateRoomData()
  {
    WaitForSeconds delay = new WaitForSeconds(0.1f);
    int nTimeCount = 0;
    bool IsUpdateRoomData = false;

    while (enabled)
    {
      // Uploading runs only while in a room, with exactly one connected user, and while the local
      // object exists and is connected.
      bool IsEnable = PhotonNetwork.inRoom && 1 == connectedUserCount && null != objMyPlayer && objMyPlayer.connected ? true : false;
      if (IsUpdateRoomData != IsEnable)
      {
        if (IsEnable)
        {
          // Preset to 10, so the increment below reaches 11 and the first upload happens on the
          // same tick the condition turns true.
          nTimeCount = 10;
        }
        else
        {
          nTimeCount = 0;
        }
        
        IsUpdateRoomData = IsEnable;
      }

      if (IsUpdateRoomData)
      {
        nTimeCount++;
        // After the first upload the counter restarts at 0, so later uploads happen every 10 ticks
        // of 0.1 s, about once a second.
        if (10 <= nTimeCount)
        {
          byte[] data = callbackRPCRoomDataReq();
          if (null != data)
            SetRoomProperties("__room_data", GCompress.Encoding(data), false);

          nTimeCount = 0;
        }
      }
      yield return delay;
    }
    // Reached only after the component is disabled, and clears the field so it no longer points at
    // a finished coroutine.
    m_coroutineUpdateRoomData = null;
  }


  string _GetIPAddress()
  {
    // Returns the first IPv4 address of the host, or null when it has none.
    IPAddress[] ipAddress = Dns.GetHostEntry(m_strHostName).AddressList;
    for (int i = 0, cnt = ipAddress.Length; i < cnt; i++)
    {
      if (ipAddress[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        return ipAddress[i].ToString();
    }   

    return null;    
  }

  IEnumerator OnChangedIP()
  {
    WaitForSeconds delay = new WaitForSeconds(0.5f);

    while (enabled)
    {
      string IP = _GetIPAddress();
      // The static string.Equals accepts nulls, so losing and regaining an address both count as
      // changes.
      if (!string.Equals(IP, m_ipAddress))
      {
        Debug.LogFormat("Change IP {0} -> {1}", m_ipAddress, IP);
        m_ipAddress = IP;

        if (null != callbackChangeIPAddr)
          callbackChangeIPAddr();

        // Reconnect is requested. When the client is already disconnected, Disconnect returns
        // without doing anything.
        Disconnect(null, true);
      }

      yield return delay;
    }

    m_coroutineChangedIP = null;
  }

  public void SetWebRPCCallback(string name, funcWebRPC func)
  {
    m_hashWebRPCRecv[name] = func;
  }

  public bool Connect(string gameVersion, Action<bool, DisconnectCause> callback)
  {
    // Also returns false while a connect is already in progress, so callbackConnect is not
    // replaced mid-connect.
    if (connectingState)
      return false;

    m_gameVersion = gameVersion;
    callbackConnect = callback;
    
    // From now on, any drop makes OnDisconnectedFromPhoton reconnect until Disconnect is called
    // with reconnect false.
    isReConnect = true;
    return PhotonNetwork.ConnectUsingSettings(gameVersion);
  }
    
  public void Disconnect(Action callback = null, bool reconnect = false)
  {
    // The early return also drops the callback argument, so it is not stored and will not be
    // invoked.
    if (PhotonNetwork.networkingPeer.State == ClientState.Disconnected || disconnectingState)
      return;
    
    isReConnect = reconnect;
    callbackDisconnect = callback;

    // Local sync is switched off before the connection goes away.
    if (null != objMyPlayer)
      objMyPlayer.enabledSync = false;

    PhotonNetwork.Disconnect();
    
    // Pending room retries are stopped so they cannot send a room request after this disconnect.
    StopCoroutineCreateRoom();
    StopCoroutineJoinRoom();
    StopCoroutineJoinOrCreateRoom();
  }

  public void StopCoroutineCreateRoom()
  {
    if (null != m_coroutineCreateRoom)
    {
      StopCoroutine(m_coroutineCreateRoom);
      m_coroutineCreateRoom = null;
    }
  }

  public void StopCoroutineJoinRoom()
  {
    if (null != m_coroutineJoinRoom)
    {
      StopCoroutine(m_coroutineJoinRoom);
      m_coroutineJoinRoom = null;
    }
  }

  public void StopCoroutineJoinOrCreateRoom()
  {
    if (null != m_coroutineJoinOrCreateRoom)
    {
      StopCoroutine(m_coroutineJoinOrCreateRoom);
      m_coroutineJoinOrCreateRoom = null;
    }
  }

  public List<RoomInfo> UpdateRoomList()
  {
    // Outside a lobby the list comes back empty, since the rooms from the previous call are
    // cleared first.
    m_listRoom.Clear();
    if (PhotonNetwork.insideLobby)
    {
      RoomInfo[] roomList = PhotonNetwork.GetRoomList();
      for (int i = 0; i < roomList.Length; i++)
      {
        if (false == roomList[i].IsOpen || false == roomList[i].IsVisible)
          continue;

        m_listRoom.Add(roomList[i]);
      }
    }

    return m_listRoom;
  }

  public bool CreateRoom(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties = null, bool IsVisible = true, float playerTtl = 0f, float emptyRoomTtl = 0f)
  {
    if (PhotonNetwork.inRoom)
      return false;

    // Before the client is ready, the request is queued once and true is returned; a second call
    // while the retry is pending returns false.
    if (ClientState.ConnectedToMaster != PhotonNetwork.networkingPeer.State && ClientState.JoinedLobby != PhotonNetwork.networkingPeer.State)
    {
      if (null == m_coroutineCreateRoom)
      {
        m_coroutineCreateRoom = StartCoroutine(OnCreatedRoomReserve(name, maxPlayer, callback, properties, IsVisible, playerTtl, emptyRoomTtl));
        return true;
      }
      
      return false;
    }
    

    // m_IsJoinRoom makes a disconnect before the server answers report failure through
    // callbackJoin.
    callbackJoin = callback;
    isRejoinRoom = false;
    m_IsJoinRoom = true;

    RoomOptions options = new RoomOptions();
    options.MaxPlayers                  = (byte)maxPlayer;
    options.CustomRoomProperties        = properties;
    options.IsVisible                   = IsVisible;
    // Seconds are converted to milliseconds, for example 1.5 → 1500.
    options.PlayerTtl                   = (int)(playerTtl      * 1000f);
    options.EmptyRoomTtl                = (int)(emptyRoomTtl   * 1000f);
    options.PublishUserId               = true;

    // Every custom property key is published to the lobby, so rooms can be filtered by any of
    // them.
    if (null != properties)
    {
      int nIndex = 0;
      options.CustomRoomPropertiesForLobby = new string[properties.Count];
      IEnumerator<System.Collections.DictionaryEntry> iter = properties.GetEnumerator();
      while (iter.MoveNext())
      {
        options.CustomRoomPropertiesForLobby[nIndex++] = iter.Current.Key.ToString();
      }
    }

    return PhotonNetwork.CreateRoom(name, options, TypedLobby.Default);
  }

  IEnumerator OnCreatedRoomReserve(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties, bool IsVisible, float playerTtl, float emptyRoomTtl)
  {
    WaitForSeconds delay = new WaitForSeconds(0.1f);

    // The loop works because CreateRoom returns false, instead of queueing again, while
    // m_coroutineCreateRoom is still set. The retry therefore continues until the request is sent
    // or Disconnect stops it.
    yield return delay;
    while (!CreateRoom(name, maxPlayer, callback, properties, IsVisible, playerTtl, emptyRoomTtl))
    {
      yield return delay;
    }
    
    m_coroutineCreateRoom = null;
  }

  public bool JoinRoom(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties)
  {
    if (PhotonNetwork.inRoom)
      return false;

    // Same readiness rule and single pending retry as CreateRoom.
    if (ClientState.ConnectedToMaster != PhotonNetwork.networkingPeer.State && ClientState.JoinedLobby != PhotonNetwork.networkingPeer.State)
    {
      if (null == m_coroutineJoinRoom)
      {
        m_coroutineJoinRoom = StartCoroutine(OnJoinRoomReserve(name, maxPlayer, callback, properties));
        return true;
      }
      
      return false;
    }

    callbackJoin = callback;
    isRejoinRoom = false;

    // A name joins that room. A null or empty name joins a random room that matches the properties
    // and player count. m_IsJoinRoom is not set on this path.
    if (false == string.IsNullOrEmpty(name))
      return PhotonNetwork.JoinRoom(name);
    else
      return PhotonNetwork.JoinRandomRoom(properties, (byte)maxPlayer);
  }

  IEnumerator OnJoinRoomReserve(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties)
  {
    WaitForSeconds delay = new WaitForSeconds(0.1f);

    yield return delay;
    // Retries the same way OnCreatedRoomReserve does, relying on JoinRoom returning false while
    // m_coroutineJoinRoom is set.
    while (!JoinRoom(name, maxPlayer, callback, properties))
    {
      yield return delay;
    }
    
    m_coroutineJoinRoom = null;
  }

  public bool JoinOrCreateRoom(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties, bool IsVisible, float playerTtl, float emptyRoomTtl)
  {
    if (PhotonNetwork.inRoom)
      return false;

    if (ClientState.ConnectedToMaster != PhotonNetwork.networkingPeer.State && ClientState.JoinedLobby != PhotonNetwork.networkingPeer.State)
    {
      if (null == m_coroutineJoinOrCreateRoom)
      {
        m_coroutineJoinOrCreateRoom = StartCoroutine(OnJoinOrCreateRoomReserve(name, maxPlayer, callback, properties, IsVisible, playerTtl, emptyRoomTtl));
        return true;
      }
      
      return false;
    }

    callbackJoin = callback;
    isRejoinRoom = false;
    // Marked as in flight like CreateRoom, so a disconnect before the answer is reported through
    // callbackJoin.
    m_IsJoinRoom = true;

    RoomOptions options = new RoomOptions();
    options.MaxPlayers                  = (byte)maxPlayer;
    options.CustomRoomProperties        = properties;
    options.IsVisible                   = IsVisible;
    options.PlayerTtl                   = (int)(playerTtl      * 1000f);
    options.EmptyRoomTtl                = (int)(emptyRoomTtl   * 1000f);
    options.PublishUserId               = true;

    if (null != properties)
    {
      int nIndex = 0;
      options.CustomRoomPropertiesForLobby = new string[properties.Count];
      using (IEnumerator<System.Collections.DictionaryEntry> iter = properties.GetEnumerator())
      {
        while (iter.MoveNext())
          options.CustomRoomPropertiesForLobby[nIndex++] = iter.Current.Key.ToString();
      }
    }
    
    return PhotonNetwork.JoinOrCreateRoom(name, options, TypedLobby.Default);
  }

  IEnumerator OnJoinOrCreateRoomReserve(string name, int maxPlayer, Action<bool, object[]> callback, Hashtable properties, bool IsVisible, float playerTtl, float emptyRoomTtl)
  {
    WaitForSeconds delay = new WaitForSeconds(0.1f);

    yield return delay;
    // Retries the same way OnCreatedRoomReserve does, relying on JoinOrCreateRoom returning false
    // while its coroutine field is set.
    while (!JoinOrCreateRoom(name, maxPlayer, callback, properties, IsVisible, playerTtl, emptyRoomTtl))
    {
      yield return delay;
    }
    
    m_coroutineJoinOrCreateRoom = null;
  }

  public bool LeaveRoom()
  {
    // Outside a room the leave callback fires at once and the method returns false.
    if (!PhotonNetwork.inRoom)
    {
      if (null != callbackLeaveRoom)
        callbackLeaveRoom();

      return false;
    }
    
    // A leave already in progress returns true without sending a second request.
    if (ClientState.Leaving == PhotonNetwork.networkingPeer.State)
      return true;

    // Clearing the stored room stops the next connect from rejoining. Passing false to
    // PhotonNetwork.LeaveRoom leaves for good instead of staying inactive.
    lastRoomID = string.Empty;

    return PhotonNetwork.LeaveRoom(false);
  }

  public void DestroyAllPlayer()
  {
    if (0 < m_hashPlayer.Count)
    {
      // Objects are destroyed before the map is cleared; null entries are skipped.
      using (Dictionary<int, GPhotonObject>.Enumerator iter = m_hashPlayer.GetEnumerator())
      {
        while (iter.MoveNext())
        {
          if (null != iter.Current.Value)
            iter.Current.Value.Destroy();
        }
      }
      
      m_hashPlayer.Clear();
    }

    objMyPlayer = null;
  }

  /// <summary>
  /// prefab name from GPhotonObject
  /// </summary>
  public void Instantiate(string prefab)
  {
    // Skipped when the local object already exists, or during a rejoin, where OnJoinedRoom keeps
    // the earlier objects.
    if (null != objMyPlayer || true == isRejoinRoom)
      return;

    GameObject go = PhotonNetwork.Instantiate(prefab, Vector3.zero, Quaternion.identity, 0);
    // Registering here sets objMyPlayer, because the new object's owner is the local user.
    AddPhotonInstantiate(go.GetComponent<GPhotonObject>());
  }

  public void LoadLevel(string scene)
  {
    // Incoming messages wait until OnLevelFinishedLoading turns the queue back on.
    messageQueueRunning = false;
    GChangeScene.Run(scene, false, true);
  }

  void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
  {
    messageQueueRunning = true;
  }

  public void AddQueueRPCIgnore(string name)
  {
    // Duplicates are allowed, and the list is sorted after each add so BinarySearch stays valid.
    m_listQueueData.Add(name);
    m_listQueueData.Sort();
  }

  public bool EnqueueRPC(string name)
  {
    // Returns false for a name in the ignore list and true for any other name. For example, after
    // AddQueueRPCIgnore("A"), EnqueueRPC("A") is false.
    if (0 <= m_listQueueData.BinarySearch(name))
      return false;

    return true;
  }

  public PhotonPlayer GetPlayerData(int ownerId)
  {
    // Linear search of the room's players; returns null when the ID is not in the room.
    for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
    {
      if (null == PhotonNetwork.playerList[i])
        continue;
      
      if (PhotonNetwork.playerList[i].ID == ownerId)
        return PhotonNetwork.playerList[i];
    }

    return null;
  }
  
  public void SetPlayerProperties(object key, object value, bool webForward = false)
  {
    Hashtable properties = new Hashtable();
    properties[key] = value;
    PhotonNetwork.player.SetCustomProperties(properties, null, webForward);
  }

  public void SetPlayerProperties(int ownerId, object key, object value, bool webForward)
  {
    // Only the local user's own properties can be set, unless the caller is the master client, who
    // can set any player's.
    if (ownerId != localUser.ID && false == isMasterClient)
      return;
    
    PhotonPlayer player = GetPlayerData(ownerId);
    if (null == player)
      return;

    Hashtable properties = new Hashtable();
    properties[key] = value;
    player.SetCustomProperties(properties, null, webForward);
  }

  public T GetPlayerProperties<T>(object key)
  {
    return GetPlayerProperties<T>(localUser.ID, key);
  }

  public T GetPlayerProperties<T>(int ownerId, object key)
  {
    PhotonPlayer player = GetPlayerData(ownerId);
    if (null != player)
    {
      object value = null;
      // A missing player or key gives default(T). A stored value of another type throws
      // InvalidCastException, for example a boxed int read as long.
      if (player.CustomProperties.TryGetValue(key, out value))
        return (T)value;
    }
    
    return default(T);
  }
  
  public void SetRoomProperties(object key, object value, bool webForward)
  {
    // Ignored outside a room; each call sends a single key.
    if (!PhotonNetwork.inRoom)
      return;
    
    Hashtable roomInfo = new Hashtable();
    roomInfo[key] = value;
    PhotonNetwork.room.SetCustomProperties(roomInfo, null, webForward);
  }

  public T GetRoomProperties<T>(object key)
  {
    // default(T) outside a room or when the key is absent; the cast follows the same rules as
    // GetPlayerProperties.
    if (!PhotonNetwork.inRoom || !PhotonNetwork.room.CustomProperties.ContainsKey(key))
      return default(T);
    
    return (T)((object)PhotonNetwork.room.CustomProperties[key]);
  }

  public bool ContainsRoomProperties(object key)
  {
    if (!PhotonNetwork.inRoom || !PhotonNetwork.room.CustomProperties.ContainsKey(key))
      return false;

    return true;
  }


  public GPhotonObject GetPlayerObject(int ownerId)
  {
    GPhotonObject obj = null;
    if (m_hashPlayer.TryGetValue(ownerId, out obj))
      return obj;

    return null;
  }

  public delegate byte[] funcDataReq();

  public delegate void funcInstantiate(int senderID, string prefab, PunTeams.Team team, object[] data);

  /// <summary>
  /// error is true when the WebRPC return code is nonzero; see OnWebRpcResponse.
  /// </summary>
  public delegate void funcWebRPC(bool error, Dictionary<string, object> data);

  public override void OnConnectedToPhoton()
  {
    base.OnConnectedToPhoton();
  }

  public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
  {
    base.OnCustomAuthenticationResponse(data);
    if (null != callbackCustomAuthentication)
      callbackCustomAuthentication(false, data);
  }

  public override void OnCustomAuthenticationFailed(string debugMessage)
  {
    base.OnCustomAuthenticationFailed(debugMessage);
    if (null != callbackCustomAuthentication)
      callbackCustomAuthentication(true, null);
  }
  
  public override void OnConnectedToMaster()
  {
    base.OnConnectedToMaster();

    // A stored room ID turns this connect into a rejoin attempt.
    isRejoinRoom = isEnableRejoin;

    if (null != callbackConnect)
    {
      // Invoked once and then cleared, so a later OnJoinedLobby does not report the connect again.
      callbackConnect(false, DisconnectCause.Exception);
      callbackConnect = null;
    }
    
    if (isRejoinRoom)
    {
      // If the rejoin request cannot be sent, failure is reported through callbackJoin.
      if (!PhotonNetwork.ReJoinRoom(lastRoomID))
      {
        if (null != callbackJoin)
          callbackJoin(true, null);
      }
    }
  }
  
  public override void OnJoinedLobby()
  {
    base.OnJoinedLobby();

    // Runs the same rejoin logic as OnConnectedToMaster, for when the client enters the lobby.
    isRejoinRoom = isEnableRejoin;

    if (null != callbackConnect)
    {
      callbackConnect(false, DisconnectCause.Exception);
      callbackConnect = null;
    }
    
    if (isRejoinRoom)
    {
      if (!PhotonNetwork.ReJoinRoom(lastRoomID))
      {
        if (null != callbackJoin)
          callbackJoin(true, null);
      }
    }
  }
  
  public override void OnConnectionFail(DisconnectCause cause)
  {
    base.OnConnectionFail(cause);

    // callbackConnect stays assigned here, so a later successful connect still reaches it.
    if (null != callbackConnect)
      callbackConnect(true, cause);
  }

  public override void OnDisconnectedFromPhoton()
  {
    base.OnDisconnectedFromPhoton();
    
    if (null != callbackDisconnect)
    {
      callbackDisconnect();
      callbackDisconnect = null;
    }
    
    // A create or join-or-create that was in flight is reported as failed.
    if (m_IsJoinRoom)
    {
      if (null != callbackJoin)
        callbackJoin(true, null);
      
      m_IsJoinRoom = false;
    }
    
    // Set by Connect and by pause or IP-change disconnects; cleared by a plain Disconnect.
    if (isReConnect)
      PhotonNetwork.Reconnect();
  }
  
  public override void OnLeftRoom()
  {
    base.OnLeftRoom();

    roomUpdateTimestamp = 0;
    recvRoomData = false;

    // Stops every pending master-client send, because its room is gone.
    if (0 < m_hashSendRaiseEvent.Count)
    {
      Dictionary<byte, Coroutine>.Enumerator iter = m_hashSendRaiseEvent.GetEnumerator();
      while (iter.MoveNext())
      {
        StopCoroutine(iter.Current.Value);
      }
      
      m_hashSendRaiseEvent.Clear();
    }
    
    if (null != callbackLeaveRoom)
      callbackLeaveRoom();
    
    if (null != m_coroutineUpdateRoomData)
    {
      StopCoroutine(m_coroutineUpdateRoomData);
      m_coroutineUpdateRoomData = null;
    }
  }
  
  public override void OnJoinedRoom()
  {
    base.OnJoinedRoom();

    roomUpdateTimestamp = 0;
    m_IsJoinRoom = false;
    
    // A fresh join clears the previous room's objects; a rejoin keeps them. lastRoomID is not
    // cleared on leaving, so only LeaveRoom and the join failures prevent a later rejoin.
    if (false == isRejoinRoom)
      DestroyAllPlayer();
    
    lastRoomID = PhotonNetwork.room.Name;
    changedMasterClient = false;

    // OnLeftRoom stops this coroutine, so each room gets one uploader.
    m_coroutineUpdateRoomData = StartCoroutine(OnUpdateRoomData());

    if (null != callbackJoin)
      callbackJoin(false, null);

    // Leaves lag simulation switched off after every join.
    GSingletonPun<GPhotonManager>.Inst.lagSimulation = false;
  }
  
  public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
  {
    base.OnPhotonCreateRoomFailed(codeAndMsg);
    
    // Clearing the stored room stops the next connect from retrying a rejoin that failed.
    lastRoomID = string.Empty;
    isRejoinRoom = false;
    m_IsJoinRoom = false;
    
    if (null != callbackJoin)
      callbackJoin(true, codeAndMsg);
  }
  
  public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
  {
    base.OnPhotonJoinRoomFailed(codeAndMsg);
    
    lastRoomID = string.Empty;
    isRejoinRoom = false;
    m_IsJoinRoom = false;
    
    if (null != callbackJoin)
      callbackJoin(true, codeAndMsg);
  }
  
  public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
  {
    base.OnPhotonRandomJoinFailed(codeAndMsg);
    
    lastRoomID = string.Empty;
    // m_IsJoinRoom is left as it is, because JoinRoom never sets it.
    isRejoinRoom = false;
    
    if (null != callbackJoin)
      callbackJoin(true, codeAndMsg);
  }
  
  public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
  {
    base.OnPhotonPlayerConnected(newPlayer);
    
    // 새로운 유저가 룸에 들어 왔을때 호출됩니다
    if (null != callbackPlayerConnected)
      callbackPlayerConnected(true, newPlayer);

    // A known start time means room data exists, so the local object sends it to the newcomer by
    // player ID.
    if (0 != roomUpdateTimestamp)
    {
      objMyPlayer.SendRPCRoomData(newPlayer.ID);
    }
  }
    
  public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
  {
    base.OnPhotonPlayerDisconnected(otherPlayer);
    
    // 다른 유저가 룸에서 나갔을때 호출됩니다
    if (null != callbackPlayerConnected)
      callbackPlayerConnected(false, otherPlayer);

    // Destroys the leaving player's object and removes it from the map.
    RemovePhotonInstantiate(otherPlayer.ID);
  }
    
  public void AddPhotonInstantiate(GPhotonObject photonObject)
  {
    if (null == photonObject)
      return;
    
    // A second object for the same owner replaces the map entry, and the old object is not
    // destroyed.
    m_hashPlayer[photonObject.photonView.ownerId] = photonObject;

    if (photonObject.photonView.ownerId == localUser.ID)
      objMyPlayer = photonObject;
  }
    
  public void RemovePhotonInstantiate(int id)
  {
    GPhotonObject obj = null;
    if (m_hashPlayer.TryGetValue(id, out obj))
    {
      // Unknown IDs are ignored.
      obj.Destroy();
      m_hashPlayer.Remove(id);
    }
  }
  
  public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
  {
    base.OnMasterClientSwitched(newMasterClient);

    changedMasterClient = true;

    if (null != callbackMasterClientSwitched)
      callbackMasterClientSwitched(newMasterClient);
  }
  
  public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
  {
    base.OnPhotonPlayerPropertiesChanged(playerAndUpdatedProps);
    
    // Element 0 is the player and element 1 holds the changed keys; only the player is passed to
    // the callback.
    PhotonPlayer player     = playerAndUpdatedProps[0] as PhotonPlayer;
    Hashtable    properties = playerAndUpdatedProps[1] as Hashtable;

    if (null != callbackPlayerPropertiesChanged)
      callbackPlayerPropertiesChanged(player);
  }
  
  public override void OnPhotonCustomRoomPropertiesChanged(Hashtable props)
  {
    base.OnPhotonCustomRoomPropertiesChanged(props);

    if (null != callbackRoomPropertiesChanged)
      callbackRoomPropertiesChanged(props);
  }

  public override void OnUpdatedFriendList()
  {
    base.OnUpdatedFriendList();

    if (null != callbackUpdateFriendList)
      callbackUpdateFriendList(PhotonNetwork.Friends);
  }

  public override void OnPhotonMaxCccuReached()
  {
    base.OnPhotonMaxCccuReached();

    if (null != callbackMaxCCU)
      callbackMaxCCU();
  }

  public bool SendRaiseEvent(byte eventCode, string jsonData, EventCaching ec, bool webForward, bool masterClient, int[] targetActors)
  {
    // Refused while a master-client send with this code is still waiting for its echo.
    if (m_hashSendRaiseEvent.ContainsKey(eventCode))
      return false;

    RaiseEventOptions option    = new RaiseEventOptions();
    option.InterestGroup        = 0;
    option.CachingOption        = ec;
    option.ForwardToWebhook     = webForward;
    // ReceiverGroup.All includes the sender, so OnRaiseEventCB also sees this client's own events,
    // which is what ends a pending send.
    option.Receivers            = ReceiverGroup.All;
    option.TargetActors         = targetActors;

    string encryptData = GCrypt.AES_encrypt(jsonData, CRYPT_KEY);

    // With masterClient the send is retried by OnSendRaiseEvent; without it one RaiseEvent is
    // made, and true is returned whatever that call returns.
    if (masterClient)
    {
      Coroutine coroutine = StartCoroutine(OnSendRaiseEvent(eventCode, encryptData, option));
      m_hashSendRaiseEvent.Add(eventCode, coroutine);
    }
    else
    {
      PhotonNetwork.RaiseEvent(eventCode, encryptData, true, option);
    }
    
    return true;
  }

  public void RemoveRaiseEvent(byte eventCode)
  {
    RaiseEventOptions option    = new RaiseEventOptions();
    option.InterestGroup        = 0;
    // Asks the server to drop cached events with this code for every receiver.
    option.CachingOption        = EventCaching.RemoveFromRoomCache;
    option.ForwardToWebhook     = false;                             // 이벤트에 제한이 걸려있어서 사용 불가합니다
    option.Receivers            = ReceiverGroup.All;

    PhotonNetwork.RaiseEvent(eventCode, null, true, option);
  }
  
  IEnumerator OnSendRaiseEvent(byte eventCode, string data, RaiseEventOptions option)
  {
    // The role is captured at start. A client that is not master sends nothing until its role
    // changes.
    bool IsMasterClient = isMasterClient;
    if (IsMasterClient)
    {
      // The master keeps retrying every frame until the send is accepted, the role changes or the
      // room is left.
      while (inRoom && IsMasterClient == isMasterClient && !PhotonNetwork.RaiseEvent(eventCode, data, true, option))
        yield return null;
    }

    yield return null;

    // Waits until the echo removes the entry. On each role change, in either direction, the
    // captured role is updated and the event is sent again.
    while (inRoom && m_hashSendRaiseEvent.ContainsKey(eventCode))
    {
      if (IsMasterClient != isMasterClient)
      {
        IsMasterClient = isMasterClient;
        while (IsMasterClient == isMasterClient && !PhotonNetwork.RaiseEvent(eventCode, data, true, option))
          yield return null;
      }

      yield return null;
    }
  }

  void OnRaiseEventCB(byte eventCode, object data, int senderID)
  {
    // The payload is expected to be the encrypted string from SendRaiseEvent.
    string decryptData = GCrypt.AES_decrypt(data as string, CRYPT_KEY);
    E_RAISE_EVENT eventType = (E_RAISE_EVENT)eventCode;
    switch(eventType)
    {
      // The start time arrives as decimal text of the server timestamp and is parsed back into an
      // int.
      case E_RAISE_EVENT.RoomUpdateTime:  roomUpdateTimestamp = GValueParse.IntParse(decryptData);  break;
      default:
      {
        if (null != callbackRaiseEvent)
          callbackRaiseEvent(eventCode, decryptData);
      }
      break;
    }

    Coroutine coroutine = null;
    // Arrival of this code from any sender counts as delivery, so a pending resend for it is
    // stopped.
    if (m_hashSendRaiseEvent.TryGetValue(eventCode, out coroutine))
    {
      StopCoroutine(coroutine);
      m_hashSendRaiseEvent.Remove(eventCode);
    }
  }

  public bool SendWebRPC(string name, object param)
  {
    // Without webAuth nothing is sent and the method returns false. Otherwise it returns true
    // without waiting for the response.
    if (!webAuth)
      return false;

    PhotonNetwork.WebRpc(name, param);
    return true;
  }

  public override void OnWebRpcResponse(OperationResponse response)
  {
    base.OnWebRpcResponse(response);

    WebRpcResponse webResponse = new WebRpcResponse(response);
    // Responses without a name, or with a name that has no handler, are dropped; handlers stay
    // registered after being called.
    if (false == string.IsNullOrEmpty(webResponse.Name))
    {
      funcWebRPC func = null;
      if (m_hashWebRPCRecv.TryGetValue(webResponse.Name, out func) && null != func)
        func((0 != webResponse.ReturnCode) ? true : false, webResponse.Parameters);
    }
  }
}
