using UnityEngine;

/// <summary>
/// 대기실 상단 정보: 고른 캐릭터의 이름과 설명, 남은 선택 시간. When every player is ready or
/// the time is up, the room goes on to the loading scene.
/// </summary>
public class SAUIWaitRoomInfo : GUIBase
{
	#region Variables
	public UILabel uiLabelCharName;
	public UILabel uiLabelCharDesc;
	public UILabel uiLabelTime;

	GCryptValue<int> m_cvCharID = 0;
	float m_fLeftTime = 0.0f;
	int m_nShowTime = -1;
	bool m_IsLoadLevel = false;
	#endregion

	#region Property
	public int charID
	{
		get
		{
			return m_cvCharID.value;
		}
		set
		{
			m_cvCharID.value = value;

			SACSVCharacter.S_Data charCSV = GSingleton<SACSVManager>.Inst.character.GetData(value);
			uiLabelCharName.text = string.IsNullOrEmpty(charCSV.name.value) ? string.Empty : Localization.Get(charCSV.name.value);
			uiLabelCharDesc.text = string.IsNullOrEmpty(charCSV.desc.value) ? string.Empty : Localization.Get(charCSV.desc.value);
		}
	}

	/// <summary>
	/// Seconds left to pick: the match setting enter time plus the map's setting wait time, less
	/// the server time. Keeps the last value while the server time or the enter time is not known
	/// (it starts at 0).
	/// </summary>
	public float leftTime
	{
		get
		{
			int nNow = GSingletonPun<GPhotonManager>.Inst.serverTimestamp;
			int nEnter = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
			if (0 != nNow && 0 != nEnter)
			{
				float fWait;
				if (SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
					fWait = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SETTING_WAIT_TIME);
				else
					fWait = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_TIME_SETTING_WAIT);

				// Milliseconds to seconds: enter 60000, wait 30 s, now 70000 gives 20.
				m_fLeftTime = (nEnter + (int)(fWait * 1000.0f) - nNow) / 1000.0f;
			}
			return m_fLeftTime;
		}
	}
	#endregion

	#region Override Methods
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if (IsShow)
		{
			m_IsLoadLevel = false;
			m_nShowTime = -1;
			_UpdateTime();
		}

		return true;
	}
	#endregion

	#region MonoBehaviour
	void Update()
	{
		_UpdateTime();

		if (m_IsLoadLevel || false == GSingletonPun<GPhotonManager>.Inst.inRoom)
		{
			return;
		}

		// 모두 준비 완료 또는 시간 종료 → 로딩. The time only counts once the enter time and the
		// server time are known.
		bool isTimeKnown = 0 != GSingletonPun<GPhotonManager>.Inst.serverTimestamp && 0 != GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
		if (SASceneLoading.isAllPlayerReadyComplete || (isTimeKnown && 0.0f >= leftTime))
		{
			m_IsLoadLevel = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
		}
	}
	#endregion

	#region Private Methods
	void _UpdateTime()
	{
		// Whole seconds, rounded up, never below 0; the label changes only when the value does.
		int nTime = Mathf.Max(0, Mathf.CeilToInt(leftTime));
		if (m_nShowTime != nTime)
		{
			m_nShowTime = nTime;
			uiLabelTime.text = nTime.ToString();
		}
	}
	#endregion
}
