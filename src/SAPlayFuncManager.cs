/*
 * Holds per-session play settings and pending requests that game scripts set, and applies them to
 * the local player, the current map and the tutorial UI. Each Set method applies its value at once
 * when the player or map is ready. Otherwise it stores the value, or queues a room index or UI
 * request, and Update replays it every frame until it takes effect; 0 or -1 means nothing is
 * pending. Room-close, weapon and dummy functions act only on Blackout maps. JoinRoom opens a
 * Photon room, and its callbacks move on to the loading scene or back to the lobby.
 */
#pragma warning disable 168
#pragma warning disable 219

using UnityEngine;
using System.Collections.Generic;

public class SAPlayFuncManager : GSingletonMono<SAPlayFuncManager>
{
	//아이템박스 리스폰
	GCryptValue<bool> m_cvEnableRespawnItemBox;
	public bool enableRespawnItemBox { get { return m_cvEnableRespawnItemBox.value; } set { m_cvEnableRespawnItemBox.value = value; } }

	//캐릭터 힐박스
	GCryptValue<bool> m_cvEnableRespawnHealBox;
	public bool enableRespawnHealBox { get { return m_cvEnableRespawnHealBox.value; } set { m_cvEnableRespawnHealBox.value = value; } }
	
	//캐릭터 현재 체력 공식
	GCryptValue<float> m_cvCharHPRate;
	public float charHPRate { get { return m_cvCharHPRate.value; } set { m_cvCharHPRate.value = value; } }

	//캐릭터 MP 충전 속도
	GCryptValue<float> m_cvCharMPTimeSpeedRate;
	public float charMPTimeSpeedRate { get { return m_cvCharMPTimeSpeedRate.value; } set { m_cvCharMPTimeSpeedRate.value = value; } }

	//캐릭터 SP 
	GCryptValue<int> m_cvCharSP;
	public int charSP { get { return m_cvCharSP.value; } set { m_cvCharSP.value = value; } }
	
	//캐릭터 SP 자동 충전
	GCryptValue<int> m_cvEnableAutoCharSP;
	public int enableAutoCharSP { get { return m_cvEnableAutoCharSP.value; } set { m_cvEnableAutoCharSP.value = value; } }

	//캐릭터 시작 포지션
	Vector3 m_vCharInitPos;
	/// <summary>
	/// Together with m_vCharInitPos, this flag marks a position request waiting for the player;
	/// m_vCharInitPos is only read while the flag is true.
	/// </summary>
	GCryptValue<bool> m_cvIsCharInitPos;
	public bool isCharInitPos { get { return m_cvIsCharInitPos.value; } set { m_cvIsCharInitPos.value = value; } }

