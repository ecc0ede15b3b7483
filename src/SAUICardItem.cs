/*
 * Displays one unlockable card for a character, costume or weapon. The type setter restyles the
 * background, label outlines and icon size. Setting id then looks up that entry's CSV row, loads
 * its icon texture and localized name key, and refreshes the level info. UpdateInfo dispatches by
 * type to a virtual per-kind routine: it reads the user's owned level, lets a nonzero fixedLevel
 * override it, greys the icon at level zero, and shows either the max-level badge or a level
 * label. Because id reads type to choose a table, type must be set before id; clicks report the
 * stored id through callbackClick.
 */
using System;
using UnityEngine;

public class SAUICardItem : GUIBase
{
    /// <summary>
    /// CSV rows for the current id; the id setter fills only the row matching type, and the
    /// per-kind update reads that row's id.
    /// </summary>
    protected SACSVCharacter.S_Data m_stCSVChar;
    protected SACSVCostume.S_Data m_stCSVCostume;
    protected SACSVWeapon.S_Data m_stCSVWeapon;
    /// <summary>
    /// Id and fixed level are held in GCryptValue wrappers and are always read and written through
    /// .value.
    /// </summary>
    protected GCryptValue<int> m_cvID;
    protected GCryptValue<int> m_cvFixedLevel;
    /// <summary>
    /// Resource path of the current icon, kept so OnEnable can reload the texture that OnDisable
    /// drops.
    /// </summary>
    protected string m_strTextureIcon;

    // inspector
    public UILabel      uiLabelName;
    public UILabel      uiLabelLevel;
    public UITexture    uiTextureIcon;
    public GameObject   goMaxLevel;
    public GameObject   goLevel;
    public GameObject   goSelect;
    public Transform    tmSelectPos;
    public UISprite     uiSpriteBG;
    public UISprite     uiSpriteLevelBG;
    public UILocalize   uiLocalizeName;
    public UILocalize   uiLocalizeLevel;

    // property
    public Action<int>  callbackClick { set; get; }
    /// <summary>
    /// Widget bounds, measured once in Awake.
    /// </summary>
    public Bounds       bounds { get; set; }
    /// <summary>
    /// True when the user's own level for the entry is nonzero; it is set before fixedLevel is
    /// applied, so a fixed level does not change it.
    /// </summary>
    public bool         hasItem { get; set; }

