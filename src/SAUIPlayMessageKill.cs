/*
 * Shows one kill or destruction notice at a time. On first show, Show fades the popup in and takes
 * a SAUIPlayMessageKillItem from the GUIManager pool, parented under tmItem. Player, Antenna and
 * Defence each show the popup, then fill that item's label and two icons. Hiding returns the item
 * and clears the field, so the next show takes a fresh one from the pool.
 */
using UnityEngine;

public class SAUIPlayMessageKill : GUIBase
{
	public Transform tmItem;
	public TweenAlpha tweenAlpha;

	private SAUIPlayMessageKillItem m_uiItem;

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		base.Show( IsShow, ePopup, eType );

		if( IsShow )
		{
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();

			if( null == m_uiItem )
			{
				if( null != ( m_uiItem = GSingletonMono< GUIManager >.Inst.GetPool< SAUIPlayMessageKillItem >( E_SHOW_TYPE.Default ) ) )
				{
					// Zeroing the local transform places the pooled item exactly at tmItem,
					// wherever it was before.
					m_uiItem.tmCache.parent		= tmItem;
					m_uiItem.tmCache.localPosition	= Vector3.zero;
					m_uiItem.tmCache.localRotation	= Quaternion.identity;
					m_uiItem.tmCache.localScale		= Vector3.one;
					m_uiItem.Show( true, E_POPUP_TYPE.Fixed );
				}
			}

			// This is shown on every call, so each new notice replays the item's mark tweens.
			m_uiItem.Show( true, E_POPUP_TYPE.Fixed );
		}
		else
		{
			if( null != m_uiItem )
			{
				m_uiItem.Show( false, E_POPUP_TYPE.Total );
				m_uiItem = null;
			}
		}

		return true;
	}

	//--------------------------------------------------------------------------------------------
	// functions
	//--------------------------------------------------------------------------------------------
	public void Player( SAObject.E_OBJECT sendType, int sendIndex, int killIndex )
	{
		Show( true, E_POPUP_TYPE.Fixed );

		// Total stays for any other sender type, which leaves the left icon unresolved and tinted
		// colorNone.
		SAUIPlayMessageKillItem.E_TYPE kill = SAUIPlayMessageKillItem.E_TYPE.Total;
		switch( sendType )
		{
			case SAObject.E_OBJECT.Player:
				kill = SAUIPlayMessageKillItem.E_TYPE.Player;
				break;

			// A summon's kill is credited to its owner, so the left side shows the owning player.
			case SAObject.E_OBJECT.Summon:
				kill		= SAUIPlayMessageKillItem.E_TYPE.Player;
				sendIndex	= GSingletonMono< SAPlayManager >.Inst.summon.GetPlayerIndex( sendIndex );
				break;

			case SAObject.E_OBJECT.Defence:
				kill = SAUIPlayMessageKillItem.E_TYPE.Defence;
				break;
		}

		// The right side is always a player, so the label reads as a kill.
		m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Player;
		m_uiItem.SetData( kill, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Player, killIndex );
	}

	public void Antenna( int sendIndex, int index )
	{
		Show( true, E_POPUP_TYPE.Fixed );

		m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Antenna;
		// The left side is the destroying player; the right side is the antenna, found by index on
		// the map.
		m_uiItem.SetData( SAUIPlayMessageKillItem.E_TYPE.Player, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Antenna, index );
	}

	public void Defence( int sendIndex, int index )
	{
		Show( true, E_POPUP_TYPE.Fixed );

		m_uiItem.type = SAUIPlayMessageKillItem.E_TYPE.Defence;
		m_uiItem.SetData( SAUIPlayMessageKillItem.E_TYPE.Player, sendIndex, SAUIPlayMessageKillItem.E_TYPE.Defence, index );
	}

	//--------------------------------------------------------------------------------------------
	// callback functions
	//--------------------------------------------------------------------------------------------
	public void OnEndTweenAlpha()
	{
		// Hides the popup and releases the pooled item.
		Show( false, E_POPUP_TYPE.Total );
	}
}
