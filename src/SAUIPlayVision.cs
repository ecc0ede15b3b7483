/*
 * Runs a full-screen vision overlay through GUIGuideRect. Awake sets the rect to world mode with
 * size 500 and an end callback, and stretches the background over the screen. Show(true) aims the
 * rect at the local player's transform, so myPlayer must exist whenever it is shown. PlayForward
 * and PlayReserve set a direction and show the panel, and a finished Reverse run hides it again.
 */
using UnityEngine;

public class SAUIPlayVision : GUIBase
{
    public GUIGuideRect uiGuideRect;
    public UISprite uiSpriteVisionBg;

    /// <summary>
    /// Extra UI units added to both the width and the height of the background.
    /// </summary>
    public int nSidePad = 2;

    //=========================================================
    // <super Member Function>
    //=========================================================
    public override void Awake()
    {
        base.Awake();

        uiGuideRect.isUI = false;
        uiGuideRect.localPos = new Vector3(0.0f, 0.0f, 0.0f);
        uiGuideRect.RECT_SIZE = 500.0f;
        uiGuideRect.callbackEnd = OnEndGuidRectCB;

        _ResizeUISprite();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            uiGuideRect.target = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache;
        }

        return true;
    }

    //=========================================================
    // <public Member Function>
    //=========================================================
    public void PlayForward()
    {
        uiGuideRect.dir = GUIGuideRect.E_DIR.Forward;

        Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }

    //=========================================================
    public void PlayReserve()
    {
        // 해제 처리
        uiGuideRect.dir = GUIGuideRect.E_DIR.Reverse;

        Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }

    //=========================================================
    // <private Member Function>
    //=========================================================
    void _ResizeUISprite()
    {
        // Width converts screen pixels to UI units with pixelSizeAdjustment; height uses the
        // root's activeHeight directly.
        uiSpriteVisionBg.width = (int)(Screen.width * UIRoot.list[0].pixelSizeAdjustment) + nSidePad;
        uiSpriteVisionBg.height = UIRoot.list[0].activeHeight + nSidePad;
    }

    //=========================================================
    // <private Callback Member Function>
    //=========================================================
    void OnEndGuidRectCB(GUIGuideRect.E_DIR dir)
    {
        // Only the end of a Reverse run hides the panel; a finished Forward run leaves the overlay
        // up.
        switch(dir)
        {
            //=====================================================
            // 종료
            //=====================================================
            case GUIGuideRect.E_DIR.Reverse:
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            break;
        }
    }
}
