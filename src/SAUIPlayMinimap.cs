/*
 * Draws one marker per connected player on the minimap. OnPlayerConnect gives each player ID a
 * free sprite from uiSpritePlayer and frees it when the player leaves, with m_hashPlayer holding
 * the ID-to-sprite map. Update colors new markers and moves every marker through _UpdatePos, which
 * maps positions with GetPos. Show clears the map and hides all sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using static PunTeams;

public class SAUIPlayMinimap : GUIBase
{
	public Transform			tmModePos;
	public UISprite[]			uiSpritePlayer;
	public UISprite				uiSpriteBG;

	private Dictionary< int, UISprite > m_hashPlayer = new Dictionary< int, UISprite >();

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( false == base.Show( IsShow, ePopup, eType ) )
		{
			return false;
		}

		if( IsShow )
		{
			for( int i = 0; i < uiSpritePlayer.Length; ++i )
			{
				uiSpritePlayer[i].gameObject.SetActive( false );
			}

			// Clearing together with hiding keeps the map and the active sprites in step. A sprite
			// counts as free exactly when no entry holds it.
			m_hashPlayer.Clear();
		}

		return true;
	}

	private void Update()
	{
		var enumerator = m_hashPlayer.GetEnumerator();
		while( enumerator.MoveNext() )
		{
			// A fully transparent color marks a marker still waiting for its color. It is set once
			// the player object exists: local player, ally or enemy.
			if( Mathf.Approximately( enumerator.Current.Value.alpha, 0f ) )
			{
				var playerObject = GSingletonMono< SAPlayManager >.Inst.FindObjectPlayer( enumerator.Current.Key );
				if( null != playerObject )
				{
					if( SAPlayManager.IsSameTeam( enumerator.Current.Key ) )
					{
						if( enumerator.Current.Key == GSingletonPun< GPhotonManager >.Inst.localUser.ID )
						{
							enumerator.Current.Value.color = SAConfig.COLOR_MINIMAP_MY;
						}
						else
						{
							enumerator.Current.Value.color = SAConfig.COLOR_MINIMAP_ALLY;
						}
					}
					else
					{
						enumerator.Current.Value.color = SAConfig.COLOR_MINIMAP_ENEMY;
					}
				}
			}

			_UpdatePos( enumerator.Current.Key, enumerator.Current.Value );
		}
	}

	//--------------------------------------------------------------------------------------------
	// callback functions
	//--------------------------------------------------------------------------------------------
	public void OnPlayerConnect( bool connect, PhotonPlayer player )
	{
		if( true == connect )
		{
			UISprite pickSprite = null;
			// A player already holding a sprite keeps it. If every sprite is taken, the player
			// gets no marker.
			if( false == m_hashPlayer.TryGetValue( player.ID, out pickSprite ) )
			{
				if( null != ( pickSprite = _FindPlayerSprite() ) )
				{
					m_hashPlayer.Add( player.ID, pickSprite );
					// The marker stays transparent until Update picks a team color.
					pickSprite.color = new Color( 0f, 0f, 0f, 0f );
				}
			}
		}
		else
		{
			UISprite pickSprite = null;
			if( true == m_hashPlayer.TryGetValue( player.ID, out pickSprite ) )
			{
				pickSprite.gameObject.SetActive( false );
				m_hashPlayer.Remove( player.ID );
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	// functions
	//--------------------------------------------------------------------------------------------
	private void _UpdatePos( int id, UISprite uiSprite )
	{
		if( null == GSingletonMono< SAPlayManager >.Inst.myPlayer )
		{
			return;
		}

		var player = GSingletonMono< SAPlayManager >.Inst.FindObjectPlayer( id );
		if( null != player )
		{
			bool isShow = true;

			// Allies always show. An enemy is hidden while its alpha is zero or when it is more
			// than 10 units from the local player, e.g. 12 units away.
			if( player.team != GSingletonMono< SAPlayManager >.Inst.myPlayer.team )
			{
				if( Mathf.Approximately( player.alpha, 0f ) )
				{
					isShow = false;
				}
				else if( 10f < (
				player.tmCache.position - GSingletonMono< SAPlayManager >.Inst.myPlayer.tmCache.position ).magnitude )
				{
					isShow = false;
				}
			}
			
			if( isShow )
			{
				uiSprite.cachedTransform.localPosition = GetPos( player.tmCache.position );
			}

			uiSprite.gameObject.SetActive( isShow );
		}
		else
		{
			// With no player object for this ID, the marker is hidden but stays assigned.
			uiSprite.gameObject.SetActive( false );
		}
	}

	private UISprite _FindPlayerSprite()
	{
		for( int i = 0; i < uiSpritePlayer.Length; ++i )
		{
			// A sprite not held by any player is free; taking one activates it.
			if( false == m_hashPlayer.ContainsValue( uiSpritePlayer[i] ) )
			{
				uiSpritePlayer[i].gameObject.SetActive( true );
				return uiSpritePlayer[i];
			}
		}

		return null;
	}

	public static Vector3 GetPos( Vector3 vWorldPos ) 
	{
		Vector3 vPos = Vector3.zero;

		// World -Z becomes minimap X and world X becomes minimap Y, each scaled from map size to
		// background size. With map size (100, 200) and a 256x128 background, world (50, 0, -100)
		// maps to (128, 64).
		float px = -vWorldPos.z;
		vPos.x = ( px / GSingletonMono< SAPlayManager >.Inst.csvMap.size.y ) * GSingletonMono< GUIManager >.Inst.Get< SAUIPlayMinimap >().uiSpriteBG.width;

		float py = vWorldPos.x;
		vPos.y = ( py / GSingletonMono< SAPlayManager >.Inst.csvMap.size.x ) * GSingletonMono< GUIManager >.Inst.Get< SAUIPlayMinimap >().uiSpriteBG.height;

		return vPos;
	}
}
