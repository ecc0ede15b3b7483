using UnityEngine;

/// <summary> 빔 이펙트 클래스. </summary>
public class SAObjectEffectBeam : MonoBehaviour
{
    /// <summary> 배경 라인 렌더러. </summary>
    public LineRenderer lineRendererBG;
    /// <summary> 흐르는 라인 렌더러. </summary>
    public LineRenderer lineRendererScroll;
    /// <summary> 시작 위치의 Transform </summary>
    public Transform tmTail;
    /// <summary>
    /// Fraction of the maximum distance currently drawn, 0 to 1.
    /// </summary>
    [Range(0f, 1f)]
    public float distanceRate;
    /// <summary> 이펙트 흐르는 속도. </summary>
    public float effectSpeed = 1f;
    /// <summary> 연장 스피드. </summary>
    public float speed = 1f;

    /// <summary> 캐싱. </summary>
    private Transform m_tmCache;
    /// <summary> 흐르는 이펙트 머티리얼 </summary>
    private Material m_materialScroll;
    /// <summary> 최대 거리. </summary>
    private float m_fMaxDistance;
    /// <summary>
    /// Forces a redraw on the next Update after distance changes even if distanceRate did not move.
    /// </summary>
    private bool m_IsUpdate;

    /// <summary> Transform 캐시. </summary>
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }//if

            return m_tmCache;
        }//get
    }//tmCache

    /// <summary> 거리 설정. </summary>
    public float distance
    {
        set
        {
            if (!Mathf.Approximately(m_fMaxDistance, value))
            {
                // Rescales the drawn fraction so the visible length stays put: at 10 drawn of max
                // 10, a new max of 20 gives rate 0.5, then it grows from there. A value of 0
                // divides by zero, and Clamp01 turns the resulting infinity into 1.
                distanceRate = Mathf.Clamp01(m_fMaxDistance / value);
                m_fMaxDistance = value;

                // 갱신
                m_IsUpdate = true;
            }//if
        }//set
    }//distance

    //각 이펙트 별 사용되는 Material 인스턴스화
    private void Awake()
    {

        if(null != lineRendererScroll)
        {
            // Copies the material so scrolling the texture offset on one beam does not scroll
            // every beam sharing it.
            m_materialScroll = new Material(lineRendererScroll.material);
            lineRendererScroll.material = m_materialScroll;
        }
   }//Awake();

    /// <summary> 오브젝트 활성화시 호출. </summary>
    private void OnEnable()
    {
        // A reused beam starts empty and grows again from its source.
        distanceRate = 0f;

        if (null != lineRendererBG)
        {
            lineRendererBG.positionCount = 0;
        }//if

        if (null != lineRendererScroll)
        {
            lineRendererScroll.positionCount = 0;
        }//if
    }//OnEnable()

    /// <summary> 프레임 갱신. </summary>
    private void Update()
    {
        if (null == m_materialScroll)
        {
            return;
        }//if

        Vector2 vPos = m_materialScroll.mainTextureOffset;
        // Offset decreases by effectSpeed per second, making the texture flow along the line.
        vPos.x -= GDateTime.smoothDeltaTime * effectSpeed;
        m_materialScroll.mainTextureOffset = vPos;

        float fDist = distanceRate;
        distanceRate += speed * GDateTime.smoothDeltaTime;
        distanceRate = Mathf.Min(1f, distanceRate);

        // Points are rewritten only while growing or after distance changed, not every frame.
        if (!Mathf.Approximately(fDist, distanceRate) || m_IsUpdate)
        {
            float fDistance = m_fMaxDistance * distanceRate;
            if (null != lineRendererBG)
            {
                lineRendererBG.positionCount = 2;
                // Points are in local space along +Z; index 0 keeps its default at the origin.
                lineRendererBG.SetPosition(1, new Vector3(0f, 0f, fDistance));
            }//if

            if (null != lineRendererScroll)
            {
                lineRendererScroll.positionCount = 2;
                lineRendererScroll.SetPosition(1, new Vector3(0f, 0f, fDistance));
            }//if

            if (null != tmTail)
            {
                // The tail follows the beam end in world space along the object's forward.
                tmTail.position = tmCache.position + tmCache.forward * fDistance;
            }//if

            // 갱신
            m_IsUpdate = false;
        }//if
    }//Update()    
}//class SAObjectEffectBeam
