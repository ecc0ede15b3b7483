/*
 * Shows a pooled floating number over a world target. Create takes a popup from the pool and
 * colours it. Negative values get a physics pop; zero, positive values and text get a position
 * tween. Show restarts the alpha and scale tweens, and OnEndTweenAlpha hides the popup.
 */
using UnityEngine;

public class SAUIPlayDamage : GUIBase
{
	public UILabel		uiLabelDamage;
	public GUIWorldToScreen		uiWorldToScreen;
	public Rigidbody2D	rigidbodyDamage;
	public TweenPosition	tweenPosition;
	public TweenAlpha		tweenAlpha;
	public TweenScale		tweenScale;
	public float		durationDamage	= 0.5f;
	public float		durationHeal	= 0.6f;

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(false == base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if(IsShow)
		{
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();			
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
		return true;
	}

	public	void OnEndTweenAlpha()
	{
		Show(false, E_POPUP_TYPE.Total);
	}
	static	public	void Create(Transform target, int damage)
	{
		// Returns quietly when the pool yields nothing.
		SAUIPlayDamage uiPlayDamage	= GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayDamage>(E_SHOW_TYPE.Default);
		if(null == uiPlayDamage)
		{
			return;
		}

		uiPlayDamage.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		// Positive values are green; zero and negative values are red.
		if(0 < damage)
		{
			uiPlayDamage.uiLabelDamage.color	= Color.green;
		}
		else
		{
			uiPlayDamage.uiLabelDamage.color	= Color.red;
		}

		// Negative values launch the label upward with a random sideways push, e.g. x = 0.3 gives
		// force (0.3, 1)×100 = (30, 100).
		if(0 > damage)
		{
			Vector2 vPower	= Vector2.zero;
			vPower.x	= Random.Range(-0.5f, 0.5f);
			vPower.y	= 1;

			uiPlayDamage.rigidbodyDamage.transform.localPosition	= Vector3.zero;
			uiPlayDamage.rigidbodyDamage.velocity	= Vector2.zero;
			uiPlayDamage.rigidbodyDamage.isKinematic	= false;
			uiPlayDamage.rigidbodyDamage.AddForce(vPower*100);			
			uiPlayDamage.tweenAlpha.duration	= uiPlayDamage.durationDamage;
			// Scale ends 0.1 s before alpha, e.g. 0.4 s against 0.5 s with the defaults.
			uiPlayDamage.tweenScale.duration	= uiPlayDamage.durationDamage-0.1f;
			uiPlayDamage.tweenPosition.enabled	= false;
			
		}
		else
		{
			uiPlayDamage.tweenAlpha.duration	= uiPlayDamage.durationHeal;
			uiPlayDamage.tweenScale.duration	= uiPlayDamage.durationHeal-0.1f;
			uiPlayDamage.tweenPosition.duration	= uiPlayDamage.durationHeal-0.1f;
			// Kinematic so physics leaves the label to the position tween.
			uiPlayDamage.rigidbodyDamage.isKinematic	= true;
			uiPlayDamage.tweenPosition.ResetToBeginning();
			uiPlayDamage.tweenPosition.PlayForward();
		}

		uiPlayDamage.uiWorldToScreen.target	= target;
		// Bold NGUI markup around the absolute value, so −25 reads 25, with red marking damage.
		uiPlayDamage.uiLabelDamage.text	= string.Format("[b]{0}[-]", Mathf.Abs(damage));
	}

	static	public	void Create(Transform target, string text)
	{
		SAUIPlayDamage uiPlayDamage	= GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayDamage>(E_SHOW_TYPE.Default);
		if(null == uiPlayDamage)
		{
			return;
		}

		// Text popups always use the heal motion and yellow.
		uiPlayDamage.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		uiPlayDamage.rigidbodyDamage.isKinematic	= true;
		uiPlayDamage.tweenAlpha.duration	= uiPlayDamage.durationHeal;
		uiPlayDamage.tweenScale.duration	= uiPlayDamage.durationHeal-0.1f;
		uiPlayDamage.tweenPosition.duration	= uiPlayDamage.durationHeal-0.1f;
		uiPlayDamage.tweenPosition.ResetToBeginning();
		uiPlayDamage.tweenPosition.PlayForward();

		uiPlayDamage.uiLabelDamage.color	= Color.yellow;
		uiPlayDamage.uiWorldToScreen.target	= target;
		uiPlayDamage.uiLabelDamage.text	= string.Format("[b]{0}[-]", text);
	}
}
