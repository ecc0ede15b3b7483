/*
 * Shows a time-limited package offer built from a package row and a sale row. Awake takes three
 * inner item widgets from the GUI pool into the grid, and data fills them as gold, cash and box.
 * While the tile is enabled and the purchase limit is not reached, a once-per-second timer shows
 * the remaining sale time. Both the limit check and the timer ask the lobby shop to remove the
 * package. During iOS review, the count and time are hidden and OnClickBuy skips its checks.
 * saleData should be set before the tile is enabled, because OnEnable reads it.
 */
using System;
using UnityEngine;

public class SAUILobbyShopPackageItem : SAUILobbyShopItem
{
    public UIGrid uiGrid;
    public UILabel uiLabelTime;
    public UILabel uiLabelCount;	// 누적 구매 갯수

    private SACSVShopPackage.S_Data m_stCSVPackage;
    private SACSVPackageSale.S_Data m_stCSVPackageSale;

    /// <summary>
    /// The number of inner widgets created in Awake. The data setter fills only indices 0 to 2.
    /// </summary>
    private const int INNER_ITEM_COUNT = 3;
    private GList<SAUILobbyShopPackageInnerItem> m_listItem = new GList<SAUILobbyShopPackageInnerItem>();

    public DateTime beginTime
    {
        get
        {
            // Sale start, parsed from the sale row's text by GValueParse.DateParse.
            return GValueParse.DateParse(m_stCSVPackageSale.begin.value);
        }
    }

    public DateTime endTime
    {
        get
        {
            return GValueParse.DateParse(m_stCSVPackageSale.end.value);
        }
    }

