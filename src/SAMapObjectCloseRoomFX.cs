/*
 * Pulses the effect's alpha between minAlpha and maxAlpha while play is on; once play is turned
 * off, it fades to 0 and disables itself.
 */
using UnityEngine;

public class SAMapObjectCloseRoomFX : SAObject
{
    [Range(0.0f, 1.0f)] public float    maxAlpha    = 1.0f;
    [Range(0.0f, 1.0f)] public float    minAlpha    = 0.0f;
    public float speed = 2.5f;

    float   m_fTarget;
    bool    m_IsPlay;

    public bool play
    {
        set
        {
            if (m_IsPlay != value)
            {
                m_IsPlay = value;

                // Enabling reruns OnEnable, which restarts the pulse from alpha 0 toward maxAlpha.
                // Stopping only sets the target to 0 and leaves Update to disable the component
                // once alpha reaches it.
                if (true == value) enabled      = true;
                else               alphaTarget  = 0.0f;
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        alpha       = 0.0f;
        alphaTarget = 0.0f;
        alphaSpeed  = speed;
        m_fTarget   = maxAlpha;
    }

    public override void Update()
    {
        base.Update();

        if (true == m_IsPlay)
        {
            // The target flips only once alpha has reached the current end of the pulse.
            if (Mathf.Approximately(alpha, m_fTarget))
            {
                if      (Mathf.Approximately(alpha, maxAlpha)) m_fTarget = minAlpha;
                else if (Mathf.Approximately(alpha, minAlpha)) m_fTarget = maxAlpha;
            }

            alphaTarget = m_fTarget;
        }
        else
        {
            if (true == Mathf.Approximately(alpha, 0.0f)) enabled = false;
        }
    }
}
