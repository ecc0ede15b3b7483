/*
 * Runs the attendance reward popup, which reacts differently to box rewards and to gold or cash
 * rewards. Show resets the get button and the complete marker, and hooks the item's value
 * animation to OnValueAniChangedCB. A click on a box reward fills and opens the SAUIOpenBox popup,
 * then closes this popup and marks today's attendance slot. A click on any other reward starts the
 * item's count-up and a sound. When the count reaches its target, the sound is released and the
 * complete animation plays. OnEndTweenCompleteAni then closes the popup through ShowOff after 0.75
 * seconds and marks the slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUILobbyAttendPopup : GUIBase
{
	public Transform tmAnchorInfo;
	public SAUILobbyAttendPopupItem uiItem;
	public UISprite uiSpriteBtn;
	public GameObject goComplete;
	public TweenPosition tpComplete;
	public TweenScale tsComplete;

	/// <summary>
	/// Handle of the sound started when a non-box reward begins counting. It is kept so
	/// _ReleaseSound can remove it once the count reaches its target.
	/// </summary>
	GSound m_sound;
	/// <summary>
	/// Returns false and does nothing more when the base refuses. On show, it moves the popup to
	/// the UITop layer, restores the button, hides the complete marker and the arrow, and hooks the
	/// value callback. On hide, it resets the button's grayscale so the next show accepts a click,
	/// and cancels a pending ShowOff.
	/// </summary>
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if ( false == base.Show( IsShow, ePopup, eType ) )					return false;

		if ( IsShow )
		{
			GLayer.SetLayer( gameObject, SAObject.layerMask[ (int)SAObject.E_LAYER_MASK.UITop ] );
			
			uiSpriteBtn.gameObject.SetActive( true );
			goComplete.SetActive( false );

			uiItem.goArrow.SetActive( false );
			uiItem.uiValueAniPieceAmount.callbackChanged = OnValueAniChangedCB;

			GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0, false, 1, 100, 1 );
		}
		else
		{
			uiSpriteBtn.grayscale = 0.0f;

			CancelInvoke();
		}
		return true;
	}

	/// <summary>
	/// Schedules ShowOff 0.75 seconds later. The IsInvoking check stops repeated end calls from
	/// queuing a second close.
	/// </summary>
	public void OnEndTweenCompleteAni()
	{
		if ( false == IsInvoking() )
		{
			Invoke( "ShowOff", 0.75f );
		}
	}

	public void ShowOff()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
		// Marks the newest attendance slot: with attendCount 3, index 2 is passed.
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().SetAttendanceAtIndex(GSingletonMono<SAUserManager>.Inst.attend.attendCount - 1, true);
	}

	void _PlayCompleteAnimation()
	{
		uiSpriteBtn.gameObject.SetActive( false );
		goComplete.SetActive( true );
		tsComplete.ResetToBeginning();
		tsComplete.Play( true );
		tpComplete.Play( true );
		
		GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_REWARD_FLY), false, null, true, 0, false, 1, 100, 1 );
	}

	void _ReleaseSound()
	{
		if ( null != m_sound )
		{
			GSingletonMono<GSoundManager>.Inst.Remove( m_sound );
			m_sound = null;
		}
	}

	/// <summary>
	/// Runs on each value step. The complete animation starts only once the animated value equals
	/// the target; Mathf.Approximately is used because the values are floats.
	/// </summary>
	void OnValueAniChangedCB( float f )
	{
		if ( Mathf.Approximately( uiItem.uiValueAniPieceAmount.target, f ) )
		{
			_ReleaseSound();
			_PlayCompleteAnimation();
		}
	}

	public void OnClickGetButton()
	{
        // A grayscale of 1 means the count-up has already started, so further clicks are ignored
        // until Show(false) resets it.
        if ( Mathf.Approximately(uiSpriteBtn.grayscale, 1) )
        {
            return;
        }
		if ( uiItem.type == NetBase.E_ITEM.Box )
		{
            // With a web server URL configured, the box contents come from the user's attend
            // rewards. Otherwise a fixed set of gold, cash and three characters is shown.
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                var rewards = GSingletonMono<SAUserManager>.Inst.attend.rewards;
                // The open-box popup is reset before its type, grade and items are set. Items are
                // added after it is shown and are closed off by AddBoxFinalizer.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)rewards.Type;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = rewards.Grade;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().IsPreUpdate = true;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);
                
                // 캐릭터
                if (rewards.Chars != null && rewards.Chars.Id != null)
                {
	                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, rewards.Chars.Id, rewards.Chars.Cnt, rewards.Chars.Recv);
                }

                // 코스튬
                if (rewards.Costumes != null && rewards.Costumes.Id != null)
                {
	                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, rewards.Costumes.Id, rewards.Costumes.Cnt, rewards.Costumes.Recv);
                }
                
                // 무기
                if (rewards.Weapons != null && rewards.Weapons.Id != null)
                {
	                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, rewards.Weapons.Id, rewards.Weapons.Cnt, rewards.Weapons.Recv);
                }
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();
                
                // Box rewards close this popup at once, with no count-up or complete animation.
                Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().SetAttendanceAtIndex(GSingletonMono<SAUserManager>.Inst.attend.attendCount-1, true);
            }
            else
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = 1;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().IsPreUpdate = true;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, 12345);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, 67);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 1, 1);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 2, 2);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 3, 3);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

                Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().SetAttendanceAtIndex(GSingletonMono<SAUserManager>.Inst.attend.attendCount-1, true);
            }
		}
		else
		{
			// Starts the count-up, shows the arrow, and greys the button as the click guard. The
			// sound handle is kept so the sound can be removed when the count ends.
			uiItem.Play();
			uiItem.goArrow.SetActive( true );
			uiSpriteBtn.grayscale = 1.0f;

			m_sound = GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.COUNT_INC), true, null, true, 0, false, 1, 100, 1 );
			
		}
	}
}
