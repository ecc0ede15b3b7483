/*
 * Tweens the alpha of a GMaterial's color over time, switching the material to materialType while
 * partly transparent and back to Normal at full alpha. Setters store source endpoints; PlayForward
 * and PlayReverse copy them into working endpoints in either order, and Update interpolates them
 * after a start delay, then stops, repeats or swaps them by the play mode. A callback reports the
 * direction when a Once run ends.
 */
using UnityEngine;

public class GMaterialAniAlpha : MonoBehaviour
{
    public enum E_TYPE
    {
        Once = 0,
        Loop,
        PingPong,

        Total
    }
    //------------------------------------------------------------------------------
    public delegate void OnCallback(bool IsForward);
    //------------------------------------------------------------------------------
    public GMaterial.E_TYPE materialType = GMaterial.E_TYPE.TransparentDiffuse;
    private GMaterial m_material;
    /// <summary>
    /// Total matches no case in Update, so at the end of a cycle it restarts like Loop.
    /// </summary>
    private E_TYPE m_eType = E_TYPE.Total;
    private float m_fAlphaFrom = 1;
    private float m_fAlphaTo = 1;

    /// <summary>
    /// Endpoints as configured; PingPong and PlayReverse reorder the working pair above, and the
    /// Play methods restore it from these.
    /// </summary>
    private float m_fAlphaFromSrc = 1;
    private float m_fAlphaToSrc = 1;

    private float m_fStartDelay = 0f;
    private float m_fDuration = 1f;

    /// <summary>
    /// Seconds into the current cycle and seconds waited before it; both reset at each cycle end,
    /// so the start delay is waited again before every cycle.
    /// </summary>
    private float m_fTime = 0f;
    private float m_fDelay = 0f;

    private OnCallback m_callback = null;
    private bool m_IsForward = true;
    //------------------------------------------------------------------------------
    public GMaterial material
    {
        get
        {
            if (null == m_material)
            {
                if (null == (m_material = gameObject.GetComponent<GMaterial>()))
                {
                    m_material = gameObject.AddComponent<GMaterial>();
                }
            }
            return m_material;
        }
    }
    //------------------------------------------------------------------------------
    public E_TYPE type
    {
        set { m_eType = value; }
    }
    //------------------------------------------------------------------------------
    public float alphaFrom
    {
        set
        {
            m_fAlphaFromSrc = value;
            m_fAlphaFrom = m_fAlphaFromSrc;
        }
    }
    //------------------------------------------------------------------------------
    public float alphaTo
    {
        set
        {
            m_fAlphaToSrc = value;
            m_fAlphaTo = m_fAlphaToSrc;
        }
    }
    //------------------------------------------------------------------------------
    public float alpha
    {
        set
        {
            // Only alpha changes; red, green and blue are read back from the material first. A
            // value of 0.4 selects the materialType preset, while 1 switches to Normal so the
            // original shaders return.
            Color c0 = material.color;
            c0.a = value;
            material.color = c0;

            if (Mathf.Approximately(value, 1f))
            {
                material.type = GMaterial.E_TYPE.Normal;
            }
            else
            {
                material.type = materialType;
            }
        }
    }
    //------------------------------------------------------------------------------
    public float startDelay
    {
        set { m_fStartDelay = value; }
    }
    //------------------------------------------------------------------------------
    public float duration
    {
        set { m_fDuration = value; }
    }
    //------------------------------------------------------------------------------
    public OnCallback callback
    {
        set { m_callback = value; }
    }
    //------------------------------------------------------------------------------
    void Start()
    {
        // Shows the starting alpha before the first Update.
        this.alpha = m_fAlphaFrom;
    }
    //------------------------------------------------------------------------------
    void Update()
    {
        // Equal endpoints leave nothing to animate, so the component disables itself until a Play
        // method re-enables it.
        if (m_fAlphaFrom == m_fAlphaTo)
        {
            enabled = false;
            return;
        }
        //--------------------------------------
        if (m_fDelay >= m_fStartDelay)
        {
            // Time advances by smoothDeltaTime and the ratio is clamped, so with duration 2 and 1
            // s elapsed alpha is 0.5 between 0 and 1, and it never passes the end value.
            m_fTime += Time.smoothDeltaTime;
            this.alpha = Mathf.Lerp(m_fAlphaFrom, m_fAlphaTo, Mathf.Clamp01(m_fTime / m_fDuration));
            //--------------------------------------
            if (m_fDuration <= m_fTime)
            {
                // At the end of a cycle both timers restart before the mode is handled.
                m_fTime = 0;
                m_fDelay = 0;
                //-------------------------
                switch (m_eType)
                {
                    case E_TYPE.Once:
                        {
                            if (m_callback != null)
                            {
                                // Reports whether the finished run went forward or in reverse,
                                // then stops.
                                m_callback(m_IsForward);
                            }
                            enabled = false;
                        }
                        break;
                    case E_TYPE.Loop:
                        break;
                    case E_TYPE.PingPong:
                        {
                            // PingPong swaps the working endpoints so the next cycle runs back.
                            float fswap = m_fAlphaFrom;
                            m_fAlphaFrom = m_fAlphaTo;
                            m_fAlphaTo = fswap;
                        }
                        break;
                }
            }
        }
        else
        {
            m_fDelay += Time.smoothDeltaTime;
        }
    }
    //------------------------------------------------------------------------------
    void OnEnable()
    {
        // Only the elapsed time restarts; the delay counter keeps its value.
        m_fTime = 0;
    }
    //------------------------------------------------------------------------------
    public void PlayForward()
    {
        // Restores the configured endpoints, shows the first value at once and enables the tween.
        m_fTime = 0;
        m_IsForward = true;
        m_fAlphaFrom = m_fAlphaFromSrc;
        m_fAlphaTo = m_fAlphaToSrc;
        this.alpha = m_fAlphaFrom;
        enabled = true;
    }
    //------------------------------------------------------------------------------
    public void PlayReverse()
    {
        // Runs from the configured end value back to the start value; a Once callback then
        // receives false.
        m_fTime = 0;
        m_IsForward = false;
        m_fAlphaFrom = m_fAlphaToSrc;
        m_fAlphaTo = m_fAlphaFromSrc;
        this.alpha = m_fAlphaFrom;
        enabled = true;
    }
    //------------------------------------------------------------------------------
    public void ResetToBeginning()
    {
        // Shows the configured start alpha and stops; the working endpoints stay as they were
        // until the next Play.
        this.m_fTime = 0f;
        this.alpha = m_fAlphaFromSrc;
        enabled = false;
    }
    //------------------------------------------------------------------------------
}
