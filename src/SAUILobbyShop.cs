/*
 * Runs a lobby shop window whose tabs each have a grid, a scroll view and a page object, all found
 * by the tab's enum value minus one. Awake fills the tab lists from shop CSV rows, which come back
 * as pooled items. The Piece list is rebuilt from user data whenever that tab is selected or
 * UpdateList runs. While enabled, a coroutine polls package-sale rows every 0.1 seconds and adds
 * each package that is inside its sale window and under its buy limit; RemovePackage takes them
 * out again. Showing the window applies a queued tab, starts a once-per-second countdown label,
 * and starts billing setup, whose callback refreshes prices in the tab lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SAUILobbyShop : GUIBase
{
	public UIToggle[] uiToggleTab;
	/// <summary>
	/// uiGrid, goTab and uiScrollView are parallel arrays indexed through _GetSelTab; the tab
	/// setter loops over uiGrid.Length, so the other two must be at least that long.
	/// </summary>
	public UIGrid[] uiGrid;
	public GameObject[] goTab;
	public GameObject goNotice;
	public UILabel uiLabelTime;
	public UILabel uiLabelNotice;
	public UIScrollView[] uiScrollView;
	public UIDragScrollView uiDragScrollViewBG;
	public Transform tmAnchor;
	
	/// <summary>
	/// Handle of the running OnUpdate loop; null means none is running, so OnEnable never starts a
	/// second one.
	/// </summary>
	private Coroutine m_coroutine = null;
	
	/// <summary>
	/// Starts at Total so that the first assignment in Awake differs from it and runs the setter's
	/// body.
	/// </summary>
	private SACSVShop.E_TAB m_eTab = SACSVShop.E_TAB.Total;
	/// <summary>
	/// Item lists per tab, created on first use by _SetList and reused; each rebuild hides the old
	/// items before clearing.
	/// </summary>
	private Dictionary<SACSVShop.E_TAB, List<SAUILobbyShopItem>> m_hashList = new Dictionary<SACSVShop.E_TAB, List<SAUILobbyShopItem>>();
	/// <summary>
	/// Sale packages added by OnUpdate, keyed by shop ID so each one is added once; RemovePackage
	/// drops entries.
	/// </summary>
	private Dictionary<int, SAUILobbyShopPackageItem> m_hashPackage = new Dictionary<int, SAUILobbyShopPackageItem>();
	
	/// <summary>
	/// Tab to switch to on the next Show(true); Total means nothing is queued.
	/// </summary>
	public SACSVShop.E_TAB tabNext
	{
		get;
		set;
	}
	
	public SACSVShop.E_TAB tab
	{
		get
		{
			return m_eTab;
		}
		set
		{
			// Assigning the current tab does nothing, so clicking the active tab causes no
			// refresh.
			if(m_eTab != value)
			{
				// Maps the enum value v to slot v - 1; for example, a tab whose value is 1 uses
				// slot 0 of every array.
				int index = _GetSelTab(value);
				for(int i = 0; i < uiGrid.Length; i++)
				{
					if(index == i)
					{
						goTab[i].SetActive(true);
						// Background drags are sent to the newly active tab's scroll view.
						uiDragScrollViewBG.scrollView = uiScrollView[i];
					}
					else
					{
						goTab[i].SetActive(false);
					}
				}
				
				// Only the Piece list is rebuilt on selection; the other tabs keep the lists built
				// in Awake.
				if(value == SACSVShop.E_TAB.Piece)
					_SetList(SACSVShop.E_TAB.Piece);
				
				for(int i = 0; i < uiToggleTab.Length; i++)
				{
					if(i == index)
					{
						uiToggleTab[i].Set(true, false);
					}
					else
					{
						uiToggleTab[i].Set(false, false);
					}
				}
				
				m_eTab = value;
			}
		}
	}
	
	public bool iosReview
	{
		get
		{
			// Always false, so _SetList never builds the Package tab from shop CSV, and OnUpdate's
			// sale polling always runs.
			return false;
		}
	}
	
	public override void Awake ()
	{
		base.Awake ();
		
		// Runs once now and again on every resize through callbackResize.
		_FitPosition();
		
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
		
		// With iosReview false, this call only clears and repositions the Package grid; its items
		// come from OnUpdate.
		_SetList(SACSVShop.E_TAB.Package);
		_SetList(SACSVShop.E_TAB.Box);
		_SetList(SACSVShop.E_TAB.Gold);
		_SetList(SACSVShop.E_TAB.Cash);
		
		tabNext = SACSVShop.E_TAB.Total;
		// Runs the setter's full body because m_eTab is still Total.
		tab = SACSVShop.E_TAB.Package;
		
		
		uiToggleTab[_GetSelTab(m_eTab)].Set(true, false);
		
		// Every toggle component is disabled, then only the selected tab's is re-enabled; the tab
		// setter later changes selection but never these enabled flags.
		for(int i=0;i<uiToggleTab.Length;i++)
			uiToggleTab[i].enabled = false;

		uiToggleTab[_GetSelTab(m_eTab)].enabled = true;
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		if(m_coroutine == null)
			m_coroutine = StartCoroutine(OnUpdate());
	}
	
	public override void OnDisable ()
	{
		base.OnDisable ();
		
		if(m_coroutine != null)
		{
			// Cleared after stopping so the next OnEnable can start the loop again.
			StopCoroutine(m_coroutine);
			m_coroutine = null;
		}
	}
	
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// If the base refuses the show or hide, none of the setup below runs.
		if(false == base.Show(IsShow, ePopup, eType))
			return false;
		
		if(IsShow)
		{
			UpdatePieceNotice();
			
			if(tabNext != SACSVShop.E_TAB.Total)
			{
				// A queued tab is applied once, then cleared back to Total.
				tab = tabNext;
				tabNext = SACSVShop.E_TAB.Total;
			}
			
			// Cancelling first keeps repeated Show(true) calls from stacking timers; the first
			// tick runs immediately, then once a second.
			CancelInvoke("_OnInvokePieceResetTime");
			InvokeRepeating("_OnInvokePieceResetTime", 0.0f, 1.0f);
			
			// When the check manager is enabled, billing starts directly if products aren't loaded
			// yet; otherwise Process runs first and OnLVLCheckCB starts billing.
			if(GLVLCheckManager.Inst.isEnabled)
			{
				if(false == GSingletonMono<GVBBillingManager>.Inst.productRequestFinished)
					GSingletonMono<GVBBillingManager>.Inst.Init(OnBillingInitCB, 3.0f);
			}
			else
			{
				GLVLCheckManager.Inst.Process(OnLVLCheckCB);
			}
		}
		else
		{
			CancelInvoke("_OnInvokePieceResetTime");
			// Hiding the shop also hides its purchase confirm popup.
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().Show(false, E_POPUP_TYPE.Fixed);
		}
		
		return true;
	}
	
	private IEnumerator OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds(0.1f);
		// The loop ends once the component is disabled; OnDisable also stops it directly.
		while(enabled)
		{
			if(false == iosReview)
			{
				bool listRefresh = false;
				
				foreach(KeyValuePair<int, List<SACSVPackageSale.S_Data>> iter in GSingleton<SACSVManager>.Inst.packageSale.hashData)
				{
					List<SACSVPackageSale.S_Data> listData = iter.Value;
					for(int i = 0, icnt = listData.Count ; i < icnt ; ++i)
					{
						SACSVPackageSale.S_Data item = listData[i];
						
						DateTime begin = GValueParse.DateParse(item.begin.value);
						DateTime end = GValueParse.DateParse(item.end.value);
						
						if(_InTime(GDateTime.Now, begin, end))
						{
							int shopID = listData[i].shopID.value;
							SAUILobbyShopPackageItem uiPackage = null;
							// A package is added only while the user's buy count is below its
							// limit and its shop ID isn't already present; expired or sold-out
							// entries stay until RemovePackage runs.
							if(GSingletonMono<SAUserManager>.Inst.GetPackageBuyCount(item) < item.buyCount.value && m_hashPackage.TryGetValue(shopID, out uiPackage) == false)
							{
								uiPackage = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPackageItem>(E_SHOW_TYPE.Default);
								// Zero-padded shop ID, for example 42 becomes "0042".
								uiPackage.name = shopID.ToString("0000");
								uiPackage.data = GSingleton<SACSVManager>.Inst.shopPackage.GetData(shopID);
								uiPackage.csv = GSingleton<SACSVManager>.Inst.shop.GetData(shopID);
								uiPackage.saleData = item;
								uiPackage.tmCache.parent = uiGrid[_GetSelTab(SACSVShop.E_TAB.Package)].transform;
								uiPackage.tmCache.localPosition = Vector3.zero;
								uiPackage.tmCache.localRotation = Quaternion.identity;
								uiPackage.tmCache.localScale = Vector3.one;
								uiPackage.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
								
								listRefresh = true;
								
								m_hashPackage.Add(shopID, uiPackage);
							}
						}
					}
				}
				
				// The Package grid is repositioned once per tick, only if something was added.
				if(listRefresh)
				{
					uiGrid[_GetSelTab(SACSVShop.E_TAB.Package)].Reposition();
					uiScrollView[_GetSelTab(SACSVShop.E_TAB.Package)].ResetPosition();
				}				
			}
			
			yield return delay;
		}
	}
	
	/// <summary>
	/// Hides the package item and forgets its ID; an unknown ID does nothing.
	/// </summary>
	public void RemovePackage(int id)
	{
		SAUILobbyShopPackageItem uiCSV = null;
		if(m_hashPackage.TryGetValue(id, out uiCSV))
		{
			uiCSV.Show(false, E_POPUP_TYPE.Fixed);
			m_hashPackage.Remove(id);

			uiGrid[_GetSelTab(SACSVShop.E_TAB.Package)].Reposition();
			uiScrollView[_GetSelTab(SACSVShop.E_TAB.Package)].ResetPosition();
		}
	}
	
	public void UpdateList()
	{
		// Only rebuilds while the Piece tab is active.
		if(m_eTab != SACSVShop.E_TAB.Piece)
			return;
		
		_SetList(SACSVShop.E_TAB.Piece);
	}
	
	public void UpdatePieceNotice()
	{
		// The notice is hidden once the free item is sold out; otherwise it reads "1" after the
		// item has been seen and "N" before.
		if(GSingletonMono<SAItemCountManager>.Inst.IsFreeItemSoldOut)
		{
			goNotice.SetActive(false);
			return;
		}
		
		goNotice.SetActive(true);
		uiLabelNotice.text = GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem ? "1" : "N";
	}
	
	private int _GetSelTab(SACSVShop.E_TAB tab)
	{
		return (int)tab - 1;
	}
	
	private void _SetList(SACSVShop.E_TAB tab)
	{
		int index = _GetSelTab(tab);
		List<SAUILobbyShopItem> listUI = null;
		if(m_hashList.TryGetValue(tab, out listUI) == false)
		{
			listUI = new List<SAUILobbyShopItem>();
			m_hashList.Add(tab, listUI);
		}
		
		if(tab == SACSVShop.E_TAB.Piece)
		{			
			// Piece items are recreated only when the count differs; for example, 3 items and a
			// count of 4 hides all 3 and pools 4 new ones with slots 0 to 3, named "000" to "003".
			if(GSingletonMono<SAUserManager>.Inst.shopPIeceCount != listUI.Count)
			{
				if(0 < listUI.Count)
				{
					for(int i = 0, icnt = listUI.Count ; i < icnt ; ++i)
						listUI[i].Show(false, E_POPUP_TYPE.Fixed);

					listUI.Clear();
				}
				
				for(int i = 0, icnt = GSingletonMono<SAUserManager>.Inst.shopPIeceCount ; i < icnt ; ++i)
				{
					SAUILobbyShopPieceItem uiCSV = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPieceItem>(E_SHOW_TYPE.Default);
					uiCSV.name = i.ToString("000");
					uiCSV.csv = GSingleton<SACSVManager>.Inst.shop.GetData(GSingleton<SACSVManager>.Inst.shop.GetPieceID(i));
					uiCSV.slot = i;
					uiCSV.tmCache.parent = uiGrid[index].transform;
					uiCSV.tmCache.localPosition = Vector3.zero;
					uiCSV.tmCache.localRotation = Quaternion.identity;
					uiCSV.tmCache.localScale = Vector3.one;
					
					uiCSV.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
					listUI.Add(uiCSV);
				}
				
				uiGrid[index].repositionNow = true;
			}
			
			// Data is refreshed on every slot; a null shop piece leaves that item's old data, and
			// item types other than Char, Costume and Weapon leave its type unchanged.
			for(int i = 0, icnt = listUI.Count ; i < icnt ; ++i)
			{
				SAUserManager.S_ShopPiece shopPiece = GSingletonMono<SAUserManager>.Inst.GetShopPiece(i);
				
				if(shopPiece == null)
					continue;
				
				SAUILobbyShopPieceItem uiCSV = listUI[i] as SAUILobbyShopPieceItem;
				
				switch(shopPiece.type)
				{
				case NetBase.E_ITEM.Char: uiCSV.type = SACSVArenaUnlock.E_TYPE.Character; break;
				case NetBase.E_ITEM.Costume: uiCSV.type = SACSVArenaUnlock.E_TYPE.Costume; break;
				case NetBase.E_ITEM.Weapon: uiCSV.type = SACSVArenaUnlock.E_TYPE.Weapon; break;
				}
				
				uiCSV.data = shopPiece;
			}
		}
		else
		{
			// Non-Piece tabs are always cleared before being refilled.
			if(0 < listUI.Count)
			{
				for(int i = 0, icnt = listUI.Count ; i < icnt ; ++i)
					listUI[i].Show(false, E_POPUP_TYPE.Fixed);

				listUI.Clear();
			}
			
			// With iosReview false, the Package tab skips this block and stays empty here.
			if(iosReview || tab != SACSVShop.E_TAB.Package)
			{
				
				List<int> listData = GSingleton<SACSVManager>.Inst.shop.GetDataTab(tab);
				// A tab with no CSV rows returns before repositioning the grid.
				if(listData == null)
					return;
				
				for(int i = 0, icnt = listData.Count ; i < icnt ; ++i)
				{
					SACSVShop.S_Data shop = GSingleton<SACSVManager>.Inst.shop.GetData(listData[i]);

					if(tab == SACSVShop.E_TAB.Package)
					{
						SAUILobbyShopPackageItem uiCSV = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPackageItem>(E_SHOW_TYPE.Default);
						uiCSV.name = listData[i].ToString("000");
						uiCSV.data = GSingleton<SACSVManager>.Inst.shopPackage.GetData(listData[i]);
						uiCSV.csv = shop;
						uiCSV.tmCache.parent = uiGrid[index].transform;
						uiCSV.tmCache.localPosition = Vector3.zero;
						uiCSV.tmCache.localRotation = Quaternion.identity;
						uiCSV.tmCache.localScale = Vector3.one;
						
						uiCSV.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
						
						listUI.Add(uiCSV);
					}
					else
					{
						SAUILobbyShopItem uiCSV = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopItem>(E_SHOW_TYPE.Default);
						uiCSV.name = listData[i].ToString("000");
						uiCSV.csv = shop;
						uiCSV.tmCache.parent = uiGrid[index].transform;
						uiCSV.tmCache.localPosition = Vector3.zero;
						uiCSV.tmCache.localRotation = Quaternion.identity;
						uiCSV.tmCache.localScale = Vector3.one;
						
						uiCSV.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
						
						listUI.Add(uiCSV);
					}
				}
			}
			
			uiGrid[index].repositionNow = true;
			uiScrollView[index].ResetPosition();
		}
	}	
	
	private void _FitPosition()
	{
		// Only the anchor's y changes: -311 for 16x10, -160 for 4x3, and -351 for 16x9 or any
		// other ratio.
		switch(SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._16x10:
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x,-311,tmAnchor.localPosition.z);
				break;
			case SAUIFitManager.E_RATIO._4x3:
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x,-160,tmAnchor.localPosition.z);
				break;
			case SAUIFitManager.E_RATIO._16x9:
			default:
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x,-351,tmAnchor.localPosition.z);
				break;
		}
	}
	
	private bool _InTime(DateTime now, DateTime begin, DateTime end)
	{
		// Both bounds are strict, so a time equal to begin or end counts as outside the window.
		if(DateTime.Compare(now, begin) == 1 &&
		   DateTime.Compare(end, now) == 1)
			return true;
		
		return false;
	}
	
	public void OnClickTabPackage()
	{
		if(tab != SACSVShop.E_TAB.Package)
		{
			// The click sound plays only when the tab actually changes.
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
		
		tab = SACSVShop.E_TAB.Package;
	}
	
	public void OnClickTabPiece()
	{
		// Marks the free item seen and refreshes the notice even when Piece is already active.
		GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem = true;
		UpdatePieceNotice();
		
		if(tab != SACSVShop.E_TAB.Piece)
		{
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
		
		tab = SACSVShop.E_TAB.Piece;
	}
	
	public void OnClickTabBox()
	{
		if(tab != SACSVShop.E_TAB.Box)
		{
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
		
		
		tab = SACSVShop.E_TAB.Box;
	}
	
	public void OnClickTabGold()
	{
		if(tab != SACSVShop.E_TAB.Gold)
		{
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
		
		
		tab = SACSVShop.E_TAB.Gold;
	}
	
	public void OnClickTabCash()
	{
		if(tab != SACSVShop.E_TAB.Cash)
		{
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
		
		tab = SACSVShop.E_TAB.Cash;
	}
	
	private void _OnInvokePieceResetTime()
	{
		// Converts local time to UTC, then adds 9 hours, giving a fixed UTC+9 clock; the reset
		// hour comes from config.
		DateTime GMT = TimeZoneInfo.ConvertTimeToUtc(GDateTime.Now).AddHours(9);
		
		int resetHour = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET);
		DateTime resetTimeToday = new DateTime(GMT.Year, GMT.Month, GMT.Day, resetHour, 0, 0);
		
		

		// For example, with a reset hour of 5 and a clock reading of 03:30, this gives 5400
		// seconds; at 06:00 the value is negative, so the reset moves to tomorrow at 05:00, giving
		// 82800.
		int secRemain = (int)(resetTimeToday - GMT).TotalSeconds;
		if(secRemain <= 0)
		{
			DateTime tomorrow = GMT.AddDays(1);
			resetTimeToday = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, resetHour, 0, 0);
			
			secRemain = (int)(resetTimeToday - GMT).TotalSeconds;
		}
		
		uiLabelTime.text = string.Format("{0}{1}", Localization.Get("TEXT_SHOP_CATEGORY_PIECE_DESC"), SAConfig.TimeToString(secRemain));
		
		if(secRemain <= 0)
		{
			GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem = false;
		}
	}
	
	/// <summary>
	/// On an error nothing happens; otherwise billing is reset and set up again only if products
	/// aren't loaded.
	/// </summary>
	private void OnLVLCheckCB(bool error)
	{
		if(error == false)
		{
			if(false == GSingletonMono<GVBBillingManager>.Inst.productRequestFinished)
			{
				GSingletonMono<GVBBillingManager>.Inst.Reset();
				GSingletonMono<GVBBillingManager>.Inst.Init(OnBillingInitCB, 3.0f);
			}
		}
	}
	
	/// <summary>
	/// The success flag is ignored; prices update on every item in the tab lists, which doesn't
	/// include the sale packages held in m_hashPackage.
	/// </summary>
	public void OnBillingInitCB(bool success)
	{
		foreach(KeyValuePair<SACSVShop.E_TAB, List<SAUILobbyShopItem>> iter in m_hashList)
		{
			for(int i = 0, icnt = iter.Value.Count ; i < icnt ; ++i)
				iter.Value[i].UpdatePrice();
		}
	}
}
