/*
 * Shows the respawn countdown for the followed player: a description, a progress bar and a time
 * label. Show(true) grays the screen and starts OnUpdate, which refreshes the label every 0.1 s
 * and hides the popup when time runs out, while Update moves the bar each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayRespawn : GUIBase {

	public UILabel uiLabelDesc;
	public UILabel uiLabelTime;
	public UIProgressBar uiProgressBar;

	/// <summary>
	/// Seconds until respawn from millisecond timestamps; for example, 12500 and 10000 give 2.5. It
	/// is read only after _IsUpdate confirms a followed player.
	/// </summary>
	public float leftTime { get { return ((float)GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.respawnTimestamp - (float)GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f; } }

	float m_fRespawnTime;
	int	  m_nLeftTime;

	public override void OnLocalize()
	{
		base.OnLocalize();

		if (null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
		{
			// The target's death count selects the respawn time from the CSV, and both fill the
			// text.
			int cnt = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.index);
			float respawnTime = GSingleton<SACSVManager>.Inst.inGameRespawn.GetData(cnt);
			uiLabelDesc.text = string.Format(Localization.Get("TEXT_RESPAWN_ADD_TIME"), cnt, respawnTime);
		}
	}

	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType)) return false;

		if (IsShow)
		{
			OnLocalize();
			m_nLeftTime = 0;
			// Total respawn time, used as the denominator for the bar.
			m_fRespawnTime = GSingletonMono<SAPlayManager>.Inst.GetPlayerRespawnTime(GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.index);

			GSingletonMono<SAPlayManager>.Inst.grayscaleTarget = 1f;
			// Records that this popup raised the grayscale, so hiding lowers it only in that case.
			m_IsRespawn = true;

			if (null == m_coroutineUpdate)
				m_coroutineUpdate = StartCoroutine(OnUpdate());
		}
		else
		{
			if (m_IsRespawn)
			{
				GSingletonMono<SAPlayManager>.Inst.grayscaleTarget = 0f;
				m_IsRespawn = false;
			}

			if(null != m_coroutineUpdate)
			{
				StopCoroutine(m_coroutineUpdate);
				m_coroutineUpdate = null;
			}
		}

		return true;
	}

	void Update()
	{
		if (false == _IsUpdate()) return;

		float nLeftTime = leftTime;
		// The bar shrinks toward 0; for example, 2.5 of 5 seconds left gives 0.5.
		uiProgressBar.value = Mathf.Clamp01(nLeftTime / m_fRespawnTime);
	}

	Coroutine m_coroutineUpdate;
	bool m_IsRespawn;

	bool _IsUpdate() {
		if (false == GSingletonPun<GPhotonManager>.Inst.inRoom) return false;
		if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp) return false;
		if (null == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget) return false;
		return true;
	}

	IEnumerator OnUpdate()
	{
		var delay = new WaitForSeconds(0.1f);
		yield return null;

		while (isShow)
		{
			if (_IsUpdate())
			{
				float nLeftTime = leftTime;
				// Once the time reaches zero the loop ends and the popup hides itself.
				if (0f >= nLeftTime) break;

				int nNow = Mathf.RoundToInt(nLeftTime);
				if (m_nLeftTime != nNow)
					uiLabelTime.text = string.Format("{0:N0}", GUIManager.TimeToString(nNow));
			}

			yield return delay;
		}

		// Cleared before Show(false) so that Show does not stop this running coroutine.
		m_coroutineUpdate = null;

		Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
	}
}
