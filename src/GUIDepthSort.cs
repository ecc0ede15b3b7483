/*
 * Reorders NGUI widget depths every frame so that, within one panel, objects whose target sits
 * lower on screen draw above those higher up. Each instance caches its child widgets and their
 * authored depths in Awake. It adds itself to a static per-panel list during Update. The first
 * LateUpdate of the frame sorts every list, rewrites depths in stacked bands, then empties the
 * lists for the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIDepthSort : MonoBehaviour
{
    private UIWidget[] m_widgets;
    /// <summary>
    /// Authored depths, used as the base every frame so offsets never pile up from one frame to the
    /// next.
    /// </summary>
    private int[] m_nInitDepth;
    /// <summary>
    /// One past the highest authored depth, which is the width of the depth band this object
    /// claims; with no child widgets it stays int.MinValue.
    /// </summary>
    private int m_nUseMaxDepth;

    private int m_nIndex;

    private static Dictionary<UIPanel, GList<GUIDepthSort>> g_hashDepthSort = new Dictionary<UIPanel, GList<GUIDepthSort>>();

    private static int g_nFrameCount = 0;

    public UIPanel uiPanel
    {
        get;
        set;
    }

    public Transform target
    {
        get;
        set;
    }

    private void Awake()
    {
        m_widgets = GetComponentsInChildren<UIWidget>();
        m_nInitDepth = new int[m_widgets.Length];
        m_nUseMaxDepth = int.MinValue;

        for (int i = 0; i < m_nInitDepth.Length; ++i)
        {
            m_nInitDepth[i] = m_widgets[i].depth;
            m_nUseMaxDepth = Mathf.Max(m_nUseMaxDepth, m_nInitDepth[i] + 1);
        }
    }

    private void Update()
    {
        if (null == Camera.main || null == target || null == uiPanel)
            return;

        var screen = Camera.main.WorldToScreenPoint(target.position);
        // Negated screen y: a target higher on screen gets a smaller key, sorts first and so
        // receives lower depths.
        m_nIndex = -(int)screen.y;

        GList<GUIDepthSort> l = null;
        if (!g_hashDepthSort.TryGetValue(uiPanel, out l))
        {
            l = new GList<GUIDepthSort>();
            g_hashDepthSort.Add(uiPanel, l);
        }

        l.Add(this);
    }

    private void LateUpdate()
    {
        // Every instance shares the static lists, so only the first LateUpdate of a frame does the
        // work and the rest return.
        if (g_nFrameCount == Time.frameCount)
            return;

        g_nFrameCount = Time.frameCount;

        // Not reset per panel, so bands keep rising across panels; e.g. two objects with depths
        // 0..2 (band 3) end up at 0..2 and 3..5.
        int nAddDepth = 0;
        var e = g_hashDepthSort.GetEnumerator();

        while (e.MoveNext())
        {
            e.Current.Value.Sort((GUIDepthSort lhs, GUIDepthSort rhs) =>
            {
                return lhs.m_nIndex.CompareTo(rhs.m_nIndex);
            });

            for (int i = 0, max = e.Current.Value.Count; i < max; ++i)
            {
                for (int j = 0; j < e.Current.Value[i].m_widgets.Length; ++j)
                    e.Current.Value[i].m_widgets[j].depth = e.Current.Value[i].m_nInitDepth[j] + nAddDepth;

                nAddDepth += e.Current.Value[i].m_nUseMaxDepth;
            }

            e.Current.Value.Clear();
        }
    }
}
