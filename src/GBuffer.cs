/*
 * Growable array list that keeps the arrays it replaces in a small pool and reuses them when a
 * later resize asks for the same length. Add grows the array by doubling from 32, ToArray trims it
 * to exactly Count, and both swap arrays through _Pop and _Push, which copy the contents across.
 * buffer is public and may be longer than Count, so only the first Count slots hold live items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GBuffer<T>
{
    public int Count;
    public T[] buffer;
    /// <summary>
    /// Pool of replaced arrays, matched by exact length; at most m_nMaxBuffer are kept, and the
    /// oldest is dropped first.
    /// </summary>
    private List<T[]> m_listFree    = new List<T[]>();
    private int m_nMaxBuffer        = 20;

    public int maxBuffer 
    {
        get { return m_nMaxBuffer; }
        set { m_nMaxBuffer = value; }
    }

    /// <summary>
    /// Walks only the first Count slots, not the whole backing array.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        if (buffer != null)
        {
            for (int i = 0; i < Count; ++i)
            {
                yield return buffer[i];
            }
        }
    }
    /// <summary>
    /// Direct array access.
    /// </summary>
    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    /// <summary>
    /// Clear the list by resetting its size to zero.
    /// </summary>
    public void Clear() { Count = 0; }

    /// <summary>
    /// Grows when the array is full; the 33rd Add turns a 32-slot array into 64 slots.
    /// </summary>
    public void Add(T item)
    {
        if (buffer == null || Count == buffer.Length)
        {
            _Alloc();
        }
        buffer[Count++] = item;
    }

    /// <summary>
    /// Shifts the later items left by one and clears the freed last slot. An index at or past Count
    /// does nothing.
    /// </summary>
    public void RemoveAt(int index)
    {
        if (buffer != null && Count > index)
        {
            Count--;
            buffer[index] = default(T);
            for (int i = index ;i < Count;++ i)
            {
                buffer[i] = buffer[i + 1];
            }
            buffer[Count] = default(T);
        }
    }

    /// <summary>
    /// Contains the specified item.
    /// </summary>
    public bool Contains(T item)
    {
        if (buffer == null)
            return false;

        for (int i = 0; i < Count; ++i)
        {
            if (buffer[i].Equals(item))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Trim the buffer to 'Count' size and return it.
    /// </summary>
    public T[] ToArray()
    {
        _Trim();
        return buffer;
    }

    private void _Alloc()
    {
        if (buffer == null)
        {
            buffer = new T[32];
        }
        else
        {
            // After ToArray has shrunk the array, growth starts again from at least 32; for
            // example, length 5 gives Max(10, 32) = 32.
            int nNewSize        = Mathf.Max(buffer.Length << 1, 32);
            T[] vNewBuffer      = _Pop(nNewSize);
            _Push(nNewSize, vNewBuffer);
        }
    }
    /// <summary>
    /// When the new array is shorter, as in a trim, only its length is copied, which drops the
    /// unused tail.
    /// </summary>
    private void _Push( int nSize, T[] vNewBuffer )
    {
        if (buffer.Length < vNewBuffer.Length)
        {
            buffer.CopyTo(vNewBuffer, 0);
        }
        else
        {
            for (int i = 0; i < vNewBuffer.Length; ++i)
                vNewBuffer[i] = buffer[i];
        }
        m_listFree.Add(buffer);
        buffer = vNewBuffer;
        if (m_nMaxBuffer < m_listFree.Count)
            m_listFree.RemoveAt(0);
    }
    /// <summary>
    /// Returns a pooled array of exactly nSize if one exists and removes it from the pool;
    /// otherwise allocates a new one.
    /// </summary>
    private T[] _Pop( int nSize )
    {
        T[] vNewBuffer = null;
        for (int i = 0; i < m_listFree.Count; ++i)
        {
            if (m_listFree[i].Length == nSize)
            {
                vNewBuffer = m_listFree[i];
                m_listFree.RemoveAt(i);
                break;
            }
        }
        if (vNewBuffer == null)
        {
            vNewBuffer = new T[nSize];
        }
        return vNewBuffer;
    }
    /// <summary>
    /// With Count 5 in a 32-slot array, the contents move to a 5-slot array and the old one goes to
    /// the pool. With Count 0, buffer becomes null, so ToArray returns null.
    /// </summary>
    private void _Trim()
    {
        if (Count > 0)
        {
            if (Count < buffer.Length)
            {
                T[] vNewBuffer = _Pop(Count);
                _Push(Count, vNewBuffer);
            }
        }
        else
        {
            if(buffer != null)
                m_listFree.Add(buffer);
            buffer = null;
        }
    }
}
