/*
 * Shows one content entry inside a package: gold, cash or a box. Each setter routes through
 * iconTexture, which hides the sprite, shows the texture at 140x157 and loads the image. SetGold
 * and SetCash then widen it to 157x157 and set their name keys. boxData looks up the box texture
 * under the Box folder and always shows "x 1".
 */
using UnityEngine;

public class SAUILobbyShopPackageInnerItem : GUIBase
{
    public UILabel uiLabelName;
    public UILabel uiLabelAmount;

    public UISprite uiSpriteIcon;
    public UITexture uiTextureIcon;
    public UILocalize uiLocalizeName;

    private SACSVBoxInfo.S_Data m_stBoxInfo = new SACSVBoxInfo.S_Data();

    public SACSVBoxInfo.S_Data boxData
    {
        get
        {
            return m_stBoxInfo;
        }
        set
        {
            m_stBoxInfo = value;
            uiLocalizeName.setKey = m_stBoxInfo.name.value;
            // A box icon "A" loads from "UI/Textures/Box/A".
            iconTexture = string.Format("{0}{1}", "UI/Textures/Box/", m_stBoxInfo.icon.value);
            uiLabelAmount.text = "x 1";
        }
    }

    public void SetGold(int amount, string image)
    {
        uiLabelAmount.text = string.Format("x {0:N0}", amount);
        iconTexture = image;
        // Sized after iconTexture because that setter resets the size to 140x157.
        uiTextureIcon.width = 157;
        uiTextureIcon.height = 157;
        uiLocalizeName.setKey = "TEXT_GOLD";
    }

    public void SetCash(int amount, string image)
    {
        uiLabelAmount.text = string.Format("x {0:N0}", amount);
        iconTexture = image;
        uiTextureIcon.width = 157;
        uiTextureIcon.height = 157;
        uiLocalizeName.setKey = "TEXT_CASH";
    }

    protected string iconTexture
    {
        set
        {
            uiSpriteIcon.gameObject.SetActive(false);
            uiTextureIcon.gameObject.SetActive(true);

            uiTextureIcon.width = 140;
            uiTextureIcon.height = 157;

            // The path is passed to GResources.Load as given, so SetGold and SetCash expect a full
            // resource path.
            uiTextureIcon.mainTexture = GResources.Load<Texture>(value);
        }
    }
}
