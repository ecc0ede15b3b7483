/*
 * Tracks missions by id, each with a current value, a target and a category T, and keeps a list
 * per category of the ids still in progress. Add stores or overwrites a mission and files it as in
 * progress unless it already meets its target. Update applies an amount to every in-progress
 * mission of a category, calls callbackComplete for each one that reaches its target, and drops
 * that one from the list. Changes go through a lazily created GValueChanged queue, and a separate
 * sorted list records the ids passed to AddComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
/**
*/
public class GQuestManager<T>
{
    public class Data
    {
        public GCryptValue<int> id;
        public GCryptValue<int> value;
        public GCryptValue<int> target;
        public GCryptValue<bool> enableReward;
        /// <summary>
        /// When true, Update adds amounts to the value; when false, Update replaces the value with
        /// the amount.
        /// </summary>
        public GCryptValue<bool> counterType;
        public T type = default(T);

        /// <summary>
        /// A mission counts as complete once value reaches target, so a target of 0 or less is
        /// complete from the start.
        /// </summary>
        public bool complete
        {
            get
            {
                return (value.value >= target.value);
            }
        }
    }

    //모든 미션 목록
    private Dictionary<int, Data> m_hashData = new Dictionary<int, Data>();
    private Dictionary<T, List<int>> m_hashProgress = new Dictionary<T, List<int>>();    //진행중인 미션 목록
    /// <summary>
    /// AddComplete keeps this list unique and in ascending order. Destroy clears it, but RemoveAll
    /// does not.
    /// </summary>
    private List<int> m_listComplete = new List<int>();                 //완료된 미션 목록

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public Action<int> callbackComplete { get; set; }



    //통합기능

    private GValueChanged m_valueChanged;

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



    //기본사항

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Destroy()
    {
        m_hashData.Clear();
        m_hashProgress.Clear();
        m_listComplete.Clear();

        if (null != m_valueChanged)
        {
            m_valueChanged.Destroy();
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Add(T type, int id, int value, int target, bool enableReward, bool counterType)
    {
        Data data = null;
        // Only a new id is filed in the in-progress list. Adding an existing id again overwrites
        // its fields but does not file it a second time.
        if (false == m_hashData.TryGetValue(id, out data))
        {
            data = new Data();
            m_hashData.Add(id, data);

            _AddType(type, id);                                 //미완료 목록에 추가
        }

        //데이터 저장
        data.id.value = id;
        data.type = type;
        data.value.value = value;
        data.target.value = target;
        data.enableReward.value = enableReward;
        data.counterType.value = counterType;


        //완료된 미션일 경우
        if (data.complete)
        {
            // A mission that is already complete is taken out of the in-progress list and raises
            // no Add event. For example, value 10 with target 10 is stored but never reached by
            // Update.
            _RemoveType(type, id);                              //미완료 목록에서 제외
        }
        else
        {
            valueChanged.Add(GValueChanged.E_TYPE.Add, id);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Remove(T type, int id)
    {
        // The Remove event is raised even when the id was not stored.
        m_hashData.Remove(id);
        _RemoveType(type, id);                              //미완료목록과 분리
        valueChanged.Add(GValueChanged.E_TYPE.Remove, id);
    }

    //------------------------------------------------------------------------------
    /**
    @brief		
    */
    public virtual void RemoveAll()
    {
        // Nothing happens when no missions are stored, and the completed-id list is kept either
        // way.
        if (0 < m_hashData.Count)
        {
            m_hashData.Clear();
            m_hashProgress.Clear();
            valueChanged.Destroy();
            valueChanged.Add(GValueChanged.E_TYPE.RemoveAll, 0);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void AddComplete(int id)
    {
        // Duplicates are ignored, and the list is sorted again after each insertion so it stays
        // ascending.
        if (false == m_listComplete.Contains(id))
        {
            m_listComplete.Add(id);
            m_listComplete.Sort();
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    해당 데이터 검색
    */
    public Data GetData(int id)
    {
        Data data = null;
        if (m_hashData.TryGetValue(id, out data))
        {
            return data;
        }
        return null;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Update(T type, int amount)
    {
        List<int> list = null;
        if (m_hashProgress.TryGetValue(type, out list))
        {
            int size = list.Count;
            // The list is walked from the end so that RemoveAt on the current index does not shift
            // the entries still to be visited.
            while (0 < size)
            {
                Data data = GetData(list[--size]);

                if (data.counterType.value)
                {
                    // Counter missions accumulate and are capped at the target. For example, value
                    // 7, target 10 and amount 5 give 12, capped to 10, which completes the
                    // mission.
                    data.value.value += amount;
                    data.value.value = Mathf.Min(data.value.value, data.target.value);

                    valueChanged.Add(GValueChanged.E_TYPE.Update, data.id.value);
                }
                else
                {
                    // Non-counter missions take the amount as their new value, with no cap. The
                    // Update event is raised only when the value changes, and it is raised before
                    // the assignment, so a listener reading the mission during the callback still
                    // sees the old value.
                    if (data.value.value != amount)
                    {
                        valueChanged.Add(GValueChanged.E_TYPE.Update, data.id.value);
                    }
                    data.value.value = amount;
                }

                //도달 할 경우
                if (data.complete)
                {
                    // callbackComplete runs before the id is removed from the list.
                    if (null != callbackComplete)
                    {
                        callbackComplete(list[size]);
                    }

                    // A list emptied here stays in m_hashProgress, unlike a list emptied through
                    // _RemoveType.
                    list.RemoveAt(size);
                }
            }
        }
    }


    private void _AddType(T type, int id)
    {
        List<int> list = null;
        if (false == m_hashProgress.TryGetValue(type, out list))
        {
            list = new List<int>();
            m_hashProgress.Add(type, list);
        }

        // There is no duplicate check here, and Add calls this only for a new id.
        list.Add(id);
    }

    private void _RemoveType(T type, int id)
    {
        List<int> list = null;
        if (m_hashProgress.TryGetValue(type, out list))
        {
            list.Remove(id);
            if (0 == list.Count)
            {
                // Empty lists are dropped so the category disappears from m_hashProgress.
                m_hashProgress.Remove(type);
            }
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    미션 완료시 호출
    */
    private void OnCompleteCB(int id)
    {
        // Writes the completed mission id to the Unity console.
        Debug.Log(string.Format("GQuestManager::OnCompleteCB id={0}", id));
    }
}
