using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Xunit;

public class LoginTests
{
	static readonly string[] PERMISSIONS = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.ACCESS_FINE_LOCATION" };

	static SAUISceneLogin Ui { get { return Game.Find<SAUISceneLogin>(); } }

	static bool LoginState(SAUISceneLogin.E_STATE state)
	{
		return null != Ui && state == Ui.state;
	}

	static bool InLobby()
	{
		return "SceneLobby" == SceneManager.GetActiveScene().name && null != Game.Find<SASceneLobby>() && 0 < GSingletonMono<SAMailManager>.Inst.count;
	}

	static bool Shown(string text)
	{
		lock (AndroidDevice.calls)
			return AndroidDevice.calls.Exists(c => c.StartsWith("com.taltevik.unitysdk.CommonUtil._ShowMessageBox(") && c.Contains(text));
	}

	// The intro asks the device for both permissions (the user grants them), takes the saved
	// language over the device's, and opens the login scene once.
	[Fact]
	public void StartUpGrantsPermissionsUsesSavedLanguageAndOpensLoginOnce()
	{
		Game.Start();
		PlayerPrefs.SetString("Language", "Japanese");
		SceneManager.LoadScene("SceneIntro");
		int loads = 0;
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> count = (s, m) => { if ("SceneLogin" == s.name) ++loads; };
		SceneManager.sceneLoaded += count;
		try
		{
			Assert.True(Game.Run(() => null != Ui));
			Game.Run(() => false, 90);
		}
		finally
		{
			SceneManager.sceneLoaded -= count;
		}
		Assert.Equal(1, loads);
		Assert.Equal("Japanese", Localization.language);
		Assert.True(Shown("권한요청"));
		lock (AndroidDevice.granted)
			Assert.True(AndroidDevice.granted.SetEquals(PERMISSIONS));
	}

	// With the permissions already granted no request box is shown, and without a saved
	// language the device's language decides (Korean has its own; others start in English).
	[Fact]
	public void StartUpSkipsTheAskWhenGrantedAndFollowsTheDeviceLanguage()
	{
		SystemLanguage device = Application.systemLanguage;
		try
		{
			foreach (SystemLanguage lang in new SystemLanguage[] { SystemLanguage.Korean, SystemLanguage.French })
			{
				Game.Start();
				Application.systemLanguage = lang;
				lock (AndroidDevice.granted)
					AndroidDevice.granted.UnionWith(PERMISSIONS);
				lock (AndroidDevice.calls)
					AndroidDevice.calls.Clear();
				SceneManager.LoadScene("SceneIntro");
				Assert.True(Game.Run(() => null != Ui));
				Assert.Equal(SystemLanguage.Korean == lang ? "Korean" : "English", Localization.language);
				Assert.False(Shown("권한요청"));
			}
		}
		finally
		{
			Application.systemLanguage = device;
		}
	}

