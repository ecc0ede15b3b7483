using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

/// <summary>
/// Runs the tutorials. A tutorial is the list of SACSVTutorial steps under a SACSVTutorialTerms id;
/// it starts when an action (SAActon.Log) of the term's type arrives and the id is not complete.
/// Each step waits its delay, runs its function ids through SAPlayFuncManager, then waits until
/// its targetType (and targetID, when not 0) has been seen targetCount times before moving on.
/// Completed ids come from the account (AddComplete) and are reported back with TutorialStep.
/// </summary>
public class SATutorialManager : GSingletonMono<SATutorialManager>
{
	#region Struct/Enum
	enum E_STEP
	{
		None,
		Delay,		// step delay 대기
		Wait,		// 함수 실행 후 목표 대기
	}
	#endregion

	#region Variables
	// 완료된 튜토리얼 (terms id)
	HashSet<int> m_hashComplete = new HashSet<int>();
	bool m_IsInit = false;

	// 진행 중인 튜토리얼
	GCryptValue<int> m_cvTutorialID = 0;
	List<SACSVTutorial.S_Data> m_listStep = null;
	int m_nStepIndex = -1;
	// Raised every time a step starts, so functions of a step that was left while they ran stop.
	int m_nStepSerial = 0;
	E_STEP m_eStep = E_STEP.None;
	float m_fTime = 0.0f;
	int m_nCount = 0;
	// The id has been recorded as complete (terms skip_seq reached or last step passed).
	bool m_IsSaved = false;
	#endregion

	#region Property
	public bool isPlay { get { return 0 != m_cvTutorialID.value; } }
	public bool isSaved { get { return m_IsSaved; } }
	#endregion

	#region Public Methods
	/// <summary>
	/// Called after login, once the completed ids are in. Tutorials may start from here on.
	/// </summary>
	public void Init()
	{
		_Stop(false);
		m_IsInit = true;
	}

	/// <summary>
	/// Stops the running tutorial without completing it and puts the play switches and tutorial
	/// screens back to normal. The completed ids are kept.
	/// </summary>
	public void Reset()
	{
		_Stop(true);
	}

	/// <summary>
	/// Logout: forgets everything, so the next account starts clean.
	/// </summary>
	public void Destroy()
	{
		_Stop(false);
		m_hashComplete.Clear();
		m_IsInit = false;
	}

	public void AddComplete(int id)
	{
		m_hashComplete.Add(id);
	}

	public bool IsComplete(int id)
	{
		return m_hashComplete.Contains(id);
	}

	/// <summary>
	/// Entry of every SAActon.Log. While a tutorial plays the action counts towards the current
	/// step; otherwise (or when that finished the tutorial) it may start the tutorial whose term
	/// has this type.
	/// </summary>
	public void UpdateTerms(SAActon.E_TYPE type, int id, int value)
	{
		if (true == isPlay)
		{
			_UpdateTarget(type, id, value);
			if (true == isPlay)
				return;
		}

		_CheckTerms(type);
	}
	#endregion

