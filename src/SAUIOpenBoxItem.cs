/*
 * Shows one reward cell from an opened box: gold, cash, a box, or pieces of a character, costume
 * or weapon. Set `type` first, because the `id` setter switches on it. The `id` setter then reads
 * the CSV tables and the user's current piece counts to pick the icon, name, level and progress
 * widgets, and `amount` writes the "+"/"x" label. `Play` animates a counter from the value before
 * the reward up to the value now held by `SAUserManager`. On each change, that animation's
 * callback pulses the scale tween and rechecks the level-up marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIOpenBoxItem : GUIBase
{
    public UISprite  uiSpriteBg;
    public UISprite  uiSpriteIcon;
    public UITexture uiTextureIcon;
    public UILabel   uiLabelAmount;
    public UILabel   uiLabelName;
    public UILabel   uiLabelLevel;
    public UnityEngine.GameObject goSelect;
    public UnityEngine.GameObject goNew;
    public UnityEngine.GameObject goImageFrame;
    public UnityEngine.GameObject goBgEffect;

    public UnityEngine.GameObject goAmount;
    public UILabel         uiLabelPieceAmount;
    public UIProgressBar uiProgressPieceAmount;

    public UnityEngine.GameObject goLevel;
    public UnityEngine.GameObject goLevelUp;

    public UnityEngine.GameObject goGold;
    public UnityEngine.GameObject goCash;

    public TweenScale tweenScalePieceAmount;
    public GUIValueAnimation uiValueAniPieceAmount;

    /// <summary>
    /// Bounding size for texture icons, taken from the texture widget's width in `Awake` before any
    /// resize changes it.
    /// </summary>
    protected int m_nTextureMaxSize = 0;
    /// <summary>
    /// Id and amount are held in `GCryptValue` wrappers and are always read and written through
    /// `.value`.
    /// </summary>
    protected GCryptValue<int> m_cvID;
    protected GCryptValue<int> m_cvAmount;
    /// <summary>
    /// Path of the current texture icon, kept so `OnEnable` can reload it after `OnDisable` has
    /// cleared the texture. It stays empty while a sprite icon is in use.
    /// </summary>
    protected string m_strTextureIcon = string.Empty;
    protected GSound m_sound = null;

    /// <summary>
    /// Must be assigned before `id`, because `id`, `amount`, `Play` and the animation callback all
    /// branch on it.
    /// </summary>
    public NetBase.E_ITEM       type { get; set; }

    public System.Action<SAUIOpenBoxItem> callbackSelect { get; set; }

    /// <summary>
    /// Write-only. Only the costume case passes true, which swaps in the violet background sprite
    /// and turns on the background effect.
    /// </summary>
    public bool isCostume
    {
        set
        {
            if(value)
            {
                uiSpriteBg.spriteName = "ui_btn_small_violet_00";
                goBgEffect.SetActive(true);
            }
            else
            {
                uiSpriteBg.spriteName = "ui_btn_boxinfo_crystal";
                goBgEffect.SetActive(false);
            }
        }
    }

    public bool selected { get { return (goSelect.activeSelf); } set { goSelect.SetActive(value); } }
    /// <summary>
    /// Set only by the `id` setter. It is true when the user holds zero pieces of that character,
    /// costume or weapon.
    /// </summary>
    public bool isNew { get { return (goNew.activeSelf); } protected set { goNew.SetActive(value); } }

    public bool visibleAmount    { set { goAmount.SetActive(value); } }
    /// <summary>
    /// Formats with group separators under the current culture, so 12345 shows as 12,345 in English
    /// cultures.
    /// </summary>
    public int pieceAmount         { set { uiLabelPieceAmount.text = value.ToString("N0"); } }

    /// <summary>
    /// Assigning an id rebuilds every visual of the cell from `type`. Gold and cash use built-in
    /// sprites, and the other types read their CSV row. After the switch, the icon widget is
    /// resized and the piece-amount tween is stopped. A `type` outside the six handled cases
    /// changes only the stored id and the sizing.
    /// </summary>
    public virtual int id
    {
        get { return (m_cvID.value); }
        set
        {
            m_cvID.value = value;

            switch ( type )
            {
            case NetBase.E_ITEM.Gold:
                {
                    isCostume   = false;
                    iconSprite  = "ui_icon_coin_00";
                    uiLabelName.text = Localization.Get("TEXT_GOLD");

                    isNew       = false;

                    uiLabelPieceAmount.text = string.Empty;
                    visibleAmount           = false;

                    // Gold and cash start with the level-up object on; `Play` turns it off again
                    // and shows the matching currency object instead.
                    goLevelUp.SetActive (true);
                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (false);
                    goImageFrame.SetActive(true);
                }
                break;

            case NetBase.E_ITEM.Cash:
                {
                    isCostume   = false;
                    iconSprite  = "ui_icon_jam_00";
                    uiLabelName.text = Localization.Get("TEXT_CASH");

                    isNew       = false;

                    uiLabelPieceAmount.text = string.Empty;
                    visibleAmount           = false;

                    goLevelUp.SetActive (true);
                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (false);
                    goImageFrame.SetActive(true);
                }
                break;

            case NetBase.E_ITEM.Box:
                {
                    // The box icon comes from the box CSV row, placed under the UI/Textures/Box
                    // folder. This case leaves `goLevelUp` in whatever state it had before.
                    SACSVBoxInfo.S_Data     st = GSingleton<SACSVManager>.Inst.boxInfo.GetData(value);

                    isCostume   = false;
                    iconTexture = string.Format("UI/Textures/Box/{0}", st.icon.value);
                    uiLabelName.text = Localization.Get(st.name.value);

                    isNew       = false;

                    uiLabelPieceAmount.text = string.Empty;
                    visibleAmount           = false;

                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (false);
                    goImageFrame.SetActive(true);
                }
                break;

            case NetBase.E_ITEM.Char:
                {
                    SACSVCharacter.S_Data   st = GSingleton<SACSVManager>.Inst.character.GetData(value);

                    isCostume   = false;
                    iconTexture = st.icon.value;
                    uiLabelName.text = Localization.Get(st.name.value);

                    // A character with zero owned pieces is flagged new. The same count is read
                    // again on the next lines for the progress display.
                    if ( 0 == GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(value) )
                    {
                        isNew = true;
                    }
                    else
                    {
                        isNew = false;
                    }

                    // Picks the level row for the user's current level of this character. That
                    // row's `pieceAmount` is the number of pieces needed, used as the progress
                    // denominator.
                    SACSVCharacterLevel.S_Data  st2 = GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, GSingletonMono<SAUserManager>.Inst.GetCharLevel(value, 1));
                    int                         nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(value);

                    uiLabelLevel.text = string.Format("Lv.{0}", st2.level.value);

                    uiLabelPieceAmount.text    = string.Format("{0}/{1}", nPieceAmount, st2.pieceAmount.value);
                    // Example: 7 owned of 10 needed gives 0.7. With 12 of 10 the ratio 1.2 is
                    // clamped to 1, and the level-up object below is shown.
                    uiProgressPieceAmount.value  = Mathf.Clamp01(((float)nPieceAmount/(float)st2.pieceAmount.value));
                    visibleAmount           = true;

                    // The level-up marker is shown as soon as owned pieces reach or pass the
                    // requirement for the current level.
                    goLevelUp.SetActive ((nPieceAmount >= st2.pieceAmount.value)?(true):(false));
                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (true);
                    goImageFrame.SetActive(false);
                }
                break;

            case NetBase.E_ITEM.Costume:
                {
                    SACSVCostume.S_Data     st = GSingleton<SACSVManager>.Inst.costume.GetData(value);

                    isCostume   = true;
                    iconTexture = st.icon.value;
                    uiLabelName.text = Localization.Get(st.name.value);

                    if ( 0 == GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(value) )
                    {
                        isNew = true;
                    }
                    else
                    {
                        isNew = false;
                    }

                    // Costume levels are looked up with 0 as the second argument, where characters
                    // and weapons pass 1.
                    SACSVCostumeLevel.S_Data    st2 = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(value, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(value, 0));
                    int                         nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(value);

                    uiLabelLevel.text = string.Format("Lv.{0}", st2.level.value);

                    uiLabelPieceAmount.text    = string.Format("{0}/{1}", nPieceAmount, st2.pieceAmount.value);
                    uiProgressPieceAmount.value  = Mathf.Clamp01(((float)nPieceAmount/(float)st2.pieceAmount.value));
                    visibleAmount           = true;

                    goLevelUp.SetActive ((nPieceAmount >= st2.pieceAmount.value)?(true):(false));
                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (true);
                    goImageFrame.SetActive(false);
                }
                break;

            case NetBase.E_ITEM.Weapon:
                {
                    SACSVWeapon.S_Data      st = GSingleton<SACSVManager>.Inst.weapon.GetData(value);

                    isCostume   = false;
                    iconTexture = st.icon.value;
                    uiLabelName.text = Localization.Get(st.name.value);

                    if ( 0 == GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(value) )
                    {
                        isNew = true;
                    }
                    else
                    {
                        isNew = false;
                    }

                    SACSVWeaponLevel.S_Data     st2 = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value, 1));
                    int                         nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(value);

                    uiLabelLevel.text = string.Format("Lv.{0}", st2.level.value);

                    uiLabelPieceAmount.text    = string.Format("{0}/{1}", nPieceAmount, st2.pieceAmount.value);
                    uiProgressPieceAmount.value  = Mathf.Clamp01(((float)nPieceAmount/(float)st2.pieceAmount.value));
                    visibleAmount           = true;

                    goLevelUp.SetActive ((nPieceAmount >= st2.pieceAmount.value)?(true):(false));
                    goGold.SetActive    (false);
                    goCash.SetActive    (false);
                    goLevel.SetActive   (true);
                    goImageFrame.SetActive(false);
                }
                break;
            }

            // Whichever icon widget the switch left active decides the sizing. Sprites keep their
            // atlas size, while textures are fitted to the size captured in `Awake`.
            if ( uiSpriteIcon.gameObject.activeSelf )
            {
               uiSpriteIcon.MakePixelPerfect();
            }
            else
            {
                uiTextureIcon.MakePixelPerfect();

                // The texture is scaled by `GMath.GetFixedSizeRate` from a 128 by 148 base against
                // `m_nTextureMaxSize`, and the result is truncated to whole pixels.
                Vector2     v = GMath.GetFixedSizeRate(128, 148, m_nTextureMaxSize);
                uiTextureIcon.width    = (int)v.x;
                uiTextureIcon.height   = (int)v.y;
            }

            // Stops any pulse left running, so a reassigned pooled cell starts still.
            tweenScalePieceAmount.enabled = false;
        }
    }

    public virtual int  amount
    {
        get { return (m_cvAmount.value); }
        set
        {
            // The label is rewritten only when the value changes.
            if ( m_cvAmount.value != value )
            {
                m_cvAmount.value = value;

                if(type == global::NetBase.E_ITEM.Gold || type == global::NetBase.E_ITEM.Cash)
                {
                    // Currencies read as a gain with separators, such as "+ 1,500". Pieces read as
                    // a count, such as "x 3".
                    uiLabelAmount.text = string.Format("+ {0:N0}", value);
                }
                else
                {
                    uiLabelAmount.text = string.Format("x {0}", value);
                }
            }
        }
    }

    /// <summary>
    /// Switching to a sprite icon clears the saved texture path, so a later `OnEnable` will not
    /// bring a texture back.
    /// </summary>
    protected string iconSprite { set { m_strTextureIcon = string.Empty;
                                        uiSpriteIcon.gameObject.SetActive(true);
                                            uiSpriteIcon.spriteName = value;
                                        uiTextureIcon.gameObject.SetActive(false);
                                } }
    /// <summary>
    /// Stores the path and loads it with `GResources`. The texture widget is turned on and the
    /// sprite widget is hidden.
    /// </summary>
    protected string iconTexture{ set { m_strTextureIcon = value;
                                        uiSpriteIcon.gameObject.SetActive(false);
                                        uiTextureIcon.gameObject.SetActive(true);
                                            uiTextureIcon.mainTexture = GResources.Load<Texture>(value);
                                  } }

    public override void Awake()
    {
        base.Awake();

        // The texture widget's width is recorded here before any `id` assignment resizes it, so
        // every later resize uses the prefab's original size.
        m_nTextureMaxSize = uiTextureIcon.width;

        uiValueAniPieceAmount.enabled           = false;
        // The value animation stays off until `Play` enables it. Each change it reports comes back
        // through `OnValueAniPieceAmountCB`.
        uiValueAniPieceAmount.callbackChanged   = OnValueAniPieceAmountCB;
    }
    public override void OnEnable()
    {
        base.OnEnable();

        // The texture was released in `OnDisable`, so it is loaded again from the saved path when
        // the cell is re-enabled.
        if ( !string.IsNullOrEmpty(m_strTextureIcon) )
        {
            iconTexture = m_strTextureIcon;
        }
    }
    public override void OnDisable()
    {
        base.OnDisable();

        // Drops the texture reference while hidden. `OnEnable` restores it from
        // `m_strTextureIcon`.
        uiTextureIcon.mainTexture = null;
    }
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if ( false == base.Show(IsShow, ePopup, eType) )
        {
            return (false);
        }

        // Whenever the cell is shown, both animations are stopped so they do not carry over from
        // an earlier use of the pooled cell.
        if ( true == IsShow )
        {
            tweenScalePieceAmount.enabled = false;
            uiValueAniPieceAmount.enabled = false;
        }

        return (true);
    }

    /// <summary>
    /// Forwards the click to whoever set `callbackSelect`, passing this cell. Nothing happens if no
    /// callback is set.
    /// </summary>
    public void OnClickSelect()
    {
        if ( null != callbackSelect )
        {
            callbackSelect(this);
        }
    }

    /// <summary>
    /// Starts the count-up that reveals the reward. The start value is the current total minus this
    /// cell's `amount`, so the reward must already be applied to `SAUserManager` before this runs.
    /// An unhandled type animates from 0 to 0.
    /// </summary>
    public virtual void Play()
    {
        float   fPreValue = 0.0f, fTargetValue = 0.0f;

        visibleAmount = true;

        switch ( type )
        {
        case NetBase.E_ITEM.Gold:
            uiProgressPieceAmount.value = 0.0f;

            fTargetValue = GSingletonMono<SAUserManager>.Inst.gold;
            // Example: with 1000 gold now held and an amount of 250, the counter runs from 750 to
            // 1000.
            fPreValue    = fTargetValue-amount;
            // Currencies have no progress target, so the bar total is 0 and the bar starts empty.
            uiValueAniPieceAmount.progressBarTotal = 0.0f;

            goLevelUp.SetActive (false);
            goGold.SetActive    (true);
            goCash.SetActive    (false);
            break;

        case NetBase.E_ITEM.Cash:
            uiProgressPieceAmount.value = 0.0f;

            fTargetValue = GSingletonMono<SAUserManager>.Inst.cash;
            fPreValue    = fTargetValue-amount;
            uiValueAniPieceAmount.progressBarTotal = 0.0f;

            goLevelUp.SetActive (false);
            goGold.SetActive    (false);
            goCash.SetActive    (true);
            break;

        case NetBase.E_ITEM.Char:
            {
                SACSVCharacterLevel.S_Data  st = GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetCharLevel(id, 1));
                // For piece rewards, the bar total is the number of pieces needed at the user's
                // current level, read from the level CSV.
                uiValueAniPieceAmount.progressBarTotal = st.pieceAmount.value;
            }
            fTargetValue = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(id);
            fPreValue    = fTargetValue-amount;
            break;

        case NetBase.E_ITEM.Costume:
            {
                SACSVCostumeLevel.S_Data    st = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id, 0));
                uiValueAniPieceAmount.progressBarTotal = st.pieceAmount.value;
            }
            fTargetValue = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(id);
            fPreValue    = fTargetValue-amount;
            break;

        case NetBase.E_ITEM.Weapon:
            {
                SACSVWeaponLevel.S_Data st = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id, 1));
                uiValueAniPieceAmount.progressBarTotal = st.pieceAmount.value;
            }
            fTargetValue = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(id);
            fPreValue    = fTargetValue-amount;
            break;
        }

        // Start and target are assigned before the animation is enabled, so its first tick already
        // uses this run's range.
        uiValueAniPieceAmount.value  = fPreValue;
        uiValueAniPieceAmount.target = fTargetValue;
            
        uiValueAniPieceAmount.enabled = true;
    }
        
    /// <summary>
    /// Removes the tracked sound from `GSoundManager` and forgets it. Repeat calls are harmless
    /// once it is null.
    /// </summary>
    private void _ReleaseSound()
    {
        if ( null != m_sound )
        {
            GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
            m_sound = null;
        }
    }

    /// <summary>
    /// Called by the value animation on each change. It restarts the scale pulse only if the
    /// previous pulse has finished; NGUI tweens disable themselves when a one-shot play ends. It
    /// also re-tests the level-up marker against the current level's requirement.
    /// </summary>
    private void OnValueAniPieceAmountCB(float value)
    {
        if ( false == tweenScalePieceAmount.enabled )
        {
            tweenScalePieceAmount.ResetToBeginning();
            tweenScalePieceAmount.PlayForward();
        }

        switch ( type )
        {
        case NetBase.E_ITEM.Char:
            {
                SACSVCharacterLevel.S_Data  st = GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetCharLevel(id, 1));
                // The animated float is truncated before comparing, so 9.9 of 10 still counts as 9
                // and the marker stays off.
                goLevelUp.SetActive (((int)value >= st.pieceAmount.value)?(true):(false));
            }
            break;

        case NetBase.E_ITEM.Costume:
            {
                SACSVCostumeLevel.S_Data    st = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id, 0));
                goLevelUp.SetActive (((int)value >= st.pieceAmount.value)?(true):(false));
            }
            break;

        case NetBase.E_ITEM.Weapon:
            {
                SACSVWeaponLevel.S_Data     st = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(id, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id, 1));
                goLevelUp.SetActive (((int)value >= st.pieceAmount.value)?(true):(false));
            }
            break;
        }

        // When the animated value reaches its target, the sound is released and the method
        // returns.
        if ( Mathf.Approximately(uiValueAniPieceAmount.target, value) )
        {
            _ReleaseSound();
            return;
        }
    }
}
