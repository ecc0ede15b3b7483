/*
 * Shows a popup that asks the server for an account-link code, displays it in upper case and
 * counts its lifetime down once per second. When the count reaches zero, the popup closes itself.
 * Show clears both labels and shows the wait indicator before it sends the request. The response
 * callback hides the indicator, fills in the code and starts the repeating _OnInvokeLimitTime
 * countdown from a configured number of seconds. m_nTime is the only state shared by the callback
 * and the countdown, and closing the popup cancels the countdown.
 */
using UnityEngine;
using BestHTTP;

public class SAUIDeviceCode : GUIBase
{
    public UILabel              uiLabelTime;
    public UILabel              uiLabelCode;
    public GameObject           goWait;
    
    /// <summary>
    /// Seconds left before the code expires. The response callback sets it and each
    /// _OnInvokeLimitTime tick lowers it by one.
    /// </summary>
    private int                 m_nTime = 0;

    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
        if(false == base.Show(IsShow, ePopup, eType))
		{
			return	false;
		}
        
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIDeviceCode>(this, IsShow, ePopup);
        
        if(true == IsShow)
		{
            this.uiLabelTime.text   = string.Empty;
            this.uiLabelCode.text   = string.Empty;
            this.goWait.SetActive(true);
            
            SAWeb.Request<NetBase.AccountLinkCode.Req>(OnWebResponseAccountLinkCodeCB, new NetBase.AccountLinkCode.Req());
            
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false);
        }
        else
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false);
            
            // Without this, the repeating countdown would keep ticking and updating the label
            // after the popup is hidden.
            this.CancelInvoke("_OnInvokeLimitTime");
        }
        
        return	true;
    }
    
    void    _OnInvokeLimitTime()
    {
        // The repeat starts with no delay, so a configured 60 shows 59 on the first tick. The
        // popup closes on the 60th tick, when the count hits 0.
        this.m_nTime--;
        
        if(0.0f >= this.m_nTime)
        {
            this.Show(false, E_POPUP_TYPE.Total);
        }
        else
        {
            this.uiLabelTime.text	= string.Format(Localization.Get("TEXT_LINK_DEVICE_CODE_TIME"), this.m_nTime);
        }
    }
    
    public void OnClickClose()
    {
        this.Show(false, E_POPUP_TYPE.Total);
    }
    
    void    OnWebResponseAccountLinkCodeCB(HTTPRequest req, HTTPResponse resp)
	{
        this.goWait.SetActive(false);
        
        NetBase.AccountLinkCode.Ack    ack;
        
        switch(SAWeb.Response<NetBase.AccountLinkCode.Ack>(req, resp, out ack))
        {
            case SAWeb.E_RESPONSE.Success :
                    this.uiLabelCode.text   = ack.Code.ToUpper();
                    
                    this.m_nTime    = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.LINK_DEVICE_CODE_EXPIRE_TIME);
                    
                    this.InvokeRepeating("_OnInvokeLimitTime", 0.0f, 1.0f);
                break;
                
            case SAWeb.E_RESPONSE.Server :
            case SAWeb.E_RESPONSE.Web :
            case SAWeb.E_RESPONSE.Json :
                    SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
        
    }
}
