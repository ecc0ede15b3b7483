using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class ModeTests
{
	readonly ITestOutputHelper m_out;
	public ModeTests(ITestOutputHelper output) { m_out = output; }

	static bool RunReal(Func<bool> until, float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (until()) return true;
			UnityEngine.Internal.PlayerLoop.Step(1f / 30f);
			System.Threading.Thread.Sleep(1);
		}
		return until();
	}

	[Fact]
	public void Scratch()
	{
		System.IO.File.WriteAllText("/tmp/JG/log.txt", "");
		Application.logMessageReceived += (m, st, t) => { System.IO.File.AppendAllText("/tmp/JG/log.txt", t + " " + m + "\n" + (t == LogType.Log ? "" : st + "\n")); };
		Game.Start();
		GSingletonMono<GUIManager>.Inst.resPath = "UI/Prefabs";
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int guard = 0;
		while (csv.csv.Load() && ++guard < 100) { }
		bool connected = false;
		GSingletonPun<GPhotonManager>.Inst.Connect("1.0.0", (e, c) => connected = !e);
		RunReal(() => connected, 5);
		m_out.WriteLine("connected " + connected);
		GSingletonMono<SATutorialManager>.Inst.Init();
		SAActon.Log(SAActon.E_TYPE.Lobby, 0, 1);
		m_out.WriteLine("tutorial " + GSingletonMono<SATutorialManager>.Inst.isPlay);
		RunReal(() => null != SAScenePlay.g_inst, 20);
		m_out.WriteLine("scene " + SceneManager.GetActiveScene().name);
		RunReal(() => false, 3);
		m_out.WriteLine("players " + GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count + " my " + GSingletonMono<SAPlayManager>.Inst.myPlayer);
	}
}
