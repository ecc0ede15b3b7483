/*
 * Drives a UIPanel clip rectangle as a spotlight over a target. Each Update centres the clip on
 * the target, then acts on the E_DIR set through dir. Forward shrinks the clip from oversized to
 * RECT_SIZE and moves to Loop. Reverse grows it back and moves to None. Loop pulses it between
 * RECT_SIZE and a slightly larger size. callbackEnd reports when Forward or Reverse finishes.
 */
using System;
using UnityEngine;

public class GUIGuideRect : MonoBehaviour
{
    public enum E_DIR
    {
        None,
        Forward,
        Reverse,
        Loop,
        Total,
    }

    public UIPanel uiPanel;
    Transform m_tmTarget;
    public float RECT_ANI_DURATION = 0.2f;
    public float RECT_LOOP_DURATION = 0.5f;

    public float RECT_SIZE = 128.0f;
    public float RECT_LOOP_SCALE_SIZE = 1.05f;

    float m_fTime;
    float m_fLoop;
    E_DIR m_eDir;
    /// <summary>
    /// Loop pulse direction: true while growing toward m_vClipLoop, false while shrinking back.
    /// </summary>
    bool m_IsDir;

    Vector4 m_vClipSrc = Vector4.zero;
    Vector4 m_vClipDst = Vector4.zero;
    Vector4 m_vClipLoop = Vector4.zero;

    Vector3 m_vLocalPos = Vector3.zero;
    public bool unscaledTime = false;
    bool m_IsUI = true;

    public Action<E_DIR> callbackEnd
    {
        get;
        set;
    }

    public Transform target
    {
        set { m_tmTarget = value; }
    }

    public Vector3 localPos
    {
        set { m_vLocalPos = value; }
    }

    public bool isUI
    {
        set { m_IsUI = value; }
    }

    /// <summary>
    /// Setting dir restarts both timers and starts any pulse growing.
    /// </summary>
    public E_DIR dir
    {
        set
        {
            m_eDir = value;
            m_fTime = 0.0f;
            m_fLoop = 0.0f;

            m_IsDir = true;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (null == m_tmTarget)
            return;
        Vector3 scale = UIRoot.list[0].transform.localScale;

        Vector3 vecTargetPos = m_vLocalPos + m_tmTarget.position;
        // For non-UI targets the world point goes through the main camera to screen space and back
        // out through the UI camera, so it lands in UI space.
        vecTargetPos = m_IsUI ? vecTargetPos : UICamera.currentCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(vecTargetPos));
        // The clip is centred by converting the point into the panel's local space.
        Vector2 vecWorldToStage = uiPanel.cachedTransform.InverseTransformPoint(vecTargetPos);
        uiPanel.clipOffset = vecWorldToStage;

        switch (m_eDir)
        {
            case E_DIR.None:
                break;
            case E_DIR.Forward:
                // Time is read before it is advanced and is clamped to 0..1, so the last frame may
                // stop just short of the destination before Loop starts from m_vClipDst.
                uiPanel.baseClipRegion = Vector4.Lerp(m_vClipSrc, m_vClipDst, Mathf.Clamp01(m_fTime / RECT_ANI_DURATION));
                m_fTime += unscaledTime ? Time.unscaledDeltaTime : Time.smoothDeltaTime;
                if (RECT_ANI_DURATION <= m_fTime)
                {
                    m_eDir = E_DIR.Loop;
                    if (null != callbackEnd)
                        callbackEnd(E_DIR.Forward);
                }
                break;
            case E_DIR.Reverse:
                uiPanel.baseClipRegion = Vector4.Lerp(m_vClipDst, m_vClipSrc, Mathf.Clamp01(m_fTime / RECT_ANI_DURATION));
                m_fTime += unscaledTime ? Time.unscaledDeltaTime : Time.smoothDeltaTime;
                if (RECT_ANI_DURATION <= m_fTime)
                {
                    m_eDir = E_DIR.None;
                    if (null != callbackEnd)
                        callbackEnd(E_DIR.Reverse);
                }
                break;
            case E_DIR.Loop:
                // The pulse always uses unscaled time, whatever unscaledTime says.
                uiPanel.baseClipRegion = Vector4.Lerp(m_vClipDst, m_vClipLoop, Mathf.Clamp01(m_fLoop / RECT_LOOP_DURATION));
                if (m_IsDir)
                {
                    m_fLoop += Time.unscaledDeltaTime;
                    if (RECT_LOOP_DURATION <= m_fLoop)
                    {
                        m_fLoop = RECT_LOOP_DURATION;
                        m_IsDir = false;
                    }
                }
                else
                {
                    m_fLoop -= Time.unscaledDeltaTime;
                    if (0.0f >= m_fLoop)
                    {
                        m_fLoop = 0.0f;
                        m_IsDir = true;
                    }
                }

                break;
        }
    }

    private void OnEnable()
    {
        // Only width and height are set; x and y stay zero because the centre comes from
        // clipOffset. The start size is twice the screen width on both axes, e.g. 3840 on a
        // 1920-wide screen, so the spotlight begins covering everything.
        m_vClipSrc.z = Screen.width * 2;
        m_vClipSrc.w = Screen.width * 2;
        m_vClipDst.z = RECT_SIZE;
        m_vClipDst.w = RECT_SIZE;
        // With the defaults, 128 × 1.05 gives a pulse peak of 134.4.
        m_vClipLoop.z = m_vClipDst.z * RECT_LOOP_SCALE_SIZE;
        m_vClipLoop.w = m_vClipDst.w * RECT_LOOP_SCALE_SIZE;

        m_fTime = 0.0f;

        // Applies the current state right away so the clip is correct on the first enabled frame.
        Update();
    }
}
