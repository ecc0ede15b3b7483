/*
 * Dims the screen behind popups, keeping a list of the popups that asked for the fade, sorted by
 * GUIManager.CompDepth. Show(bool, GUIBase) adds or removes a popup. Update follows the last
 * entry: it fades in when the first one arrives and places the fade panel one depth below that
 * entry. Once the list is empty, it fades out and disables itself. When the reverse fade ends,
 * OnEndTweenAlpha hides the panel, which also clears the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SAUIScreenFade : GUIBase
{
	public new TweenAlpha	        tweenAlpha;
    public GameObject               goAnchor;
    
    public System.Action            callbackFadeIn;
    public System.Action            callbackFadeOut;
    
    private GUIBase                 m_uiCurrent		= null;
    private List<GUIBase>           m_listParent    = new List<GUIBase>();

    
    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        base.Show(IsShow, ePopup, eType);
        
        if(false == IsShow)
        {
            this.m_listParent.Clear();          
            this.m_uiCurrent    = null;
        }
        
        return true;
    }
    
	void	Update()
	{
		if(0 == this.m_listParent.Count)
		{    
            this.enabled           = false;
			this.tweenAlpha.PlayReverse();
		}
		else
		{		
			GUIBase guiLast	= this.m_listParent[this.m_listParent.Count -1];
			
			if(this.m_uiCurrent != guiLast)
			{
				if(null == this.m_uiCurrent)
				{
                    this.goAnchor.SetActive(true);
					this.tweenAlpha.PlayForward();
					// Resetting after PlayForward restarts the forward fade from its beginning
					// instead of from wherever an earlier fade stopped.
					this.tweenAlpha.ResetToBeginning();
				}
				
				this.nguiPanel.depth 	= guiLast.nguiPanel.depth -1;
				this.m_uiCurrent		= guiLast;
			}
        }
	}
	
	public void	Show(bool isActive, GUIBase uiParent)
	{
		if(true == isActive)
		{
            if(null != this.callbackFadeOut)
            {
                this.callbackFadeOut();
            }
            
			this.enabled   = true;
			
			// The first parent hides the anchor and stops the tween. Update then starts the
			// fade-in fresh when it sees the new entry.
			if(0 == this.m_listParent.Count)
			{
				this.m_uiCurrent    = null;

				this.goAnchor.SetActive(false);
                this.enabled = true;
				this.tweenAlpha.enabled = false;
            }
            // Duplicates are not checked, so a popup added twice must be removed twice before the
            // fade goes away.
            this.m_listParent.Add(uiParent);
            this.m_listParent.Sort(new GUIManager.CompDepth());
        }
        else
		{
            if(null != this.callbackFadeIn)
            {
                this.callbackFadeIn();
            }
            
            this.m_listParent.Remove(uiParent);
		}
        
        this.Show(true, E_POPUP_TYPE.Fixed);
	}
	
    public void		OnEndTweenAlpha()
    {
        if(this.tweenAlpha.direction == AnimationOrTween.Direction.Reverse)
		{
            this.Show(false, E_POPUP_TYPE.Total);
        }
    }
}
