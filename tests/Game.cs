// The tests' start: a fresh player (objects, time, prefs, Photon's in-process server) with the
// host's scenes registered, and frames run until a condition holds.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: FreshDevice]

/// <summary>Before each test: Game.NewDevice (a device the game has never run on).</summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
public sealed class FreshDeviceAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
	public override void Before(System.Reflection.MethodInfo methodUnderTest)
	{
		Game.NewDevice();
	}
}

public static class Game
{
	/// <summary>
	/// Starts the game as a new process on the same device (the files of Application.dataRoot stay; the
	/// prefs are wiped): the old player's objects, timers and callbacks are gone, the game's statics are
	/// back to what a new process starts with, then the settings below.
	/// </summary>
	public static void Start(string scene = null)
	{
		PlayerLoop.Reset();
		ResetStatics();
		PlayerPrefs.filePath = Path.Combine(Application.dataRoot, "prefs.json");
		PlayerPrefs.DeleteAll();
		PhotonNetwork.StandInReset();
		Localization.language = null;
		SAWeb.Reset();
		SAWeb.USERID = string.Empty;
		SAConfig.DEV = false;
		SAConfig.TUTORIAL_MODE = true;
		SAConfig.PATCH_VERSION_URL = "http://cdn.example/data/Android";
		SAConfig.WEB_SERVER_URL = string.Empty;
		VoxelBusters.NativePlugins.NPBinding.GameServices.LocalUser.StandInReset();
		lock (AndroidDevice.granted)
			AndroidDevice.granted.Clear();
		Host.RegisterScenes();
		if (null != scene)
		{
			SceneManager.LoadScene(scene);
		}
	}

	static int s_device = 0;
	static readonly string s_version = Application.version;
	static readonly SystemLanguage s_language = Application.systemLanguage;

	/// <summary>
	/// A device the game has never run on, as each test starts (FreshDevice): an empty data folder of
	/// its own (Application.dataRoot: persistentDataPath, the cache, the prefs file; so no crash logs,
	/// downloaded bundles or prefs of earlier tests, and none shared with other test processes), no
	/// Android calls recorded, the app's version and the device's language as the process began.
	/// </summary>
	public static void NewDevice()
	{
		string root = Path.Combine(Path.GetTempPath(), "SA-tests", "device-" + Environment.ProcessId);
		if (0 == s_device)
		{
			// folders of earlier test processes that have ended
			foreach (string old in Directory.Exists(Path.GetDirectoryName(root)) ? Directory.GetDirectories(Path.GetDirectoryName(root), "device-*") : new string[0])
			{
				int pid;
				if (int.TryParse(Path.GetFileName(old).Substring("device-".Length), out pid) && false == IsRunning(pid))
					try { Directory.Delete(old, true); } catch (Exception) { }
			}
		}
		else
		{
			try { Directory.Delete(Application.dataRoot, true); } catch (Exception) { }
		}
		Application.dataRoot = Path.Combine(root, (++s_device).ToString());
		Directory.CreateDirectory(Application.dataRoot);
		PlayerPrefs.filePath = Path.Combine(Application.dataRoot, "prefs.json");
		lock (AndroidDevice.calls)
			AndroidDevice.calls.Clear();
		Application.version = s_version;
		Application.systemLanguage = s_language;
	}

	static bool IsRunning(int pid)
	{
		try
		{
			using (System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(pid))
				return false == p.HasExited;
		}
		catch (Exception)
		{
			return false;
		}
	}

	static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Reflection.FieldInfo, object>> s_statics;

