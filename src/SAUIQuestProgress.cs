/*
 * Shows a notice with the quest text and an animated progress bar that slides in from above. After
 * three seconds it slides back, and it hides itself when that reverse tween ends.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// @file SAUIQuestProgress.cs
///////////////////////////////////////////////////////////////////////////////

/// <summary>
/// @class SAUIQuestProgress
/// </summary>
public class SAUIQuestProgress : GUIBase {
    public UILabel      uiLabelText;

    public UIProgressBar             uiProgressBar;
    public UILabel                  uiLabelProgress;
    public GUIValueAnimation        uiValueAniValue;
    public TweenPosition            tweenPosition;
    
    // @cond
    //---------------------------------------------------------------------------
    // override <GUIBase>
    //---------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        // The notice is parented to the top transform once, at creation.
        parent = SAUIManager.Inst.tmTop;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        base.Show(IsShow, ePopup, eType);

        if( IsShow )
        {
	        GSoundManager.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.SYSTEM_MESSGE));

			// The start value is the progress before the latest gain: with progress 7 and
			// progressNotice 2, the bar animates from 5 to 7 out of targetCount.
			int nValue = GSingletonMono<SAQuestManager>.Inst.progress - GSingletonMono<SAQuestManager>.Inst.progressNotice;
			GSingletonMono<SAQuestManager>.Inst.SetText(uiLabelText);

			// value bar 구동
			uiValueAniValue.value = nValue;
			uiValueAniValue.target = GSingletonMono<SAQuestManager>.Inst.progress;
			uiValueAniValue.progressBarTotal = GSingletonMono<SAQuestManager>.Inst.targetCount;		
			uiValueAniValue.enabled = true;

			// While the play result screen is open, the notice sits 400 units to the left. Either
			// way it drops 200 units into place.
			if( GUIManager.Inst.Get<SAUIPlayResult>().isShow )
			{
				tweenPosition.from = new Vector3(-400.0f, 200.0f, 0.0f);
				tweenPosition.to = new Vector3(-400.0f, 0.0f, 0.0f);
			}
			else
			{
				tweenPosition.from = new Vector3(0.0f, 200.0f, 0.0f);
				tweenPosition.to = new Vector3(0.0f, 0.0f, 0.0f);
			}

			// A reversed tween is turned back to forward before ResetToBeginning, so each show
			// restarts the slide-in from the top.
			if (tweenPosition.direction == AnimationOrTween.Direction.Reverse) 
			{
				tweenPosition.PlayReverse();
			}
			tweenPosition.PlayForward();
			tweenPosition.ResetToBeginning();

			// Cancelling first makes repeated shows restart the three-second timer.
			CancelInvoke("_InvokeReverse");
			Invoke("_InvokeReverse", 3.0f);
		}
        else
        {
		    CancelInvoke("_InvokeReverse");
		}
        return true;
	}

    private void _InvokeReverse()
    {
		tweenPosition.PlayReverse();
    }   

	public void OnEndTweenPosition()
	{
		// Only the end of the reverse slide hides the popup; the end of the slide-in is ignored.
		if(tweenPosition.direction == AnimationOrTween.Direction.Reverse)
		{
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}
    // @endcond
}
