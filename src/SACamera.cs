/*
 * Camera rig that follows a target over the floor plane. Awake casts rays through the four screen
 * corners to measure the rectangle the view covers on y = 0 and keeps its half size alongside half
 * the map's scroll size. LateUpdate eases the rig toward the target, clamps it so the view stays
 * within the map, and eases the child camera's local z toward zoomTarget plus a position-based
 * zoom. The static g_camera is set in Awake, found lazily by Inst and cleared on destroy.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 카메라
/// </summary>
public class SACamera : MonoBehaviour
{
    /// <summary> 게임 내 카메라 식별자 </summary>
    public static SACamera g_camera = null;




    Transform m_tmCache; /// <summary> 캐싱용 </summary>
    Transform m_tmCamera; /// <summary> 게임 카메라 </summary>
    Transform m_tmTarget; /// <summary> 보여줄 타겟 </summary>
    public float speed = 5.0f; /// <summary> 이동속도 </summary>

    Vector2 m_ptHalfMapSize = Vector2.zero; /// <summary> 맵 반 크기 </summary>
    Vector2 m_ptHalfFrustumSize = Vector2.zero; /// <summary> 카메라 시야 반 크기(2D) </summary>




    #region 프로퍼티
    /// <summary> 게임 내 카메라 식별자 </summary>
    public static SACamera Inst
    {
        get
        {
            if (null == g_camera)
                g_camera = FindObjectOfType<SACamera>();

            return g_camera;
        }
    }


    /// <summary> 줌아웃(Zoom Out) 기준 거리 </summary>
    public float zoomTarget
    {
        get;
        set;
    }


    #region 캐싱용
    /// <summary> 캐싱용 </summary>
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
                m_tmCache = transform;
            return m_tmCache;
        }
    }


    /// <summary> 게임 카메라 </summary>
    public Transform tmCamera
    {
        get
        {
            if (null == m_tmCamera && null != Camera.main)
                m_tmCamera = Camera.main.transform;
            return m_tmCamera;
        }
    }
    #endregion // 캐싱용


    /// <summary> 보여줄 타겟 </summary>
    public Transform target
    {
        get { return m_tmTarget; }
        set
        {
            // The first target snaps the rig to its position so the camera does not glide in;
            // later changes are eased by LateUpdate.
            if(m_tmTarget != value)
            {
                if (null == m_tmTarget)
                    tmCache.localPosition = value.position;

                m_tmTarget = value;
            }
        }
    }


    /// <summary> 카메라 x축 </summary>
    public Vector3 xAxis
    {
        get
        {
            // Axes are flattened to the ground and normalized, with world axes when there is no
            // main camera.
            Vector3 vtAxis = (null == tmCamera) ? Vector3.right : tmCamera.right;
            vtAxis.y = 0.0f;

            return vtAxis.normalized;
        }
    }


    /// <summary> 카메라 z축 </summary>
    public Vector3 yAxis
    {
        get
        {
            Vector3 vtAxis = (null == tmCamera) ? Vector3.forward : tmCamera.forward;
            vtAxis.y = 0.0f;

            return vtAxis.normalized;
        }
    }
    #endregion // 프로퍼티




    #region 초기화
    protected void Awake()
    {
        g_camera = this;

        var points = new Vector3[4];
        Vector3 centerPoint = Vector3.zero;
        Vector2 windowSize = Vector2.zero;
        float floorY = 0.0f;
        var leftList    = new List<float>();
        var rightList   = new List<float>();
        var topList     = new List<float>();
        var bottomList  = new List<float>();

        windowSize.x = Screen.width;
        windowSize.y = Screen.height;


        floorY = 0.0f;


        m_ptHalfMapSize = GSingletonMono<SAPlayManager>.Inst.csvMap.scrollSize * 0.5f;


        float nearZ = Camera.main.nearClipPlane;


        // 유동적인 내용 2개
        // 창크기
        // 맵 크기(m_ptHalfMapSize)


        Ray leftTopRay      = Camera.main.ScreenPointToRay(new Vector3(        0.0f, windowSize.y, nearZ));
        Ray rightTopRay     = Camera.main.ScreenPointToRay(new Vector3(windowSize.x, windowSize.y, nearZ));
        Ray leftBottomRay   = Camera.main.ScreenPointToRay(new Vector3(        0.0f,          0.0f, nearZ));
        Ray rightBottomRay  = Camera.main.ScreenPointToRay(new Vector3(windowSize.x,          0.0f, nearZ));

        // 각 모서리 지점
        // 창크기와 맵 크기에 따라 항상 변함
        points[0] = leftTopRay.GetPoint((leftTopRay.origin.y - floorY) / -leftTopRay.direction.y);
        // As for points[0], the distance (origin.y - floorY) / -direction.y reaches the floor:
        // origin height 10 and direction y -0.5 give 20. The rays must point downward.
        points[1] = rightTopRay.GetPoint((rightTopRay.origin.y - floorY) / -rightTopRay.direction.y);
        points[2] = leftBottomRay.GetPoint((leftBottomRay.origin.y - floorY) / -leftBottomRay.direction.y);
        points[3] = rightBottomRay.GetPoint((rightBottomRay.origin.y - floorY) / -rightBottomRay.direction.y);


        // 카메라 중점 
        Ray centerRay = Camera.main.ScreenPointToRay(new Vector3(windowSize.x / 2.0f, windowSize.y / 2.0f, nearZ));
        centerPoint = centerRay.GetPoint((centerRay.origin.y - floorY) / -centerRay.direction.y);


        leftList.Clear();
        rightList.Clear();
        topList.Clear();
        bottomList.Clear();
        for (int i = 0; i < points.Length; ++i)
        {
            // Corners with x greater than the center's go to leftList and the rest to rightList,
            // and topList takes z above the center; indexing [0] and [1] below needs two corners
            // on each side.
            if (centerPoint.x < points[i].x)
                leftList.Add(points[i].x);
            else
                rightList.Add(points[i].x);

            if (centerPoint.z < points[i].z)
                topList.Add(points[i].z);
            else
                bottomList.Add(points[i].z);
        }


        // A tilted view covers a trapezoid, so the inner edge of each pair is taken: the larger x
        // of rightList, the smaller of leftList, and likewise for z, giving the largest rectangle
        // inside it.
        var maxLeft     = (rightList[0] < rightList[1]) ? rightList[1] : rightList[0];
        var maxRight    = (leftList[0]  < leftList[1])  ?  leftList[0] :  leftList[1];
        var maxTop      = (bottomList[0] < bottomList[1])   ?    bottomList[1] :    bottomList[0];
        var maxBottom   = (topList[0]    < topList[1])      ?       topList[0] :       topList[1];


        m_ptHalfFrustumSize.x = (maxRight - maxLeft) / 2.0f;
        m_ptHalfFrustumSize.y = (maxBottom - maxTop) / 2.0f;


        // The camera's starting local z is the base that zoomAdd offsets.
        zoomTarget = tmCamera.localPosition.z;
    }
    #endregion // 초기화


    #region 갱신
    protected void LateUpdate()
    {
        if(null == m_tmTarget)
        {
            // The target is picked up only once both the play manager's player and the Photon
            // player object exist; until then the rig stays still.
            if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
                target = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache;
            else
                return;
        }


        if (null == target)
            return;


        // fixedDeltaTime is constant, so each LateUpdate closes the same share of the gap at any
        // frame rate: speed 5 with a 0.02 step moves 10 percent of the way.
        float delta = Time.fixedDeltaTime;


        // 카메라 줌인그아웃 트리거영역별 조절
        Vector3 vtPos = Vector3.Lerp(tmCache.localPosition, target.position, delta * speed);

        // 줌인, 줌아웃
        float zoomAdd = 0.0f;
        float zoomMin = 0.0f;

        var csv2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
        // Zoom starts at zoomStartPos and grows with x over zoomEndPos, capped at zoomDistance:
        // end 20, x 10 and distance 4 give -2. It uses the unclamped x.
        if (zoomMin < csv2.zoomDistance.value)
        {
            if (csv2.zoomStartPos.value <= vtPos.x)
            {
                zoomAdd = -Mathf.Clamp01(vtPos.x / csv2.zoomEndPos.value) * csv2.zoomDistance.value;
            }
        }

        // Bounds of half the map minus half the view keep the covered rectangle inside the map.
        vtPos.x = Mathf.Clamp(vtPos.x, -m_ptHalfMapSize.x + m_ptHalfFrustumSize.x, m_ptHalfMapSize.x - m_ptHalfFrustumSize.x);
        vtPos.z = Mathf.Clamp(vtPos.z, -m_ptHalfMapSize.y + m_ptHalfFrustumSize.y, m_ptHalfMapSize.y - m_ptHalfFrustumSize.y);


        tmCache.localPosition = vtPos;


        if (null!= tmCamera)
        {
            vtPos = tmCamera.localPosition;
            if (false == Mathf.Approximately(zoomTarget + zoomAdd, vtPos.z))
            {
                vtPos.z = Mathf.Lerp(vtPos.z, zoomTarget + zoomAdd, delta * speed);
                tmCamera.localPosition = vtPos;
            }
        }
    }
    #endregion // 갱신




    #region 해제
    protected void OnDestroy()
    {
        g_camera = null;
    }
    #endregion // 해제
}