	/// <summary>
	/// The game's static fields (src/, not readonly) as a new process has them, taken when this test
	/// assembly loads, before any test runs: singletons' instances, once-per-process flags
	/// (SALoading.init), callbacks to managers (GPhotonManager.callbackRPC*), locks (SAUIArenaGradeChange.KeyLock),
	/// time scales; the collections among them (caches keyed by old cameras and panels) are emptied.
	/// (ZeroFormatter's registration is the runtime's, made once per process: left.)
	/// </summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void TakeStatics()
	{
		s_statics = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Reflection.FieldInfo, object>>();
		foreach (Type type in typeof(SAWeb).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters || type.Name.Contains("<") || (null != type.Namespace && type.Namespace.StartsWith("ZeroFormatter")))
				continue;
			foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsLiteral)
					continue;
				s_statics.Add(new System.Collections.Generic.KeyValuePair<System.Reflection.FieldInfo, object>(field, field.GetValue(null)));
			}
		}
	}

	static void ResetStatics()
	{
		foreach (System.Collections.Generic.KeyValuePair<System.Reflection.FieldInfo, object> pair in s_statics)
		{
			pair.Key.SetValue(null, pair.Value);
			System.Reflection.MethodInfo clear = null == pair.Value || pair.Value is string || pair.Value is Array || null == pair.Value.GetType().GetProperty("Count") ? null : pair.Value.GetType().GetMethod("Clear", Type.EmptyTypes);
			if (null != clear)
				clear.Invoke(pair.Value, null);
		}
	}

	public static bool Run(Func<bool> until, int frames = 900)
	{
		return PlayerLoop.RunUntil(until, frames);
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>Runs frames (1/30 s each) until the condition holds or the real time is spent; for waits on HTTP answers, which come in real time.</summary>
	public static bool Wait(Func<bool> until, double seconds = 30)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (false == until())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			PlayerLoop.Step(1f / 30f);
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>
	/// The lobby as a local guest: the game from the host's start scene (SceneIntro, the device
	/// granting its permissions), then the login screen of the build with the server choice
	/// (SAConfig.DEV) left on Local, so no web server URL and SAWeb answers Local; the tables from
	/// Resources (no patch URL). SAConfig.TUTORIAL_MODE off has the login mark every tutorial
	/// complete, so the lobby does not start the practice tutorial. The client config still comes
	/// from the stand-in server (Game.Server). Returns once SceneLobby is up with the user's data.
	/// </summary>
	public static void Lobby(bool tutorial = false)
	{
		Server();
		Start("SceneIntro");
		SAConfig.DEV = true;
		SAConfig.TUTORIAL_MODE = tutorial;	// tutorial: a new account's tutorials stay to play
		SAConfig.PATCH_VERSION_URL = string.Empty;
		Assert.True(Wait(() => null != Find<SAUISceneLogin>() && SAUISceneLogin.E_STATE.LoginInput == Find<SAUISceneLogin>().state), "login screen did not offer the login");
		Find<SAUISceneLogin>().OnClickLoginGuest();
		Assert.True(Wait(() => SAUISceneLogin.E_STATE.LoginTouch == Find<SAUISceneLogin>().state), "login did not reach the touch to start");
		Find<SAUISceneLogin>().OnClickLoginTouch();
		Assert.True(Wait(() => "SceneLobby" == SceneManager.GetActiveScene().name && null != Find<SASceneLobby>()
			&& false == string.IsNullOrEmpty(GSingletonMono<SAUserManager>.Inst.nickName) && 0 < GSingletonMono<SAMailManager>.Inst.count), "lobby not reached");
		Run(() => false, 10);
	}

	/// <summary>
	/// A match from the lobby (Game.Lobby) through the game's own screens: mode select, then map 3
	/// (practice) from the practice button, map 1 (Blackout) from the survival tile, which matches at
	/// once, map 2 (Antenna) from the team tile and the team screen's match button; the wait room's
	/// ready; SceneLoading; the map's scene with SAScenePlay running, the players in place (the local
	/// player and the room's AI players) and the ready countdown over (the play controls shown).
	/// </summary>
	public static void Match(int mapId)
	{
		Lobby();
		SAUISceneLobby lobby = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>();
		Assert.True(Wait(() => false == lobby.isTweening, 10), "lobby still moving");
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().OnClickModeSelect();
		Assert.True(Wait(() => SAUISceneLobby.E_MENU.ModeSelect == lobby.menu && false == lobby.isTweening, 10), "mode select not shown");
		switch (mapId)
		{
			case 1:
				GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectSurvival>().OnClickSelect();
				break;
			case 2:
				GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().OnClickSelect();
				Assert.True(Wait(() => SAUISceneLobby.E_MENU.TeamMake == lobby.menu && false == lobby.isTweening, 10), "team screen not shown");
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().OnClickMatch();
				break;
			default:
				GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().OnClickPractice();
				break;
		}
		Assert.True(Wait(() => SAUISceneLobby.E_MENU.SettingRoom == lobby.menu && false == lobby.isTweening, 30), "wait room not reached");
		Assert.Equal(mapId, GSingletonMono<SAPlayManager>.Inst.csvMap.id.value);
		GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().OnClickReady();
		string scene = GSingletonMono<SAPlayManager>.Inst.csvMap.scene.value;
		Assert.True(Wait(() => scene == SceneManager.GetActiveScene().name && null != SAScenePlay.g_inst
			&& null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().isShow, 60),
			"play not started on " + scene + ": scene " + SceneManager.GetActiveScene().name + ", players " + GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count + ", my player " + (null != GSingletonMono<SAPlayManager>.Inst.myPlayer));
	}

	static System.Diagnostics.Process s_server = null;
	static int s_serverPort = 0;
	static bool s_built = false;
	static readonly object s_lock = new object();

	/// <summary>
	/// The game server stand-in (stubs/Server) as a child process on a free port of 127.0.0.1, built
	/// once per test run into a folder of this process; every host the game names is mapped to it
	/// (HostMap "*"), its web socket host too. Ended when the test process ends. Returns the port.
	/// </summary>
	public static int Server()
	{
		if (null == s_server || s_server.HasExited)
			s_server = StartServer(out s_serverPort);
		HostMap.Set("*", "127.0.0.1:" + s_serverPort);
		return s_serverPort;
	}

	/// <summary>Another stand-in server with its own settings ("NAME=value", e.g. SA_DOWN_BEGIN=...); the caller maps the hosts it should answer. Returns the port.</summary>
	public static int ExtraServer(params string[] env)
	{
		int port;
		StartServer(out port, env);
		return port;
	}

	/// <summary>Where the stand-in servers of this test process take their S3 uploads.</summary>
	public static readonly string ServerUploads = Path.Combine(Path.GetTempPath(), "SA-tests", "server-" + Environment.ProcessId, "uploads");

	public static System.Diagnostics.Process StartServer(out int port, params string[] env)
	{
		string repo = Path.GetDirectoryName(Path.GetFullPath(Resources.rootPath).TrimEnd('/', '\\'));
		string dir = Path.GetDirectoryName(ServerUploads);
		lock (s_lock)
		{
			if (false == s_built)
			{
				System.Diagnostics.Process build = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet",
					"build \"" + Path.Combine(repo, "stubs", "Server", "Server.csproj") + "\" --artifacts-path \"" + dir + "\" -v q -nologo") { RedirectStandardOutput = true });
				string buildLog = build.StandardOutput.ReadToEnd();
				build.WaitForExit();
				Assert.True(0 == build.ExitCode, "server build failed: " + buildLog);
				s_built = true;
			}
		}

		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();

		System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("dotnet",
			"\"" + Directory.GetFiles(Path.Combine(dir, "bin"), "SA.Server.dll", SearchOption.AllDirectories)[0] + "\" --port " + port + " --ws-port 0 --resources \"" + Resources.rootPath + "\" --uploads \"" + ServerUploads + "\"");
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.Environment["SA_WS_HOST"] = "ws.example";
		foreach (string pair in env)
			info.Environment[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
		System.Diagnostics.Process child = System.Diagnostics.Process.Start(info);
		StreamWriter log = new StreamWriter(Path.Combine(dir, "server-" + port + ".log")) { AutoFlush = true };
		System.Threading.ManualResetEventSlim listening = new System.Threading.ManualResetEventSlim();
		child.OutputDataReceived += (o, e) => { if (null != e.Data) lock (log) log.WriteLine(e.Data); if (null != e.Data && e.Data.Contains("listening on")) listening.Set(); };
		child.ErrorDataReceived += (o, e) => { if (null != e.Data) lock (log) log.WriteLine(e.Data); };
		child.BeginOutputReadLine();
		child.BeginErrorReadLine();
		AppDomain.CurrentDomain.ProcessExit += (o, e) => { try { child.Kill(); } catch (Exception) { } };

		// no connection to the server until it says it listens
		Assert.True(listening.Wait(TimeSpan.FromSeconds(30)) && false == child.HasExited, "server did not start");
		return child;
	}
}
