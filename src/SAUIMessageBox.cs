/*
 * Shared message box. SetText chooses a one-line or two-line layout and an OK or Yes/No button
 * set, fills the labels and shows the box as a popup. Each button plays sfxID, or the basic button
 * sound when sfxID is NONE. It then runs its callback, or hides the box when no callback is set.
 * Hiding clears all three callbacks and sfxID, so callers set them again for each message.
 */
using UnityEngine;
/*--------------------------------------------------------------------------------------------------*/
public class SAUIMessageBox : GUIBase
{
	/// <summary>
	/// Total serves as the starting "nothing chosen" value, so the first buttonType assignment
	/// always toggles the button objects.
	/// </summary>
	public enum E_BUTTON_TYPE
	{
		OK = 0,
		YesNo,
		Total
	}

	public UILabel				uiLabelTitle;
	public UILabel				uiLabelMsgSingle;
	public UILabel[]			uiLabelMsgDual;
	public GameObject			goOK;
	public GameObject			goYes;
	public GameObject			goMsgSingle;
	public GameObject			goMsgDual;

	/// <summary>
	/// Zero means no layout chosen yet, so the first msgLIne assignment always applies.
	/// </summary>
	private int					m_nMsgLine								= 0;
	private E_BUTTON_TYPE		m_eButtonType							= E_BUTTON_TYPE.Total;
	/*----------------------------------------------------------------------------------------------*/
	public System.Action		callbackOK
	{
		get;
		set;
	}
	public System.Action		callbackYes
	{
		get;
		set;
	}
	public System.Action		callbackNo
	{
		get;
		set;
	}
	public SACSVSystemSound.E_ID	sfxID
	{
		get;
		set;
	}

	private int					msgLIne
	{
		set
		{
			// Repeated values are skipped. A value other than 1 or 2 is stored but leaves both
			// message groups as they were.
			if(m_nMsgLine != value)
			{
				m_nMsgLine = value;
				switch(m_nMsgLine)
				{
					case 1:
						goMsgSingle.SetActive(true);
						goMsgDual.SetActive(false);
						break;
					case 2:
						goMsgSingle.SetActive(false);
						goMsgDual.SetActive(true);
						break;
				}
			}
		}
	}
	public E_BUTTON_TYPE		buttonType
	{
		set
		{
			// Same pattern as msgLIne: a repeated value is skipped, and Total is stored without
			// toggling either button.
			if(m_eButtonType != value)
			{
				m_eButtonType = value;
				switch(m_eButtonType)
				{
					case E_BUTTON_TYPE.OK:
						goOK.SetActive(true);
						goYes.SetActive(false);
						break;
					case E_BUTTON_TYPE.YesNo:
						goOK.SetActive(false);
						goYes.SetActive(true);
						break;
				}
			}
		}
	}
	/*----------------------------------------------------------------------------------------------*/
	public override bool		Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(base.Show(IsShow, ePopup, eType) == false)
			return false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIMessageBox>(this, IsShow, ePopup);
		// Callbacks and sfxID are reset only on hide, after the base class accepts it.
		if(IsShow == false)
		{
			callbackOK = null;
			callbackYes = null;
			callbackNo = null;
			sfxID = SACSVSystemSound.E_ID.NONE;

			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE));
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));
		}
		return true;
	}
	/// <summary>
	/// Single-line message. The layout and buttons are set before Show, so the popup opens already
	/// arranged.
	/// </summary>
	public void					SetText(string title, string msg, E_BUTTON_TYPE buttonType)
	{
		msgLIne		= 1;
		this.buttonType	= buttonType;

		uiLabelTitle.text		= title;
		uiLabelMsgSingle.text	= msg;

		Show(true, E_POPUP_TYPE.Popup);
	}
	/// <summary>
	/// Two-line variant writing msg and dssc into uiLabelMsgDual[0] and [1].
	/// </summary>
	public void					SetText(string title, string msg, string dssc, E_BUTTON_TYPE buttonType)
	{
		msgLIne		= 2;
		this.buttonType	= buttonType;

		uiLabelTitle.text		= title;
		uiLabelMsgDual[0].text	= msg;
		uiLabelMsgDual[1].text	= dssc;

		Show(true, E_POPUP_TYPE.Popup);
	}
	/*----------------------------------------------------------------------------------------------*/
	// UI EVENT
	public void					OnClickOK()
	{
		if(sfxID == SACSVSystemSound.E_ID.NONE)
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		else
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(sfxID));

		// With a callback set, the box stays open unless the callback hides it.
		if(callbackOK != null)
			callbackOK();
		else
			Show(false, E_POPUP_TYPE.Total);
	}
	public void					OnClickYes()
	{
		if(sfxID == SACSVSystemSound.E_ID.NONE)
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		else
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(sfxID));

		if(callbackYes != null)
			callbackYes();
		else
			Show(false, E_POPUP_TYPE.Total);
	}
	public void					OnClickNo()
	{
		if(sfxID == SACSVSystemSound.E_ID.NONE)
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		else
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(sfxID));

		if(callbackNo != null)
			callbackNo();
		else
			Show(false, E_POPUP_TYPE.Total);
	}
}
