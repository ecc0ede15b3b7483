/*
 * Shows the match-result screen, plays the local player's win, lose or rank reaction, and reports
 * the result to the server once. Show builds a pooled copy of the player's model under tmChar,
 * picks its animation and voice from the play manager's result, and opens the result panel for the
 * map type: the battle-school panel for Blackout, the team panel for Antenna and Practice. Update
 * later reads that panel's sendData, sends it as the "GameUpdate" web RPC, and feeds any reward
 * back through recvData, which passes it to the same panel. Hiding the screen closes both panels
 * and returns the model to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayResult : GUIBase
{
	public Transform		tmChar;
	public Transform		tmButtonExit;

	SAObjectPlayer			m_objChar;
	GSound					m_soundVoice;

	/// <summary>
	/// Gets the payload from whichever result panel Show opened for this map type; any other map
	/// type yields null.
	/// </summary>
	private Dictionary<string, object> sendData
	{
		get
		{
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			switch(csvMap.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				return GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().sendData;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
				return GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().sendData;
			}

			return null;
		}
	}

	/// <summary>
	/// Hides the wait popup that Update opened, then hands the reward to the result panel for the
	/// current map type; other map types only close the popup.
	/// </summary>
	public NetBase.InGameReward recvData
	{
		set
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			switch(csvMap.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().recvData = value;
				break;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().recvData = value;
				break;
			}
		}
	}

	public override void Awake ()
	{
		base.Awake ();

		// 화면 비율에 따른 위치 보정
		_FitPosition();

		// 리사이즈 콜백 등록
		SAUIFitManager uiFitManager = GSingletonMono<SAUIFitManager>.Inst;
		// _FitPosition runs once above for the current ratio, and again on every later resize
		// through this callback.
		uiFitManager.callbackResize += _FitPosition;

		// 포톤 콜백 설정
		GSingletonPun<GPhotonManager>.Inst.SetWebRPCCallback("GameUpdate", OnRecvPhotonWebRPCGameUpdate);
	}

	public override bool Show (bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// When the base refuses the change, nothing else runs, so no model is loaded and no panel
		// is opened.
		if(!base.Show(IsShow, ePopup, eType))
			return false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIPlayResult>(this, IsShow, ePopup);

		if(IsShow)
		{
			string strResName = string.Empty;

			SACSVCostume.S_Data csvCostume = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostume;
			// A costume id of 0 means no costume, so the plain character prefab is loaded instead
			// of the costume prefab.
			if(0 == csvCostume.id)
			{
				SACSVCharacter.S_Data csvChar = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar;
				strResName = csvChar.prefab;
			}
			else
			{
				SACSVCostume.S_Data csvData = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostume;
				strResName = csvData.prefab;
			}

			// The model comes from the play manager's pool with tmChar as its parent; _ReleaseChar
			// gives it back to the same pool.
			m_objChar = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>(strResName, true, tmChar);
			// When the pool returns no model, the animation and voice steps are skipped, but the
			// result panel below still opens.
			if(null != m_objChar)
			{
				// 외부 재생기 초기화
				m_objChar.enabled = false;
				m_objChar.visible = true;
				m_objChar.visibleRenderer = true;

				// 플레이어 위치값
				m_objChar.tmCache.localPosition = Vector3.zero;
				// Resetting the local transform centres the model on tmChar whatever state the
				// pooled object was left in.
				m_objChar.tmCache.localRotation = Quaternion.identity;
				m_objChar.tmCache.localScale = Vector3.one;

				// 무기 로드
				m_objChar.LoadWeapon(-1);

				// 레이어 지정
				GLayer.SetLayer(m_objChar.gameObject, tmChar.gameObject.layer);

				// The weapon's bullet object is a separate object, so it needs its own layer
				// change to render with the model.
				if(null != m_objChar.objWeaponBullet)
					GLayer.SetLayer(m_objChar.objWeaponBullet.gameObject, tmChar.gameObject.layer);

				// 코스튬 데코용 UI 끔
				m_objChar.SetCostumeDecoUI(false);

				// 재생기 별도 적용 옵션 처리
				SACSVCostume.S_Data csvCostume2 = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostume;
				// The costume decoration only appears for a real costume, and then only when the
				// costume level's addParts is set.
				if(0 != csvCostume2.id && null != m_objChar.goCostumeDeco)
				{
					SACSVCostumeLevel.S_Data csvCostumeLvl = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostumeLevel;

					m_objChar.goCostumeDeco.SetActive(csvCostumeLvl.addParts);
				}

				switch(GSingletonMono<SAPlayManager>.Inst.GetWinResuit())
				{
				case SAPlayManager.E_RESULT.Win:
					{
						// 승리 애니메이션 재생
						m_objChar.animator.SetTrigger("Win");

						// 포지션 보이스 효과음
						SACSVCharacterVoice.S_Data csvSound = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id);
						// A missing or empty voice list just skips the voice; the win sound below
						// still plays.
						if(null != csvSound.win && 0 < csvSound.win.Length)
						{
							// Range with integer bounds excludes the upper bound, so a list of 3
							// clips gives an index of 0, 1 or 2.
							int nRand = UnityEngine.Random.Range(0, csvSound.win.Length);
							m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvSound.win[nRand], false);
						}

						// BGM
						GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_WIN), false);
					}
					break;

				case SAPlayManager.E_RESULT.Lose:
					{
						// 패배 애니메이션 재생
						m_objChar.animator.SetTrigger("Lose");

						// 포지션 보이스 효과음
						SACSVCharacterVoice.S_Data csvSound = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id);
						if(null != csvSound.lose && 0 < csvSound.lose.Length)
						{
							int nRand = UnityEngine.Random.Range(0, csvSound.lose.Length);
							m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvSound.lose[nRand], false);
						}

						// BGM
						GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_LOSE), false);
					}
					break;

				case SAPlayManager.E_RESULT.Draw:
					{
						SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
						switch(csvMap.type.value)
						{
						case SACSVMap.E_TYPE.Blackout:
							{
								// In a Blackout draw the reaction comes from the player's rank in
								// the death-time records.
								SAData.S_DeathTime deathTimeData = GSingletonMono<SAPlayManager>.Inst.FindDeathTimestamp(GSingletonMono<SAPlayManager>.Inst.myPlayer.index);
								// A player with no death record is treated as rank 1.
								int nRank = null == deathTimeData ? 1 : deathTimeData.rank;

								// With 4 players, rank 1 plays the win reaction, rank 4 the lose
								// reaction, and ranks 2 and 3 the Select pose.
								if(1 == nRank)
								{
									// 승리 애니메이션 재생
									m_objChar.animator.SetTrigger("Win");

									// 포지션 보이스 효과음
									SACSVCharacterVoice.S_Data csvSound = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id);
									if(null != csvSound.win && 0 < csvSound.win.Length)
									{
										int nRand = UnityEngine.Random.Range(0, csvSound.win.Length);
										m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvSound.win[nRand], false);
									}
								}
								else if(GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count == nRank)
								{
									// 패배 애니메이션 재생
									m_objChar.animator.SetTrigger("Lose");

									// 포지션 보이스 효과음
									SACSVCharacterVoice.S_Data csvSound = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id);
									if(null != csvSound.lose && 0 < csvSound.lose.Length)
									{
										int nRand = UnityEngine.Random.Range(0, csvSound.lose.Length);
										m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvSound.lose[nRand], false);
									}
								}
								else
								{
									m_objChar.animator.SetTrigger("Select");
									// SelectID comes from the user's charID, not from the
									// character data used for the voices.
									m_objChar.animator.SetInteger("SelectID", GSingletonMono<SAUserManager>.Inst.charID);
								}
							}
							break;

						default:
							// Other map types get only the draw sound with no animation trigger,
							// while a Blackout draw gets no draw sound.
							GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_DRAW), false);
							break;
						}
					}
					break;
				}
			}

			// 전체 게임 종료 UI 출력
			SACSVMap.S_Data csvMap2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
			switch(csvMap2.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				// The panel is parented to this screen's transform so that it shows inside it.
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().parent = tmCache;
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().Show(true, E_POPUP_TYPE.Fixed);
				break;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
				// Only the team modes lock the Photon room before their panel opens.
				GSingletonPun<GPhotonManager>.Inst.lockedRoom = true;

				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().parent = tmCache;
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().Show(true, E_POPUP_TYPE.Fixed);
				break;
			}
		}
		else
		{
			// Both panels are hidden whatever the map type, since only one of them was opened.
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			_ReleaseChar();
		}

		return true;
	}

	/// <summary>
	/// Runs every frame for two separate jobs: advancing the model's animation while time is
	/// paused, and sending the result once.
	/// </summary>
	void Update ()
	{
		// REFER : 유니티 배속시간값 적용안되서 자체 적용 업데이트
		if(UnityEngine.Mathf.Approximately(UnityEngine.Time.timeScale, 0.0F) && null != m_objChar)
		{
			// With timeScale at 0, scaled time does not advance, so the animators are stepped by
			// real frame time to keep the pose moving.
			m_objChar.animator.Update(UnityEngine.Time.unscaledDeltaTime);

			if(null != m_objChar.objWeaponBullet)
				m_objChar.objWeaponBullet.animator.Update(UnityEngine.Time.unscaledDeltaTime);
		}

		// 게임 결과 동기화 할 시간 줌
		if(GSingletonPun<GPhotonManager>.Inst.inRoom && null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
		{
			// This block runs only while objSync.inGameReward is false, and every path through it
			// ends with SendInGameReward(true).
			SAObjectSync	objSync		= GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
			if(objSync.enabledSync && false == objSync.inGameReward)
			{
				//포톤 서버 웹 릴레이로 변경 ( 포톤 유료버전 15만원 필요 )
				var data = sendData;

				// The wait popup stays up until recvData is assigned, which closes it.
				GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);

				// A tutorial match never calls the server and gets an empty reward straight away.
				if (GSingletonMono<SATutorialManager>.Inst.isPlay)
				{
					NetBase.InGameReward rewardBattle = new NetBase.InGameReward();

					rewardBattle.Slot = -1;
					rewardBattle.DailyBoxCnt = 0;
					rewardBattle.Gold = 0;
					rewardBattle.WinPoint = 0;

					recvData = rewardBattle;

				}
				else
				{
					// When SendWebRPC returns false, a reward is built here from the payload so
					// the panel still gets a result.
					if (!GSingletonPun<GPhotonManager>.Inst.SendWebRPC("GameUpdate", data))
					{
						NetBase.InGameReward reward = new NetBase.InGameReward();

						reward.Slot = -1;

						// Blackout takes gold from the payload, Antenna takes the team panel's
						// dailyBoxPoint, and Practice keeps the default values for both.
						SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
						switch (csvMap.type.value)
						{
							case SACSVMap.E_TYPE.Blackout:
								reward.DailyBoxCnt = 0;
								reward.Gold = (int)data["Gold"];
								break;

							case SACSVMap.E_TYPE.Antenna:
								reward.DailyBoxCnt = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().dailyBoxPoint;
								reward.Gold = 0;
								break;
						}

						// A draw leaves WinPoint at its default, a win gives 30, and a loss gives
						// -30.
						switch ((SAPlayManager.E_RESULT)data["Victory"])
						{
							case SAPlayManager.E_RESULT.Win:
								reward.WinPoint = 30;

								// save 방식과 다르게 reward의 핸들링이 이미 네트워크가 끊긴 상태에서 수행되기 때문에 reward의 box 정보가 보장되지 않기 때문에 비어있는 슬롯에 채우도록 보정
								for(var n = 0; n < 4; ++n)
								{
									// The loop uses the first empty slot from 0 to 3; if all four
									// are full, Slot stays -1 and no box is added.
									if (GSingletonMono<SAUserManager>.Inst.GetBoxData(n) == null)
									{
										reward.Slot = n;
										reward.Box = new NetBase.BoxInven();

										reward.Box.Arena = 1;
										reward.Box.Grade = 1;
										reward.Box.IsUse = 0;
										break;
									}
								}
								break;
							case SAPlayManager.E_RESULT.Lose:
								reward.WinPoint = -30;
								break;
						}

						recvData = reward;
					}
				}

				objSync.SendInGameReward(true);

				// Each counter from the match is added to the quest progress; the two skill
				// counters are filtered by the quest's targetID, and the rest use target 0.
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.UseCharSkill, GSingletonMono<SAQuestManager>.Inst.targetID, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseCharSkill, GSingletonMono<SAQuestManager>.Inst.targetID, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.UseWeaponSkill, GSingletonMono<SAQuestManager>.Inst.targetID, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseWeaponSkill, GSingletonMono<SAQuestManager>.Inst.targetID, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Kill, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.DestroyItemBox, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyItemBoxCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.LikeInput, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.DestroyAntenna, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyAntennaCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.DestroyDefence, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDestroyDefenceCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.UseRocket, 0, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseRocketCount, GSingletonMono<SAPlayManager>.Inst.myPlayer.index));
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponItem, 0, GSingletonMono<SAPlayManager>.Inst.myPlayer.getWeaponChangeItemCount);

				SACSVMap.S_Data csvMap2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
				switch(csvMap2.type.value)
				{
				case SACSVMap.E_TYPE.Blackout:
					// Blackout reports its rank from the payload and counts as play type 2, while
					// the team modes count as 1.
					GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Rank, (int)data["Rank"]);
					GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.InGamePlay, 2);
					break;

				case SACSVMap.E_TYPE.Antenna:
				case SACSVMap.E_TYPE.Practice:
					GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.InGamePlay, 1);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clearing m_objChar also stops the manual animator stepping in Update and makes a second call
	/// do nothing.
	/// </summary>
	void _ReleaseChar ()
	{
		if(null != m_objChar)
		{
			m_objChar.Destroy();
			// The model goes back to the pool under the play manager's transform, not under
			// tmChar.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objChar.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objChar = null;
		}
	}

	/// <summary>
	/// Only the exit button's height changes with the screen ratio; x stays at 410, and unlisted
	/// ratios use -273.
	/// </summary>
	void _FitPosition ()
	{
		// 화면 비율에 따른 위치 조정
		switch(SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmButtonExit.localPosition = new Vector3(410F, -290.0F, 0F);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			tmButtonExit.localPosition = new Vector3(410F, -278.0F, 0F);
			break;

		case SAUIFitManager.E_RATIO._4x3:
			tmButtonExit.localPosition = new Vector3(410F, -330.0F, 0F);
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			tmButtonExit.localPosition = new Vector3(410F, -277.0F, 0F);
			break;

		default:
			tmButtonExit.localPosition = new Vector3(410F, -273.0F, 0F);
			break;
		}
	}

	/// <summary>
	/// Also reached from the watch-mode exit button.
	/// </summary>
	public void OnClickExit ()
	{
		// 포톤 서버 접속중일 경우에만 퇴장 처리 방식
		if(!GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		// The loading screen is shown before the team is destroyed and the room is left, so it
		// covers the scene change.
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		// 로딩 출력
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

		// 팀원 파괴
		GSingletonMono<SAFriendManager>.Inst.DestroyTeam();

		// The practice left through its result resets the map as the practice exit does, so the
		// back key steps back in the lobby again.
		if(SACSVMap.E_TYPE.Practice == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
			GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 0;

		// A tutorial left through its result before it is complete stops, not to run on in the lobby.
		if(GSingletonMono<SATutorialManager>.Inst.isPlay && false == GSingletonMono<SATutorialManager>.Inst.isSaved)
			GSingletonMono<SATutorialManager>.Inst.Reset();

		// 어떠한 이유라도 로비 방으로 이동
		GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
	}

	#region Network Photon WebRPC Recv Process
	/// <summary>
	/// error is true when the "GameUpdate" request failed, and then the web session is
	/// disconnected; otherwise the play manager is marked as having its game result.
	/// </summary>
	public void OnRecvPhotonWebRPCGameUpdate (bool error, Dictionary<string, object> data)
	{
		if (error)
		{
			SAWeb.Disconnect("OnRecvPhotonWebRPCGameUpdate error");
		}
		else
		{
			GSingletonMono<SAPlayManager>.Inst.isReqGameResult = true;
		}
	}
	#endregion
}
