/*
 * Sorts the screen aspect ratio into coarse buckets and holds the camera used for UI fitting.
 * ratio is static and reads Camera.main, falling back to the stored g_fAspect when no main camera
 * exists. The camera property caches UICamera.mainCamera, or Camera.main when that is null.
 */
using UnityEngine;

public sealed class SAUIFitManager : GSingletonMono<SAUIFitManager> {
    #region Const

    private static float g_fAspect = 0;

    #endregion
    #region Enum

    public enum E_RATIO : int {
        _18x9,
        _16x9,
        _16x10,
        _4x3,
        _IPhoneX,

        Total
    }

    #endregion
    #region Var

    private Camera m_camMain;

    #endregion
    #region Property

    public System.Action callbackResize { get; set; }

    /// <summary>
    /// Resolved lazily; while both sources are null, each access tries again.
    /// </summary>
    private Camera camera {
        get {
            if (null != m_camMain) {
                return m_camMain;
            }

            m_camMain = UICamera.mainCamera;
            if (null == m_camMain) {
                m_camMain = Camera.main;
            }
            return m_camMain;
        }
    }

    public static E_RATIO ratio {
        get {
            // Thresholds are tested from widest down. A 1920x1080 aspect of about 1.778 fails 2.1
            // and 1.99 but passes 1.7, giving _16x9, while 1.333 gives _4x3. Anything at or below
            // 1.28, including a fallback of 0, also returns _16x9.
            float fAspect = (null == Camera.main) ? g_fAspect : Camera.main.aspect;
            if (2.1f < fAspect) {
                return E_RATIO._IPhoneX;
            }
            else if (1.99f < fAspect) {
                return E_RATIO._18x9;
            }
            else if (1.7f < fAspect) {
                return E_RATIO._16x9;
            }
            else if (1.59f < fAspect) {
                return E_RATIO._16x10;
            }
            else if (1.28f < fAspect) {
                return E_RATIO._4x3;
            }
            return E_RATIO._16x9;
        }
    }

    #endregion

    public override void Awake() {
        base.Awake();
        m_camMain = UICamera.mainCamera;
    }
}
