/*
 * Shows a short summary of one character, weapon or costume: its name, its level or a not-owned
 * notice, and up to two stats. Setting id does all of the work. It resolves the item, looks up its
 * level and CSV rows for the current type, and writes the labels and sprites through setters that
 * skip unassigned widgets. The name block is placed for the screen aspect ratio once in Awake and
 * again on every resize callback from SAUIFitManager.
 */
using UnityEngine;

public class SAUIManagementSimpleInfo : GUIBase
{
    public UILabel uiLabelLevel;
    public UILabel uiLabelName;
    public UILabel uiLabelMainStat;
    public UILabel uiLabelSubStat;
    public UISprite uiSpriteMainStat;
    public UISprite uiSpriteSubStat;
    public UILocalize uiLocalizeName;
    public UILocalize uiLocalizeLevel;
    public Transform tmNameInfo;
    public Transform tmStatInfo;

    /// <summary>
    /// Holds the id that was actually displayed, which can differ from the value that was assigned,
    /// as the id setter shows.
    /// </summary>
    private GCryptValue<int> m_cvID;

    public SACSVArenaUnlock.E_TYPE type { get; set; }

    private string mainStatValue
    {
        set
        {
            if (null != this.uiLabelMainStat)
            {
                this.uiLabelMainStat.text = value;
            }
        }
    }

    private string mainStatIcon
    {
        set
        {
            if (null != this.uiSpriteMainStat)
            {
                this.uiSpriteMainStat.spriteName = value;
            }
        }
    }

    private string subStatValue
    {
        set
        {
            if (null != this.uiLabelSubStat)
            {
                this.uiLabelSubStat.text = value;
            }
        }
    }

    private string subStatIcon
    {
        set
        {
            if (null != this.uiSpriteSubStat)
            {
                this.uiSpriteSubStat.spriteName = value;
            }
        }
    }

    public bool statVisible
    {
        set
        {
            if (null != this.tmStatInfo)
            {
                this.tmStatInfo.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Must be set after type, because the setter reads type to choose the CSV tables and the user
    /// level lookup.
    /// </summary>
    public virtual int id
    {
        get
        {
            return this.m_cvID.value;
        }

        set
        {
            SACSVArenaUnlock.E_TYPE type = this.type;
            int id = value;

            // A zero id while showing costumes falls back to the character selected in
            // SAUIManagementList, shown as a Character. The getter then returns that character id,
            // not 0.
            if (0 == id)
            {
                if (SACSVArenaUnlock.E_TYPE.Costume == type)
                {
                    id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID;
                    type = SACSVArenaUnlock.E_TYPE.Character;
                }
            }

            // Clamped to at least 1 so the level tables always get a valid row. An unowned weapon
            // with level 0 shows its level-1 stats, while the level label below still reports it
            // as not owned.
            int level = Mathf.Max(this._GetLevel(type, id), 1);
            // Costumes have no stat rows, so the whole stat block is hidden for them and shown for
            // the other types.
            this.statVisible = (SACSVArenaUnlock.E_TYPE.Costume == type) ? false : true;

            switch (type)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        var csv = GSingleton<SACSVManager>.Inst.character.GetData(id);
                        SACSVCharacterLevel.S_Data data = GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, level);

                        this.mainStatIcon = "ui_info_icon_hp";
                        this.mainStatValue = data.hp.value.ToString();
                        this.subStatValue = csv.movementSpeed.value.ToString();
                        this.uiLocalizeName.setKey = csv.name.value;
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        var csv = GSingleton<SACSVManager>.Inst.weapon.GetData(id);
                        SACSVWeaponLevel.S_Data data = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(id, level);
                        // The main attack stat is the first damage entry of the weapon's default
                        // attack skill, taken at the normalSkillLevel from the weapon's level row.
                        SACSVSkillLevel.S_Data skillData = GSingleton<SACSVManager>.Inst.skillLevel.GetData(csv.defaultAttackID.value
                            , data.normalSkillLevel.value);

                        this.mainStatIcon = "ui_info_icon_attack";
                        this.mainStatValue = skillData.damage[0].value.ToString();
                        // A movementSpeed of 0.95 is shown as "95%".
                        this.subStatValue = string.Format("{0}%", csv.movementSpeed.value * 100.0f);
                        this.uiLocalizeName.setKey = csv.name.value;
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        var csv = GSingleton<SACSVManager>.Inst.costume.GetData(id);
                        this.uiLocalizeName.setKey = csv.name.value;
                    }
                    break;
            }

            // The level is queried again without the clamp, so a real level of 0 selects the
            // localized not-owned key instead of "Lv.1".
            if (0 == this._GetLevel(type, id))
            {
                this.uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                this.uiLocalizeLevel.enabled = true;
            }
            else
            {
                this.uiLocalizeLevel.enabled = false;
                this.uiLabelLevel.text = string.Format("Lv.{0}", level);
            }

            this.m_cvID.value = id;
        }
    }

    public override void Awake()
    {
        base.Awake();

        this._FitPosition();

        SAUIFitManager fitManager = GSingletonMono<SAUIFitManager>.Inst;
        fitManager.callbackResize += this._FitPosition;
    }

    /// <summary>
    /// Asks SAUserManager for the owned level of the item. Any type not listed returns 0, which the
    /// id setter treats as not owned.
    /// </summary>
    protected int _GetLevel(SACSVArenaUnlock.E_TYPE type, int id)
    {
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                return GSingletonMono<SAUserManager>.Inst.GetCharLevel(id);

            case SACSVArenaUnlock.E_TYPE.Weapon:
                return GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id);

            case SACSVArenaUnlock.E_TYPE.Costume:
                return GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id);
        }

        return 0;
    }

    /// <summary>
    /// Only the y position depends on the ratio: 207 for 4:3, 160 for 18:9 and 120 otherwise. x
    /// stays at -507.
    /// </summary>
    private void _FitPosition()
    {
        if (null == this.tmNameInfo)
        {
            return;
        }

        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._4x3:
                this.tmNameInfo.localPosition = new Vector3(-507.0f, 207.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._18x9:
                this.tmNameInfo.localPosition = new Vector3(-507.0f, 160.0f, 0.0f);
                break;

            default:
                this.tmNameInfo.localPosition = new Vector3(-507.0f, 120.0f, 0.0f);
                break;
        }
    }
}
