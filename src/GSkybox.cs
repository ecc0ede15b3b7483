/*
 * Cross-fades the scene skybox from the current material to materialChange over fadeDuration
 * seconds. Awake builds a private blend material and leaves the component disabled. Enabling it
 * installs the blend material as RenderSettings.skybox, filling its first texture set from the
 * current skybox and its second from materialChange. Update then raises _Blend from 0 to 1 and
 * disables the component when time is up. OnDisable hands the skybox over to materialChange and
 * resets the timer for the next enable.
 */
using UnityEngine;

public class GSkybox : MonoBehaviour
{
    public Material materialChange = null;

    private Material m_material = null;
    /// <summary>
    /// Seconds elapsed in the current fade. OnDisable takes a nonzero value to mean a fade ran, and
    /// resets it to 0.
    /// </summary>
    private float m_fTime = 0f;
    public float fadeDuration = 1f;

    void Awake()
    {
        m_material = new Material(Shader.Find("Taltevik/SkyBox/SkyboxBlend"));

        // Starts disabled, so no fade runs until other code sets enabled to true.
        enabled = false;
    }

    void Update()
    {
        m_fTime += Time.smoothDeltaTime;

        if (Mathf.Approximately(fadeDuration, 0f))
        {
            m_material.SetFloat("_Blend", 1f);
        }
        else
        {
            // _Blend is elapsed time over duration, clamped to 0..1; with fadeDuration 2 and 0.5 s
            // elapsed it is 0.25. A zero duration takes the branch above and jumps straight to 1.
            m_material.SetFloat("_Blend", Mathf.Clamp01(m_fTime / fadeDuration));
        }

        if (fadeDuration <= m_fTime)
        {
            // Disabling triggers OnDisable, which puts the target skybox in place.
            enabled = false;
        }
    }

    void OnDestroy()
    {
        if (null != m_material)
        {
            DestroyImmediate(m_material);

            m_material = null;
        }
    }

    void OnEnable()
    {
        // If either material is null, nothing is swapped but the component stays enabled. Update
        // still runs out fadeDuration, and OnDisable then sets materialChange as the skybox when
        // it is not null.
        if (null != RenderSettings.skybox && null != materialChange)
        {
            // 지금 스카이박스
            Material oldMtr = RenderSettings.skybox;

            // 바꿀 스카이박스를 넣고
            RenderSettings.skybox = m_material;

            // 지금 쓰고있는 스카이박스가 6면체거나 모바일거나 페이드일때
            if (oldMtr.shader.name.Equals("Skybox/6 Sided") ||
                oldMtr.shader.name.Equals("Mobile/Skybox") ||
                oldMtr.shader.name.Equals(m_material.shader.name))
            {
                SetBefore(oldMtr, m_material);

                SetAfter(materialChange, m_material);
            }
            else
            {
                // The current skybox goes back in place of the blend material.
                RenderSettings.skybox = oldMtr;
                // Other shaders are not read into the blend slots, so the fade is dropped. m_fTime
                // is still 0, so OnDisable leaves the skybox alone.
                enabled = false;
            }
        }
    }

    /// <summary>
    /// Missing tint, exposure or rotation fall back to white, 0 and 0. When the old material uses
    /// the blend shader itself, only its first-slot textures are read.
    /// </summary>
    private void SetBefore(Material oldMtr, Material material)
    {
        // 텍스쳐 넘기기
        material.SetTexture("_FrontTex", oldMtr.GetTexture("_FrontTex"));
        material.SetTexture("_BackTex", oldMtr.GetTexture("_BackTex"));
        material.SetTexture("_LeftTex", oldMtr.GetTexture("_LeftTex"));
        material.SetTexture("_RightTex", oldMtr.GetTexture("_RightTex"));
        material.SetTexture("_UpTex", oldMtr.GetTexture("_UpTex"));
        material.SetTexture("_DownTex", oldMtr.GetTexture("_DownTex"));

        // 색상
        if (oldMtr.HasProperty("_Tint"))
        {
           material.SetColor("_Tint", oldMtr.GetColor("_Tint"));
        }
        else
        {
            material.SetColor("_Tint", Color.white);
        }

        // 밝기
        if (oldMtr.HasProperty("_Exposure"))
        {
            material.SetFloat("_Exposure", oldMtr.GetFloat("_Exposure"));
        }
        else
        {
            material.SetFloat("_Exposure", 0f);
        }

        // 스카이박스 회전
        if (oldMtr.HasProperty("_Rotation"))
        {
            material.SetFloat("_Rotation", oldMtr.GetFloat("_Rotation"));
        }
        else
        {
            material.SetFloat("_Rotation", 0f);
        }
    }

    /// <summary>
    /// Fills the blend material's second slot set from the target. It resets _Blend to 0 so the
    /// first frame still shows the old sky. Rotation is not read here; OnDisable carries it over
    /// instead.
    /// </summary>
    private void SetAfter(Material mtrChange, Material material)
    {
        // 텍스쳐 넘기기
        material.SetTexture("_FrontTex2", mtrChange.GetTexture("_FrontTex"));
        material.SetTexture("_BackTex2", mtrChange.GetTexture("_BackTex"));
        material.SetTexture("_LeftTex2", mtrChange.GetTexture("_LeftTex"));
        material.SetTexture("_RightTex2", mtrChange.GetTexture("_RightTex"));
        material.SetTexture("_UpTex2", mtrChange.GetTexture("_UpTex"));
        material.SetTexture("_DownTex2", mtrChange.GetTexture("_DownTex"));

        // 색상
        if (mtrChange.HasProperty("_Tint"))
        {
            material.SetColor("_Tint2", mtrChange.GetColor("_Tint"));
        }
        else
        {
            material.SetColor("_Tint2", Color.white);
        }

        // 밝기
        if (mtrChange.HasProperty("_Exposure"))
        {
            material.SetFloat("_Exposure2", mtrChange.GetFloat("_Exposure"));
        }
        else
        {
            material.SetFloat("_Exposure2", 0f);
        }

        // 이전 스카이박스부터 시작
        material.SetFloat("_Blend", 0f);
    }

    void OnDisable()
    {
        if(false == Mathf.Approximately(m_fTime, 0f))
        {
            if (null != materialChange)
            {
                // 안돌아가고 있던 스카이박스인경우 회전되는 애들만 넘긴다.
                if (materialChange.HasProperty("_Rotation"))
                {
                    // The target takes the rotation that SetBefore copied from the old skybox, so
                    // the sky does not visibly turn at the hand-over.
                    materialChange.SetFloat("_Rotation", m_material.GetFloat("_Rotation"));
                }

                RenderSettings.skybox = materialChange;
            }

            m_fTime = 0f;
        }
    }
}
