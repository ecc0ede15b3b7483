/*
 * Shows the mailbox popup and keeps its rows in step with SAMailManager. Opening it hides and
 * drops the rows from the last opening, then takes one pooled SAUIMailItem per entry in
 * SAMailManager.hashList, parents it under the grid and reflows. Rows leave the list either by
 * their own claim or expiry, or through the claim-all request, whose reply lists the indices to
 * drop from both this list and the manager. Callers then call UpdateList to reflow the grid and
 * refresh the claim-all button tint. The static ShowMailItem is shared by both claim paths and
 * picks the box popup or the plain reward popup by box grade.
 */
using UnityEngine;

public class SAUIMail : GUIBase
{
	public UIGrid uiGrid = null;
	public UISprite uiSpriteAllButton = null;

	////////////////////////////////////////////////////////////////////////////////
	// member variable
	private System.Collections.Generic.List<SAUIMailItem> m_listItem = new System.Collections.Generic.List<SAUIMailItem>();

	////////////////////////////////////////////////////////////////////////////////
	// implements
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		// If the base class refuses the request, return before the fade, the manager and the
		// banner are touched, so they stay in step with the base state.
		if( false == base.Show( IsShow, ePopup, eType ) )
		{
			return false;
		}

		// The fade, the manager registration and the banner call all receive the same IsShow flag,
		// so they toggle together on open and on close.
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show( IsShow, this );
		GSingletonMono<SAUIManager>.Inst.Show<SAUIMail>( this, IsShow, ePopup, true );
		GSingletonMono<GAdmobManager>.Inst.HideBanner( IsShow );

		if( true == IsShow )
		{
			// Rows from a previous opening are hidden and dropped before rebuilding, so reopening
			// does not duplicate them; closing leaves the list as it is.
			if( 0 < m_listItem.Count )
			{
				for( int i = 0, n = m_listItem.Count; i < n; ++i )
				{
					m_listItem[i].Show( false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
				}
				m_listItem.Clear();
			}

			foreach( var item in GSingletonMono<SAMailManager>.Inst.hashList )
			{
				SAUIMailItem uiMailItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIMailItem>( E_SHOW_TYPE.Default );
				// Names follow the order rows are added, zero-padded to three digits: the first
				// row is "000" and the third is "002".
				uiMailItem.name = m_listItem.Count.ToString("000");
				uiMailItem.data = item.Value;
				// Reset the local transform after parenting, so a pooled object's old position,
				// rotation or scale does not affect where the grid places it.
				uiMailItem.tmCache.parent = this.uiGrid.transform;
				uiMailItem.tmCache.localPosition = Vector3.zero;
				uiMailItem.tmCache.localRotation = Quaternion.identity;
				uiMailItem.tmCache.localScale = Vector3.one;
				uiMailItem.Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default );
				m_listItem.Add(uiMailItem);
			}

			this.UpdateList();
		}

