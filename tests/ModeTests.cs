using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class ModeTests
{
	readonly ITestOutputHelper m_out;
	public ModeTests(ITestOutputHelper output) { m_out = output; }

	static SAPlayManager PM { get { return GSingletonMono<SAPlayManager>.Inst; } }
	static GPhotonManager Photon { get { return GSingletonPun<GPhotonManager>.Inst; } }

	/// <summary>A match of the map on the Photon stand-in: room, the local player's object and setting, AI players, room clock, the map's scene.</summary>
	static void Play(int mapId, params PunTeams.Team[] ai)
	{
		Game.Start();
		GSingletonMono<GUIManager>.Inst.resPath = "UI/Prefabs";
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int guard = 0;
		while (csv.csv.Load() && ++guard < 100) { }
		SAConfig.TUTORIAL_MODE = false;
		GSingletonMono<SAPlayFuncManager>.Inst.Reset();	// the play switches as the login leaves them
		bool connected = false, joined = false;
		Photon.Connect("1.0.0", (e, c) => connected = !e);
		Assert.True(Game.Wait(() => connected, 10), "photon connect");
		PM.csvMap = csv.map.GetData(mapId);
		Photon.CreateRoom(string.Empty, PM.csvMap.maxUser.value, (e, m) => joined = !e);
		Assert.True(Game.Wait(() => joined, 10), "room");
		Photon.Instantiate("Prefabs/SAObjectSync");
		SAObjectSync sync = Photon.objMyPlayer as SAObjectSync;
		Assert.NotNull(sync);
		PM.SetTeam(sync.photonView.ownerId, PunTeams.Team.blue);
		foreach (PunTeams.Team team in ai)
			PM.aiPlayer.Add(team);
		sync.SendSettingRoomData(1, 1, 0, 0, 1001, 1, true);
		Photon.UpdateRoomStartTimestamp(false);
		Assert.True(Game.Wait(() => 0 != sync.settingRoomCharID.value && 0 != Photon.roomUpdateTimestamp, 10), "setting");
		sync.enabledSync = true;	// as SceneLoading leaves it when the map starts
		SceneManager.LoadScene(PM.csvMap.scene.value);
		Assert.True(Game.Wait(() => null != SAScenePlay.g_inst && null != PM.myPlayer, 10), "scene");
	}

	static int AiIndex(PunTeams.Team team)
	{
		foreach (var pair in PM.aiPlayer.hashPlayer)
			if (team == PM.GetTeam(pair.Key))
				return pair.Key;
		return -1;
	}

	/// <summary>
	/// Each team's antenna scores view points every view period; like points put in at one's own
	/// antenna go to the team's score; an antenna brought down by an enemy waits its repair time,
	/// batteries cut it, and it comes back with full HP. (The like place is found by distance; the
	/// put-in and battery are the RPCs the progress bars end in.)
	/// </summary>
	[Fact]
	public void Antenna_ViewPointsLikeInputDestroyAndRepair()
	{
		Play(2, PunTeams.Team.red);
		SAMapAntenna map = PM.map as SAMapAntenna;
		SACSVMap.S_Data csvMap = PM.csvMap;
		int viewMs = (int)(csvMap.viewPeriod.value * 1000f);

		// view points: both antennas score alike, one viewPoint per period from the start delay on
		Assert.True(Game.Run(() => 2 <= PM.GetScore(PunTeams.Team.blue), 600), "antenna gave no view points");
		Assert.Equal(PM.GetScore(PunTeams.Team.blue), PM.GetScore(PunTeams.Team.red));
		Assert.Equal(map.antennaBlue.objAntenna.createTimestamp + PM.GetScore(PunTeams.Team.blue) / csvMap.viewPoint.value * viewMs, map.antennaBlue.objAntenna.updateTimestamp);

		// like points at one's own antenna
		SAObjectPlayer my = PM.myPlayer;
		my.tmCache.position = map.antennaBlue.tmCache.position;
		Assert.Equal(2, map.GetEnableLikePlace(my));
		Assert.Equal(-1, map.GetEnableBatteryPlaceAntenna(my));
		PM.UpdateLikePoint(my.index, 10);
		Assert.Equal(10, my.likePoint);
		int blue = PM.GetScore(PunTeams.Team.blue), red = PM.GetScore(PunTeams.Team.red);
		my.SendLikeInput(my.index, map.GetEnableLikePlace(my));
		Assert.True(Game.Run(() => 0 == my.likePoint, 30), "like points not put in");
		Assert.InRange(PM.GetScore(PunTeams.Team.blue) - blue, 10, 10 + csvMap.viewPoint.value);
		Assert.Equal(10, PM.GetCountInfo(PM.hashLikeInputCount, my.index));

		// the enemy antenna brought down: no more view points for red, repair time set
		SAMapObjectAntenna antRed = map.antennaRed;
		antRed.objAntenna.SetDamage(SAObject.E_OBJECT.Player, my.index, 0, 0, 0, 0, 1000000, 0, false, Photon.timeStamp, false, 0, 0);
		Assert.Equal(1, PM.GetCountInfo(PM.hashDestroyAntennaCount, my.index));
		int repairEnd = antRed.repairEndTimestamp;
		Assert.True(0 < repairEnd);
		Assert.True(Game.Run(() => null == antRed.objAntenna, 60), "destroyed antenna not removed");
		red = PM.GetScore(PunTeams.Team.red);
		int redIndex = AiIndex(PunTeams.Team.red);
		Assert.Equal(-1, map.GetEnableLikePlace(PM.FindObjectPlayer(redIndex)));

		// the repair item the map's item box drops, picked up, is spent by the battery that cuts the repair time by
		// the item's regen speed; the antenna comes back with full HP
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int battery = Array.Find(csv.inGameItemBox.GetData(csvMap.itemBoxID.value).itemID, id => 0f < csv.inGameItem.GetData(id.value).regenSpeed.value).value;
		PM.GetItem(my.index, battery, 0, 0);
		Assert.True(0 != battery && battery == my.repairItemID, "no repair item in the map's item box, or not carried");
		int cut = (int)(csv.inGameItem.GetData(battery).regenSpeed.value * 1000f);
		my.SendBatteryInputAntenna(my.index, 1, cut / 1000f);
		Assert.True(Game.Run(() => repairEnd - cut == antRed.repairEndTimestamp, 30), "battery did not cut the repair time");
		Assert.Equal(0, my.repairItemID);
		Assert.True(Game.Run(() => null != antRed.objAntenna, 450), "antenna not rebuilt");
		Assert.Equal(red, PM.GetScore(PunTeams.Team.red));
		Assert.Equal(csvMap.atennaHP.value + PM.GetAntennaIncHP(PunTeams.Team.red), antRed.objAntenna.hp);
		Assert.Equal(repairEnd - cut + 300, antRed.objAntenna.createTimestamp);

		// the match ends with a finger down on the attack button, lifted on the result: nothing goes to the hidden controls
		System.Reflection.MethodInfo touch = typeof(Host).GetMethod("Touches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		touch.Invoke(null, new object[] { "touch 0 down SAUIPlayInput tmSkillButton[0]".Split(' ') });
		Photon.SetRoomProperties(SAProperties.WinTeam, (int)PunTeams.Team.blue, false);
		Assert.True(Game.Run(() => UI<SAUIPlayResult>().isShow, 150), "no result");
		string error = null;
		Application.LogCallback log = (text, stack, type) => { if (LogType.Error == type) error = text; };
		Application.logMessageReceived += log;
		touch.Invoke(null, new object[] { "touch 0 up 840,160".Split(' ') });
		Application.logMessageReceived -= log;
		Assert.Null(error);
	}

	/// <summary>
	/// A defence tower wakes for an enemy in its search range, attacks it after its wake delay
	/// (the attack RPC sets its attack time and the tower fires its bullet), and once brought down waits its regen time before it
	/// stands again with full HP. A rocket is unusable until the room's start delay and active time
	/// have passed; a ride (the RPC the rocket's progress bar ends in) seats the rider, picks the
	/// landing point from the room's seed, fires at the countdown's end, lands without hitting its
	/// rider and frees the rocket at the respawn time. (The enemy is placed at the tower; the search
	/// is by distance.)
	/// </summary>
	[Fact]
	public void DefenceWakesAttacksAndRepairs_RocketRidesAndFires()
	{
		Game.Match(2);
		SAMapAntenna map = PM.map as SAMapAntenna;
		SACSVMap.S_Data csvMap = PM.csvMap;
		SAObjectPlayer enemy = PM.FindObjectPlayer(AiIndex(PunTeams.Team.red));
		SAMapObjectDefence tower = map.defenceBlue[0];
		Assert.Equal(SAMapObjectDefence.E_STATE.Hide, tower.state);
		// the AI players stand by: fighting, they would hit the tower and the enemy placed at it
		foreach (var pair in PM.aiPlayer.hashPlayer)
			PM.FindObjectPlayer(pair.Key).objectAI.enabled = PM.FindObjectPlayer(pair.Key).enabled = false;
		Assert.True(Game.Run(() => 0 < enemy.hp, 300), "enemy not alive");
		int hp = enemy.hp;

		// rocket: not usable before the start delay and active time
		SAMapObjectRocket rocket = map.rocketBlue[0];
		int active = Photon.roomUpdateTimestamp + Mathf.CeilToInt(csvMap.startDelay.value * 1000f) + Mathf.CeilToInt(csvMap.rocketActiveTime.value * 1000f);
		Assert.True(Game.Run(() => 0 != rocket.activeTimestamp, 300), "rocket never timed");
		Assert.Equal(active, rocket.activeTimestamp);
		Assert.False(rocket.enableUse);

		// the enemy at the tower: wake, attack
		Assert.True(Game.Run(() =>
		{
			enemy.tmCache.position = tower.tmCache.position + new Vector3(1f, 0f, 0f);
			return 0 != tower.attackTimestamp;
		}, 300), "tower did not attack: " + tower.state + " en " + tower.enabled + " act " + tower.gameObject.activeInHierarchy + " hp " + enemy.hp + " pos " + enemy.tmCache.position + " tower " + tower.tmCache.position + " dist " + tower.objDefence.csv.searchDistance + " func " + GSingletonMono<SAPlayFuncManager>.Inst.enableDefenceAttack + " found " + PM.Search(tower.tmCache.position, tower.tmCache.forward, tower.tmCache.rotation, 360, tower.objDefence.csv.searchDistance, 0, tower.index, tower.objDefence.type, tower.team, SACSVSkill.E_TARGET.Enemy, true, false).Count);
		Assert.True(tower.attackIndex >= 1);
		Assert.True(Game.Run(() => new System.Collections.Generic.List<SAObjectBullet>(PM.bullet.hashData.Values).Exists(b => SAObject.E_OBJECT.Defence == b.sendType && tower.objDefence.index == b.senderIndex), 60), "tower fired no bullet");
		Assert.True(Game.Run(() => enemy.hp < hp, 300), "tower attack did no damage");

		// brought down: repair time from the hit's time, then back with full HP
		int now = Photon.timeStamp;
		tower.objDefence.SetDamage(SAObject.E_OBJECT.Player, enemy.index, 0, 0, 0, 0, 1000000, 0, false, now, false, 0, 0);
		Assert.Equal(now + (int)(tower.objDefence.csv.regenTime * 1000), tower.repairEndTimestamp);
		Assert.True(tower.enabledBattery);
		enemy.tmCache.position = new Vector3(0f, 0f, 20f);
		Assert.True(Game.Run(() => 0 == tower.repairEndTimestamp, (int)(tower.objDefence.csv.regenTime * 30) + 60), "tower not repaired");
		Assert.True(Photon.timeStamp >= now + (int)(tower.objDefence.csv.regenTime * 1000));
		Game.Run(() => false, 2);	// the tower's state machine enters Hide on its next update
		Assert.Equal(tower.objDefence.maxHP, tower.objDefence.hp);

		// rocket: usable at its active time; a ride seats the rider and fires
		Assert.True(Game.Run(() => rocket.enableUse, (int)(csvMap.rocketActiveTime.value * 30) + 300), "rocket never usable");
		SAObjectPlayer my = PM.myPlayer;
		my.SendRocketRideTime(PunTeams.Team.blue, my.index, rocket.index);
		Assert.True(Game.Run(() => my.index == rocket.playerIndex, 30), "ride not taken");
		Assert.True(my.ride);
		Assert.False(rocket.enableUse);
		int respawn = rocket.respawnTimestamp;
		Assert.InRange(respawn - Photon.timeStamp, 0, 2000 + (int)(csvMap.rocketRespawnTime.value * 1000f));
		Assert.Equal(1, PM.GetCountInfo(PM.hashUseRocketCount, my.index));
		Assert.True(Game.Run(() => null != rocket.objBullet, 120), "rocket did not fire");
		Assert.True(Photon.timeStamp >= rocket.countdownEndTimestamp);
		SAObjectBullet shot = rocket.objBullet;
		int myHp = my.hp;
		Assert.True(Game.Run(() => null == shot.objRiderPlayer, 300), "rocket did not land");
		Game.Run(() => false, 10);
		Assert.Equal(myHp, my.hp);
		Assert.True(Game.Run(() => 0 == rocket.respawnTimestamp, (int)(csvMap.rocketRespawnTime.value * 30) + 120), "rocket not freed");
		Assert.True(Photon.timeStamp >= respawn);
	}

	/// <summary>
	/// A dead player's weapon items land on the room's floor (SAPlayManager.GetFloorPos),
	/// also where an item lies or someone stands, and inside the walls, so that walking there picks
	/// them up (the AI players go for them); the walls hold the players in as well, on the rooms' floors.
	/// </summary>
	[Fact]
	public void Blackout_DroppedWeaponItemsLandOnTheFloor()
	{
		Game.Match(1);
		Vector3 at = PM.weaponItem.Find(0).tmCache.position;
		Assert.Equal(0f, PM.GetFloorPos(at + Vector3.right * 2f, at).y);
		// thrown towards the map's edge, short of the wall round the rooms (room 0 ends at x -5)
		Assert.InRange(PM.GetFloorPos(new Vector3(-4f, 0f, -3f), new Vector3(-9f, 0f, -3f)).x, -5f, -4f);
		// a player pushed (or walking) towards that wall stops short of it, on room 0's floor
		Assert.Equal(0, (PM.map as SAMapBlackout).GetRoomIndex(PM.myPlayer.GetColliderCastPos(new Vector3(-2f, 0f, -3f), new Vector3(-9f, 0f, -3f), Quaternion.identity, false, true)));
	}

	/// <summary>
	/// An AI player in the room announced to be sealed leaves it by its one open door, also into
	/// the grid's third column (room 1's right door, into room 2).
	/// </summary>
	[Fact]
	public void Blackout_AIPlayerLeavesTheAnnouncedRoomByItsOpenDoor()
	{
		Game.Match(1);
		SAMapBlackout map = PM.map as SAMapBlackout;
		SAObjectPlayer ai = null;
		foreach (var pair in PM.aiPlayer.hashPlayer)
		{
			SAObjectPlayer p = PM.FindObjectPlayer(pair.Key);
			if (null == ai)
				ai = p;
			else
				p.objectAI.enabled = p.enabled = false;
		}
		map.SetCloseDoor(1, (int)SAMapBlackout.E_DIR.Left);
		map.SetCloseDoor(1, (int)SAMapBlackout.E_DIR.Bottom);
		Vector3 pos;
		Quaternion rot;
		map.GetRoomRandomPos(1, out pos, out rot);
		ai.tmCache.position = pos;
		map.SetCloseRoomNotice(1);
		Assert.Equal(1, map.noticeRoomIndex);
		Assert.True(Game.Run(() => 2 == map.GetRoomIndex(ai.tmCache.position), 30 * 8), "AI player stayed in room " + map.GetRoomIndex(ai.tmCache.position));
	}

	/// <summary>
	/// In Blackout each room starts with a weapon item; every 25-34 s (drawn from the room's
	/// seed) a door closes, of a room with the fewest open doors (picked from the room's seed); a
	/// room with all doors closed loses its item and kills the AI players standing in it, in the
	/// order of death; once all rooms are sealed everyone loses 1% of max HP a second. (The rooms
	/// are found by the ray down onto the room floors of the host's Blackout scene.)
	/// </summary>
	[Fact]
	public void Blackout_RoomsCloseInSeededOrderAndKillInOrder()
	{
		Game.Match(1);
		SAMapBlackout map = PM.map as SAMapBlackout;
		for (int i = 0; i < 6; ++i)
			Assert.NotNull(PM.weaponItem.Find(i));
		int seedBase = Photon.roomUpdateTimestamp;
		// the AI players stand by: fighting, they would end the match before the rooms are all sealed
		foreach (var pair in PM.aiPlayer.hashPlayer)
			PM.FindObjectPlayer(pair.Key).objectAI.enabled = PM.FindObjectPlayer(pair.Key).enabled = false;
		// the local player is kept out of it: full HP, in a room that is neither sealed nor picked
		s_keep = () =>
		{
			SAObjectPlayer my = PM.myPlayer;
			if (0 < my.hp)
				my.hp = my.maxHP;
			int at = map.GetRoomIndex(my.tmCache.position);
			if (0 > at || map.room[at].allCloseDoor || at == map.selectRoomIndex)
				for (int i = 5; i >= 0; --i)
					if (false == map.room[i].allCloseDoor && i != map.selectRoomIndex)
					{
						my.tmCache.position = new Vector3(i % 3 * 10f + 3f, 0f, -(i / 3) * 10f + 3f);
						break;
					}
		};

		int closes = 0, lastClose = 0;
		bool killed = false;
		while (0 < map.openDoorCount)
		{
			// the pick: rooms with the fewest open doors, one of them from the seed; the close time from seed + 1
			int open = map.openDoorCount;
			int[] doors = new int[6];
			int min = int.MaxValue;
			for (int i = 0; i < 6; ++i)
			{
				doors[i] = map.room[i].openDoorCount;
				if (0 < doors[i] && doors[i] < min)
					min = doors[i];
			}
			System.Collections.Generic.List<int> fewest = new System.Collections.Generic.List<int>();
			for (int i = 0; i < 6; ++i)
				if (doors[i] == min)
					fewest.Add(i);
			Assert.True(PlayerLoop(() => -1 != map.selectRoomIndex || map.allCloseRoom, 300), "no room picked after " + closes + ": my hp " + PM.myPlayer.hp + " over " + PM.gameOver + " deaths " + PM.deathTimeCount + " open " + map.openDoorCount);
			if (map.allCloseRoom)
				break;
			UnityEngine.Random.InitState(seedBase + open * 2);
			Assert.Equal(fewest[UnityEngine.Random.Range(0, fewest.Count)], map.selectRoomIndex);
			UnityEngine.Random.InitState(seedBase + open * 2 + 1);
			Assert.Equal(lastClose + UnityEngine.Random.Range(25, 35) * 1000, map.closeRoomTimestamp);

			int room = map.selectRoomIndex;
			bool seals = 1 == map.room[room].openDoorCount;
			// an AI player put in the room that is about to be sealed dies with it
			int victim = -1;
			if (seals && false == killed)
				foreach (var pair in PM.aiPlayer.hashPlayer)
				{
					SAObjectPlayer ai = PM.FindObjectPlayer(pair.Key);
					if (-1 == victim && null != ai && 0 < ai.hp)
						victim = pair.Key;
				}
			int close = map.closeRoomTimestamp;
			Assert.True(PlayerLoop(() =>
			{
				if (-1 != victim)
					PM.FindObjectPlayer(victim).tmCache.position = new Vector3(room % 3 * 10f, 0f, -(room / 3) * 10f);
				return -1 == map.selectRoomIndex;
			}, 1200), "door not closed");
			Assert.True(Photon.timeStamp >= close);
			Assert.Equal(room, map.lastRoomIndex);
			Assert.Equal(open - 2, map.openDoorCount);	// each door is counted by both its rooms
			lastClose = close;
			++closes;
			if (seals)
			{
				Assert.True(map.room[room].allCloseDoor);
				Assert.Equal(close, map.room[room].closeRoomTimestamp);
				Assert.Null(PM.weaponItem.Find(room));
				if (-1 != victim)
				{
					killed = true;
					PlayerLoop(() => false, 2);
					Assert.Equal(0, PM.FindObjectPlayer(victim).hp);
					SAData.S_DeathTime death = PM.FindDeathTimestamp(victim);
					Assert.NotNull(death);
					Assert.Equal(close, death.timestamp);
				}
			}
		}
		s_keep = null;
		Assert.Equal(7, closes);
		for (int i = 1; i < PM.listDeathTime.Count; ++i)
			Assert.True(PM.listDeathTime[i - 1].timestamp <= PM.listDeathTime[i].timestamp, "death order");

		Assert.True(killed);

		// all sealed: 10 s notice, then 1% of max HP a second (unless the match is already down to one)
		PlayerLoop(() => map.allCloseRoom || PM.gameOver, 20);
		if (false == map.allCloseRoom)
			return;
		Assert.Equal(lastClose + 11000, map.damageDebuffTimestamp);
		// counted on the local player (an AI player standing by counts as gone, which the master drains too)
		SAObjectPlayer alive = 0 < PM.myPlayer.hp ? PM.myPlayer : null;
		if (null != alive)
		{
			Assert.True(PlayerLoop(() => Photon.timeStamp >= lastClose + 10000, 400));
			int hp = alive.hp;
			PlayerLoop(() => Photon.timeStamp >= lastClose + 13500, 200);
			Assert.InRange(hp - alive.hp, 2 * (int)(alive.maxHP * 0.01f), 4 * (int)(alive.maxHP * 0.01f));
		}
	}

	/// <summary>Frames of 0.1 s (Blackout's timers run in tens of seconds).</summary>
	static bool PlayerLoop(Func<bool> until, int frames)
	{
		return UnityEngine.Internal.PlayerLoop.RunUntil(() => { if (null != s_keep) s_keep(); return until(); }, frames, 0.1f);
	}

	static Action s_keep;

	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }

	/// <summary>
	/// The play HUD of a Blackout match: status, room minimap and controls up once the ready
	/// countdown ends; a hit shows its damage number, a kill the kill line and one player less
	/// remaining; the local player's death
	/// puts up the watch mode.
	/// </summary>
	[Fact]
	public void PlayHud_StatusDamageKillAndWatchMode()
	{
		Game.Match(1);
		Assert.True(UI<SAUIPlayStatus>().isShow, "status");
		Assert.True(UI<SAUIPlayMinimapRoom>().isShow, "room minimap");
		Assert.True(UI<SAUIPlayInput>().isShow, "controls");
		Assert.False(UI<SAUIPlayCountDown>().isShow, "countdown still up");

		SAObjectPlayer my = PM.myPlayer, ai = null;
		foreach (var pair in PM.aiPlayer.hashPlayer)
			if (null == ai && 0 < PM.FindObjectPlayer(pair.Key).hp)
				ai = PM.FindObjectPlayer(pair.Key);
		Assert.True(my.uiName.isShow && ai.uiName.isShow, "no name bar over the players");
		int damages = UnityEngine.Object.FindObjectsOfType<SAUIPlayDamage>().Length;
		ai.SetDamage(SAObject.E_OBJECT.Player, my.index, my.csvChar.id.value, 0, 0, 0, 10, 0, true, Photon.timeStamp, false, 0, 0);
		Game.Run(() => false, 3);
		Assert.True(UnityEngine.Object.FindObjectsOfType<SAUIPlayDamage>().Length > damages, "no damage number");
		Assert.True(Game.Run(() => UnityEngine.Object.FindObjectsOfType<SAUIPlayDamage>().Length == damages, 60), "damage number not back in the pool");
		ai.SetDamage(SAObject.E_OBJECT.Player, my.index, my.csvChar.id.value, 0, 0, 0, 1000000, 0, true, Photon.timeStamp, false, 0, 0);
		Assert.True(Game.Run(() => UI<SAUIPlayMessageKill>().isShow, 60), "no kill line");
		Assert.Equal(1, PM.GetCountInfo(PM.hashKillCount, my.index));
		Assert.Equal(string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), PM.playerJoinCount - 1), UI<SAUIPlayStatus>().uiLabelSurvive.text);

		my.SetDamage(SAObject.E_OBJECT.Player, ai.index, 0, 0, 0, 0, 1000000, 0, true, Photon.timeStamp, false, 0, 0);
		Assert.True(Game.Run(() => UI<SAUIPlayWatchMode>().isShow || UI<SAUIPlayResult>().isShow, 150), "no watch mode after death");
		// the result's watch button; the camera goes over to the player watched
		if (UI<SAUIPlayResult>().isShow)
			UI<SAUIPlayResultBattleSchool>().OnClickWatchMode();
		SAUIPlayWatchMode watch = UI<SAUIPlayWatchMode>();
		Assert.True(Game.Run(() => null != watch.objPlayerTarget, 30), "no player watched");
		watch.OnClickNextView();
		Assert.True(Game.Run(() => Vector3.Distance(SACamera.Inst.tmCache.position, watch.objPlayerTarget.tmCache.position) < 3f, 90), "the camera not at the player watched");
	}

	/// <summary>
	/// The local player's death ends its Blackout match: the result screen comes up, the
	/// result goes out as the "GameUpdate" web RPC once, and Exit leaves the room through SceneTemp
	/// back to the lobby.
	/// </summary>
	[Fact]
	public void Result_GameUpdateThenSceneTempToLobby()
	{
		Game.Match(1);
		SAObjectPlayer my = PM.myPlayer;
		my.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, 1000000, 0, true, Photon.timeStamp, false, 0, 0);
		Assert.True(Game.Run(() => UI<SAUIPlayResult>().isShow, 300), "no result screen");
		Assert.False(UI<SAUIPlayInput>().isShow);
		SAObjectSync sync = Photon.objMyPlayer as SAObjectSync;
		Assert.True(Game.Run(() => sync.inGameReward, 60), "result not sent");
		SAUIPlayEmoticon emoticon = my.uiEmoticon;
		UI<SAUIPlayResult>().OnClickExit();
		Assert.True(Game.Wait(() => "SceneTemp" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 30), "SceneTemp not reached");
		Assert.True(Game.Wait(() => "SceneLobby" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name && null != Game.Find<SASceneLobby>(), 60), "lobby not reached");
		Assert.False(Photon.inRoom);
		Assert.False(emoticon.isUsed, "the player's emoticon widget not back in the pool");
	}

	/// <summary>The battle school joined: an account that has played the practice tutorial (as the login sets it up
	/// from its TutorialStep) chooses the survival mode in the lobby's mode select.</summary>
	static SAUISceneLobby BattleSchool()
	{
		Game.Match(3);
		UI<SAUIPlayStatus>().OnClickPracticeExit();
		Tutorial.Init();
		Tutorial.AddComplete(1);
		SAUISceneLobby lobby = UI<SAUISceneLobby>();
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 60), "mode select not reached");
		UI<SAUIModeSelectSurvival>().OnClickSelect();
		Assert.True(Game.Wait(() => null != SAScenePlay.g_inst && PM.map is SAMapBlackout && null != PM.myPlayer && UI<SAUIPlayInput>().isShow, 60), "battle school not joined");
		return lobby;
	}

	static SATutorialManager Tutorial { get { return GSingletonMono<SATutorialManager>.Inst; } }

	/// <summary>The tutorial's progress line as its screen shows it, waited for over frames.</summary>
	static bool Progress(string key, string count, int frames = 150)
	{
		SAUITutorialProgress ui = UI<SAUITutorialProgress>();
		return Game.Run(() => ui.isShow && Localization.Get(key) == ui.uiLabelText.text && count == ui.uiLabelCount.text, frames);
	}

	/// <summary>
	/// A new account with the tutorial on starts tutorial 1 on its first lobby entry: it joins
	/// practice map 3 by itself, and each step moves on from the SAActon.Log the game makes when the
	/// player does it (three normal attacks pressed one after another on the attack button, SAUIPlayInput.OnPressSkill/OnUnpressSkill; a
	/// charge attack not counting for them, and a charge attack as the attack button sends it through SAObjectSkill.SendSkillReady; a
	/// dummy brought down by the player's hit), to the result and the tutorial marked complete; back in the lobby's mode select it
	/// asks for the nickname, and once that is entered it is over, not to start again; the back key steps
	/// back from the shop. (The hit on the dummy is
	/// its SetDamage call, as the skill's hit test makes it.)
	/// </summary>
	[Fact]
	public void Tutorial_PracticeStepsAdvanceFromTheGamesActions()
	{
		Game.Lobby(true);
		Assert.False(Tutorial.IsComplete(1));
		Assert.True(Game.Wait(() => null != SAScenePlay.g_inst && PM.map is SAMapPractice && null != PM.myPlayer, 60), "practice map not joined: scene " + SceneManager.GetActiveScene().name + " play " + Tutorial.isPlay);
		Assert.True(Tutorial.isPlay);
		SAObjectPlayer my = PM.myPlayer;

		// step 2: three normal attacks (a charge attack does not count for it)
		Assert.True(Progress("TEXT_TUTORIAL_PROGRESS_2", "0/3"), "attack step not shown: " + UI<SAUITutorialProgress>().uiLabelText.text);
		SACSVSkill.S_Data attack = GSingleton<SACSVManager>.Inst.skill.GetData(my.csvWeapon.defaultAttackID.value);
		Assert.True(Game.Run(() => my.IsSkillReady(attack.pressSkillID.value, true), 120), "charge not ready");
		Assert.True(my.skill.SendSkillReady(attack.pressSkillID.value, my.skillSlot.attackLevel, Vector3.forward, true));
		Assert.True(Progress("TEXT_TUTORIAL_PROGRESS_2", "0/3", 5), "a charge attack counted as a normal one");
		Game.Run(() => false, 30);
		// the normal attacks as the player makes them: the attack button pressed and let go, one after another
		Transform button = UI<SAUIPlayInput>().tmSkillButton[0];
		for (int i = 1; i <= 3; ++i)
		{
			Assert.True(Game.Run(() => my.IsSkillReady(attack.id.value, true), 120), "attack not ready");
			UI<SAUIPlayInput>().OnPressSkill(button);
			Game.Run(() => false, 3);
			UI<SAUIPlayInput>().OnUnpressSkill(button);
			if (3 > i)
				Assert.True(Progress("TEXT_TUTORIAL_PROGRESS_2", i + "/3", 5), "attack " + i + " not counted: " + UI<SAUITutorialProgress>().uiLabelCount.text);
			Game.Run(() => false, 30);
		}

		// step 3: a charge attack
		Assert.True(Progress("TEXT_TUTORIAL_PROGRESS_3", string.Empty), "charge step not shown: " + UI<SAUITutorialProgress>().uiLabelText.text);
		Assert.True(Game.Run(() => my.IsSkillReady(attack.pressSkillID.value, true), 120), "charge not ready");
		Assert.True(my.skill.SendSkillReady(attack.pressSkillID.value, my.skillSlot.attackLevel, Vector3.forward, true));

		// step 4: a dummy brought down by the player
		Assert.True(Progress("TEXT_TUTORIAL_PROGRESS_4", string.Empty), "kill step not shown: " + UI<SAUITutorialProgress>().uiLabelText.text);
		SAMapPractice map = PM.map as SAMapPractice;
		SAObjectPractice dummy = map.FindPractice(0).obj;
		dummy.SetDamage(SAObject.E_OBJECT.Player, my.index, my.csvChar.id.value, attack.id.value, 0, 0, 1000000, 0, true, Photon.timeStamp, false, 0, 0);

		// step 5: the result; the tutorial is complete (skip_seq 5) and goes on to the lobby
		Assert.True(Game.Run(() => UI<SAUIPlayResult>().isShow, 150), "no result");
		Assert.True(Tutorial.IsComplete(1));
		Assert.True(Tutorial.isPlay, "tutorial over at the result");
		UI<SAUIPlayResult>().OnClickExit();

		// step 6: the nickname, asked in the lobby's mode select
		Assert.True(Game.Wait(() => UI<SAUIInputNickname>().isShow, 60), "no nickname input: scene " + SceneManager.GetActiveScene().name + " play " + Tutorial.isPlay);
		Assert.Equal(SAUISceneLobby.E_MENU.ModeSelect, UI<SAUISceneLobby>().menu);
		UI<SAUIInputNickname>().uiInputNickname.value = "Rookie";
		UI<SAUIInputNickname>().OnClickOk();
		Assert.True(Game.Run(() => false == Tutorial.isPlay, 60), "tutorial still playing");
		Assert.False(UI<SAUIInputNickname>().isShow);
		SAActon.Log(SAActon.E_TYPE.Lobby, 0, 1);
		Assert.False(Tutorial.isPlay, "a completed tutorial started again");

		// the back key steps back from the shop (the result's exit left the practice map as its exit does)
		SAUISceneLobby lobby = UI<SAUISceneLobby>();
		Assert.True(Game.Run(() => false == lobby.isTweening, 60), "lobby tweening");
		UI<SAUILobbyMenu>().OnClickShop();
		Assert.True(Game.Run(() => SAUISceneLobby.E_MENU.Shop == lobby.menu && false == lobby.isTweening, 60), "shop not open: " + lobby.menu);
		Input.SetKey(KeyCode.Escape, true);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(Game.Run(() => SAUISceneLobby.E_MENU.Shop != lobby.menu, 30), "back key did nothing in the shop");
	}

	/// <summary>
	/// Leaving the practice tutorial midway (the practice exit) stops it uncompleted, so
	/// back in the lobby's mode select a mode starts.
	/// </summary>
	[Fact]
	public void Tutorial_LeftMidwayKeepsModesStartable()
	{
		Game.Lobby(true);
		Assert.True(Game.Wait(() => null != SAScenePlay.g_inst && PM.map is SAMapPractice && Tutorial.isPlay, 60), "practice tutorial not joined");
		UI<SAUIPlayStatus>().OnClickPracticeExit();
		SAUISceneLobby lobby = UI<SAUISceneLobby>();
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 60), "mode select not reached");
		Assert.False(Tutorial.isPlay);
		Assert.False(Tutorial.IsComplete(1));
		UI<SAUIModeSelectTeam>().OnClickSelect();
		Assert.True(Game.Wait(() => SAUISceneLobby.E_MENU.TeamMake == lobby.menu, 30), "team mode did not start");
	}

	/// <summary>
	/// The survival mode chosen the first time (SAActon BattleSchool) starts tutorial 2 on
	/// the Blackout map with weapon 1002, whose skill on the skill button (after a practice match
	/// with weapon 1001) drops the player's summon and moves on to a monster (SAPlayFuncManager.CreateDummy);
	/// its death brings the result, and the tutorial is complete.
	/// </summary>
	[Fact]
	public void Tutorial_BattleSchoolSummonAndMonster()
	{
		BattleSchool();
		Assert.True(Tutorial.isPlay);
		SAObjectPlayer my = PM.myPlayer;
		Assert.Equal(1002, my.csvWeapon.id.value);

		Transform button = UI<SAUIPlayInput>().tmSkillButton[1];
		Assert.True(Game.Run(() => my.IsSkillReady(my.csvWeapon.skillID.value, true), 300), "weapon skill not ready");
		UI<SAUIPlayInput>().OnPressSkill(button);
		Game.Run(() => false, 3);
		UI<SAUIPlayInput>().OnUnpressSkill(button);
		Assert.True(Game.Run(() => new System.Collections.Generic.List<SAObjectSummon>(PM.summon.hashData.Values).Exists(o => my.index == o.senderIndex), 90), "no summon of the player's");
		Assert.True(Game.Run(() => 1 == PM.monster.hashData.Count, 90), "no monster");

		foreach (SAObjectMonster monster in PM.monster.hashData.Values)
			monster.SetDamage(SAObject.E_OBJECT.Player, my.index, my.id, 0, 0, 0, monster.hp, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => UI<SAUIPlayResult>().isShow, 150), "no result");
		Assert.True(Tutorial.IsComplete(2));
	}

	/// <summary>
	/// No room of the battle school closes under tutorial 2; the player dead before its end
	/// leaves it through the result stopped and uncompleted, so the survival mode starts it again.
	/// </summary>
	[Fact]
	public void Tutorial_BattleSchoolKeepsRoomsOpen_LeftThroughResultStops()
	{
		SAUISceneLobby lobby = BattleSchool();
		SAMapBlackout map = PM.map as SAMapBlackout;
		Assert.False(PlayerLoop(() => -1 != map.selectRoomIndex, 600), "a room picked to close");

		PM.myPlayer.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, 1000000, 0, true, Photon.timeStamp, false, 0, 0);
		Assert.True(Game.Run(() => UI<SAUIPlayResult>().isShow, 300), "no result screen");
		UI<SAUIPlayResult>().OnClickExit();
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 60), "mode select not reached");
		Assert.False(Tutorial.isPlay, "tutorial left running");
		Assert.False(Tutorial.IsComplete(2));
		UI<SAUIModeSelectSurvival>().OnClickSelect();
		Assert.True(Tutorial.isPlay, "the survival mode did not start the tutorial again");
	}

	/// <summary>
	/// The ping guard, shown by the play scene: a high ping alone in the room never drops it
	/// and puts up no warning; a connection lost for good puts up the warning, and after 10 s of it
	/// the game ends the session (SAWeb.Disconnect) and goes back to the login scene.
	/// </summary>
	[Fact]
	public void PingGuard_HighPingAloneKept_LossWarnsThenEndsSession()
	{
		Game.Match(2);
		SAUIPlayLimitMaxPing guard = UI<SAUIPlayLimitMaxPing>();
		Assert.True(guard.isShow && guard.gameObject.activeInHierarchy, "guard not up in play");
		Assert.False(guard.goActice.activeSelf);
		PhotonNetwork.StandInPing = 1500;
		Game.Run(() => false, 200);
		PhotonNetwork.StandInPing = 0;
		Assert.True(Photon.inRoom, "alone in the room, a high ping dropped it");
		Assert.False(guard.goActice.activeSelf, "warning on a high ping alone");

		Photon.Disconnect(null, false);
		Assert.True(Game.Run(() => guard.goActice.activeSelf, 30), "no warning on a lost connection");
		Game.Run(() => false, 30 * 8);
		Assert.False(SAWeb.DISCONNECT, "session ended before 10 s");
		Assert.True(Game.Run(() => SAWeb.DISCONNECT, 30 * 4), "session not ended after the warning's 10 s: warn " + guard.goActice.activeSelf + " show " + guard.isShow + " scene " + SceneManager.GetActiveScene().name + " ts " + Time.timeScale + " user " + GSingletonMono<SAUserManager>.Inst.enabled + " conn " + Photon.connected);
		Assert.True(Game.Wait(() => "SceneLogin" == SceneManager.GetActiveScene().name, 30), "not back to the login");
	}

	/// <summary>
	/// A lost connection in a match puts up the warning; GPhotonManager reconnects and
	/// rejoins the same room, the room data from the room properties is applied (SAPlayManager's
	/// S_Room), and the player syncs again: the warning goes, the session goes on past the
	/// warning's 10 s and the player moves.
	/// </summary>
	[Fact]
	public void PingGuard_LostConnectionRejoinsRoomWithItsDataAndPlaysOn()
	{
		Game.Match(2);
		SAUIPlayLimitMaxPing guard = UI<SAUIPlayLimitMaxPing>();
		SAObjectPlayer my = PM.myPlayer;
		string room = Photon.roomName;
		Assert.True(Game.Run(() => null != Photon.GetRoomPropertiesData(), 60), "no room data kept");
		int hp = my.hp;

		PhotonNetwork.StandInDrop();
		Assert.True(Game.Run(() => guard.goActice.activeSelf, 30), "no warning on a lost connection");
		my.hp = hp / 2;	// stale until the room data is in
		Assert.True(Game.Run(() => Photon.inRoom && null != Photon.objMyPlayer && Photon.objMyPlayer.enabledSync, 60), "not rejoined and syncing");
		Assert.Equal(room, Photon.roomName);
		Assert.Equal(hp, my.hp);
		Assert.Same(Photon.objMyPlayer, my.objSync);

		Game.Run(() => false, 30 * 12);
		Assert.False(SAWeb.DISCONNECT, "session ended after the rejoin");
		Assert.False(guard.goActice.activeSelf);
		SAUIPlayDPad pad = UI<SAUIPlayInput>().uiPlayDPadDir;
		pad.isPressed = true;
		pad.dir = new Vector2(100f, 0f);
		Vector3 start = my.tmCache.position;
		Assert.True(Game.Run(() => my.tmCache.position.x - start.x > 1f, 120), "the player does not move after the rejoin");
		pad.isPressed = false;
	}
}
