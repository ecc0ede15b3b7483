/*
 * Shakes a transform, the main camera by default, to random points in a sphere for shakeTime
 * seconds each time this component is enabled. It then disables itself, which puts the transform
 * back at the position captured on enable.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GCameraShakeSphere : MonoBehaviour
{
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1f;
    public Transform tmCamera;
    public bool autoDecrease = true;
    public bool x = true;
    public bool y = true;
    public bool z = true;
    public float shakeTime;


    public Transform tmCache
    {
        get
        {
            if (null == tmCamera && null != Camera.main)
                tmCamera = Camera.main.transform;
            return tmCamera;
        }
        set
        {
            tmCamera = value;
        }
    }

    private Vector3 m_vPos = Vector3.zero;      // 카메라 기준좌표

    private float m_fShakeTime;
    private Animator m_arCameraAnimator;
    public Animator arCameraAnimator
    {
        get
        {
            if (null == m_arCameraAnimator)
                m_arCameraAnimator = GetComponent<Animator>();
            return m_arCameraAnimator;
        }
        set
        {
            m_arCameraAnimator = value;
        }
    }

    void OnEnable()
    {
        // Re-enabling restarts the full shake from the current position.
        m_vPos = tmCache.localPosition;
        m_fShakeTime = shakeTime;
    }

    void OnDisable()
    {
        if (null != tmCache)
            tmCache.localPosition = m_vPos;
    }

    void Update()
    {
        // 게임에 TimeScale을 0으로 설정한 경우 Shake 안함
        if (Mathf.Approximately(Time.timeScale, 0f))
        {
            return;
        }

        if (0.0f < m_fShakeTime)
        {
            // Remaining time is clamped to 1, so the shake runs at full strength until one second
            // is left and then fades linearly; for example, 0.25 s left gives a quarter.
            float fAmount = autoDecrease ? Mathf.Clamp01(m_fShakeTime) : 1.0f;
            Vector3 vUnit = Random.insideUnitSphere;
            // Disabled axes get no offset.
            if (!x)
                vUnit.x = 0.0f;
            if (!y)
                vUnit.y = 0.0f;
            if (!z)
                vUnit.z = 0.0f;

            // localPosition은 local좌표가 world좌표계와 일치할 경우에만 유효.
            // 그렇지 않을 경우 transform.position 변경!
            tmCache.localPosition = m_vPos + vUnit * shakeAmount * fAmount;

            m_fShakeTime -= Time.smoothDeltaTime;
        }
        else
        {
            enabled = false;
        }
    }
}
