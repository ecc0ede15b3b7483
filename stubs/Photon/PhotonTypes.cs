// Stand-in for Photon PUN (enums, players, rooms, options, messages): the plain data types of PUN, kept by the in-process server in PhotonNetwork.cs.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ClientState
{
	Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
	ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
	ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
	ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating,
}

public enum DisconnectCause
{
	DisconnectByServerUserLimit = 1042,
	ExceptionOnConnect = 1023,
	DisconnectByServerTimeout = 1041,
	DisconnectByServerLogic = 1043,
	Exception = 1026,
	InvalidAuthentication = 0x7FFF,
	MaxCcuReached = 0x7FFD,
	InvalidRegion = 0x7FFA,
	SecurityExceptionOnConnect = 1022,
	DisconnectByClientTimeout = 1040,
	InternalReceiveException = 1039,
	AuthenticationTicketExpired = 0x7FF1,
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

public enum EventCaching : byte
{
	DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5,
	RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7, SliceIncreaseIndex = 10, SliceSetIndex = 11,
	SlicePurgeIndex = 12, SlicePurgeUpToIndex = 13,
}

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation = 4, Xbox = 5, None = byte.MaxValue }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12, none = 4 }

/// <summary>Photon's error codes (the ones answered by the in-process server and named by the game).</summary>
public static class ErrorCode
{
	public const int Ok = 0;
	public const int OperationNotAllowedInCurrentState = -3;
	public const int InvalidOperation = -2;
	public const int InternalServerError = -1;
	public const int InvalidAuthentication = 0x7FFF;
	public const int GameIdAlreadyExists = 0x7FFF - 1;
	public const int GameFull = 0x7FFF - 2;
	public const int GameClosed = 0x7FFF - 3;
	public const int ServerFull = 0x7FFF - 5;
	public const int UserBlocked = 0x7FFF - 6;
	public const int NoRandomMatchFound = 0x7FFF - 7;
	public const int GameDoesNotExist = 0x7FFF - 9;
	public const int MaxCcuReached = 0x7FFF - 10;
	public const int InvalidRegion = 0x7FFF - 11;
	public const int CustomAuthenticationFailed = 0x7FFF - 12;
	public const int JoinFailedPeerAlreadyJoined = 32750;
	public const int JoinFailedFoundInactiveJoiner = 32749;
	public const int JoinFailedWithRejoinerNotFound = 32748;
	public const int JoinFailedFoundExcludedUserId = 32747;
	public const int JoinFailedFoundActiveJoiner = 32746;
	public const int ExternalHttpCallFailed = 32744;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
	public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
	public bool IsDefault { get { return Type == LobbyType.Default && string.IsNullOrEmpty(Name); } }
}

public class RoomOptions
{
	public bool IsVisible = true;
	public bool IsOpen = true;
	public byte MaxPlayers;
	public int PlayerTtl;
	public int EmptyRoomTtl;
	public bool CleanupCacheOnLeave = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
	public string[] Plugins;
	public bool SuppressRoomEvents;
	public bool PublishUserId;
	public bool DeleteNullProperties;
}

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
	public EventCaching CachingOption;
	public byte InterestGroup;
	public int[] TargetActors;
	public ReceiverGroup Receivers;
	public byte SequenceChannel;
	public bool ForwardToWebhook;
	public bool Encrypt;
}

public class AuthenticationValues
{
	public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;
	public string AuthGetParameters { get; set; }
	public object AuthPostData { get; private set; }
	public string Token { get; set; }
	public string UserId { get; set; }

	public AuthenticationValues() { }
	public AuthenticationValues(string userId) { UserId = userId; }

	public virtual void SetAuthPostData(string stringData) { AuthPostData = string.IsNullOrEmpty(stringData) ? null : stringData; }
	public virtual void SetAuthPostData(byte[] byteData) { AuthPostData = byteData; }

