using System;
using System.Collections.Generic;

/// <summary>
/// A list over a public array, written in the style of GBuffer: buffer holds the items from index
/// 0 to Count - 1 (a socket reads the bytes straight out of it), and Clear only resets Count so
/// the array is kept for the next fill.
/// </summary>
public class GList<T>
{
    public int Count;
    public T[] buffer;

    /// <summary>
    /// Direct array access.
    /// </summary>
    public T this[int i]
    {
        get
        {
            if (i < 0 || i >= Count)
                throw new ArgumentOutOfRangeException("i");
            return buffer[i];
        }
        set
        {
            if (i < 0 || i >= Count)
                throw new ArgumentOutOfRangeException("i");
            buffer[i] = value;
        }
    }

    /// <summary>
    /// Clear the list by resetting its size to zero. References are dropped so pooled objects
    /// are not kept alive by the array.
    /// </summary>
    public void Clear()
    {
        if (buffer != null && Count > 0)
            Array.Clear(buffer, 0, Count);
        Count = 0;
    }

    public void Add(T item)
    {
        _Reserve(Count + 1);
        buffer[Count++] = item;
    }

    /// <summary>
    /// Appends the first count items of arr.
    /// </summary>
    public void AddRange(T[] arr, int count)
    {
        if (arr == null || count <= 0)
            return;
        if (count > arr.Length)
            count = arr.Length;

        _Reserve(Count + count);
        Array.Copy(arr, 0, buffer, Count, count);
        Count += count;
    }

    private int _IndexOf(T item)
    {
        if (buffer == null)
            return -1;
        return Array.IndexOf(buffer, item, 0, Count);
    }

    /// <summary>
    /// Contains the specified item.
    /// </summary>
    public bool Contains(T item)
    {
        return _IndexOf(item) >= 0;
    }

    /// <summary>
    /// Removes the first matching item; false if none was found.
    /// </summary>
    public bool Remove(T item)
    {
        int index = _IndexOf(item);
        if (index < 0)
            return false;

        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        RemoveAtRange(index, 1);
    }

    /// <summary>
    /// Removes count items from index on, shifting the rest down.
    /// </summary>
    public void RemoveAtRange(int index, int count)
    {
        if (buffer == null || index < 0 || index >= Count || count <= 0)
            return;
        if (count > Count - index)
            count = Count - index;

        int nMove = Count - index - count;
        if (nMove > 0)
            Array.Copy(buffer, index + count, buffer, index, nMove);

        Count -= count;
        Array.Clear(buffer, Count, count);
    }

    public void Sort(Comparison<T> comparison)
    {
        if (buffer == null || Count < 2)
            return;

        // Sorts the used part only (not stable, like List<T>.Sort).
        Array.Sort(buffer, 0, Count, Comparer<T>.Create(comparison));
    }

    /// <summary>
    /// A new array of exactly Count items.
    /// </summary>
    public T[] ToArray()
    {
        T[] arr = new T[Count];
        if (Count > 0)
            Array.Copy(buffer, 0, arr, 0, Count);
        return arr;
    }

    private void _Reserve(int nSize)
    {
        if (buffer == null)
        {
            buffer = new T[Math.Max(32, nSize)];
        }
        else if (buffer.Length < nSize)
        {
            int nNewSize = Math.Max(buffer.Length << 1, 32);
            while (nNewSize < nSize)
                nNewSize <<= 1;

            T[] vNewBuffer = new T[nNewSize];
            Array.Copy(buffer, 0, vNewBuffer, 0, Count);
            buffer = vNewBuffer;
        }
    }
}
