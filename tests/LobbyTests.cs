// In the lobby reached by local guest login: menus and back, attendance, shop goods,
// daily pieces, in-app goods, box slots, star box, mail.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }
	static SAUserManager User { get { return GSingletonMono<SAUserManager>.Inst; } }
	static SAUISceneLobby Scene { get { return UI<SAUISceneLobby>(); } }

	// Frames until the lobby's panels have finished sliding (the state a touch is taken in).
	static void Idle()
	{
		Assert.True(Game.Run(() => SAUISceneLobby.E_STATE.Total == Scene.state && false == Scene.isTweening, 300), "lobby slide did not end");
	}

	// The menu's shop button slides the shop in; the state bar's back button returns to the lobby.
	[Fact]
	public void ShopMenuAndBackReturnToLobby()
	{
		Game.Lobby();
		Idle();
		Assert.Equal(SAUISceneLobby.E_MENU.Lobby, Scene.menu);

		UI<SAUILobbyMenu>().OnClickShop();
		Idle();
		Assert.Equal(SAUISceneLobby.E_MENU.Shop, Scene.menu);
		Assert.True(UI<SAUILobbyShop>().isShow);
		Assert.False(UI<SAUILobbyMenu>().isShow);

		UI<SAUILobbyState>().OnClickBack();
		Idle();
		Assert.Equal(SAUISceneLobby.E_MENU.Lobby, Scene.menu);
		Assert.True(UI<SAUILobbyMenu>().isShow);
		Assert.False(UI<SAUILobbyShop>().isShow);
	}

	// A touch on back while the panels slide is ignored; the state bar's gold and cash buttons
	// open the shop on that tab, and once in the shop only switch tabs, so one back leaves it.
	[Fact]
	public void BackMidSlideIgnoredAndShopTabsAddNoHistory()
	{
		Game.Lobby();
		Idle();
		UI<SAUILobbyState>().OnClickShopGold();
		Assert.True(Scene.isTweening);
		UI<SAUILobbyState>().OnClickBack();
		Idle();
		Assert.Equal(SAUISceneLobby.E_MENU.Shop, Scene.menu);
		Assert.Equal(SACSVShop.E_TAB.Gold, UI<SAUILobbyShop>().tab);

		UI<SAUILobbyState>().OnClickShopCash();
		Assert.Equal(SACSVShop.E_TAB.Cash, UI<SAUILobbyShop>().tab);
		Assert.False(Scene.isTweening);

		UI<SAUILobbyState>().OnClickBack();
		Idle();
		Assert.Equal(SAUISceneLobby.E_MENU.Lobby, Scene.menu);
	}

	// The day pass asks for attendance; OK on the notice builds the calendar, today's reward
	// (day 1 of cycle 1: 100 gold) is credited once and the day is marked.
	[Fact]
	public void AttendanceCreditsTodayOnce()
	{
		Game.Lobby();
		Idle();
		SACSVAttend.S_Data day = GSingleton<SACSVManager>.Inst.attend.GetData(User.attend.attendCycle, User.attend.attendCount);
		Assert.Equal(NetBase.E_ITEM.Gold, (NetBase.E_ITEM)day.type.value);
		int gold = User.gold;

		User.isAttend = true;
		Assert.True(Game.Run(() => UI<SAUIMessageBox>().isShow, 60), "no attendance notice");
		Assert.False(User.isAttend);
		Assert.Equal(gold + day.amount.value, User.gold);
		UI<SAUIMessageBox>().OnClickOK();
		Assert.True(UI<SAUILobbyAttend>().isShow);
		Assert.True(UI<SAUILobbyAttendPopup>().isShow);

		Game.Run(() => false, 90);
		Assert.Equal(gold + day.amount.value, User.gold);
		Assert.Equal(1, User.attend.attendCount);

		// Get: the reward counts up, the complete badge's tween ends the popup and marks the day
		UI<SAUILobbyAttendPopup>().OnClickGetButton();
		Assert.True(Game.Run(() => false == UI<SAUILobbyAttendPopup>().isShow, 600), "attendance popup did not finish");
	}

	// One mail claimed from its row, then the rest with claim-all (local claim-all leaves box
	// mails); each reward credited once; a mail past its time removes itself from the open box.
	[Fact]
	public void MailOneThenAllIsClaimedAndExpiredMailGoes()
	{
		Game.Lobby();
		Idle();
		SAMailManager mail = GSingletonMono<SAMailManager>.Inst;
		mail.Add("expiring", 1, NetBase.E_ITEM.Gold, 0, 0, 0, 5, GDateTime.Now.AddSeconds(1));
		int count = mail.count;
		int gold = User.gold;
		UI<SAUILobbyState>().OnClickMail();
		Assert.True(UI<SAUIMail>().isShow);
		Assert.True(Game.Wait(() => false == mail.hashList.ContainsKey("expiring"), 5), "expired mail stayed");
		Assert.Equal(count - 1, mail.count);
		Assert.Equal(gold, User.gold);

		SAMailManager.S_Data goldMail = mail.hashList.Values.First(d => NetBase.E_ITEM.Gold == d.type);
		UnityEngine.Object.FindObjectsOfType<SAUIMailItem>().First(r => r.data == goldMail).OnClickGet();
		Assert.True(Game.Run(() => false == mail.hashList.ContainsKey(goldMail.index), 30));
		Assert.Equal(count - 2, mail.count);
		Assert.Equal(gold + goldMail.amount, User.gold);
		Assert.True(UI<SAUIMailGetItem>().isShow);

		int cash = User.cash;
		int cashMail = mail.hashList.Values.Where(d => NetBase.E_ITEM.Cash == d.type).Sum(d => d.amount);
		int boxes = mail.hashList.Values.Count(d => NetBase.E_ITEM.Box == d.type);
		UI<SAUIMail>().OnClickAllGet();
		Assert.True(Game.Run(() => boxes == mail.count, 30), "claim-all left other mail");
		Assert.Equal(cash + cashMail, User.cash);
		Assert.Equal(gold + goldMail.amount, User.gold);
	}
}
