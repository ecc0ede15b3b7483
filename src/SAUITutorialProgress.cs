using UnityEngine;

/// <summary>
/// 튜토리얼 진행 목표 표시. Shows the current step's progress text, with "count/target" when
/// the step has to be done more than once. play shows or hides it.
/// </summary>
public class SAUITutorialProgress : GUIBase
{
	public UILabel uiLabelText;
	public UILabel uiLabelCount;

	private bool m_IsPlay = false;

	public bool play
	{
		get
		{
			return m_IsPlay;
		}
		set
		{
			m_IsPlay = value;
			if (value)
			{
				Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			}
			else
			{
				Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}

	/// <summary>
	/// maxCount of 1 or less shows no counter.
	/// </summary>
	public void SetData(string text, int count, int maxCount)
	{
		uiLabelText.text = text;
		if (1 < maxCount)
		{
			uiLabelCount.text = string.Format("{0}/{1}", Mathf.Min(count, maxCount), maxCount);
		}
		else
		{
			uiLabelCount.text = string.Empty;
		}
	}
}
