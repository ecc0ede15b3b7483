using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class LoginTests
{
	readonly ITestOutputHelper m_out;
	public LoginTests(ITestOutputHelper o) { m_out = o; }

	[Fact]
	public void Probe()
	{
		HostMap.Set("*", "127.0.0.1:18431");
		Game.Start("SceneIntro");
		SAConfig.DEV = true;
		SAConfig.TUTORIAL_MODE = false;
		SAConfig.PATCH_VERSION_URL = "";
		for (int i = 0; i < 60; ++i)
		{
			Game.Run(() => false, 30);
			SAUISceneLogin ui = Game.Find<SAUISceneLogin>();
			SASceneLogin sl = Game.Find<SASceneLogin>();
			m_out.WriteLine(i + " scene=" + SceneManager.GetActiveScene().name + " ui=" + (null == ui ? "-" : ui.state + " gc=" + ui.gameCenterCnt) + " sl=" + (null == sl ? "-" : sl.state.ToString()) + " uid=" + SAWeb.USERID);
			if (null != ui && SAUISceneLogin.E_STATE.LoginInput == ui.state) ui.OnClickLoginGuest();
			if (null != ui && SAUISceneLogin.E_STATE.LoginTouch == ui.state) ui.OnClickLoginTouch();
			if ("SceneLobby" == SceneManager.GetActiveScene().name) break;
		}
	}
}
