// In the lobby: shop goods, daily pieces, in-app goods, box slots, star box. The
// purchases and box openings that the server answers run against the server stand-in (Game.Server),
// with a fresh account per test (a fresh device id signs in).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }
	static SAUserManager User { get { return GSingletonMono<SAUserManager>.Inst; } }
	static SAUISceneLobby Scene { get { return UI<SAUISceneLobby>(); } }

	// The lobby against the server stand-in: config, game-services sign-in, a new account, the lobby.
	static void ServerLobby()
	{
		Game.Server();
		Game.Start("SceneIntro");
		SAConfig.TUTORIAL_MODE = false;
		SAUISceneLogin login = null;
		Assert.True(Game.Wait(() => null != (login = Game.Find<SAUISceneLogin>()) && SAUISceneLogin.E_STATE.LoginTouch == login.state), "touch to start not reached");
		login.OnClickLoginTouch();
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && false == string.IsNullOrEmpty(SAWeb.SESSION_KEY) && false == Scene.isTweening), "lobby not reached");
		Idle();
	}

	static void Idle()
	{
		Assert.True(Game.Run(() => SAUISceneLobby.E_STATE.Total == Scene.state && false == Scene.isTweening, 300), "lobby slide did not end");
	}

	static void Shop(SACSVShop.E_TAB tab)
	{
		UI<SAUILobbyMenu>().OnClickShop();
		Idle();
		switch (tab)
		{
			case SACSVShop.E_TAB.Piece: UI<SAUILobbyShop>().OnClickTabPiece(); break;
			case SACSVShop.E_TAB.Box: UI<SAUILobbyShop>().OnClickTabBox(); break;
			case SACSVShop.E_TAB.Gold: UI<SAUILobbyShop>().OnClickTabGold(); break;
			case SACSVShop.E_TAB.Cash: UI<SAUILobbyShop>().OnClickTabCash(); break;
		}
		Game.Run(() => false, 5);
	}

	// A tile of the shop's list (not the confirm popup's preview of it).
	static SAUILobbyShopItem Tile(int id)
	{
		SAUILobbyShopConfirm confirm = UI<SAUILobbyShopConfirm>();
		return UnityEngine.Object.FindObjectsOfType<SAUILobbyShopItem>().Single(t => t.csv.id.value == id && t != confirm.uiShopItem && t != confirm.uiPieceItem);
	}

	static SAUILobbyShopPieceItem PieceTile(int slot)
	{
		SAUILobbyShopConfirm confirm = UI<SAUILobbyShopConfirm>();
		return UnityEngine.Object.FindObjectsOfType<SAUILobbyShopPieceItem>().Single(t => t.slot == slot && t != confirm.uiPieceItem);
	}

	// The box screen as the player goes through it: a touch on "next" until it closes.
	static void ClickThroughBox()
	{
		SAUIOpenBox box = UI<SAUIOpenBox>();
		Assert.True(box.isShow, "box screen not shown");
		for (int i = 0; i < 60 && box.isShow; ++i)
		{
			// A reward to choose (a daily box's pieces): the first one offered is taken.
			foreach (SAUIOpenBoxSelect select in new SAUIOpenBoxSelect[] { UI<SAUIOpenBoxSelect>(), UI<SAUIOpenBoxSelectDaily>() })
			{
				if (select.isShow)
				{
					UnityEngine.Object.FindObjectsOfType<SAUIOpenBoxItem>().First(c => c.tmCache.parent == select.uiGrid.transform).OnClickSelect();
					select.OnClickSelect();
					Assert.False(select.isShow);
				}
			}
			box.OnClickNext();
			Game.Wait(() => false == box.isShow, 0.4);
		}
		Assert.False(box.isShow, "box screen did not close");
	}

	static int CharPieces()
	{
		return GSingleton<SACSVManager>.Inst.character.hashList.Keys.Sum(id => User.GetCharPieceAmount(id));
	}

	static int WeaponPieces()
	{
		return GSingleton<SACSVManager>.Inst.weapon.hashList.Keys.Sum(id => User.GetWeaponPieceAmount(id));
	}

	// A box bought for cash opens at once on the box screen and its contents are credited; gold
	// bought for cash is credited; each price is taken from the balance.
	[Fact]
	public void ShopGoodsTakeThePriceAndCreditTheGoods()
	{
		ServerLobby();
		Shop(SACSVShop.E_TAB.Box);
		int cash = User.cash, gold = User.gold, pieces = CharPieces() + WeaponPieces();

		Tile(301).OnClickBuy();
		Assert.True(UI<SAUILobbyShopConfirm>().isShow);
		UI<SAUILobbyShopConfirm>().OnClickBuyShopItem();
		Assert.Equal(cash - 30, User.cash);
		Assert.True(Game.Wait(() => UI<SAUIOpenBox>().unfinished), "box contents did not come");
		ClickThroughBox();
		Assert.True(User.gold > gold, "box gold not credited");
		Assert.True(CharPieces() + WeaponPieces() > pieces, "box pieces not credited");

		UI<SAUILobbyShop>().OnClickTabGold();
		gold = User.gold;
		cash = User.cash;	// with any cash the box held
		Tile(401).OnClickBuy();
		UI<SAUILobbyShopConfirm>().OnClickBuyShopItem();
		Assert.Equal(cash - 10, User.cash);
		Assert.True(Game.Wait(() => gold + 1000 == User.gold), "gold not credited: " + (User.gold - gold));
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);
	}

	// With too little cash the purchase is refused with the lack-of-cash message (nothing taken,
	// no box screen), whose "yes" leads to the cash tab; a tile above the player's arena grade is locked.
	[Fact]
	public void ShopRefusesShortBalanceAndLockedGrade()
	{
		ServerLobby();
		Shop(SACSVShop.E_TAB.Box);
		User.UpdateCash(25 - User.cash);
		Tile(301).OnClickBuy();
		UI<SAUILobbyShopConfirm>().OnClickBuyShopItem();
		Assert.Equal(25, User.cash);
		Assert.False(UI<SAUIOpenBox>().isShow);
		Assert.True(UI<SAUIMessageBox>().isShow);
		UI<SAUIMessageBox>().OnClickYes();
		Assert.Equal(SACSVShop.E_TAB.Cash, UI<SAUILobbyShop>().tab);
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);

		UI<SAUILobbyShop>().OnClickTabBox();
		Game.Run(() => false, 5);
		Assert.False(Tile(302).buyEnable);
		Tile(302).OnClickBuy();
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);
	}

	// The daily piece slots: the free one credits its pieces, the ad one opens the ad's box,
	// the gold one takes its price; each slot is then marked bought and a second touch does nothing.
	[Fact]
	public void DailyPieceSlotsFreeAdAndGold()
	{
		ServerLobby();
		Shop(SACSVShop.E_TAB.Piece);
		int chars = CharPieces(), gold = User.gold;

		SAUILobbyShopPieceItem free = PieceTile(0);
		Assert.Equal(SAUILobbyShopPieceItem.E_BUY_TYPE.Free, free.buyType);
		free.OnClickBuy();
		UI<SAUILobbyShopConfirm>().OnClickBuyPieceItem();
		Assert.True(Game.Wait(() => free.data.buyComplete), "free pieces not bought");
		Assert.Equal(chars + (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_CHAR_AMOUNT), CharPieces());
		Assert.Equal(gold, User.gold);
		Assert.True(Game.Wait(() => UI<SAUILobbyShopConfirm>().goComplete.activeSelf), "piece count did not finish");
		UI<SAUILobbyShopConfirm>().OnClickClose();
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);
		free.OnClickBuy();
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);

		SAUILobbyShopPieceItem ad = PieceTile(1);
		Assert.Equal(SAUILobbyShopPieceItem.E_BUY_TYPE.Ads, ad.buyType);
		ad.OnClickBuy();
		UI<SAUILobbyShopConfirm>().OnClickBuyPieceItem();
		Assert.True(Game.Wait(() => UI<SAUIOpenBox>().unfinished), "ad box not opened");
		gold = User.gold;
		ClickThroughBox();
		Assert.True(User.gold > gold);
		Assert.True(ad.data.buyComplete);
		Assert.False(UI<SAUILobbyShopConfirm>().isShow, "ad slot's confirm left open");

		SAUILobbyShopPieceItem paid = PieceTile(2);
		Assert.Equal(SAUILobbyShopPieceItem.E_BUY_TYPE.Price, paid.buyType);
		int weapons = WeaponPieces();
		gold = User.gold;
		paid.OnClickBuy();
		UI<SAUILobbyShopConfirm>().OnClickBuyPieceItem();
		Assert.Equal(gold - paid.price, User.gold);
		Assert.True(Game.Wait(() => paid.data.buyComplete), "gold pieces not bought");
		Assert.True(WeaponPieces() > weapons);

		// On a month's last day, just past the reset hour (GMT+9), the countdown runs to the next
		// month's first day.
		GDateTime.ServerTime = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(2027, 1, 31, 0, 0, 10), TimeZoneInfo.Local);
		Game.Run(() => false, 45);
		Assert.Equal(Localization.Get("TEXT_SHOP_CATEGORY_PIECE_DESC") + SAConfig.TimeToString(86340), UI<SAUILobbyShop>().uiLabelTime.text);
	}

	// With the licence check refusing, the in-app goods stay greyed and a touch opens nothing;
	// no cash is granted.
	[Fact]
	public void InAppGoodsGreyedAndNothingGranted()
	{
		ServerLobby();
		Shop(SACSVShop.E_TAB.Cash);
		Assert.False(GLVLCheckManager.Inst.isEnabled);
		int cash = User.cash;
		SAUILobbyShopItem tile = Tile(501);
		Assert.Equal(1f, tile.uiSpriteBG.grayscale);
		tile.OnClickBuy();
		Assert.False(UI<SAUILobbyShopConfirm>().isShow);
		Game.Run(() => false, 30);
		Assert.Equal(cash, User.cash);
	}

	// A box slot as the player goes through it: its info (cost to open now from CRITERIA_MIN and
	// CASH_PER_MIN), "open" starts its timer, an ad takes AD_BOX_OPEN_DEC_TIME off (here all of it),
	// and the finished box opens on the box screen, its contents credited and the slot emptied.
	[Fact]
	public void BoxSlotTimerAdAndOpen()
	{
		ServerLobby();
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Idle();
		SAUIRewardBoxItem slot = UI<SAUIModeSelectTeam>().GetItem(0);
		SACSVConfig config = GSingleton<SACSVManager>.Inst.config;
		int seconds = GSingleton<SACSVManager>.Inst.boxInfo.GetData(User.GetBoxData(0).boxGrade).openTime.value * 60;
		Assert.False(User.GetBoxData(0).isOpen);

		slot.OnClickSelect();
		SAUIBoxInfo info = UI<SAUIBoxInfo>();
		Assert.True(info.isShow);
		Assert.Equal(Mathf.CeilToInt(seconds / 60f / config.GetData(SACSVConfig.E_TYPE.CRITERIA_MIN) * config.GetData(SACSVConfig.E_TYPE.CASH_PER_MIN)).ToString(), info.uiLabelOpenCash.text);
		info.OnClickOpen();
		string notice = (string)Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("NOTIFICATION_BOX"))["id"];
		Assert.False(info.isShow);
		Assert.True(User.GetBoxData(0).isOpen);
		Assert.InRange(User.GetBoxData(0).leftTime, seconds - 5, seconds);
		Assert.Equal(SAUIRewardBoxItem.E_BOX_TYPE.Opening, slot.type);

		slot.OnClickSelect();
		Assert.True(info.isShow);
		info.OnClickAds();
		Assert.True(Game.Wait(() => 1 == User.adOpenBoxLimit), "ad did not cut the time");
		Assert.True(0 >= User.GetBoxData(0).leftTime);
		Assert.False(VELROBEXNotificationManager.Inst.TryGet(notice, out _), "box-done notice left after the ad");
		Assert.True(Game.Wait(() => false == info.isShow && SAUIRewardBoxItem.E_BOX_TYPE.Openable == slot.type, 5), "finished box not shown openable");

		int gold = User.gold, pieces = CharPieces() + WeaponPieces();
		slot.OnClickSelect();
		Assert.True(Game.Wait(() => UI<SAUIOpenBox>().unfinished), "box contents did not come");
		ClickThroughBox();
		Assert.True(User.gold > gold, "box gold not credited");
		Assert.True(CharPieces() + WeaponPieces() > pieces, "box pieces not credited");
		Assert.Null(User.GetBoxData(0));
		Assert.Equal(SAUIRewardBoxItem.E_BOX_TYPE.Empty, slot.type);
	}

	// Opening for cash is refused with the lack-of-cash message when the cash is short (box kept);
	// with enough it takes the price shown, opens the box and credits it.
	[Fact]
	public void BoxSlotOpenForCash()
	{
		ServerLobby();
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Idle();
		SAUIBoxInfo info = UI<SAUIBoxInfo>();
		UI<SAUIModeSelectTeam>().GetItem(0).OnClickSelect();
		int price = int.Parse(info.uiLabelOpenCash.text), cash = User.cash;

		User.UpdateCash(price - 1 - cash);
		info.OnClickOpenCash();
		Assert.True(UI<SAUIMessageBox>().isShow);
		Assert.Equal(price - 1, User.cash);
		Assert.False(UI<SAUIOpenBox>().isShow);
		UI<SAUIMessageBox>().OnClickNo();
		Assert.NotNull(User.GetBoxData(0));
		User.UpdateCash(cash - User.cash);

		int gold = User.gold;
		info.OnClickOpenCash();
		Assert.Equal(cash - price, User.cash);
		Assert.False(info.isShow);
		Assert.Null(User.GetBoxData(0));
		Assert.True(Game.Wait(() => UI<SAUIOpenBox>().unfinished), "box contents did not come");
		ClickThroughBox();
		Assert.True(User.gold > gold, "box gold not credited");
	}

	// With the star gauge full (the local player's data) the star box opens the daily box; its
	// pieces are chosen on the daily select screen and everything is credited; the star box then
	// shows the reset time and a second touch opens nothing.
	[Fact]
	public void StarBoxOpensDailyBoxWhenGaugeFull()
	{
		Game.Lobby();
		Idle();
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Idle();
		SAUIStarBox star = UI<SAUIStarBox>();
		Assert.True(star.isShow);
		Assert.False(User.dailyBox.isRewarded);
		Assert.True(User.dailyBox.progress >= (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE));
		int gold = User.gold, cash = User.cash, chars = CharPieces();

		star.OnClickSelect();
		Assert.True(UI<SAUIOpenBox>().isShow);
		Assert.True(Game.Wait(() => UI<SAUIOpenBox>().unfinished), "daily box contents did not come");
		ClickThroughBox();
		Assert.Equal(gold + 12345, User.gold);
		Assert.Equal(cash + 67, User.cash);
		Assert.True(CharPieces() > chars, "chosen pieces not credited");
		Assert.True(User.dailyBox.isRewarded);
		Assert.False(star.goProgress.activeSelf);

		star.OnClickSelect();
		Assert.False(UI<SAUIOpenBox>().isShow);
	}

	// With the gauge short (a new server account) the star box only says so.
	[Fact]
	public void StarBoxRefusedWhenGaugeShort()
	{
		ServerLobby();
		UI<SAUILobbyMenu>().OnClickModeSelect();
		Idle();
		Assert.True(User.dailyBox.progress < (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE));
		UI<SAUIStarBox>().OnClickSelect();
		Assert.False(UI<SAUIOpenBox>().isShow);
		Assert.Equal(Localization.Get("TEXT_STARBOX_NOT_ENOUGH_LIKE_POINT"), UI<SAUIToastMessage>().uiLabelMessage.text);
		Assert.False(User.dailyBox.isRewarded);
	}
}
