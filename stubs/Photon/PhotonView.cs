// Stand-in for Photon PUN (Photon.MonoBehaviour, Photon.PunBehaviour, PhotonView, PunTeams, PhotonLagSimulationGui): views carry ids and owners; RPCs go through the in-process server.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
	/// <summary>A MonoBehaviour with a cached photonView.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView pvCache;

		public PhotonView photonView
		{
			get
			{
				if (null == pvCache)
					pvCache = PhotonView.Get(this);
				return pvCache;
			}
		}

		public PhotonView networkView { get { return photonView; } }
	}

	/// <summary>PUN's callbacks as empty virtual methods; PhotonNetwork calls them on every live MonoBehaviour.</summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnPhotonMaxCccuReached() { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
		public virtual void OnUpdatedFriendList() { }
		public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
		public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
		public virtual void OnWebRpcResponse(OperationResponse response) { }
		public virtual void OnOwnershipRequest(object[] viewAndPlayer) { }
		public virtual void OnLobbyStatisticsUpdate() { }
		public virtual void OnPhotonPlayerActivityChanged(PhotonPlayer otherPlayer) { }
		public virtual void OnOwnershipTransfered(object[] viewAndPlayers) { }
	}
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

/// <summary>A networked object's view: id, owner, instantiation data, observed components, RPCs.</summary>
public class PhotonView : Photon.MonoBehaviour
{
	int viewIdField;

	public int ownerId;
	public byte group;
	public int prefix = -1;
	public int CreatorActorNr;
	public bool isRuntimeInstantiated;
	public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
	public List<Component> ObservedComponents = new List<Component>();
	public object[] instantiationData { get; set; }

	public int viewID
	{
		get { return viewIdField; }
		// Setting viewID here leaves ownerId as it was, while PUN also sets ownerId to the new id
		// divided by PhotonNetwork.MAX_VIEW_IDS.
		set
		{
			PhotonNetwork.UnregisterView(this);
			viewIdField = value;
			if (0 != value)
				PhotonNetwork.RegisterView(this);
		}
	}

	public bool isSceneView { get { return 0 == CreatorActorNr; } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	public int OwnerActorNr { get { return ownerId; } }
	public bool isOwnerActive { get { return 0 != ownerId && null != owner && !owner.IsInactive; } }

	public bool isMine
	{
		get { return (ownerId == PhotonNetwork.player.ID) || (!isOwnerActive && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Get(Component component) { return null == component ? null : component.GetComponent<PhotonView>(); }
	public static PhotonView Get(GameObject gameObj) { return null == gameObj ? null : gameObj.GetComponent<PhotonView>(); }
	public static PhotonView Find(int viewID) { return PhotonNetwork.GetPhotonView(viewID); }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (null == targetPlayer)
		{
			Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
			return;
		}
		PhotonNetwork.RPC(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}

	void OnDestroy()
	{
		PhotonNetwork.UnregisterView(this);
	}

	public override string ToString()
	{
		return string.Format("View ({3}){0} on {1} {2}", viewID, (null != this && null != gameObject) ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, prefix);
	}
}

/// <summary>PUN's team helper: the Team enum, players per team from the "team" player property.</summary>
public class PunTeams : Photon.PunBehaviour
{
	public enum Team : byte { none, red, blue }

	public const string TeamPlayerProp = "team";
	public static Dictionary<Team, List<PhotonPlayer>> PlayersPerTeam;

	public void Start()
	{
		UpdateTeams();
	}

	public override void OnJoinedRoom() { UpdateTeams(); }
	public override void OnLeftRoom() { UpdateTeams(); }
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { UpdateTeams(); }
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { UpdateTeams(); }
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { UpdateTeams(); }

	public static void UpdateTeams()
	{
		// Each update here makes a new dictionary and new lists, so a list taken earlier from
		// PlayersPerTeam no longer changes; PUN clears and refills the same lists instead.
		PlayersPerTeam = new Dictionary<Team, List<PhotonPlayer>>();
		foreach (Team t in System.Enum.GetValues(typeof(Team)))
			PlayersPerTeam[t] = new List<PhotonPlayer>();
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			PlayersPerTeam[p.GetTeam()].Add(p);
	}
}

public static class TeamExtensions
{
	public static PunTeams.Team GetTeam(this PhotonPlayer player)
	{
		object teamId = player.CustomProperties[PunTeams.TeamPlayerProp];
		return null != teamId ? (PunTeams.Team)System.Convert.ToByte(teamId) : PunTeams.Team.none;
	}

	public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
	{
		if (!PhotonNetwork.connectedAndReady)
			Debug.LogWarning("JoinTeam was called in state: " + PhotonNetwork.connectionStateDetailed + ". Not connectedAndReady.");
		if (player.GetTeam() != team)
		{
			Hashtable props = new Hashtable();
			props[PunTeams.TeamPlayerProp] = (byte)team;
			player.SetCustomProperties(props);
		}
	}
}

/// <summary>PUN's lag simulation window: only the peer switch is kept (no GUI here).</summary>
public class PhotonLagSimulationGui : UnityEngine.MonoBehaviour
{
	public Rect WindowRect = new Rect(0, 100, 120, 100);
	public int WindowId = 101;
	public bool Visible = true;
	public PhotonPeer Peer { get; set; }

	public void Start()
	{
		Peer = PhotonNetwork.networkingPeer;
	}
}
