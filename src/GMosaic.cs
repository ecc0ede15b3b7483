/*
 * Renders the camera into a full-screen temporary texture and draws it to the screen through a
 * mosaic material, passing amount and the screen size in pixels to the shader. OnPreRender gets
 * the texture and points the camera at it; OnPostRender restores screen output, composites the
 * image and releases the texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GMosaic : MonoBehaviour
{
    private Camera          m_cameraMain    = null;
    private Material        m_material      = null;

    private RenderTexture   m_renderTexture = null;

	[Range(1, 128)]
    public int  amount = 1;

	public Material material
    {
		get
        {
			if (null == m_material)
            {
				m_material = new Material( Shader.Find("Taltevik/PostEffect/Mosaic") );
				m_material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_material;
		}
	}

    void Start()
    {
        if (false == SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (null == (m_cameraMain = GetComponent<Camera>() ) )
        {
            m_cameraMain = Camera.main;
        }
    }

    void OnDisable()
    {
        if (null != m_material)
            DestroyImmediate(m_material);
    }

    void OnPreRender()
    {
        // Without a camera both callbacks return early, so no texture is acquired or released.
        if (null == m_cameraMain)
            return;

        m_renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
        m_cameraMain.targetTexture = m_renderTexture;

        material.SetFloat("_Amount", amount);
        // Passes the screen size in pixels as x and y to the shader.
        material.SetVector("_MainTex_TexelSize", new Vector4(Screen.width, Screen.height, 0.0f, 0.0f));
    }

    void OnPostRender()
    {
        if (null == m_cameraMain)
            return;

        m_cameraMain.targetTexture = null;

        Graphics.Blit(m_renderTexture, null, material);

        RenderTexture.ReleaseTemporary(m_renderTexture);
    }
}
