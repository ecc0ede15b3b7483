/*
 * Switches the look of every material under a GameObject between shader presets and applies shared
 * color, intensity, line width and renderer visibility to all of them. Awake walks the transform
 * hierarchy once, replacing each renderer's materials with the ones returned by
 * GMaterialManager.Inst.Get and keeping the original shaders in a parallel list so Normal can
 * restore them. The type setter then swaps shaders by name and turns the GMaterialToonEdge
 * component on only for Toon and Edge. Renderers added after Awake are not covered.
 */
using System.Collections.Generic;
using UnityEngine;

public class GMaterial : MonoBehaviour
{
    /// <summary>
    /// Shader presets applied by the type setter; Total has no case there, so assigning it only
    /// stores the value.
    /// </summary>
    public enum E_TYPE
    {
        Normal = 0,
        Toon,
        Edge,
        TransparentDiffuse,
        UnlitTransparentDiffuse,
        DiffuseIntensity,

        Total
    }
    //------------------------------------------------------------------------------
    private E_TYPE m_eType = E_TYPE.Normal;
    private GMaterialToonEdge m_materialEdge = null;
    /// <summary>
    /// m_listMaterial[i] and m_listShaderNormal[i] are filled together, so index i pairs a material
    /// with the shader it had before any preset.
    /// </summary>
    private List<Material> m_listMaterial = new List<Material>();
    private List<Renderer> m_listRenderer = new List<Renderer>();
    private List<Shader> m_listShaderNormal = new List<Shader>();
    //-----------------------
    private Color m_color = Color.white;
    /// <summary>
    /// Starts true, so setting enabledRenderer to true before any false is skipped.
    /// </summary>
    private bool m_IsEnableRender = true;
    //------------------------------------------------------------------------------
    public E_TYPE type
    {
        set
        {
            // Nothing happens when the type is unchanged; the default is Normal, so assigning
            // Normal first does not restore shaders.
            if (m_eType != value)
            {
                m_eType = value;

                //--------------------------------------
                switch (m_eType)
                {
                    case E_TYPE.Normal:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            // Restores the shader recorded in Awake for the same index.
                            m_listMaterial[i].shader = m_listShaderNormal[i];
                        }
                        // Reading materialEdge adds a GMaterialToonEdge if none exists, even when
                        // it is only being disabled here.
                        materialEdge.enabled = false;
                        break;
                    //--------------------------------------
                    case E_TYPE.Toon:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            // Toon uses Custom/Toon with a zero line width, a ramp texture loaded
                            // from Resources at Shaders/RampToon and a black line color; Edge
                            // below uses Custom/OutLine with a 0.045 line.
                            m_listMaterial[i].shader = Shader.Find("Custom/Toon");
                            m_listMaterial[i].SetFloat("_LineWidth", 0f);
                            m_listMaterial[i].SetTexture("_RampTex", Resources.Load("Shaders/RampToon") as Texture);
                            m_listMaterial[i].SetColor("_LineColor", Color.black);
                        }
                        materialEdge.enabled = true;
                        break;
                    //--------------------------------------
                    case E_TYPE.Edge:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            m_listMaterial[i].shader = Shader.Find("Custom/OutLine");
                            m_listMaterial[i].SetFloat("_LineWidth", 0.045f);
                            m_listMaterial[i].SetColor("_LineColor", Color.black);
                        }
                        materialEdge.enabled = true;
                        break;
                    //--------------------------------------
                    case E_TYPE.TransparentDiffuse:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            m_listMaterial[i].shader = Shader.Find("Custom/Transparent Diffuse");
                        }
                        materialEdge.enabled = false;
                        break;
                    //--------------------------------------
                    case E_TYPE.UnlitTransparentDiffuse:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            m_listMaterial[i].shader = Shader.Find("Custom/Unlit Transparent Diffuse");
                        }
                        materialEdge.enabled = false;
                        break;
                    //--------------------------------------
                    case E_TYPE.DiffuseIntensity:
                        for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                        {
                            m_listMaterial[i].shader = Shader.Find("Custom/Diffuse Intensity");
                        }
                        materialEdge.enabled = false;
                        break;
                    //--------------------------------------
                }//end switch
            }
        }
        get { return m_eType; }
    }
    //------------------------------------------------------------------------------
    public Color color
    {
        get { return m_color; }
        set
        {
            // The cached color starts white, so assigning white before any other color leaves the
            // materials untouched.
            if (m_color != value)
            {
                m_color = value;
                //------------------
                for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
                {
                    // Material.color sets the main color with its alpha; the alpha and color
                    // tweens both write through this setter.
                    m_listMaterial[i].color = value;
                }
            }
        }
    }
    //------------------------------------------------------------------------------
    public float intensity
    {
        set
        {
            for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
            {
                // Writes _Intensity on every material without caching; only shaders that have that
                // property react to it.
                m_listMaterial[i].SetFloat("_Intensity", value);
            }
        }
    }
    //------------------------------------------------------------------------------
    public float lineWidth
    {
        set
        {
            for (int i = 0, max = m_listMaterial.Count; i < max; ++i)
            {
                // Any later type change to Toon or Edge sets _LineWidth again and overrides this
                // value.
                m_listMaterial[i].SetFloat("_LineWidth", value);
            }
        }
    }
    //------------------------------------------------------------------------------
    public GMaterialToonEdge materialEdge
    {
        get
        {
            // Finds or adds the edge component once and caches it.
            if (null == m_materialEdge)
            {
                if (null == (m_materialEdge = GetComponent<GMaterialToonEdge>()))
                {
                    m_materialEdge = gameObject.AddComponent<GMaterialToonEdge>();
                }
            }
            return m_materialEdge;
        }
    }
    //------------------------------------------------------------------------------
    public bool enabledRenderer
    {
        set
        {
            // Applied to every collected renderer only when the value changes.
            if (m_IsEnableRender != value)
            {
                m_IsEnableRender = value;
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    m_listRenderer[i].enabled = value;
                }
            }
        }
        get { return m_IsEnableRender; }
    }
    //------------------------------------------------------------------------------
    void Awake()
    {
        // Collects renderers and materials once, then the component disables itself; its setters
        // still work while it is disabled.
        _GetMaterial(transform);
        enabled = false;
    }
    //------------------------------------------------------------------------------
    void _GetMaterial(Transform tmParent)
    {
        // Depth-first over tmParent and every descendant, active or not.
        Renderer renderer = tmParent.GetComponent<Renderer>();
        if (null != renderer)
        {
            // Renderer.materials returns an array, so the replaced entries take effect only when
            // the whole array is assigned back below.
            Material[] materials = renderer.materials;
            //----------------
            for (int i = 0, max = materials.Length; i < max; ++i)
            {
                // The shader is stored before replacement so Normal can put it back.
                m_listShaderNormal.Add(materials[i].shader);
                materials[i] = GMaterialManager.Inst.Get(renderer.materials[i]);
                m_listMaterial.Add(materials[i]);
            }
            renderer.materials = materials;
            m_listRenderer.Add(renderer);
        }
        //------------------------------------
        for (int i = 0, max = tmParent.childCount; i < max; ++i)
        {
            Transform tmChild = tmParent.GetChild(i);
            _GetMaterial(tmChild);
        }
    }
    //------------------------------------------------------------------------------
}
