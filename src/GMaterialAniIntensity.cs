/*
 * Animates the _Intensity value of a GMaterial from the start value to the end value and back
 * once, then stops. While enabled the material is switched to TransparentDiffuse, then to
 * DiffuseIntensity once the start delay has passed, and on disable its earlier preset is restored.
 */
using UnityEngine;

public class GMaterialAniIntensity : MonoBehaviour
{
    private GMaterial m_material = null;
    private float m_fIntensityFrom = 1f;
    private float m_fIntensityTo = 1f;

    private float m_fIntensityFromSrc = 1f;
    private float m_fIntensityToSrc = 1f;

    private float m_fStartDelay = 0f;
    private float m_fDuration = 1f;

    private float m_fTime = 0f;
    private float m_fDelay = 0f;

    /// <summary>
    /// Preset saved by OnEnable and restored by OnDisable.
    /// </summary>
    private GMaterial.E_TYPE m_eMaterial;
    /// <summary>
    /// Flips at each leg end; returning to true after the second leg stops the tween.
    /// </summary>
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
    public float intensityFrom
    {
        set
        {
            m_fIntensityFromSrc = value;
            m_fIntensityFrom = m_fIntensityFromSrc;
        }
    }
    //------------------------------------------------------------------------------
    public float intensityTo
    {
        set
        {
            m_fIntensityToSrc = value;
            m_fIntensityTo = m_fIntensityToSrc;
        }
    }
    //------------------------------------------------------------------------------
    public float intensity
    {
        set
        {
            material.intensity = value;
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
    void Start()
    {
        // Applies the start value before the first Update; OnEnable has already run by then.
        this.intensity = m_fIntensityFrom;
    }
    //------------------------------------------------------------------------------
    void Update()
    {
        if (m_fDelay >= m_fStartDelay)
        {
            // Set every frame after the delay; GMaterial ignores an unchanged type, so only the
            // first call swaps shaders.
            material.type = GMaterial.E_TYPE.DiffuseIntensity;

            m_fTime += Time.smoothDeltaTime;
            // Clamped interpolation: from 1 to 2 over 0.5 s, 0.25 s in gives 1.5.
            this.intensity = Mathf.Lerp(m_fIntensityFrom, m_fIntensityTo, Mathf.Clamp01(m_fTime / m_fDuration));

            //--------------------------------------
            if (m_fDuration <= m_fTime)
            {
                // Leg end: endpoints swap so the next leg runs back, and the start delay is waited
                // again. From 1 to 2 this gives 1 up to 2, then 2 back to 1, after which
                // m_IsForward is true again and the component disables itself.
                m_fTime = 0;
                m_fDelay = 0;

                float fswap = m_fIntensityFrom;
                m_fIntensityFrom = m_fIntensityTo;
                m_fIntensityTo = fswap;
                m_IsForward = !m_IsForward;
                if (m_IsForward)
                {
                    enabled = false;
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
        m_fTime = 0;
        // Saves the preset in use before switching, so OnDisable can restore it.
        m_eMaterial = material.type;
        material.type = GMaterial.E_TYPE.TransparentDiffuse;
    }
    //------------------------------------------------------------------------------
    void OnDisable()
    {
        // Checking the field instead of the property keeps disabling from adding a GMaterial.
        if (null != m_material)
        {
            material.type = m_eMaterial;
        }
    }
    //------------------------------------------------------------------------------
    public void Play()
    {
        // Restarts from the configured endpoints; if the component was off, enabling it runs
        // OnEnable, which saves the current preset.
        m_fTime = 0;
        m_IsForward = true;
        m_fIntensityFrom = m_fIntensityFromSrc;
        m_fIntensityTo = m_fIntensityToSrc;
        this.intensity = m_fIntensityFrom;
        enabled = true;
    }
    //------------------------------------------------------------------------------
}