    /// <summary>
    /// Seconds left until endTime, truncated toward zero. For example, 89.5 seconds left gives 89.
    /// The device clock is used when no web server URL is configured, and GDateTime.Now otherwise.
    /// </summary>
    public int leftTime
    {
        get
        {
            if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                return (int)(endTime - DateTime.Now).TotalSeconds;
            }
            else
            {
                return (int)(endTime - GDateTime.Now).TotalSeconds;
            }
        }
    }

    public SACSVPackageSale.S_Data saleData
    {
        get { return m_stCSVPackageSale; }
        set
        {
            m_stCSVPackageSale = value;
        }
    }

    public SACSVShopPackage.S_Data data
    {
        get { return m_stCSVPackage; }
        set
        {
            m_stCSVPackage = value;

            // Position in the list decides the content: index 0 gold, 1 cash, 2 the box row looked
            // up by boxGrade.
            for (int n = 0, nMax = m_listItem.Count; nMax > n; ++n)
            {
                switch (n)
                {
                    case 0:     // 골드
                        m_listItem[n].SetGold(m_stCSVPackage.goldAmount.value, m_stCSVPackage.goldImage.value);
                        break;
                    case 1:     // 캐쉬
                        m_listItem[n].SetCash(m_stCSVPackage.jewelAmount.value, m_stCSVPackage.jewelImage.value);
                        break;
                    case 2:     // 상자
                        m_listItem[n].boxData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stCSVPackage.boxGrade.value);
                        break;
                }
            }

            // Re-lays out the grid after its children change.
            uiGrid.Reposition();
        }
    }

    public override void Awake()
    {
        base.Awake();

        for (int n = 0; INNER_ITEM_COUNT > n; ++n)
        {
            SAUILobbyShopPackageInnerItem innerItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPackageInnerItem>(E_SHOW_TYPE.Default);
            // Parents each pooled widget under the grid and resets its local transform, so the
            // grid positions it from a clean state.
            innerItem.tmCache.parent = uiGrid.transform;
            innerItem.tmCache.localPosition = Vector3.zero;
            innerItem.tmCache.localRotation = Quaternion.identity;
            innerItem.tmCache.localScale = Vector3.one;
            innerItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
            m_listItem.Add(innerItem);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // iOS 리뷰 중일 경우 남은 시간은 표시 않는다.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().iosReview)
        {
            uiLabelCount.text = string.Empty;
            uiSpriteBG.grayscale = 0f;
        }
        else
        {
            // Refreshes the bought count first, which may already ask the shop to remove this
            // package.
            UpdateCount();

            // 판매 갯수가 충족되어 있지 않으면 남은 시간을 갱신한다.
            if (GSingletonMono<SAUserManager>.Inst.GetPackageBuyCount(saleData) < m_stCSVPackageSale.buyCount.value &&
                false == IsInvoking("_OnInvokeLeftTime"))
            {
                InvokeRepeating("_OnInvokeLeftTime", 0f, 1f);
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Stops the countdown while hidden. OnEnable starts it again.
        CancelInvoke("_OnInvokeLeftTime");
    }

    public void UpdateCount()
    {
        // 구매한 개수가 갱신 판매 갯수보다 많은 경우에는 더이상 구매하지 못하도록 한다. (정산의 문제임)
        if (GSingletonMono<SAUserManager>.Inst.GetPackageBuyCount(saleData) >= m_stCSVPackageSale.buyCount.value)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().RemovePackage(saleData.shopID.value);
        }

        uiLabelCount.text = string.Format(Localization.Get("TEXT_SHOP_BUY_COUNT_LIMIT"),
            GSingletonMono<SAUserManager>.Inst.GetPackageBuyCount(saleData),
            m_stCSVPackageSale.buyCount.value);
    }

    private void _OnInvokeLeftTime()
    {
        // iOS 리뷰 중일 경우 남은 시간은 표시 않는다.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().iosReview)
        {
            uiLabelTime.text = string.Empty;
            return;
        }

        // 시간이 종료되었으면 더이상 판매하지 않는다.
        int iLeftTime = leftTime;
        // Only a negative value ends the sale. At exactly 0 seconds the tile still shows "00" plus
        // TEXT_SEC.
        if (0 > iLeftTime)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().RemovePackage(saleData.shopID.value);
            CancelInvoke("_OnInvokeLeftTime");

            uiLabelTime.text = string.Empty;
        }
        else
        {
            string szTime = string.Empty;
            // Only the largest non-zero unit is shown. For 93784 s: hour = 26, min = 3 and sec =
            // 4. Since hour is at least 24, the output is 26 / 24 = 1, formatted "01" with
            // TEXT_DAY. For 3599 s: hour = 0, so the output is min 59 with TEXT_MIN.
            int hour = iLeftTime / 3600;
            int min = (iLeftTime / 60) % 60;
            int sec = iLeftTime % 60;

            if (0 < hour)
            {
                if (24 <= hour)
                {
                    szTime = string.Format("{0:D2}{1}", hour / 24, Localization.Get("TEXT_DAY"));
                }
                else
                {
                    szTime = string.Format("{0:D2}{1}", hour, Localization.Get("TEXT_HOUR"));
                }
            }
            else if (0 < min)
            {
                szTime = string.Format("{0:D2}{1}", min, Localization.Get("TEXT_MIN"));
            }
            else
            {
                szTime = string.Format("{0:D2}{1}", sec, Localization.Get("TEXT_SEC"));
            }

            uiLabelTime.text = string.Format("{0}: {1}", Localization.Get("TEXT_SHOP_SALE_TIME"), szTime);
        }
    }

    /// <summary>
    /// The package details popup opens only for tiles that are not rank-locked.
    /// </summary>
    public void OnClickInfo()
    {
        if (!buyEnable)
        {
            return;
        }

        var ui = GSingletonMono<GUIManager>.Inst.Get<SAUIPackageInfo>();
        ui.data = data;
    }

    /// <summary>
    /// Unlike the base class, the rank-lock toast is checked before the greyed flag. During iOS
    /// review, both checks are skipped and the confirm popup always opens.
    /// </summary>
    public override void OnClickBuy()
    {
        if (!GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().iosReview)
        {
            // 랭킹 차단되어 있는 건 구매하지 못하도록 한다.
            if (!buyEnable)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_SHOP_BUY_ARENA_GRADE_LACK");
                return;
            }

            if (Mathf.Approximately(uiSpriteBG.grayscale, 1f))
            {
                return;
            }
        }

        var ui = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>();
        ui.SetPackageItem(this);
    }
}