	public virtual void AddAuthParameter(string key, string value)
	{
		string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
		// A null value is escaped as an empty string in this stub, while PUN hands it straight to
		// Uri.EscapeDataString, which throws ArgumentNullException on null.
		AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand, Uri.EscapeDataString(key), Uri.EscapeDataString(value ?? string.Empty));
	}

	/// <summary>The value of one of the parameters added with AddAuthParameter, or null.</summary>
	internal string GetAuthParameter(string key)
	{
		if (string.IsNullOrEmpty(AuthGetParameters))
			return null;
		foreach (string part in AuthGetParameters.Split('&'))
		{
			int eq = part.IndexOf('=');
			if (0 < eq && Uri.UnescapeDataString(part.Substring(0, eq)) == key)
				return Uri.UnescapeDataString(part.Substring(eq + 1));
		}
		return null;
	}

	public override string ToString()
	{
		return string.Format("AuthenticationValues UserId: {0}, GetParameters: {1} Token available: {2}", UserId, AuthGetParameters, Token != null);
	}
}

public class FriendInfo
{
	public string UserId { get; internal set; }
	public string Name { get { return UserId; } }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }
	public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }

	public override string ToString()
	{
		return string.Format("{0}\t is: {1}", UserId, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master");
	}
}

/// <summary>The answer of a web RPC, read from the operation response as PUN does.</summary>
public class WebRpcResponse
{
	internal const byte ParamUriPath = 209, ParamWebRpcParameters = 208, ParamWebRpcReturnCode = 207, ParamWebRpcReturnMessage = 206;

	public string Name { get; private set; }
	public int ReturnCode { get; private set; }
	public string DebugMessage { get; private set; }
	public Dictionary<string, object> Parameters { get; private set; }

	public WebRpcResponse(OperationResponse response)
	{
		object value;
		response.Parameters.TryGetValue(ParamUriPath, out value);
		Name = value as string;
		response.Parameters.TryGetValue(ParamWebRpcReturnCode, out value);
		ReturnCode = (null != value) ? Convert.ToInt32(value) : -1;
		response.Parameters.TryGetValue(ParamWebRpcParameters, out value);
		Parameters = value as Dictionary<string, object>;
		response.Parameters.TryGetValue(ParamWebRpcReturnMessage, out value);
		DebugMessage = value as string;
	}

	public string ToStringFull()
	{
		return string.Format("{0}={2}: {1} \"{3}\"", Name, Parameters == null ? "" : string.Join(", ", Parameters.Keys), ReturnCode, DebugMessage);
	}
}

/// <summary>PUN's connection settings asset (PhotonServerSettings); the in-process server only keeps them.</summary>
public class ServerSettings : ScriptableObject
{
	public enum HostingOption { NotSet = 0, PhotonCloud = 1, SelfHosted = 2, OfflineMode = 3, BestRegion = 4 }

	public string AppID = string.Empty;
	public string VoiceAppID = string.Empty;
	public HostingOption HostType = HostingOption.NotSet;
	public string ServerAddress = string.Empty;
	public int ServerPort = 5055;
	public CloudRegionCode PreferredRegion;
	public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
	public bool JoinLobby;
	public bool EnableLobbyStatistics;
	public PhotonLogLevel PunLogging = PhotonLogLevel.ErrorsOnly;
	public List<string> RpcList = new List<string>();
}

public struct PhotonMessageInfo
{
	readonly int timeInt;
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
	{
		sender = player;
		timeInt = timestamp;
		photonView = view;
	}

	public double timestamp { get { return ((double)(uint)timeInt) / 1000.0; } }

	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
	}
}

/// <summary>The stream handed to OnPhotonSerializeView: written values are kept in order, read back in order.</summary>
public class PhotonStream
{
	bool write;
	List<object> writeData;
	object[] readData;
	internal byte currentItem;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		if (write)
			writeData = new List<object>();
		else
			readData = incomingData ?? new object[0];
	}

	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }
	public int Count { get { return write ? writeData.Count : readData.Length; } }

	public object ReceiveNext()
	{
		if (write)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return readData[currentItem++];
	}

	public object PeekNext()
	{
		if (write)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return readData[currentItem];
	}

	public void SendNext(object obj)
	{
		if (!write)
		{
			Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
			return;
		}
		writeData.Add(obj);
	}

	public object[] ToArray()
	{
		return write ? writeData.ToArray() : readData;
	}

	public void Serialize<T>(ref T value)
	{
		if (write)
			writeData.Add(value);
		else if (readData.Length > currentItem)
			value = (T)readData[currentItem++];
	}
}

