/*
 * Tweens the color of a GMaterial between two values while keeping the material's current alpha.
 * Endpoints set through properties are copied into a working pair by PlayForward or PlayReverse;
 * Update interpolates that pair after a start delay and at each cycle end stops with a callback,
 * repeats, or swaps the pair by the play mode.
 */
using UnityEngine;

public class GMaterialAniColor : MonoBehaviour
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
    private GMaterial m_material = null;
    /// <summary>
    /// Total matches no case in Update, so cycles restart as with Loop.
    /// </summary>
    private E_TYPE m_eType = E_TYPE.Total;
    private Color m_colorFrom = Color.white;
    private Color m_colorTo = Color.white;

    /// <summary>
    /// Configured endpoints; PlayForward and PlayReverse copy them into the working pair in either
    /// order.
    /// </summary>
    private Color m_colorFromSrc = Color.white;
    private Color m_colorToSrc = Color.white;
    
    private float m_fStartDelay = 0f;
    private float m_fDuration = 1f;

    /// <summary>
    /// Both counters are cleared at each cycle end, so the start delay repeats before every cycle.
    /// </summary>
    private float m_fTime = 0;
    private float m_fDelay = 0;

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
    public Color colorFrom
    {
        set
        {
            m_colorFromSrc = value;
            m_colorFrom = m_colorFromSrc;
        }
    }
    //------------------------------------------------------------------------------
    public Color colorTo
    {
        set
        {
            m_colorToSrc = value;
            m_colorTo = m_colorToSrc;
        }
    }
    //------------------------------------------------------------------------------
    public Color color
    {
        set
        {
            // Only red, green and blue come from value; alpha is copied from the material, e.g.
            // setting (1,0,0,1) on a material at alpha 0.3 gives (1,0,0,0.3).
            Color c0 = value;
            c0.a = material.color.a;            
            material.color = c0;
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
        // Shows the starting color before the first Update.
        this.color = m_colorFrom;
    }
    //------------------------------------------------------------------------------
    void Update()
    {
        // The comparison includes alpha, though only red, green and blue are applied; equal colors
        // disable the component at once.
        if (m_colorFrom == m_colorTo)
        {
            enabled = false;
            return;
        }
        //--------------------------------------
        if (m_fDelay >= m_fStartDelay)
        {
            m_fTime += Time.smoothDeltaTime;
            // Color.Lerp on the clamped ratio: from white to black over 1 s, 0.25 s in gives gray
            // 0.75.
            this.color = Color.Lerp(m_colorFrom, m_colorTo, Mathf.Clamp01(m_fTime / m_fDuration));
            //--------------------------------------
            if (m_fDuration <= m_fTime)
            {
                // Cycle end: timers restart before the mode is handled.
                m_fTime = 0;
                m_fDelay = 0;
                //-------------------------
                switch (m_eType)
                {
                    case E_TYPE.Once:
                        {
                            if (m_callback != null)
                            {
                                // Once reports the run's direction and stops.
                                m_callback(m_IsForward);
                            }
                            enabled = false;
                        }
                        break;
                    case E_TYPE.Loop:
                        break;
                    case E_TYPE.PingPong:
                        {
                            // PingPong swaps the working pair so the next cycle runs back.
                            Color c0 = m_colorFrom;
                            m_colorFrom = m_colorTo;
                            m_colorTo = c0;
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
        // Only elapsed time restarts; the delay counter is left as is.
        m_fTime = 0;
    }
    //------------------------------------------------------------------------------
    public void PlayForward()
    {
        // m_fTime is reset here so that a play started while the tween is running begins
        // from the start.
        m_fTime = 0;
        m_IsForward = true;
        m_colorFrom = m_colorFromSrc;
        m_colorTo = m_colorToSrc;
        this.color = m_colorFrom;
        enabled = true;
    }
    //------------------------------------------------------------------------------
    public void PlayReverse()
    {
        // Runs from the configured end color to the start color; a Once callback then receives
        // false.
        m_fTime = 0;
        m_IsForward = false;
        m_colorFrom = m_colorToSrc;
        m_colorTo = m_colorFromSrc;
        this.color = m_colorFrom;
        enabled = true;
    }
    //------------------------------------------------------------------------------
    public void ResetToBeginning()
    {
        // m_fTime is left as is here; OnEnable clears it when the component is next enabled.
        this.color = m_colorFromSrc;
        enabled = false;
    }
    //------------------------------------------------------------------------------
}
