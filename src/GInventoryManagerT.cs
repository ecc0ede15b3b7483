/*
 * Keeps a per-type index of item ids on top of the base inventory, which holds the ids and their
 * amounts. Add, Remove and Update pass the id and amount to the base class. They then read the
 * E_RESULT it returns: AddType files the id under the given type, and RemoveType takes it out.
 * Other callers read the index through GetDataList and IsEmpty. Destroy and RemoveAll clear the
 * index together with the base data.
 */
using System.Collections.Generic;
using System;

//------------------------------------------------------------------------------
/**
*/
public class GInventoryManager<T> : GInventoryManager
{
    //system
    protected Dictionary<T, List<int>> m_hashType = new Dictionary<T, List<int>>();

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    public override void Destroy()
    {
        // The index is cleared along with the base data, so no type keeps ids the base no longer
        // holds.
        base.Destroy();
        m_hashType.Clear();
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    public override void RemoveAll()
    {
        // As in Destroy, the index is emptied together with the base data.
        base.RemoveAll();
        m_hashType.Clear();
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    	데이타 담을만한 인벤토리 종류가 비어 있는지.
    	@param type 인벤 종류
    */
    public virtual bool IsEmpty(T type)
    {
        // A type with no list yet and a type whose list is empty both count as empty.
        List<int> list = GetDataList(type);
        if (null == list)
        {
            return true;
        }
        return (0 == list.Count);
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    [Obsolete("Use 'Add(T type, int id, int value)' instead")]
    new public E_RESULT Add(int id, int value)
    {
        // Hides the base overload and returns E_RESULT.Total without storing anything, so any
        // caller must pass a type.
        return E_RESULT.Total;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    	type 종류의 id 아이템 수량을 value로 설정한다. value가 0 이하이면 삭제한다.
    */
    public virtual void Add(T type, int id, int value)
    {
        // Only AddType and RemoveType touch the index; any other result leaves it unchanged. For
        // example, if base.Add reports AddType for id 7 under type A, then 7 is added to A's list.
        switch (base.Add(id, value))
        {
        case E_RESULT.AddType:
            _AddType(type, id);
            break;
        case E_RESULT.RemoveType:
            _RemoveType(type, id);
            break;
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    [Obsolete("Use 'Remove(T type, int id)' instead")]
    new public E_RESULT Remove(int id)
    {
        return E_RESULT.Total;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    	type 종류의 id 아이템을 삭제한다.
    */
    public virtual void Remove(T type, int id)
    {
        // Sets the amount to 0 through Add, so the id leaves the index only if base.Add reports
        // RemoveType.
        Add(type, id, 0);
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    [Obsolete("Use 'Remove(T type, int id)' instead")]
    new public E_RESULT Update(int id, int amount)
    {
        return E_RESULT.Total;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    	해당 id의 보유 아이템을 amount만큼 감소 또는 증가한다.
    */
    public virtual void Update(T type, int id, int amount)
    {
        // The same result handling as in Add, applied to the relative change in amount.
        switch (base.Update(id, amount))
        {
        case E_RESULT.AddType:
            _AddType(type, id);
            break;
        case E_RESULT.RemoveType:
            _RemoveType(type, id);
            break;
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief	type에 속한 아이템들을 리스트화하여 가져온다.
    */
    public List<int> GetDataList(T type)
    {
        List<int> dataList = null;
        // Returns the stored list itself, so changes the caller makes to it change the index.
        // Returns null when the type has no ids.
        if (m_hashType.TryGetValue(type, out dataList))
        {
            return dataList;
        }
        return null;
    }

    //유틸리티 함수	----------------------------------------
    //------------------------------------------------------------------------------
    /**
    @brief		type에 id를 추가한다.
    */
    private void _AddType(T type, int id)
    {
        List<int> items = null;
        // A type's list is created the first time one of its ids is added.
        if (false == m_hashType.TryGetValue(type, out items))
        {
            items = new List<int>();
            m_hashType.Add(type, items);
        }

        // If AddType is reported more than once for an id, it is still listed only once.
        if (false == items.Contains(id))
        {
            items.Add(id);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief		type에서 id를 삭제한다.
    */
    private void _RemoveType(T type, int id)
    {
        List<int> items = null;
        if (m_hashType.TryGetValue(type, out items))
        {
            items.Remove(id);
            // An emptied list is removed, so GetDataList then returns null for that type.
            if (0 == items.Count)
            {
                m_hashType.Remove(type);
            }
        }
    }
}
