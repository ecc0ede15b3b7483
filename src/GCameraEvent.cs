/*
 * Runs scripted camera shots and timed UI pops. Play moves this camera's parent onto a target,
 * swaps the main camera for this one when idle, and fires an animator trigger. Update keeps the
 * parent on the target until OnAniStateEnd undoes the swap. That deactivation runs OnDisable,
 * which restores hidden UI, hides the played UI, returns a frozen time scale and stops coroutines.
 * PlayUI shows a UI after a delay for a real-time duration, optionally freezing time, and
 * SetPlayCount and AddPlayCount gate plays per ID by chance and count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GCameraEvent : MonoBehaviour
{
    public enum E_CLEAR_FLAGS
    {
        Color,					//화면을 단일 색상 배경으로 지움. 
        Skybox,					//하늘 상자를 지우고 싶을 때 사용 
        Tota,
    }

    public enum E_CULLING_MASK
    {
        All,                    // 모든 레이어 그림
        Player_Monster,         // 플레이어, 몬스터, 디폴트만
        Total,
    }

    private static GCameraEvent g_Inst = null;
    /// <summary>
    /// Searches once with FindObjectOfType and caches the result; while no active instance exists
    /// it stays null and searches again on the next read.
    /// </summary>
    public static GCameraEvent Inst
    {
        get
        {
            if (null == g_Inst)
            {
                g_Inst = FindObjectOfType<GCameraEvent>();
            }
            return g_Inst;
        }
    }

    public static bool IsValid()
    {
        return null != g_Inst;
    }

    private GAnimator m_animator;
    /// <summary>
    /// Adds a new GAnimator on first access instead of fetching an existing one, then reuses it.
    /// </summary>
    public GAnimator animator
    {
        get
        {
            if (null == m_animator)
                m_animator = gameObject.AddComponent<GAnimator>();
            return m_animator;
        }
    }

    private Camera m_camera;
    public Camera cameraEvent
    {
        get
        {
            if (null == m_camera)
                m_camera = gameObject.GetComponent<Camera>();
            return m_camera;
        }
    }

    private Camera m_cameraMain;
    private List<GUIBase> m_listUIHide = new List<GUIBase>();
    private Coroutine m_coroutineUI;
    private GUIBase m_uiPlay;

    private Transform m_tmTarget;
    private Transform m_tmCache;
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
                m_tmCache = transform;
            return m_tmCache;
        }
    }

    /// <summary>
    /// Scale to restore after a freeze; m_bTimeStop is true only while OnPlayUI holds
    /// Time.timeScale at 0.
    /// </summary>
    private float m_fTimeScale = 1f;
    private bool m_bTimeStop = false;

    private class S_Data
    {
        public int nTotal;
        public int nCount;
        public int nRate;
    }
    private Dictionary<string, S_Data> m_hashPlayCount = new Dictionary<string, S_Data>();



    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moves the parent, not this transform, so the zero local offset set by Play is kept; the
        // object needs a parent.
        if (null != m_tmTarget)
        {
            tmCache.parent.position = m_tmTarget.position;
            tmCache.parent.rotation = m_tmTarget.rotation;
        }
    }

    void OnDisable()
    {
        if (0 < m_listUIHide.Count)
        {
            for (int i = 0, max = m_listUIHide.Count; i < max; i++)
            {
                m_listUIHide[i].gameObject.SetActive(true);
            }
            m_listUIHide.Clear();
        }

        if (null != m_uiPlay)
        {
            m_uiPlay.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
            m_uiPlay = null;
        }

        // StopAllCoroutines below can cut OnPlayUI short mid-freeze, so its saved scale is
        // returned here instead of leaving the game at 0.
        if (m_bTimeStop)
        {
            Time.timeScale = m_fTimeScale;
            m_bTimeStop = false;
        }

        StopAllCoroutines();
    }

    /////////////////////////////////////////////////////////////////////////
    public void Release()
    {
        OnAniStateEnd(string.Empty);
        m_hashPlayCount.Clear();
    }

    public void SetPlayCount(string strID, int nCount, int nRate)
    {
        // Zero count with 100 percent means no rule; nothing is stored, so AddPlayCount passes
        // that ID.
        if (0 == nCount && 100 == nRate)
            return;

        S_Data data = null;
        // The first registration of an ID wins; later calls neither replace it nor reset its
        // count.
        if (!m_hashPlayCount.TryGetValue(strID, out data))
        {
            data = new S_Data();
            data.nTotal = nCount;
            data.nRate = nRate;
            m_hashPlayCount.Add(strID, data);
        }
    }
    public bool AddPlayCount(string strID)
    {
        S_Data data = null;
        if (m_hashPlayCount.TryGetValue(strID, out data))
        {
            // Int Random.Range yields 0 to 99, so rate 30 passes on 30 of 100 rolls, 0 never
            // passes and 100 always does; a failed roll is not counted.
            if (data.nRate <= Random.Range(0, 100))
            {
                return false;
            }

            data.nCount++;
            // With nTotal 2 the first two passing calls return true; the third makes nCount 3 and
            // returns false, as do all later ones.
            if (data.nTotal < data.nCount)
            {
                return false;
            }
        }

        return true;
    }

    public void AddUIHide(GUIBase ui)
    {
        // Only shown UIs are recorded, so OnDisable reactivates nothing that was hidden before.
        if (ui.isShow)
        {
            ui.gameObject.SetActive(false);
            m_listUIHide.Add(ui);
        }
    }

    public void Play(string strTrigger, Transform tmParent)
    {
        m_tmTarget = tmParent;
        // 임시로 사용하기 위해 위치, 회전, 사이즈를 넣는다.
        tmCache.parent.position = tmParent.position;
        tmCache.parent.rotation = tmParent.rotation;
        tmCache.localPosition = Vector3.zero;
        tmCache.localRotation = Quaternion.identity;
        tmCache.localScale = Vector3.one;

        // A Play during a running shot only retargets and fires the new trigger.
        if (!gameObject.activeSelf)
        {
            // Read before the main camera's object is deactivated, after which Camera.main no
            // longer finds it.
            m_cameraMain = Camera.main;
            cameraEvent.enabled = true;
            gameObject.SetActive(true);
            m_cameraMain.gameObject.SetActive(false);

            animator.callbackEnd = OnAniStateEnd;
        }
        animator.animator.SetTrigger(strTrigger);
    }

    public void PlayUI(GUIBase ui, float fDelay, float fDuration, bool IsTimeStop)
    {
        // An earlier freeze is returned first so the scale saved below is the running one, not 0.
        if (m_bTimeStop)
        {
            Time.timeScale = m_fTimeScale;
            m_bTimeStop = false;
        }
        m_fTimeScale = Time.timeScale;
        m_uiPlay = ui;
        if (null != m_coroutineUI)
        {
            // Only one UI sequence runs at a time; a pause the earlier one set was given back
            // above, so the new delay (scaled time) can run.
            StopCoroutine(m_coroutineUI);
        }
        m_coroutineUI = StartCoroutine(OnPlayUI(ui, fDelay, fDuration, IsTimeStop));
    }

    /// <summary>
    /// The argument is ignored; the main camera comes back only if Play stored one.
    /// </summary>
    public void OnAniStateEnd(string strAniState)
    {
        m_tmTarget = null;
        animator.callbackExit = null;
        cameraEvent.enabled = false;
        gameObject.SetActive(false);
        if (null != m_cameraMain)
            m_cameraMain.gameObject.SetActive(true);
    }

    //////////////////////////////////////////////////////////////////////
    // 모델에 전환 셋팅
    public void SetRenderFlags(E_CULLING_MASK eCulling)
    {
        // During a shot the main camera's object is inactive, so the reference stored by Play is
        // used instead.
        Camera camera = Camera.main;
        if (gameObject.activeSelf)
        {
            camera = m_cameraMain;
        }

        switch (eCulling)
        {
            case E_CULLING_MASK.All:
                cameraEvent.cullingMask = camera.cullingMask;
                break;

            case E_CULLING_MASK.Player_Monster:
                cameraEvent.cullingMask =
                    1 << LayerMask.NameToLayer("Player")
                    | 1 << LayerMask.NameToLayer("Monster")
                    | 1 << LayerMask.NameToLayer("Default");
                break;
        }
    }

    public void SetClearFlags(CameraClearFlags eClear)
    {
        cameraEvent.clearFlags = eClear;
    }

    public void SetRenderFlags(E_CULLING_MASK eCulling, CameraClearFlags eClear)
    {
        SetRenderFlags(eCulling);
        SetClearFlags(eClear);
    }

    public void SetFOV(float fFOV)
    {
        cameraEvent.fieldOfView = fFOV;
    }

    IEnumerator OnPlayUI(GUIBase ui, float fDelay, float fDuration, bool IsTimeStop)
    {
        // Scaled time: the delay stretches as timeScale drops and does not run out while it is 0.
        yield return new WaitForSeconds(fDelay);
        ui.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        // A duration of about zero leaves the UI shown, with no timer and no freeze.
        if (!Mathf.Approximately(fDuration, 0.0f))
        {
            // Real time lets the wait end even at scale 0; delay 1 and duration 2 at scale 1 show
            // the UI at 1 s and hide it at 3 s.
            float fRealTime = Time.realtimeSinceStartup;
            if (IsTimeStop)
            {
                Time.timeScale = 0.0f;
                m_bTimeStop = true;
            }

            while (fRealTime + fDuration > Time.realtimeSinceStartup)
            {
                yield return null;
            }

            ui.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
            if (IsTimeStop)
            {
                Time.timeScale = m_fTimeScale;
                m_bTimeStop = false;
            }
        }
        m_coroutineUI = null;
    }
}
