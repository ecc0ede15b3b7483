/*
 * Shows a popup that offers the rewards of one box to choose from. Assigning `data` creates one
 * pooled item cell per usable entry and records each cell's index into the data arrays. A click on
 * a cell comes back through `OnClickSelectCB`, which highlights it and stores that data index in
 * `selectIndex`. The confirm button then sends the choice to the server and hides the popup.
 * Hiding returns the cells and empties both lists; the `data` setter only appends.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIOpenBoxSelect : GUIBase
{
    public UIGrid   uiGrid;
    public UISprite uiSpriteButton;

    private SAUIOpenBox.S_Data  m_stData;

    private List<SAUIOpenBoxItem>   m_listItem = new List<SAUIOpenBoxItem>();
    private List<int>               m_listDataIndex = new List<int>();  // data index of each cell (empty slots have no cell)

    public int  selectIndex { get; set; }
    public SAUIOpenBox.S_Data   data
    {
        get { return (m_stData); }
        set
        {
            m_stData = value;

            // Example: character ids [5, 0, 7] create two cells, and `m_listDataIndex` becomes [0,
            // 2]. Gold and cash entries are kept even when their id is 0.
            for ( int i = 0; i < m_stData.id.Length; ++i )
            {
                //! 빈 슬롯 제외
                if ( (NetBase.E_ITEM.Gold != m_stData.type.value) && (NetBase.E_ITEM.Cash != m_stData.type.value) && (0 == m_stData.id[i].value) )
                {
                    continue;
                }

                m_listDataIndex.Add(i);
                _AddItem(m_stData.type.value, m_stData.id[i].value, m_stData.amount[i].value);
            }
        }
    }


    
    public override void Awake()
    {
        base.Awake();

        // Reparents the popup under the UI manager's top transform.
        this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if ( false == base.Show(IsShow, ePopup, eType) )
        {
            return (false);
        }

        if ( true == IsShow )
        {
            // `selectIndex` of -1 means nothing is chosen. It keeps the confirm button greyed and
            // makes `OnClickSelect` do nothing.
            selectIndex = -1;
            uiSpriteButton.grayscale = 1.0f;
        }
        else
        {
            if ( 0 < m_listItem.Count )
            {
                for ( int i = 0, cnt = m_listItem.Count; i < cnt; ++i )
                {
                    // Each cell is hidden before both lists are cleared, so cells and data indices
                    // stay paired for the next `data` assignment.
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total);
                }

                m_listItem.Clear();
                m_listDataIndex.Clear();
            }
        }

        return (true);
    }

    protected  void    _AddItem(NetBase.E_ITEM type, int id, int amount)
    {
        // A pooled cell is reset to the grid origin and has its type set before its id, as the
        // item requires.
        SAUIOpenBoxItem     uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>(E_SHOW_TYPE.Default);

        uiItem.tmCache.parent     = uiGrid.transform;
        uiItem.tmCache.localPosition = Vector3.zero;
        uiItem.tmCache.localRotation = Quaternion.identity;
        uiItem.tmCache.localScale    = Vector3.one;

        uiItem.type   = type;
        uiItem.id     = id;
        uiItem.amount = amount;
        uiItem.callbackSelect = OnClickSelectCB;

        uiItem.selected = false;

        uiItem.Show(true, E_POPUP_TYPE.Fixed);

        // New items are named after their zero-padded id, so id 42 gives "00042". Others get "O_"
        // plus the cell's position in the list, such as "O_00003".
        if(uiItem.isNew)
        {
            uiItem.name = string.Format("{0:D5}", id);
        }
        else
        {
            uiItem.name = string.Format("O_{0:D5}", m_listItem.Count);
        }

        m_listItem.Add(uiItem);
    }

    public virtual void OnClickSelect()
    {
        if ( -1 == selectIndex )
        {
            return;
        }

        // `selectIndex` is a data index, so the request carries the type, id and amount exactly as
        // the box data held them.
        SAWeb.Request<NetBase.RewardSelect.Req>(SAWeb.OnWebResponseCB, new NetBase.RewardSelect.Req((int)m_stData.type.value, m_stData.id[selectIndex].value, m_stData.amount[selectIndex].value));

        Show(false, E_POPUP_TYPE.Total);
    }

    /// <summary>
    /// On the first pick, the confirm button is un-greyed. The loop marks only the clicked cell as
    /// selected and maps its list position to its data index.
    /// </summary>
    private void OnClickSelectCB(SAUIOpenBoxItem uiItem)
    {
        if ( -1 == selectIndex )
        {
            uiSpriteButton.grayscale = 0.0f;
        }

        for ( int i = 0, cnt = m_listItem.Count; i < cnt; ++i )
        {
            if ( m_listItem[i] == uiItem )
            {
                selectIndex         = m_listDataIndex[i];
                m_listItem[i].selected = true;

                continue;
            }

            m_listItem[i].selected = false;
        }
    }
}
