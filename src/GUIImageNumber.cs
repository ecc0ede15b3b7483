/*
 * Draws an integer as a row of atlas sprites, one per character of its decimal text. Child
 * UISprites act as a pool: the number setter hides them all, _GetSprite hands back the first
 * hidden one or creates a new child, and the chosen sprites are laid out left to right by width
 * and then shifted by the pivot. Changing format or pivot marks the layout dirty and re-runs the
 * setter so the same number is redrawn.
 */
using System.Collections.Generic;
using UnityEngine;

// 목적 : 숫자를 스프라이트로 보여줌
[ExecuteInEditMode]
public class GUIImageNumber : MonoBehaviour
{
    public enum E_PIVOT
    {
        Left,
        Center,
        Right,
        Total
    }

    [SerializeField]
    private UIAtlas m_uiAtlas;
    [SerializeField]
    private int m_nDepth;
    [SerializeField]
    private int m_nNumber;
    [SerializeField]
    private string m_strFormat = string.Empty;
    [SerializeField]
    private E_PIVOT m_ePivot = E_PIVOT.Total;
    private Transform m_tmCache;

    List<UISprite> m_listItem = new List<UISprite>();
    /// <summary>
    /// Sprites showing the current number, in display order; a subset of m_listItem.
    /// </summary>
    List<UISprite> m_listNumber = new List<UISprite>();

    /// <summary>
    /// Forces the next number assignment to rebuild even if the value is unchanged; starts true, so
    /// the first assignment always draws.
    /// </summary>
    private bool m_IsUpdate = true;

    public string format
    {
        get { return m_strFormat; }
        set
        {
            if (m_strFormat != value)
            {
                m_strFormat = value;
                m_IsUpdate = true;
                number = m_nNumber;
            }
        }
    }

    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
                m_tmCache = transform;
            return m_tmCache;
        }
    }

    public List<UISprite> listItem
    {
        get
        {
            // Walks backwards so RemoveAt does not shift entries still to be checked, dropping
            // pooled sprites whose objects have been destroyed.
            int _nCount = m_listItem.Count;
            while (0 < _nCount)
            {
                UISprite _uiSprite = m_listItem[--_nCount];
                if (null == _uiSprite)
                    m_listItem.RemoveAt(_nCount);
            }
            return m_listItem;
        }
    }

    public int number
    {
        get { return m_nNumber; }
        set
        {
            if (m_nNumber != value || m_IsUpdate)
            {
                m_nNumber = value;
                // A negative value keeps its '-' sign, which also gets a sprite named through the
                // format.
                string _strNumber = value.ToString();
                Vector3 _vecLocalPos = Vector3.zero;
                float _fSumWidth = 0.0f;
                for (int i = 0, max = listItem.Count; i < max; ++i)
                    m_listItem[i].gameObject.SetActive(false);

                m_listNumber.Clear();
                for (int i = 0, max = _strNumber.Length; i < max; ++i)
                {
                    UISprite uiSprite = _GetSprite();
                    // The character is inserted into m_strFormat; e.g. format "num_{0}" with 305
                    // gives num_3, num_0 and num_5.
                    uiSprite.spriteName = string.Format(m_strFormat, _strNumber[i]);
                    uiSprite.depth = m_nDepth;
                    // Sizes the sprite from its atlas image, so the width summed below matches
                    // that image.
                    uiSprite.MakePixelPerfect();
                    uiSprite.cachedTransform.localPosition = _vecLocalPos;
                    uiSprite.gameObject.SetActive(true);
                    _fSumWidth += uiSprite.width;

                    m_listNumber.Add(uiSprite);
                }

                m_IsUpdate = false;
                // Example: widths 20, 18 and 20 sum to 58; Center starts at -29, placing the
                // characters at -29, -9 and 9. Left and the default Total both start at 0.
                switch (m_ePivot)
                {
                    case E_PIVOT.Left:
                        _vecLocalPos.x = 0;
                        break;
                    case E_PIVOT.Center:
                        _vecLocalPos.x = -(_fSumWidth / 2.0f);
                        break;
                    case E_PIVOT.Right:
                        _vecLocalPos.x = -(_fSumWidth);
                        break;
                }

                for (int i = 0, max = m_listNumber.Count; i < max; ++i)
                {
                    // Sprites made by _GetSprite have a left pivot, so localPosition marks their
                    // left edge and adding widths packs them edge to edge.
                    m_listNumber[i].cachedTransform.localPosition = _vecLocalPos;
                    _vecLocalPos.x += m_listNumber[i].width;
                }
            }
        }
    }

    public E_PIVOT pivot
    {
        get { return m_ePivot; }
        set
        {
            if (m_ePivot != value)
            {
                m_ePivot = value;
                m_IsUpdate = true;
                number = m_nNumber;
            }
        }
    }

    public int depth
    {
        get { return m_nDepth; }
        set
        {
            if (m_nDepth != value)
            {
                m_nDepth = value;
                // Only the sprites on display are updated; hidden pooled ones get the depth when
                // they are next used.
                for (int i = 0, max = m_listNumber.Count; i < max; ++i)
                    m_listNumber[i].depth = m_nDepth;
            }
        }
    }

    void Start()
    {
    }

    void Awake()
    {
        // Existing child sprites seed the pool, so children already under the object are reused
        // before new ones are created.
        for (int i = 0; i < tmCache.childCount; ++i)
        {
            Transform _tmChild = tmCache.GetChild(i);
            UISprite _uiSprite = _tmChild.GetComponent<UISprite>();
            if (null != _uiSprite)
                m_listItem.Add(_uiSprite);
        }
    }

    UISprite _GetSprite()
    {
        // Because the number setter hides every pooled sprite first, reuse proceeds from the start
        // of the list.
        for (int i = 0, max = m_listItem.Count; i < max; ++i)
        {
            if (!m_listItem[i].gameObject.activeSelf)
                return m_listItem[i];
        }
        GameObject _goItem = new GameObject();
        Transform _tmItem = _goItem.transform;
        UISprite _uiSprite = _goItem.AddComponent<UISprite>();
        _tmItem.parent = tmCache;
        _uiSprite.atlas = m_uiAtlas;
        _uiSprite.pivot = UIWidget.Pivot.Left;

        m_listItem.Add(_uiSprite);

        return _uiSprite;
    }
}
