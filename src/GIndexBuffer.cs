/*
 * Builds and caches triangle index arrays for meshes made of quads: each group of four vertices
 * gets two triangles. Arrays are cached by index count, and the oldest entries are evicted once
 * more than maxBuffer have been created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GIndexBuffer
{
    /// <summary>
    /// Both collections are static, so every caller shares one cache. m_listRemove keeps the cached
    /// keys in the order they were added.
    /// </summary>
    private static Dictionary<int, int[]> m_hashCache   = new Dictionary<int, int[]>();
    private static List<int> m_listRemove               = new List<int>();
    private static int m_nMaxBuffer = 100;

    public static int maxBuffer
    {
        get { return m_nMaxBuffer; }
        set { m_nMaxBuffer = value; }
    }

    /// <summary>
    /// nIndexCount must equal nVertexCount / 4 * 6; for example, 8 vertices and 12 indices give
    /// 0,1,2,0,2,3,4,5,6,4,6,7. The cache is keyed only by nIndexCount, and the returned array is
    /// the cached instance, so writing to it changes the result of every later Find with the same
    /// count.
    /// </summary>
    public static int[] Find( int nVertexCount, int nIndexCount )
    {
        int[] arrIndex = null;
        if (false == m_hashCache.TryGetValue(nIndexCount, out arrIndex))
        {
            arrIndex = new int[nIndexCount];
            m_hashCache.Add(nIndexCount, arrIndex);

            int nIter = 0;
            for (int i = 0; i < nVertexCount; i += 4)
            {
                arrIndex[nIter++] = i;
                arrIndex[nIter++] = i + 1;
                arrIndex[nIter++] = i + 2;

                arrIndex[nIter++] = i;
                arrIndex[nIter++] = i + 2;
                arrIndex[nIter++] = i + 3;
            }
            m_listRemove.Add(nIndexCount);
            if (m_nMaxBuffer < m_listRemove.Count)
            {
                int nIdx = 0;
                // Skips the key just added if it sits at the front, so the array being returned is
                // not evicted.
                while (m_listRemove[nIdx] == nIndexCount) { ++nIdx; }
                m_hashCache.Remove(m_listRemove[nIdx]);
                m_listRemove.RemoveAt(nIdx);
            }
        }
        return arrIndex;
    }
}
