/*
 * Renders the camera into a full-screen temporary texture and draws it to the screen through a
 * grayscale material whose _LuminosityAmount follows amount. OnPreRender gets the texture and
 * points the camera at it; OnPostRender must follow to restore screen output, composite the image
 * and release the texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GGrayscale : MonoBehaviour
{
	[Range(0f, 1f)]
    public float amount;

    private Camera   m_cameraMain = null;
	private Material m_material = null;
	private RenderTexture m_renderTexture = null;

	public Material material
    {
		get
        {
			if (null == m_material)
            {
				m_material = new Material( Shader.Find("Taltevik/PostEffect/Grayscale") );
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

		if (null == (m_cameraMain = GetComponent<Camera>()) )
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
        m_renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
		m_cameraMain.targetTexture = m_renderTexture;

		material.SetFloat("_LuminosityAmount", amount);
	}

	void OnPostRender()
	{
		m_cameraMain.targetTexture = null;

        // A null destination draws to the screen.
        Graphics.Blit(m_renderTexture, null, material);

        RenderTexture.ReleaseTemporary(m_renderTexture);
	}
}
