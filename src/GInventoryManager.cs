/*
 * Tracks an item count per item id and reports each change through a lazily created GValueChanged
 * queue. Add sets a count outright and Update changes it by a delta. Both drop the entry and raise
 * a Remove event once the count is zero or less, and Remove is Add with zero. The E_RESULT they
 * return tells a subclass whether the id was kept or dropped, so it can maintain its own index.
 */
using System;
using System.Collections.Generic;

//------------------------------------------------------------------------------
/**
*/
public class GInventoryManager
{
    /// <summary>
    /// Return means nothing changed (a zero delta), AddType means the id is still held, and
    /// RemoveType means it was dropped. The methods here never return Total.
    /// </summary>
    public enum E_RESULT
    {
        Return,
        AddType,
        RemoveType,

        Total,
    }

    public class Data
    {
        public GCryptValue<int> id;
        public GCryptValue<int> value;
    }

    //system
    private Dictionary<int, Data> m_hashData      = new Dictionary<int, Data>();            //소지 아이템 목록
    private GValueChanged m_valueChanged;

    //system
    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public GValueChanged valueChanged
    {
        get
        {
            if (m_valueChanged == null)
            {
                m_valueChanged = new GValueChanged();
            }
            return m_valueChanged;
        }
    }



    //통합기능

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public virtual void Destroy()
    {
        // Clears items and pending changes without raising any event, and a listener set on
        // callbackChanged stays attached.
        if (null != m_hashData)
        {
            m_hashData.Clear();
        }

        if (null != m_valueChanged)
        {
            m_valueChanged.Destroy();
        }
    }



    //유틸리티 기능

    //------------------------------------------------------------------------------
    /**
    @brief		id 아이템의 수량을 value로 설정한다. value가 0 이하이면 삭제한다.
    */
    public virtual E_RESULT Add(int id, int value)
    {
        // The count is replaced, not increased, so Add(7, 3) then Add(7, 5) leaves 5. An Add event
        // is raised both for a new id and for an existing one.
        if (0 < value)
        {
            //소지품이 추가 될 경우
            Data item = null;
            if (false == m_hashData.TryGetValue(id, out item))
            {
                item = new Data();
                item.id.value = id;
                item.value.value = 0;
                m_hashData.Add(id, item);
            }

            item.value.value = value;
            valueChanged.Add(GValueChanged.E_TYPE.Add, item.id.value);
            return E_RESULT.AddType;
        }

        // A value of zero or less removes the id, and the Remove event is raised even when the id
        // was not held.
        valueChanged.Add(GValueChanged.E_TYPE.Remove, id);
        m_hashData.Remove(id);
        return E_RESULT.RemoveType;
    }

    //------------------------------------------------------------------------------
    /**
    @brief		id 아이템을 삭제한다.
    */
    public virtual E_RESULT Remove(int id)
    {
        return Add(id, 0);
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    public virtual void RemoveAll()
    {
        // Nothing happens on an empty inventory. Otherwise the pending queue is cleared first, so
        // the listener receives a single RemoveAll entry with id 0.
        if (0 < m_hashData.Count)
        {
            m_hashData.Clear();
            valueChanged.Destroy();
            valueChanged.Add(GValueChanged.E_TYPE.RemoveAll, 0);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief		해당 id의 보유 아이템을 amount만큼 감소 또는 증가한다.
    */
    public virtual E_RESULT Update(int id, int amount)
    {
        // A zero delta returns early, with no event and no new entry.
        if (amount == 0)
        {
            return E_RESULT.Return;
        }


        Data item = null;

        GValueChanged.E_TYPE type = GValueChanged.E_TYPE.Total;
        if (false == m_hashData.TryGetValue(id, out item))   //소지품이 추가 될 경우
        {
            item = new Data();
            item.id.value = id;
            item.value.value = 0;
            type = GValueChanged.E_TYPE.Add;
            m_hashData.Add(id, item);
        }
        else
        {
            type = GValueChanged.E_TYPE.Update;
        }

        // Example: holding 5, Update(id, -5) gives 0, so a Remove event is raised and the entry is
        // dropped. For an id not held, a negative amount creates the entry and removes it at once.
        item.value.value += amount;

        //소모된 경우
        if (0 < item.value.value)
        {
            // The event type is Add when this call created the entry and Update when the entry
            // already existed.
            valueChanged.Add(type, id);
            return E_RESULT.AddType;
        }

        valueChanged.Add(GValueChanged.E_TYPE.Remove, id);
        m_hashData.Remove(id);
        return E_RESULT.RemoveType;
    }

    //------------------------------------------------------------------------------
    /**
    @brief		해당 id의 보유 아이템 수량을 value로 설정한다.
    */
    public virtual void SetValue(int id, int value)
    {
        // Only an existing item is changed, and only when the value differs. Unlike Add, a value
        // of zero or less is stored instead of removing the item.
        Data item = GetData(id);
        if (null != item && item.value.value != value)
        {
            item.value.value = value;
            valueChanged.Add(GValueChanged.E_TYPE.Update, item.id.value);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public virtual Data GetData(int id)
    {
        // Returns the stored object itself, so writing to it changes the inventory without raising
        // any event.
        Data item = null;
        if (m_hashData.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    public virtual int GetValue(int id)
    {
        Data item = null;
        if (m_hashData.TryGetValue(id, out item))
        {
            return item.value.value;
        }
        // An id that is not held reads as 0.
        return 0;
    }
}
