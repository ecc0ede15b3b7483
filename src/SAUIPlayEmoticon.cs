/*
 * Pops up either a localized order text or an emoticon sprite. It scales in by tween and scales
 * out after three idle seconds.
 */
using UnityEngine;

public class SAUIPlayEmoticon : GUIBase
{
	public	GameObject		goEmoticon;
	public	GameObject		goOrder;
	public	UISprite		uiSpriteIcon;
	public	UILocalize		uiLocalizeOrder;
	public	TweenScale		tweenScale;
	public	GUIWorldToScreen	uiWorldToScreen;
	private	float			m_fTime;

	private	void			Update()
	{
		// The timer only runs while the scale tween is idle.
		if(tweenScale.enabled)
		{
			return;
		}

		m_fTime	+= GDateTime.deltaTime;
		if(3.0f < m_fTime)
		{
			Show(false, string.Empty, string.Empty);
		}
	}

	public	void			Show(bool show, string text, string icon)
	{
		if(show)
		{
			if(false == string.IsNullOrEmpty(text))	
			{
				goOrder.SetActive(true);
				goEmoticon.SetActive(false);
				uiLocalizeOrder.setKey	= text;
			}
			else
			{
				goEmoticon.SetActive(true);
				goOrder.SetActive(false);
				uiSpriteIcon.spriteName	= icon;
			}

			m_fTime	= 0;
			// If already showing, restart the scale-in instead of toggling visibility.
			if(isShow)
			{
				tweenScale.ResetToBeginning();
			}
			else
			{
				visible	= true;
			}
			tweenScale.PlayForward();
		}
		else
		{
			tweenScale.PlayReverse();
		}
	}

	public	void			OnEndTweenScale()
	{
		// Only the end of the scale-out hides the popup.
		if(AnimationOrTween.Direction.Reverse == tweenScale.direction)
		{
			visible	= false;
		}
	}
}
