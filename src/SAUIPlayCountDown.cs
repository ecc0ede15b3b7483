/*
 * Counts leftTime down on a label. After Show(true), a 0.1-second repeating tick shows the
 * rounded-up value and restarts every child tween. At zero it hides the popup, which cancels the
 * tick.
 */
using UnityEngine;

public class SAUIPlayCountDown : GUIBase
{
	public UILabel	uiLabelCount;
	public	float				leftTime{get;set;}

	private UITweener[]			m_uiTween;
	
	public override void Awake()
	{
		base.Awake();

		m_uiTween	= GetComponentsInChildren<UITweener>();
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(false == base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if(IsShow)
		{
			// The first tick waits leftTime's offset from its rounded value, e.g. 3.2 gives 0.2 s.
			InvokeRepeating("_OnInvokeCountDown", leftTime-Mathf.Round(leftTime), 0.1f);
		}
		else
		{
			CancelInvoke();
		}

		return true;
	}

	void _OnInvokeCountDown()
	{		
		if(0 >= leftTime)
		{
			Show(false, E_POPUP_TYPE.Total);
		}
		else
		{
			uiLabelCount.text = Mathf.CeilToInt(leftTime).ToString();

			for(int i = 0; i < m_uiTween.Length; ++i)
			{
				m_uiTween[i].ResetToBeginning();
				m_uiTween[i].PlayForward();
			}
		}

		leftTime -= 0.1f;
	}
}