		return true;
	}

	////////////////////////////////////////////////////////////////////////////////
	// link function


	public void UpdateList()
	{
		// Call this after removals, because RemoveItem only hides a row and drops it from the
		// list, without reflowing the grid.
		this.uiGrid.Reposition();
		this._UpdateButton();
	}


	public void RemoveItem( SAUIMailItem uiItem )
	{
		// A null row is ignored. This does not touch SAMailManager, so callers remove the mail
		// data themselves.
		if( null == uiItem )
		{
			return;
		}
		uiItem.Show( false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
		m_listItem.Remove( uiItem );
	}


	public void RemoveItem( string index )
	{
		// Linear search by mail index; only the first match is removed. The break is also needed
		// because removal shortens the list while n stays cached. If no row matches, nothing
		// happens.
		for( int i=0, n=m_listItem.Count; i<n; ++i )
		{
			if( m_listItem[i].data.index == index )
			{
				this.RemoveItem( m_listItem[i] );
				break;
			}
		}
	}

	private void _UpdateButton()
	{
		// The tint follows the manager's mail count, not the number of rows shown: the button is
		// fully gray at zero and full color otherwise.
		if( 0 == GSingletonMono<SAMailManager>.Inst.count )
		{
			uiSpriteAllButton.grayscale = 1.0f;
		}
		else
		{
			uiSpriteAllButton.grayscale = 0.0f;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	// callback function
	public void OnClickAllGet()
	{
		// Matches the gray tint, so pressing the grayed button sends no request and plays no
		// sound.
		if (0 == GSingletonMono<SAMailManager>.Inst.count)
		{
			return;
		}

		// The wait overlay stays up until the callback, which hides it first for every response
		// kind.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);

		SAWeb.Request<NetBase.MailItemGainAll.Req>(new BestHTTP.OnRequestFinishedDelegate(this.OnWebResponseMailItemGainAllCB), new NetBase.MailItemGainAll.Req());

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}


	public void OnClickClose()
	{
		this.Show( false, E_POPUP_TYPE.Popup );
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE));
	}
	private void OnWebResponseMailItemGainAllCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp )
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed);

		NetBase.MailItemGainAll.Ack ack = null;

		switch ( SAWeb.Response<NetBase.MailItemGainAll.Ack>( req, resp, out ack ) )
		{
		case SAWeb.E_RESPONSE.Success:
			// Rewards are shown once with grade 0, so they go to the plain reward popup. Then each
			// listed index is removed from the rows and the manager, and the grid is reflowed
			// once. An empty DeleteIdx shows nothing, even if rewards are present.
			if( 0 < ack.DeleteIdx.Count)
			{
				ShowMailItem(0, ack.Rewards);

				for( int i=0, n=ack.DeleteIdx.Count; i<n; ++i )
				{
					RemoveItem(ack.DeleteIdx[i]);
					GSingletonMono<SAMailManager>.Inst.Remove(ack.DeleteIdx[i]);
				}
				UpdateList();
			}
			break;

		case SAWeb.E_RESPONSE.Local:
		{
			// 로컬 체크시
			ack = new NetBase.MailItemGainAll.Ack();
			// Builds the reply from the local mail entries. Gold and Cash amounts are summed: two
			// gold mails of 100 and 50 give Gold 150. Char, Costume and Weapon mails overwrite the
			// matching reward with fixed one-entry arrays, so several such mails still give one
			// entry each.
			ack.DeleteIdx = new System.Collections.Generic.List<string>();
			ack.Rewards = new NetBase.BoxRewards();
			ack.Rewards.Gold = 0;
			ack.Rewards.Cash = 0;
			ack.Rewards.Chars = new NetBase.SelectReward();
			ack.Rewards.Weapons = new NetBase.SelectReward();
			ack.Rewards.Costumes = new NetBase.SelectReward();

			foreach(var item in GSingletonMono<SAMailManager>.Inst.hashList)
			{
				// Box mails are skipped here, so they are not added to DeleteIdx and stay in the
				// mailbox.
				if(item.Value.type == NetBase.E_ITEM.Box)
					continue;

				NetBase.Item newItem = new NetBase.Item();
				newItem.Type = (int)item.Value.type;
				newItem.Id = item.Value.itemID;
				newItem.Amount = item.Value.amount;

				switch(item.Value.type)
				{
					case NetBase.E_ITEM.Gold:
						ack.Rewards.Gold += item.Value.amount;
						break;
					case NetBase.E_ITEM.Cash:
						ack.Rewards.Cash += item.Value.amount;
						break;
					case NetBase.E_ITEM.Char:
						ack.Rewards.Chars.Cnt = new int[]{1};
						ack.Rewards.Chars.Id = new int[]{5};
						ack.Rewards.Chars.Recv = 0;
						break;
					case NetBase.E_ITEM.Costume:
						ack.Rewards.Costumes.Cnt = new int[]{1};
						ack.Rewards.Costumes.Id = new int[]{7};
						ack.Rewards.Costumes.Recv = 0;
						break;
					case NetBase.E_ITEM.Weapon:
						ack.Rewards.Weapons.Cnt = new int[]{1};
						ack.Rewards.Weapons.Id = new int[]{9};
						ack.Rewards.Weapons.Recv = 0;
						break;
				}
				
				// Keys are collected and removed only after the loop, because removing from
				// hashList while enumerating it would break the enumeration.
				ack.DeleteIdx.Add(item.Key);
			}


			if( 0 < ack.DeleteIdx.Count)
			{
				ShowMailItem(0, ack.Rewards);

				for( int i=0, n=ack.DeleteIdx.Count; i<n; ++i )
				{
					RemoveItem(ack.DeleteIdx[i]);
					GSingletonMono<SAMailManager>.Inst.Remove(ack.DeleteIdx[i]);
				}
				UpdateList();
			}
		}
		break;
		
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			// On these errors the request URI is passed to Disconnect and no rows are removed. A
			// Redirects result does nothing.
			SAWeb.Disconnect(req.Uri.ToString());
			break;

		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}

	public static void ShowMailItem(int boxGrade, NetBase.BoxRewards rewards)
	{
		// A grade of 1 or more routes rewards to SAUIOpenBox. It is given the mailbox as uiNext
		// and is shown before items are added, then AddBoxFinalizer closes the list. Grade 0 fills
		// SAUIMailGetItem first and shows it last. Chars, Weapons and Costumes must each be
		// non-null, since only their Id and Cnt arrays are null-checked.
		if(1 <= boxGrade)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().uiNext = GSingletonMono<GUIManager>.Inst.Get<SAUIMail>();
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = boxGrade;
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed);
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);
			if (null != rewards.Chars.Id && null != rewards.Chars.Cnt)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, rewards.Chars.Id, rewards.Chars.Cnt, rewards.Chars.Recv);
			}
			if (null != rewards.Weapons.Id && null != rewards.Weapons.Cnt)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, rewards.Weapons.Id, rewards.Weapons.Cnt, rewards.Weapons.Recv);
			}
			if (null != rewards.Costumes.Id && null != rewards.Costumes.Cnt)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, rewards.Costumes.Id, rewards.Costumes.Cnt, rewards.Costumes.Recv);
			}
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();
		}
		else
		{
			// Gold and Cash are always passed with id 0; AddItem skips zero amounts, so a reward
			// without gold gets no gold row.
			GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
			GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);
			if (null != rewards.Chars.Id && null != rewards.Chars.Cnt)
			{
				// Cnt must be at least as long as Id, because the loop indexes both arrays by Id's
				// length.
				for (int i = 0; i < rewards.Chars.Id.Length; ++i) GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Char, rewards.Chars.Id[i], rewards.Chars.Cnt[i]);
			}
			if (null != rewards.Weapons.Id && null != rewards.Weapons.Cnt)
			{
				for (int i = 0; i < rewards.Weapons.Id.Length; ++i) GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Weapon, rewards.Weapons.Id[i], rewards.Weapons.Cnt[i]);
			}
			if (null != rewards.Costumes.Id && null != rewards.Costumes.Cnt)
			{
				for (int i = 0; i < rewards.Costumes.Id.Length; ++i) GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Costume, rewards.Costumes.Id[i], rewards.Costumes.Cnt[i]);
			}
			GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().Show(true, GUIBase.E_POPUP_TYPE.Popup);
		}
	}
}
