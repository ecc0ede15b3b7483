/*
 * Keeps a UI object over a world transform. Each LateUpdate projects the target's position plus an
 * offset through the main camera to the viewport, then back into world space through the UI
 * camera. Missing cameras or a missing target hide the object with zero scale, as does the time
 * between enable and the first LateUpdate.
 */
using UnityEngine;

[AddComponentMenu("Soltevo/UI/GUIWorldToScreen")]
[ExecuteInEditMode]
public class GUIWorldToScreen : MonoBehaviour
{
    private Transform m_tmCache;

    private Transform m_tmTarget = null;

    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }

            return m_tmCache;
        }
    }

    public Transform target
    {
        get
        {
            return m_tmTarget;
        }
        set
        {
            m_tmTarget = value;
        }
    }

    /// <summary>
    /// Camera.main is looked up once and then cached.
    /// </summary>
    Camera m_cameraMain = null;
    Camera cameraMain
    {
        get
        {
            if (null == m_cameraMain)
            {
                m_cameraMain = Camera.main;
            }

            return m_cameraMain;
        }
    }

    Camera m_cameraUI = null;
    Camera cameraUI
    {
        get
        {
            if (null == m_cameraUI)
            {
                // Prefers GUIManager.uiCameraMain when any UICamera is registered, otherwise the
                // current UICamera; the result is cached.
                if (0 < UICamera.list.size)
                {
                    m_cameraUI = GUIManager.uiCameraMain;
                }
                else
                {
                    m_cameraUI = UICamera.currentCamera;
                }
            }

            return m_cameraUI;
        }
    }

    //---------------------------------------------------------------------------
    //| ワールド座標からUI座標へのオフセット                                    |
    //---------------------------------------------------------------------------
    private Vector3 m_vWolrdLocalPos = Vector3.zero;
    /// <summary>
    /// World-space offset added to the target's position before projecting.
    /// </summary>
    public Vector3 wolrdLocalPos
    {
        set { m_vWolrdLocalPos = value; }
    }

    //---------------------------------------------------------------------------
    //| 処理                                                                   |
    //---------------------------------------------------------------------------
    private void LateUpdate()
    {
        // The property reads here fill the cached camera fields that the else branch uses
        // directly.
        if (null == cameraMain || null == cameraUI || null == m_tmTarget)
        {
            tmCache.localScale  = Vector3.zero;
        }
        else
        {
            Vector3 vec         = m_cameraMain.WorldToViewportPoint(m_tmTarget.position + m_vWolrdLocalPos);
            Vector3 vec2        = m_cameraUI.ViewportToWorldPoint(vec);
            // Depth is dropped so the object sits on the UI plane, and scale is restored to show
            // it.
            vec2.z              = 0.0f;

            tmCache.position    = vec2;
            tmCache.localScale  = Vector3.one;
        }
    }

    private void OnEnable()
    {
        // Stays hidden until LateUpdate first places it, so it never shows for a frame at a stale
        // position.
        tmCache.localScale  = Vector3.zero;
    }
}
