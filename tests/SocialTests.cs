// Friends, rank, daily quests, management, chat, profile views.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SocialTests
{
	static SAFriendManager Friends { get { return GSingletonMono<SAFriendManager>.Inst; } }
	static SAUserManager User { get { return GSingletonMono<SAUserManager>.Inst; } }
	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }
	static int Config(SACSVConfig.E_TYPE e) { return (int)GSingleton<SACSVManager>.Inst.config.GetData(e); }

	/// <summary>The lobby as a guest of the server stand-in: the login screen's server choice on Dev (its host mapped to the stand-in).</summary>
	static string ServerLobby()
	{
		int port = Game.Server();
		Game.Start("SceneIntro");
		SAConfig.DEV = true;
		SAConfig.TUTORIAL_MODE = false;
		SAConfig.PATCH_VERSION_URL = string.Empty;
		Assert.True(Game.Wait(() => null != Game.Find<SAUISceneLogin>() && SAUISceneLogin.E_STATE.LoginInput == Game.Find<SAUISceneLogin>().state));
		Game.Find<SAUISceneLogin>().serverURL = SAUISceneLogin.E_SERVER_URL.Dev;
		Game.Find<SAUISceneLogin>().OnClickLoginGuest();
		Assert.True(Game.Wait(() => null != Game.Find<SAUISceneLogin>() && SAUISceneLogin.E_STATE.LoginTouch == Game.Find<SAUISceneLogin>().state), "no touch to start");
		Game.Find<SAUISceneLogin>().OnClickLoginTouch();
		bool ok = Game.Wait(() => "SceneLobby" == SceneManager.GetActiveScene().name && null != Game.Find<SASceneLobby>() && GSingletonMono<SAWebSocketManager>.Inst.connected);
		Assert.True(ok, "server lobby not reached");
		Game.Run(() => false, 10);
		return "http://127.0.0.1:" + port + "/";
	}

	static SAUILobbyMenu Menu()
	{
		Assert.True(Game.Wait(() => false == UI<SAUISceneLobby>().isTweening, 10));
		return UI<SAUILobbyMenu>();
	}

	static SAUIFriendItem Row(UIGrid grid, string uid)
	{
		foreach (SAUIFriendItem item in grid.GetComponentsInChildren<SAUIFriendItem>())
		{
			if (item.isShow && uid == item.uid && null != item.data) return item;
		}
		return null;
	}

	/// <summary>A friend screen tab's label: its name and its list's count (the account may have friends of other tests).</summary>
	static string Tab(string key, int count, SACSVConfig.E_TYPE max)
	{
		return Localization.Get(key) + string.Format(Localization.Get("TEXT_FRIEND_NUMBER"), count, Config(max));
	}

	static SAUIFriendItem Search(string nick)
	{
		UI<SAUIFriend>().uiInputSearch.value = nick;
		UI<SAUIFriend>().OnClickSearch();
		SAUIFriendItem found = null;
		Assert.True(Game.Wait(() => null != (found = UI<SAUIFriendSearch>().tmItem.GetComponentInChildren<SAUIFriendItem>()) && found.visible && null != found.data && nick == found.data.nickName));
		return found;
	}

	// A player found by nickname is asked; once they accept the game hears it on the web
	// socket and lists them; deleting counts toward the day's limit.
	[Fact]
	public void FriendRequestAcceptedThenDeleted()
	{
		string server = ServerLobby();
		using (Peer bob = new Peer(server, "Bob" + Environment.TickCount % 100000))
		{
			Menu().OnClickFriend();
			Assert.True(Game.Wait(() => UI<SAUIFriend>().isShow));
			// a name nobody has shows the "nobody" text
			UI<SAUIFriend>().uiInputSearch.value = "Nobody";
			UI<SAUIFriend>().OnClickSearch();
			Assert.True(Game.Wait(() => UI<SAUIFriendSearch>().uiLocalizeNobody.gameObject.activeSelf && Localization.Get("TEXT_FRIEND_SEARCH_NOBODY") == UI<SAUIFriendSearch>().uiLocalizeNobody.GetComponent<UILabel>().text));
			UI<SAUIFriendSearch>().uiInputNick.value = string.Empty;
			UI<SAUIFriendSearch>().OnClickSearch();
			Assert.True(Game.Wait(() => UI<SAUIFriendSearch>().uiLocalizeNobody.gameObject.activeSelf), "an empty search found someone");

			Search(bob.Nick).OnClickRequest();
			Assert.True(Game.Wait(() => Friends.listRequest.Contains(bob.Uid)));
			Assert.False(UI<SAUIFriendSearch>().isShow);
			UI<SAUIFriend>().OnClickRequest();
			Assert.True(Game.Wait(() => null != Row(UI<SAUIFriend>().uiGridRequest, bob.Uid)));

			// the acceptance takes the row off the sent tab shown, and recounts it
			Assert.Null(bob.Call("FriendAllow", new JObject { ["TargetUid"] = SAWeb.UID })["Err"]);
			Assert.True(Game.Wait(() => Friends.listFriend.Contains(bob.Uid) && false == Friends.listRequest.Contains(bob.Uid)));
			Assert.Null(Row(UI<SAUIFriend>().uiGridRequest, bob.Uid));
			Assert.Equal(Tab("TEXT_FRIEND_SEND", Friends.listRequest.Count, SACSVConfig.E_TYPE.FRIEND_SEND_MAX), UI<SAUIFriend>().uiLabelTabRequest.text);

			UI<SAUIFriend>().OnClickList();
			SAUIFriendItem row = null;
			Assert.True(Game.Wait(() => null != (row = Row(UI<SAUIFriend>().uiGridList, bob.Uid))));
			row.OnClickDelete();
			UI<SAUIMessageBox>().OnClickYes();
			Assert.True(Game.Wait(() => 1 == Friends.deleteCount));
			Assert.DoesNotContain(bob.Uid, Friends.listFriend);
			Assert.Empty((JArray)bob.Call("FriendList", new JObject())["Friends"]);
		}
	}

	// A received request can be refused or accepted; at the day's delete limit the delete
	// never reaches the server; a blocked player is listed until unblocked.
	[Fact]
	public void IncomingRequestsDeleteLimitAndBlock()
	{
		string server = ServerLobby();
		using (Peer bob = new Peer(server, "Rob" + Environment.TickCount % 100000))
		using (Peer carol = new Peer(server, "Cat" + Environment.TickCount % 100000))
		{
			bob.Connect();
			Menu().OnClickFriend();
			Assert.True(Game.Wait(() => UI<SAUIFriend>().isShow));
			UI<SAUIFriend>().OnClickResponse();

			bob.Call("FriendRequest", new JObject { ["TargetUid"] = SAWeb.UID });
			SAUIFriendItem row = null;
			Assert.True(Game.Wait(() => null != (row = Row(UI<SAUIFriend>().uiGridResponse, bob.Uid))));
			Assert.Equal(Tab("TEXT_FRIEND_RECV", Friends.listResponse.Count, SACSVConfig.E_TYPE.FRIEND_RECV_MAX), UI<SAUIFriend>().uiLabelTabResponse.text);
			bob.Call("FriendRequestRemove", new JObject { ["TargetUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => false == Friends.listResponse.Contains(bob.Uid) && null == Row(UI<SAUIFriend>().uiGridResponse, bob.Uid)), "a cancelled request stayed");
			bob.Call("FriendRequest", new JObject { ["TargetUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => null != (row = Row(UI<SAUIFriend>().uiGridResponse, bob.Uid))));
			row.OnClickRefuse();
			Assert.True(Game.Wait(() => false == Friends.listResponse.Contains(bob.Uid)));
			Assert.Empty((JArray)bob.Call("FriendList", new JObject())["ReqList"]);
			Assert.True(Game.Wait(() => 1 == bob.Count("FriendDeleteNotify")), "the asker was not told of the refusal");

			// asked again while the screen is hidden: shown again, the tab counts the rows it lists
			UI<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
			Assert.True(Game.Wait(() => false == UI<SAUIFriend>().isShow));
			bob.Call("FriendRequest", new JObject { ["TargetUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => Friends.listResponse.Contains(bob.Uid)));
			Menu().OnClickFriend();
			Assert.True(Game.Wait(() => UI<SAUIFriend>().isShow && null != (row = Row(UI<SAUIFriend>().uiGridResponse, bob.Uid))));
			Assert.Equal(Tab("TEXT_FRIEND_RECV", Friends.listResponse.Count, SACSVConfig.E_TYPE.FRIEND_RECV_MAX), UI<SAUIFriend>().uiLabelTabResponse.text);
			row.OnClickAgree();
			Assert.True(Game.Wait(() => Friends.listFriend.Contains(bob.Uid)));
			Assert.Contains(SAWeb.UID, (JArray)bob.Call("FriendList", new JObject())["Friends"]);

			Friends.deleteCount = Config(SACSVConfig.E_TYPE.FRIEND_DEL_MAX_DAILY);
			UI<SAUIFriend>().OnClickList();
			Assert.True(Game.Wait(() => null != (row = Row(UI<SAUIFriend>().uiGridList, bob.Uid))));
			row.OnClickDelete();
			Assert.False(UI<SAUIMessageBox>().isShow);
			Game.Wait(() => false, 1);
			Assert.Contains(bob.Uid, Friends.listFriend);
			Assert.Contains(SAWeb.UID, (JArray)bob.Call("FriendList", new JObject())["Friends"]);
			// deleted by the friend: the friend tab shown loses the row, and is recounted
			bob.Call("FriendDelete", new JObject { ["TargetUid"] = SAWeb.UID });
			Assert.True(Game.Wait(() => false == Friends.listFriend.Contains(bob.Uid) && null == Row(UI<SAUIFriend>().uiGridList, bob.Uid)));
			Assert.Equal(Tab("TEXT_FRIEND_LIST", Friends.listFriend.Count, SACSVConfig.E_TYPE.FRIEND_MAX), UI<SAUIFriend>().uiLabelTabFriend.text);

			Search(carol.Nick).OnClickBlock();
			Assert.True(Game.Wait(() => Friends.listBlock.Contains(carol.Uid)));
			UI<SAUIFriend>().OnClickBlock();
			Assert.True(Game.Wait(() => null != (row = Row(UI<SAUIFriend>().uiGridBlock, carol.Uid))));
			row.OnClickBlockRelease();
			Assert.True(Game.Wait(() => false == Friends.listBlock.Contains(carol.Uid)));
		}
	}

	// The rank popup asks for both lists; the top list is ranked by win points (ties by
	// the lower previous points) and the friend list holds the player. The friend list asked for
	// again from its own answer is answered again, and the wait popup goes.
	[Fact]
	public void RankListsFillOnShow()
	{
		Game.Lobby();
		Menu().OnClickRankSelect();
		SAUILobbyRank rank = UI<SAUILobbyRank>();
		Assert.True(Game.Wait(() => rank.isShow && 0 < rank.uiGridFriend.GetComponentsInChildren<SAUILobbyRankFriendItem>().Length));
		List<SARankManager.S_Data> top = GSingletonMono<SARankManager>.Inst.listRank;
		Assert.Equal(9, rank.uiGridTop100.GetComponentsInChildren<SAUILobbyRankItem>().Length);
		foreach (SARankManager.S_Data d in top)
			Assert.Equal(10 - d.currWinPoint, d.rank);
		SARankManager.S_Data me = GSingletonMono<SARankManager>.Inst.listFriend.Find(d => d.uid == SAWeb.UID);
		Assert.Equal(1, me.rank);
		Assert.Equal(User.nickName, me.nickName);
		// Rows put away stop asking for their player's data (a lost server's UserSummary came on from the login scene).
		SAUILobbyRankFriendItem[] rows = rank.uiGridFriend.GetComponentsInChildren<SAUILobbyRankFriendItem>();
		rank.OnClickClose();
		Assert.All(rows, r => Assert.False(r.IsInvoking("_OnInvokeRequest")));

		int answers = 0;
		GSingletonMono<SARankManager>.Inst.RequestFriendRank(list => GSingletonMono<SARankManager>.Inst.RequestFriendRank(again => ++answers));
		Assert.True(Game.Wait(() => 1 == answers && false == UI<SAUIWait>().isShow, 5), "friend rank asked again never answered");
	}

	// Progress counts only the quest's own target and stops at its count; the reward is
	// claimed once; "one more" by ad brings a new quest.
	[Fact]
	public void QuestProgressRewardAndMoreByAd()
	{
		Game.Lobby();
		SAQuestManager quest = GSingletonMono<SAQuestManager>.Inst;
		quest.Change(2, 0);	// kill 5, 150 gold
		quest.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, 3);
		Assert.Equal(0, quest.progress);
		quest.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Kill, 0, 3);
		quest.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Kill, 0, 3);
		Assert.Equal(5, quest.progress);
		Game.Run(() => quest.enableReward, 5);
		Assert.True(quest.enableReward);

		Menu().OnClickQuest();
		SAUIQuest ui = UI<SAUIQuest>();
		Assert.True(ui.isShow && ui.goButtonGet.activeSelf);
		User.UpdateGold(-1000);	// below the purse's cap
		int gold = User.gold;
		ui.OnClickGetReward();
		Assert.True(Game.Wait(() => 1 == quest.recv));
		Assert.True(Game.Wait(() => gold + 150 == User.gold, 10));
		Assert.Equal(1, quest.recvCount);
		Assert.False(ui.goButtonGet.activeSelf);

		ui.OnClickMore();
		UI<SAUIMessageBox>().OnClickYes();
		Assert.True(Game.Wait(() => 0 == quest.recv && 0 == quest.progress));
		Assert.NotEqual(0, quest.id);
	}

	// On the server the change goes ADBegin -> rewarded ad -> ADEnd, and once the server has
	// counted the quest to its target (match results as Photon's web hook "GameUpdate" brings them, a
	// box opened) the claim is paid from the server's answer.
	[Fact]
	public void QuestChangeByAdAndClaimOnServer()
	{
		string server = ServerLobby();
		SAQuestManager quest = GSingletonMono<SAQuestManager>.Inst;
		Menu().OnClickQuest();
		SAUIQuest ui = UI<SAUIQuest>();
		Assert.True(quest.enableChange);
		ui.OnClickQuestChange();
		UI<SAUIMessageBox>().OnClickYes();
		Assert.True(Game.Wait(() => false == quest.enableChange));
		Assert.Equal(0, SAWeb.REQ_AD_INDEX);

		using (HttpClient http = new HttpClient())
		{
			for (int i = 0; i < quest.targetCount; ++i)
				http.PostAsync(server + "GameUpdate", new StringContent(new JObject { ["UserId"] = SAWeb.UID, ["Victory"] = 0, ["Rank"] = 2, ["Gold"] = 0, ["Kill"] = 5, ["BoxCrash"] = 3 }.ToString())).Wait();
			if (SACSVQuest.E_TARGET_TYPE.OpenBox == quest.csv.targetType.value)
				http.PostAsync(server + "BoxOpenImmediately", new StringContent(new JObject { ["Uid"] = SAWeb.UID, ["SessionKey"] = SAWeb.SESSION_KEY, ["Slot"] = 0 }.ToString())).Wait();
		}
		Assert.True(Game.Wait(() => quest.progress >= quest.targetCount, 10), "quest not counted to its target");

		int gold = User.gold;
		int reward = GSingleton<SACSVManager>.Inst.quest.GetData(quest.id).rewardAmount.value;
		bool isGold = NetBase.E_ITEM.Gold == quest.csv.rewardType.value;
		ui.OnClickGetReward();
		Assert.True(Game.Wait(() => 1 == quest.recv));
		if (isGold) Assert.True(Game.Wait(() => gold + reward == User.gold, 10));
	}

	// Selecting an owned character keeps it; a level-up takes the row's pieces and gold and
	// is refused when pieces are short or at max level.
	[Fact]
	public void ManagementSelectAndLevelUp()
	{
		Game.Lobby();
		Menu().OnClickCharacter();
		SAUIManagementList list = UI<SAUIManagementList>();
		Assert.True(Game.Wait(() => list.isShow));
		int id = User.charID;
		list.selectID = id;

		SAUIManagementInfo info = UI<SAUIManagementInfo>();
		UI<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.CharLevelUp;
		Assert.True(Game.Wait(() => info.isShow));
		int level = User.GetCharLevel(id);
		SACSVCharacterLevel.S_Data row = GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, level);
		User.SetCharPiece(id, row.pieceAmount.value - 1);
		info.id = id;
		Assert.Equal(SAUIManagementInfo.E_BUTTON_STATE.PieceLack, info.buttonState);
		info.OnClickCharLevelUp();
		Assert.Equal(level, User.GetCharLevel(id));

		User.SetCharPiece(id, row.pieceAmount.value + 3);
		User.UpdateGold(row.goldCost.value);
		int gold = User.gold;
		info.id = id;
		Assert.Equal(SAUIManagementInfo.E_BUTTON_STATE.Enable, info.buttonState);
		info.OnClickCharLevelUp();
		Assert.Equal(level + 1, User.GetCharLevel(id));
		Assert.Equal(3, User.GetCharPieceAmount(id));
		Assert.Equal(gold - row.goldCost.value, User.gold);
		// the level-up effect plays, in place of the lobby scene's main camera
		Assert.True(UI<SAUILevelUpFX>().isShow);
		Assert.Null(Camera.main);

		int max = GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(id);
		User.SetCharLevelUp(id, max);
		User.SetCharPiece(id, 9999);
		info.id = id;
		Assert.Equal(SAUIManagementInfo.E_BUTTON_STATE.MaxLevel, info.buttonState);
		info.OnClickCharLevelUp();
		Assert.Equal(max, User.GetCharLevel(id));
		Assert.Equal(9999, User.GetCharPieceAmount(id));
	}

	// A lobby message loses its markup and bad words before the other player gets it; a
	// repeated message mutes the sender; a channel typed in the channel popup moves the talk (zero
	// or a negative one is refused); a touch on another player's chat line starts a whisper to them
	// (not on one's own line).
	[Fact]
	public void ChatFilteredRelayedMutedAndChannel()
	{
		string server = ServerLobby();
		using (Peer bob = new Peer(server, "Eve" + Environment.TickCount % 100000))
		{
			bob.Connect();
			Assert.True(Game.Wait(() => null != bob.Body("SocketLogin")));
			SAUILobbyChat chat = UI<SAUILobbyChat>();
			chat.ChatUnlock();

			chat.uiInput.value = "[ff0000]you fool[-]";
			chat.OnSubmitNormal();
			Assert.True(Game.Wait(() => null != bob.Body("ChannelMsgRecv")));
			Assert.Equal("you ****", (string)bob.Body("ChannelMsgRecv")["Msg"]);

			for (int i = 0; i < SAConfig.CHAT_SAME_CONV_COUNT + 1; ++i)
			{
				chat.uiInput.value = 3 > i ? "again" : "last";
				chat.OnSubmitNormal();
			}
			Game.Wait(() => false, 1);
			Assert.Equal(SAConfig.CHAT_SAME_CONV_COUNT, bob.Count("ChannelMsgRecv") - 1);
			Assert.DoesNotContain(bob.All("ChannelMsgRecv"), b => "last" == (string)b["Msg"]);
			chat.ChatUnlock();

			chat.OnClickChannelChange();
			SAUIChatChangeChannel change = UI<SAUIChatChangeChannel>();
			Assert.True(change.isShow);
			foreach (string refused in new[] { "-1", "0" })
			{
				change.uiInputChannel.value = refused;
				change.OnClickChangeChannel();
				Assert.True(change.isShow);
				Assert.Equal("1", change.uiInputChannel.value);
			}
			change.uiInputChannel.value = "7";
			change.OnClickChangeChannel();
			Assert.True(Game.Wait(() => 7 == GSingletonMono<SAWebSocketManager>.Inst.channelIndex));
			bob.Send("ChannelMove", new JObject { ["Idx"] = 7 });
			Game.Wait(() => false, 0.5);
			chat.uiInput.value = "on seven";
			chat.OnSubmitNormal();
			Assert.True(Game.Wait(() => bob.All("ChannelMsgRecv").Exists(b => "on seven" == (string)b["Msg"])));

			bob.Send("SendMessage", new JObject { ["Nick"] = bob.Nick, ["Msg"] = "hello back" });
			Assert.True(Game.Wait(() => string.Join("\n", chat.uiTextList.paragraphs).Contains("hello back")));

			TouchLine(chat, "on seven");
			Assert.False(chat.uiInputWhisper.gameObject.activeSelf);
			TouchLine(chat, "hello back");
			Assert.True(chat.uiInputWhisper.gameObject.activeSelf);
			Assert.Equal(bob.Nick, chat.uiLabelWhisperNick.text);
			chat.uiInputWhisper.value = "psst";
			chat.OnSubmitWhisper();
			Assert.True(Game.Wait(() => bob.All("ChannelMsgRecv").Exists(b => "psst" == (string)b["Msg"] && 3 == (int)b["Type"])));
		}
	}

	// A touch on the chat line that shows text, as NGUI hands it to the chat label's link handler.
	static void TouchLine(SAUILobbyChat chat, string text)
	{
		UILabel label = chat.uiLinkLabelOnClick.uiLabel;
		int line = new List<string>(chat.uiTextList.paragraphs).FindIndex(p => p.Contains(text));
		UICamera.lastWorldPosition = label.transform.TransformPoint(new Vector3(0f, label.localCorners[1].y - (line + 0.5f) * label.fontSize, 0f));
		chat.uiLinkLabelOnClick.SendMessage("OnClick");
	}

	// Profile, arena grade and event views show the player's data; the level-up badge
	// counts again only when its flag is raised.
	[Fact]
	public void ProfileArenaGradeEventAndBadges()
	{
		Game.Lobby();
		Menu();
		UI<SAUILobbyState>().OnClickUserInfo();
		SAUIUserInfo info = UI<SAUIUserInfo>();
		Assert.True(info.isShow);
		Assert.Equal(User.nickName, info.uiLabelNickName.text);
		Assert.Equal("Lv." + GSingleton<SACSVManager>.Inst.userLevel.GetLevel(User.exp), info.uiLabelLevel.text);
		info.OnClickClose();

		UI<SAUILobbyState>().OnClickArenaGrade();
		Assert.True(Game.Wait(() => UI<SAUILobbyArenaGrade>().isShow));
		// its cards show their names
		SAUICardItem[] cards = UI<SAUILobbyArenaGrade>().uiGrid.GetComponentsInChildren<SAUICardItem>();
		Assert.NotEmpty(cards);
		Assert.All(cards, c => Assert.NotEmpty(c.uiLocalizeName.GetComponent<UILabel>().text));
		Assert.Equal(GSingleton<SACSVManager>.Inst.arenaGrade.hashList.Count, UI<SAUILobbyArenaGrade>().uiGrid.GetComponentsInChildren<SAUILobbyArenaGradeItem>(true).Length);

		NetBase.Event ev = new NetBase.Event();
		ev.Group = (int)SACSVEvent.E_GROUP.BattleSchool;
		ev.Value = 2;
		ev.Begin = DateTime.Now.AddHours(-1).ToString("yyyy/MM/dd HH:mm:ss");
		ev.End = DateTime.Now.AddHours(1).ToString("yyyy/MM/dd HH:mm:ss");
		GSingletonMono<SAEventManager>.Inst.SetEvent(new List<NetBase.Event> { ev });
		Assert.True(GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.BattleSchool));
		SAUIEventProgress progress = UI<SAUIModeSelectSurvival>().tmEvent.GetComponentInChildren<SAUIEventProgress>(true);
		Assert.NotNull(progress);
		Assert.True(progress.isShow, "event progress hidden");
		Game.Run(() => false, 40);
		Assert.InRange(progress.uiProgressBar.value, 0.45f, 0.55f);

		int id = User.charID;
		User.SetCharPiece(id, 0);
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Char;
		int before = GSingletonMono<SAItemCountManager>.Inst.levelUpCharCount;
		User.SetCharPiece(id, 9999);
		Assert.Equal(before, GSingletonMono<SAItemCountManager>.Inst.levelUpCharCount);
		GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Char;
		Assert.Equal(before + 1, GSingletonMono<SAItemCountManager>.Inst.levelUpCharCount);

	}

	// A pending abort reward is replayed once in the box popup, the currencies and pieces
	// taken back first so the popup's credit leaves the totals as they were.
	[Fact]
	public void AbortRewardReplayedOnce()
	{
		Game.Lobby();
		int id = User.charID;
		NetBase.BoxRewards reward = new NetBase.BoxRewards();
		reward.Grade = 1;
		reward.Gold = 40;
		reward.Chars = new NetBase.SelectReward { Id = new int[] { id }, Cnt = new int[] { 5 }, Recv = 0 };
		User.abortReward = reward;
		int gold = User.gold;
		int pieces = User.GetCharPieceAmount(id);
		SceneManager.LoadScene("SceneLobby");
		Assert.True(Game.Wait(() => null != Game.Find<SASceneLobby>() && UI<SAUIOpenBox>().isShow, 5));
		Assert.Null(User.abortReward);
		Assert.Equal(gold - 40, User.gold);
		Assert.Equal(pieces - 5, User.GetCharPieceAmount(id));
	}
}
