/*
 * Catches clicks for the tutorial on a full-screen background and logs them as Clicked. Each frame
 * it keeps its button active and registered with UICamera.SetCheckPressed. It hides the button
 * instead while SAUITutorialIndicator is shown and has registered its own target. Hiding clears
 * the registration.
 */
using UnityEngine;

public class SAUITutorialClickBG : GUIBase
{
	public GameObject goButton;
	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			goButton.SetActive(true);
		}
		else
		{
			UICamera.ResetCheckPressed();
		}
		return true;
	}
	private void Update()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().isShow && GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().isCheckPressed)
		{
			goButton.SetActive(false);
		}
		else
		{
			goButton.SetActive(true);
			UICamera.SetCheckPressed(goButton);
		}
	}
	public void OnClickBG()
	{
		SAActon.Log(SAActon.E_TYPE.Clicked);
	}
}
