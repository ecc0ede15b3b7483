/*
 * Lists received rewards in a popup. AddItem is called first for each reward: it creates a pooled
 * SAUIOpenBoxItem under the grid and applies the reward to SAUserManager right away. Show(true)
 * then plays each row and reflows the grid. Closing releases the rows and refreshes the lobby
 * notice counts for characters, weapons and costumes.
 */
using UnityEngine;

public class SAUIMailGetItem : GUIBase
{
	public UIGrid uiGrid = null;


	////////////////////////////////////////////////////////////////////////////////
	// member variable
	private System.Collections.Generic.List<SAUIOpenBoxItem> m_listItem = new System.Collections.Generic.List<SAUIOpenBoxItem>();


	////////////////////////////////////////////////////////////////////////////////
	// implements
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( false == base.Show( IsShow, ePopup, eType ) )
		{
			return false;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show( IsShow, this );
		GSingletonMono<SAUIManager>.Inst.Show<SAUIMailGetItem>( this, IsShow, ePopup, true );

		if( true == IsShow )
		{
			if( 0 < m_listItem.Count )
			{
				for( int i = 0, n = m_listItem.Count; i < n; ++i )
				{
					// Rows are created by AddItem before the popup opens, so here they only play.
					m_listItem[i].Play();
				}
			}
			this.uiGrid.Reposition();
		}
		else
		{
			// Rows are released only on close, so rewards added across several AddItem calls
			// before a show pile up in one list.
			if( 0 < m_listItem.Count )
			{
				for( int i = 0, n = m_listItem.Count; i < n; ++i )
				{
					m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				}
				m_listItem.Clear();
			}

			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Costume);
		}
		return true;
	}


	////////////////////////////////////////////////////////////////////////////////
	// link function

	public void AddItem( NetBase.E_ITEM type, int id, int amount )
	{
		// A zero amount creates no row and no user update.
		if ( 0 == amount )
		{
			return;
		}

		SAUIOpenBoxItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>(E_SHOW_TYPE.Default);
		uiItem.type = type;
		uiItem.id = id;
		uiItem.amount = amount;
		uiItem.selected = false;
		uiItem.tmCache.parent = this.uiGrid.transform;
		uiItem.tmCache.localPosition = Vector3.zero;
		uiItem.tmCache.localRotation = Quaternion.identity;
		uiItem.tmCache.localScale = Vector3.one;
		uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		m_listItem.Add(uiItem);

		// The user's data changes when the row is added, not when the popup is shown or confirmed.
		GSingletonMono<SAUserManager>.Inst.UpdateGetItem(type, id, amount);

	}

	////////////////////////////////////////////////////////////////////////////////
	// callback function
	public void OnClickOK()
	{
		this.Show( false, E_POPUP_TYPE.Popup );
	}
}
