/*
 * Shows today's gold reward against a configured limit as a label and a progress bar, and animates
 * a gain. Setting aniAmount runs a value animation from the old total to the current one. Each
 * animation step starts the scale tween if it is idle, and releases the sound when the step
 * reaches the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIDailyGoldReward : GUIBase
{
	// UI C# Components
	public UILabel uiLabelGold;
	public UIProgressBar uiProgressbarGold;
	public GUIValueAnimation uiValueAniAmount;
	public TweenScale tweenScaleDailyGold;
    public UISprite uiSpriteGoldIcon;
	
	private GSound m_sound = null;

	/// <summary>
	/// Example: with dailyGoldReward at 300 and a value of 50, the animation runs from 250 to 300.
	/// </summary>
	public int aniAmount
	{
		set
		{
			uiValueAniAmount.progressBarTotal = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT);
			uiValueAniAmount.value = GSingletonMono<SAUserManager>.Inst.dailyGoldReward - value;
			uiValueAniAmount.target = GSingletonMono<SAUserManager>.Inst.dailyGoldReward;
			uiValueAniAmount.enabled = true;
		}
	}

	public override void Awake()
	{
		base.Awake();

		// The animation stays off until aniAmount starts it.
		uiValueAniAmount.enabled = false;
		uiValueAniAmount.callbackChanged = OnValueAniDailyGoldCB;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// The base result is ignored, so this always returns true.
		base.Show(IsShow, ePopup, eType);

		if(IsShow)
		{
			// Stopping the animation and rewinding the tween keeps an earlier gain from carrying
			// into a new show.
			uiValueAniAmount.enabled = false;

			tweenScaleDailyGold.enabled = false;
			tweenScaleDailyGold.ResetToBeginning();

			UpdateGoldReward();
		}

		return true;
	}

	public void UpdateGoldReward()
	{
		// For example "300/1000". The bar below is clamped to the range 0 to 1.
		uiLabelGold.text = string.Format("{0}/{1}", GSingletonMono<SAUserManager>.Inst.dailyGoldReward, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT));
		uiProgressbarGold.value = Mathf.Clamp01(GSingletonMono<SAUserManager>.Inst.dailyGoldReward/GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT));
	}

	private void _ReleaseSound()
	{
		if(null != m_sound)
		{
			GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
			m_sound = null;
		}
	}

	private void OnValueAniDailyGoldCB(float __fValue)
	{
		if(false == tweenScaleDailyGold.enabled)
		{
			tweenScaleDailyGold.ResetToBeginning();
			tweenScaleDailyGold.PlayForward();
		}

		if(Mathf.Approximately(uiValueAniAmount.target, __fValue))
		{
			_ReleaseSound();
		}
	}
}
