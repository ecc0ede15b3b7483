/*
 * Shows a localized message that fades in, stays for duration seconds, then fades out while
 * sliding away. Each Show overload puts the toast back at the slide's start, restarts the fade and
 * sets the text. When the forward fade ends, OnEndTweenAlpha schedules _OnInvokeDuration, which
 * reverses the fade and starts the slide. OnEndTweenPosition then rewinds the slide. The text ID
 * and any format argument are kept, so OnLocalize can rebuild the label when the language changes.
 */
using UnityEngine;

public class SAUIToastMessage : GUIBase
{
	public UILabel						uiLabelMessage;

	public	TweenAlpha					tweenAlpha;
	public	TweenPosition				tweenPos;
    	
	public	float						duration        = 3.0f;
    private object                      m_objParam      = null;
    private string                      m_strTextID     = string.Empty;
	
	
	public override void Awake()
	{
		base.Awake();
		
		this.parent		= GSingletonMono<SAUIManager>.Inst.tmTop;
		// The slide starts from where the toast sits at load time, and every Show moves it back
		// there.
		this.tweenPos.from.y	= this.tmCache.localPosition.y;
	}
    
    public string   textID
    {
        set
        {
            // The same ID is not looked up again, so OnLocalize blanks m_strTextID before
            // reassigning it to force a refresh.
            if(this.m_strTextID != value)
            {
                this.m_strTextID            = value;
                this.uiLabelMessage.text    = Localization.Get(value);
            }
        }
    }
    
    public override void    OnLocalize()
    {
        base.OnLocalize();
        
        if(false == string.IsNullOrEmpty(this.m_strTextID))
        {
            string	strTextID	= this.m_strTextID;
            
            if(null != this.m_objParam)
            {
                this.uiLabelMessage.text    = string.Format(Localization.Get(strTextID), this.m_objParam);
            }
            else
            {
                this.m_strTextID = string.Empty;
                this.textID      = strTextID;
            }
        }
    }

    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
        // Plays on every call, including requests to hide.
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.SYSTEM_MESSGE), false);

		// Stops a pending hide from an earlier toast, so a new message gets its full duration. It comes
		// before base.Show, which answers false for a toast already shown (it stays so after its fade-out).
		base.CancelInvoke("_OnInvokeDuration");

        if(false == base.Show(IsShow, ePopup, eType))
		{
			return	false;
		}
		
		return	true;
	}
	
	public void	Show(string textID)
	{
        this.tmCache.localPosition  = this.tweenPos.from;

        this.tweenAlpha.PlayForward();
        this.tweenAlpha.ResetToBeginning();
        
        // Cleared so that OnLocalize does not format this message with an argument left from an
        // earlier toast.
        this.m_objParam             = null;
        this.textID                 = textID;
		
		this.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
	}
	
    public void	Show(string textID, object param)
    {
        this.tmCache.localPosition  = this.tweenPos.from;
        		
        this.tweenAlpha.PlayForward();
        this.tweenAlpha.ResetToBeginning();

        this.m_strTextID            = textID;
        this.m_objParam             = param;
        this.uiLabelMessage.text    = string.Format(Localization.Get(this.m_strTextID), this.m_objParam);
        
        this.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
    }
	
    public void		OnEndTweenPosition()
    {
        this.tweenPos.ResetToBeginning();
    }
	public void	OnEndTweenAlpha()
	{
		if(this.tweenAlpha.direction == AnimationOrTween.Direction.Forward)
		{
			this.CancelInvoke("_OnInvokeDuration");
			this.Invoke("_OnInvokeDuration", this.duration);
		}
	}
	
	void	_OnInvokeDuration()
	{
		this.tweenAlpha.PlayReverse();
        this.tweenPos.PlayForward();
	}
}