	#region MonoBehaviour
	void Update()
	{
		if (false == isPlay || null == m_listStep || 0 > m_nStepIndex || m_listStep.Count <= m_nStepIndex)
			return;

		SACSVTutorial.S_Data step = m_listStep[m_nStepIndex];
		m_fTime += Time.unscaledDeltaTime;

		switch (m_eStep)
		{
		case E_STEP.Delay:
			if (step.delay.value <= m_fTime)
			{
				_RunStep();
			}
			break;

		case E_STEP.Wait:
			// 딜레이 목표: 함수 실행 후 target_count 초가 지나면 다음으로
			if (SAActon.E_TYPE.Delay == step.targetType.value)
			{
				if (step.targetCount.value <= m_fTime)
				{
					_NextStep();
				}
			}
			// 목표를 skip_delay 초 안에 못 채우면 seq_skip 단계로 건너뛴다
			else if (0 < step.seqSkip.value && 0.0f < step.skipDelay.value && step.skipDelay.value <= m_fTime)
			{
				_JumpStep(step.seqSkip.value);
			}
			break;
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Starts the first term (lowest id) of this action type that is not complete. Not before
	/// Init, and not inside a Photon room (the match flow owns the screens there).
	/// </summary>
	void _CheckTerms(SAActon.E_TYPE type)
	{
		if (false == m_IsInit || true == isPlay)
			return;

		SACSVTutorialTerms.E_TYPE termsType;
		if (false == System.Enum.TryParse<SACSVTutorialTerms.E_TYPE>(type.ToString(), out termsType)
			|| SACSVTutorialTerms.E_TYPE.None == termsType || SACSVTutorialTerms.E_TYPE.Total == termsType)
			return;

		if (GSingletonPun<GPhotonManager>.IsValid() && GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		Dictionary<int, SACSVTutorialTerms.S_Data> hashTerms = GSingleton<SACSVManager>.Inst.tutorialTerms.hashList;
		List<int> listID = new List<int>(hashTerms.Keys);
		listID.Sort();
		for (int i = 0; i < listID.Count; ++i)
		{
			SACSVTutorialTerms.S_Data terms = hashTerms[listID[i]];
			if (terms.type.value != termsType || m_hashComplete.Contains(terms.id.value))
				continue;

			if (_Start(terms.id.value))
				return;
		}
	}

	bool _Start(int id)
	{
		List<SACSVTutorial.S_Data> listStep = GSingleton<SACSVManager>.Inst.tutorial.GetData(id);
		if (null == listStep || 0 == listStep.Count)
			return false;

		// 이전 튜토리얼이 남긴 설정 초기화
		GSingletonMono<SAPlayFuncManager>.Inst.Reset();

		m_cvTutorialID.value = id;
		m_listStep = listStep;
		m_nStepIndex = -1;
		m_IsSaved = false;

		_NextStep();
		return true;
	}

	/// <summary>
	/// Counts the action for the current step once its functions have run. An action with no
	/// meaningful amount (0 or less) counts once; otherwise its value is added (like points, ...).
	/// </summary>
	void _UpdateTarget(SAActon.E_TYPE type, int id, int value)
	{
		if (E_STEP.Wait != m_eStep || null == m_listStep || 0 > m_nStepIndex || m_listStep.Count <= m_nStepIndex)
			return;

		SACSVTutorial.S_Data step = m_listStep[m_nStepIndex];
		if (step.targetType.value != type || SAActon.E_TYPE.Delay == type)
			return;

		if (0 != step.targetID.value && step.targetID.value != id)
			return;

		m_nCount += Mathf.Max(1, value);
		_UpdateProgress(step);

		if (Mathf.Max(1, step.targetCount.value) <= m_nCount)
		{
			_NextStep();
		}
	}

	void _NextStep()
	{
		_SetStep(m_nStepIndex + 1);
	}

	void _JumpStep(int seq)
	{
		for (int i = 0; i < m_listStep.Count; ++i)
		{
			if (m_listStep[i].seq.value == seq)
			{
				_SetStep(i);
				return;
			}
		}
		// 없는 seq 는 다음 단계로
		_NextStep();
	}

	void _SetStep(int index)
	{
		++m_nStepSerial;
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialClickBG>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

		if (null == m_listStep || m_listStep.Count <= index)
		{
			_Complete();
			return;
		}

		m_nStepIndex = index;
		m_eStep = E_STEP.Delay;
		m_fTime = 0.0f;
		m_nCount = 0;

		// 이 단계까지 오면 완료로 기록 (terms skip_seq)
		SACSVTutorialTerms.S_Data terms = GSingleton<SACSVManager>.Inst.tutorialTerms.GetData(m_cvTutorialID.value);
		if (0 < terms.skipSeq.value && terms.skipSeq.value <= m_listStep[index].seq.value)
		{
			_Save();
		}

		if (m_listStep[index].delay.value <= 0.0f)
		{
			_RunStep();
		}
	}

	/// <summary>
	/// Runs the step's functions. The step waits for its target from before the first function,
	/// so an action logged by a function itself (JoinRoom, ...) already counts.
	/// </summary>
	void _RunStep()
	{
		int nSerial = m_nStepSerial;
		SACSVTutorial.S_Data step = m_listStep[m_nStepIndex];

		m_eStep = E_STEP.Wait;
		m_fTime = 0.0f;
		m_nCount = 0;
		_UpdateProgress(step);

		if (null != step.funcId)
		{
			for (int i = 0; i < step.funcId.Length; ++i)
			{
				if (0 == step.funcId[i].value)
					continue;

				_RunFunction(GSingleton<SACSVManager>.Inst.turorialFunc.GetData(step.funcId[i].value));

				// 함수 도중 다음 단계로 넘어갔거나 튜토리얼이 끝났다
				if (nSerial != m_nStepSerial)
					return;
			}
		}

		switch (step.targetType.value)
		{
		case SAActon.E_TYPE.None:
			_NextStep();
			break;

		case SAActon.E_TYPE.Delay:
			if (0 >= step.targetCount.value)
				_NextStep();
			break;

		case SAActon.E_TYPE.Clicked:
			// 아무 곳이나 눌러 진행
			GSingletonMono<GUIManager>.Inst.Get<SAUITutorialClickBG>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
			break;
		}
	}

	void _RunFunction(SACSVTutorialFunction.S_Data func)
	{
		SAPlayFuncManager funcManager = GSingletonMono<SAPlayFuncManager>.Inst;
		switch (func.type.value)
		{
		case SACSVTutorialFunction.E_TYPE.CutScene:
			funcManager.ShowCutScene();
			break;
		case SACSVTutorialFunction.E_TYPE.CharHP:
			funcManager.SetCharHP(func.charHPRate.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CharMPTimeSpeed:
			funcManager.SetCharMPTimeSpeed(func.charMPTimeSpeed.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CharSP:
			funcManager.SetCharSP(func.charSP.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CharAutoSP:
			funcManager.SetCharAutoSP(func.charAutoSP.value ? 1 : 0);
			break;
		case SACSVTutorialFunction.E_TYPE.CharRespawnRoom:
			funcManager.respawnRoomIndex = func.roomIndex.value;
			break;
		case SACSVTutorialFunction.E_TYPE.TargetPos:
			// 빈 프리팹은 방향 표시 해제
			if (string.IsNullOrEmpty(func.prefabTargetPos.value))
				funcManager.ReleaseTargetPos();
			else
				funcManager.SetTargetPos(func.targetPos, func.prefabTargetPos.value);
			break;
		case SACSVTutorialFunction.E_TYPE.ShowUI:
			funcManager.ShowUI(func.showUIState.value, func.showUIObjectName.value, func.showUIDuration.value, true);
			break;
		case SACSVTutorialFunction.E_TYPE.HintMessage:
			funcManager.ShowHintMessage(func.hintMsgTexture.value, func.hintMsgText.value, func.uiPos);
			break;
		case SACSVTutorialFunction.E_TYPE.Indicator:
			funcManager.ShowIndicator(func.showUIObjectName.value, func.uiPos);
			break;
		case SACSVTutorialFunction.E_TYPE.CloseRoomTime:
			funcManager.enableCloseRoomTime = func.showUIState.value;
			break;
		case SACSVTutorialFunction.E_TYPE.CloseRoom:
			funcManager.SetCloseRoom(func.roomIndex.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CloseRoomNotice:
			funcManager.SetCloseRoomNotice(func.roomIndex.value);
			break;
		case SACSVTutorialFunction.E_TYPE.RespawnHealBox:
			funcManager.enableRespawnHealBox = func.enableRespawnHealBox.value;
			break;
		case SACSVTutorialFunction.E_TYPE.RespawnItemBox:
			funcManager.enableRespawnItemBox = func.enableRespawnItemBox.value;
			break;
		case SACSVTutorialFunction.E_TYPE.GameResult:
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);
			break;
		case SACSVTutorialFunction.E_TYPE.JoinRoom:
			funcManager.JoinRoom(func.mapID.value, func.charID.value, func.weaponID.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CreateLikePoint:
			funcManager.enableCreateLikePoint = func.enableCreateLikePoint.value;
			break;
		case SACSVTutorialFunction.E_TYPE.ItemBoxDropItem:
			funcManager.itemBoxItemID = func.itemBoxItemID.value;
			break;
		case SACSVTutorialFunction.E_TYPE.DestroyAntenna:
			funcManager.DestroyAntenna();
			break;
		case SACSVTutorialFunction.E_TYPE.IndicatorLikePoint:
			funcManager.SetTargetPos(func.prefabTargetPos.value);
			break;
		case SACSVTutorialFunction.E_TYPE.EnableRocket:
			funcManager.enableUseRocket = func.enableUseRocket.value;
			break;
		case SACSVTutorialFunction.E_TYPE.AntennaLike:
			funcManager.enableAntennaLike = func.enableAntennaLike.value;
			break;
		case SACSVTutorialFunction.E_TYPE.CreateDummy:
			funcManager.CreateDummy(func.roomIndex.value);
			break;
		case SACSVTutorialFunction.E_TYPE.RoomOutChar:
			funcManager.roomOutChar = func.roomIndex.value;
			break;
		case SACSVTutorialFunction.E_TYPE.CloseRoomRestart:
			funcManager.closeRoomRestart = func.roomIndex.value;
			break;
		case SACSVTutorialFunction.E_TYPE.IndicatorWeaponItem:
			funcManager.SetTargetPos(func.prefabTargetPos.value, func.roomIndex.value);
			break;
		case SACSVTutorialFunction.E_TYPE.DefenceInvincibility:
			funcManager.enableDefenceInvincibility = func.enableInvincibility.value;
			break;
		case SACSVTutorialFunction.E_TYPE.AtennaInvincibility:
			funcManager.enableAntennaInvincibility = func.enableInvincibility.value;
			break;
		case SACSVTutorialFunction.E_TYPE.NickNameInput:
			GSingletonMono<GUIManager>.Inst.Get<SAUIInputNickname>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			break;
		case SACSVTutorialFunction.E_TYPE.SelectCostume:
			funcManager.selectListCostume = func.charID.value;
			break;
		case SACSVTutorialFunction.E_TYPE.StopRespawnWeaponItem:
			funcManager.enableRespawnWeaponItem = false;
			break;
		case SACSVTutorialFunction.E_TYPE.CreateWeaponItem:
			funcManager.CreateWeaponItem(func.roomIndex.value);
			break;
		case SACSVTutorialFunction.E_TYPE.CharPos:
			funcManager.SetCharPos(func.charPos);
			break;
		case SACSVTutorialFunction.E_TYPE.DefenceAttack:
			funcManager.enableDefenceAttack = func.enableDefenceAttack.value;
			break;
		default:
			Debug.LogWarning(string.Format("SATutorialManager: unknown function type {0} (id {1})", func.type.value, func.id.value));
			break;
		}
	}

	/// <summary>
	/// The step's progress_text, with "count/target" when the step counts more than once.
	/// </summary>
	void _UpdateProgress(SACSVTutorial.S_Data step)
	{
		SAUITutorialProgress uiProgress = GSingletonMono<GUIManager>.Inst.Get<SAUITutorialProgress>();
		if (E_STEP.Wait != m_eStep || string.IsNullOrEmpty(step.progressText.value))
		{
			uiProgress.play = false;
			return;
		}

		uiProgress.SetData(Localization.Get(step.progressText.value), m_nCount, SAActon.E_TYPE.Delay == step.targetType.value ? 0 : step.targetCount.value);
		uiProgress.play = true;
	}

	void _Complete()
	{
		_Save();
		_Stop(true);
	}

	/// <summary>
	/// Records the running tutorial as complete, here and on the server, once.
	/// </summary>
	void _Save()
	{
		if (true == m_IsSaved || false == isPlay)
			return;

		m_IsSaved = true;
		AddComplete(m_cvTutorialID.value);
		SAWeb.Request<NetBase.TutorialStep.Req>(OnWebResponseTutorialStepCB, new NetBase.TutorialStep.Req(m_cvTutorialID.value));
	}

	void _Stop(bool resetPlayFunc)
	{
		bool wasPlay = isPlay;

		++m_nStepSerial;
		m_cvTutorialID.value = 0;
		m_listStep = null;
		m_nStepIndex = -1;
		m_eStep = E_STEP.None;
		m_fTime = 0.0f;
		m_nCount = 0;
		m_IsSaved = false;

		if (wasPlay || resetPlayFunc)
		{
			if (GSingletonMono<GUIManager>.IsValid())
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUITutorialClickBG>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
				GSingletonMono<GUIManager>.Inst.Get<SAUITutorialProgress>().play = false;
			}
			if (resetPlayFunc)
			{
				// 스위치 원상복구, 튜토리얼 UI 숨김
				GSingletonMono<SAPlayFuncManager>.Inst.Reset();
			}
		}
	}
	#endregion

	#region Web
	void OnWebResponseTutorialStepCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.TutorialStep.Ack ack = null;
		switch (SAWeb.Response(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
			// 보상 상자
			if (null != ack.Box && 0 <= ack.Slot)
			{
				GSingletonMono<SAUserManager>.Inst.AddBox(ack.Slot, ack.Box.Arena, ack.Box.Grade, 0 != ack.Box.IsUse, GValueParse.DateParse(ack.Box.Tm), true);
			}
			break;
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect(req.Uri.ToString());
			break;
		}
	}
	#endregion
}
