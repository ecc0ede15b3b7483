/*
 * Turns its object to the main camera's rotation every frame, so it faces the same way as the
 * camera.
 */
using UnityEngine;

// 빌보드 UI 기능
public class GUIBillboard : MonoBehaviour
{
    Transform m_tmCache = null;
    Camera m_camera = null;
    Transform m_tmCamera = null;

    #region properties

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

    private Camera mainCamera
    {
        get
        {
            if (null == m_camera)
            {
                // tag MainCamera 로 체크 Can't find, 할당X
                m_camera = Camera.main;
            }
            return m_camera;
        }
    }

    public Transform tmCamera
    {
        get
        {
            if (null == m_tmCamera && null != mainCamera)
            {
                m_tmCamera = mainCamera.transform;
            }
            return m_tmCamera;
        }
    }

    #endregion

    void Update()
    {
        if(null == tmCamera)
        {
            return;
        }

        tmCache.rotation = tmCamera.rotation;
    }
}
