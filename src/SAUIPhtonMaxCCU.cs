/*
 * Wait popup shown when the Photon server is at its concurrent-user limit. type shows a community
 * button for Web and Login or a cancel button for InGame. Show animates trailing dots on the wait
 * label every half second. For Login it also clears the manager's reconnect flag and retries the
 * connection every five seconds until connected. Hiding stops both the dots and the retries.
 */
using System.Collections;
using UnityEngine;
using Photon;
/*--------------------------------------------------------------------------------------------------*/
public class SAUIPhtonMaxCCU : GUIBase
{
	public enum E_TYPE
	{
		Web = 0,
		Login,
		InGame,
		Total
	}
	public UILabel					uiLabelWait;
	public GameObject				goCafe;
	public GameObject				goCancel;

	private int						m_nCount			= 0;
	private E_TYPE					m_eType				= E_TYPE.Total;
	/*----------------------------------------------------------------------------------------------*/
	public E_TYPE					type
	{
		set
		{
			if(m_eType != value)
			{
				m_eType = value;
				switch(m_eType)
				{
					case E_TYPE.Web:
					case E_TYPE.Login:
						goCafe.SetActive(true);
						goCancel.SetActive(false);
						break;
					case E_TYPE.InGame:
						goCafe.SetActive(false);
						goCancel.SetActive(true);
						break;
				}
			}
		}
	}
	/*----------------------------------------------------------------------------------------------*/
	// GUIBase
	public override bool			Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// This runs before base.Show, so the flag is cleared even when the base class refuses to
		// show.
		if(IsShow == true && m_eType == E_TYPE.Login)
			GSingletonPun<GPhotonManager>.Inst.isReConnect = false;

		if(base.Show(IsShow, ePopup, eType) == false)
			return false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIPhtonMaxCCU>(this, IsShow, ePopup);


		if(IsShow == true)
		{
			InvokeRepeating("_OnInvokeWait", 0.0f, 0.5f);
			if(m_eType == E_TYPE.Login)
				StartCoroutine(OnReconnect());
		}
		else
		{
			CancelInvoke("_OnInvokeWait");
			StopAllCoroutines();
		}
		return true;
	}
	/*----------------------------------------------------------------------------------------------*/
	// LOGIN
	private void					_OnInvokeWait()
	{
		// Existing dots are stripped and the count cycles 1, 2, 3, 0. The label therefore shows
		// one, two, three, then no dots.
		string sWait = uiLabelWait.text.Replace('.', ' ').Trim();

		m_nCount++;
		if(3 < m_nCount)
			m_nCount = 0;
		for(int i = 0; i < m_nCount; ++i)
			sWait += ".";
		uiLabelWait.text = sWait;
	}
	private IEnumerator				OnReconnect()
	{
		WaitForSeconds delay = new WaitForSeconds(5.0f);
		// Connection is checked first, and each retry comes five seconds after the previous check.
		while(false == GSingletonPun<GPhotonManager>.Inst.connected)
		{
			yield return delay;
			SASceneLogin.ReconnectPhoton();
		}
	}

	/*----------------------------------------------------------------------------------------------*/
	// UI EVENT
	public void						OnClickCafe()
	{
		// Disconnects before opening the external community page.
		GSingletonPun<GPhotonManager>.Inst.Disconnect();
		Application.OpenURL("https://community.studio.example/");
	}
	public void						OnClickCancel()
	{
		// Cancel disconnects, hides, destroys the play manager and loads the login scene, in that
		// order.
		GSingletonPun<GPhotonManager>.Inst.Disconnect();
		Show(false, E_POPUP_TYPE.Total);
		GSingletonMono<SAPlayManager>.Inst.Destroy();
		GChangeScene.Run("SceneLogin");
	}
}
