/*
 * Colors one button sprite to show whether it is selected and reports clicks to its GUIToggle
 * group by number.
 */
using UnityEngine;

public class GUIToggleItem : MonoBehaviour
{
    public GUIToggle guiToggle;
    public int nToggleNumber;

    private UISprite uiSprite;
    private bool m_isSelect = false;

    private Color m_colorSelect = new Color();
    private Color m_colorDisSelect = new Color();

    public Color colorSelect
    {
        set
        {
            m_colorSelect = value;
        }
    }

    public UISprite sprite
    {
        get
        {
            if (null == uiSprite)
            {
                uiSprite = GetComponent<UISprite>();
                // The sprite's color at first access is kept as the unselected color.
                m_colorDisSelect = uiSprite.color;
            }

            return uiSprite;
        }
    }

    public bool select
    {
        get
        {
            return m_isSelect;
        }
        set
        {
            // The color changes only when the state actually changes.
            if (value != m_isSelect)
            {
                m_isSelect = value;
                if (m_isSelect)
                {
                    sprite.color = m_colorSelect;
                }
                else
                {
                    sprite.color = m_colorDisSelect;
                }
            }
        }
    }

    public void OnClick()
    {
        if (null == guiToggle)
        {
            return;
        }

        // Hands the choice to the group, which may select, deselect or ignore it depending on its
        // eOverlap.
        guiToggle.toggleSelected = nToggleNumber;
    }
}
