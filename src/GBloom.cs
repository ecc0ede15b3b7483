/*
 * Renders the camera into a full-screen temporary texture, builds a glow from it and composites
 * both onto the screen. OnPreRender gets one full-size and two half-size temporaries and points
 * the camera at the full-size one. OnPostRender must follow in the same frame: it runs the bloom
 * material into a half-size buffer, then blurs back and forth between the two half-size buffers.
 * It then hands the original and the last blurred buffer to the final material. All three
 * temporaries are released at the end of OnPostRender, so none stays valid between frames.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GBloom : MonoBehaviour
{
	private Camera m_cameraMain = null;
	private Material m_materialBlur = null;
	private Material m_materialBloom = null;
	private Material m_materialFinal = null;
	private RenderTexture m_renderTexture = null;
	private RenderTexture m_renderTemp1 = null;
	private RenderTexture m_renderTemp2 = null;

	private int m_nWidth = 0;
	private int m_nHeight = 0;

	[Range(1, 16)]
	public int loopCount = 4;

	[Range(0, 1f)]
	public float blurAmount = 1f;

	[Range(0, 32.0f)]
	public float strength = 10.0f;

	public Material materialBlur
    {
		get
        {
			if (null == m_materialBlur)
            {
				m_materialBlur = new Material( Shader.Find("Taltevik/PostEffect/Blur") );
				m_materialBlur.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_materialBlur;
		}
	}

	public Material materialBloom
    {
		get
        {
			if (null == m_materialBloom)
            {
				m_materialBloom = new Material( Shader.Find("Taltevik/PostEffect/Bloom") );
				m_materialBloom.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_materialBloom;
		}
	}

	public Material materialFinal
    {
		get
        {
			if (null == m_materialFinal)
            {
				m_materialFinal = new Material( Shader.Find("Taltevik/PostEffect/Bloom Final") );
				m_materialFinal.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_materialFinal;
		}
	}

	void Start()
	{
		// Hardware without image-effect support disables the component, so neither render callback
		// runs.
		if ( false == SystemInfo.supportsImageEffects )
		{
			enabled = false;
			return;
		}

		// Falls back to the main camera when this object has no Camera; the render callbacks use
		// whichever camera is found here.
		if (null == (m_cameraMain = GetComponent< Camera >()))
        {
			m_cameraMain = Camera.main;
		}
	}

	void OnDisable()
	{
		if (null != m_materialBlur)
			DestroyImmediate(m_materialBlur);
		if (null != m_materialBloom)
			DestroyImmediate(m_materialBloom);
		if (null != m_materialFinal)
			DestroyImmediate(m_materialFinal);
	}

	// Usage:
	// first, call OnPreRender~OnPostRender, then 
	//                       call RenderTexture.ReleaseTemporary ( m_renderTexture );
    //                       call RenderTexture.ReleaseTemporary ( m_renderTemp1 );
    //                       call RenderTexture.ReleaseTemporary ( m_renderTemp2 );
	void OnPreRender()
	{
		// The cast truncates: a 1920x1080 screen gives 960x540, and a screen 1281 pixels wide
		// gives 640.
		m_nWidth   = (int)( Screen.width  * 0.5f ); // half size
		m_nHeight  = (int)( Screen.height * 0.5f ); // half size

		m_renderTexture = RenderTexture.GetTemporary ( Screen.width, Screen.height, 24 );
		m_renderTexture.filterMode = FilterMode.Bilinear;

        m_renderTemp1 = RenderTexture.GetTemporary( m_nWidth, m_nHeight, 24 );
        m_renderTemp1.filterMode = FilterMode.Bilinear;

        m_renderTemp2 = RenderTexture.GetTemporary ( m_nWidth, m_nHeight, 24 );
		m_renderTemp2.filterMode = FilterMode.Bilinear;

		// The scene draws into the full-size texture instead of the screen until OnPostRender
		// clears this.
		m_cameraMain.targetTexture = m_renderTexture;
	}

	void OnPostRender()
	{
		m_cameraMain.targetTexture = null;

		// Bloom.
		materialBloom.SetFloat ( "_Strength", strength );

        // the first buffer : 50%
        m_renderTemp1.DiscardContents();
        // Downsamples the full frame into the half-size buffer through the bloom material, which
        // has just received _Strength.
        Graphics.Blit ( m_renderTexture, m_renderTemp1, materialBloom );

        // blur
        RenderTexture buffer1 = m_renderTemp1;
        RenderTexture buffer2 = m_renderTemp2;
        RenderTexture destination = buffer2;

        float nBlurOffset0 = 1;
        Vector2[] offsets0 =
        {
            new Vector2(-nBlurOffset0, -nBlurOffset0), new Vector2(-nBlurOffset0, nBlurOffset0),
            new Vector2( nBlurOffset0,  nBlurOffset0), new Vector2( nBlurOffset0,-nBlurOffset0),
        };

        buffer2.DiscardContents();
        Graphics.BlitMultiTap(buffer1, buffer2, materialBlur, offsets0);

        // Each pass blurs buffer1 into buffer2, then swaps them so the next pass reads that
        // result; destination tracks the last buffer written. Offsets grow by blurAmount per pass:
        // with blurAmount 1 and loopCount 4 they are 0.5, 1.5, 2.5 and 3.5.
        for (int i = 0; i < loopCount; ++i)
        {
            // blur
            float nBlurOffset = 0.5f + (i * blurAmount);
            Vector2[] offsets =
            {
                new Vector2(-nBlurOffset, -nBlurOffset), new Vector2(-nBlurOffset, nBlurOffset),
                new Vector2( nBlurOffset,  nBlurOffset), new Vector2( nBlurOffset,-nBlurOffset),
            };

            // DiscardContents tells the driver that the old contents need not be kept, because the
            // pass overwrites the whole buffer.
            buffer2.DiscardContents();
            Graphics.BlitMultiTap(buffer1, buffer2, materialBlur, offsets);

            // swap
            destination = buffer2;
            buffer2 = buffer1;
            buffer1 = destination;
        }

        // merge all & draw screen
        materialFinal.SetTexture("_MainTex", m_renderTexture);
        materialFinal.SetTexture("_BloomTex", destination);

        // A null destination draws to the screen; the final material reads the full frame and the
        // blurred glow through the two textures set above.
        Graphics.Blit(m_renderTexture, null, materialFinal);

        RenderTexture.ReleaseTemporary ( m_renderTexture );
        RenderTexture.ReleaseTemporary ( m_renderTemp1 );
        RenderTexture.ReleaseTemporary ( m_renderTemp2 );
	}
}
