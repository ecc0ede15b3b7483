// Matches: from the lobby's mode select through matching, the wait room and the loading
// scene to the map's scene with the players, and the room state sent to players who join late.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests
{
	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }
	static SAPlayManager Play { get { return GSingletonMono<SAPlayManager>.Inst; } }
	static GPhotonManager Photon { get { return GSingletonPun<GPhotonManager>.Inst; } }

	// The survival tile matches at once: a room of map 1 is made, event 1 (join time) and event 2
	// (setting enter time) arrive, the match popup gives way to the countdown, the master fills the
	// room with AI players and the wait room opens; leaving it takes the lobby back and clears the match.
	[Fact]
	public void SurvivalMatchesIntoWaitRoomAndLeaveCancels()
	{
		Game.Lobby();
		SAUISceneLobby lobby = UI<SAUISceneLobby>();
		Assert.True(Game.Wait(() => false == lobby.isTweening, 10));
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 10));
		UI<SAUIModeSelectSurvival>().OnClickSelect();
		SAUIPopupMatchSettingEnter countdown = UI<SAUIPopupMatchSettingEnter>();
		Assert.True(Game.Wait(() => countdown.isShow && 1f <= countdown.leftTime, 30), "no countdown to the wait room");
		Assert.True(countdown.leftTime <= GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SETTING_ENTER_TIME));
		Assert.False(UI<SAUITeamMakePopup>().isShow);
		Assert.Equal(SAUISceneLobby.E_MENU.Lobby, lobby.menu);
		Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.SettingRoom == lobby.menu, 30), "wait room not reached");
		Assert.False(countdown.isShow);

		Assert.True(Photon.inRoom);
		Assert.Equal(1, Photon.GetRoomProperties<int>("MapId"));
		Assert.NotEqual(0, Play.roomJoinBeginTime);
		Assert.True(Play.matchSettingEnterTime > Play.roomJoinBeginTime, "setting enter time is not after the join time");
		Assert.Equal(Play.csvMap.maxUser.value - 1, Play.aiPlayer.hashPlayer.Count);

		UI<SAUIWaitRoomPlayerList>().OnClickLobby();
		Assert.True(Game.Wait(() => false == Photon.inRoom && SAUISceneLobby.E_MENU.SettingRoom != lobby.menu, 10), "wait room not left");
		Assert.Equal(0, Play.roomJoinBeginTime);
		Assert.Equal(0, Play.matchSettingEnterTime);
		Assert.Empty(Play.aiPlayer.hashPlayer);
		Assert.Equal("SceneLobby", SceneManager.GetActiveScene().name);
	}

	// The wait room takes the pick of another character the player has, the player list follows
	// it; ready sends the pick (an RPC to the player's sync object) and the match loads with it.
	[Fact]
	public void WaitRoomPickAndReadyLoadTheMatchWithIt()
	{
		Game.Lobby();
		SAUISceneLobby lobby = UI<SAUISceneLobby>();
		Assert.True(Game.Wait(() => false == lobby.isTweening, 10));
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 10));
		UI<SAUIModeSelectTeam>().OnClickPractice();
		Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.SettingRoom == lobby.menu && false == lobby.isTweening, 30), "wait room not reached");
		// the skill list shows its skills' names
		SAUISkillItem[] skills = UI<SAUIWaitRoomSkillList>().GetComponentsInChildren<SAUISkillItem>();
		Assert.Equal(3, skills.Length);
		Assert.All(skills, s => Assert.Equal(Localization.Get(s.csv.name.value), s.uiLocalizeName.GetComponent<UILabel>().text));

		SAUIWaitRoomSelect select = UI<SAUIWaitRoomSelect>();
		int first = select.charID, other = 0;
		foreach (int id in GSingleton<SACSVManager>.Inst.character.hashList.Keys)
		{
			if (id != first && 0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(id) && 0 == other)
				other = id;
		}
		Assert.True(0 != other, "the guest needs a second character");
		select.OnClickCharItemCB(other);
		Assert.Equal(other, select.charID);
		Assert.Equal(other, UI<SAUIWaitRoomPlayerList>().charID);

		UI<SAUIWaitRoomPlayerList>().OnClickReady();
		Assert.True(UI<SAUIWaitRoomPlayerList>().ready);
		Assert.True(Game.Wait(() => "ScenePractice" == SceneManager.GetActiveScene().name && null != Play.myPlayer, 30), "practice not loaded");
		Assert.True((Photon.objMyPlayer as SAObjectSync).settingRoomReadyComplete.value);
		Assert.Equal(other, Play.myPlayer.csvChar.id.value);
	}

	// The team match loads the Antenna map with the local player and the AI players, three a
	// side, each at a start point of its own team's end of the field.
	[Fact]
	public void AntennaLoadsBothTeamsAtTheirOwnStarts()
	{
		Game.Match(2);
		Assert.Equal("SceneAntenna", SceneManager.GetActiveScene().name);
		Assert.IsType<SAMapAntenna>(Play.map);
		Assert.Equal(6, Play.hashPlayer.Count);
		Assert.Equal(5, Play.aiPlayer.hashPlayer.Count);
		Assert.Same(Play.myPlayer, Play.FindObjectPlayer(Photon.localUser.ID));

		HashSet<Vector3> starts = new HashSet<Vector3>();
		int red = 0, blue = 0;
		foreach (KeyValuePair<int, SAObjectPlayer> pair in Play.hashPlayer)
		{
			SAObjectPlayer obj = pair.Value;
			Assert.True(obj.gameObject.activeInHierarchy);
			Assert.Equal(Play.GetTeam(pair.Key), obj.team);
			if (PunTeams.Team.red == obj.team) { red++; Assert.True(obj.tmCache.position.z > 5f, "red player not at red's end"); }
			if (PunTeams.Team.blue == obj.team) { blue++; Assert.True(obj.tmCache.position.z < -5f, "blue player not at blue's end"); }
			starts.Add(obj.tmCache.position);
		}
		Assert.Equal(3, red);
		Assert.Equal(3, blue);
		Assert.Equal(6, starts.Count);
	}

	// Blackout is every one for himself: eight players, no team, each in a start group of its own.
	[Fact]
	public void BlackoutLoadsEightPlayersWithoutTeamsApart()
	{
		Game.Match(1);
		Assert.IsType<SAMapBlackout>(Play.map);
		Assert.Equal(8, Play.hashPlayer.Count);
		HashSet<Vector3> starts = new HashSet<Vector3>();
		foreach (SAObjectPlayer obj in Play.hashPlayer.Values)
		{
			Assert.Equal(PunTeams.Team.none, obj.team);
			starts.Add(obj.tmCache.position);
		}
		Assert.Equal(8, starts.Count);
		Assert.NotEqual(-1, (Play.map as SAMapBlackout).GetRoomIndex(Play.myPlayer.tmCache.position));
	}

	// The room state handed to a late joiner (S_Room through ZeroFormatter) carries the scores,
	// the counters and each player's hp and place, and applying it puts them back. An RPC by name
	// runs only an OnRPC handler: a private method named in it is not called.
	[Fact]
	public void RoomStateRoundTripsThroughSRoom()
	{
		Game.Match(2);
		SAObjectPlayer bot = Play.FindObjectPlayer(1000);
		Play.UpdateScore(PunTeams.Team.red, 7);
		Play.UpdateCountInfo(Play.hashKillCount, 1000, 2);
		int score = Play.GetScore(PunTeams.Team.red), kills = Play.GetCountInfo(Play.hashKillCount, 1000);
		bot.hp = 321;
		Vector3 place = bot.tmCache.position;

		byte[] data = GPhotonManager.callbackRPCRoomDataReq();
		Assert.NotNull(data);

		Play.UpdateScore(PunTeams.Team.red, 5);
		Play.UpdateCountInfo(Play.hashKillCount, 1000, 3);
		bot.hp = 99;
		GPhotonManager.callbackRPCRoomData(data);

		Assert.Equal(score, Play.GetScore(PunTeams.Team.red));
		Assert.Equal(kills, Play.GetCountInfo(Play.hashKillCount, 1000));
		Assert.Equal(321, bot.hp);
		Assert.True(Vector3.Distance(place, bot.tmCache.position) < 0.5f, "player not put back at his place");

		SAObjectSync sync = Photon.objMyPlayer as SAObjectSync;
		Assert.True(sync.dataLoadingComplete.value);
		sync.SendRPCData("OnDisable", PhotonTargets.All);
		Game.Run(() => false, 2);
		Assert.True(sync.dataLoadingComplete.value, "a non-RPC method ran by name");
	}

	// Another player's party invite comes in on the web socket and the invite banner shows; a
	// refusal goes back to him; on a second invite the accept joins his team (he is its owner) and
	// opens the match popup for his map; his kick takes the player out of the team again and closes it.
	[Fact]
	public void PartyInviteRefusedThenAcceptedThenKicked()
	{
		string server = ServerLobby();
		using (Peer bob = new Peer(server, "Bob" + Environment.TickCount % 100000))
		{
			bob.Connect();
			Assert.True(Game.Wait(() => null != bob.Body("SocketLogin")));
			SAUITeamMakeInvite invite = UI<SAUITeamMakeInvite>();
			SAFriendManager friends = GSingletonMono<SAFriendManager>.Inst;

			bob.Send("PartyInvite", new JObject { ["ReqUid"] = SAWeb.UID, ["MapId"] = 2 });
			Assert.True(Game.Wait(() => invite.isShow && false == invite.tweenPos.enabled, 10), "invite not shown");
			Assert.Equal(bob.Uid, invite.ownerID);
			invite.OnClickCancel();
			Assert.True(Game.Wait(() => null != bob.Body("PartyInviteRejectRequest") && false == invite.isShow, 10), "refusal not sent");
			Assert.Equal(SAWeb.UID, (string)bob.Body("PartyInviteRejectRequest")["ReqUid"]);
			Assert.True(friends.teamCount <= 1);

			bob.Send("PartyInvite", new JObject { ["ReqUid"] = SAWeb.UID, ["MapId"] = 2 });
			Assert.True(Game.Wait(() => invite.isShow && false == invite.tweenPos.enabled, 10), "second invite not shown");
			invite.OnClickOK();
			Assert.True(Game.Wait(() => null != bob.Body("PartyInviteAcceptNotify") && 0 < GetCount(bob, "PartyDataNotify"), 10), "accept not sent");
			Assert.Equal(SAWeb.UID, (string)bob.Body("PartyInviteAcceptNotify")["ReqUid"]);
			Assert.Equal(bob.Uid, friends.teamOwnerID);
			Assert.Equal(2, friends.teamCount);
			Assert.Contains(bob.Uid, friends.GetTeamList());
			Assert.True(UI<SAUITeamMakePopup>().isShow);
			Assert.Equal(2, UI<SAUITeamMakePopup>().mapID);

			bob.Send("PartyKickOut", new JObject { ["ReqUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => friends.teamCount <= 1, 10), "kick not taken");
			Assert.DoesNotContain(bob.Uid, friends.GetTeamList());
			Assert.True(Game.Wait(() => false == UI<SAUITeamMakePopup>().isShow, 10), "waiting popup not closed");
		}
	}

	// The team screen lists a friend who is in the lobby; the invite reaches him on the web socket
	// with the map; his accept puts him in the team, and the kick sends him out of it again.
	[Fact]
	public void TeamInviteAcceptedThenKickedOut()
	{
		string server = ServerLobby();
		using (Peer bob = new Peer(server, "Ann" + Environment.TickCount % 100000))
		{
			bob.Connect();
			SAFriendManager friends = GSingletonMono<SAFriendManager>.Inst;
			SAUISceneLobby lobby = UI<SAUISceneLobby>();
			Assert.True(Game.Wait(() => null != bob.Body("SocketLogin") && false == lobby.isTweening, 10));
			UI<SAUILobbyMenu>().OnClickFriend();
			Assert.True(Game.Wait(() => UI<SAUIFriend>().isShow));
			UI<SAUIFriend>().uiInputSearch.value = bob.Nick;
			UI<SAUIFriend>().OnClickSearch();
			SAUIFriendItem found = null;
			Assert.True(Game.Wait(() => null != (found = UI<SAUIFriendSearch>().tmItem.GetComponentInChildren<SAUIFriendItem>()) && found.visible && null != found.data && bob.Nick == found.data.nickName));
			found.OnClickRequest();
			Assert.True(Game.Wait(() => friends.listRequest.Contains(bob.Uid)));
			bob.Call("FriendAllow", new JObject { ["TargetUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => friends.listFriend.Contains(bob.Uid)));
			UI<SAUILobbyState>().OnClickBack();
			PhotonNetwork.StandInOnline.Add(bob.Uid);

			Assert.True(Game.Wait(() => false == lobby.isTweening, 10));
			UI<SAUILobbyMenu>().OnClickModeSelect();
			Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 10));
			UI<SAUIModeSelectTeam>().OnClickSelect();
			SAUITeamMakeItem item = null;
			Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.TeamMake == lobby.menu && null != (item = Item(bob.Uid)), 20), "friend not listed on the team screen");

			item.OnClickInvite();
			Assert.True(Game.Wait(() => null != bob.Body("PartyInviteRequest"), 10), "invite not sent");
			Assert.Equal(SAWeb.UID, (string)bob.Body("PartyInviteRequest")["ReqUid"]);
			Assert.Equal(2, (int)bob.Body("PartyInviteRequest")["MapId"]);
			Assert.Equal(SAUITeamMakeItem.E_STATE.Inviting, item.state);
			Assert.True(UI<SAUITeamWait>().IsInvitingState());

			bob.Send("PartyInviteAccept", new JObject { ["ReqUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => 2 == friends.teamCount, 10), "accept not taken");
			Assert.Equal(SAWeb.UID, friends.teamOwnerID);
			Assert.Equal(SAUITeamMakeItem.E_STATE.Wait, item.state);
			Assert.False(UI<SAUITeamWait>().IsInvitingState());

			item.OnClickOut();
			Assert.True(Game.Wait(() => null != bob.Body("PartyKickOutNotify"), 10), "kick not sent");
			Assert.Equal(1, friends.teamCount);
		}
	}

	static SAUITeamMakeItem Item(string uid)
	{
		foreach (SAUITeamMakeItem item in UI<SAUITeamMake>().uiGridFriend.GetComponentsInChildren<SAUITeamMakeItem>())
		{
			if (uid == item.uid) return item;
		}
		return null;
	}

	// With the game server: the team tile's match asks the server (WebRpc GameMatch through Photon's
	// web hook), the server names the room on the web socket, the game meets there and goes on to the
	// wait room of map 2.
	[Fact]
	public void TeamMatchMeetsInTheRoomTheServerNames()
	{
		string server = ServerLobby();
		PhotonNetwork.WebRpcBaseUrl = server;
		try
		{
			SAUISceneLobby lobby = UI<SAUISceneLobby>();
			Assert.True(Game.Wait(() => false == lobby.isTweening, 10));
			UI<SAUILobbyMenu>().OnClickModeSelect();
			Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 10));
			UI<SAUIModeSelectTeam>().OnClickSelect();
			Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.TeamMake == lobby.menu && false == lobby.isTweening, 10));
			UI<SAUITeamWait>().OnClickMatch();
			Assert.True(UI<SAUITeamMakePopup>().isShow);
			Assert.True(Game.Wait(() => Photon.inRoom, 20), "no room joined");
			Assert.StartsWith("game-" + SAWeb.UID, GSingletonMono<SAWebSocketManager>.Inst.roomName);
			Assert.Equal(GSingletonMono<SAWebSocketManager>.Inst.roomName, PhotonNetwork.room.Name);
			Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.SettingRoom == lobby.menu, 30), "wait room not reached");
			Assert.Equal(2, Photon.GetRoomProperties<int>("MapId"));
		}
		finally
		{
			PhotonNetwork.WebRpcBaseUrl = null;
		}
	}

	static int GetCount(Peer peer, string action) { return peer.All(action).Count; }

	/// <summary>The lobby as a guest of the server stand-in (login's server choice on Dev, mapped to it), with the web socket up.</summary>
	static string ServerLobby()
	{
		int port = Game.Server();
		Game.Start("SceneIntro");
		SAConfig.DEV = true;
		SAConfig.TUTORIAL_MODE = false;
		SAConfig.PATCH_VERSION_URL = string.Empty;
		Assert.True(Game.Wait(() => null != Game.Find<SAUISceneLogin>() && SAUISceneLogin.E_STATE.LoginInput == Game.Find<SAUISceneLogin>().state));
		Game.Find<SAUISceneLogin>().serverURL = SAUISceneLogin.E_SERVER_URL.Dev;
		Game.Find<SAUISceneLogin>().OnClickLoginGuest();
		Assert.True(Game.Wait(() => null != Game.Find<SAUISceneLogin>() && SAUISceneLogin.E_STATE.LoginTouch == Game.Find<SAUISceneLogin>().state), "no touch to start");
		Game.Find<SAUISceneLogin>().OnClickLoginTouch();
		Assert.True(Game.Wait(() => "SceneLobby" == SceneManager.GetActiveScene().name && null != Game.Find<SASceneLobby>() && GSingletonMono<SAWebSocketManager>.Inst.connected), "server lobby not reached");
		Game.Run(() => false, 10);
		return "http://127.0.0.1:" + port + "/";
	}
}
