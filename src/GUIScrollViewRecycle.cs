/*
 * Shows a long list in a scroll view through a fixed pool of item widgets, which are moved and
 * re-bound as the view scrolls. Init<T> fills the pool and records the start positions. UpdateData
 * then sets the data count, picks the starting row from type, sort and an index, binds each pooled
 * item through callbackSet and jumps the view there. Each frame, Update compares the scroll
 * position with m_fScrollNow; for each cell crossed, _ScrollDown or _ScrollUp moves one row of
 * items from one end of the pool to the other. The pool covers rows m_nFirst to m_nEnd, padded by
 * EXTRA_COUNT rows past each edge of the view.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIScrollViewRecycle : MonoBehaviour
{
    public int inputIndex;
    public int inputDataCount = 50;
    /// <summary>
    /// Items per row across the scroll axis. Rows, not items, are what the pool shifts and what
    /// m_nFirst and m_nEnd count.
    /// </summary>
    public int lineCount = 1;
    public UIPanel uiPanel;
    public UIScrollView uiScrollView;
    public UIGrid uiGrid;
    /// <summary>
    /// Overwritten in Awake from the scroll view's movement, so the inspector value has no effect.
    /// </summary>
    public UIGrid.Arrangement arrangement;
    /// <summary>
    /// Chooses how UpdateData positions the window; TOTAL behaves like RESET.
    /// </summary>
    public E_TYPE type;
    /// <summary>
    /// With DESCENDING, positions are mirrored before reaching callbackSet, so the last data entry
    /// appears first.
    /// </summary>
    public E_SORT sort;

    /// <summary>
    /// Data count in rows, which is the item count divided by lineCount and rounded up.
    /// </summary>
    private int m_nDataCount = 0;
    /// <summary>
    /// Item count as passed to UpdateData; used to hide slots past the last item.
    /// </summary>
    private int m_nTotalCount = 0;
    /// <summary>
    /// Whole cells that fit in the panel along the scroll axis, set in Awake. For example, a
    /// 480-high view with 100-high cells gives 4.
    /// </summary>
    private int m_nViewItemCount = 0;       // 出力アイテム数
    /// <summary>
    /// Padding rows kept on each side of the visible rows. With 4 visible rows the pool holds 4 + 2
    /// * 13 = 30 rows.
    /// </summary>
    private const int EXTRA_COUNT = 13;     // 出力余剰数
    /// <summary>
    /// Scroll position at which the pool was last shifted. Update shifts once per whole cell the
    /// view moves away from it, then steps this by exactly one cell.
    /// </summary>
    private float m_fScrollNow = 0.0f;
    /// <summary>
    /// Cell size along the scroll axis: cellWidth when horizontal, cellHeight when vertical.
    /// </summary>
    private float m_fGridItemSize = 0.0f;
    /// <summary>
    /// One cell before the reset scroll position, set by ResetScroll; m_fLimitEnd is measured from
    /// it in UpdateData.
    /// </summary>
    private float m_fLimitBegin = 0.0f;
    private float m_fLimitEnd = 0.0f;
    /// <summary>
    /// First row of the pool window. It starts at -EXTRA_COUNT, so the first visible row is
    /// m_nFirst + EXTRA_COUNT.
    /// </summary>
    private int m_nFirst = 0;               // 表示開始インデックス
    /// <summary>
    /// Exclusive end of the window, kept at m_nFirst + viewItemTotal; _ScrollDown binds row m_nEnd
    /// - 1 to the recycled item.
    /// </summary>
    private int m_nEnd = 0;                 // 表示終了インデックス
    /// <summary>
    /// Row requested by the SET_INDEX types, counted in the list's sort order.
    /// </summary>
    private int m_nIndex = 0;
    /// <summary>
    /// First visible row after the last shift, written by _ScrollDown and _ScrollUp and read by the
    /// LOAD type to return to the same place.
    /// </summary>
    private int m_nSaveIndex = 0;
    /// <summary>
    /// Pool items in row order: the first lineCount entries hold the window's top row, the next
    /// lineCount the following row, and so on.
    /// </summary>
    private List<GUIBase> m_listViewItem = new List<GUIBase>();

    // ドラッグ効果
    private UIScrollView.DragEffect m_dragEffect = UIScrollView.DragEffect.MomentumAndSpring;

    // スクロールビューの初期位置
    private Vector3 m_vecInitScrollViewPos = Vector3.zero;
    // パネルのクリップ初期位置
    private Vector2 m_vecInitOffset = Vector2.zero;

    /// <summary>
    /// Called with a data index and a pooled item so the caller can fill the item. Set it before
    /// UpdateData, because items bound while it is null keep their old content.
    /// </summary>
    public System.Action<int, GUIBase> callbackSet { get; set; }

    public enum E_DIR
    {
        Down,
        Up,
        Total,
    }

    public enum E_SORT
    {
        ASCENDING,
        DESCENDING,
        TOTAL,
    }

    public enum E_TYPE
    {
        RESET,
        SET_INDEX_FRONT,
        SET_INDEX_CENTER,
        SET_INDEX_END,
        LOAD,

        TOTAL
    }

    public int nSaveIndex
    {
        get { return m_nSaveIndex; }
        set { m_nSaveIndex = value; }
    }

    public int nIndex
    {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }

    public float scrollViewPos
    {
        get
        {
            // Local x of the scroll view when horizontal, local y otherwise; Update compares this
            // with m_fScrollNow.
            if (arrangement == UIGrid.Arrangement.Horizontal)
            {
                return uiScrollView.transform.localPosition.x;
            }
            else
            {
                return uiScrollView.transform.localPosition.y;
            }
        }

        set
        {
            return;
        }
    }

    public int viewItemTotal
    {
        // Rows in the pool: the visible rows plus EXTRA_COUNT on both sides, for example 4 + 26 =
        // 30.
        get { return (m_nViewItemCount + EXTRA_COUNT * 2); }
    }

    public List<GUIBase> listViewItem
    {
        get { return m_listViewItem; }
    }

    //---------------------------------------------------------------------------
    //| 生成時処理                                                              |
    //---------------------------------------------------------------------------
    private void Awake()
    {
        // Arrangement follows the scroll view's movement: Vertical stays vertical, and every other
        // movement counts as horizontal.
        if (uiScrollView.movement == UIScrollView.Movement.Vertical)
        {
            arrangement = UIGrid.Arrangement.Vertical;
        }
        else
        {
            arrangement = UIGrid.Arrangement.Horizontal;
        }

        if (arrangement == UIGrid.Arrangement.Horizontal)
        {
            m_fGridItemSize = uiGrid.cellWidth;
            // The integer cast floors, so a partial cell at the edge is not counted.
            m_nViewItemCount = (int)(uiPanel.GetViewSize().x / m_fGridItemSize);
        }
        else
        {
            m_fGridItemSize = uiGrid.cellHeight;
            m_nViewItemCount = (int)(uiPanel.GetViewSize().y / m_fGridItemSize);
        }
    }

    public void UpdateData(int nCount)
    {
        // Stops momentum so a drag in progress does not keep moving the view after it is
        // repositioned below.
        uiScrollView.StopMove();

        m_nTotalCount = nCount;
        // Converts items to rows; for example, 25 items with lineCount 4 give 7 rows.
        nCount = Mathf.CeilToInt((float)nCount / lineCount);

        // データ数に変更があった
        if (m_nDataCount != nCount)
        {
            // スクロールの要素数が減る場合はデータ数が増え、要素の位置がシフトしてしまうので位置を再計算
            if (m_nDataCount > nCount)
            {
                // There are fewer rows than before, so the window moves back to the top and cannot
                // point past the new end.
                m_nFirst = 0 - EXTRA_COUNT;
                m_nEnd = m_nFirst + viewItemTotal;
            }

            // 要素数更新
            m_nDataCount = nCount;
            
            // スクロール位置初期化
            if (arrangement == UIGrid.Arrangement.Vertical)
            {
                // Scroll limit past the start. For example, 20 rows, 4 visible and 100-unit cells
                // put it 1800 units from m_fLimitBegin, upward for vertical and leftward for
                // horizontal.
                m_fLimitEnd = m_fLimitBegin + m_fGridItemSize * (nCount - m_nViewItemCount + 2);
            }
            else
            {
                m_fLimitEnd = m_fLimitBegin - m_fGridItemSize * (nCount - m_nViewItemCount + 2);
            }
        }

        int nInit = 0;
        // RESET and TOTAL start at the top; nInit stays 0 for the clip step below.
        if (type == E_TYPE.RESET || type == E_TYPE.TOTAL)
        {
            m_nFirst = 0 - EXTRA_COUNT;
            m_nEnd = m_nFirst + viewItemTotal;
        }
        else
        {
            if (type == E_TYPE.LOAD)
            {
                // LOAD returns to the first visible row saved by the last shift.
                nInit = nSaveIndex;
            }
            else
            {
                if (sort == E_SORT.ASCENDING)
                {
                    nInit = nIndex;
                }
                else
                {
                    // Descending flips the requested index into a row position; for example, 20
                    // rows and nIndex 3 give row 16.
                    nInit = (m_nDataCount - 1) - m_nIndex;
                }

                switch (type)
                {
                    case E_TYPE.SET_INDEX_CENTER:
                        // Centers the row: with 5 visible rows, nInit 10 becomes 10 - 3 + 1 = 8,
                        // leaving rows 8 to 12 in view.
                        nInit = nInit - (int)Mathf.Ceil(m_nViewItemCount * 0.5f) + 1;
                        break;
                    case E_TYPE.SET_INDEX_END:
                        // Puts the row at the bottom: with 5 visible rows, nInit 10 becomes 6,
                        // showing rows 6 to 10.
                        nInit = nInit - m_nViewItemCount + 1;
                        break;
                }
            }

            // A start row outside the data, such as a negative one after centering near the top,
            // leaves the window where it was.
            if (nInit > -1 && nInit < nCount)
            {
                if (nInit >= (nCount - m_nViewItemCount))
                {
                    // Near the end, the window is pinned to the data's end. For example, 20 rows
                    // and 4 visible give m_nFirst 20 - 4 - 13 - 1 = 2, and the clip step below
                    // then shows rows 16 to 19.
                    m_nFirst = nCount - m_nViewItemCount - EXTRA_COUNT - 1;
                }
                else
                {
                    m_nFirst = nInit - EXTRA_COUNT;
                }

                m_nEnd = m_nFirst + viewItemTotal;
            }
        }

        // Row bound to the first pooled item. It is 0 while the window still overlaps the top
        // padding, and it is capped so the pool never runs past the last row; for example, 100
        // rows and 30 pool rows cap it at 70.
        int nDataIndex = (m_nFirst <= 0) ? 0 : m_nFirst;
        if (m_nFirst <= 0)
        {
            nDataIndex = 0;
        }
        else if (m_nFirst > (m_nDataCount - viewItemTotal))
        {
            nDataIndex = Mathf.Max(0, m_nDataCount - viewItemTotal);
        }
        else
        {
            nDataIndex = m_nFirst;
        }

        if (lineCount > 1)
        {
            // From here on, nDataIndex counts items, not rows.
            nDataIndex *= lineCount;
        }

        // 情報アップデート
        Vector3 vPosStart = Vector3.zero;
        // Walks the pool one row at a time. The inner loop advances nDataIndex across the rest of
        // the row, and the increment at the bottom moves it to the next row's first item; with
        // lineCount 3 it goes from 0 to 2, then to 3.
        for (int i = 0; i < m_listViewItem.Count; i += lineCount)
        {
            GUIBase cls = m_listViewItem[i];

            // A slot index at or past the item count means there are more slots than items, so
            // this slot and every later one are hidden.
            if (i < m_nTotalCount)
            {
                if (nDataIndex < m_nTotalCount)
                {
                    // アクティブに
                    if (!cls.gameObject.activeSelf)
                    {
                        cls.visible = true;
                    }

                    // データ設定
                    if (callbackSet != null)
                    {
                        // ソート方式
                        if (sort == E_SORT.ASCENDING)
                        {
                            callbackSet(nDataIndex, cls);
                        } 
                        else
                        {
                            // Descending mirrors nDataIndex against nCount, which by now holds the
                            // row count.
                            callbackSet((nCount - 1) - nDataIndex, cls);
                        }

                    }

                    // 位置設定
                    if (arrangement == UIGrid.Arrangement.Vertical)
                    {
                        // Rows run from the grid origin one cell apart: with lineCount 3, item 9
                        // is row 3, placed 3 cells along the scroll axis.
                        cls.tmCache.localPosition = Vector3.zero + Vector3.down * (nDataIndex / lineCount) * m_fGridItemSize;
                        vPosStart = cls.tmCache.localPosition;
                    }
                    else
                    {
                        cls.tmCache.localPosition = Vector3.zero + Vector3.right * (nDataIndex / lineCount) * m_fGridItemSize;
                        vPosStart = cls.tmCache.localPosition;
                    }

                    // Fills the rest of the row across the scroll axis, one cell per slot from the
                    // row head; slots past the last item are hidden.
                    for (int l = 1; l < lineCount; ++l)
                    {
                        if (i + l >= m_listViewItem.Count)
                        {
                            break;
                        }

                        cls = m_listViewItem[i + l];

                        ++nDataIndex;

                        if (nDataIndex < m_nTotalCount)
                        {
                            // アクティブに
                            if (!cls.gameObject.activeSelf)
                            {
                                cls.visible = true;
                            }

                            // データ設定
                            if (callbackSet != null)
                            {
                                // ソート方式
                                if (sort == E_SORT.ASCENDING)
                                {
                                    callbackSet(nDataIndex, cls);
                                }
                                else
                                {
                                    callbackSet((nCount - 1) - nDataIndex, cls);
                                }
                            }

                            // 位置設定
                            if (arrangement == UIGrid.Arrangement.Vertical)
                            {
                                // Vertical lists place a row's slots side by side to the right;
                                // horizontal lists stack them downward.
                                cls.tmCache.localPosition = vPosStart + Vector3.right * l * uiGrid.cellWidth;
                            }
                            else
                            {
                                cls.tmCache.localPosition = vPosStart + Vector3.down * l * uiGrid.cellHeight;
                            }
                        }
                        else
                        {
                            // 非アクティブに
                            if (cls.gameObject.activeSelf)
                            {
                                cls.visible = false;
                            }

                            continue;
                        }
                    }
                }
                else
                {
                    // 残りのビューアイテムは非アクティブに
                    for (int j = i; j < m_listViewItem.Count; ++j)
                    {
                        cls = m_listViewItem[j];
                        if (cls.gameObject.activeSelf)
                        {
                            cls.visible = false;
                        }
                    }

                    break;
                }
            }
            else
            {
                // 残りのビューアイテムは非アクティブに
                for (int j = i; j < m_listViewItem.Count; ++j)
                {
                    cls = m_listViewItem[j];
                    if (cls.gameObject.activeSelf)
                    {
                        cls.visible = false;
                    }
                }

                break;
            }

            ++nDataIndex;
        }

        // クリップオフセットを初期位置に
        if (m_nFirst < 0)
        {
            // The window is still in the top padding, so the start positions recorded by
            // ResetScroll are restored.
            uiPanel.clipOffset = m_vecInitOffset;
            uiScrollView.transform.localPosition = m_vecInitScrollViewPos;
            m_fScrollNow = scrollViewPos;
        }
        else
        {
            // クリップオフセット設定
            int index = 0;
            // Top visible row: the pinned end row when the request fell near the end, otherwise
            // m_nFirst + EXTRA_COUNT.
            if (nInit >= (nCount - m_nViewItemCount))
            {
                index = nCount - m_nViewItemCount;
            }
            else
            {
                index = m_nFirst + EXTRA_COUNT;
            }

            if (arrangement == UIGrid.Arrangement.Vertical)
            {
                // Shifts the clip offset and the scroll view by the same distance in opposite
                // directions, so the visible area stays in place on screen while the content moves
                // by index cells.
                uiPanel.clipOffset = m_vecInitOffset + Vector2.down * index * m_fGridItemSize;
                uiScrollView.transform.localPosition = m_vecInitScrollViewPos + Vector3.up * index * m_fGridItemSize;
            }
            else
            {
                uiPanel.clipOffset = m_vecInitOffset + Vector2.right * index * m_fGridItemSize;
                uiScrollView.transform.localPosition = m_vecInitScrollViewPos + Vector3.left * index * m_fGridItemSize;
            }

            // Re-syncs the scroll position so Update does not read the jump as scrolling and shift
            // the pool.
            m_fScrollNow = scrollViewPos;
        }

        // uiPanel更新有効に
        uiPanel.enabled = true;
    }

    /// <summary>
    /// スクロール情報初期化
    /// </summary>
    public void Init<T>() where T : GUIBase
    {
        // Hides items from an earlier call and empties the list, so the pool is rebuilt at the
        // current size.
        if (0 < m_listViewItem.Count)
        {
            for (int i = 0; i < m_listViewItem.Count; ++i)
            {
                m_listViewItem[i].Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            }
            m_listViewItem.Clear();
        }

        // 表示用オブジェクト生成
        for (int i = 0; i < viewItemTotal * lineCount; ++i)
        {
            // Creates one item per slot: viewItemTotal rows times lineCount, for example 30 rows
            // of 3 give 90 items, each parented to the grid with a reset transform.
            T cls = GSingletonMono<GUIManager>.Inst.GetPool<T>(GUIBase.E_SHOW_TYPE.Default);
            cls.tmCache.parent = uiGrid.transform;
            cls.tmCache.localPosition = Vector3.zero;
            cls.tmCache.localScale = Vector3.one;
            cls.tmCache.localRotation = Quaternion.identity;

            cls.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            m_listViewItem.Add(cls);
        }

        // 現在のドラッグエフェクトを取得しておく
        m_dragEffect = uiScrollView.dragEffect;    

        // Runs after the items exist, so the grid lays them out once and the start positions are
        // recorded from that layout.
        ResetScroll();

        uiPanel.enabled = false;
        // The panel stays off until UpdateData; the grid stays off because from here on the items
        // are placed by hand.
        uiGrid.enabled = false;
    }

    public void ResetScroll()
    {
        // Lays the items out in grid order and resets the scroll view, then records the clip
        // offset and scroll position that UpdateData restores when the window returns to the top.
        uiGrid.Reposition();

        uiScrollView.ResetPosition();

        m_vecInitOffset = uiPanel.clipOffset;
        m_vecInitScrollViewPos = uiScrollView.transform.localPosition;

        m_fScrollNow = scrollViewPos;

        // スクロール範囲の始点計算
        if (arrangement == UIGrid.Arrangement.Vertical)
        {
            m_fLimitBegin = scrollViewPos - m_fGridItemSize;
        }
        else
        {
            m_fLimitBegin = scrollViewPos + m_fGridItemSize;
        }

        // Moves the window back to the top: rows -13 up to viewItemTotal - 13, so the first
        // visible row is 0.
        m_nFirst = 0 - EXTRA_COUNT;
        m_nEnd = m_nFirst + viewItemTotal;
    }

    //---------------------------------------------------------------------------
    //| 処理                                                                   |
    //---------------------------------------------------------------------------
    private void Update()
    {
        // For a vertical list, scrollViewPos grows as the list moves toward later rows, so a rise
        // of one cell calls _ScrollDown and a drop calls _ScrollUp; horizontal is the reverse. At
        // most one shift per direction happens per frame, so a fast fling catches up over several
        // frames: with cell 100, m_fScrollNow 0 and position 250, it shifts at 100 and 200 on two
        // frames, then waits.
        if (arrangement == UIGrid.Arrangement.Vertical)
        {
            if ((m_fScrollNow - m_fGridItemSize) >= scrollViewPos)
            {
                // Stops at the top padding edge, where m_nFirst is -EXTRA_COUNT.
                if (m_nFirst > (0 - EXTRA_COUNT))
                {
                    m_fScrollNow -= m_fGridItemSize;
                    _ScrollUp();
                }
            }

            if ((m_fScrollNow + m_fGridItemSize) <= scrollViewPos)
            {
                // Stops once the window's end reaches EXTRA_COUNT rows past the data.
                if (m_nEnd < (m_nDataCount + EXTRA_COUNT))
                {
                    m_fScrollNow += m_fGridItemSize;
                    _ScrollDown();
                }
            }
        }
        else
        {
            if ((m_fScrollNow - m_fGridItemSize) >= scrollViewPos)
            {
                if (m_nEnd < (m_nDataCount + EXTRA_COUNT))
                {
                    m_fScrollNow -= m_fGridItemSize;
                    _ScrollDown();
                }
            }

            if ((m_fScrollNow + m_fGridItemSize) <= scrollViewPos)
            {
                if (m_nFirst > (0 - EXTRA_COUNT))
                {
                    m_fScrollNow += m_fGridItemSize;
                    _ScrollUp();
                }
            }
        }
    }

    /// <summary>
    /// Moves the window down one row. When the new m_nFirst is between 1 and m_nDataCount -
    /// viewItemTotal, it also moves the top row of items to just past the bottom row and binds it
    /// to row m_nEnd - 1. Outside that range only the counters move, so padding rows are kept at
    /// both ends; for example, the first 13 steps from -13 recycle nothing. _ScrollUp uses the
    /// mirrored range, so each of its steps exactly undoes one of these.
    /// </summary>
    private void _ScrollDown()
    {
        m_nEnd++;
        m_nFirst++;

        if (m_nFirst > 0 && m_nFirst <= (m_nDataCount - viewItemTotal))
        {
            GUIBase cls = m_listViewItem[0];
            m_listViewItem.RemoveAt(0);

            if (arrangement == UIGrid.Arrangement.Horizontal)
            {
                // Only the scroll-axis coordinate of the last item is kept, so the new row head
                // sits one cell further on and at zero on the other axis.
                cls.tmCache.localPosition = Vector3.right * m_listViewItem[m_listViewItem.Count - 1].tmCache.localPosition.x
                    + Vector3.right * m_fGridItemSize;
            }
            else
            {
                cls.tmCache.localPosition = Vector3.up * m_listViewItem[m_listViewItem.Count - 1].tmCache.localPosition.y
                    + Vector3.down * m_fGridItemSize;
            }

            if (callbackSet != null)
            {
                if (sort == E_SORT.ASCENDING)
                {
                    // The new row is m_nEnd - 1, and its first item index is that row times
                    // lineCount; with lineCount 3, row 31 starts at item 93. That row always
                    // exists, because the range check keeps m_nEnd - 1 below m_nDataCount.
                    callbackSet(((m_nEnd - 1) * lineCount), cls);
                }
                else
                {
                    callbackSet((m_nDataCount - 1) - (m_nEnd - 1), cls);
                }
            }

            // ライン数に応じて追加と位置を設定する
            m_listViewItem.Add(cls);
            // The rest of the old top row follows the head across the scroll axis. A slot is
            // hidden when its item index is past the last item, as happens in a partial final row.
            for (int l = 1; l < lineCount; ++l)
            {
                GUIBase clsLine = m_listViewItem[0];
                m_listViewItem.RemoveAt(0);

                if (arrangement == UIGrid.Arrangement.Horizontal)
                {
                    clsLine.tmCache.localPosition = cls.tmCache.localPosition + Vector3.down * uiGrid.cellHeight * l;
                }
                else
                {
                    clsLine.tmCache.localPosition = cls.tmCache.localPosition + Vector3.right * uiGrid.cellWidth * l;
                }

                m_listViewItem.Add(clsLine);

                if (((m_nEnd - 1) * lineCount) + l < m_nTotalCount)
                {
                    // アクティブに
                    if (!clsLine.gameObject.activeSelf)
                    {
                        clsLine.visible = true;
                    }

                    // データ設定
                    if (callbackSet != null)
                    {
                        // ソート方式
                        if (sort == E_SORT.ASCENDING)
                        {
                            callbackSet(((m_nEnd - 1) * lineCount) + l, clsLine);
                        }
                        else
                        {
                            callbackSet((m_nDataCount - 1) - (m_nEnd - 1), clsLine);
                        }
                    }
                }
                else
                {
                    // 非アクティブに
                    clsLine.visible = false;
                }
            }
        }

        // Saves the first visible row, which the LOAD type reads back.
        nSaveIndex = (m_nFirst + EXTRA_COUNT);
    }

    private void _ScrollUp()
    {
        m_nFirst--;
        m_nEnd--;

        // Mirror of _ScrollDown: it recycles only when the new m_nFirst is from 0 to m_nDataCount
        // - viewItemTotal - 1, taking the bottom row of items and placing it one cell before the
        // top row.
        if (m_nFirst < (m_nDataCount - viewItemTotal) && m_nFirst >= 0)
        {
            // Index of the last pool slot. The list returns to the same size after each remove and
            // insert, so this still names the last slot in the loop below.
            int nIndex = m_listViewItem.Count - 1;
            GUIBase cls = m_listViewItem[nIndex];
            if (!cls.gameObject.activeSelf)
            {
                cls.visible = true;
            }

            m_listViewItem.RemoveAt(nIndex);

            if (arrangement == UIGrid.Arrangement.Horizontal)
            {
                cls.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.left * m_fGridItemSize;
            }
            else
            {
                cls.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.up * m_fGridItemSize;
            }

            if (callbackSet != null)
            {
                if (sort == E_SORT.ASCENDING)
                {
                    // Row m_nFirst is never the last data row here, because m_nFirst stays below
                    // m_nDataCount - viewItemTotal. Every slot in it therefore has data and is
                    // shown without an item-count check.
                    callbackSet(m_nFirst * lineCount, cls);
                }
                else
                {
                    callbackSet((m_nDataCount - 1) - (m_nFirst), cls);
                }
            }

            //ライン数に応じて追加と位置を設定する
            m_listViewItem.Insert(0, cls);
            // Takes the remaining bottom-row items from the end and inserts them at positions 1 to
            // lineCount - 1, offset from the new head, keeping the row in order at the front of
            // the list.
            for (int l = 1; l < lineCount; ++l)
            {
                cls = m_listViewItem[nIndex];
                if (!cls.gameObject.activeSelf)
                {
                    cls.visible = true;
                }

                m_listViewItem.RemoveAt(nIndex);

                if (arrangement == UIGrid.Arrangement.Horizontal)
                {
                    cls.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.down * uiGrid.cellHeight * l;
                }
                else
                {
                    cls.tmCache.localPosition = m_listViewItem[0].tmCache.localPosition + Vector3.right * uiGrid.cellWidth * l;
                }

                if (callbackSet != null)
                {
                    if (sort == E_SORT.ASCENDING)
                    {
                        callbackSet(((m_nFirst * lineCount) + l), cls);
                    }
                    else
                    {
                        callbackSet((m_nDataCount - 1) - (m_nFirst), cls);
                    }
                }

                m_listViewItem.Insert(l, cls);
            }
        }

        nSaveIndex = (m_nFirst + EXTRA_COUNT);
    }
}
