/*
 * Lets the user type an account-link code and sends it to the server. When the server or a local
 * check rejects it, an animated error replaces the title. Show clears the input and hides the
 * error. OnClickOK sends the request only for non-empty input and restores the title first. The
 * response callback then does nothing, plays the error animation, or disconnects. When the error
 * fade ends, OnEndTweenError brings the title back.
 */
using UnityEngine;
using BestHTTP;

public class SAUIDeviceCodeInput : GUIBase
{
    public UIInput              uiInputCode;
    public GameObject           goTitle;
    public TweenAlpha			tweenAlphaError;

    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
        if(false == base.Show(IsShow, ePopup, eType))
		{
			return	false;
		}
        
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIDeviceCodeInput>(this, IsShow, ePopup);
        
        if(true == IsShow)
		{
            this.uiInputCode.value  = string.Empty;
            this.tweenAlphaError.gameObject.SetActive(false);
            
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false);
        }
        else
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false);
        }
        
        return	true;
    }
    
    public void		OnEndTweenError()
    {
        this.goTitle.SetActive(true);
        this.tweenAlphaError.gameObject.SetActive(false);
    }
    
    public void OnClickOK()
    {
        // An empty input sends nothing and leaves the title and error display as they are.
        if(true == string.IsNullOrEmpty(this.uiInputCode.value))
        {
            return;
        }
        
        this.goTitle.SetActive(true);
        this.tweenAlphaError.gameObject.SetActive(false);
        
        SAWeb.Request<NetBase.AccountLink.Req>(this.OnWebResponseAccountLinkCB, new NetBase.AccountLink.Req(this.uiInputCode.value));
    }
    
    public void OnClickCancel()
    {
        this.Show(false, E_POPUP_TYPE.Total);
    }
    
    void    OnWebResponseAccountLinkCB(HTTPRequest req, HTTPResponse resp)
	{
        NetBase.AccountLink.Ack ack;
        
        switch(SAWeb.Response<NetBase.AccountLink.Ack>(req, resp, out ack))
        {
            case SAWeb.E_RESPONSE.Success :
                // This callback changes nothing on success; the popup is not closed from here.
                break;
                
            case SAWeb.E_RESPONSE.Server :
            case SAWeb.E_RESPONSE.Local :
                    // Clearing the input and restarting the tween from its beginning lets a
                    // repeated rejection replay the full error fade.
                    this.uiInputCode.value  = string.Empty;
                    this.goTitle.SetActive(false);
                    this.tweenAlphaError.gameObject.SetActive(true);
                    this.tweenAlphaError.ResetToBeginning();
                    this.tweenAlphaError.PlayForward();
                break;
                
            case SAWeb.E_RESPONSE.Web :
            case SAWeb.E_RESPONSE.Json :
                    SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }
}
