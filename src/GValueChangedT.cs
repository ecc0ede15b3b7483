/*
 * A generic form of the change queue in which each record carries an id of type T, such as the
 * buff object or null that GBuffManager passes. Add enqueues the record and passes the whole queue
 * to callbackChanged at once, and only Destroy empties it.
 */
using System;

//------------------------------------------------------------------------------
/**
*/
public class GValueChanged<T>
{
    public enum E_TYPE
    {
        Add,
        Remove,
        Update,
        RemoveAll,

        Total,
    }
    
    public struct S_Data
    {
        public E_TYPE type;
        public T id;
    }

    //변경된 값 목록
    private GQueue<S_Data> m_queueData      = new GQueue<S_Data>();

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public Action <GQueue<S_Data>> callbackChanged { get; set; }
    


    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Add(E_TYPE type, T id)
    {
        // Both fields are assigned before the struct is enqueued, so the local needs no new
        // S_Data().
        S_Data data;

        data.type = type;
        data.id = id;
        m_queueData.Enqueue(data);

        //call back
        if (null != callbackChanged)
        {
            // The listener is invoked synchronously with the shared queue, which holds every
            // record added since the last Destroy.
            callbackChanged(m_queueData);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Destroy()
    {
        // Drops pending records but keeps the listener attached.
        m_queueData.Clear();
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    onChangedCB을 정의 했을 경우 적절히 사용하기 위한 코드
    */
    private void OnChangedCB(GQueue<S_Data> queueData)
    {
        while (0 < queueData.Count)
        {
        }
    }
}
