/*
 * Positions a guide arrow in one of three ways: following a UI object's transform each frame,
 * handing a world target to uiWorldToScreen, or sitting at a fixed local position.
 */
using UnityEngine;

public class GUIGuideArrow : GUIBase
{
    public GUIWorldToScreen uiWorldToScreen;
    Transform m_tmTarget;

    public GameObject targetUI
    {
        set
        {
            if (null != value)
            {
                m_tmTarget = value.transform;
                enabled = true;
                uiWorldToScreen.enabled = false;

                // Runs once right away so the arrow is placed in this frame rather than the next.
                Update();
            }
            else
            {
                m_tmTarget = null;
            }
        }
    }

    public Transform target
    {
        set
        {
            if (null != value)
            {
                tmCache.localPosition = Vector3.zero;
                tmCache.localScale = Vector3.one;
                uiWorldToScreen.target = value;
                uiWorldToScreen.enabled = true;
            }
        }
    }

    public Vector3 targetPos
    {
        set
        {
            m_tmTarget = null;
            tmCache.localPosition = value;
            tmCache.localScale = Vector3.one;
        }
    }

    private void Update()
    {
        // The component disables itself when there is nothing to follow or uiWorldToScreen has
        // taken over, so setting targetUI is what turns it back on.
        if (null == m_tmTarget || uiWorldToScreen.enabled)
        {
            enabled = false;
            return;
        }

        transform.position = m_tmTarget.transform.position;
        transform.localScale = Vector3.one;
    }
}
