/*
 * Shows a shop tile that sells pieces of a character, costume or weapon. slot sets the buy type
 * (free, ad or price), and the buyType setter arranges the label and visibility. data looks up the
 * matching CSV row by type and id, sets the icon and name, and calls UpdateInfo. UpdateInfo
 * refreshes the piece progress, the bought state, the notices, and the price derived from config
 * values. type and slot should be assigned before data, because the data setter branches on both.
 * buyComplete greys the background, which is the only check in this class's OnClickBuy.
 */
using UnityEngine;

public class SAUILobbyShopPieceItem : SAUILobbyShopItem
{
    /// <summary>
    /// Total is not a buy type. It is the starting value of m_eBuyType before slot is assigned.
    /// </summary>
    public enum E_BUY_TYPE
    {
        Free,
        Ads,
        Price,

        Total,
    }

    public UILabel uiLabelPieceAmout;
    public UIProgressBar uiProgressBarAmount;

    public GameObject goPiece;
    public GameObject goMaxLevel;
    public GameObject goBuyComplete;
    public GameObject goPrice;
    public GameObject goNotice;

    /// <summary>
    /// Selects which CSV table the data setter and UpdateInfo use.
    /// </summary>
    public SACSVArenaUnlock.E_TYPE type { get; set; }

    private GCryptValue<int> m_cvSlot;
    public int slot
    {
        get
        {
            return m_cvSlot.value;
        }
        set
        {
            m_cvSlot.value = value;

            // For example, slot 0 gives Free, slot 1 gives Ads, and slots 2, 5 or any negative
            // value give Price.
            switch (value)
            {
                case 0:
                    buyType = E_BUY_TYPE.Free;
                    break;
                case 1:
                    buyType = E_BUY_TYPE.Ads;
                    break;
                default:
                    buyType = E_BUY_TYPE.Price;
                    break;
            }
        }
    }

    private E_BUY_TYPE m_eBuyType = E_BUY_TYPE.Total;
    public E_BUY_TYPE buyType
    {
        get { return m_eBuyType; }
        set
        {
            // Stored before the switch so that _SetIconPrice and UpdateInfo see the new type.
            m_eBuyType = value;

            switch (m_eBuyType)
            {
                case E_BUY_TYPE.Free:
                    uiLabelPrice.text = Localization.Get("TEXT_FREE");
                    uiLabelPrice.cachedTransform.localPosition = new Vector3(0, 2, 0);
                    // The notice shows only for a free piece that has not been bought. It is
                    // skipped while no data is assigned yet.
                    if (null != m_stData)
                    {
                        goNotice.SetActive(!m_stData.buyComplete);
                    }
                    // All three types set m_goBuyType to goPrice. buyComplete hides this object
                    // once the piece is bought.
                    m_goBuyType = goPrice;

                    IsPieceVisible = true;

                    break;
                case E_BUY_TYPE.Ads:
                    uiLabelPrice.text = Localization.Get("TEXT_BOXINFO_ADS");
                    uiLabelPrice.cachedTransform.localPosition = new Vector3(0, 2, 0);
                    // Ad tiles hide both the piece gauge and the max-level marker.
                    if (null != goMaxLevel) goMaxLevel.SetActive(false);
                    if (null != goPiece) goPiece.SetActive(false);
                    m_goBuyType = goPrice;
                    goNotice.SetActive(false);
                    break;
                case E_BUY_TYPE.Price:
                    // Shifted right to leave room for the currency icon, which _SetIconPrice shows
                    // only for Price.
                    uiLabelPrice.cachedTransform.localPosition = new Vector3(19, 2, 0);
                    goNotice.SetActive(false);

                    IsPieceVisible = true;
                    m_goBuyType = goPrice;
                    break;
            }
        }
    }

