/*
 * Drives one shop tile from a shop CSV row. Assigning csv fills the name, amount and icon, stores
 * the price, decides from the player's best arena points whether the tile is locked behind
 * goDisable, and then calls UpdatePrice. UpdatePrice writes uiSpriteBG.grayscale: 0 means the tile
 * can be bought and 1 means it is unavailable. OnClickBuy reads that value before it opens the
 * confirm popup. Subclasses reuse this flow and override _SetIconPrice and OnClickBuy.
 */
using UnityEngine;

public class SAUILobbyShopItem : GUIBase
{
    public UILabel uiLabelName;
    public UILabel uiLabelAmount;
    public UILabel uiLabelPrice;
    public UILabel uiLabelBuyGrade;
    public UISprite uiSpriteIcon;
    public UISprite uiSpriteBuyGrade;
    public UISprite uiSpritePrice;
    public UISprite uiSpriteBG;
    public UITexture uiTextureIcon;
    public UILocalize uiLocalizeName;
    public GameObject goDisable;

    /// <summary>
    /// Current row. The image setter reads its tab, so it must be stored before image is assigned.
    /// </summary>
    private SACSVShop.S_Data m_stCSV;
    /// <summary>
    /// Backing store for price, kept in a GCryptValue wrapper rather than a plain int.
    /// </summary>
    private GCryptValue<int> m_cvPrice;

    public SACSVShop.S_Data csv
    {
        get { return m_stCSV; }
        set
        {
            // Stored first because image, UpdatePrice and the buyEnable setter all read m_stCSV.
            m_stCSV = value;
            uiLocalizeName.setKey = m_stCSV.name.value;

            if (null != uiLabelAmount)
            {
                // N0 adds group separators and no decimals, so an amount of 1500 shows as "x
                // 1,500" (the separator depends on the current culture).
                uiLabelAmount.text = string.Format("x {0:N0}", m_stCSV.amount.value);
            }

            image = m_stCSV.image.value;
            price = m_stCSV.price.value;

            // Locking is evaluated only when the tile has a disable overlay. The needPoint of the
            // row's buyGrade is compared with the player's mostWinPoint. For example, a needPoint
            // of 300 against 250 points gives buyEnable false.
            if (null != goDisable)
            {
                int iNeedPoint = 0;

                SACSVArenaGrade.S_Data stData = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(value.buyGrade.value);
                iNeedPoint = stData.needPoint.value;

                buyEnable = GSingletonMono<SAUserManager>.Inst.mostWinPoint >= iNeedPoint;
            }

            // Runs last so the price labels and the grayscale flag reflect the row that was just
            // assigned.
            UpdatePrice();
        }
    }

