/*
 * Plays one message line through NGUI tweens. SetText restarts the show tweens and leaves the fade
 * tween disabled until OnEndTweenShow starts it. FlickerText, OnEndTweenFlicker and
 * OnInvokeStartDelay loop the fade as a blink until StopFlciker.
 */
using UnityEngine;

public class SAUIPlayMessageItem : MonoBehaviour
{
	public TweenAlpha	tweenAlpha;
	public UITweener[]	tweenActive;
	public UILabel		uiLabelMessage;

	private float	m_fTweenAlphaDelay;
	private int		m_nRepeatCount;

	private void Awake()
	{
		// The fade delay is kept so SetText can restore it after a caller clears it.
		m_fTweenAlphaDelay	= tweenAlpha.delay;
		uiLabelMessage.text	= string.Empty;
	}

	public void SetText( string message, Color color )
	{
		uiLabelMessage.color	= color;
		uiLabelMessage.text		= message;

		gameObject.SetActive( true );

		for( int i = 0; i < tweenActive.Length; ++i )
		{
			tweenActive[i].ResetToBeginning();
			tweenActive[i].PlayForward();
		}

		tweenAlpha.delay = m_fTweenAlphaDelay;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.enabled = false;
	}

	public void FlickerText( string message )
	{
		if( gameObject.activeSelf )
		{
			return;
		}

		gameObject.SetActive( true );
		uiLabelMessage.text	= message;

		m_nRepeatCount = 1;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	public void StopFlciker()
	{
		m_nRepeatCount			= 0;
		tweenAlpha.enabled		= false;
		gameObject.SetActive( false );
	}

	public void OnEndTweenShow()
	{
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	public void OnEndTweenClose()
	{
		gameObject.SetActive( false );
	}

	public void OnEndTweenFlicker()
	{
		if( false == IsInvoking( "OnInvokeStartDelay" ) )
		{
			// This repeats the fade until the count reaches INGAME_HELPER_LIKE_MSG_REPEAT, then
			// waits INGAME_HELPER_LIKE_MSG_DELAY seconds and restarts at 1. With a limit of 3, it
			// blinks three times per pause.
			if( SAConfig.INGAME_HELPER_LIKE_MSG_REPEAT > m_nRepeatCount )
			{
				m_nRepeatCount++;
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
			}
			else
			{
				Invoke( "OnInvokeStartDelay", SAConfig.INGAME_HELPER_LIKE_MSG_DELAY );
			}
		}
	}

	private void OnInvokeStartDelay()
	{
		m_nRepeatCount = 1;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}
}
