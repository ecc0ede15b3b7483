/*
 * Renders one kill-feed entry as a left icon, a label and a right icon. The type setter only picks
 * the label text. SetData resolves each side through _GetData into a team and a texture path,
 * loads the texture and tints that side's frame through _UpdateTeamColor. Show replays both mark
 * tweens every time it succeeds.
 */
using UnityEngine;
using static PunTeams;

public class SAUIPlayMessageKillItem : GUIBase
{
	public enum E_TYPE
	{
		Player = 0,
		Antenna,
		Defence,
		Total
	}

	public UITexture	uiTextureLeft;
	public UISprite		uiSpriteLeftTeam;
	public UITexture	uiTextureRight;
	public UISprite		uiSpriteRightTeam;
	public UILabel		uiLabelText;
	public TweenScale	tweenScaleMark;
	public TweenScale	tweenAlphaMark;
	public Color		colorRed;
	public Color		colorBlue;
	public Color		colorNone;

	public E_TYPE type
	{
		set
		{
			// Total matches no case, so the label keeps its current text.
			switch( value )
			{
				case E_TYPE.Player:
					uiLabelText.text = Localization.Get( "TEXT_INGAME_KILL_USER" );
					break;

				case E_TYPE.Antenna:
					uiLabelText.text = Localization.Get( "TEXT_INGAME_DESTROY_ANTENNA" );
					break;

				case E_TYPE.Defence:
					uiLabelText.text = Localization.Get( "TEXT_INGAME_DESTROY_DEFENCE" );
					break;
			}
		}
	}

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( false == base.Show( IsShow, ePopup, eType ) )
		{
			return false;
		}

		if( IsShow )
		{
			tweenScaleMark.ResetToBeginning();
			tweenScaleMark.PlayForward();

			tweenAlphaMark.ResetToBeginning();
			tweenAlphaMark.PlayForward();
		}

		return true;
	}

	//--------------------------------------------------------------------------------------------
	// functions
	//--------------------------------------------------------------------------------------------
	public void SetData( E_TYPE typeLeft, int indexLeft, E_TYPE typeRight, int indexRight )
	{
		Team team		= Team.none;
		string spriteName	= string.Empty;
		// Both sides share these locals. _GetData resets them first, so the right side never
		// inherits the left side's result.
		_GetData( typeLeft, indexLeft, out team, out spriteName );

		uiTextureLeft.mainTexture = GResources.Load< Texture >( spriteName );
		_UpdateTeamColor( uiSpriteLeftTeam, team );

		_GetData( typeRight, indexRight, out team, out spriteName );
		uiTextureRight.mainTexture = GResources.Load< Texture >( spriteName );
		_UpdateTeamColor( uiSpriteRightTeam, team );
	}

	private void _GetData( E_TYPE type, int index, out Team team, out string spriteName )
	{
		// These defaults apply when nothing is found: team none later gives colorNone, and the
		// path stays empty.
		team		= Team.none;
		spriteName	= string.Empty;

		switch( type )
		{
			case E_TYPE.Player:
			{
				var player = GSingletonMono< SAPlayManager >.Inst.FindObjectPlayer( index );
				if( null != player )
				{
					var mapData = GSingletonMono< SAPlayManager >.Inst.csvMap;
					// In free-for-all, real teams are ignored: the local player always shows as
					// blue and every other player as red.
					if( SACSVMap.E_MODE.FreeForAll == mapData.mode.value )
					{
						if( GSingletonMono< SAPlayManager >.Inst.myPlayer == player )
						{
							team = Team.blue;
						}
						else
						{
							team = Team.red;
						}
					}
					else
					{
						team = player.team;
					}

					// The icon path comes from the player's character CSV row.
					var charData	= player.csvChar;
					spriteName		= charData.icon.value;
				}
			}
			break;

			case E_TYPE.Antenna:
			{
				if( null != GSingletonMono< SAPlayManager >.Inst.map )
				{
					// Both antennas and defences are looked up on the map through SAMapAntenna.
					var mapData = GSingletonMono< SAPlayManager >.Inst.map as SAMapAntenna;
					var antenna = mapData.FindAntenna( index );
					if( null != antenna )
					{
						team = antenna.team;

						// Only blue picks the blue icon; red or any other team gets the red one.
						if( Team.blue == team )
						{
							spriteName = "UI/Textures/Object/icon_ingame_anttenna_blue";
						}
						else
						{
							spriteName = "UI/Textures/Object/icon_ingame_antenna_red";
						}
					}
				}
			}
			break;

			case E_TYPE.Defence:
			{
				if( null != GSingletonMono< SAPlayManager >.Inst.map )
				{
					var mapData = GSingletonMono< SAPlayManager >.Inst.map as SAMapAntenna;
					var defence = mapData.FindDefence( index );
					if( null != defence )
					{
						team = defence.team;

						if( Team.blue == team )
						{
							spriteName = "UI/Textures/Object/icon_ingame_defence_blue";
						}
						else
						{
							spriteName = "UI/Textures/Object/icon_ingame_defence_red";
						}
					}
				}
			}
			break;
		}
	}

	private void _UpdateTeamColor( UISprite uiSpriteBG, Team team )
	{
		// Red and blue map to their colors; none or any other value gets colorNone.
		switch( team )
		{
			case Team.red:
				uiSpriteBG.color = colorRed;
				break;

			case Team.blue:
				uiSpriteBG.color = colorBlue;
				break;

			default:
				uiSpriteBG.color = colorNone;
				break;
		}
	}
}
