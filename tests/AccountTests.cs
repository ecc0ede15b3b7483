// Heartbeat, nickname, device link, options, crash dump, local notifications.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class AccountTests
{
	// With the server's config asking for crash logs, an error becomes a crash file; at the next
	// start the login uploads it to the server's S3 and deletes it.
	[Fact]
	public void CrashFileIsUploadedAndDeleted()
	{
		using (StandIn server = StandIn.Run(true))
		{
			string dir = Path.Combine(Application.persistentDataPath, "crash");
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			ServerLobby();
			Assert.True(SADumpManager.Inst.enabledLog);
			UnityEngine.Debug.LogError("test crash line");
			string[] files = Directory.GetFiles(dir);
			Assert.Single(files);
			Assert.Contains("uid = " + SAWeb.UID, File.ReadAllText(files[0]));

			Game.Start("SceneIntro");
			string uploaded = Path.Combine(server.uploads, SAConfig.AWS_S3_BUCKET, SAConfig.AWS_S3_CRASH, Path.GetFileName(files[0]));
			Assert.True(Game.Wait(() => File.Exists(uploaded) && !File.Exists(files[0]), 30));
			Assert.Contains("test crash line", File.ReadAllText(uploaded));
		}
		SADumpManager.Inst.enabledLog = false;
	}

	// The options screen mutes BGM and SFX, sets auto-target and changes the language: each is applied and saved.
	[Fact]
	public void OptionsAreAppliedAndSaved()
	{
		Game.Lobby();
		Assert.True(Game.Wait(() => !GUIManager.Inst.Get<SAUISceneLobby>().isTweening, 10));
		string language = Localization.language;
		GUIManager.Inst.Get<SAUILobbyState>().OnClickOption();
		SAUIOption option = GUIManager.Inst.Get<SAUIOption>();
		Assert.True(option.isShow);

		option.uiToggleBGM.value = false;
		option.OnClickBGM();
		option.uiToggleSFX.value = false;
		option.OnClickSFX();
		option.uiToggleAutoTarget.value = false;
		option.OnClickAutoTarget();
		Game.Run(() => false, 1);
		option.uiToggleAutoTargetObject.SendMessage("OnClick");
		Assert.False(option.uiToggleAutoTargetEnemy.value, "the auto-target toggles are no group");
		Assert.True(GSoundManager.Inst.bgmMute);
		Assert.All(GSoundManager.Inst.hashList[GSoundManager.Inst.bgm], sound => Assert.True(sound.audioSource.mute));
		Assert.True(GSoundManager.Inst.sfxMute);
		Assert.False(SAUserManager.Inst.autoTarget);
		Assert.Equal(1, PlayerPrefs.GetInt("BGM_MUTE"));
		Assert.Equal(1, PlayerPrefs.GetInt("SFX_MUTE"));
		Assert.Equal(0, PlayerPrefs.GetInt("Auto_Target"));
		Assert.Equal((int)SAUserManager.E_AUTO_TARGET.Object, PlayerPrefs.GetInt("Auto_Target_Type"));

		option.OnClickLanguage();
		SAUIOptionLanguage pick = GUIManager.Inst.Get<SAUIOptionLanguage>();
		Assert.True(pick.isShow);
		Game.Run(() => false, 1);
		pick.uiToggleList[(int)SAUIOption.E_LANGUAGE.Japanese].SendMessage("OnClick");
		Assert.False(pick.uiToggleList[(int)GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(language)].value, "the language toggles are no group");
		Assert.Equal(language, Localization.language);
		pick.OnClickClose();
		Assert.Equal("Japanese", Localization.language);
		Assert.Equal("Japanese", PlayerPrefs.GetString("Language"));
		Assert.Equal("日本語", option.uiLabelSelectLanguage.text);
		Localization.language = language;
	}

	// The heartbeat brings the server's daily reset (shop pieces, new quest, daily limits cleared) and
	// the quest progress the server counted for an opened box.
	[Fact]
	public void HeartBeatAppliesDailyResetAndQuestProgress()
	{
		using (StandIn server = StandIn.Run())
		{
			ServerLobby();
			SAUserManager user = SAUserManager.Inst;
			SAQuestManager quest = SAQuestManager.Inst;
			// A new day until the server deals a box-opening quest (the server's dealing is seeded).
			for (int day = 0; day < 20 && (0 == day || SACSVQuest.E_TARGET_TYPE.OpenBox != quest.csv.targetType.value); ++day)
			{
				user.adOpenBoxLimit = 2;
				SAFriendManager.Inst.deleteCount = 3;
				quest.progress = 9;
				server.Send("newday");
				Assert.True(Game.Wait(() => 0 == user.adOpenBoxLimit, 20));
				Assert.Equal(0, SAFriendManager.Inst.deleteCount);
				Assert.Equal(0, quest.progress);
				Assert.False(user.isReqDailyReset);
			}
			Assert.Equal(SACSVQuest.E_TARGET_TYPE.OpenBox, quest.csv.targetType.value);

			// The box in slot 0 opened for cash, as the box screen does: with a server the client only
			// flags the quest, and the heartbeat it sends at once brings the server's count.
			SAWeb.Request<NetBase.BoxOpenImmediately.Req>(SAWeb.OnWebResponseCB, new NetBase.BoxOpenImmediately.Req(0));
			quest.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox);
			Assert.True(quest.isReq);
			Assert.Equal(0, quest.progress);
			Assert.True(Game.Wait(() => 1 == quest.progress && !quest.isReq, 5));
			Assert.True(quest.enableReward);
		}
	}

	// A nickname is checked (length, characters, bad words) before it is sent; the server refuses one
	// that another player has, and takes a free one.
	[Fact]
	public void NicknameIsCheckedThenSet()
	{
		using (StandIn server = StandIn.Run())
		{
			server.Post("CreateAccount", "{\"UserId\":\"other-device\",\"Nick\":\"Taken\"}");
			ServerLobby();
			SAUIInputNickname input = GUIManager.Inst.Get<SAUIInputNickname>();
			input.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
			SAUIToastMessage toast = GUIManager.Inst.Get<SAUIToastMessage>();
			string slang = Localization.Get("TEXT_INPUT_NICKNAME_ERROR_SLANG");
			// The field takes no more than the longest name; past it (a field without the limit) OK refuses it.
			input.uiInputNickname.value = "Hero12345";
			Assert.Equal("Hero1234", input.uiInputNickname.value);
			input.uiInputNickname.characterLimit = 0;
			foreach (string[] refused in new string[][] { new[] { "Hero12345", Localization.Get("TEXT_INPUT_NICKNAME_ERROR_LONG") }, new[] { "", slang }, new[] { "He ro", slang }, new[] { "Hero!", slang }, new[] { "myFOOL", slang } })
			{
				toast.Show(false, GUIBase.E_POPUP_TYPE.Total);
				input.uiInputNickname.value = refused[0];
				input.OnClickOk();
				Assert.True(toast.isShow);
				Assert.Equal(refused[1], toast.uiLabelMessage.text);
				Assert.Equal(refused[0], input.uiInputNickname.value);
			}

			input.uiInputNickname.value = "taken";
			input.OnClickOk();
			SAUIMessageBox box = GUIManager.Inst.Get<SAUIMessageBox>();
			Assert.True(Game.Wait(() => box.isShow, 10));
			Assert.Equal(Localization.Get("TEXT_INPUT_NICKNAME_ERROR_EXIST"), box.uiLabelMsgSingle.text);
			Assert.True(input.isShow);
			Assert.Equal(string.Empty, SAUserManager.Inst.nickName);
			box.Show(false, GUIBase.E_POPUP_TYPE.Total);

			input.uiInputNickname.value = "Hero7";
			input.OnClickOk();
			Assert.True(Game.Wait(() => !input.isShow, 10));
			Assert.Equal("Hero7", SAUserManager.Inst.nickName);
			Assert.False(SAWeb.DISCONNECT);
		}
	}

	// The options screen shows a link code from the server and counts it down; on another device the
	// code is sent from the login screen, and that device then signs in to the first one's account.
	[Fact]
	public void DeviceLinkCodeIsShownAndSent()
	{
		using (StandIn server = StandIn.Run())
		{
			ServerLobby();
			string uid = SAWeb.UID;
			GUIManager.Inst.Get<SAUILobbyState>().OnClickOption();
			GUIManager.Inst.Get<SAUIOption>().OnClickCode();
			SAUIDeviceCode show = GUIManager.Inst.Get<SAUIDeviceCode>();
			Assert.True(show.isShow);
			Assert.True(Game.Wait(() => 6 == show.uiLabelCode.text.Length, 10));
			string code = show.uiLabelCode.text;
			string time = Localization.Get("TEXT_LINK_DEVICE_CODE_TIME");
			Assert.Equal(string.Format(time, 299), show.uiLabelTime.text);
			Game.Run(() => false, 31);
			Assert.Equal(string.Format(time, 298), show.uiLabelTime.text);
			show.OnClickClose();

			// Another device (fresh player, its own sign-in id), at the touch-to-start screen.
			Game.Start("SceneIntro");
			SAUISceneLogin login = null;
			Assert.True(Game.Wait(() => null != (login = Game.Find<SAUISceneLogin>()) && SAUISceneLogin.E_STATE.LoginTouch == login.state, 20));
			Assert.DoesNotContain("\"Uid\":\"" + uid + "\"", server.Post("ClientLogin", "{\"UserId\":\"" + SAWeb.USERID + "\"}"));
			login.OnClickDeviceLink();
			SAUIDeviceCodeInput input = GUIManager.Inst.Get<SAUIDeviceCodeInput>();
			Assert.True(input.isShow);
			input.uiInputCode.value = "000000" == code ? "000001" : "000000";
			input.OnClickOK();
			Assert.True(Game.Wait(() => input.tweenAlphaError.gameObject.activeSelf, 10));
			Assert.False(input.goTitle.activeSelf);
			Assert.Equal(string.Empty, input.uiInputCode.value);

			input.uiInputCode.value = code;
			input.OnClickOK();
			Assert.True(input.goTitle.activeSelf);
			Game.Wait(() => false, 2);
			Assert.True(input.goTitle.activeSelf);
			Assert.False(SAWeb.DISCONNECT);
			// This device's id now signs in to the first device's account.
			Assert.Contains("\"Uid\":\"" + uid + "\"", server.Post("ClientLogin", "{\"UserId\":\"" + SAWeb.USERID + "\"}"));
		}
	}

	// Another device signs in to this account: the next heartbeat ends the session, the game is
	// back at the login, and the login there (patch tables read again) reaches the lobby once more.
	[Fact]
	public void TakenOverSessionEndsAndSecondLoginReachesLobby()
	{
		using (StandIn server = StandIn.Run())
		{
			ServerLobby();
			string session = SAWeb.SESSION_KEY;
			server.Post("ClientLogin", "{\"UserId\":\"" + SAWeb.USERID + "\"}");
			SAUISceneLogin login = null;
			Assert.True(Game.Wait(() => null != (login = Game.Find<SAUISceneLogin>()) && SAUISceneLogin.E_STATE.LoginTouch == login.state, 40), "not back at the touch to start");
			login.OnClickLoginTouch();
			Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && SAWebSocketManager.Inst.connected, 30), "second login did not reach the lobby");
			Assert.NotEqual(session, SAWeb.SESSION_KEY);
		}
	}

	// At login the shop-refresh notice is scheduled for the next seven midnights; a box whose timer
	// starts gets its box-done notice, a claimed one cancels it, and a new box waiting gets the empty-slot notice.
	[Fact]
	public void NoticesAreScheduled()
	{
		using (StandIn server = StandIn.Run())
		{
			ServerLobby();
			VELROBEXNotificationManager device = VELROBEXNotificationManager.Inst;
			Newtonsoft.Json.Linq.JArray days = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("NOTIFICATION_SHOP_PIECE"))["day"];
			Assert.Equal(7, days.Count);
			VELROBEXNotificationManager.S_Notification first, notice;
			Assert.True(device.TryGet((string)days[0]["id"], out first));
			Assert.InRange((first.dtFire - first.dtFire.AddHours(12).Date).TotalSeconds, -2, 2);
			Assert.InRange((first.dtFire - DateTime.Now).TotalHours, 0, 24);
			Assert.Equal(Localization.Get("TEXT_NOTIFICATION_UPDATE_SHOP_PIECE"), first.text);
			for (int i = 1; i < 7; ++i)
			{
				Assert.True(device.TryGet((string)days[i]["id"], out notice));
				Assert.InRange((notice.dtFire - first.dtFire).TotalDays, i - 0.0001, i + 0.0001);
			}

			SAUserManager user = SAUserManager.Inst;
			Assert.False(user.GetBoxData(0).isOpen);
			user.OpenBoxStart(0);
			string box = BoxNotice();
			Assert.True(device.TryGet(box, out notice));
			Assert.Equal(string.Format(Localization.Get("TEXT_NOTIFICATION_OPEN_BOX"), Localization.Get("TEXT_BOX_NAME_1")), notice.text);
			Assert.InRange((notice.dtFire - DateTime.Now).TotalMinutes, 9.9, 10.1);

			user.OpenBox(0);
			Assert.False(device.TryGet(box, out notice));
			user.AddBox(1, 1, 1);
			Assert.True(device.TryGet(BoxNotice(), out notice));
			Assert.Equal(Localization.Get("TEXT_NOTIFICATION_NOT_OPEN_BOX"), notice.text);
			Assert.InRange((notice.dtFire - DateTime.Now).TotalSeconds, 58, 61);
		}
	}

	static string BoxNotice()
	{
		return (string)Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("NOTIFICATION_BOX"))["id"];
	}

	// Server mode: the player's own start (config, sign-in, guest account) against the server stand-in, to the lobby.
	static void ServerLobby()
	{
		Game.Start("SceneIntro");
		SAConfig.TUTORIAL_MODE = false;
		SAUISceneLogin login = null;
		Assert.True(Game.Wait(() => null != (login = Game.Find<SAUISceneLogin>()) && SAUISceneLogin.E_STATE.LoginTouch == login.state, 30), "touch to start not reached");
		login.OnClickLoginTouch();
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && SAWebSocketManager.Inst.connected && !GUIManager.Inst.Get<SAUISceneLobby>().isTweening, 30),
			"lobby not reached: " + PhotonNetwork.connectionStateDetailed + " " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>The server stand-in (stubs/Server) as a child process on a free port; every host the game names is mapped to it.</summary>
	sealed class StandIn : IDisposable
	{
		public int port;
		public string uploads;
		Process m_process;
		string m_anyHost;

		public static StandIn Run(bool crashLogs = false)
		{
			StandIn s = new StandIn();
			s.uploads = Game.ServerUploads;
			s.m_process = Game.StartServer(out s.port, "SA_CLIENT_CRASH=" + (crashLogs ? "1" : "0"));
			lock (HostMap.map)
				HostMap.map.TryGetValue("*", out s.m_anyHost);
			HostMap.Set("*", "127.0.0.1:" + s.port);
			return s;
		}

		// One web action as another client sends it (plain JSON), and the server's answer.
		public string Post(string action, string json)
		{
			using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
				return GCrypt.AES_decrypt(http.PostAsync("http://127.0.0.1:" + port + "/" + action, new System.Net.Http.StringContent(json)).Result.Content.ReadAsStringAsync().Result, SAWeb.AES_KEY);
		}

		public void Send(string line)
		{
			m_process.StandardInput.WriteLine(line);
			m_process.StandardInput.Flush();
		}

		public void Dispose()
		{
			lock (HostMap.map)
			{
				if (null == m_anyHost)
					HostMap.map.Remove("*");
				else
					HostMap.map["*"] = m_anyHost;
			}
			if (!m_process.HasExited)
				m_process.Kill(true);
			m_process.Dispose();
		}
	}
}
