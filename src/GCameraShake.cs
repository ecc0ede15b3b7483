/*
 * Shakes a transform, the main camera unless another is set, by hopping it between two opposite
 * offsets a fixed number of times after a start delay, then returns it to its base position.
 * Setting shake to true records the base, resets the counters and enables the component. Update
 * advances one step per shake interval and disables the component once shaking ends. OnDisable
 * restores the base if a shake is cut short.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GCameraShake : MonoBehaviour
{
    public static float TIME_SCALE = 1f;

    private Transform m_tmCache;
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache && null != Camera.main)
                m_tmCache = Camera.main.transform;
            return m_tmCache;
        }

        set
        {
            m_tmCache = value;
        }
    }

    private float m_fShakeTick;
    private int m_nShakeCount;
    private float m_fStartDelay;        // 흔들림 시작 지연
    private float m_fStartDelayTime;    // 흔들림 시작 시간

    private bool m_IsShake;
    public bool shake
    {
        get
        {
            return m_IsShake;
        }
        set
        {
            // The base is captured only when shaking starts, so setting true again mid-shake keeps
            // the rest position instead of an offset one.
            if (m_IsShake != value)
            {
                m_IsShake = value;
                if (value)
                    m_vPos = tmCache.localPosition;
                else
                    tmCache.localPosition = m_vPos;
            }

            if (value)
            {
                m_fShakeTick = 0.0f;
                m_nShakeCount = 0;

                // The delay timer resets only when idle, so a restart mid-shake skips the delay
                // already served.
                if (!enabled)
                {
                    m_fStartDelayTime = 0.0f;
                    enabled = true;
                }
            }
        }
    }

    private Vector3 m_vPos = Vector3.zero;      // 카메라 기준좌표

    private Vector2 m_ptShakeSize = Vector2.zero;
    public Vector2 shakeSize
    {
        set
        {
            m_ptShakeSize = value;
        }
    }

    private float m_fShakeTime = 0.03f;
    public float shakeTime
    {
        set
        {
            m_fShakeTime = value;
        }
    }

    private int m_nShakeTotal = 4;
    public int shakeTotal
    {
        set
        {
            m_nShakeTotal = value;
        }
    }

    public float startDelay
    {
        set
        {
            m_fStartDelay = value;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (m_IsShake)
        {
            float deltaTime = Time.smoothDeltaTime;
            m_fStartDelayTime += deltaTime;
            if (m_fStartDelay < m_fStartDelayTime)
            {
                if (m_fShakeTime <= m_fShakeTick)
                {
                    m_fShakeTick = 0.0f;
                    // Stops when all steps have run or the size is about zero, snapping back to
                    // the base.
                    if (m_nShakeTotal <= m_nShakeCount || 0.0001f >= m_ptShakeSize.magnitude)
                    {
                        tmCache.localPosition = m_vPos;
                        m_IsShake = false;
                    }
                    else
                    {
                        Vector3 vShake = Vector3.zero;
                        // Even steps use the negative size and odd ones the positive: size (0.1,
                        // 0) and total 4 give x offsets -0.1, 0.1, -0.1, 0.1, and the fifth step
                        // restores the base.
                        vShake.x = (0 == m_nShakeCount % 2) ? -m_ptShakeSize.x : m_ptShakeSize.x;
                        vShake.y = (0 == m_nShakeCount % 2) ? -m_ptShakeSize.y : m_ptShakeSize.y;
                        // Offsets follow the transform's own right and up axes.
                        tmCache.localPosition = m_vPos + tmCache.right * vShake.x + vShake.y * tmCache.up;
                    }
                    m_nShakeCount++;
                }
                else
                {
                    m_fShakeTick += deltaTime;
                }
            }
        }
        else
        {
            enabled = false;
        }
    }

    void OnDisable()
    {
        if (m_IsShake)
        {
            tmCache.localPosition = m_vPos;
            m_IsShake = false;
        }
    }
}
