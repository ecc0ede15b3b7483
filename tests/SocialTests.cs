using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class SocialTests
{
	readonly ITestOutputHelper m_out;
	public SocialTests(ITestOutputHelper o) { m_out = o; }

	static void LocalLobby()
	{
		HostMap.Set("*", "127.0.0.1:9");
		Game.Start("SceneIntro");
		SAConfig.DEV = true;
		SAConfig.TUTORIAL_MODE = false;
		SAConfig.PATCH_VERSION_URL = "";
		for (int i = 0; i < 60 && "SceneLobby" != SceneManager.GetActiveScene().name; ++i)
		{
			Game.Run(() => false, 30);
			SAUISceneLogin ui = Game.Find<SAUISceneLogin>();
			if (null != ui && SAUISceneLogin.E_STATE.LoginInput == ui.state) ui.OnClickLoginGuest();
			if (null != ui && SAUISceneLogin.E_STATE.LoginTouch == ui.state) ui.OnClickLoginTouch();
		}
		Game.Run(() => false, 60);
	}

	[Fact]
	public void Scratch()
	{
		LocalLobby();
		m_out.WriteLine("scene " + SceneManager.GetActiveScene().name);
		GUIManager.Inst.Get<SAUILobbyMenu>().OnClickFriend();
		Game.Run(() => false, 60);
		m_out.WriteLine("friend show " + GUIManager.Inst.Get<SAUIFriend>().isShow);
		GUIManager.Inst.Get<SAUILobbyState>().OnClickBack();
		Game.Run(() => false, 60);
		GUIManager.Inst.Get<SAUILobbyMenu>().OnClickRankSelect();
		Game.Run(() => false, 60);
		m_out.WriteLine("rank show " + GUIManager.Inst.Get<SAUILobbyRank>().isShow + " " + GUIManager.Inst.Get<SAUILobbyRank>().uiGridTop100.transform.childCount+ " f " + GUIManager.Inst.Get<SAUILobbyRank>().uiGridFriend.transform.childCount);
		GUIManager.Inst.Get<SAUILobbyRank>().OnClickClose();
		GUIManager.Inst.Get<SAUILobbyMenu>().OnClickQuest();
		Game.Run(() => false, 60);
		m_out.WriteLine("quest show " + GUIManager.Inst.Get<SAUIQuest>().isShow + " id " + SAQuestManager.Inst.id + " prog " + SAQuestManager.Inst.progress + "/" + SAQuestManager.Inst.targetCount);
		GUIManager.Inst.Get<SAUIQuest>().OnClickClose();
		GUIManager.Inst.Get<SAUILobbyMenu>().OnClickCharacter();
		Game.Run(() => false, 60);
		m_out.WriteLine("mgmt list " + GUIManager.Inst.Get<SAUIManagementList>().isShow + " sel " + GUIManager.Inst.Get<SAUIManagementList>().selectID);
		GUIManager.Inst.Get<SAUILobbyState>().OnClickBack();
		Game.Run(() => false, 60);
		GUIManager.Inst.Get<SAUILobbyState>().OnClickUserInfo();
		Game.Run(() => false, 60);
		m_out.WriteLine("userinfo " + GUIManager.Inst.Get<SAUIUserInfo>().isShow + " " + GUIManager.Inst.Get<SAUIUserInfo>().uiLabelLevel.text);
		GUIManager.Inst.Get<SAUIUserInfo>().OnClickClose();
		GUIManager.Inst.Get<SAUILobbyState>().OnClickArenaGrade();
		Game.Run(() => false, 60);
		m_out.WriteLine("arena " + GUIManager.Inst.Get<SAUILobbyArenaGrade>().isShow);
		SAUILobbyChat chat = GUIManager.Inst.Get<SAUILobbyChat>();
		chat.uiInput.value = "[ff0000]hi fool[-]";
		chat.OnSubmitNormal();
		m_out.WriteLine("chat " + chat.isShow + " " + string.Join("|", chat.uiTextList.paragraphs));
	}
}