    private SAUserManager.S_ShopPiece m_stData;
    public SAUserManager.S_ShopPiece data
    {
        get { return m_stData; }
        set
        {
            m_stData = value;
            // Ad tiles take the box image and name from csv, so csv must already be assigned. The
            // other tiles look up the row by data.id and cache it for the _UpdateInfo methods.
            if (m_eBuyType == E_BUY_TYPE.Ads)
            {
                iconTexture = string.Format("{0}{1}", "UI/Textures/Box/", csv.image.value);
                uiLocalizeName.setKey = csv.name.value;
            }
            else
            {
                switch (type)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        {
                            m_stCSVChar = GSingleton<SACSVManager>.Inst.character.GetData(m_stData.id);
                            iconTexture = string.Format(m_stCSVChar.icon.value);
                            uiLocalizeName.setKey = m_stCSVChar.name.value;
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        {
                            m_stCSVCostume = GSingleton<SACSVManager>.Inst.costume.GetData(m_stData.id);
                            iconTexture = string.Format(m_stCSVCostume.icon.value);
                            uiLocalizeName.setKey = m_stCSVCostume.name.value;
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        {
                            m_stCSVWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(m_stData.id);
                            iconTexture = string.Format(m_stCSVWeapon.icon.value);
                            uiLocalizeName.setKey = m_stCSVWeapon.name.value;
                        }
                        break;
                }
            }

            UpdateInfo();
        }
    }

    /// <summary>
    /// m_stData is compared with null elsewhere, so it is a reference. This write therefore changes
    /// the object that was passed in through data.
    /// </summary>
    public bool buyComplete
    {
        set
        {
            m_stData.buyComplete = value;

            goBuyComplete.SetActive(value);
            if (null != m_goBuyType)
            {
                m_goBuyType.SetActive(!value);
            }

            if (value)
            {
                // A grayscale of 1 makes OnClickBuy return without opening the confirm popup.
                uiSpriteBG.grayscale = 1.0f;
            }
            else
            {
                uiSpriteBG.grayscale = 0.0f;
            }
        }
    }

    /// <summary>
    /// Swaps the max-level marker and the piece gauge, but only while IsPieceVisible reads true.
    /// </summary>
    private bool isMaxLevel
    {
        set
        {
            if (IsPieceVisible)
            {
                goMaxLevel.SetActive(value);
                goPiece.SetActive(!value);
            }
        }
    }

    private bool m_IsPieceVisible = true;
    private bool IsPieceVisible
    {
        get { return m_IsPieceVisible; }
        set
        {
            m_IsPieceVisible = false;
            // Shows the piece gauge and hides the max-level marker when true, and the reverse when
            // false.
            goMaxLevel.SetActive(!value);
            goPiece.SetActive(value);
        }
    }

    private GameObject m_goBuyType;

    private SACSVCharacter.S_Data m_stCSVChar;
    private SACSVCostume.S_Data m_stCSVCostume;
    private SACSVWeapon.S_Data m_stCSVWeapon;

    private GCryptValue<int> m_cvAmount;

    /// <summary>
    /// Does nothing until data is assigned. Refreshes the progress for the current type, applies
    /// the bought state, updates the notices, then sets the icon, price and amount for buyType.
    /// </summary>
    public void UpdateInfo()
    {
        if (null == m_stData) return;

        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                _UpdateInfoChar();
                break;
            case SACSVArenaUnlock.E_TYPE.Costume:
                _UpdateInfoCostume();
                break;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                _UpdateInfoWeapon();
                break;
        }

        buyComplete = m_stData.buyComplete;

        // The shop-wide notice update runs before this tile's own notice is hidden for a bought
        // piece.
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdatePieceNotice();
        if (m_stData.buyComplete)
        {
            goNotice.SetActive(false);
        }

        int nAmount = 0;
        int nPrice = 0;

        // Only character and weapon items read config values. Any other item type leaves nAmount
        // and nPrice at 0, so a Price tile shows 0 with an amount of "x 0".
        switch (m_stData.type)
        {
            case NetBase.E_ITEM.Char:
                nAmount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_CHAR_AMOUNT);
                nPrice = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_CHAR_PRICE);
                break;
            case NetBase.E_ITEM.Weapon:
                nAmount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_WEAPON_AMOUNT);
                nPrice = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_WEAPON_PRICE);
                break;
        }

        // Always uses the gold icon. The override below shows it only on Price tiles.
        _SetIconPrice(SACSVShop.E_PRICE.Gold);

        switch (buyType)
        {
            case E_BUY_TYPE.Ads:
                uiLabelPrice.text = Localization.Get("TEXT_BOXINFO_ADS");
                uiLabelAmount.text = string.Format("x {0:N0}", 1);
                break;
            case E_BUY_TYPE.Free:
                uiLabelPrice.text = Localization.Get("TEXT_FREE");
                uiLabelAmount.text = string.Format("x {0:N0}", nAmount);
                break;
            case E_BUY_TYPE.Price:
                // Total cost is the piece count times the unit price. For example, 10 pieces at 50
                // give 500, shown as "500", and it is stored in the base price.
                price = nAmount * nPrice;
                uiLabelPrice.text = string.Format("{0:N0}", price);
                uiLabelAmount.text = string.Format("x {0:N0}", nAmount);
                break;
        }
    }

    private void _UpdateInfoChar()
    {
        // Looks up the level row for the current level. Its pieceAmount is the number of pieces
        // needed for the next level.
        int level = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value, 1);
        SACSVCharacterLevel.S_Data charLvData = GSingleton<SACSVManager>.Inst.characterLevel.GetData(m_stCSVChar.id.value, level);

        // 보유량 갱신
        int pieceCount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(m_stCSVChar.id.value);

        // At or above the table's maximum level, the tile shows "N / MAX" with a full bar. Ad
        // tiles skip isMaxLevel because their buyType setter already hid both objects.
        if (GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(m_stCSVChar.id.value) <= level)
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = true;
            }
            uiLabelPieceAmout.text = string.Format("{0} / MAX", pieceCount);
            uiProgressBarAmount.value = 1.0f;
        }
        else
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = false;
            }
            uiLabelPieceAmout.text = string.Format("{0} / {1}", pieceCount, charLvData.pieceAmount.value);
            // For example, 30 pieces against 50 needed gives "30 / 50" and a bar value of 0.6.
            // Counts above the requirement push the value past 1.
            uiProgressBarAmount.value = pieceCount / (float)charLvData.pieceAmount.value;
        }

        // Refreshes the lobby menu's notice count for characters after the tile changes.
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
    }

    private void _UpdateInfoCostume()
    {
        // 기존 강화 Lv 이 다음에 강화되어야 하는 데이터
        int level = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value, 0);
        SACSVCostumeLevel.S_Data lvData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(m_stCSVCostume.id.value, level);

        // 보유량 갱신
        int pieceCount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(m_stCSVCostume.id.value);

        // At max level the tile shows "N / MAX" with a full bar. Otherwise it shows the count
        // against the level row's pieceAmount.
        if (GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(m_stCSVCostume.id.value) <= level)
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = true;
            }
            uiLabelPieceAmout.text = string.Format("{0} / MAX", pieceCount);
            uiProgressBarAmount.value = 1.0f;
        }
        else
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = false;
            }
            uiLabelPieceAmout.text = string.Format("{0} / {1}", pieceCount, lvData.pieceAmount.value);
            uiProgressBarAmount.value = pieceCount / (float)lvData.pieceAmount.value;
        }

        // Refreshes the lobby menu's notice count for costumes.
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Costume);
    }

    private void _UpdateInfoWeapon()
    {
        // 기존 강화 Lv 이 다음에 강화되어야 하는 데이터
        int level = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value, 1);
        SACSVWeaponLevel.S_Data lvData = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(m_stCSVWeapon.id.value, level);

        // 보유량 갱신
        int pieceCount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(m_stCSVWeapon.id.value);

        if (GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(m_stCSVWeapon.id.value) <= level)
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = true;
            }
            uiLabelPieceAmout.text = string.Format("{0} / MAX", pieceCount);
            uiProgressBarAmount.value = 1.0f;
        }
        else
        {
            if (m_eBuyType != E_BUY_TYPE.Ads)
            {
                isMaxLevel = false;
            }
            uiLabelPieceAmout.text = string.Format("{0} / {1}", pieceCount, lvData.pieceAmount.value);
            // Progress ratio. For example, 12 of 40 pieces gives 0.3.
            uiProgressBarAmount.value = pieceCount / (float)lvData.pieceAmount.value;
        }

        // Refreshes the lobby menu's notice count for weapons.
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
    }

    /// <summary>
    /// Piece tiles skip the base rank check. Only the bought or greyed state blocks the confirm
    /// popup.
    /// </summary>
    public override void OnClickBuy()
    {
        if (Mathf.Approximately(uiSpriteBG.grayscale, 1.0f))
        {
            return;
        }

        var ui = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>();
        ui.SetPieceItem(this);
    }

    /// <summary>
    /// Closes the message box, switches the lobby shop to its Gold tab and moves the lobby menu to
    /// the shop.
    /// </summary>
    private void _OnMessageBoxOkCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);

        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Gold;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
    }

    protected override void _SetIconPrice(SACSVShop.E_PRICE priceType)
    {
        base._SetIconPrice(priceType);
        // The currency sprite is visible only for Price tiles. Free and Ads tiles hide it after
        // the base method has set its name.
        uiSpritePrice.gameObject.SetActive(E_BUY_TYPE.Price == m_eBuyType);
    }
}
