/*
 * Animates a set of GUIDropdownItem entries opening or closing one after another along a chosen
 * grid axis. Awake lays each item one cell further out than the last and gives it a from/to pair
 * one cell apart. Onclick restarts the PlayDropMenu coroutine, which walks m_nIndex forward when
 * opening or backward when closing, sliding one item per step. An optional arrow sprite is
 * mirrored vertically to show the state.
 */
using System.Collections;
using UnityEngine;

public class GUIDropdown : MonoBehaviour
{
    public enum E_DIRECTION
    {
        Down,
        Up,
        Right,
        Left,
        Total
    }

    public enum E_STATE_START
    {
        Open,
        Close,
        Total
    }

    public enum E_TYPE
    {
        Continue,
        Delay,
        Spring,
        Total
    }

    public UIGrid uiGrid;

    public E_STATE_START eStateStart;
    public E_TYPE eType = E_TYPE.Delay;
    public E_DIRECTION eDirection;

    public LeanTweenType leanType = LeanTweenType.linear;

    public GUIDropdownItem[] arrItem;

    public UISprite uiSprite;

    public float fDuration = 2.0f;
    public float fDelay = 0.3f;

    /// <summary>
    /// Next item the coroutine moves; if the coroutine is stopped mid-run the index stays where it
    /// was, so a click mid-animation reverses starting from that item.
    /// </summary>
    private int m_nIndex;
    private float m_fCell;
    /// <summary>
    /// Scale that mirrors the arrow sprite vertically for the closed state.
    /// </summary>
    private Vector3 m_vecDown = new Vector3(1.0f, -1.0f, 1.0f);

    private bool m_isOpen = true;
    private Vector3 m_vecDirection = Vector3.zero;

    private void Awake()
    {
        if (null == uiGrid)
            return;

        if (arrItem.Length <= 0)
            arrItem = GetComponentsInChildren<GUIDropdownItem>();
        if (arrItem.Length <= 0)
            return;

        // E_DIRECTION.Total matches no case, leaving the cell size and direction at zero.
        switch (eDirection)
        {
            case E_DIRECTION.Down:
                m_fCell = uiGrid.cellHeight;
                m_vecDirection = Vector3.down;
                break;
            case E_DIRECTION.Up:
                m_fCell = uiGrid.cellHeight;
                m_vecDirection = Vector3.up;
                break;
            case E_DIRECTION.Left:
                m_fCell = uiGrid.cellWidth;
                m_vecDirection = Vector3.left;
                break;
            case E_DIRECTION.Right:
                m_fCell = uiGrid.cellWidth;
                m_vecDirection = Vector3.right;
                break;
        }

        uiGrid.transform.localPosition = Vector3.zero;

        if (eStateStart == E_STATE_START.Open)
        {
            m_nIndex = arrItem.Length - 1;
            m_isOpen = true;
            if (null != uiSprite)
                uiSprite.transform.localScale = Vector3.one;
        }
        else
        {
            m_nIndex = 0;
            m_isOpen = false;
            if (null != uiSprite)
                uiSprite.transform.localScale = m_vecDown;
        }

        // Example: Down with cellHeight 40 puts item 0 at (0,-40) moving (0,0) to (0,-40), and
        // item 1 at (0,-80) moving (0,-40) to (0,-80), so each item slides out from behind the
        // previous one.
        for (int i = 0; i < arrItem.Length; ++i)
        {
            // 시작위치 계산 및 할당
            arrItem[i].transform.localPosition = m_vecDirection * (i + 1) * m_fCell;
            // 보간 좌표 계산 및 할당
            arrItem[i].from = m_vecDirection * i * m_fCell;
            arrItem[i].to = m_vecDirection * (i + 1) * m_fCell;

            arrItem[i].duration = fDuration;
            arrItem[i].gameObject.SetActive(m_isOpen);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator PlayDropMenu()
    {
        // 열기
        if (!m_isOpen)
        {
            // The flag flips before the loop, so a click during the animation takes the other
            // branch.
            m_isOpen = !m_isOpen;
            while (m_nIndex < arrItem.Length)
            {
                // Down and Up are the first two enum values, so a value below 2 below means a
                // vertical move.
                arrItem[m_nIndex].leanType = leanType;
                arrItem[m_nIndex].gameObject.SetActive(m_isOpen);
                // 상하일 경우
                if (2 > (int)eDirection)
                    arrItem[m_nIndex].SetMoveLocalY(arrItem[m_nIndex].from, arrItem[m_nIndex].to, fDuration / arrItem.Length);
                else
                    arrItem[m_nIndex].SetMoveLocalX(arrItem[m_nIndex].from, arrItem[m_nIndex].to, fDuration / arrItem.Length);
                // Each item gets an equal share of fDuration, e.g. 2 s over 4 items is 0.5 s each,
                // plus fDelay between items in Delay mode.
                yield return new WaitForSeconds(fDuration / arrItem.Length);
                if (E_TYPE.Delay == eType)
                    yield return new WaitForSeconds(fDelay);

                ++m_nIndex;
            }
            // Leaves the index on the last item so the next run closes from the outermost one.
            m_nIndex = arrItem.Length - 1;
        }
        // 닫기
        else
        {
            m_isOpen = !m_isOpen;
            while (m_nIndex >= 0)
            {
                arrItem[m_nIndex].leanType = leanType;
                // 상하일 경우
                if (2 > (int)eDirection)
                    arrItem[m_nIndex].SetMoveLocalY(arrItem[m_nIndex].to, arrItem[m_nIndex].from, fDuration / arrItem.Length);
                else
                    arrItem[m_nIndex].SetMoveLocalX(arrItem[m_nIndex].to, arrItem[m_nIndex].from, fDuration / arrItem.Length);
                yield return new WaitForSeconds(fDuration / arrItem.Length);
                // Closing hides the item only after its slide back has had time to finish.
                arrItem[m_nIndex].gameObject.SetActive(m_isOpen);
                if (E_TYPE.Delay == eType)
                    yield return new WaitForSeconds(fDelay);

                --m_nIndex;
            }
            // Back on the first item, ready to open again.
            m_nIndex = 0;
        }
    }

    public void Onclick()
    {
        // Stopping first keeps two runs from driving the same index at once.
        StopAllCoroutines();
        StartCoroutine(PlayDropMenu());
        if (null != uiSprite)
        {
            // The arrow flips on each click on its own, independently of the coroutine, so it
            // stays in step only because Awake sets it from eStateStart.
            if (uiSprite.transform.localScale == Vector3.one)
                uiSprite.transform.localScale = m_vecDown;
            else
                uiSprite.transform.localScale = Vector3.one;
        }
    }
}
