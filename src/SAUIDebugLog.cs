/*
 * Shows a text message in a popup under the UI manager's top transform. Log and OnErrorCB both
 * rewind the scroll view, replace the label text and open the popup, and OnClickOK closes it.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// @file SAUIDebugLog.cs
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// @class SAUIDebugLog
/// </summary>
public class SAUIDebugLog : GUIBase {
    public UILabel          uiLabelLog;
    public UIScrollView     uiScrollView;

    // @cond
    //---------------------------------------------------------------------------
    // override <GUIBase>
    //---------------------------------------------------------------------------
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if( false==base.Show(IsShow, ePopup, eType) ) return false;

        // The popup is reparented under the manager's top transform on every successful show, not
        // once in Awake.
        if( isShow ) parent = SAUIManager.Inst.tmTop;
        return true;
    }

    public void OnClickOK()
    {
        Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Default);
    }
    public void Log(string log)
    {
        // The view is rewound before the new text is set, so a long earlier log does not leave it
        // scrolled partway down.
        uiScrollView.ResetPosition();
        uiLabelLog.text = log;
        Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Default);
    }

    public void OnErrorCB(string log)
    {
        uiScrollView.ResetPosition();
        uiLabelLog.text = log;
        Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Default);
    }
    // @endcond
}
