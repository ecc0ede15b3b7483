/*
 * Keeps a single selection among a group of GUIToggleItem buttons and can switch one GameObject
 * per button on with it. Awake numbers the items found under tmButtons and links them back to the
 * group. A click on an item sets toggleSelected, which applies the eOverlap rule. UpdateToggle and
 * ToggleClear set the state from code, and OnEnable can restore nResetIndex each time the group is
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIToggle : MonoBehaviour
{
    public enum E_TYPE
    {
        BUTTON,
        BUTTONOBJECT,

        TOTAL
    }
    public enum E_OBJECT
    {
        On,
        Off,        // 上記以外はここに書く

        Total,
    }

    /// <summary>
    /// Decides what toggleSelected does when the already selected button is clicked: Keep leaves it
    /// on, Translate turns it off, and Custom makes the setter ignore every click.
    /// </summary>
    public enum E_OVERLAP
    {
        Keep,
        Translate,
        Custom,

        Total
    }

    public enum E_RESET
    {
        On,
        Off,

        Total,
    }

    public delegate void FUNC();
    public FUNC m_callback;

    public Transform tmButtons;
    public List<GUIToggleItem> listItem;
    public List<GameObject> listObj;
    public E_OBJECT eObject = E_OBJECT.Off;
    public E_OVERLAP eOverlap = E_OVERLAP.Translate;
    public Color colorSelect;
    public E_RESET eReset = E_RESET.Off;
    /// <summary>
    /// Index selected by OnEnable when eReset is On.
    /// </summary>
    public int nResetIndex;

    private int m_nToggleSelected = 0;

    public int toggleSelected
    {
        get
        {
            return m_nToggleSelected;
        }
        set
        {
            // An index at or past the item count is ignored and changes nothing.
            if (value >= listItem.Count)
            {
                return;
            }

            if (eOverlap == E_OVERLAP.Custom)
            {
                return;
            }

            for (int i = 0; i < listItem.Count; i++)
            {
                if (i == value)
                {
                    // On a second click of the selected item, Translate turns it off and Keep
                    // leaves it on; either way, the stored index is still set to it.
                    if (listItem[i].select)
                    {
                        if (eOverlap == E_OVERLAP.Translate)
                        {
                            listItem[i].select = false;
                        }
                        else
                        {
                            listItem[i].select = true;
                        }
                    }
                    else
                    {
                        listItem[i].select = true;
                    }
                }
                else
                {
                    listItem[i].select = false;
                }
            }

            if (eObject == E_OBJECT.On)
            {
                // listObj lines up with listItem by index. The walk stops at the first null entry,
                // so objects after a gap are left as they are.
                for (int i = 0; i < listItem.Count && i < listObj.Count; i++)
                {
                    if (null == listObj[i])
                    {
                        break;
                    }
                    if (i == value)
                    {
                        listObj[i].SetActive(true);
                    }
                    else
                    {
                        listObj[i].SetActive(false);
                    }
                }
            }

            m_nToggleSelected = value;
        }
    }

    /// <summary>
    /// Deselects every item and, with eObject On, hides each linked object up to the first null.
    /// Unlike toggleSelected, this ignores eOverlap.
    /// </summary>
    public void ToggleClear()
    {
        for (int i = 0; i < listItem.Count; ++i)
        {
            listItem[i].select = false;
        }

        if (eObject == E_OBJECT.On)
        {
            for (int i = 0; i < listItem.Count && i < listObj.Count; i++)
            {
                if (null == listObj[i])
                {
                    break;
                }

                listObj[i].SetActive(false);
            }
        }

        m_nToggleSelected = 100;
    }

    void Awake()
    {
        if (null == tmButtons)
        {
            return;
        }

        // Each found item gets its index in the found order, a link back to this group and the
        // select color, and is then appended to listItem.
        GUIToggleItem[] item = tmButtons.GetComponentsInChildren<GUIToggleItem>();
        for (int i = 0; i < item.Length; i++)
        {
            item[i].nToggleNumber = i;
            item[i].guiToggle = this;
            item[i].colorSelect = colorSelect;
            listItem.Add(item[i]);
        }

        m_nToggleSelected = 0;
    }

    public void UpdateToggle(int nIndex)
    {
        // Selects nIndex from code without the eOverlap rule or a range check: a repeat selection
        // stays on, and an index with no item deselects all.
        for (int i = 0; i < listItem.Count; i++)
        {
            if (i == nIndex)
            {
                listItem[i].select = true;
            }
            else
            {
                listItem[i].select = false;
            }
        }

        if (eObject == E_OBJECT.On)
        {
            for (int i = 0; i < listItem.Count && i < listObj.Count; i++)
            {
                if (null == listObj[i])
                {
                    break;
                }
                if (i == nIndex)
                {
                    listObj[i].SetActive(true);
                }
                else
                {
                    listObj[i].SetActive(false);
                }
            }
        }

        m_nToggleSelected = nIndex;
    }

    public void OnEnable()
    {
        // Awake runs before OnEnable, so the items are already listed when the reset selection is
        // applied on each enable.
        if (eReset == E_RESET.On)
        {
            UpdateToggle(nResetIndex);
        }
    }
}