	//캐릭터 HP 셋팅
	public void SetCharHP(float rate)
	{
		// The value is applied only when the local player exists and is active. Otherwise the rate
		// is kept in charHPRate and Update calls this method again each frame. Zero doubles as the
		// nothing-pending value, so a pending rate of 0 is not kept.
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			// Example: maxHP 155 and rate 0.5 give 77.5, which the int cast truncates to 77.
			GSingletonMono<SAPlayManager>.Inst.myPlayer.hp = (int)(GSingletonMono<SAPlayManager>.Inst.myPlayer.maxHP * rate);
			// Clearing the pending rate stops Update from applying it again on the next frame.
			charHPRate = 0.0f;
		}
		else
		{
			charHPRate = rate;
		}
	}

	//캐릭터 MP 셋팅
	public void SetCharMPTimeSpeed(float speedRate)
	{
		// This follows the same apply-or-store pattern as SetCharHP, with 0 meaning no pending
		// speed rate.
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.mpTimeSpeedRate = speedRate;
			charMPTimeSpeedRate = 0.0f;
		}
		else
		{
			charMPTimeSpeedRate = speedRate;
		}
	}

	//캐릭터 SP 셋팅
	public void SetCharSP(int sp)
	{
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			// Here 0 is the nothing-pending value, so Update only retries SP values other than 0.
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.sp = sp;
			charSP = 0;
		}
		else
		{
			charSP = sp;
		}
	}

	//캐릭터 자동 SP 셋팅
	public void SetCharAutoSP(int autoSP)
	{
		// -1 is the nothing-pending value that Update and Reset use, so it is ignored rather than
		// applied.
		if (-1 == autoSP)
			return;
		
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			// A value of 0 turns auto SP off and any other value turns it on. Writing -1
			// afterwards marks the request as done.
			GSingletonMono<SAPlayManager>.Inst.myPlayer.enableAutoCharSP = 0 == autoSP ? false : true;
			enableAutoCharSP = -1;
		}
		else
		{
			enableAutoCharSP = autoSP;
		}
	}

	//캐릭터 위치 셋팅
	public void SetCharPos(Vector3 pos)
	{
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			// The position is written through objSync and then ResetPos is called on it. Without
			// an active player, the position waits in m_vCharInitPos and isCharInitPos makes
			// Update retry.
			GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.position = pos;
			GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.ResetPos();
			isCharInitPos = false;
		}
		else
		{
			m_vCharInitPos = pos;
			isCharInitPos = true;
		}
	}
	
	//아이템박스 아이템 ID
	GCryptValue<int> m_cvItemBoxItemID;
	public int itemBoxItemID { get { return m_cvItemBoxItemID.value; } set { m_cvItemBoxItemID.value = value; } }

	//좋아요 포인트 생성 여부
	GCryptValue<bool> m_cvEnableCreateLikePoint;
	public bool enableCreateLikePoint { get { return m_cvEnableCreateLikePoint.value; } set { m_cvEnableCreateLikePoint.value = value; } }

	//안테나 파괴
	GCryptValue<bool> m_cvDestroyAntenna;
	public bool destroyAntenna { get { return m_cvDestroyAntenna.value; } set { m_cvDestroyAntenna.value = value; } }

	//안테나 시간 보기
	GCryptValue<bool> m_cvEnableAntennaRepairTime;
	public bool enableAntennaRepairTime { get { return m_cvEnableAntennaRepairTime.value; } set { m_cvEnableAntennaRepairTime.value = value; } }

	//좋아요 인디케이터
	GCryptValue<bool> m_cvEnableLikeIndicator;
	public bool enableLikeIndicator { get { return m_cvEnableLikeIndicator.value; } set { m_cvEnableLikeIndicator.value = value; } }

	//로켓 사용 가능 여부
	GCryptValue<bool> m_cvEnableUseRocket;
	public bool enableUseRocket { get { return m_cvEnableUseRocket.value; } set { m_cvEnableUseRocket.value = value; } }


	//안테나 좋아요 유지 여부
	GCryptValue<bool> m_cvEnableAntennaLike;
	public bool enableAntennaLike { get { return m_cvEnableAntennaLike.value; } set { m_cvEnableAntennaLike.value = value; } }
	
	//수호자 완전 무적 여부
	GCryptValue<bool> m_cvEnableDefenceInvincibility;
	public bool enableDefenceInvincibility { get { return m_cvEnableDefenceInvincibility.value; } set { m_cvEnableDefenceInvincibility.value = value; } }
	
	//안테나 완전 무적 여부
	GCryptValue<bool> m_cvEnableAntennaInvincibility;
	public bool enableAntennaInvincibility { get { return m_cvEnableAntennaInvincibility.value; } set { m_cvEnableAntennaInvincibility.value = value; } }
	
	//수호자 공격 여부
	GCryptValue<bool> m_cvEnableDefenceAttack;
	public bool enableDefenceAttack { get { return m_cvEnableDefenceAttack.value; } set { m_cvEnableDefenceAttack.value = value; } }

	//안테나 파괴
	public void DestroyAntenna()
	{
		// While the map is missing or disabled, the request stays in destroyAntenna and Update
		// calls this method again each frame.
		if(null == GSingletonMono<SAPlayManager>.Inst.map || GSingletonMono<SAPlayManager>.Inst.map.enabled == false)
		{
			destroyAntenna = true;
			return;
		}

		// The current map is expected to be an SAMapAntenna whenever this point is reached.
		SAMapAntenna map = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;
		map.antennaBlue.objAntenna.SetDestroy();
		// This clears the request and also turns off the antenna repair-time display.
		destroyAntenna = false;
		enableAntennaRepairTime = false;
	}
	
	//인티케이터 생성
	GameObject m_goIndicator;
	public void CreateAntennaIndicator(Transform parent)
	{
		// Only one indicator is kept at a time. A call while one exists skips creation but still
		// shows the message.
		if (null != parent && null == m_goIndicator)
		{
			if (null != (m_goIndicator = GSingletonMono<SAPlayManager>.Inst.pool.Add("Effect/Prefabs/Indicator/indicator_tutorial_target", true, parent)))
			{
				// The local transform is reset so that the pooled effect sits exactly on the
				// parent.
				m_goIndicator.transform.localPosition = Vector3.zero;
				m_goIndicator.transform.localRotation = Quaternion.identity;
				m_goIndicator.transform.localScale = Vector3.one;
			}
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().PlayFlickerText(Localization.Get("TEXT_INGAME_HELPER_LIKE_SEND"));
	}
	
	//인티케이터 제거
	public void ReleaseIndicator()
	{
		if (null != m_goIndicator)
		{
			// The indicator goes back to the pool, and clearing the field lets
			// CreateAntennaIndicator create a new one later.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goIndicator);
			m_goIndicator = null;
		}
		
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().StopFlickerText();
	}

	//리스폰 방 인덱스
	GCryptValue<int> m_cvRespawnRoomIndex;
	public int respawnRoomIndex { get { return m_cvRespawnRoomIndex.value; } set { m_cvRespawnRoomIndex.value = value; } }

	//방 사라짐 시간 보기
	GCryptValue<bool> m_cvEnableCloseRoomTime;
	public bool enableCloseRoomTime { get { return m_cvEnableCloseRoomTime.value; } set { m_cvEnableCloseRoomTime.value = value; } }
	
	//캐릭터를 특정 방으로 강제 이동
	GCryptValue<int> m_cvRoomOutChar;
	public int roomOutChar { get { return m_cvRoomOutChar.value; } set { m_cvRoomOutChar.value = value; } }

	//사라진 방 인덱스, 재시작
	GCryptValue<int> m_cvCloseRoomRestart;
	public int closeRoomRestart { get { return m_cvCloseRoomRestart.value; } set { m_cvCloseRoomRestart.value = value; } }

	//무기 아이템 인디케이터
	GCryptValue<int> m_cvWeaponItemIndicator;
	public int weaponItemIndicator { get { return m_cvWeaponItemIndicator.value; } set { m_cvWeaponItemIndicator.value = value; } }

	//무기 아이템 리스폰
	GCryptValue<bool> m_cvEnableRespawnWeaponItem;
	public bool enableRespawnWeaponItem { get { return m_cvEnableRespawnWeaponItem.value; } set { m_cvEnableRespawnWeaponItem.value = value; } }

	//방 재시작 대기 시간
	float m_fDelay;

	/// <summary>
	/// These queues hold room indices that arrive before the Blackout rooms are ready. Duplicates
	/// are kept, and Update drains each queue in arrival order.
	/// </summary>
	List<int> m_listCloseRoom = new List<int>();
	List<int> m_listCloseRoomNotice = new List<int>();
	bool isRoomLoadComplete
	{
		get
		{
			// All four conditions must hold: a map exists, it is enabled, the map type is
			// Blackout, and the minimap room UI is showing.
			if (null != GSingletonMono<SAPlayManager>.Inst.map && GSingletonMono<SAPlayManager>.Inst.map.enabled && 
				GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout && GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().isShow)
			{
				return true;
			}
			return false;
		}
	}

	public void SetCloseRoom(int roomIndex)
	{
		// On maps other than Blackout the request is dropped, not queued.
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value != SACSVMap.E_TYPE.Blackout)
			return;
	
		if (true == isRoomLoadComplete)
		{
			SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			map.SetCloseRoom(roomIndex);
		}
		else
		{
			m_listCloseRoom.Add(roomIndex);
		}
	}
	
	public void SetCloseRoomNotice(int roomIndex)
	{
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value != SACSVMap.E_TYPE.Blackout)
			return;
	
		if (true == isRoomLoadComplete)
		{
			SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			map.SetCloseRoomNotice(roomIndex);
		}
		else
		{
			m_listCloseRoomNotice.Add(roomIndex);
		}
	}
	
	//무기 아이템 생성
	public void CreateWeaponItem(int roomIndex)
	{
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value != SACSVMap.E_TYPE.Blackout)
			return;
	
		Vector3 pos = Vector3.zero;
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout)
		{
			SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			int weaponRoomIndex = -1;
			// The spawn position depends on both the Photon timeStamp and the room index.
			pos = map.GetWeaponRespawnPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, roomIndex, out weaponRoomIndex);
		}

		// The first argument is roomIndex plus one, so room 2 passes 3. The plain room index is
		// also passed last.
		GSingletonMono<SAPlayManager>.Inst.weaponItem.Add(roomIndex + 1, pos, pos, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, roomIndex);
	}
	
	//방에 Test용 몬스터 생성
	public void CreateDummy(int roomIndex)
	{
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value != SACSVMap.E_TYPE.Blackout)
			return;
	
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout)
		{
			SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			map.GetRoomRandomPos(roomIndex, out pos, out rot);
		}
		// When Add returns null, no further setup happens.
		SAObjectMonster dummy = GSingletonMono<SAPlayManager>.Inst.monster.Add(1, pos, rot);
		if (null != dummy)
		{
			// The dummy starts at alpha 0 with a target of 1, and it is tagged with the room it
			// was created in.
			dummy.alpha = 0.0f;
			dummy.alphaTarget = 1.0f;
			dummy.respawnRoomIndex = roomIndex;
		}
	}

	//선택 리스트
	GCryptValue<int> m_cvSelectListCostume;
	public int selectListCostume { get { return m_cvSelectListCostume.value; } set { m_cvSelectListCostume.value = value; } }

	//컷신 보여주기
	public void ShowCutScene()
	{
	}

	//UI 보여주기
	List<S_ShowUI> m_listShowUI = new List<S_ShowUI>();
	/// <summary>
	/// A ShowUI request saved for retry because its object could not be found yet.
	/// </summary>
	struct S_ShowUI
	{
		public bool isShow;
		public string objName;
		public float duration;
	}
	public bool ShowUI(bool isShow, string objName, float duration, bool addList)
	{
		// The search runs only under the first UIRoot and uses Transform.Find, so objName is a
		// child path relative to that root.
		Transform tf = UIRoot.list[0].transform.Find(objName);
		if (null == tf)
		{
			// A failed lookup is queued only when addList is true. Update retries with addList
			// false, so a repeated failure never adds the request twice.
			if (true == addList)
			{
				S_ShowUI data = new S_ShowUI();
				data.isShow = isShow;
				data.objName = objName;
				data.duration = duration;
				m_listShowUI.Add(data);
			}
			return false;
		}

		TweenAlpha tweenAlpha = tf.GetComponent<TweenAlpha>();
		if (null != tweenAlpha)
		{
			// When the active state differs from isShow, the object is activated even for a hide.
			// This lets the reverse tween play on a visible object, and OnEndTweenAlphaShowUI
			// deactivates it afterwards.
			if (tweenAlpha.gameObject.activeSelf != isShow)
			{
				tweenAlpha.gameObject.SetActive(true);
			}
			tweenAlpha.duration = Mathf.Max(0.0001f, duration); //0.0의 경우 OrientationReset 버그로 인해 0.0001f로 세팅
			tweenAlpha.eventReceiver = gameObject;
			// The finish callback is named by string, so renaming OnEndTweenAlphaShowUI would
			// silently stop hidden objects from being deactivated.
			tweenAlpha.callWhenFinished = "OnEndTweenAlphaShowUI";
			if (isShow) tweenAlpha.PlayForward();
			else tweenAlpha.PlayReverse();
			tweenAlpha.ResetToBeginning();
		}
		else
		{
			// Without a TweenAlpha, the object is simply switched on or off with no fade.
			tf.gameObject.SetActive(isShow);
		}

		// A true result tells Update's retry loop that the request is done and can be removed.
		return true;
	}
	
	//튜토리얼 힌트 메세지 보여주기
	public void ShowHintMessage(string texture, string text, Vector3 localPos)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialMessage>().tmCache.localPosition = localPos;
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialMessage>().SetText(texture, text);
	}
	
	//튜토리얼 인디케이터 보여주기
	public void ShowIndicator(string targetUIName, Vector3 localPos)
	{
		// A null or empty target name hides the tutorial indicator instead of showing it.
		if (false == string.IsNullOrEmpty(targetUIName))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().targetUIName = targetUIName;
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().localPos = localPos;
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		}
	}
	
	//UI 알파 트윈 종료 처리
	public void OnEndTweenAlphaShowUI(TweenAlpha tweenAlpha)
	{
		// Only a reverse, or hiding, tween deactivates the object; a forward tween leaves it
		// visible.
		if (tweenAlpha.direction == AnimationOrTween.Direction.Reverse)
		{
			tweenAlpha.gameObject.SetActive(false);
		}
	}
	
	//튜토리얼 구호물자 방향보여주기
	public void SetTargetPos(Vector3 targetPos, string prefabPoint)
	{
		// This shows the direction arrow toward a world position. Update calls it every frame to
		// follow like objects and weapon items.
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().prefabPoint = prefabPoint;
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().targetPos = targetPos;
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().Show(true, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
	}
	
	//튜토리얼 좋아요 방향보여주기
	public void SetTargetPos(string prefabPoint)
	{
		// This only sets the flag. Update then picks the target each frame and hides the arrow
		// when there is none.
		if (false == string.IsNullOrEmpty(prefabPoint))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().prefabPoint = prefabPoint;
			enableLikeIndicator = true;
		}
		else
		{
			enableLikeIndicator = false;
		}

	}
	
	//튜토리얼 무기아이템 방향보여주기
	public void SetTargetPos(string prefabPoint, int roomIndex)
	{
		// The room index is stored for Update to track each frame, and -1 stops tracking.
		if (false == string.IsNullOrEmpty(prefabPoint))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().prefabPoint = prefabPoint;
			weaponItemIndicator = roomIndex;
		}
		else
		{
			weaponItemIndicator = -1;
		}
	}
	
	//튜토리얼 방향 표시 해제
	public void ReleaseTargetPos()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
	}

	//캐릭터타입
	GCryptValue<int> m_cvCharID;
	public int charID { get { return m_cvCharID.value; } set { m_cvCharID.value = value; } }

	//입장 시 사용하는 무기 번호
	GCryptValue<int> m_cvWeaponID;
	public int weaponID { get { return m_cvWeaponID.value; } set { m_cvWeaponID.value = value; } }

	//닉네임 강제 부여 여부
	GCryptValue<bool> m_cvUseCharName;
	public bool useCharName { get { return m_cvUseCharName.value; } set { m_cvUseCharName.value = value; } }
	
	//입장
	public void JoinRoom(int mapID, int charID, int weaponID)
	{
		// These values are stored before SetPlayerProperties runs, and useCharName is forced on
		// for this join.
		this.charID = charID;
		this.weaponID = weaponID;
		this.useCharName = true;

		GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();
		GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = mapID;
		GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;
		// The wait popup appears only if CreateRoom reports success. OnPhotonJoinCB hides it
		// again.
		if (GSingletonPun<GPhotonManager>.Inst.CreateRoom(string.Empty, 1, OnPhotonJoinCB))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);
		}
	}
	
	//Photon에서 방 입장 후 Callback
	void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		// The popup is hidden first so it disappears on both the error path and the success path.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed);

		if (true == error)
		{
			SAWeb.Disconnect("Photon Join error");
			return;
		}
		
		SAActon.Log(SAActon.E_TYPE.JoinRoom, 0, 1);
		
		GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/PhotonObject");
		// The local player's owner id is placed on the blue team before the room data is sent and
		// the loading scene starts.
		GSingletonMono<SAPlayManager>.Inst.SetTeam(GSingletonPun<GPhotonManager>.Inst.objMyPlayer.photonView.ownerId, PunTeams.Team.blue);

		(GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).SendSettingRoomData(charID, 1, 0, 0, weaponID, 1, true);
		GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
	}
	
	//Photon에서 방 퇴장 후 Callback
	void OnPhotonLeaveRoomCB()
	{
		// Nothing happens here while SAWeb.DISCONNECT is true.
		if (true == SAWeb.DISCONNECT)
			return;

		GSingletonMono<SAPlayManager>.Inst.Destroy(true);

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Back();
		// After Back, the lobby is forced onto the ModeSelect menu whatever menu Back left it on.
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu != SAUISceneLobby.E_MENU.ModeSelect)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ModeSelect;
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		// Reset sets every nothing-pending value before the first Update runs.
		Reset();
	}
	
	/// <summary>
	/// Each block retries one pending request. Order matters: a respawn requested by the
	/// roomOutChar block further down is carried out by the respawn block on the next frame.
	/// </summary>
	void Update()
	{
		//캐릭터 HP 셋팅
		if (false == Mathf.Approximately(charHPRate, 0))
		{
			SetCharHP(charHPRate);
		}
		//캐릭터 MP 셋팅
		if (false == Mathf.Approximately(charMPTimeSpeedRate, 0))
		{
			SetCharMPTimeSpeed(charMPTimeSpeedRate);
		}
		//캐릭터 SP 셋팅
		if (0 != charSP)
		{
			SetCharSP(charSP);
		}
		//캐릭터 자동 SP 셋팅
		if (-1 != enableAutoCharSP)
		{
			SetCharAutoSP(enableAutoCharSP);
		}
		//캐릭터 위치 셋팅
		if (true == isCharInitPos)
		{
			SetCharPos(m_vCharInitPos);
		}
		
		//방 사라짐 셋팅
		if (0 < m_listCloseRoom.Count && true == isRoomLoadComplete)
		{
			// This runs only once rooms are loaded, so each SetCloseRoom call applies directly
			// instead of queuing again. The list is cleared after the loop.
			for (int i = 0, max = m_listCloseRoom.Count; i < max; ++i)
			{
				SetCloseRoom(m_listCloseRoom[i]);
			}
			m_listCloseRoom.Clear();
		}
		
		//방 사라짐 공지 셋팅
		if (0 < m_listCloseRoomNotice.Count && true == isRoomLoadComplete)
		{
			for (int i = 0, max = m_listCloseRoomNotice.Count; i < max; ++i)
			{
				SetCloseRoomNotice(m_listCloseRoomNotice[i]);
			}
			m_listCloseRoomNotice.Clear();
		}
		
		//리스폰 위치 셋팅
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout && -1 != respawnRoomIndex && true == isRoomLoadComplete)
		{
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
			map.GetRoomRandomPos(respawnRoomIndex, out pos, out rot);
			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync)
			{
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.position = pos;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.rotation = rot;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.ResetPos();
			}
			else
			{
				GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position = pos;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.rotation = rot;
			}
			respawnRoomIndex = -1;
		}

		//UI 보여주기 요청
		if (0 < m_listShowUI.Count)
		{
			// The list is walked backwards so that RemoveAt does not shift entries that have not
			// been visited yet.
			int i = m_listShowUI.Count;
			while (i > 0)
			{
				S_ShowUI data = m_listShowUI[--i];
				if (true == ShowUI(data.isShow, data.objName, data.duration, false))
				{
					m_listShowUI.RemoveAt(i);
				}
			}
		}
		
		//안테나 파괴 셋팅
		if (true == destroyAntenna)
		{
			DestroyAntenna();
		}

		//지정된 Like type에 대한 indicator 보여주기
		if (true == enableLikeIndicator)
		{
			// The arrow points at the first like object, in dictionary order, that is neither
			// dropped nor waiting to be destroyed. If no such object exists, the arrow is hidden.
			bool isSetTargetPos = false;
			if (0 < GSingletonMono<SAPlayManager>.Inst.like.hashData.Count)
			{
				Dictionary<int, SAObjectLike>.Enumerator it = GSingletonMono<SAPlayManager>.Inst.like.hashData.GetEnumerator();
				while (it.MoveNext())
				{
					if (false == it.Current.Value.isDrop && false == it.Current.Value.destroyWaitState)
					{
						isSetTargetPos = true;
						SetTargetPos(it.Current.Value.tmCache.position, GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().prefabPoint);
						break;
					}
				}
			}

			if (false == isSetTargetPos)
			{
				ReleaseTargetPos();
			}
		}

		//캐릭터를 강제로 특정 방으로 이동 시키기
		if (-1 != roomOutChar && GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().roomIndex != roomOutChar)
		{
			respawnRoomIndex = roomOutChar;
		}

		//방 리스폰
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout && -1 != closeRoomRestart && 
			null != GSingletonMono<SAPlayManager>.Inst.map && null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			// The delay only grows while the player's hp is 0 or below. Example: at 60 frames per
			// second, about 60 dead frames pass before the room restores.
			if (0 >= GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
			{
				m_fDelay += GDateTime.deltaTime;
				if (1.0f <= m_fDelay)
				{
					(GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).RestoreRoom();
					GSingletonMono<SAPlayManager>.Inst.myPlayer.hp = GSingletonMono<SAPlayManager>.Inst.myPlayer.maxHP;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.alpha = 1.0f;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.alphaRateTarget = 1.0f;
					// After a restore, the notice for the room in closeRoomRestart is sent again,
					// and the timer restarts from 0.
					SetCloseRoomNotice(closeRoomRestart);
					m_fDelay = 0.0f;
				}
			}
		}

		//무기 인디케이터
		if (-1 != weaponItemIndicator)
		{
			// The weapon item is looked up by room each frame so the arrow follows it. If none is
			// found, the arrow is left as it was.
			SAObjectWeaponItem weaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.FindRoom(weaponItemIndicator);
			if (null != weaponItem)
			{
				SetTargetPos(weaponItem.tmCache.position, GSingletonMono<GUIManager>.Inst.Get<SAUITutorialTargetDir>().prefabPoint);
			}
		}

		//선택 리스트
		if (-1 != selectListCostume && GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.Costume)
		{
			// The selection is applied only in the Costume menu while the lobby state is Forward
			// or Total. It is then cleared to -1 so it runs once.
			if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state == SAUISceneLobby.E_STATE.Forward || GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state == SAUISceneLobby.E_STATE.Total)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectList = selectListCostume;
				selectListCostume = -1;
			}
		}
	}
	
	/// <summary>
	/// Reset sets -1 or 0 for every pending value and sets the feature toggles to their defaults.
	/// It also empties the room queues, the UI retry queue and the restart timer.
	/// </summary>
	public void Reset()
	{
		charHPRate = 0.0f;
		charMPTimeSpeedRate = 0.0f;
		enableAutoCharSP = -1;

		useCharName = false;

		isCharInitPos = false;

		enableRespawnItemBox = true;
		enableRespawnHealBox = true;
		enableCreateLikePoint = true;
		itemBoxItemID = 0;
		destroyAntenna = false;
		enableAntennaRepairTime = true;
		enableLikeIndicator = false;
		enableUseRocket = true;
		enableAntennaLike = true;
		enableDefenceInvincibility = false;
		enableAntennaInvincibility = false;
		enableDefenceAttack = true;

		respawnRoomIndex = -1;
		enableCloseRoomTime = true;
		roomOutChar = -1;
		closeRoomRestart = -1;

		weaponItemIndicator = -1;
		enableRespawnWeaponItem = true;
		
		m_listCloseRoom.Clear();
		m_listCloseRoomNotice.Clear();
		m_fDelay = 0.0f;

		selectListCostume = -1;
		
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialProgress>().play = false;
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialClickBG>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialProgress>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialClickBG>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIInputNickname>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		// The tutorial arrow, hint text and indicator are cleared through the same methods scripts
		// use, since an empty string means hide.
		ReleaseTargetPos();
		ShowHintMessage(string.Empty, string.Empty, Vector3.zero);
		ShowIndicator(string.Empty, Vector3.zero);
		
		m_listShowUI.Clear();
	}
}


#pragma warning restore 168
#pragma warning restore 219
