// Jobs J12-J19: lobby menus and back, attendance, shop, in-app goods, box slots, star box, mail.
using System;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class LobbyTests
{
	readonly ITestOutputHelper m_out;
	public LobbyTests(ITestOutputHelper o) { m_out = o; }

	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }

	// scratch: straight into the lobby with local data
	static void ScratchLobby()
	{
		Game.Start("SceneIntro");
		Game.Run(() => "SceneLogin" == SceneManager.GetActiveScene().name, 900);
		Game.Run(() => false, 30);
		SAConfig.WEB_SERVER_URL = string.Empty;
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int guard = 0;
		while (csv.csv.Load() && ++guard < 100) { }
		GSingletonMono<SAUserManager>.Inst.nickName = "tester";
		GSingletonMono<SAUserManager>.Inst.SetInfo(5000, 100);
		SceneManager.LoadScene("SceneLobby");
		Game.Run(() => false, 60);
	}

	[Fact]
	public void Scratch()
	{
		ScratchLobby();
		m_out.WriteLine("menu " + UI<SAUISceneLobby>().menu + " state " + UI<SAUISceneLobby>().state);
		UI<SAUILobbyMenu>().OnClickShop();
		Game.Run(() => false, 60);
		m_out.WriteLine("menu " + UI<SAUISceneLobby>().menu + " state " + UI<SAUISceneLobby>().state);
		UI<SAUILobbyState>().OnClickBack();
		Game.Run(() => false, 60);
		m_out.WriteLine("menu " + UI<SAUISceneLobby>().menu + " state " + UI<SAUISceneLobby>().state);
	}
}