	// A client older than the config's version is stopped with the store dialog; inside the
	// maintenance window (config times in UTC+9) it is stopped with the server-down dialog; a config
	// that can't be had is asked again and then told as a network error.
	[Fact]
	public void ConfigGateStopsOldVersionAndMaintenance()
	{
		Game.Server();
		string version = Application.version;
		try
		{
			Game.Start("SceneIntro");
			Application.version = "0.9.0";
			Assert.True(Game.Wait(() => null != Game.Find<SASceneLogin>() && SASceneLogin.E_STATE.NewVersion == Game.Find<SASceneLogin>().state));
			Game.Wait(() => false, 1);
			Assert.True(Shown(Localization.Get("TEXT_NEW_VERSION")));
			Assert.Equal(SAUISceneLogin.E_STATE.Version, Ui.state);
		}
		finally
		{
			Application.version = version;
		}

		DateTime kst = DateTime.UtcNow.AddHours(9);
		int port = Game.ExtraServer("SA_DOWN_BEGIN=" + kst.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), "SA_DOWN_END=" + kst.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));
		HostMap.Set("config.example", "127.0.0.1:" + port);
		try
		{
			Game.Start("SceneIntro");
			Assert.True(Game.Wait(() => null != Game.Find<SASceneLogin>() && SASceneLogin.E_STATE.ServerDown == Game.Find<SASceneLogin>().state));
			Game.Wait(() => false, 1);
			Assert.True(Shown(Localization.Get("TEXT_SERVER_OPEN_TIME_DESC").Split('{')[0]));
			Assert.True(Shown(DateTime.SpecifyKind(kst.AddHours(1 - 9), DateTimeKind.Utc).ToLocalTime().ToString("HH:mm")), "the end time not shown");
			Assert.Equal(SAUISceneLogin.E_STATE.Version, Ui.state);

			HostMap.Set("config.example", "127.0.0.1:1");
			Game.Start("SceneIntro");
			Assert.True(Game.Wait(() => Shown(Localization.Get("TEXT_NETWORK_ERROR_DESC"))), "config failure not told");
		}
		finally
		{
			lock (HostMap.map)
				HostMap.map.Remove("config.example");
		}
	}

	// The patch list names the "data" bundle, it is downloaded to the save folder and loaded:
	// localization, the word filter and the tables answer.
	[Fact]
	public void PatchDownloadsTheDataBundleAndLoadsTheTables()
	{
		Game.Server();
		if (Directory.Exists(GAssetBundlePatchManager.relativeSavePath))
			Directory.Delete(GAssetBundlePatchManager.relativeSavePath, true);
		Game.Start("SceneIntro");
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.LoginTouch)));
		string data = GSingletonMono<GAssetBundlePatchManager>.Inst.bundleFileList.Find(f => "data" == Path.GetFileNameWithoutExtension(f));
		Assert.True(File.Exists(data));
		Assert.Equal("ScenePractice", GSingleton<SACSVManager>.Inst.map.GetData(3).scene.value);
		Assert.Equal("New version", Localization.Get("TEXT_NEW_VERSION"));
	}

	// Local: a guest logs in through the login screen and the lobby opens with the user's data.
	[Fact]
	public void LocalGuestReachesLobby()
	{
		Game.Lobby();
		Assert.Equal(SAWeb.USERID, GSingletonMono<SAUserManager>.Inst.nickName);
		Assert.Equal(9999999, GSingletonMono<SAUserManager>.Inst.gold);
	}

	// Server: with sign-in cancelled the guest button (after its warning) creates an account on
	// the server and opens the lobby; started again, the saved guest logs in by itself to the same account.
	[Fact]
	public void ServerGuestCreatesAccountAndReturnsByItself()
	{
		Game.Server();
		Game.Start("SceneIntro");
		LocalUser.StandInAccept = false;
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.PlatformLogin)));
		Ui.OnClickLoginGuest();
		Assert.True(GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().isShow);
		GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().OnClickYes();
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.LoginTouch)));
		Ui.OnClickLoginTouch();
		Assert.True(Game.Wait(InLobby));
		string uid = SAWeb.UID;
		Assert.False(string.IsNullOrEmpty(uid));
		Assert.False(string.IsNullOrEmpty(SAWeb.SESSION_KEY));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, PlayerPrefs.GetString("USER_ID"));

		Game.Start("SceneIntro");
		PlayerPrefs.SetString("USER_ID", SystemInfo.deviceUniqueIdentifier);
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.LoginTouch)));
		Ui.OnClickLoginTouch();
		Assert.True(Game.Wait(InLobby), SceneManager.GetActiveScene().name + " " + SAWeb.UID);
		Assert.Equal(uid, SAWeb.UID);
	}

	// Game-services sign-in gives the user id and login goes on to the touch to start; a
	// cancelled sign-in leaves the platform choice (Google or guest) on screen with no user.
	[Fact]
	public void GameServicesSignIn()
	{
		Game.Server();
		Game.Start("SceneIntro");
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.LoginTouch)));
		Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
		Assert.Equal(NPBinding.GameServices.LocalUser.Identifier, SAWeb.USERID);
		Assert.Equal(2, Ui.gameCenterCnt);

		Game.Start("SceneIntro");
		LocalUser.StandInAccept = false;
		Assert.True(Game.Wait(() => LoginState(SAUISceneLogin.E_STATE.PlatformLogin)));
		Assert.Equal(string.Empty, SAWeb.USERID);
		Assert.True(Ui.goPlatformLogin.activeSelf);
	}
}
