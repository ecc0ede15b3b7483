/*
 * Runs the spectator view after the local player is out: it follows one living player with the
 * camera and lets the user step through the rest. The list of living player keys is rebuilt only
 * when the player count or the death count changes. _SetPlayerTarget then drops dead entries and
 * picks the target by a rolling selection index. Exit goes through the result screen's exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayWatchMode : GUIBase
{
	public UILabel		uiLabelDesc;
	public Transform	tmAnchorBottom;

	/// <summary>
	/// m_nPlayerCount and m_nDeathCount hold the totals seen at the last rebuild; setting
	/// m_nPlayerCount to 0 forces a rebuild unless the table is also empty.
	/// </summary>
	int							m_nPlayerCount;
	int							m_nDeathCount;
	/// <summary>
	/// This index only ever grows and is wrapped by the list length when it is used.
	/// </summary>
	int							m_nSel;

	List<int>					m_listPlayer	= new List<int>();

	SAObjectPlayer				m_objSelect;

	public SAObjectPlayer objPlayerTarget
	{
		get; set;
	}

	public override void Awake ()
	{
		base.Awake ();

		// 화면 비율에 따른 위치 보정
		_FitPosition();

		// 리사이즈 콜백 등록
		SAUIFitManager uiFitManager = GSingletonMono<SAUIFitManager>.Inst;
		uiFitManager.callbackResize += _FitPosition;
	}

	public override bool Show (bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(!base.Show(IsShow, ePopup, eType))
			return false;

		GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);

		// Opening resets the selection and the cached count, then rebuilds the list and chooses a
		// target straight away.
		if(isShow)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

			m_nSel = 0;
			m_nPlayerCount = 0;

			m_objSelect = null;

			_UpdatePlayer();
			_SetPlayerTarget();
		}

		return true;
	}

	void Update ()
	{
		if(null == SACamera.g_camera)
			return;

		// A missing or inactive camera target forces the list to rebuild on the _UpdatePlayer call
		// just below.
		if(null == SACamera.g_camera.target || !SACamera.g_camera.target.gameObject.activeSelf)
		{
			m_nPlayerCount = 0;
		}

		// 플레이어 리스트 업데이트
		_UpdatePlayer();
	}

	void _UpdatePlayer ()
	{
		// Skips the rebuild when neither the player count nor the death count has changed since
		// the last one.
		if(m_nPlayerCount == GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count &&
			m_nDeathCount == GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
			return;

		m_listPlayer.Clear();

		Dictionary<int, SAObjectPlayer>.Enumerator ie = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
		while(ie.MoveNext())
		{
			if(null == ie.Current.Value)
				continue;

			// Players at 0 hp or below are left out, so only living players can be watched.
			if(0 >= ie.Current.Value.hp)
				continue;

			m_listPlayer.Add(ie.Current.Key);
		}

		m_nPlayerCount = GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count;
		m_nDeathCount = GSingletonMono<SAPlayManager>.Inst.deathTimeCount;

		_SetPlayerTarget();
	}

	void _SetPlayerTarget ()
	{
		int nCount = m_listPlayer.Count;
		// The loop runs backwards so that RemoveAt does not shift entries it has yet to check.
		while(0 < nCount)
		{
			--nCount;

			SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(m_listPlayer[nCount]);

			if(null == objPlayer || 0 >= objPlayer.hp)
				m_listPlayer.RemoveAt(nCount);
		}

		if(0 < m_listPlayer.Count)
		{
			// With 3 living players and m_nSel at 4, the target is entry 4 % 3 = 1.
			objPlayerTarget = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(m_listPlayer[m_nSel % m_listPlayer.Count]);
			if(null != objPlayerTarget) SACamera.g_camera.target = objPlayerTarget.tmCache;

			// Teams and name labels are refreshed only when the target changes, and the local
			// user's own player is skipped.
			if(m_objSelect != objPlayerTarget)
			{
				Dictionary<int, SAObjectPlayer>.Enumerator ie = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
				while(ie.MoveNext())
				{
					if(null == ie.Current.Value)
						continue;

					if(GSingletonPun<GPhotonManager>.Inst.localUser.ID == ie.Current.Key)
						continue;

					ie.Current.Value.team = GSingletonMono<SAPlayManager>.Inst.GetTeam(ie.Current.Key);
					ie.Current.Value.uiName.team = ie.Current.Value.team;
				}

				uiLabelDesc.text = string.Format(Localization.Get("TEXT_WATCH_PLAYER_VIEW"), objPlayerTarget.nickName);
				m_objSelect = objPlayerTarget;
			}
		}
		else
		{
			// With nobody alive there is no target, the label is cleared, and the camera keeps its
			// old target.
			objPlayerTarget = null;
			m_objSelect = null;

			uiLabelDesc.text = string.Empty;
		}
	}

	void _FitPosition ()
	{
		switch(SAUIFitManager.ratio)
		{
		// Only 16x9 and 16x10 move the bottom anchor; the other ratios keep its current position.
		case SAUIFitManager.E_RATIO._16x9:
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchorBottom.localPosition = new Vector3(0F, -270.0F, 0F);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			break;

		case SAUIFitManager.E_RATIO._4x3:
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			break;
		}
	}

	public void OnClickNextView ()
	{
		++m_nSel;
		_SetPlayerTarget();
	}

	public void OnClickExit ()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().OnClickExit();
	}
}
