/*
 * Blurs each registered camera's image, and when cameras are stacked, chains their output through
 * one shared render texture so only the last camera of the frame draws to the screen. Enabling
 * adds the component to a static camera map, and the first OnPreRender of each frame counts the
 * usable mapped cameras. With two or more, the first camera passes its image into the shared
 * target. Each later camera renders over that target and copies it back before blurring. The
 * camera that completes the count presents the result and can capture it into a static Texture2D
 * for callbackTexture.
 */
using UnityEngine;
using System.Collections.Generic;

public class GBlur : MonoBehaviour
{
    /// <summary>
    /// Keyed by camera; the Dictionary.Add in OnEnable throws if a second enabled GBlur registers
    /// the same camera.
    /// </summary>
    private static Dictionary<Camera, GBlur>    g_hashList          = new Dictionary<Camera, GBlur>();
    private static RenderTexture                g_renderTarget      = null;
    /// <summary>
    /// g_nFrameCount detects the first OnPreRender of each frame, g_nPostRenderCount counts cameras
    /// that have started rendering this frame, and g_nActiveCount holds the usable cameras in the
    /// map.
    /// </summary>
    private static int                          g_nFrameCount       = 0;
    private static int                          g_nPostRenderCount  = 0;
    private static int                          g_nActiveCount      = 0;
    /// <summary>
    /// The capture texture is shared by all instances and reused while its size still matches.
    /// </summary>
    private static Texture2D                    g_texture           = null;

    public delegate bool func();

    public System.Action<Texture2D, GBlur> callbackTexture  { get; set; }
    public float                           callbackAmount   { get; set; }

    [Range(0f, 1f)]
    public float blurAmount;

    public bool autotextureResize = false;

    [Range(1, 16)]
    public int loopCount = 4;

    [Range(0.1f, 1f)]
    public float minTexSizeRateAmount = 0.5f;

    [Range(0.1f, 1f)]
    public float minTexSizeRateCount = 1f;

    [Range(0.1f, 1f)]
    public float textureSizeRate = 0.5f;

    /// <summary>
    /// An optional gate checked before each capture; when it is unset, capture runs whenever the
    /// amount condition holds.
    /// </summary>
    public static func IsUpdateTexture { get; set; }

    private Material        m_material      = null;

    private RenderTexture   m_renderTexture = null;
    private RenderTexture   m_renderTemp    = null;
    private Camera          m_cameraMain = null;

