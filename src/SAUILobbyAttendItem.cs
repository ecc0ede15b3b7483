/*
 * Draws one cell of the attendance grid from a CSV row: the amount label, an icon, and a
 * background colour that marks the day as attended or not. Gold and cash rows use fixed atlas
 * sprites. Other rows load a texture from a path built from the matching CSV table's icon. Hiding
 * the cell clears the attended colour and stops its colour tween. Clicking the cell fills the
 * shared attendance popup item with the cell's reward, shown dimmed and without its amount.
 */
using UnityEngine;

public class SAUILobbyAttendItem : GUIBase
{
    public UISprite uiSpriteBg;
    public UISprite uiSpriteIcon;
    public UITexture uiTextureIcon;
    public UILabel uiLabelAmount;
    public UIDragScrollView uiDragScrollView;
    public TweenColor tweenColor;
    public TweenScale tweenScale;

    /// <summary>
    /// These two colours are the only record of the attended state, because IsAttended reads it
    /// back from the background colour.
    /// </summary>
    private Color colorAttend = new Color(0.67f, 0.8f, 0.098f);
    private Color colorUnattend = new Color(0.98f, 0.952f, 0.894f);
    private SACSVAttend.S_Data m_stData = default(SACSVAttend.S_Data);

    /// <summary>
    /// Setting a row refreshes the amount text and picks exactly one of the sprite icon or the
    /// texture icon. It also shows the item, so assigning csv is enough to make the cell visible.
    /// </summary>
    public virtual SACSVAttend.S_Data csv
    {
        get
        {
            return this.m_stData;
        }
        set
        {
            this.m_stData = value;
            this.uiLabelAmount.text = this.m_stData.amount.value.ToString();
            if (this.m_stData.type.value == SACSVAttend.E_TYPE.Gold || this.m_stData.type.value == SACSVAttend.E_TYPE.Cash)
            {
                this.uiSpriteIcon.spriteName = this._GetImagePath(this.m_stData.type.value, this.m_stData.value.value);
                this.uiSpriteIcon.gameObject.SetActive(true);
                this.uiTextureIcon.gameObject.SetActive(false);
            }
            else
            {
                this.uiTextureIcon.mainTexture = GResources.Load<Texture>(this._GetImagePath(this.m_stData.type.value, this.m_stData.value.value));
                this.uiTextureIcon.gameObject.SetActive(true);
                this.uiSpriteIcon.gameObject.SetActive(false);
            }
            this.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType)) { return false; }

        // Hiding resets the cell to unattended and puts its colour tween back at the start,
        // disabled, so a pooled cell comes back in a neutral state.
        if (false == IsShow)
        {
            this.IsAttended = false;
            if (null != this.tweenColor)
            {
                this.tweenColor.ResetToBeginning();
                this.tweenColor.enabled = false;
            }
        }
        return true;
    }

    /// <summary>
    /// The getter compares the background colour exactly against colorAttend, so anything else that
    /// writes that sprite's colour changes the answer.
    /// </summary>
    public bool IsAttended
    {
        get
        {
            return this.uiSpriteBg.color == this.colorAttend;
        }
        set
        {
            if (value)
            {
                this.uiSpriteBg.color = this.colorAttend;
            }
            else
            {
                this.uiSpriteBg.color = colorUnattend;
            }
        }
    }

    /// <summary>
    /// Both tweens are reset before playing, so calling this again restarts them instead of
    /// continuing.
    /// </summary>
    public void PlayTweenAnimation()
    {
        this.tweenColor.ResetToBeginning();
        this.tweenScale.ResetToBeginning();

        this.tweenColor.PlayForward();
        this.tweenScale.PlayForward();
    }

    /// <summary>
    /// Returns a sprite name for gold and cash, a CSV icon value for characters, costumes and
    /// weapons, and a path made from the box folder plus the box icon. Any other type returns null.
    /// </summary>
    private string _GetImagePath(SACSVAttend.E_TYPE type, int id)
    {
        switch (type)
        {
            case SACSVAttend.E_TYPE.Gold:
                return "ui_icon_coin_00";
            case SACSVAttend.E_TYPE.Cash:
                return "ui_icon_jam_00";
            case SACSVAttend.E_TYPE.Character:
                {
                    SACSVCharacter.S_Data sdata = GSingleton<SACSVManager>.Inst.character.GetData(id);
                    return sdata.icon.value;
                }

            case SACSVAttend.E_TYPE.Costume:
                {
                    SACSVCostume.S_Data sdata2 = GSingleton<SACSVManager>.Inst.costume.GetData(id);
                    return sdata2.icon.value;
                }

            case SACSVAttend.E_TYPE.Weapon:
                {
                    SACSVWeapon.S_Data sdata3 = GSingleton<SACSVManager>.Inst.weapon.GetData(id);
                    return sdata3.icon.value;
                }

            case SACSVAttend.E_TYPE.Box:
                {
                    string folder = "UI/Textures/Box";
                    SACSVBoxInfo.S_Data sdata4 = GSingleton<SACSVManager>.Inst.boxInfo.GetData(id);
                    return System.IO.Path.Combine(folder, sdata4.icon.value);
                }

            default:
                return null;
        }
    }

    public void OnClick()
    {
        SAUILobbyAttendPopupItem popupItem = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttendPopupItem>();
        // The CSV type is cast by number to NetBase.E_ITEM, as in the lobby popup.
        popupItem.type = (NetBase.E_ITEM)this.m_stData.type.value;
        popupItem.id = this.m_stData.value.value;
        popupItem.amount = this.m_stData.amount.value;
        popupItem.dim = true;
        // The popup item is parented to the GUI manager's root transform, not to the grid, so it
        // appears above the scroll view.
        popupItem.tmCache.parent = GSingletonMono<GUIManager>.Inst.tmCache;
        popupItem.tmCache.localPosition = Vector3.zero;
        popupItem.tmCache.localRotation = Quaternion.identity;
        popupItem.tmCache.localScale = Vector3.one;
        popupItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        // visibleAmount is set after Show, so the amount stays hidden however Show lays out the
        // item.
        popupItem.visibleAmount = false;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
    }
}
