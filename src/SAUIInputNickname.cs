/*
 * Nickname entry popup. Show registers it with the screen fade and popup manager, writes the hint
 * text and clears the field. OnClickOk checks the name locally and sends an update request.
 * OnWebResponseNickUpdateCB applies the result. A wait popup is shown before the request and
 * hidden in the callback, so those two calls must stay paired.
 */
using UnityEngine;
using BestHTTP;
/*--------------------------------------------------------------------------------------------------*/
public class SAUIInputNickname : GUIBase
{
	public UIInput uiInputNickname;
	public UILabel uiLabelDesc;
	/*----------------------------------------------------------------------------------------------*/
	// MonoBehaviour
	public SAUIInputNickname()
	{}
	public override void			Awake()
	{
		base.Awake();

		// UI
		uiInputNickname.characterLimit = SAConfig.NICKNAME_MAX_LENGTH;
	}
	/*----------------------------------------------------------------------------------------------*/
	public override bool		Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// When the base class refuses the show or hide, none of this popup's own setup runs.
		if(base.Show(IsShow, ePopup, eType) == false)
			return false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIInputNickname>(this, IsShow, ePopup);

		// Both rule texts go in the description, one per line, on every show and hide.
		uiLabelDesc.text = string.Format("{0}\n{1}", Localization.Get("TEXT_INPUT_NICKNAME_ERROR_LONG"), Localization.Get("TEXT_INPUT_NICKNAME_ERROR_SLANG"));
		if(IsShow == true)
			uiInputNickname.value = string.Empty;
		return true;
	}

	/*----------------------------------------------------------------------------------------------*/
	// UI EVENT
	public void					OnClickOk()
	{
		string sNickName = uiInputNickname.value;
		// Length is checked first so an over-long name gets the length message rather than the
		// slang one. If the limit were 8, a 9-character name would stop here.
		if(SAConfig.NICKNAME_MAX_LENGTH < sNickName.Length)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_INPUT_NICKNAME_ERROR_LONG"));
			return;
		}
		// Empty input, names failing the nickname check and names containing a filtered word all
		// share the slang message.
		if(string.IsNullOrEmpty(sNickName) == true ||
			SAWordFilter.IsValidNickname(sNickName) == false ||
			SAWordFilter.HasBadWord(sNickName) == true)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_INPUT_NICKNAME_ERROR_SLANG"));
			return;
		}

		// The field is cleared before the request goes out, so it is empty whatever the outcome.
		uiInputNickname.value = string.Empty;
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);

		SAWeb.Request<NetBase.NickUpdate.Req>(new OnRequestFinishedDelegate(this.OnWebResponseNickUpdateCB), new NetBase.NickUpdate.Req(sNickName));
	}
	/*----------------------------------------------------------------------------------------------*/
	// 웹 응답 콜백
	private void				OnWebResponseNickUpdateCB(HTTPRequest req, HTTPResponse resp)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total);

		NetBase.NickUpdate.Ack ack = null;
		// Success and Local both log the input action and close the popup. Only Success stores the
		// returned nickname and asks the lobby for the day-pass attendance check.
		switch(SAWeb.Response<NetBase.NickUpdate.Ack>(req, resp, out ack))
		{
			case SAWeb.E_RESPONSE.Success:
				// 닉네임 세팅
				GSingletonMono<SAUserManager>.Inst.nickName = ack.Nick;
				// 최초 패스 참여 확인
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().RequestAttendOnDayPass(false);

				SAActon.Log(SAActon.E_TYPE.NicknameInput, 0, 1);

				Show(false, E_POPUP_TYPE.Total);
				break;
			case SAWeb.E_RESPONSE.Local:
				SAActon.Log(SAActon.E_TYPE.NicknameInput, 0, 1);

				Show(false, E_POPUP_TYPE.Total);
				break;
			case SAWeb.E_RESPONSE.Server:
				// A duplicate-name server error keeps this popup open and shows a message box over
				// it. Any other server error goes to SAWeb.Disconnect with the request address.
				if(ack.Err.Equals("duplicate_nickname") == true)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_INPUT_NICKNAME_ERROR_EXIST"), SAUIMessageBox.E_BUTTON_TYPE.OK);
				}
				else
					SAWeb.Disconnect(req.Uri.ToString());
				break;
			// Web and JSON failures take the same disconnect path as unrecognised server errors.
			case SAWeb.E_RESPONSE.Web:
			case SAWeb.E_RESPONSE.Json:
				SAWeb.Disconnect(req.Uri.ToString());
				break;
		}
	}
}
