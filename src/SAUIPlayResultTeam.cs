/*
 * Drives the team battle result screen. Show rebuilds the red and blue player rows from
 * SAPlayManager.hashPlayerInfo, picks the win, draw or lose text effect and the reward box look,
 * and on a win works out a local gold figure. The server's reward arrives through the recvData
 * setter, and the next Update applies it exactly once: box, gold, win points, win count and the
 * daily box count with its flying effect. sendData and dailyBoxPoint derive values from the local
 * player's match counters. Hiding returns the pooled text and box objects and closes the effect,
 * and _FitPosition re-anchors the bottom row on every resize.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class SAUIPlayResultTeam : GUIBase
{
	public UIGrid uiGridRed;							//	red ui grid
	public UIGrid uiGridBlue;							//	blue ui grid
	public UILabel uiLabelRestartTime;					//	ready time label
	public Transform[] tmRestartPlayer;					//	restart player name position
	public Transform[] tmRestartTeam;					//	restart team number position
	public Transform[] tmRestartReady;					//	restart ready image position;
	public Transform tmStarBox;							//	star box anchor
	public Transform tmButtonRestart;					//	restart button anchor
	public Transform tmWin;								//	win anchor
	public Transform tmLose;							// lose anchor
	public Transform tmDraw;							// draw anchor
	public GameObject goRestartButton;					//	restart button
	public UISprite uiSpriteRestartButton;				//	restart button Texture
	public Transform tmRewardBoxAnchor;					//	reward box anchor
	/// <summary>
	/// After a win exactly one of these three box visuals is active; on a draw or loss all three
	/// are hidden.
	/// </summary>
	public GameObject goRewardBoxEmpty;
	public GameObject goRewardBoxFull;
	public GameObject goRewardBoxBox;
	public GameObject goEvent;
	public Transform tmRewardBoxPos;					//	reward box position
	public UILabel uiLabelRewardBoxTime;				//	reward box delete time label
	public GameObject goWinPoint;
	public UILabel uiLabelWinPoint;
	public GameObject goRewardGold;						//	reward gold anchor
	public UILabel uiLabelRewardGold;					//	reward gold amount
	public UILabel uiLabelRewardGoldCount;				//	reward gold count amount

	/// <summary>
	/// Pooled box model spawned by Update when the reward holds a box; it goes back to the pool
	/// when the screen hides.
	/// </summary>
	private SAObjectBoxUI m_objBoxUI;					//	fx object box

	/// <summary>
	/// Row of the local user, stored by _UpdateList when a player's uid matches SAWeb.UID; Update
	/// starts the daily box effect from its goSelect.
	/// </summary>
	private SAUIPlayResultTeamItem m_uiMyItem;
	private SAUIGetItemFX m_uiGetItemFX;
	/// <summary>
	/// Pending server reward; Update applies it on the next frame and then sets it back to null, so
	/// each reward is handled once.
	/// </summary>
	private NetBase.InGameReward m_recvData;

	private List<SAUIPlayResultTeamItem> m_listItemRed = new List<SAUIPlayResultTeamItem>();
	private List<SAUIPlayResultTeamItem> m_listItemBlue = new List<SAUIPlayResultTeamItem>();
	/// <summary>
	/// Player indices on the local player's team, refilled on every Show.
	/// </summary>
	private List<int> m_listMyTeam = new List<int>();

	/// <summary>
	/// Win, draw or lose text effect; it is only created while this is null, so one effect exists
	/// per showing.
	/// </summary>
	private GameObject m_goText;

	public Dictionary<string, object> sendData
	{
		get
		{
			// Every read builds a new dictionary; when myPlayer is null the counters are read for
			// player index 0.
			int playerNumber = GSingletonMono<SAPlayManager>.Inst.myPlayer != null ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0;

			Dictionary<string, object> data = new Dictionary<string, object>();
			int killCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, playerNumber);
			int likeInputCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, playerNumber);
			data["UserId"] = SAWeb.UID;
			data["TargetUid"] = SAWeb.UID;
			data["GameId"] = GSingletonPun<GPhotonManager>.Inst.roomName;
			data["Rank"] = 0;
			// Victory holds the integer value of the E_RESULT enum.
			data["Victory"] = (int)GSingletonMono<SAPlayManager>.Inst.GetWinResuit();
			// Gold, Rank and SupplyGain are always sent as 0 from here.
			data["Gold"] = 0;
			data["BlueLike"] = GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.blue);
			data["RedPLike"] = GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.red);
			data["WeaponSkill"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseWeaponSkill, playerNumber);
			data["CharSkill"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseCharSkill, playerNumber);
			data["Kill"] = killCount;
			data["BoxCrash"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyItemBoxCount, playerNumber);
			data["Like"] = likeInputCount;
			data["AntennaCrash"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyAntennaCount, playerNumber);
			data["TurretCrash"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyDefenceCount, playerNumber);
			data["CannonRide"] = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseRocketCount, playerNumber);
			data["Rank"] = 0;
			data["SupplyGain"] = 0;
			return data;
		}
	}

	/// <summary>
	/// 일일 상자 조각 포인트 작업	
	/// </summary>
	public int dailyBoxPoint
	{
		get
		{
			int killCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, GSingletonMono<SAPlayManager>.Inst.myPlayer != null ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);
			int likeInputCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, GSingletonMono<SAPlayManager>.Inst.myPlayer != null ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);

			// Base points are likes plus kills times DAILY_BOX_KILL_GAUGE; for example 2 kills
			// with a gauge of 2 and 3 likes give 7.
			int killCountPoint = killCount * (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_KILL_GAUGE);
			int totalPoint = likeInputCount + killCountPoint;

			// A win or loss scales the sum by its config factor and rounds half up through the
			// (int) cast after adding 0.5; a draw keeps the raw sum. With a factor of 1.5, 7
			// becomes (int)(10.5 + 0.5) = 11.
			switch (GSingletonMono<SAPlayManager>.Inst.GetWinResuit())
			{
				case SAPlayManager.E_RESULT.Win:
					totalPoint = (int)(totalPoint * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_WIN_GAUGE_PERCENT) + 0.5f);
					break;
				case SAPlayManager.E_RESULT.Lose:
					totalPoint = (int)(totalPoint * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_LOSE_GAUGE_PERCENT) + 0.5f);
					break;
			}
			return totalPoint;
		}
	}

	/// <summary>
	/// Write-only; the value is stored and handled later by Update rather than right away.
	/// </summary>
	public NetBase.InGameReward recvData
	{
		set
		{
			m_recvData = value;
		}
	}

	/// <summary>
	/// event 표시 여부
	/// </summary>
	public bool activeEvent
	{
		get{ return goEvent.activeSelf; }
		set{ goEvent.SetActive(value); }
	}

	/// <summary>
	/// Places the anchors once, then again each time SAUIFitManager reports a resize.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		activeEvent = false;

		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			GSingletonPun<GPhotonManager>.Inst.emptyRoomTTL = 0;

			activeEvent = false;

			// Cleared here because _UpdateList only appends to this list, and it is called once
			// per team.
			m_listMyTeam.Clear();

			_UpdateList(PunTeams.Team.red, m_listItemRed, uiGridRed);
			_UpdateList(PunTeams.Team.blue, m_listItemBlue, uiGridBlue);

			// The box timer stays hidden until Update receives a reward with a box.
			uiLabelRestartTime.gameObject.SetActive(false);
			uiLabelRewardBoxTime.gameObject.SetActive(false);
			tmButtonRestart.gameObject.SetActive(false);
			goWinPoint.SetActive(false);

			SAPlayManager.E_RESULT result = GSingletonMono<SAPlayManager>.Inst.GetWinResuit();
			string str = string.Empty;
			Transform tmText = null;

			if (result == SAPlayManager.E_RESULT.Win)
			{
				if (GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.TeamBattle))
				{
						activeEvent = true;
				}
				str = "Effect/Prefabs/UI_Text/text_win";
				
				tmText = tmWin;

				// A full box slot takes priority over the tutorial, which shows the empty slot;
				// otherwise the box itself is shown.
				if(GSingletonMono<SAUserManager>.Inst.IsFullBoxSlot())
				{
					goRewardBoxEmpty.SetActive(false);
					goRewardBoxBox.SetActive(false);
					goRewardBoxFull.SetActive(true);
				}
				else if(GSingletonMono<SATutorialManager>.Inst.isPlay)
				{
					goRewardBoxEmpty.SetActive(true);
					goRewardBoxBox.SetActive(false);
					goRewardBoxFull.SetActive(false);
				}
				else
				{
					goRewardBoxEmpty.SetActive(false);
					goRewardBoxBox.SetActive(true);
					goRewardBoxFull.SetActive(false);
				}
				
				// Base gold comes from the winReward table row for the user's arena grade.
				int teamArena = GSingletonMono<SAUserManager>.Inst.arenaGrade;
				int gold = GSingleton<SACSVManager>.Inst.winReward.GetData(teamArena);
				int goldLimit = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.TEAM_BATTLE_WIN_REWARD_GOLD_LIMIT);

				// In the tutorial the table gold is shown as is, and the reward count and quest
				// are not touched.
				if (!GSingletonMono<SATutorialManager>.Inst.isPlay)
				{
					// Gold is paid while the next count stays within the limit: with a limit of 5
					// and 4 rewards already given, 5 >= 5 passes and the count becomes 5; the next
					// win shows 0.
					if (goldLimit >= GSingletonMono<SAUserManager>.Inst.teamGoldRewardCount + 1)
					{
						int multiple = 1;
						
						// The multiplier is only applied when a TeamBattle event is valid.
						if(GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.TeamBattle, out multiple))
							gold *= multiple;
						
						GSingletonMono<SAUserManager>.Inst.teamGoldRewardCount++;
						GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, gold);
					}
					else
						gold = 0;
				}
				// This local figure is overwritten by the server's Gold once Update handles
				// recvData.
				uiLabelRewardGold.text = string.Format("{0}", gold);
				uiLabelRewardGoldCount.text = string.Format("{0}/{1}", GSingletonMono<SAUserManager>.Inst.teamGoldRewardCount, goldLimit);
				goRewardGold.SetActive(true);
			}
			else
			{
				if (result == SAPlayManager.E_RESULT.Draw)
				{
					str = "Effect/Prefabs/UI_Text/text_draw";
					tmText = tmDraw;
				}
				else
				{
					str = "Effect/Prefabs/UI_Text/text_lose";
					tmText = tmLose;
				}
				goRewardBoxEmpty.SetActive(false);
				goRewardBoxBox.SetActive(false);
				goRewardBoxFull.SetActive(false);
				goRewardGold.SetActive(false);
			}

			if (null == m_goText)
			{
				// The effect is parented under the chosen anchor and reset to its origin, rotation
				// and scale, taking the anchor's layer.
				if (null != (m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add(str, true, tmText)))
				{
					Transform tmCache = m_goText.transform;
					tmCache.localPosition = Vector3.zero;
					tmCache.localRotation = Quaternion.identity;
					tmCache.localScale = Vector3.one;
					GLayer.SetLayer(m_goText, tmText.gameObject.layer);
				}
			}
			
			// The shared star box is moved under this screen's anchor with its button collider
			// turned off, so it cannot be clicked here.
			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().parent = tmStarBox;
			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().colliderButton.enabled = false;
			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		}
		else
		{
			if (null != m_goText)
			{
				// Hiding hands the pooled objects back under SAPlayManager.tmCache and forgets
				// them so the next Show creates fresh ones.
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_goText = null;
			}

			if (null != m_objBoxUI)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_objBoxUI = null;
			}

			if (null != m_uiGetItemFX)
			{
				m_uiGetItemFX.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				m_uiGetItemFX.callbackChange = null;
				m_uiGetItemFX = null;
			}

			uiSpriteRestartButton.grayscale = 0.0f;
		}

		return true;
	}

	void Update()
	{
		int curTeamCount = 0;
		int ancorTeamCount = 0;
		// Counts the local team's players still present in Photon, and how many of those are on
		// the friend team list.
		if (null != m_listMyTeam)
		{
			for (int i = 0, cntI = m_listMyTeam.Count; i < cntI; ++i)
			{
				GPhotonObject objPhotonInfo = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(m_listMyTeam[i]);
				if (null != objPhotonInfo)
				{
					if(GSingletonMono<SAFriendManager>.Inst.IsTeam(objPhotonInfo.player.UserId))
						++curTeamCount;
					++ancorTeamCount;
				}
			}
		}

		if (null != m_recvData)
		{
			// A Slot of -1 or an Arena of 0 means the reward carries no box.
			if(m_recvData.Slot != -1 && 0 < m_recvData.Box.Arena)
			{
				//	팀전 보상용 상자
				SACSVBoxInfo.S_Data csvBoxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_recvData.Box.Grade);
				// IsUse 1 marks the box as used; the parsed Tm time is stored with it and gives
				// leftTime for the label below.
				SAUserManager.S_Box userBox = GSingletonMono<SAUserManager>.Inst.AddBox(m_recvData.Slot, m_recvData.Box.Arena, m_recvData.Box.Grade, m_recvData.Box.IsUse == 1 ? true : false, GValueParse.DateParse(m_recvData.Box.Tm));
				// Refreshes the matching slot on the team mode screen so it shows the new box.
				GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(m_recvData.Slot);
				if (null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(csvBoxInfo.prefab.value, true, tmRewardBoxPos)))
				{
					GLayer.SetLayer(m_objBoxUI.gameObject, tmRewardBoxPos.gameObject.layer);
					m_objBoxUI.tmCache.localPosition = Vector3.zero;
					m_objBoxUI.tmCache.localRotation = Quaternion.identity;
					m_objBoxUI.tmCache.localScale = Vector3.one;
					m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
				}
				uiLabelRewardBoxTime.text = SAConfig.TimeToString(userBox.leftTime);
				uiLabelRewardBoxTime.gameObject.SetActive(true);
			}

			uiLabelRewardGold.text = string.Format("{0}", m_recvData.Gold);
			// The server's gold replaces the local figure shown by Show and is credited to the
			// user.
			GSingletonMono<SAUserManager>.Inst.UpdateGold(m_recvData.Gold);

			// The grade is read before the win points are added, so a rise of grade caused by them
			// can be detected and shown with the Up state.
			int arenaGrade = GSingletonMono<SAUserManager>.Inst.arenaGrade;
			GSingletonMono<SAUserManager>.Inst.winPoint += m_recvData.WinPoint;
			if (arenaGrade < GSingletonMono<SAUserManager>.Inst.arenaGrade)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIArenaGradeChange>().state = SAUIArenaGradeChange.E_STATE.Up;
			}

			if(GSingletonMono<SAPlayManager>.Inst.GetWinResuit() == SAPlayManager.E_RESULT.Win)
			{
				GSingletonMono<SAUserManager>.Inst.winCount += 1;
			}

			GSingletonMono<SAUserManager>.Inst.UpdateDailyBox(m_recvData.DailyBoxCnt);

			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().aniAmount = m_recvData.DailyBoxCnt;

			// The effect plays only if today's daily box is not yet rewarded and the count is
			// positive; it relies on m_uiMyItem having been set by _UpdateList.
			if (!GSingletonMono<SAUserManager>.Inst.dailyBox.isRewarded && 0 < m_recvData.DailyBoxCnt)
			{
				m_uiGetItemFX = SAUIGetItemFX.Create(SAUIGetItemFX.E_TYPE.Like, m_recvData.DailyBoxCnt, m_uiMyItem.goSelect.transform, GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiSpriteLikeIcon.cachedTransform, OnGetItemFxChangeCB);
				// The star box counter animation is timed to start and end with the flying effect.
				GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiValueAniAmount.startDelay = m_uiGetItemFX.startTime;
				GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiValueAniAmount.duration = m_uiGetItemFX.endTime;
			}
			m_recvData = null;
		}
	}

	/// <summary>
	/// Called by the flying effect when it changes, to play the box point sound.
	/// </summary>
	void OnGetItemFxChangeCB() 
	{	
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_GET_POTIN));
	}

	/// <summary>
	/// Hides and drops the previous rows, then takes one pooled row per player on the given team,
	/// flags the local user's row, and collects indices when the team is the local player's. The
	/// grid is repositioned once after all rows are added.
	/// </summary>
	private void _UpdateList(PunTeams.Team team, List<SAUIPlayResultTeamItem> listItem, UIGrid uiGrid)
	{
		if (0 < listItem.Count)
		{
			for (int i = 0, cntI = listItem.Count; i < cntI; ++i)
				listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			listItem.Clear();
		}

		var iter = GSingletonMono<SAPlayManager>.Inst.hashPlayerInfo.GetEnumerator();
		while (iter.MoveNext())
		{
			if (iter.Current.Value.team != team)
				continue;

			SAUIPlayResultTeamItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayResultTeamItem>();
			if (SAWeb.UID.Equals(iter.Current.Value.uid))
			{
				item.SetData(iter.Current.Value, true);
				m_uiMyItem = item;
			}
			else
			{
				item.SetData(iter.Current.Value, false);
			}

			item.name = iter.Current.Value.nickName;
			// Each row is parented under the grid with a reset transform and this screen's layer
			// before being shown.
			item.tmCache.parent = uiGrid.transform;
			item.tmCache.localPosition = Vector3.zero;
			item.tmCache.localRotation = Quaternion.identity;
			item.tmCache.localScale = Vector3.one;
			GLayer.SetLayer(item.gameObject, gameObject.layer);
			item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			listItem.Add(item);

			// Skips the team check when myPlayer is null, like sendData and dailyBoxPoint.
			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && team == GSingletonMono<SAPlayManager>.Inst.myPlayer.team)
				m_listMyTeam.Add(iter.Current.Value.index);
		}
		uiGrid.Reposition();
	}

	private void _FitPosition()
	{
		float fHeight = 0.0f;
		// Each aspect ratio has its own height shared by all three anchors; for example 4:3 puts
		// them at y = -330, and any ratio not listed uses -273.
		switch (SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._16x10:	fHeight = -290f;	break;
			case SAUIFitManager.E_RATIO._18x9:	fHeight = -278f;	break;
			case SAUIFitManager.E_RATIO._4x3:	fHeight = -330f;	break;
			case SAUIFitManager.E_RATIO._IPhoneX:	fHeight = -277f;	break;
			default: 							fHeight = -273f; 	break;
		}
		// Only the height varies; the x positions are fixed.
		tmStarBox.localPosition = new Vector3(-453f, fHeight, 0f);
		tmRewardBoxAnchor.localPosition = new Vector3(-265f, fHeight, 0f);
		tmButtonRestart.localPosition = new Vector3(90f, fHeight, 0f);
	}

	public void OnClickRestart()
	{
		if (!GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
			return;

		if (!GSingletonPun<GPhotonManager>.Inst.recvRoomData)
			return;
	}
}
