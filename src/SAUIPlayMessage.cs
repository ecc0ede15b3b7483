/*
 * Drives the in-game message lines. Slot 0 of uiItem takes one-shot notices, slot 1 a team or buff
 * line, and slot 2 a repeating flicker text, each shown through SAUIPlayMessageItem. Game events
 * call the public methods, which pick a localized text and color. goObjectMessage is a separate
 * object, turned on only while the result screen is hidden.
 */
using UnityEngine;
using static PunTeams;

public class SAUIPlayMessage : GUIBase
{
	public GameObject			goObjectMessage;
	public SAUIPlayMessageItem[]	uiItem;

	// color
	public Color colorRed;
	public Color colorBlue;

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		// The base result is ignored, so the resets below run on every call.
		base.Show( IsShow, ePopup, eType );

		PlayObjectMessage( false );

		if( IsShow )
		{
			for( int i = 0; i < uiItem.Length; ++i )
			{
				uiItem[i].gameObject.SetActive( false );
			}
		}

		return true;
	}

	public void PlayObjectMessage()
	{
		if( false == GSingletonMono< GUIManager >.Inst.Get< SAUIPlayResult >().isShow )
		{
			goObjectMessage.SetActive( true );
		}
	}

	public void PlayObjectMessage( bool playBeginning )
	{
		if( true == playBeginning )
		{
			// Turning the object off before showing it again gives it a fresh enable, so anything
			// started on enable runs from the start. If the result screen is up, it stays off.
			goObjectMessage.SetActive( false );
			PlayObjectMessage();
		}
		else
		{
			goObjectMessage.SetActive( false );
		}
	}

	public void SetMessage( string message, Color color )
	{
		uiItem[0].SetText( message, color );
	}

	//--------------------------------------------------------------------------------------------
	// functions
	//--------------------------------------------------------------------------------------------
	public void CompleteAntennaPoint( Team team )
	{
		if( GSingletonMono< SAPlayManager >.Inst.myPlayer.team == team )
		{
			uiItem[0].SetText( Localization.Get( "TEXT_INGAME_MSG_LIKE_POINT_COMPLETE" ), Color.white );
		}
		else
		{
			uiItem[0].SetText( Localization.Get( "TEXT_INGAME_MSG_LIKE_POINT_COMPLETE_OTHER" ), Color.white );
		}

		_SetNameTeam( team );
	}

	public void GetItem( int playerIndex, int itemID )
	{
		if( null == GSingletonMono< SAPlayManager >.Inst.myPlayer )
		{
			return;
		}

		// Only the local player's own pickups produce a message.
		if( null != GSingletonMono< SAPlayManager >.Inst.myPlayer
		&& GSingletonMono< SAPlayManager >.Inst.myPlayer.index != playerIndex )
		{
			return;
		}

		var item = GSingleton< SACSVManager >.Inst.inGameItem.GetData( itemID );
		// The item's name field is a localization key, resolved before it fills the format string.
		uiItem[0].SetText( string.Format( Localization.Get( "TEXT_INGAME_MSG_GET_ITEM" ), Localization.Get( item.name.value ) ), Color.white );
	}

	public void CloseDoor( int time, bool roomClose )
	{
		if( true == roomClose )
		{
			uiItem[0].SetText( string.Format( Localization.Get( "TEXT_BLACKOUT_CLOSE_ROOM" ), time ), Color.white );
		}
		else
		{
			uiItem[0].SetText( string.Format( Localization.Get( "TEXT_BLACKOUT_CLOSE_DOOR" ), time ), Color.white );
		}

		// At 1 second or less, slot 0's fade starts now with its delay cleared. The next SetText
		// restores the saved delay.
		if( 1 >= time )
		{
			uiItem[0].OnEndTweenShow();
			uiItem[0].tweenAlpha.delay = 0f;
		}
	}

	public void DamageDebuff( int time )
	{
		uiItem[0].SetText( string.Format( Localization.Get( "TEXT_BLACKOUT_DEBUFF_WARN" ), time ), Color.white );

		if( 1 >= time )
		{
			uiItem[0].OnEndTweenShow();
			uiItem[0].tweenAlpha.delay = 0f;
		}
	}

	public void GetItemRandomSelect( int buffID )
	{
		// A buff ID of 0 shows the generic text. Otherwise the first non-zero rate wins, truncated
		// to a percent, e.g. attackRate 0.157 prints 15. If both rates are zero, nothing is
		// written.
		if( 0 == buffID )
		{
			uiItem[1].SetText( Localization.Get( "TEXT_INGAME_ITEM_RANDOM_SELECT_1" ), Color.yellow );
		}
		else
		{
			var data = GSingleton< SACSVManager >.Inst.buff.GetData( buffID );
			if( false == Mathf.Approximately( data.status.attackRate.value, 0f ) )
			{
				uiItem[1].SetText( string.Format( Localization.Get( "TEXT_INGAME_ITEM_RANDOM_SELECT_2" ), (int)( data.status.attackRate.value * 100f ) ), Color.yellow );
			}
			else if( false == Mathf.Approximately( data.status.maxHPRate.value, 0f ) )
			{
				uiItem[1].SetText( string.Format( Localization.Get( "TEXT_INGAME_ITEM_RANDOM_SELECT_3" ), (int)( data.status.maxHPRate.value * 100f ) ), Color.yellow );
			}
		}
	}

	private void _SetNameTeam( Team team )
	{
		// Teams other than blue and red write nothing, leaving slot 1 as it was.
		switch( team )
		{
			case Team.blue:
				uiItem[1].SetText( Localization.Get( "TEXT_INGAME_MSG_TEAM_BLUE" ), colorBlue );
				break;

			case Team.red:
				uiItem[1].SetText( Localization.Get( "TEXT_INGAME_MSG_TEAM_RED" ), colorRed );
				break;
		}
	}

	public void PlayFlickerText( string text )
	{
		if( false == isShow )
		{
			return;
		}

		// FlickerText ignores the call while the slot is already active, so repeated calls don't
		// restart the blink.
		uiItem[2].FlickerText( text );
	}

	public void StopFlickerText()
	{
		uiItem[2].StopFlciker();
	}
}
