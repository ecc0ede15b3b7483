/*
 * Shows a blurred snapshot of the screen as the background behind a popup. GBlurManager builds the
 * texture and hands it back through OnBlurTextureCB. The blur panel is moved under the requesting
 * popup's parent, two depths below that popup. The screen fade panel is disabled while the blur
 * texture is up and enabled again whenever a blur show or hide succeeds. The texture is resized to
 * the screen in UI units at load and on every resize.
 */
using UnityEngine;

public class SAUIScreenBlur : GUIBase
{
    public UITexture    uiTextureBG;
    public float        duration    = 0.3f;
    
    public override void Awake()
    {
        base.Awake();

        GSingletonMono<GBlurManager>.Inst.callbackTexture       = this.OnBlurTextureCB;
        GSingletonMono<GBlurManager>.Inst.duration              = 0.3f;
        
        _OnResizeCB();
        
        GSingletonMono<SAUIFitManager>.Inst.callbackResize      += this._OnResizeCB;
    }
    
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if(IsShow)
        {
            // Hidden before showing, so a texture from an earlier blur is not seen until
            // OnBlurTextureCB supplies the new one.
            this.uiTextureBG.gameObject.SetActive(false);
        }
        
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return	false;
        }
        
        return true;
    }
    
    public void Show(bool isActive, Camera camera, GUIBase uiParent = null, bool useTexture = false, float startDelay = 0f)
    {
        // A request to close a blur that is not shown is ignored.
        if(false == isActive && false == this.isShow)
        {
            return;
        }
        
        // Replaces the 0.3 set in Awake with this component's duration on every call.
        GSingletonMono<GBlurManager>.Inst.duration      = this.duration;
        
        if(GSingletonMono<GBlurManager>.Inst.Show(isActive, camera, useTexture, startDelay, uiParent))
        {
            if(true == isActive)
            {
                this.Show(true, E_POPUP_TYPE.Fixed);
            }
            else
            {
                this.uiTextureBG.gameObject.SetActive(false);
            }
            
            if(true == GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().isShow)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().nguiPanel.enabled	= true;
            }
        }
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
        
        this.uiTextureBG.gameObject.SetActive(false);
    }
    
    
    void    OnBlurTextureCB(Texture2D tex, GUIBase uiParent)
    {
        this.uiTextureBG.mainTexture    = tex; 
        this.uiTextureBG.gameObject.SetActive(true);
        
        if(null != uiParent && null != uiParent.nguiPanel)
        {
            this.parent         = uiParent.tmCache.parent;
            // Two below the parent, so it sits beneath a screen fade placed one below that same
            // popup.
            this.nguiPanel.depth= uiParent.nguiPanel.depth -2;
        }
        
        if(true == GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().isShow)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().nguiPanel.enabled = false;
        }
    }
    
    void    _OnResizeCB()
    {
        // Converts pixels to UI units; for example, a 2160-pixel-wide screen with
        // pixelSizeAdjustment 0.5 gives a width of 1080. The height is taken directly from the
        // root's active height.
        this.uiTextureBG.width  = (int) (Screen.width * UIRoot.list[0].pixelSizeAdjustment);
        this.uiTextureBG.height = UIRoot.list[0].activeHeight;
    }
}
