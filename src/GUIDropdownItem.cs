/*
 * Holds one dropdown entry's tween settings, written by GUIDropdown, and slides the entry along
 * one axis with LeanTween.
 */
using UnityEngine;

public class GUIDropdownItem : MonoBehaviour
{
    private LeanTweenType m_leanType = LeanTweenType.linear;
    private float m_fDuration;

    private LTDescr m_ltDescr;

    private int m_nID;

    private Vector3 m_vecFrom = Vector3.zero;
    private Vector3 m_vecTo = Vector3.zero;

    public LeanTweenType leanType
    {
        get { return m_leanType; }
        set { m_leanType = value; }
    }

    public int id
    {
        get { return m_nID; }
        set { m_nID = value; }
    }

    public LTDescr ltDescr
    {
        get { return m_ltDescr; }
        set { m_ltDescr = value; }
    }

    public Vector3 from
    {
        get { return m_vecFrom; }
        set { m_vecFrom = value; }
    }

    public Vector3 to
    {
        get { return m_vecTo; }
        set { m_vecTo = value; }
    }

    public float duration
    {
        get { return m_fDuration; }
        set { m_fDuration = value; }
    }

    /// <summary>
    /// Snaps to the whole from vector first, so the axes not tweened take their values from it;
    /// only to.y is animated, eased by leanType, and the tween descriptor is kept in ltDescr.
    /// </summary>
    public void SetMoveLocalY(Vector3 from, Vector3 to, float duration)
    {
        transform.localPosition = from;
        ltDescr = LeanTween.moveLocalY(gameObject, to.y, duration).setEase(leanType);
    }

    public void OnStartCB()
    {

    }

    public void OnComplete()
    {

    }

    /// <summary>
    /// Same snap, then tweens only x toward to.x; unlike the Y version it sets no ease and keeps no
    /// descriptor.
    /// </summary>
    public void SetMoveLocalX(Vector3 from, Vector3 to, float duration)
    {
        transform.localPosition = from;
        LeanTween.moveLocalX(gameObject, to.x, duration);
    }
}
