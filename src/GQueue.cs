using System;

/// <summary>
/// A first-in first-out queue over a ring buffer that keeps its array between uses.
/// </summary>
public class GQueue<T>
{
    private T[] m_buffer = null;
    private int m_nHead = 0;
    private int m_nCount = 0;

    public int Count
    {
        get { return m_nCount; }
    }

    public void Enqueue(T item)
    {
        if (m_buffer == null)
        {
            m_buffer = new T[16];
        }
        else if (m_nCount == m_buffer.Length)
        {
            T[] vNewBuffer = new T[m_buffer.Length << 1];
            for (int i = 0; i < m_nCount; ++i)
                vNewBuffer[i] = m_buffer[(m_nHead + i) % m_buffer.Length];
            m_buffer = vNewBuffer;
            m_nHead = 0;
        }

        m_buffer[(m_nHead + m_nCount) % m_buffer.Length] = item;
        ++m_nCount;
    }

    /// <summary>
    /// Takes the oldest item out; throws when the queue is empty, as Queue&lt;T&gt; does.
    /// </summary>
    public T Dequeue()
    {
        if (m_nCount == 0)
            throw new InvalidOperationException("GQueue is empty");

        T item = m_buffer[m_nHead];
        m_buffer[m_nHead] = default(T);
        m_nHead = (m_nHead + 1) % m_buffer.Length;
        --m_nCount;
        return item;
    }

    /// <summary>
    /// The oldest item, left in place; throws when the queue is empty.
    /// </summary>
    public T Peek()
    {
        if (m_nCount == 0)
            throw new InvalidOperationException("GQueue is empty");

        return m_buffer[m_nHead];
    }

    public void Clear()
    {
        if (m_buffer != null)
            Array.Clear(m_buffer, 0, m_buffer.Length);
        m_nHead = 0;
        m_nCount = 0;
    }
}
