/*
 * Runs a friends screen with four tabs (friends, received requests, sent requests, blocked users),
 * each with its own scroll view, grid and list of pooled SAUIFriendItem rows. The rows are built
 * from the uid lists held by SAFriendManager, which stays the source of the data. Changing the tab
 * property switches which scroll view is visible and rebuilds that tab's rows. AddItem and
 * RemoveItem patch single rows, and the item callbacks route every row action back into
 * OnUpdateItemCB. Each tab label shows a count of the form current/max, and a separate badge shows
 * how many received requests are pending.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIFriend : GUIBase
{
	/// <summary>
	/// Starts at Total, which matches no tab, so the first Show always goes through the setter and
	/// builds the Friend tab.
	/// </summary>
	private SAUIFriendItem.E_TYPE m_eTab = SAUIFriendItem.E_TYPE.Total;
	public SAUIFriendItem.E_TYPE tab
	{
		get { return m_eTab; }
		set
		{
			// Setting the same tab again does nothing, so the list is not rebuilt and the tab
			// label is not refreshed. Show calls UpdateList to rebuild and recount the current tab.
			if (m_eTab != value)
			{
				m_eTab = value;

				// Each tab case turns on exactly one of the four scroll views and points the
				// shared drag area at it, so dragging scrolls only the visible list.
				switch (m_eTab)
				{
					case SAUIFriendItem.E_TYPE.Friend:
						uiDragScrollView.scrollView = uiScrollViewList;
						uiScrollViewList.gameObject.SetActive(true);
						uiScrollViewRequest.gameObject.SetActive(false);
						uiScrollViewResponse.gameObject.SetActive(false);
						uiScrollViewBlock.gameObject.SetActive(false);
                        uiToggleBG.value = false;
						break;
					case SAUIFriendItem.E_TYPE.Response:
						uiDragScrollView.scrollView = uiScrollViewResponse;
						uiScrollViewList.gameObject.SetActive(false);
						uiScrollViewRequest.gameObject.SetActive(false);
					uiScrollViewResponse.gameObject.SetActive(true);
					uiScrollViewBlock.gameObject.SetActive(false);
					uiToggleBG.value = false;
						break;
					case SAUIFriendItem.E_TYPE.Request:
						uiDragScrollView.scrollView = uiScrollViewRequest;
						uiScrollViewList.gameObject.SetActive(false);
						uiScrollViewRequest.gameObject.SetActive(true);
						uiScrollViewResponse.gameObject.SetActive(false);
						uiScrollViewBlock.gameObject.SetActive(false);
						uiToggleBG.value = false;
					break;
					case SAUIFriendItem.E_TYPE.Block:
						uiDragScrollView.scrollView = uiScrollViewBlock;
						uiScrollViewList.gameObject.SetActive(false);
						uiScrollViewRequest.gameObject.SetActive(false);
						uiScrollViewResponse.gameObject.SetActive(false);
      uiScrollViewBlock.gameObject.SetActive(true);
						uiToggleBG.value = false;
					break;
				}

                // The rebuild runs after m_eTab is assigned, because the parameterless lookups
                // read the new tab.
                _UpdateList(_GetSelTabItem(), _GetSelTabData(), _GetSelTabGrid(), m_eTab);
                _UpdateTabSelect();
			}
		}
	}

	//---------------------------------------------------------------------
	// Inspector : Variable
	//---------------------------------------------------------------------

    [Header("[Friend]")]
	public UIScrollView uiScrollViewList = null;
    public UIScrollView uiScrollViewRequest = null;
    public UIScrollView uiScrollViewResponse = null;
    public UIScrollView uiScrollViewBlock = null;
    public UIGrid uiGridList = null;
    public UIGrid uiGridRequest = null;
    public UIGrid uiGridResponse = null;
    public UIGrid uiGridBlock = null;
    public UIDragScrollView uiDragScrollView = null;
    public UIToggle uiToggleBG = null;
    [Header("[Tab]")]
    public UILabel uiLabelTabFriend = null;
    public UILabel uiLabelTabResponse = null;
    public UILabel uiLabelTabRequest = null;
    public UILabel uiLabelTabBlock = null;
	public UILabel uiLabelRecvFriendCount = null;
    public UIInput uiInputSearch = null;
	public GameObject goRecvFriendCount = null;
    [Header("[Anchor]")]
    public Transform uiTmAnchor = null;
    public UIPanel uiPanelList = null;
    public UIPanel uiPanelRequest = null;
    public UIPanel uiPanelResponse = null;
    public UIPanel uiPanelBlock = null;
    public UISprite uiSpriteNormalBg = null;

	/// <summary>
	/// These hold the row objects currently displayed per tab. The matching uid lists live in
	/// SAFriendManager and are what the rows are rebuilt from.
	/// </summary>
	private List<SAUIFriendItem> m_listFriend = new List<SAUIFriendItem>();
	private List<SAUIFriendItem> m_listRequest = new List<SAUIFriendItem>();
	private List<SAUIFriendItem> m_listResponse = new List<SAUIFriendItem>();
    private List<SAUIFriendItem> m_listBlock = new List<SAUIFriendItem>();

	//---------------------------------------------------------------------
	// Unity : Function
	//---------------------------------------------------------------------

	public override void Awake()
	{
		base.Awake();

		// Lays out once at start, then again on every resize notification from the fit manager.
		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
	}

	//---------------------------------------------------------------------
	// GUIBase : Function
	//---------------------------------------------------------------------

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// If the base class refuses the show or hide, nothing here is touched and false is passed
		// on.
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if (IsShow)
		{
			// A tab other than Total is rebuilt through UpdateList, because assigning the same
			// value to tab would be skipped by the setter.
			if (m_eTab == SAUIFriendItem.E_TYPE.Total)
			{
				this.tab = SAUIFriendItem.E_TYPE.Friend;
			}
			else
			{
				UpdateList(m_eTab);
			}

			// The badge object is looked up lazily as the parent of the count label, the first
			// time the screen is shown.
			if (null == goRecvFriendCount)
			{
				goRecvFriendCount = uiLabelRecvFriendCount.transform.parent.gameObject;
			}
			
			int nCount = GSingletonMono<SAFriendManager>.Inst.listResponse.Count;
			// The badge text is capped at 99: for example, 150 pending requests shows "99". The
			// badge is hidden when the count is 0.
			uiLabelRecvFriendCount.text = Mathf.Min(nCount, 99).ToString();
			goRecvFriendCount.SetActive(0 < nCount);
		}
		
		return true;
	}

	//---------------------------------------------------------------------
	// Function
	//---------------------------------------------------------------------

	public void AddItem(SAUIFriendItem.E_TYPE tab, string uid)
	{
		// Any tab value without a grid or row list ends the call before a pooled item is taken.
		UIGrid uiGrid = _GetSelTabGrid(tab);

		if (null == uiGrid) { return; }

		List<SAUIFriendItem> listItem = _GetSelTabItem(tab);

		if (null == listItem) { return; }

		SAUIFriendItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>();
		// Every action callback points at OnUpdateItemCB, so any action on the row removes it from
		// whichever tab is current.
		item.type = tab;
		item.uid = uid;
        item.callbackRequest = OnUpdateItemCB;
		item.callbackDelete = OnUpdateItemCB;
		item.callbackAgree = OnUpdateItemCB;
		item.callbackRefuse = OnUpdateItemCB;
		item.callbackCancel = OnUpdateItemCB;
        item.callbackBlockRelease = OnUpdateItemCB;

		// The row is parented under the grid with its local transform reset, so Reposition alone
		// decides where it sits.
		item.tmCache.parent = uiGrid.transform;
		item.tmCache.localPosition = Vector3.zero;
		item.tmCache.localRotation = Quaternion.identity;
		item.tmCache.localScale = Vector3.one;
		item.Show(true, E_POPUP_TYPE.Fixed);

		listItem.Add(item);

		uiGrid.Reposition();

		// Only the current tab's label is ever written by _UpdateTabSelect, so other tabs skip the
		// refresh.
		if (m_eTab == tab) { _UpdateTabSelect(); }
	}

	public void RemoveItem(SAUIFriendItem.E_TYPE tab, string uid)
	{
		List<SAUIFriendItem> listItem = _GetSelTabItem(tab);
		
		// The search stops at the first row whose uid matches, so a duplicate uid removes only one
		// row.
		for (int i = 0, max = listItem.Count; i < max; ++i)
		{
			if (listItem[i].uid.Equals(uid))
			{
				this.RemoveItem(tab, listItem[i]);
				return;
			}
		}

		// When no row is displayed for the uid, the uid is still removed from the manager's data
		// list, so data and view stay in step.
		List<string> listData = _GetSelTabData(tab);
		
		GSingletonMono<SAFriendManager>.Inst.RemoveList(listData, uid);
	}

	public void RemoveItem(SAUIFriendItem.E_TYPE tab, SAUIFriendItem uiItem)
	{
		if (null == uiItem) { return; }
		
		List<SAUIFriendItem> listItem = _GetSelTabItem(tab);
		UIGrid uiGrid				  = _GetSelTabGrid(tab);
		List<string> listData		  = _GetSelTabData(tab);

		if (null == listItem || null == uiGrid) { return; }
		
		// The uid is removed from the data list first, so the tab label count read afterwards
		// already excludes it.
		GSingletonMono<SAFriendManager>.Inst.RemoveList(listData, uiItem.uid);
		
		uiItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		listItem.Remove(uiItem);

		uiGrid.Reposition();

		// Removing a received request changes the pending count, so the badge is refreshed through
		// the manager's SAUIFriend instance.
		if (tab == SAUIFriendItem.E_TYPE.Response)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateRecvFriendCount();
		}

		if (m_eTab == tab)
		{
			_UpdateTabSelect();

			// The remaining rows of the current tab re-evaluate their buttons, because their state
			// can depend on the list that just shrank.
			for (int i = 0, max = listItem.Count; i < max; ++i)
			{
				listItem[i].UpdateButtonState();
			}
		}
	}

	/// <summary>
	/// Unlike Show, this reads the count from SAItemCountManager and does not cap it at 99. It
	/// writes to goRecvFriendCount, which Show assigns the first time it runs.
	/// </summary>
	public void UpdateRecvFriendCount()
	{
		int nCount = GSingletonMono<SAItemCountManager>.Inst.friendResponseCount;
		this.uiLabelRecvFriendCount.text = nCount.ToString();
		this.goRecvFriendCount.SetActive(0 < nCount);
	}

	public void UpdateList(SAUIFriendItem.E_TYPE tab)
	{
		_UpdateList(_GetSelTabItem(tab), _GetSelTabData(tab), _GetSelTabGrid(tab), tab);
		if (m_eTab == tab) { _UpdateTabSelect(); }
	}

	/// <summary>
	/// Rebuilds a tab from scratch rather than diffing it. Every existing row is hidden and
	/// dropped, then one pooled row is made per uid, in list order. An empty uid list leaves the
	/// grid empty.
	/// </summary>
	private void _UpdateList(List<SAUIFriendItem> listItem, List<string> listUID, UIGrid uiGrid, SAUIFriendItem.E_TYPE type)
	{
		if (0 < listItem.Count)
		{
			for (int i = 0, max = listItem.Count; i < max; ++i)
			{
				listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
			
			listItem.Clear();
		}

		for (int i = 0, max = listUID.Count; i < max; ++i)
		{
			SAUIFriendItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>();
			item.type = type;
			item.uid = listUID[i];
            item.callbackRequest = OnUpdateItemCB;
			item.callbackDelete = OnUpdateItemCB;
			item.callbackAgree = OnUpdateItemCB;
			item.callbackRefuse = OnUpdateItemCB;
			item.callbackCancel = OnUpdateItemCB;
			item.callbackBlock = OnUpdateItemCB;
			item.callbackBlockRelease = OnUpdateItemCB;

            item.tmCache.parent = uiGrid.transform;
			item.tmCache.localPosition = Vector3.zero;
			item.tmCache.localRotation = Quaternion.identity;
			item.tmCache.localScale = Vector3.one;
			item.Show(true, E_POPUP_TYPE.Fixed);

			listItem.Add(item);
		}

		// A single Reposition after all rows are added lays out the grid once instead of once per
		// row.
		uiGrid.Reposition();
	}

	private void _UpdateTabSelect()
	{
		// For Total, no case matches and no label changes.
		string strText = string.Empty;

		switch (m_eTab)
		{
			case SAUIFriendItem.E_TYPE.Friend:
				// The localized number format is filled with the tab's data-list size and its
				// configured maximum, cast to int. For example, 12 friends with FRIEND_MAX 50
				// gives "TEXT_FRIEND_LIST" followed by that format filled with 12 and 50.
				strText = string.Format(Localization.Get("TEXT_FRIEND_NUMBER")
                    , _GetSelTabData().Count
                    , (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_MAX));
				uiLabelTabFriend.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_LIST"), strText);
			break;

			case SAUIFriendItem.E_TYPE.Response:
				strText = string.Format(Localization.Get("TEXT_FRIEND_NUMBER")
                    , _GetSelTabData().Count
                    , (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_RECV_MAX));
				uiLabelTabResponse.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_RECV"), strText);
			break;

			case SAUIFriendItem.E_TYPE.Request:
				strText = string.Format(Localization.Get("TEXT_FRIEND_NUMBER")
                    , _GetSelTabData().Count
                    , (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_SEND_MAX));
				uiLabelTabRequest.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_SEND"), strText);
			break;

			case SAUIFriendItem.E_TYPE.Block:
				strText = string.Format(Localization.Get("TEXT_FRIEND_NUMBER")
                    , _GetSelTabData().Count
                    , (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_BLOCK_MAX));
				uiLabelTabBlock.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_BLOCK"), strText);
			break;
		}
	}
    
	/// <summary>
	/// The three parameterless lookups resolve against the current tab. The overloads that take a
	/// tab return null for Total or any value outside the four tabs.
	/// </summary>
	private UIGrid _GetSelTabGrid()
	{
		return _GetSelTabGrid(m_eTab);
	}

	private UIGrid _GetSelTabGrid(SAUIFriendItem.E_TYPE tab)
	{
		switch (tab)
		{
			case SAUIFriendItem.E_TYPE.Friend:		return uiGridList;
			case SAUIFriendItem.E_TYPE.Response:	return uiGridResponse;
			case SAUIFriendItem.E_TYPE.Request:		return uiGridRequest;
			case SAUIFriendItem.E_TYPE.Block:		return uiGridBlock;
		}
		
		return null;
	}
	
	private List<SAUIFriendItem> _GetSelTabItem()
	{
		return _GetSelTabItem(m_eTab);
	}

	private List<SAUIFriendItem> _GetSelTabItem(SAUIFriendItem.E_TYPE tab)
	{
		switch (tab)
		{
			case SAUIFriendItem.E_TYPE.Friend:		return m_listFriend;
			case SAUIFriendItem.E_TYPE.Response:	return m_listResponse;
			case SAUIFriendItem.E_TYPE.Request:		return m_listRequest;
			case SAUIFriendItem.E_TYPE.Block:		return m_listBlock;
		}
		
		return null;
	}

	private List<string> _GetSelTabData()
	{
		return _GetSelTabData(m_eTab);
	}

	/// <summary>
	/// The returned lists are the manager's own lists, so removing from them here changes the
	/// shared data.
	/// </summary>
	private List<string> _GetSelTabData(SAUIFriendItem.E_TYPE tab)
	{
		switch (tab)
		{
			case SAUIFriendItem.E_TYPE.Friend:		return GSingletonMono<SAFriendManager>.Inst.listFriend;
			case SAUIFriendItem.E_TYPE.Response:	return GSingletonMono<SAFriendManager>.Inst.listResponse;
			case SAUIFriendItem.E_TYPE.Request:	    return GSingletonMono<SAFriendManager>.Inst.listRequest;
			case SAUIFriendItem.E_TYPE.Block: 	    return GSingletonMono<SAFriendManager>.Inst.listBlock;
		}
		
		return null;
	}

	private void _FitPosition()
	{
		// A top pivot makes the height changes below grow the background downward from a fixed top
		// edge.
		uiSpriteNormalBg.pivot = UIWidget.Pivot.Top;

		// The 16:9 case and any unrecognised ratio share one layout. In NGUI, baseClipRegion is
		// centre x, centre y, width, height, so each case sets the visible list area for its
		// screen shape.
		switch (SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._16x9:
			default:
				uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -350, uiTmAnchor.localPosition.z);
                uiSpriteNormalBg.height = 500;

                uiPanelList.baseClipRegion = new Vector4(0, -93f, 1180, 460);
                uiPanelList.clipOffset = new Vector2(0, 0);
                uiPanelRequest.baseClipRegion = new Vector4(0, -93f, 1180, 460);
                uiPanelRequest.clipOffset = new Vector2(0, 0);
                uiPanelResponse.baseClipRegion = new Vector4(0, -93f, 1180, 460);
                uiPanelResponse.clipOffset = new Vector2(0, 0);
                uiPanelBlock.baseClipRegion = new Vector4(0, -93f, 1180, 460);
                uiPanelBlock.clipOffset = new Vector2(0, 0);
			break;

			// On 4:3, the anchor moves up to y -170 and the clip height rises to 650, with a clip
			// offset of -90. This shows more rows on the taller screen.
			case SAUIFitManager.E_RATIO._4x3:
                uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -170, uiTmAnchor.localPosition.z);
                uiSpriteNormalBg.height = 680;

                uiPanelList.baseClipRegion = new Vector4(0, -93f, 1180, 650);
                uiPanelList.clipOffset = new Vector2(0, -90);
                uiPanelRequest.baseClipRegion = new Vector4(0, -93f, 1180, 650);
                uiPanelRequest.clipOffset = new Vector2(0, -90);
                uiPanelResponse.baseClipRegion = new Vector4(0, -93f, 1180, 650);
                uiPanelResponse.clipOffset = new Vector2(0, -90);
                uiPanelBlock.baseClipRegion = new Vector4(0, -93f, 1180, 650);
                uiPanelBlock.clipOffset = new Vector2(0, -90);
			break;

			// On 16:10, the anchor and background differ from 16:9 (y -303, height 517), but the
			// clip regions are the same.
			case SAUIFitManager.E_RATIO._16x10:
                uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -303, uiTmAnchor.localPosition.z);
                uiSpriteNormalBg.height = 517;

            uiPanelList.baseClipRegion = new Vector4(0, -93f, 1180, 460);
            uiPanelList.clipOffset = new Vector2(0, 0);
            uiPanelRequest.baseClipRegion = new Vector4(0, -93f, 1180, 460);
            uiPanelRequest.clipOffset = new Vector2(0, 0);
            uiPanelResponse.baseClipRegion = new Vector4(0, -93f, 1180, 460);
            uiPanelResponse.clipOffset = new Vector2(0, 0);
            uiPanelBlock.baseClipRegion = new Vector4(0, -93f, 1180, 460);
            uiPanelBlock.clipOffset = new Vector2(0, 0);
			break;
		}
	}

	//---------------------------------------------------------------------
	// Event : Listener
	//---------------------------------------------------------------------

	public void OnClickList()
	{
		// The click sound plays only when the tab actually changes. Clicking the active tab is
		// silent, and the setter does not rebuild it.
		if (tab != SAUIFriendItem.E_TYPE.Friend)
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}

		this.tab = SAUIFriendItem.E_TYPE.Friend;
	}

	public void OnClickRequest()
	{
		if (tab != SAUIFriendItem.E_TYPE.Request)
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}

		this.tab = SAUIFriendItem.E_TYPE.Request;
	}

	public void OnClickResponse()
	{
		if (tab != SAUIFriendItem.E_TYPE.Response)
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}

		this.tab = SAUIFriendItem.E_TYPE.Response;
	}
    
    public void OnClickBlock()
    {
        if (tab != SAUIFriendItem.E_TYPE.Block)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        }

        this.tab = SAUIFriendItem.E_TYPE.Block;
    }

	public void OnClickSearch()
	{
		// An empty input never counts as searching for yourself.
		if (!string.IsNullOrEmpty(uiInputSearch.value) &&
			string.Equals(uiInputSearch.value, GSingletonMono<SAUserManager>.Inst.nickName))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_CANT_SEARCH_SELF");
		}
		else
		{
			// Any other input opens the search popup. An empty input only opens it, while
			// non-empty text is copied into the popup and searched at once.
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().Show(true, E_POPUP_TYPE.Popup);
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));

			if (!string.IsNullOrEmpty(uiInputSearch.value))
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().uiInputNick.value = uiInputSearch.value;
				GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().OnClickSearch();
			}
		}
	}

	//---------------------------------------------------------------------
	// SAUIFriendItem : Listener
	//---------------------------------------------------------------------

	public void OnUpdateItemCB(SAUIFriendItem uiFriendItem)
    {
        // The row is looked up in the current tab's list, not in the tab stored on the item. A row
        // that is not there is left untouched.
        List<SAUIFriendItem> listItem = _GetSelTabItem();
        
        // Remove returns false when the row is absent, so hiding, layout and the label refresh
        // happen only for a row that was actually displayed.
        if (null != listItem && listItem.Remove(uiFriendItem))
        {
            UIGrid uiGrid = _GetSelTabGrid();
            uiFriendItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

            if (null != uiGrid)
            {
                uiGrid.Reposition();
            }

            _UpdateTabSelect();
		}

		// The badge is refreshed after every item action, whether or not a row was removed.
		UpdateRecvFriendCount();
    }
}
