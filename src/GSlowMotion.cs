/*
 * Plays a slow-motion effect each time the component is enabled. After START_DELAY it drops
 * Time.timeScale to INIT_TIMESCALE, doubles it every DELAY seconds up to 1, then restores the
 * earlier scale and disables itself. OnDisable restores the saved scale if the component is
 * disabled mid-effect.
 */
using System.Collections;
using UnityEngine;

public class GSlowMotion : MonoBehaviour
{
    public float INIT_TIMESCALE = 0.03f;
    public float START_DELAY = 0.5f;
    public float DELAY = 0.12f;

    float m_fSrcTimeScale;
    bool m_IsRestore;

    void OnEnable()
    {
        m_fSrcTimeScale = 0;
        StartCoroutine(OnPlay(INIT_TIMESCALE, DELAY, START_DELAY));
    }

    void OnDisable()
    {
        if(m_IsRestore == true)
        {
            Time.timeScale = m_fSrcTimeScale;
            m_IsRestore = false;
        }

        // 디스레이블 되었다면 타임스케일은 반드시 풀려져 있어야 한다.
        // 무슨일이 있어도 실행될수 있도록 해줌.
        StopAllCoroutines();
    }

    IEnumerator OnPlay(float fInitTimeScale, float fDelay, float fInitDelay)
    {
        WaitForSeconds delay = new WaitForSeconds(fDelay);
        if (0f < fInitDelay)
            yield return new WaitForSeconds(fInitDelay);

        m_fSrcTimeScale = Time.timeScale;
        m_IsRestore = true;

        Time.timeScale = fInitTimeScale;
        // With the defaults, the scale goes 0.03, 0.06, 0.12, 0.24, 0.48, 0.96, then 1. The waits
        // use scaled time, so at a scale of 0.06 a 0.12 s wait lasts 2 real seconds.
        while (1 > Time.timeScale)
        {
            Time.timeScale += Time.timeScale;
            if (1 <= Time.timeScale)
                Time.timeScale = 1;
            yield return delay;
        }

        Time.timeScale = m_fSrcTimeScale;
        m_IsRestore = false;
        enabled = false;
    }
}
