/*
 * Full-screen wave post effect for a camera. OnPreRender redirects the camera into a screen-sized
 * temporary render texture and sets the shader options. OnPostRender restores the camera target,
 * draws that texture to the screen through the wave material and releases it. These callbacks run
 * only when the component sits on a camera's GameObject.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GWave : MonoBehaviour
{
    [Range(0f, 10f)]
    public float speed;

    Camera m_cameraMain;
    Material m_material;
    RenderTexture m_renderTexture;

    // 얼마나 파도갯수가 촘촘할지
    [Range(1f, 512f)]
    public float width = 1f;
    // 얼마나 파도 높이가 높을지
    [Range(1f, 512f)]
    public float height = 1f;

    public Material material
    {
        get
        {
            if (null == m_material)
            {
                m_material = new Material(Shader.Find("Taltevik/PostEffect/Wave"));
                // Hidden and not saved, so the runtime material never ends up in the scene.
                // OnDisable destroys it, and the getter builds a new one on next use.
                m_material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_material;
        }
    }

    void Start()
    {
        // Without image-effect support, the component disables itself and the camera renders
        // normally.
        if (false == SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (null == (m_cameraMain = GetComponent<Camera>()))
        {
            m_cameraMain = Camera.main;
        }
    }

    void OnDisable()
    {
        if (null != m_material)
        {
            DestroyImmediate(m_material);
        }
    }

    void OnPreRender()
    {
        m_renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 32);
        m_cameraMain.targetTexture = m_renderTexture;

        // 픽셀정보율 반영
        material.SetVector("_MainTex_TexelSize", new Vector4(Screen.width, Screen.height, 0f, 0f));


        // 옵션설정
        material.SetFloat("_Width", width);
        material.SetFloat("_Height", height);
        material.SetFloat("_Speed", speed);
    }

    void OnPostRender()
    {
        m_cameraMain.targetTexture = null;

        Graphics.Blit(m_renderTexture, null, material);

        RenderTexture.ReleaseTemporary(m_renderTexture);
    }
}