    /// <summary>
    /// Starts at Total, which matches none of the styled cases, so the first assignment of a real
    /// kind passes the change check and applies its styling.
    /// </summary>
    protected SACSVArenaUnlock.E_TYPE m_eType = SACSVArenaUnlock.E_TYPE.Total;
    public SACSVArenaUnlock.E_TYPE type
    {
        get { return m_eType; }
        set
        {
            // Restyles only on change; the selected setter relies on this by resetting m_eType to
            // Total before reassigning it to force a restyle.
            if (m_eType != value)
            {
                m_eType = value;

                // For Total, the field changes but the widgets keep their current look.
                switch (value)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        uiSpriteBG.spriteName = "ui_icon_coinbox_bar";
                        uiSpriteLevelBG.spriteName = "ui_card_creator_name_bg";

                        uiLabelName.effectColor = new Color32(12, 66, 54, 255);
                        uiLabelLevel.effectColor = new Color32(11, 38, 50, 255);

                        uiTextureIcon.width = 135;
                        uiTextureIcon.height = 150;
                        break;

                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        uiSpriteBG.spriteName = "ui_icon_coinbox_bar";
                        uiSpriteLevelBG.spriteName = "ui_card_weapon_name_bg";

                        uiLabelName.effectColor = new Color32(95, 26, 31, 255);
                        uiLabelLevel.effectColor = new Color32(76, 17, 21, 255);

                        uiTextureIcon.width = 135;
                        uiTextureIcon.height = 150;
                        break;

                    case SACSVArenaUnlock.E_TYPE.Costume:
                        uiSpriteBG.spriteName = "ui_icon_coinbox_bar";
                        uiSpriteLevelBG.spriteName = "ui_card_costume_name_bg";

                        uiLabelName.effectColor = new Color32(8, 94, 46, 255);
                        uiLabelLevel.effectColor = new Color32(34, 50, 11, 255);

                        uiTextureIcon.width = 135;
                        uiTextureIcon.height = 150;
                        break;
                }
            }
        }
    }

    public int id
    {
        get { return m_cvID.value; }
        set
        {
            m_cvID.value = value;

            // The table is picked by the current type, so while type is Total no row is loaded and
            // the previous icon path stays. Unlike the other setters, assigning the same id still
            // reloads everything.
            switch (type)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    m_stCSVChar = GSingleton<SACSVManager>.Inst.character.GetData(value);

                    m_strTextureIcon = m_stCSVChar.icon.value;
                    uiLocalizeName.setKey = m_stCSVChar.name.value;
                    break;

                case SACSVArenaUnlock.E_TYPE.Costume:
                    m_stCSVCostume = GSingleton<SACSVManager>.Inst.costume.GetData(value);

                    m_strTextureIcon = m_stCSVCostume.icon.value;
                    uiLocalizeName.setKey = m_stCSVCostume.name.value;
                    break;

                case SACSVArenaUnlock.E_TYPE.Weapon:
                    m_stCSVWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(value);

                    m_strTextureIcon = m_stCSVWeapon.icon.value;
                    uiLocalizeName.setKey = m_stCSVWeapon.name.value;
                    break;
            }

            // Loads the icon and refreshes the level display right away, even while the object is
            // disabled.
            uiTextureIcon.mainTexture = GResources.Load<Texture>(m_strTextureIcon);
            UpdateInfo();
        }
    }

    public int fixedLevel
    {
        get { return m_cvFixedLevel.value; }
        set
        {
            // Refreshes only on a changed value; 0 means no override, so the user's owned level is
            // shown.
            if (m_cvFixedLevel.value != value)
            {
                m_cvFixedLevel.value = value;

                UpdateInfo();
            }
        }
    }

    /// <summary>
    /// Toggles the max-level badge and the level group together; a later UpdateInfo may reactivate
    /// goMaxLevel by itself.
    /// </summary>
    public bool visibleLevel { set { goMaxLevel.SetActive(value); goLevel.SetActive(value); } }
    public bool selected
    {
        set 
        {
            if (value)
            {
                uiSpriteBG.spriteName = "ui_btn_boxinfo_ad";
                uiSpriteLevelBG.spriteName = "ui_card_select_name_bg";

                uiLabelName.effectColor = new Color32(161, 90, 20, 255);
                uiLabelLevel.effectColor = new Color32(51, 30, 9, 255);

                // Without a goSelect object, selection is shown by lifting the background 15 units
                // and dropping tmSelectPos 10; deselecting puts both back at zero.
                if (null == goSelect)
                {
                    uiSpriteBG.cachedTransform.localPosition = new Vector3(0, 15f, 0);
                    tmSelectPos.localPosition = new Vector3(0, -10f, 0);
                }
                else
                {
                    goSelect.SetActive(value);
                }
            }
            else
            {
                // Forces the type setter's change check to pass, so the kind's normal background,
                // outline colours and icon size replace the highlight styling.
                var tmpType = m_eType;
                m_eType = SACSVArenaUnlock.E_TYPE.Total;
                type = tmpType;

                if (null == goSelect)
                {
                    uiSpriteBG.cachedTransform.localPosition = Vector3.zero;
                    tmSelectPos.localPosition = Vector3.zero;
                }
                else
                {
                    goSelect.SetActive(value);
                }
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Measured once here, so later changes to the card's widget sizes are not reflected in
        // bounds.
        bounds = NGUIMath.CalculateRelativeWidgetBounds(tmCache);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Reloads the icon dropped in OnDisable; skipped when no id has set a path yet.
        if (!string.IsNullOrEmpty(m_strTextureIcon))
        {
            uiTextureIcon.mainTexture = GResources.Load<Texture>(m_strTextureIcon);
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Releases the texture reference while the card is hidden.
        uiTextureIcon.mainTexture = null;
    }

    public void UpdateInfo()
    {
        // For Total, nothing is refreshed.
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
    }

    /// <summary>
    /// Returns true when the shown level is at or above the character's max level, so a subclass
    /// can show its own max state; otherwise it returns false.
    /// </summary>
    protected virtual bool _UpdateInfoChar()
    {
        var iLevel = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value);
        if (0 == iLevel)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        // Example: owned level 0 with fixedLevel 3 leaves hasItem false but shows Lv.3 with a
        // coloured icon.
        if (0 != fixedLevel)
        {
            iLevel = fixedLevel;
        }

        if (0 == iLevel)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }

        // Example: with max 5, a level of 5 or more shows the badge and hides the label; level 0
        // shows the not-owned text instead.
        if (GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(m_stCSVChar.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);
            return true;
        }
        else
        {
            // The localizer supplies the not-owned text; for a real level it is disabled before
            // the label text is set directly.
            if (0 == iLevel)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }

            goMaxLevel.SetActive(false);
            uiLabelLevel.gameObject.SetActive(true);
        }

        return false;
    }

    /// <summary>
    /// Same flow as the character version, using the costume level and the costume max level.
    /// </summary>
    protected virtual bool _UpdateInfoCostume()
    {
        var iLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value);
        if (0 == iLevel)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        if (0 != fixedLevel)
        {
            iLevel = fixedLevel;
        }

        if (0 == iLevel)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }

        if (GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(m_stCSVCostume.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);

            return true;
        }
        else
        {
            if (0 == iLevel)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }

            goMaxLevel.SetActive(false);
            uiLabelLevel.gameObject.SetActive(true);
        }

        return false;
    }

    /// <summary>
    /// Same flow as the character version, using the weapon level and the weapon max level.
    /// </summary>
    protected virtual bool _UpdateInfoWeapon()
    {
        var iLevel = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value);
        if (0 == iLevel)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        if (0 != fixedLevel)
        {
            iLevel = fixedLevel;
        }

        if (0 == iLevel)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }

        if (GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(m_stCSVWeapon.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);

            return true;
        }
        else
        {
            if (0 == iLevel)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }

            goMaxLevel.SetActive(false);
            uiLabelLevel.gameObject.SetActive(true);
        }

        return false;
    }

    public void OnClickSelect()
    {
        // Sends the stored id rather than the CSV row's id.
        if (null != callbackClick)
        {
            callbackClick(m_cvID.value);
        }
    }
}