    public Material material
    {
        get
        {
            if (null == m_material)
            {
                m_material = new Material(Shader.Find("Taltevik/PostEffect/Blur") );
                m_material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_material;
        }
    }

    void OnEnable()
    {
        if (false == SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (null == (m_cameraMain = GetComponent<Camera>()))
        {
            m_cameraMain = Camera.main;
        }

        g_hashList.Add(m_cameraMain, this);
    }

    void OnDisable()
    {
        if (null != m_material)
            DestroyImmediate(m_material);

        if ( true == g_hashList.ContainsKey(m_cameraMain) )
        {
            g_hashList.Remove(m_cameraMain);
        }

        // release
        if (1 >= g_hashList.Count)
        {
            RenderTexture.active = null;
            if (null != g_renderTarget)
            {
                g_renderTarget.Release();
                g_renderTarget = null;
            }
        }
    }

    void OnPreRender()
    {
        // Only the first camera to render in a new frame resets the counters and recounts, so
        // every camera in that frame sees the same active count.
        if (g_nFrameCount != Time.frameCount )
        {
            g_nPostRenderCount = 0;
            g_nFrameCount = Time.frameCount;
            g_nActiveCount = 0;

            // In this frame!
            Dictionary<Camera, GBlur>.Enumerator it = g_hashList.GetEnumerator();
            while (it.MoveNext() )
            {
                if (null == it.Current.Key)
                    continue;
                if (false == it.Current.Key.enabled)
                    continue;
                if (false == it.Current.Key.gameObject.activeInHierarchy)
                    continue;

                ++g_nActiveCount;
            }
        }

        if (null == m_cameraMain || false == m_cameraMain.enabled || false == m_cameraMain.gameObject.activeInHierarchy)
            return ;

        float nTextureRate = textureSizeRate;

        // Shrinks the texture as the blur grows: rate = min(1 - blurAmount*(1 -
        // minTexSizeRateAmount), 1 - loopCount/16*(1 - minTexSizeRateCount)). With blurAmount 1,
        // minTexSizeRateAmount 0.5, loopCount 8 and minTexSizeRateCount 0.5, this is min(0.5,
        // 0.75) = 0.5.
        if (autotextureResize)
        {
            float nTextureRateAmount = 1f - ((blurAmount / 1f) * (1f - minTexSizeRateAmount));
            float nTextureRateCount  = 1f - ((loopCount / 16f) * (1f - minTexSizeRateCount));
            nTextureRate = Mathf.Min(nTextureRateAmount, nTextureRateCount);
        }

        int nWidth  = GBlur.GetTexWidth(nTextureRate);
        int nHeight = GBlur.GetTexHeight(nTextureRate);

        m_renderTexture = RenderTexture.GetTemporary(nWidth, nHeight, 24);
        m_renderTexture.filterMode = FilterMode.Bilinear;

        m_renderTemp = RenderTexture.GetTemporary(nWidth, nHeight, 24);
        m_renderTemp.filterMode = FilterMode.Bilinear;

        // Passes the target size in pixels as x and y to the blur shader.
        material.SetVector("_MainTex_TexelSize", new Vector4(nWidth, nHeight, 0, 0));

        // The first usable camera of a multi-camera frame creates the shared target at its own
        // size if needed. It still renders into its own texture, which OnPostRender then copies
        // into the shared target.
        if (1 < g_nActiveCount && 0 == g_nPostRenderCount)
        {
            if (null == g_renderTarget)
            {
                g_renderTarget = new RenderTexture(nWidth, nHeight, 24);
                g_renderTarget.filterMode = FilterMode.Bilinear;
                g_renderTarget.autoGenerateMips = false;
                g_renderTarget.Create();
            }

            m_cameraMain.targetTexture = m_renderTexture;
        }
        else
        {
            // Later cameras draw onto the shared target, which holds the image left by the
            // previous camera.
            if (1 < g_nActiveCount && null != g_renderTarget)
            {
                m_cameraMain.targetTexture = g_renderTarget;
            }
            else
            {
                m_cameraMain.targetTexture = m_renderTexture;
            }
        }
        // After this increment the value is this camera's 1-based position in the frame, which
        // OnPostRender relies on.
        ++g_nPostRenderCount;
    }

    void OnPostRender()
    {
        // Same guard as OnPreRender, which only gets the temporaries when it passes.
        if (null == m_cameraMain || false == m_cameraMain.enabled || false == m_cameraMain.gameObject.activeInHierarchy)
            return ;

        m_cameraMain.targetTexture = null;

        // Camera가 있다.
        if (2 <= g_nPostRenderCount && null != g_renderTarget)
        {
            Graphics.Blit(g_renderTarget, m_renderTexture);
        }

        RenderTexture buffer1 = m_renderTexture;
        RenderTexture buffer2 = m_renderTemp;
        RenderTexture destination = buffer1;

        // Zero blur skips every pass and presents the unblurred texture.
        if (Mathf.Approximately(blurAmount, 0f))
        {
            destination = buffer1;
        }
        else
        {
            float nBlurOffset0 = 1;
            Vector2[] offsets0 =
            {
                new Vector2(-nBlurOffset0, -nBlurOffset0), new Vector2(-nBlurOffset0, nBlurOffset0),
                new Vector2( nBlurOffset0,  nBlurOffset0), new Vector2( nBlurOffset0,-nBlurOffset0),
            };
            Graphics.BlitMultiTap(buffer1, buffer2, material, offsets0);

            // Each pass reads buffer1, writes buffer2, then swaps, leaving destination on the last
            // buffer written. With blurAmount 0.5 and loopCount 4, the offsets are 0.5, 1.0, 1.5
            // and 2.0.
            for (int i = 0; i < loopCount; ++i)
            {
                // blur
                float nBlurOffset = 0.5f + (i * blurAmount);
                Vector2[] offsets =
                {
                    new Vector2(-nBlurOffset, -nBlurOffset), new Vector2(-nBlurOffset, nBlurOffset),
                    new Vector2( nBlurOffset,  nBlurOffset), new Vector2( nBlurOffset,-nBlurOffset),
                };

                Graphics.BlitMultiTap(buffer1, buffer2, material, offsets);

                destination = buffer2;
                buffer2 = buffer1;
                buffer1 = destination;
            }
        }

        // Cameras before the last one hand their texture to the shared target for the next camera
        // instead of drawing to the screen. With two cameras, the first is at position 1 < 2 and
        // copies; the second is at position 2 and presents.
        if (1 < g_nActiveCount && g_nActiveCount > g_nPostRenderCount)
        {
            Graphics.Blit(m_renderTexture, g_renderTarget);
        }
        else
        {
            Graphics.Blit(destination, null);

            // Capture fires when callbackAmount is non-zero and blurAmount has reached it, and it
            // repeats on every frame that the condition still holds.
            if (null != callbackTexture && false == Mathf.Approximately(callbackAmount, 0f) && Mathf.Approximately(blurAmount, callbackAmount))
            {
                if (null == IsUpdateTexture || (null != IsUpdateTexture && IsUpdateTexture.Invoke()) )
                {
                    Texture2D kCapture = g_texture;
                    if (null != g_texture)
                    {
                        int nWidth = 0;
                        int nHeight = 0;
                        // With GPU copy support the capture takes the blurred texture's size;
                        // otherwise it takes the screen size. A size change recreates the shared
                        // texture.
                        if (true == GBlur.copyTextureSupport)
                        {
                            nWidth = destination.width;
                            nHeight = destination.height;
                        }
                        else
                        {
                            nWidth = Screen.width;
                            nHeight = Screen.height;
                        }

                        if (g_texture.width != nWidth || g_texture.height != nHeight)
                        {
                            DestroyImmediate(g_texture);
                            g_texture = null;
                        }
                    }

                    if (null == g_texture) 
                    {
                        if (true == GBlur.copyTextureSupport)
                        {
                            g_texture = new Texture2D(destination.width, destination.height, TextureFormat.ARGB32, false, false);                        
                        }
                        else
                        {
                            g_texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false, false);                         
                        }

                        kCapture = g_texture;
                    }

                    // CopyTexture copies the blurred render texture on the GPU; otherwise
                    // ReadPixels reads the currently active render target and Apply uploads the
                    // result.
                    if (true == GBlur.copyTextureSupport)
                    {
                        Graphics.CopyTexture(destination, kCapture);
                    }
                    else
                    {
                        kCapture.ReadPixels(new Rect(0f, 0f, kCapture.width, kCapture.height), 0, 0);
                        kCapture.Apply();
                    }

                    callbackTexture(kCapture, this);
                }
            }
        }

        RenderTexture.ReleaseTemporary(m_renderTexture);
        RenderTexture.ReleaseTemporary(m_renderTemp);

    }

    static public int GetTexWidth(float rate)
    {
        // Rounds to the nearest pixel: 1081 * 0.5 = 540.5 gives 541.
        return Mathf.FloorToInt( (Screen.width * rate) + 0.5f );
    }

    static public int GetTexHeight(float rate)
    {
        return Mathf.FloorToInt( (Screen.height * rate) + 0.5f );
    }

    static public bool copyTextureSupport
    {
        // True only when the device can copy a render texture into a Texture2D.
        get { return (SystemInfo.copyTextureSupport & UnityEngine.Rendering.CopyTextureSupport.RTToTexture) != 0 ? true : false; }
    }
}