    /// <summary>
    /// Purchase is allowed when the overlay is hidden. Tiles without an overlay always report true.
    /// </summary>
    public bool buyEnable
    {
        get
        {
            if (null != goDisable)
            {
                return false == goDisable.activeSelf;
            }

            return true;
        }
        set
        {
            // While the lobby shop reports iOS review, the overlay is always hidden, whatever the
            // player's points.
            var v = value;

            // iOS 리뷰 중이면 랭크 차단을 하지 않는다.
            if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().iosReview)
            {
                v = true;
            }

            if (v)
            {
                goDisable.SetActive(false);
            }
            else
            {
                // When locked, the overlay shows the required points through the
                // TEXT_SHOP_BUY_ARENA_GRADE format, with {0} replaced by needPoint, along with the
                // grade's icon.
                goDisable.SetActive(true);

                // 구매 제한되어 있는 내용 갱신
                int buyGrade = csv.buyGrade.value;
                int iNeedPoint = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(buyGrade).needPoint.value;
                uiLabelBuyGrade.text = string.Format(Localization.Get("TEXT_SHOP_BUY_ARENA_GRADE"), iNeedPoint);
                uiSpriteBuyGrade.spriteName = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(buyGrade).icon.value;

            }
        }
    }

    /// <summary>
    /// Picks the icon widget by tab. Box tabs prefix the value, so "A" loads "UI/Textures/Box/A".
    /// Gold and Cash tabs load the value as a full texture path. Every other tab uses it as an
    /// atlas sprite name.
    /// </summary>
    protected string image
    {
        set
        {
            if (m_stCSV.tab.value == SACSVShop.E_TAB.Box)
            {
                iconTexture = string.Format("{0}{1}", "UI/Textures/Box/", value);
            }
            else if (m_stCSV.tab.value == SACSVShop.E_TAB.Gold ||
                m_stCSV.tab.value == SACSVShop.E_TAB.Cash)
            {
                iconTexture = value;
            }
            else
            {
                iconSprite = value;
            }
        }
    }

    protected string iconSprite
    {
        set
        {
            // The sprite and the texture are shown one at a time. Nothing changes unless both
            // widgets are assigned.
            if (null != uiSpriteIcon && null != uiTextureIcon)
            {
                uiSpriteIcon.gameObject.SetActive(true);
                uiSpriteIcon.spriteName = value;
                uiTextureIcon.gameObject.SetActive(false);
            }
        }
    }

    protected string iconTexture
    {
        set
        {
            if (null != uiSpriteIcon && null != uiTextureIcon)
            {
                uiSpriteIcon.gameObject.SetActive(false);
                uiTextureIcon.gameObject.SetActive(true);

                uiTextureIcon.mainTexture = GResources.Load<Texture>(value);
            }
        }
    }

    public int price
    {
        get { return m_cvPrice.value; }
        set
        {
            m_cvPrice.value = value;
        }
    }

    /// <summary>
    /// Re-evaluates the lock each time the tile is shown, since mostWinPoint may have changed while
    /// it was hidden. A buyGrade of 0 or less leaves needPoint at 0, so the check becomes
    /// mostWinPoint &gt;= 0.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        if (null != goDisable)
        {
            int iNeedPoint = 0;

            if (0 < csv.buyGrade.value)
            {
                SACSVArenaGrade.S_Data stData = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(csv.buyGrade.value);
                iNeedPoint = stData.needPoint.value;
            }

            buyEnable = GSingletonMono<SAUserManager>.Inst.mostWinPoint >= iNeedPoint;
        }
    }

    /// <summary>
    /// Sets the price display and the availability flag in uiSpriteBG.grayscale, which OnClickBuy
    /// checks.
    /// </summary>
    public void UpdatePrice()
    {
        // Without a web server URL, the price labels are left untouched and the tile is marked
        // available.
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            // 웹 서버가 사용 불가능한 상태
            uiSpriteBG.grayscale = 0f;
            return;
        }

        // 캐쉬 상품은 가격을 바꾸어야 한다.
        if (!string.IsNullOrEmpty(m_stCSV.product.value))
        {
            // Cleared first so that a stale price does not remain visible when the product lookup
            // fails.
            uiSpritePrice.spriteName = string.Empty;
            uiLabelPrice.text = string.Empty;

            if (GLVLCheckManager.Inst.isEnabled)
            {
                var productData = GSingletonMono<GVBBillingManager>.Inst.GetProduct(m_stCSV.product.value);

                if (null != productData)
                {
                    uiSpritePrice.spriteName = string.Empty;
                    // Shows the store's localized price string, centred on the label's own origin.
                    uiLabelPrice.text = productData.LocalizedPrice;
                    uiLabelPrice.pivot = UIWidget.Pivot.Center;
                    uiLabelPrice.cachedTransform.localPosition = Vector3.zero;
                    uiSpriteBG.grayscale = 0f;
                }
                else
                {
                    // 현재 상점에서 사용할 수 없는 품목이다.
                    uiSpriteBG.grayscale = 1f;
                }
            }
            else
            {
                uiSpriteBG.grayscale = 1f;
            }
        }
        else
        {
            // Items priced in in-game currency. The icon goes through the virtual _SetIconPrice,
            // so subclasses can also hide it.
            _SetIconPrice(m_stCSV.priceType.value);
            switch (m_stCSV.priceType.value)
            {
                case SACSVShop.E_PRICE.Gold:
                    uiSpritePrice.spriteName = "ui_icon_coin_00";
                    break;
                case SACSVShop.E_PRICE.Cash:
                    uiSpritePrice.spriteName = "ui_icon_jam_00";
                    break;
            }
            // For example, a price of 12000 shows as "12,000".
            uiLabelPrice.text = string.Format("{0:N0}", m_stCSV.price.value);
            uiSpriteBG.grayscale = 0f;
        }
    }

    /// <summary>
    /// Checks run in order. A greyed tile returns silently, a rank-locked tile shows a toast, and
    /// otherwise the confirm popup receives this tile.
    /// </summary>
    public virtual void OnClickBuy()
    {
        if (Mathf.Approximately(uiSpriteBG.grayscale, 1f))
        {
            return;
        }

        if (!buyEnable)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_SHOP_BUY_ARENA_GRADE_LACK");
            return;
        }

        var ui = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>();
        ui.SetShopItem(this);
    }

    /// <summary>
    /// Gold and Cash map to their currency sprites. Any other price type leaves the current sprite
    /// unchanged.
    /// </summary>
    protected virtual void _SetIconPrice(SACSVShop.E_PRICE priceType)
    {
        switch (priceType)
        {
            case SACSVShop.E_PRICE.Gold:
                uiSpritePrice.spriteName = "ui_icon_coin_00";
                break;
            case SACSVShop.E_PRICE.Cash:
                uiSpritePrice.spriteName = "ui_icon_jam_00";
                break;
        }
    }
}
