/*
 * Runs the lobby scene. Start hides the loading screen and starts the lobby music, hooks the
 * Photon connect callback and gives each plane renderer its own material copy. Outside a room, it
 * also replays an aborted reward through the open-box popup, first subtracting the reward's gold,
 * cash and pieces. Each frame, Update retries the attendance request, raises the team or
 * match-entry popup while in a multi-user room, and keeps pooled box objects matched to the user's
 * box slots. A coroutine holds SAUIArenaGradeChange.KeyLock until a pending arena-grade popup has
 * been shown. OnDestroy frees the material copies.
 */
using UnityEngine;
using NetBase;
using System;
/// <summary>
/// [SA->SB]
/// </summary>
public class SASceneLobby : MonoBehaviour {
	public Renderer[] rendererPlane;
	/// <summary>
	/// One anchor per box slot; its length fixes the slot count used by m_objBox, _UpdateBox and
	/// GetBoxSlot.
	/// </summary>
	public Transform[] tmBoxPos;
	public SASceneLobbyInput input;
	/// <summary>
	/// Material copies owned by this scene, created in Start and destroyed in OnDestroy.
	/// </summary>
	Material[] m_materialPlane;
	GFPS m_fps;
	/// <summary>
	/// Indexed by slot, parallel to tmBoxPos; a null entry means no box object is spawned for that
	/// slot.
	/// </summary>
	SAObjectBoxUI[] m_objBox;
	/// <summary>
	/// Non-null while OnUpdate runs, which is also while this scene holds KeyLock.
	/// </summary>
	Coroutine m_coroutine;
	////////////////////////////////////////////////////
	void Awake() {
		// Sized in Awake so _UpdateBox, first called from Start, can index it by slot.
		this.m_objBox = new SAObjectBoxUI[this.tmBoxPos.Length];
	}
	////////////////////////////////////////////////////
	void OnDisable() {
		// Stopping the coroutine skips its own cleanup at the end of OnUpdate, so the lock is
		// released here instead; otherwise KeyLock would stay true after the scene is disabled.
		if(null != this.m_coroutine) {
			this.StopCoroutine(this.m_coroutine);
			this.m_coroutine = null;
			SAUIArenaGradeChange.KeyLock = false;
		}
	}
	////////////////////////////////////////////////////
	// Use this for initialization
	void Start () {
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/lobby");
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
		// Connection results are routed to OnPhotonConnectCB while this scene is alive.
		GSingletonPun<GPhotonManager>.Inst.callbackConnect = this.OnPhotonConnectCB;
		this.input.sceneLobby = this;
		if(0 < this.rendererPlane.Length) {
			this.m_materialPlane = new Material[this.rendererPlane.Length];
			for(int i = 0; i < this.rendererPlane.Length; i++) {
				// The shared material is copied first so that changing its renderQueue affects
				// only this renderer, not every user of the original asset.
				this.m_materialPlane[i] = new Material(this.rendererPlane[i].sharedMaterial);
				this.m_materialPlane[i].renderQueue = 3001;
				this.rendererPlane[i].sharedMaterial = this.m_materialPlane[i];
			}
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		// Reward recovery runs only outside a room.
		if(GSingletonPun<GPhotonManager>.Inst.inRoom == false) {
			// abortReward is set elsewhere and cleared at the end of this block, so the box is
			// replayed once per stored reward.
			if(null != GSingletonMono<SAUserManager>.Inst.abortReward) {
				GSingletonMono<SAUserManager>.Inst.ReleaseGetItemFX();
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)GSingletonMono<SAUserManager>.Inst.abortReward.Type;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = GSingletonMono<SAUserManager>.Inst.abortReward.Grade;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				// Gold and cash are subtracted here, and the same amounts are then queued on the
				// open-box popup through AddBoxItem.
				GSingletonMono<SAUserManager>.Inst.UpdateGold(-GSingletonMono<SAUserManager>.Inst.abortReward.Gold);
				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, -GSingletonMono<SAUserManager>.Inst.abortReward.Gold);
				GSingletonMono<SAUserManager>.Inst.UpdateCash(-GSingletonMono<SAUserManager>.Inst.abortReward.Cash);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, GSingletonMono<SAUserManager>.Inst.abortReward.Gold);
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, GSingletonMono<SAUserManager>.Inst.abortReward.Cash);
				{
					// Both the container and its Id array must exist; a null Id skips both the
					// subtraction and the box item.
					if(null != GSingletonMono<SAUserManager>.Inst.abortReward.Chars && null != GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id) {
						// A Recv of -1 skips the piece and quest subtraction, but the item list is
						// still passed to the popup below.
						if(-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv) {
							// 일일 상자로 구현된 단일판인 경우
							if(GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type == NetBase.E_BOX_TYPE.Daily) {
								// For a daily box, Recv is used directly as the piece id and the
								// count is read from Cnt[0].
								GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[0]);
								GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[0]);
							}
							else {
								// For other boxes, Recv is an index into Id and Cnt; for example,
								// Recv 2 subtracts Cnt[2] pieces of Id[2].
								GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv]
																				 , -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv]);
								GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv]);
							}
						}
						GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv);
					}
					// Costumes follow the same rules as characters but make no quest update.
					if(null != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes && null != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id) {
						if(-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv) {
							// 일일 상자로 구현된 단일판인 경우
							if(GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type == NetBase.E_BOX_TYPE.Daily) {
								GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt[0]);
							}
							else {
								GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv]
																				 , -GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv]);
							}
						}
						GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv);
					}
					if(null != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons && null != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id) {
						if(-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv) {
							// 일일 상자로 구현된 단일판인 경우
							if(GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type == NetBase.E_BOX_TYPE.Daily) {
								GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[0]);
								GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[0]);
							}
							else {
								GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv]
																				 , -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv]);
								GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv]);
							}
						}
						GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt
																					, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv);
					}
				}

				// Called after every AddBoxItem so the popup gets the full item list before it
				// finishes.
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

				GSingletonMono<SAUserManager>.Inst.abortReward = null;
			}
			else if(GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().unfinished) {
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			}
		}

		// Update Box
		this._UpdateBox();

		// Any state other than Total means an arena grade change is still waiting to be shown.
		if(GSingletonMono<GUIManager>.Inst.Get<SAUIArenaGradeChange>().state != SAUIArenaGradeChange.E_STATE.Total) {
			SAUIArenaGradeChange.KeyLock = true;
			if(null == this.m_coroutine) {
				this.m_coroutine = this.StartCoroutine(this.OnUpdate());
			}
		}
		SAAnalytics.LogScreen("Lobby", "Main");
	}
	////////////////////////////////////////////////////
	System.Collections.IEnumerator OnUpdate()
	{
		// Created once and reused for every wait.
		var delay = new WaitForSeconds(1f);
		// Each pass yields a frame and waits while the lobby UI is tweening or the open-box popup
		// is up. Otherwise it waits one second, shows the popup and sets state to Total, which
		// ends the loop.
		while(GSingletonMono<GUIManager>.Inst.Get<SAUIArenaGradeChange>().state != SAUIArenaGradeChange.E_STATE.Total) {
			yield return null;
			if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) {
				continue;
			}
			if(GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow) {
				continue;
			}
			yield return delay;
			GSingletonMono<GUIManager>.Inst.Get<SAUIArenaGradeChange>().Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIArenaGradeChange>().state = SAUIArenaGradeChange.E_STATE.Total;
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ARENA_RANK_UP));
		}
		// Normal end: release the lock and the handle so a later Start can run the coroutine
		// again.
		SAUIArenaGradeChange.KeyLock = false;
		this.m_coroutine = null;
	}
	////////////////////////////////////////////////////
	void OnDestroy() {
		// io.
		if(null != this.m_materialPlane) {
			for(int i = 0; i < this.m_materialPlane.Length; i++) {
				if(null != this.m_materialPlane[i]) {
					// The copies were made with new Material, so they are destroyed here rather
					// than left behind after the scene.
					GameObject.DestroyImmediate(this.m_materialPlane[i]);
					this.m_materialPlane[i] = null;
				}
			}
		}
		// gui
		if(null != this.m_fps) {
			GameObject.Destroy(this.m_fps.gameObject);
			this.m_fps = null;
		}
	}
	////////////////////////////////////////////////////
	// Update is called once per frame
	void Update () {
		// With an empty web server URL, attendance is skipped while the tutorial plays; with a URL
		// set, it is requested whether or not the tutorial is playing.
		if(string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL)) {
			if(false == GSingletonMono<SATutorialManager>.Inst.isPlay) {
				if(true == GSingletonMono<SAUserManager>.Inst.isAttend) {
					if(GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().RequestAttendOnDayPass(true/* 단일판 */)) {
						// The flag is cleared only after a request succeeds, so a refused request
						// is retried on the next frame.
						GSingletonMono<SAUserManager>.Inst.isAttend = false;
					}
				}
			}
		}
		else {
			if(true == GSingletonMono<SAUserManager>.Inst.isAttend) {
				if(GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().RequestAttendOnDayPass(true)) {
					GSingletonMono<SAUserManager>.Inst.isAttend = false;
				}
			}
		}
		// Match popups apply only inside a room whose map allows more than one user.
		if(true == GSingletonPun<GPhotonManager>.Inst.inRoom) {
			if(1 < GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value) {
				int enterTime = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
				int timeNow = GSingletonPun<GPhotonManager>.Inst.serverTimestamp;
				// An enter time of 0 means no match setting time is set yet, so the team-making
				// popup is shown once.
				if(0 == enterTime) {
					if(false == GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow) {
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					}
				}
				else if((uint)enterTime > (uint)timeNow) {
					// The comparison above is made as unsigned, so a negative stamp counts as very
					// large; for example, -5 as uint is 4294967291, which is later than a timeNow
					// of 100. For an enter time still ahead, every listed lobby popup is closed,
					// the tutorial is reset and the menu is forced to Lobby before the entry popup
					// opens.
					if(SAUISceneLobby.E_MENU.SettingRoom != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu
					&& false == GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow) {
						// Hidden with E_POPUP_TYPE.Total, unlike the Fixed type used elsewhere in
						// this scene.
						GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyRank>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIChatChangeChannel>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyArenaGrade>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
						GSingletonMono<SATutorialManager>.Inst.Reset();
						GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
						GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					}
				}
				else if(SAUISceneLobby.E_MENU.SettingRoom != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu
					 && false == GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow) {
					// Once the enter time has passed, only the entry popup is raised, with no
					// cleanup of other windows.
					GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				}
			}
		}
		// Box objects are synced every frame, so slots filled or emptied elsewhere appear or
		// vanish within a frame.
		this._UpdateBox();
	}
	////////////////////////////////////////////////////
	public int GetBoxSlot(Transform tm) {
		// Finds the slot by reference match with an anchor; returns -1 for any transform that is
		// not an anchor.
		for(int i = 0; i < this.tmBoxPos.Length; i++) {
			if(this.tmBoxPos[i] == tm) {
				return i;
			}
		}
		return -1;
	}
	////////////////////////////////////////////////////
	void _UpdateBox() {
		// A box object is created only when a slot holds data and has no object yet. An existing
		// object is kept even if the slot's grade changes.
		for(int i = 0; i < this.tmBoxPos.Length; i++) {
			SAUserManager.S_Box data = GSingletonMono<SAUserManager>.Inst.GetBoxData(i);
			if(null != data) {
				SACSVBoxInfo.S_Data csvData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(data.boxGrade);
				if(null == this.m_objBox[i]) {
					// The prefab comes from the box info row for the slot's grade. If the pool
					// returns null, the slot stays empty and the next frame tries again.
					if(null != (this.m_objBox[i] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(csvData.prefab.value, true))) {
						this.m_objBox[i].slot = i;
						// The animator starts disabled so the box stays idle until something else
						// enables it.
						this.m_objBox[i].animator.enabled = false;
						this.m_objBox[i].parent = this.tmBoxPos[i];
					}
				}
			}
			else {
				this._ReleaseBox(i);
			}
		}
	}
	////////////////////////////////////////////////////
	void _ReleaseBox(int slot) {
		if(null != this.m_objBox[slot]) {
			// The object goes back to the pool under tmCache, and the slot entry is cleared so
			// _UpdateBox can respawn it.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(this.m_objBox[slot].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			this.m_objBox[slot] = null;
		}
	}
	////////////////////////////////////////////////////
	void OnWebResponseAddBoxCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp) {
		// 응답 처리
		NetBase.BoxAdd.Ack recvMsg = null;
		var eResponse = SAWeb.Response<NetBase.BoxAdd.Ack>(req, resp, out recvMsg);
		switch(eResponse) {
		// On success, the server-chosen slot is filled and the mode-select UI refreshes that slot.
		case SAWeb.E_RESPONSE.Success:
			GSingletonMono<SAUserManager>.Inst.AddBox(recvMsg.Slot, recvMsg.box.Arena, recvMsg.box.Grade);
			// UI
			GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(recvMsg.Slot);
			break;
		case SAWeb.E_RESPONSE.Local:
			// TEST
			for(int i = 0; i < 4; i++) {
				if(null == GSingletonMono<SAUserManager>.Inst.GetBoxData(i)) {
					GSingletonMono<SAUserManager>.Inst.AddBox(i, 1, Mathf.Min(i + 1, 3));
					// UI
					GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(i)
						;
					break;
				}
			}
			break;
		// Server, web and JSON failures all end the session, with the request URI as the reason.
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect(req.Uri.ToString());
			break;
		// Redirects are ignored here.
		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}
	////////////////////////////////////////////////////
	void OnPhotonConnectCB(bool error, DisconnectCause cause) {
		if(true == error) {
			switch(cause) {
			// Reaching the CCU limit shows the max-CCU popup unless a reward window (level-up,
			// open box, box info or box list) is up, in which case nothing is shown.
			case DisconnectCause.MaxCcuReached:
				// Photon 서버의 CCU가 최대치에 도달
				// 룸 검색에 실패하였거나 신규 접속자의 경우 플레이가 불가.
				if(true == GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().isShow
				|| true == GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow
				|| true == GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().isShow
				|| true == GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().isShow) {
					// 보상창이 진행중일 경우 팝업을 띄우지 않는다.
				}
				else {
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				}
				break;
			// Timeouts are left alone and do not end the session.
			case DisconnectCause.DisconnectByClientTimeout:
			case DisconnectCause.DisconnectByServerTimeout:
				// 서버 연결 일시적 불안정이므로 연결 종료 처리하지 않는다.
				break;
			// Every other cause ends the session, with the cause in the message.
			default:
				// 일단 연결 종료시킴.
				SAWeb.Disconnect("Photon connection error=" + cause);
				break;
			}
		}
		else {
			// A successful connection hides any max-CCU popup still on screen.
			GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}
}