/// <summary>A player in a room: the local client, or the record the room keeps of it while inactive.</summary>
public class PhotonPlayer : IComparable<PhotonPlayer>, IEquatable<PhotonPlayer>
{
	int actorID = -1;
	string nickName = string.Empty;
	public readonly bool IsLocal;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		CustomProperties = new Hashtable();
		IsLocal = isLocal;
		this.actorID = actorID;
		nickName = name ?? string.Empty;
	}

	public int ID { get { return actorID; } internal set { actorID = value; } }

	public string NickName
	{
		get { return nickName; }
		set
		{
			if (!IsLocal)
			{
				Debug.LogWarning("Error: Cannot change the name of a remote player!");
				return;
			}
			if (string.IsNullOrEmpty(value) || value.Equals(nickName))
				return;
			nickName = value;
			PhotonNetwork.playerName = value;
		}
	}

	public string name { get { return NickName; } set { NickName = value; } }

	public string UserId { get; internal set; }
	public bool IsInactive { get; internal set; }
	public bool IsMasterClient { get { return PhotonNetwork.IsMasterActor(this); } }
	public Hashtable CustomProperties { get; internal set; }
	public object TagObject;

	public Hashtable AllProperties
	{
		get
		{
			Hashtable all = new Hashtable();
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)CustomProperties)
				all[pair.Key] = pair.Value;
			all[(byte)255] = NickName;
			return all;
		}
	}

	internal void SetNickNameQuiet(string value) { nickName = value ?? string.Empty; }

	/// <summary>Updates (null removes) the given custom properties; in a room the change reaches everyone as OnPhotonPlayerPropertiesChanged.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (null == propertiesToSet)
			return;
		// The webForward argument is ignored here, while PUN passes it on with the property change
		// so that it can reach the web hooks.
		PhotonNetwork.SetPlayerProperties(this, propertiesToSet, expectedValues);
	}

	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID)
				return p;
		return null;
	}

	public PhotonPlayer Get(int id) { return Find(id); }

	public int CompareTo(PhotonPlayer other) { return null == other ? 1 : ID.CompareTo(other.ID); }
	/// <summary>
	/// Two players are equal here only when they are the same object, while PUN compares actor IDs,
	/// so two records with one ID are equal there.
	/// </summary>
	public bool Equals(PhotonPlayer other) { return null != other && ReferenceEquals(this, other); }

	public override string ToString()
	{
		return string.IsNullOrEmpty(NickName) ? string.Format("#{0:00}{1}{2}", ID, IsInactive ? " (inactive)" : "", IsMasterClient ? "(master)" : "") :
			string.Format("'{0}'{1}{2}", NickName, IsInactive ? " (inactive)" : "", IsMasterClient ? "(master)" : "");
	}
}

/// <summary>A room as listed in the lobby: a copy of what the server published.</summary>
public class RoomInfo
{
	protected string nameField;
	protected int maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected int playerCountField;
	protected Hashtable customPropertiesField = new Hashtable();

	protected RoomInfo() { }

	internal RoomInfo(string name, int maxPlayers, bool open, bool visible, int playerCount, Hashtable lobbyProperties)
	{
		nameField = name;
		maxPlayersField = maxPlayers;
		openField = open;
		visibleField = visible;
		playerCountField = playerCount;
		customPropertiesField = lobbyProperties ?? new Hashtable();
	}

	public bool removedFromList { get; internal set; }
	public virtual string Name { get { return nameField; } }
	public virtual int PlayerCount { get { return playerCountField; } }
	/// <summary>
	/// Setting MaxPlayers, IsOpen or IsVisible on a RoomInfo does nothing in this stub, while in
	/// PUN these are read-only on RoomInfo and only Room lets them be set.
	/// </summary>
	public virtual int MaxPlayers { get { return maxPlayersField; } set { } }
	public virtual bool IsOpen { get { return openField; } set { } }
	public virtual bool IsVisible { get { return visibleField; } set { } }
	public virtual Hashtable CustomProperties { get { return customPropertiesField; } }
	public bool IsLocalClientInside { get; internal set; }

	public string name { get { return Name; } }
	public int playerCount { get { return PlayerCount; } }
	public bool open { get { return IsOpen; } }
	public bool visible { get { return IsVisible; } }
	public Hashtable customProperties { get { return CustomProperties; } }

	public override string ToString()
	{
		return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", Name, IsVisible ? "visible" : "hidden", IsOpen ? "open" : "closed", MaxPlayers, PlayerCount);
	}
}
