// Stand-in for the game's web API server: answers each NetBase action (src/NetBase) from small in-memory accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SAServer
{
	public class Inven { public int Lv; public int Cnt; }
	public class BoxInven { public int Arena; public int Grade; public int IsUse; public string Tm; }
	public class SelectReward { public int[] Id; public int[] Cnt; public int Recv; }
	public class BoxRewards
	{
		public int Grade; public int Type; public int Gold; public int Cash;
		public SelectReward Chars = new SelectReward(); public SelectReward Costumes = new SelectReward(); public SelectReward Weapons = new SelectReward();
	}
	public class Item { public int Type; public int Id; public int Amount; }
	public class Mail { public int Id; public Item Item; public string Tm; }
	public class Rewards
	{
		public int Gold; public int Cash;
		public Dictionary<string, Item> Chars = new Dictionary<string, Item>();
		public Dictionary<string, Item> Weapons = new Dictionary<string, Item>();
		public Dictionary<string, Item> Costumes = new Dictionary<string, Item>();
	}
	public class ReqFriend { public string Uid; public string Nick; public string Tm; }
	public class DailyQuest { public int Id; public int SId; public int Cnt; public int C; public int Recv; public int RecvCnt; }
	public class S_Attend { public int Cycle; public int Cnt; public DateTime Tm; }
	public class Event { public int Group; public string Begin; public string End; public float Value; public string Url; }

	/// <summary>One account, serialized as the game's NetBase.UserData (plus the server's own fields, not sent).</summary>
	public class Account
	{
		public string Nick = string.Empty;
		public long Exp = 1;
		public long Gold;
		public long Cash;
		public List<int> BattleRecord = new List<int> { 0, 0, 0 };
		public int WP;
		public int BoxGroup = 1;
		public int BoxTurn;
		public Dictionary<string, Inven> IChar = new Dictionary<string, Inven>();
		public Dictionary<string, Inven> ICostume = new Dictionary<string, Inven>();
		public Dictionary<string, Inven> IWeapon = new Dictionary<string, Inven>();
		public string DayBoxTm;
		public int DayBoxCnt;
		public List<BoxInven> Boxs = new List<BoxInven>();
		public string TmAcc;
		public string TmCreate;
		public int FDel;
		public Dictionary<int, List<int>> Goods = new Dictionary<int, List<int>>();
		public BoxRewards AbortReward;
		public int BlackOutRewardLimit;
		public int TeamBattleRewardLimit;
		public float AverageRank;
		public List<int> TutorialStep = new List<int>();
		public DailyQuest DailyQuest = new DailyQuest();
		public S_Attend attend = new S_Attend();
		public List<Event> Event = new List<Event>();
		public int MaxWP;
		public int ADLimit;
		public Dictionary<int, List<int>> PackageBuy = new Dictionary<int, List<int>>();

		[JsonIgnore] public string Uid;
		[JsonIgnore] public string UserId;
		[JsonIgnore] public string SessionKey;
		[JsonIgnore] public Dictionary<string, Mail> Mails = new Dictionary<string, Mail>();
		[JsonIgnore] public int MailSeq;
		[JsonIgnore] public List<string> Friends = new List<string>();
		[JsonIgnore] public Dictionary<string, string> Sent = new Dictionary<string, string>();		// uid -> time
		[JsonIgnore] public Dictionary<string, string> Received = new Dictionary<string, string>();	// uid -> time
		[JsonIgnore] public List<string> BlockList = new List<string>();
		[JsonIgnore] public DateTime Day;
		[JsonIgnore] public bool DailyResetPending;
		[JsonIgnore] public bool Attended;		// attended on this (server) day
		[JsonIgnore] public bool QuestChanged;		// daily quest progress not yet told by a heartbeat
		[JsonIgnore] public Dictionary<string, int[]> Ads = new Dictionary<string, int[]>();
		[JsonIgnore] public object GameReward;		// match result credited by GameUpdate, told by the next heartbeat (event 1)
	}

	public class Game
	{
		public const string TIME_FORMAT = "yyyy/MM/dd HH:mm:ss";
		public const int BOX_SLOTS = 4;
		public const int QUEST_PLAY = 3, QUEST_RANK = 10, QUEST_OPEN_BOX = 12;	// SACSVQuest.E_TARGET_TYPE.InGamePlay, Rank, OpenBox
		// GameUpdate's count for each SACSVQuest.E_TARGET_TYPE (index): Kill, DestroyItemBox, LikeInput, DestroyAntenna, DestroyDefence, UseRocket, GetWeaponItem
		static readonly string[] QUEST_COUNTS = { null, null, null, null, "Kill", "BoxCrash", "Like", "AntennaCrash", "TurretCrash", "CannonRide", null, "SupplyGain" };
		public const int ITEM_GOLD = 1, ITEM_CASH = 2, ITEM_CHAR = 3, ITEM_COSTUME = 4, ITEM_WEAPON = 5, ITEM_BOX = 6, ITEM_PACKAGE = 7;
		static readonly string[] ITEM_NAMES = { "Gold", "Cash", "Char", "Costume", "Weapon", "Box", "Package" };

		readonly Tables m_Tables;
		readonly object m_Lock = new object();
		readonly Dictionary<string, Account> m_ByUid = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> m_ByUserId = new Dictionary<string, Account>();
		readonly Dictionary<string, Tuple<string, DateTime>> m_LinkCodes = new Dictionary<string, Tuple<string, DateTime>>();
		readonly Random m_Random = new Random(20180719);
		int m_UidSeq = 1000;

		public Game(Tables tables)
		{
			m_Tables = tables;
		}

		public static string Now { get { return DateTime.Now.ToString(TIME_FORMAT); } }

		public Account FindSession(string uid, string sessionKey)
		{
			lock(m_Lock)
			{
				Account a;
				if(null != uid && m_ByUid.TryGetValue(uid, out a) && a.SessionKey == sessionKey)
					return a;
				return null;
			}
		}

		public Account FindUid(string uid)
		{
			lock(m_Lock)
			{
				Account a;
				return null != uid && m_ByUid.TryGetValue(uid, out a) ? a : null;
			}
		}

		/// <summary>One web action: the body is the request JSON, AES-encrypted as base64 text (plain JSON is taken too); the answer is encrypted the same way.</summary>
		public string Web(string action, string body)
		{
			object ack;
			try
			{
				string json = body.TrimStart().StartsWith("{") ? body : Crypt.DecryptText(body, Program.WebKey);
				JObject req = JObject.Parse(json);
				lock(m_Lock)
					ack = Dispatch(action, req);
				Program.Log("web {0} uid={1} -> {2}", action, (string)req["Uid"], ack is JObject j && null != j["Err"] ? (string)j["Err"] : "ok");
			}
			catch(Exception e)
			{
				Program.Log("web {0}: {1}", action, e.Message);
				ack = Err("bad_request");
			}
			return Crypt.EncryptText(JsonConvert.SerializeObject(ack), Program.WebKey);
		}

		/// <summary>
		/// Photon's web hook "GameUpdate": one player's match result (UserId, Victory = win 0 / lose 1 /
		/// draw 2, Gold, Kill, Like, ...) credited to the account; the reward waits for the next heartbeat.
		/// A Blackout result (SAUIPlayResultBattleSchool) names the player's Rank (a team result sends 0):
		/// the gold of that rank's SACSVBlackoutReward row (no more than the game counted; times a running
		/// BattleSchool event's value), within the day's BLACKOUT_GOLD_REWARD_LIMIT; rank 1 wins, no point
		/// or box. The counts it carries move the daily quest on.
		/// </summary>
		public string GameUpdate(string body)
		{
			try
			{
				JObject req = JObject.Parse(body);
				lock(m_Lock)
				{
					Account me = FindUid((string)req["UserId"]);
					if(null == me)
						return JsonConvert.SerializeObject(new { ResultCode = 1, Message = "unknown_user" });

					int victory = (int?)req["Victory"] ?? 2;
					int gold = Math.Max(0, (int?)req["Gold"] ?? 0);
					int rank = (int?)req["Rank"] ?? 0;
					bool blackout = 0 < rank;
					if(blackout)
					{
						Event ev = _Events().Find(e => 201 == e.Group);	// SACSVEvent.E_GROUP.BattleSchool
						gold = Math.Min(gold, Tables.Int(m_Tables.Find("SACSVBlackoutReward", "id", rank.ToString()), "gold")) * (null != ev ? Math.Max(1, (int)ev.Value) : 1);
						gold = Math.Max(0, Math.Min(gold, (int)m_Tables.Config("BLACKOUT_GOLD_REWARD_LIMIT", 1000f) - me.BlackOutRewardLimit));
						me.BlackOutRewardLimit += gold;
						victory = 1 == rank ? 0 : 1;
					}
					int winPoint = blackout ? 0 : (0 == victory ? 30 : (1 == victory ? -30 : 0));
					int point = ((int?)req["Like"] ?? 0) + ((int?)req["Kill"] ?? 0) * (int)m_Tables.Config("DAILY_BOX_KILL_GAUGE", 0f);
					float rate = 0 == victory ? m_Tables.Config("DAILY_BOX_WIN_GAUGE_PERCENT", 1f) : (1 == victory ? m_Tables.Config("DAILY_BOX_LOSE_GAUGE_PERCENT", 1f) : 1f);
					int dailyBox = blackout ? 0 : (int)(point * rate + 0.5f);
					int slot = -1;
					BoxInven box = null;
					if(0 == victory && false == blackout)
					{
						slot = me.Boxs.FindIndex(b => 0 == b.Arena);
						if(0 <= slot)
							me.Boxs[slot] = box = new BoxInven { Arena = Math.Max(1, me.BoxGroup), Grade = 1, IsUse = 0, Tm = Now };
					}
					me.WP = Math.Max(0, me.WP + winPoint);
					me.MaxWP = Math.Max(me.MaxWP, me.WP);
					me.Gold += gold;
					me.DayBoxCnt += dailyBox;
					if(0 <= victory && victory < me.BattleRecord.Count)
						me.BattleRecord[victory]++;
					me.GameReward = new { Box = box, Slot = slot, WinPoint = winPoint, DailyBoxCnt = dailyBox, Gold = gold };

					// daily quest: a play of this mode (SACSVQuest.E_TARGET_MODE TeamBattle 1 / BattleSchool 2), a rank within the quest's first count, and the counts the result carries
					int mode = blackout ? 2 : 1;
					_Quest(me, QUEST_PLAY, 1, mode);
					if(blackout && rank <= Tables.Int(m_Tables.Find("SACSVQuest", "id", me.DailyQuest.Id.ToString()), "target_count1"))
						_Quest(me, QUEST_RANK, 1, mode);
					for(int t = 0; t < QUEST_COUNTS.Length; ++t)
					{
						if(null != QUEST_COUNTS[t])
							_Quest(me, t, (int?)req[QUEST_COUNTS[t]] ?? 0, mode);
					}
					Program.Log("GameUpdate uid={0} rank={1} victory={2} wp={3} gold={4} quest={5}/{6}", me.Uid, rank, victory, me.WP, gold, me.DailyQuest.Id, me.DailyQuest.Cnt);
					return JsonConvert.SerializeObject(new { ResultCode = 0, Message = "ok" });
				}
			}
			catch(Exception e)
			{
				Program.Log("GameUpdate: {0}", e.Message);
				return JsonConvert.SerializeObject(new { ResultCode = 1, Message = "bad_request" });
			}
		}

		static JObject Err(string err)
		{
			return new JObject { ["Err"] = err };
		}

		static JObject Ok(object o = null)
		{
			JObject j = null == o ? new JObject() : JObject.FromObject(o);
			j["Date"] = DateTime.Now.ToString(TIME_FORMAT) + " (GMT+0900)";
			return j;
		}

		object Dispatch(string action, JObject req)
		{
			string uid = (string)req["Uid"];
			string userId = (string)req["UserId"];

			switch(action)
			{
				case "ClientLogin":
					{
						Account a;
						if(string.IsNullOrEmpty(userId) || false == m_ByUserId.TryGetValue(userId, out a))
							return Ok(new { Uid = string.Empty, SessionKey = string.Empty });
						a.SessionKey = Guid.NewGuid().ToString("N");
						a.TmAcc = Now;
						return Ok(new { a.Uid, a.SessionKey });
					}
				case "CreateAccount":
					{
						if(string.IsNullOrEmpty(userId))
							return Err("invalid_userid");
						Account a;
						if(false == m_ByUserId.TryGetValue(userId, out a))
							a = Create(userId, (string)req["Nick"]);
						a.SessionKey = Guid.NewGuid().ToString("N");
						return Ok(new { a.SessionKey, a.Uid });
					}
			}

			// A device link is made from the login screen, before this device has a session: it
			// goes by the device's user id.
			if("AccountLink" == action)
			{
				string code = (string)req["Code"];
				Tuple<string, DateTime> link;
				if(null == code || false == m_LinkCodes.TryGetValue(code, out link) || link.Item2 < DateTime.Now)
					return Err("invalid_code");
				Account target = FindUid(link.Item1);
				if(null == target || string.IsNullOrEmpty(userId))
					return Err("invalid_code");
				m_LinkCodes.Remove(code);
				// This device's id now signs in to the linked account.
				m_ByUserId[userId] = target;
				return Ok();
			}

			Account me = FindSession(uid, (string)req["SessionKey"]);
			if(null == me)
				return Err("invalid_session");
			_DailyCheck(me);
			foreach(string idx in me.Mails.Where(kv => _Parse(kv.Value.Tm) <= DateTime.Now).Select(kv => kv.Key).ToList())
				me.Mails.Remove(idx);	// an expired mail is gone

			switch(action)
			{
				case "AccountData":
					me.TmAcc = Now;
					me.Event = _Events();
					Program.Log("AccountData uid={0} exp {1} events [{2}] abort reward {3}", me.Uid, me.Exp, string.Join(",", me.Event.Select(e => e.Group + ":" + e.Value)), null == me.AbortReward ? "none" : "grade " + me.AbortReward.Grade + " type " + me.AbortReward.Type);
					return Ok(new { me.Uid, Account = me, IpAddr = Program.WsHost });

				case "NickUpdate":
					{
						string nick = ((string)req["Nick"] ?? string.Empty).Trim();
						if(string.IsNullOrEmpty(nick))
							return Err("invalid_nickname");
						if(m_ByUid.Values.Any(o => o != me && string.Equals(o.Nick, nick, StringComparison.OrdinalIgnoreCase)))
							return Err("duplicate_nickname");
						me.Nick = nick;
						return Ok(new { Nick = nick });
					}

				case "CharLevelUp": return _LevelUp(me, me.IChar, "SACSVCharacterLevel", (int)req["Id"]);
				case "WeaponLevelUp": return _LevelUp(me, me.IWeapon, "SACSVWeaponLevel", (int)req["Id"]);
				case "CostumeLevelUp": return _LevelUp(me, me.ICostume, "SACSVCostumeLevel", (int)req["Id"]);

				case "BoxAdd":
					{
						int slot = me.Boxs.FindIndex(b => 0 == b.Arena);
						if(0 > slot)
							return Err("box_full");
						me.Boxs[slot] = new BoxInven { Arena = Math.Max(1, me.BoxGroup), Grade = 1 + m_Random.Next(3), IsUse = 0, Tm = Now };
						return Ok(new { box = me.Boxs[slot], Slot = slot });
					}
				case "BoxUse":
					{
						BoxInven box = _Box(me, (int)req["Slot"]);
						if(null == box)
							return Err("invalid_slot");
						if(0 == box.IsUse)
						{
							box.IsUse = 1;
							box.Tm = DateTime.Now.AddMinutes(_OpenMinutes(box.Grade)).ToString(TIME_FORMAT);
						}
						return Ok();
					}
				case "BoxOpen":
					{
						int slot = (int)req["Slot"];
						BoxInven box = _Box(me, slot);
						if(null == box || 0 == box.IsUse)
							return Err("invalid_slot");
						if(_Parse(box.Tm) > DateTime.Now.AddSeconds(5))
							return Err("box_not_ready");
						BoxRewards rewards = _OpenBox(me, box.Grade, 0, box.Arena);
						me.Boxs[slot] = new BoxInven { Tm = Now };
						return Ok(new { Rewards = rewards });
					}
				case "BoxOpenImmediately":
					{
						int slot = (int)req["Slot"];
						BoxInven box = _Box(me, slot);
						if(null == box)
							return Err("invalid_slot");
						double left = 0 == box.IsUse ? _OpenMinutes(box.Grade) * 60.0 : Math.Max(0, (_Parse(box.Tm) - DateTime.Now).TotalSeconds);
						int cost = (int)Math.Ceiling(left / 60.0 / m_Tables.Config("CRITERIA_MIN", 10f) * m_Tables.Config("CASH_PER_MIN", 6f));
						if(me.Cash < cost)
							return Err("lack_cash");
						me.Cash -= cost;
						BoxRewards rewards = _OpenBox(me, box.Grade, 0, box.Arena);
						me.Boxs[slot] = new BoxInven { Tm = Now };
						return Ok(new { Cash = me.Cash, Rewards = rewards });
					}
				case "DailyBoxOpen":
					{
						// DayBoxTm is when it was last opened (the client reads it so): once a day, with the gauge full
						if(_Parse(me.DayBoxTm).Date == DateTime.Now.Date)
							return Err("daily_box_not_ready");
						if(me.DayBoxCnt < (int)m_Tables.Config("DAILY_BOX_OPEN_GAUGE", 100f))
							return Err("lack_gauge");
						BoxRewards rewards = _OpenBox(me, (int)m_Tables.Config("DAILY_BOX_GRADE", 1f), 1);
						me.DayBoxCnt = 0;
						me.DayBoxTm = Now;
						return Ok(new { Rewards = rewards });
					}
				case "RewardSelect":
				case "DailyBoxRewardSelect":
					{
						// The choice the box last opened left open (AbortReward, Recv -1), credited once with the
						// amount offered: one of the ids offered, or in a daily box one whose pieces are owned (the
						// game offers those too). Recv then tells the choice as SASceneLobby reads it (daily: the id,
						// else its index); the box is done when no choice is left.
						BoxRewards r = me.AbortReward;
						int type = (int)req["Type"], id = (int)req["Id"];
						SelectReward sel = null == r ? null : ITEM_CHAR == type ? r.Chars : ITEM_WEAPON == type ? r.Weapons : ITEM_COSTUME == type ? r.Costumes : null;
						if(null == sel || null == sel.Id || -1 != sel.Recv)
							return Err("no_reward_select");
						int index = Array.IndexOf(sel.Id, id);
						Inven have;
						bool daily = 1 == r.Type;
						if(0 > index && false == (daily && ITEM_COSTUME != type && _Inven(me, type).TryGetValue(id.ToString(), out have) && 0 < have.Cnt))
							return Err("invalid_select");
						_Grant(me, type, id, sel.Cnt[daily ? 0 : index], null);
						sel.Recv = daily ? id : index;
						Program.Log("reward select uid={0} type {1} id {2} x{3}; left open: {4}", me.Uid, type, id, sel.Cnt[daily ? 0 : index], new SelectReward[] { r.Chars, r.Weapons, r.Costumes }.Count(o => null != o.Id && -1 == o.Recv));
						if(false == new SelectReward[] { r.Chars, r.Weapons, r.Costumes }.Any(o => null != o.Id && -1 == o.Recv))
							me.AbortReward = null;
						return Ok();
					}

				case "MailList":
					return Ok(new { Mails = me.Mails });
				case "MailItemGain":
					{
						string idx = (string)req["Idx"];
						Mail mail;
						if(null == idx || false == me.Mails.TryGetValue(idx, out mail))
							return Err("invalid_mail");
						me.Mails.Remove(idx);
						return Ok(new { Rewards = _GrantMail(me, new Mail[] { mail }) });
					}
				case "MailItemGainAll":
					{
						List<string> del = me.Mails.Where(kv => ITEM_BOX != kv.Value.Item.Type).Select(kv => kv.Key).ToList();
						List<Mail> mails = new List<Mail>();
						foreach(string idx in del)
						{
							mails.Add(me.Mails[idx]);
							me.Mails.Remove(idx);
						}
						return Ok(new { DeleteIdx = del, Rewards = _GrantMail(me, mails) });
					}

				case "FriendList":
					return Ok(new
					{
						Friends = me.Friends,
						ReqList = me.Sent.Select(kv => _ReqFriend(kv.Key, kv.Value)).ToList(),
						AckList = me.Received.Select(kv => _ReqFriend(kv.Key, kv.Value)).ToList(),
						BlockList = me.BlockList,
					});
				case "FriendRequest":
					{
						Account target = FindUid((string)req["TargetUid"]);
						if(null == target || target == me)
							return Err("not_found_user");
						if(me.Friends.Contains(target.Uid))
							return Err("already_friend");
						if(target.BlockList.Contains(me.Uid))
							return Err("blocked");
						if(me.Sent.Count >= (int)m_Tables.Config("FRIEND_SEND_MAX", 30f))
							return Err("friend_send_max");
						string tm = Now;
						me.Sent[target.Uid] = tm;
						target.Received[me.Uid] = tm;
						Program.Relay.Notify(target.Uid, "FriendRequestNotify", new { FriendUid = me.Uid, me.Nick, Tm = tm });
						return Ok(new { TargetUid = target.Uid, target.Nick, Tm = tm });
					}
				case "FriendAllow":
					{
						Account target = FindUid((string)req["TargetUid"]);
						if(null == target || false == me.Received.ContainsKey(target.Uid))
							return Err("not_found_request");
						if(me.Friends.Count >= (int)m_Tables.Config("FRIEND_MAX", 50f))
							return Err("friend_max");
						me.Received.Remove(target.Uid);
						target.Sent.Remove(me.Uid);
						if(false == me.Friends.Contains(target.Uid)) me.Friends.Add(target.Uid);
						if(false == target.Friends.Contains(me.Uid)) target.Friends.Add(me.Uid);
						Program.Relay.Notify(target.Uid, "FriendAllowNotify", new { FriendUid = me.Uid });
						return Ok(new { TargetUid = target.Uid, target.Nick });
					}
				case "FriendReject":
					{
						string t = (string)req["TargetUid"];
						me.Received.Remove(t ?? string.Empty);
						Account target = FindUid(t);
						// The asker is told as a friend deleted is: the game's handler takes the uid out of its sent list too.
						if(null != target && target.Sent.Remove(me.Uid))
							Program.Relay.Notify(target.Uid, "FriendDeleteNotify", new { FriendUid = me.Uid });
						return Ok();
					}
				case "FriendRequestRemove":
					{
						string t = (string)req["TargetUid"];
						me.Sent.Remove(t ?? string.Empty);
						Account target = FindUid(t);
						// The one asked is told as for a refusal (FriendDeleteNotify takes the uid out of the received list).
						if(null != target && target.Received.Remove(me.Uid))
							Program.Relay.Notify(target.Uid, "FriendDeleteNotify", new { FriendUid = me.Uid });
						return Ok();
					}
				case "FriendDelete":
					{
						string t = (string)req["TargetUid"];
						if(false == me.Friends.Contains(t))
							return Err("not_friend");
						if(me.FDel >= (int)m_Tables.Config("FRIEND_DEL_MAX_DAILY", 20f))
							return Err("friend_delete_max");
						++me.FDel;
						_Unfriend(me, t);
						return Ok();
					}
				case "FriendBlock":
					{
						string t = (string)req["TargetUid"];
						if(null == FindUid(t))
							return Err("not_found_user");
						if(false == me.BlockList.Contains(t)) me.BlockList.Add(t);
						_Unfriend(me, t);
						me.Received.Remove(t);
						me.Sent.Remove(t);
						return Ok();
					}
				case "FriendBlockRemove":
					me.BlockList.Remove((string)req["TargetUid"]);
					return Ok();
				case "UserSummary":
					{
						Account target = FindUid((string)req["TargetUid"]);
						if(null == target)
							return Err("not_found_user");
						return Ok(new { Summary = _Summary(target), FBId = string.Empty });
					}
				case "UserSearch":
					{
						string nick = (string)req["TargetNick"];
						// An account with no nickname yet is not found by an empty search.
						Account target = string.IsNullOrEmpty(nick) ? null : m_ByUid.Values.FirstOrDefault(o => string.Equals(o.Nick, nick, StringComparison.OrdinalIgnoreCase));
						if(null == target)
							return Err("not_found_user");
						return Ok(new { Summary = _Summary(target) });
					}

				case "AccountLinkCode":
					{
						string code;
						do { code = m_Random.Next(100000, 1000000).ToString(); } while(m_LinkCodes.ContainsKey(code));
						m_LinkCodes[code] = Tuple.Create(me.Uid, DateTime.Now.AddSeconds(m_Tables.Config("LINK_DEVICE_CODE_EXPIRE_TIME", 300f)));
						return Ok(new { Code = code });
					}

				case "ShopBuyGoods": return _Buy(me, (int)req["Id"]);
				case "AOSInAppValid":
					return Err("invalid_purchase");	// no store here: a purchase never validates
				case "InAppPayload":
					return Ok(new { Payload = Guid.NewGuid().ToString("N") });

				case "TutorialStep":
					{
						int step = (int)req["TutorialStep"];
						if(false == me.TutorialStep.Contains(step))
							me.TutorialStep.Add(step);
						return Ok(new { Box = (BoxInven)null, Slot = -1 });
					}

				case "WPTopRanking":
					{
						List<Account> sorted = m_ByUid.Values.OrderByDescending(o => o.WP).ThenBy(o => o.Uid).Take(100).ToList();
						object[] list = sorted.Select((o, i) => (object)new { Rank = i + 1, Score = o.WP, o.Uid, o.Nick, Lv = _Level(o.Exp) }).ToArray();
						return Ok(new { PreList = new object[0], List = list });
					}

				case "ADBegin":
					{
						string id = Guid.NewGuid().ToString("N");
						me.Ads[id] = new int[] { (int)req["Group"], (int)req["Index"] };
						return Ok(new { ADIndex = Crypt.EncryptText(id, Program.WebKey) });
					}
				case "ADEnd": return _ADEnd(me, (string)req["ADIndex"]);

				case "HeartBeat2":
					{
						List<int> events = new List<int>();
						object dailyReset = null;
						if(me.DailyResetPending)
						{
							me.DailyResetPending = false;
							events.Add(2);
							dailyReset = new { Goods = me.Goods, DailyQuest = me.DailyQuest };
						}
						if(me.QuestChanged)
						{
							me.QuestChanged = false;
							events.Add(3);
						}
						object reward = me.GameReward;
						if(null != reward)
						{
							me.GameReward = null;
							events.Add(1);
						}
						List<Event> now = _Events();
						if(JsonConvert.SerializeObject(now) != JsonConvert.SerializeObject(me.Event))
						{
							me.Event = now;
							events.Add(4);
						}
						return Ok(new { Event = events.ToArray(), DailyReset = dailyReset, Reward = reward, DailyQuest = me.DailyQuest, NewEvent = me.Event });
					}

				case "Attend":
					{
						if(me.Attended)
							return Err("already_attend");
						int cycle = Math.Max(1, me.attend.Cycle);
						int count = me.attend.Cnt + 1;
						if(28 < count)
						{
							count = 1;
							++cycle;
							if(null == m_Tables.Find("SACSVAttend", "cycle", cycle.ToString(), "count", "1"))
								cycle = 1;
						}
						me.attend = new S_Attend { Cycle = cycle, Cnt = count, Tm = DateTime.Now };
						me.Attended = true;
						BoxRewards rewards = new BoxRewards();
						Dictionary<string, string> row = m_Tables.Find("SACSVAttend", "cycle", cycle.ToString(), "count", count.ToString());
						if(null != row)
						{
							int type = Tables.Enum(row, "reward_type", new string[] { "Gold", "Cash", "Character", "Costume", "Weapon", "Box" }, 1);
							int value = Tables.Int(row, "reward_value");
							int amount = Tables.Int(row, "reward_amount");
							if(ITEM_BOX == type)
								rewards = _OpenBox(me, Math.Max(1, value), 0);
							else
								_Grant(me, type, value, amount, null);
						}
						return Ok(new { AttendCycle = cycle, AttendCount = count, AbortReward = rewards });
					}

				case "QuestComplete":
					{
						DailyQuest q = me.DailyQuest;
						if(0 != q.Recv)
							return Err("already_received");
						Rewards reward = new Rewards();
						Dictionary<string, string> row = m_Tables.Find("SACSVQuest", "id", q.Id.ToString());
						if(null == row || q.Cnt < _QuestTarget(row))
							return Err("quest_not_complete");
						_Grant(me, Tables.Enum(row, "reward_type", ITEM_NAMES, 1), Tables.Int(row, "reward_value"), Tables.Int(row, "reward_amount"), reward);
						q.Recv = 1;
						++q.RecvCnt;
						return Ok(new { Reward = reward });
					}
			}

			return Err("unknown_action");
		}

		//---------------------------------------------------------------------

		Account Create(string userId, string nick)
		{
			Account a = new Account();
			a.Uid = (++m_UidSeq).ToString();
			a.UserId = userId;
			a.Nick = string.IsNullOrEmpty(nick) ? string.Empty : nick;
			a.Gold = 1000;
			a.Cash = 100;
			a.TmCreate = a.TmAcc = Now;
			a.DayBoxTm = DateTime.Now.AddDays(-2).ToString(TIME_FORMAT);	// when the daily box was last opened: not yet
			for(int i = 0; i < BOX_SLOTS; ++i)
				a.Boxs.Add(new BoxInven { Tm = Now });
			a.Boxs[0] = new BoxInven { Arena = 1, Grade = 1, IsUse = 0, Tm = Now };

			List<int> chars = m_Tables.Ids("SACSVCharacter");
			List<int> weapons = m_Tables.Ids("SACSVWeapon");
			a.IChar[(0 < chars.Count ? chars[0] : 1).ToString()] = new Inven { Lv = 1, Cnt = 0 };
			a.IWeapon[(0 < weapons.Count ? weapons[0] : 1001).ToString()] = new Inven { Lv = 1, Cnt = 0 };

			a.Day = DateTime.Now.Date;
			_NewDay(a);
			a.DailyResetPending = false;

			_AddMail(a, ITEM_GOLD, 0, 500);
			_AddMail(a, ITEM_BOX, 1, 1);

			m_ByUid[a.Uid] = a;
			m_ByUserId[userId] = a;
			Program.Log("account {0} created for {1}", a.Uid, userId);
			return a;
		}

		/// <summary>The day turns over for every account now (the console's "newday").</summary>
		public void NewDay()
		{
			lock(m_Lock)
			{
				foreach(Account a in m_ByUid.Values)
				{
					a.Day = DateTime.Now.Date;
					_NewDay(a);
				}
			}
			Program.Log("new day for {0} accounts", m_ByUid.Count);
		}

		/// <summary>The console's "mail <uid> <type> <id> <amount> <minutes>": a mail to the account (type as NetBase.E_ITEM) that expires in those minutes, with the mail notify.</summary>
		public void SendMail(string line)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			lock(m_Lock)
			{
				Account a = 6 == w.Length ? FindUid(w[1]) : null;
				if(null == a || false == int.TryParse(w[2], out int type) || false == int.TryParse(w[3], out int id) || false == int.TryParse(w[4], out int amount) || false == double.TryParse(w[5], out double minutes))
				{
					Program.Log("? {0} (mail <uid> <type> <id> <amount> <minutes>)", line);
					return;
				}
				_AddMail(a, type, id, amount, minutes);
				Program.Log("mail {0} to uid={1}: type {2} id {3} x{4} until {5}", a.MailSeq, a.Uid, type, id, amount, a.Mails[a.MailSeq.ToString()].Tm);
			}
		}

		/// <summary>Daily quest progress of the given target type (SACSVQuest.E_TARGET_TYPE), up to its target count, until its reward is taken; from a match (mode given) only when the quest's target_mode is none or that mode.</summary>
		void _Quest(Account a, int targetType, int amount, int mode = 0)
		{
			DailyQuest q = a.DailyQuest;
			Dictionary<string, string> row = m_Tables.Find("SACSVQuest", "id", q.Id.ToString());
			if(null == row || 0 != q.Recv || targetType != Tables.Int(row, "target_type") || 0 >= amount)
				return;
			int targetMode = Tables.Int(row, "target_mode");
			if(0 != mode && 0 != targetMode && mode != targetMode)
				return;
			int target = _QuestTarget(row);
			if(q.Cnt >= target)
				return;
			q.Cnt = Math.Min(target, q.Cnt + amount);
			a.QuestChanged = true;
		}

		/// <summary>The count a quest must reach (SAQuestManager.targetCount): a Rank quest's second count, any other's first.</summary>
		static int _QuestTarget(Dictionary<string, string> row)
		{
			return Tables.Int(row, QUEST_RANK == Tables.Int(row, "target_type") ? "target_count2" : "target_count1");
		}

		void _DailyCheck(Account a)
		{
			if(a.Day >= DateTime.Now.Date)
				return;
			a.Day = DateTime.Now.Date;
			_NewDay(a);
		}

		void _NewDay(Account a)
		{
			a.FDel = 0;
			a.Attended = false;
			a.ADLimit = 0;
			a.BlackOutRewardLimit = 0;
			a.TeamBattleRewardLimit = 0;
			a.DailyResetPending = true;

			List<int> chars = m_Tables.Ids("SACSVCharacter");
			List<int> weapons = m_Tables.Ids("SACSVWeapon");
			a.Goods = new Dictionary<int, List<int>>();
			a.Goods[0] = new List<int> { ITEM_CHAR, _Pick(chars, 1), 0 };
			a.Goods[1] = new List<int> { ITEM_BOX, 1, 0 };
			a.Goods[2] = new List<int> { ITEM_WEAPON, _Pick(weapons, 1001), 0 };

			int recvCnt = a.DailyQuest.RecvCnt;
			a.DailyQuest = _NewQuest();
			a.DailyQuest.RecvCnt = 0;
		}

		/// <summary>A quest drawn from SACSVQuest, other than the one given (an ad's change gives another).</summary>
		DailyQuest _NewQuest(int not = 0)
		{
			List<Dictionary<string, string>> rows = m_Tables.Rows("SACSVQuest").Where(row => Tables.Int(row, "id") != not).ToList();
			if(0 == rows.Count)
				return new DailyQuest { Id = 1, SId = 0 };
			Dictionary<string, string> row = rows[m_Random.Next(rows.Count)];
			int targets = 0;
			for(int i = 1; i <= 8; ++i)
			{
				if(row.ContainsKey("target_count" + i) && 0 < Tables.Int(row, "target_count" + i))
					targets = i;
			}
			return new DailyQuest { Id = Tables.Int(row, "id"), SId = 0 < targets ? m_Random.Next(targets) : 0 };
		}

		int _Pick(List<int> list, int def)
		{
			return 0 == list.Count ? def : list[m_Random.Next(list.Count)];
		}

		public void _AddMail(Account a, int type, int id, int amount, double minutes = 7 * 24 * 60)
		{
			string idx = (++a.MailSeq).ToString();
			Mail mail = new Mail { Id = 1, Item = new Item { Type = type, Id = id, Amount = amount }, Tm = DateTime.Now.AddMinutes(minutes).ToString(TIME_FORMAT) };
			a.Mails[idx] = mail;
			Program.Relay.Notify(a.Uid, "MailNotify", new { MailIdx = idx, Mail = mail });
		}

		static DateTime _Parse(string tm)
		{
			DateTime dt;
			if(DateTime.TryParseExact(tm ?? string.Empty, TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
				return dt;
			return DateTime.MinValue;
		}

		static BoxInven _Box(Account a, int slot)
		{
			if(0 > slot || a.Boxs.Count <= slot || 0 == a.Boxs[slot].Arena)
				return null;
			return a.Boxs[slot];
		}

		int _OpenMinutes(int grade)
		{
			Dictionary<string, string> row = m_Tables.Find("SACSVBoxInfo", "grade", grade.ToString());
			return null != row ? Tables.Int(row, "open_time") : 10 * Math.Max(1, grade);
		}

		static Dictionary<string, Inven> _Inven(Account a, int type)
		{
			switch(type)
			{
				case ITEM_CHAR: return a.IChar;
				case ITEM_COSTUME: return a.ICostume;
				case ITEM_WEAPON: return a.IWeapon;
			}
			return null;
		}

		/// <summary>Credits one item; a Rewards (QuestComplete/shape of NetBase.Rewards) records it when given.</summary>
		void _Grant(Account a, int type, int id, int amount, Rewards record)
		{
			switch(type)
			{
				case ITEM_GOLD:
					a.Gold += amount;
					if(null != record) record.Gold += amount;
					break;
				case ITEM_CASH:
					a.Cash += amount;
					if(null != record) record.Cash += amount;
					break;
				case ITEM_CHAR:
				case ITEM_COSTUME:
				case ITEM_WEAPON:
					{
						Dictionary<string, Inven> inv = _Inven(a, type);
						Inven item;
						if(false == inv.TryGetValue(id.ToString(), out item))
							inv[id.ToString()] = item = new Inven();
						item.Cnt += amount;
						if(null != record)
						{
							Dictionary<string, Item> dict = ITEM_CHAR == type ? record.Chars : ITEM_WEAPON == type ? record.Weapons : record.Costumes;
							dict[id.ToString()] = new Item { Type = type, Id = id, Amount = amount };
						}
					}
					break;
				case ITEM_BOX:
					{
						int slot = a.Boxs.FindIndex(b => 0 == b.Arena);
						if(0 <= slot)
							a.Boxs[slot] = new BoxInven { Arena = Math.Max(1, a.BoxGroup), Grade = Math.Max(1, id), IsUse = 0, Tm = Now };
					}
					break;
			}
		}

		/// <summary>
		/// A box's contents from SACSVBoxReward (the box's arena grade, else the account's, and its grade),
		/// credited: gold_min~gold_max gold, at cash_rate (of 10000) cash_min~cash_max cash, pieces of one
		/// weapon or one character (weapon_rate : character_rate) and at costume_rate those of a costume (one
		/// not yet owned at the new_ rate), the account level's SACSVUserLevel box_*_inc added to gold and
		/// pieces as the box info screen shows.
		/// A daily box (type 1) offers BOX_SELECT_COUNT of each kind to choose from (Recv -1): the choice is
		/// credited by DailyBoxRewardSelect, and until then the box is the account's AbortReward.
		/// </summary>
		BoxRewards _OpenBox(Account a, int grade, int type, int arena = 0)
		{
			grade = Math.Max(1, grade);
			BoxRewards r = new BoxRewards { Grade = grade, Type = type };
			_Quest(a, QUEST_OPEN_BOX, 1);
			Dictionary<string, string> row = m_Tables.Find("SACSVBoxReward", "arena_grade", (0 < arena ? arena : _ArenaGrade(a)).ToString(), "box_grade", grade.ToString());
			Dictionary<string, string> level = m_Tables.Find("SACSVUserLevel", "level", _Level(a.Exp).ToString());
			r.Gold = _Range(row, "gold") + Tables.Int(level, "box_gold_inc");
			a.Gold += r.Gold;
			if(m_Random.Next(10000) < Tables.Int(row, "cash_rate"))
				a.Cash += r.Cash = _Range(row, "cash");
			if(m_Random.Next(Math.Max(1, Tables.Int(row, "weapon_rate") + Tables.Int(row, "character_rate"))) < Tables.Int(row, "weapon_rate"))
				r.Weapons = _BoxPieces(a, ITEM_WEAPON, "SACSVWeapon", row, "weapon", Tables.Int(level, "box_weapon_inc"), 1 == type);
			else
				r.Chars = _BoxPieces(a, ITEM_CHAR, "SACSVCharacter", row, "character", Tables.Int(level, "box_char_inc"), 1 == type);
			if(m_Random.Next(10000) < Tables.Int(row, "costume_rate"))
				r.Costumes = _BoxPieces(a, ITEM_COSTUME, "SACSVCostume", row, "costume", 0, 1 == type);
			if(1 == type && (null != r.Chars.Id || null != r.Weapons.Id || null != r.Costumes.Id))
				a.AbortReward = r;
			Program.Log("box uid={0} arena {1} grade {2} type {3}: gold {4} cash {5} chars {6} weapons {7} costumes {8}", a.Uid, 0 < arena ? arena : _ArenaGrade(a), grade, type, r.Gold, r.Cash, _Text(r.Chars), _Text(r.Weapons), _Text(r.Costumes));
			return r;
		}

		static string _Text(SelectReward s)
		{
			return null == s.Id ? "-" : string.Join(",", s.Id.Select((id, i) => id + "x" + s.Cnt[i])) + " recv " + s.Recv;
		}

		/// <summary>The events running now: SACSVEvent's rows between begin and end, one a group (SAEventManager keeps one).</summary>
		List<Event> _Events()
		{
			List<Event> list = new List<Event>();
			DateTime now = DateTime.Now;
			foreach(Dictionary<string, string> row in m_Tables.Rows("SACSVEvent"))
			{
				int group = Tables.Int(row, "group");
				if(_Parse(Tables.Str(row, "begin")) < now && now < _Parse(Tables.Str(row, "end")) && false == list.Exists(e => e.Group == group))
					list.Add(new Event { Group = group, Begin = Tables.Str(row, "begin"), End = Tables.Str(row, "end"), Value = Tables.Int(row, "value"), Url = Tables.Str(row, "url") });
			}
			return list;
		}

		int _Range(Dictionary<string, string> row, string name)
		{
			int min = Tables.Int(row, name + "_min");
			return min + m_Random.Next(Math.Max(0, Tables.Int(row, name + "_max") - min) + 1);
		}

		/// <summary>One kind of a box's pieces: credited at once, or offered as a choice.</summary>
		SelectReward _BoxPieces(Account a, int type, string table, Dictionary<string, string> row, string name, int inc, bool choice)
		{
			int count = _Range(row, name) + inc;
			Dictionary<string, Inven> inv = _Inven(a, type);
			List<int> all = m_Tables.Ids(table);
			List<int> fresh = all.Where(id => false == inv.ContainsKey(id.ToString())).ToList();
			List<int> owned = all.Where(id => inv.ContainsKey(id.ToString())).ToList();
			List<int> ids = new List<int>();
			for(int i = 0, n = choice ? Math.Max(1, (int)m_Tables.Config("BOX_SELECT_COUNT", 3f)) : 1; i < n && ids.Count < all.Count; ++i)
			{
				List<int> from = (m_Random.Next(10000) < Tables.Int(row, "new_" + name + "_rate") && 0 < fresh.Count) || 0 == owned.Count ? fresh : owned;
				int id = _Pick(from, 0);
				fresh.Remove(id);
				owned.Remove(id);
				ids.Add(id);
			}
			if(0 == ids.Count || 0 >= count)
				return new SelectReward();
			if(choice)
				return new SelectReward { Id = ids.ToArray(), Cnt = ids.Select(id => count).ToArray(), Recv = -1 };
			return _Pieces(a, type, ids[0], count);
		}

		/// <summary>The account's arena grade from its win points, as SACSVArenaGrade.GetGradeLevel reads the table.</summary>
		int _ArenaGrade(Account a)
		{
			int grade = 1;
			foreach(Dictionary<string, string> row in m_Tables.Rows("SACSVArenaGrade"))
			{
				if(a.WP >= Tables.Int(row, "need_point"))
					grade = Math.Max(grade, Tables.Int(row, "arena_grade"));
			}
			return grade;
		}

		/// <summary>The account level of a total experience, as SACSVUserLevel.GetLevel reads the table: the level before the first whose total_exp is above it.</summary>
		int _Level(long exp)
		{
			if(0 == exp)
				return 1;
			int max = m_Tables.Rows("SACSVUserLevel").Select(row => Tables.Int(row, "level")).DefaultIfEmpty(1).Max();
			for(int i = 1; i <= max; ++i)
			{
				if(Tables.Int(m_Tables.Find("SACSVUserLevel", "level", i.ToString()), "total_exp") > exp)
					return i - 1;
			}
			return max;
		}

		SelectReward _Pieces(Account a, int type, int id, int count)
		{
			_Grant(a, type, id, count, null);
			return new SelectReward { Id = new int[] { id }, Cnt = new int[] { count }, Recv = 0 };
		}

		BoxRewards _GrantMail(Account a, IEnumerable<Mail> mails)
		{
			BoxRewards r = new BoxRewards();
			List<int>[] ids = { new List<int>(), new List<int>(), new List<int>() };
			List<int>[] cnts = { new List<int>(), new List<int>(), new List<int>() };
			foreach(Mail m in mails)
			{
				Item it = m.Item;
				switch(it.Type)
				{
					case ITEM_GOLD: a.Gold += it.Amount; r.Gold += it.Amount; break;
					case ITEM_CASH: a.Cash += it.Amount; r.Cash += it.Amount; break;
					case ITEM_CHAR: case ITEM_WEAPON: case ITEM_COSTUME:
						{
							int k = ITEM_CHAR == it.Type ? 0 : ITEM_WEAPON == it.Type ? 1 : 2;
							_Grant(a, it.Type, it.Id, it.Amount, null);
							ids[k].Add(it.Id);
							cnts[k].Add(it.Amount);
						}
						break;
					case ITEM_BOX:
						{
							BoxRewards box = _OpenBox(a, Math.Max(1, it.Id), 0);
							r.Grade = box.Grade;
							r.Gold += box.Gold;
							r.Cash += box.Cash;
							if(null != box.Chars.Id) { ids[0].AddRange(box.Chars.Id); cnts[0].AddRange(box.Chars.Cnt); }
							if(null != box.Weapons.Id) { ids[1].AddRange(box.Weapons.Id); cnts[1].AddRange(box.Weapons.Cnt); }
							if(null != box.Costumes.Id) { ids[2].AddRange(box.Costumes.Id); cnts[2].AddRange(box.Costumes.Cnt); }
						}
						break;
				}
			}
			if(0 < ids[0].Count) r.Chars = new SelectReward { Id = ids[0].ToArray(), Cnt = cnts[0].ToArray() };
			if(0 < ids[1].Count) r.Weapons = new SelectReward { Id = ids[1].ToArray(), Cnt = cnts[1].ToArray() };
			if(0 < ids[2].Count) r.Costumes = new SelectReward { Id = ids[2].ToArray(), Cnt = cnts[2].ToArray() };
			return r;
		}

		object _LevelUp(Account a, Dictionary<string, Inven> inv, string table, int id)
		{
			Inven item;
			if(false == inv.TryGetValue(id.ToString(), out item))
				return Err("not_have_item");
			Dictionary<string, string> row = m_Tables.Find(table, "id", id.ToString(), "level", item.Lv.ToString());
			int pieces = null != row ? Tables.Int(row, "piece_amount") : 10 * Math.Max(1, item.Lv);
			int gold = null != row ? Tables.Int(row, "gold_cost") : 100 * Math.Max(1, item.Lv);
			if(0 < item.Lv && null == m_Tables.Find(table, "id", id.ToString(), "level", (item.Lv + 1).ToString()) && 0 < m_Tables.Rows(table).Count)
				return Err("max_level");
			if(item.Cnt < pieces)
				return Err("lack_piece");
			if(a.Gold < gold)
				return Err("lack_gold");
			item.Cnt -= pieces;
			a.Gold -= gold;
			++item.Lv;
			a.Exp += Tables.Int(row, "get_user_exp");	// the account's experience, as the game adds it (SAUIManagementInfo)
			return Ok(new { Level = item.Lv, Amount = item.Cnt });
		}

		object _Buy(Account a, int id)
		{
			Dictionary<string, string> row = m_Tables.Find("SACSVShop", "id", id.ToString());
			if(null == row)
				return Err("unknown_goods");
			int priceType = Tables.Int(row, "price_type");
			int price = Tables.Int(row, "price");
			int itemType = Tables.Enum(row, "item_type", ITEM_NAMES, 1);
			int value = Tables.Int(row, "item_value");
			int amount = Math.Max(1, Tables.Int(row, "item_amount"));

			// A daily piece row (shop category 2) sells the day's goods of the slot its item_value names
			// (the client maps slot to row the same way); a slot already bought cannot be bought again.
			bool piece = 2 == Tables.Int(row, "category");
			KeyValuePair<int, List<int>> slot = piece ? a.Goods.FirstOrDefault(kv => kv.Key == value) : default(KeyValuePair<int, List<int>>);
			if(piece && (null == slot.Value || 0 != slot.Value[2]))
				return Err("already_bought");
			if(piece)
			{
				// amount and gold price as the client shows them: SHOP_PIECE_<CHAR|WEAPON>_AMOUNT pieces at _PRICE each (a free row costs nothing)
				itemType = slot.Value[0];
				value = slot.Value[1];
				string kind = ITEM_CHAR == itemType ? "CHAR" : "WEAPON";
				amount = (int)m_Tables.Config("SHOP_PIECE_" + kind + "_AMOUNT", amount);
				if(0 < price)
					price = amount * (int)m_Tables.Config("SHOP_PIECE_" + kind + "_PRICE", price);
			}
			if(101 == priceType)
				return Err("inapp_goods");
			if(1 == priceType && a.Gold < price) return Err("lack_gold");
			if(2 == priceType && a.Cash < price) return Err("lack_cash");
			if(1 == priceType) a.Gold -= price;
			if(2 == priceType) a.Cash -= price;

			BoxRewards r = new BoxRewards();
			switch(itemType)
			{
				case ITEM_BOX:
					r = _OpenBox(a, Math.Max(1, value), 0);
					break;
				case ITEM_GOLD: a.Gold += amount; r.Gold = amount; break;
				case ITEM_CASH: a.Cash += amount; r.Cash = amount; break;
				case ITEM_CHAR:
				case ITEM_WEAPON:
				case ITEM_COSTUME:
					{
						SelectReward sr = _Pieces(a, itemType, value, amount);
						if(ITEM_CHAR == itemType) r.Chars = sr; else if(ITEM_WEAPON == itemType) r.Weapons = sr; else r.Costumes = sr;
					}
					break;
			}
			if(null != slot.Value)
				slot.Value[2] = 1;
			return Ok(new { Rewards = r, Gold = a.Gold, Cash = a.Cash });
		}

		object _ADEnd(Account a, string adIndex)
		{
			int[] ad;
			if(null == adIndex || false == a.Ads.TryGetValue(adIndex, out ad))
				return Err("invalid_ad");
			a.Ads.Remove(adIndex);
			int group = ad[0], index = ad[1];
			switch(group)
			{
				case 0:	// BoxOpen: the box opens sooner
					{
						if(a.ADLimit >= (int)m_Tables.Config("AD_BOX_OPEN_LIMIT", 3f))
							return Err("ad_limit");
						BoxInven box = _Box(a, index);
						if(null == box)
							return Err("invalid_slot");
						if(0 == box.IsUse)
						{
							box.IsUse = 1;
							box.Tm = DateTime.Now.AddMinutes(_OpenMinutes(box.Grade)).ToString(TIME_FORMAT);
						}
						box.Tm = _Parse(box.Tm).AddMinutes(-m_Tables.Config("AD_BOX_OPEN_DEC_TIME", 30f)).ToString(TIME_FORMAT);
						++a.ADLimit;
						return Ok(new { Group = group, Index = index });
					}
				case 1:	// FreeBox: the shop's ad box
					{
						List<int> goods;
						if(a.Goods.TryGetValue(index, out goods) && 0 != goods[2])
							return Err("already_bought");
						if(null != goods) goods[2] = 1;
						BoxRewards r = _OpenBox(a, null != goods && ITEM_BOX == goods[0] ? Math.Max(1, goods[1]) : 1, 0);
						return Ok(new { Group = group, Index = index, AbortReward = r });
					}
				case 2:	// Quest: change it, or one more
					{
						int recvCnt = a.DailyQuest.RecvCnt;
						int c = a.DailyQuest.C;
						a.DailyQuest = _NewQuest(a.DailyQuest.Id);
						a.DailyQuest.RecvCnt = recvCnt;
						a.DailyQuest.C = 1 == index ? c : 1;
						return Ok(new { Group = group, Index = index, DailyQuest = a.DailyQuest });
					}
			}
			return Err("invalid_ad");
		}

		void _Unfriend(Account me, string uid)
		{
			me.Friends.Remove(uid);
			Account target = FindUid(uid);
			if(null != target && target.Friends.Remove(me.Uid))
				Program.Relay.Notify(target.Uid, "FriendDeleteNotify", new { FriendUid = me.Uid });
		}

		ReqFriend _ReqFriend(string uid, string tm)
		{
			Account o = FindUid(uid);
			return new ReqFriend { Uid = uid, Nick = null == o ? string.Empty : o.Nick, Tm = tm };
		}

		static object _Summary(Account a)
		{
			return new { a.Uid, a.Nick, a.WP, a.TmAcc, Exp = (int)a.Exp };
		}
	}
}
