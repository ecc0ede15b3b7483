/*
 * Caches UI screens by resource ID (the type name by default), loads their prefabs from Resources,
 * makes inactive copies or pooled copies, and tracks which popups are open. Lookups go through
 * Get, which tries the cache, then a live object of the type, then DuplicateUI, which loads
 * through AddObject and LoadObject. Popup order lives in m_listShowUI with a separate Unique slot;
 * RemoveShowList closes the top entry and IsEmptyList builds on it. On a scene load, another
 * GUIManager found in the scene receives every collection by reference and this one destroys
 * itself. Static helpers format times, toggle buttons, feed localization files and move scroll
 * views.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#region GUI Manager
//************************************************************
//! GUI 관리자스크립트
/*!
    \클라이언트 에서 사용 되는 UI 들의 관리 를 위한 관리자
*/
//************************************************************
[AddComponentMenu("Soltevo/UI/GUIManager")]
public class GUIManager : GSingletonMono<GUIManager>
{
    /// <summary>
    /// Frame number of the last duplicate-manager check in OnLevelFinishedLoading; it is static, so
    /// every manager alive during a scene load sees the same value and the check runs at most once
    /// per frame.
    /// </summary>
    static int g_nFrameCount = 0;

    //! UI 리스트
    Dictionary<string, GUIBase> m_hashList = new Dictionary<string, GUIBase>();

    //! UI 로딩 리스트
    List<GUIBase> m_listLoaded = new List<GUIBase>();

    //! 파일 로드 대기 리스트
    Dictionary<string, UIObject> m_hashObject = new Dictionary<string, UIObject>();

    //! 파일 로드 대기 리스트
    Dictionary<string, List<GUIBase>> m_hashDuplicate = new Dictionary<string, List<GUIBase>>();

    //! 파일 로드 대기 리스트 순차 진행
    List<UIObject> m_listObject = new List<UIObject>();

    //! UI 저장 경로.
    public string resPath { get; set; }

    //! UI 열기 동작 대기.
    public bool reqWait { get; set; }

    //! UI 메인 카메라.
    static Camera g_uiCameraMain = null;
    public static Camera uiCameraMain
    {
        get
        {
            // Resolved lazily and kept in a static; while nothing matches, the search repeats on
            // every access.
            if (null == g_uiCameraMain)
            {
                // Only a camera whose culling mask is exactly the UI layer bit matches: with UI on
                // layer 5 the wanted mask is 32, so a camera drawing UI plus Default (mask 33) is
                // skipped.
                int nUILayerMask = 1 << LayerMask.NameToLayer("UI");
                for (int i = 0; i < UICamera.list.size; i++)
                {
                    Camera camera = UICamera.list[i].gameObject.GetComponent<Camera>();
                    if (camera.cullingMask == nUILayerMask)
                    {
                        g_uiCameraMain = camera;
                        break;
                    }
                }
            }
            return g_uiCameraMain;
        }
    }

    Transform m_tmCache = null;
    public Transform tmCache
    {
        get
        {
            // Cached transform used as the parent for instantiated prefabs and as the target when
            // loaded UIs move to another manager.
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }
            return m_tmCache;
        }
    }

    /// <summary>
    /// The one Unique popup currently open; it is kept outside m_listShowUI, and RemoveShowList
    /// closes it before anything else.
    /// </summary>
    GUIBase m_uiUnique = null;

    bool m_IsSFXMute = false;
    /// <summary>
    /// SFX Mute 처리
    /// </summary>
    public bool sfxMute
    {
        get { return m_IsSFXMute; }
        set
        {
            // Only a change is pushed, and only to active UIs in m_hashList; inactive or
            // unregistered ones keep their old setting.
            if (m_IsSFXMute != value)
            {
                m_IsSFXMute = value;

                Dictionary<string, GUIBase>.Enumerator e = m_hashList.GetEnumerator();
                while (e.MoveNext())
                {
                    if (null == e.Current.Value || !e.Current.Value.gameObject.activeInHierarchy)
                        continue;

                    e.Current.Value.sfxMute = value;
                }
            }
        }
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 생성시 처리.
    public override void Awake()
    {
        base.Awake();
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 활성화 씬 로딩 처리 이벤트 등록.
    void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnUnloadSceneCB;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 비활성화 씬 로딩 처리 이벤트 해제.
    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= OnUnloadSceneCB;
    }

    Dictionary<string, string> m_hashFontPath = new Dictionary<string, string>();
    /// <summary>
    /// 폰트를 추가한다.
    /// </summary>
    /// <param name="strKey"></param>
    /// <param name="strPath"></param>
    public void AddFont(string strKey, string strPath)
    {
        if (string.IsNullOrEmpty(strKey))
            return;

        // A repeated key overwrites the earlier path; a null or empty key is ignored.
        m_hashFontPath[strKey] = strPath;
    }

    public Font GetFont(string strKey)
    {
        string strPath = string.Empty;
        if (!m_hashFontPath.TryGetValue(strKey, out strPath))
        {
            return null;
        }

        // Loads from Resources on every call instead of caching the font; an unknown key or a
        // missing asset gives null.
        Font retFont = Resources.Load<Font>(strPath);
        if (null == retFont)
        {
            return null;
        }

        return retFont;
    }

    public int GetFontCount()
    {
        return m_hashFontPath.Count;
    }

    /// <summary>
    ///! 씬 로딩 처리.
    /// 중복 체크 하는것 대하여는 한 프레임내에서 처리주 1 회만 처리를 할수 있도록 개선.
    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Scheduled removals are settled first: an entry stays only if its loadLevel equals the
        // build index of the scene just loaded, so a UI marked in scene 2 survives a reload of
        // scene 2 but is removed when scene 3 loads.
        int nCurrent = scene.buildIndex;

        // 삭제 목록을 돌면서.
        for (int i = m_listDestroy.Count; 0 < i; )
        {
            // Walking backwards lets RemoveAt drop the current entry without shifting entries not
            // yet visited.
            GUIBase uiBase = m_listDestroy[--i];
            if (null == uiBase || uiBase.loadLevel != nCurrent)
            {
                // Remove looks up uiBase.resID in m_hashList and destroys the instance registered
                // there; a null entry does nothing here and is only dropped from the list.
                Remove(uiBase);
                m_listDestroy.RemoveAt(i);
            }
        }

        // IsDontDestroyOnLoad 하기에는 UNet 과 충돌 한다. 
        // 이럴 경우 Scene 넘어 가면서 다시 오브젝트가 추가 되돼 충돌 처리가 필요하다.
        if (this == GSingletonMono<GUIManager>.g_Instance && g_nFrameCount != Time.frameCount)
        {
            // Runs only on the current singleton and at most once per frame; the first other
            // GUIManager found takes over everything and this object is destroyed.
            GUIManager[] arrGUIManager = GameObject.FindObjectsOfType<GUIManager>();
            for (int i = 0; i < arrGUIManager.Length; i++)
            {
                // 자신은 아닌 녀석을 찾았다면.
                if (arrGUIManager[i] != this)
                {
                    // 가지고 있는 UI 들의 Parent 를 설정해 주고
                    for (int j = 0, n = m_listLoaded.Count; j < n; j++)
                    {
                        // Reparenting keeps the loaded UIs alive when this manager's GameObject is
                        // destroyed.
                        m_listLoaded[j].tmCache.parent = arrGUIManager[i].tmCache;
                    }
                    // 데이터를 반대쪽에 설정 해준 뒤 자신은 삭제 처리를 한다.
                    arrGUIManager[i].resPath = resPath;
                    // The collections are handed over by reference, so the survivor works on the
                    // very same lists and dictionaries, including any pool list a caller already
                    // holds.
                    arrGUIManager[i].m_hashList = m_hashList;
                    arrGUIManager[i].m_listLoaded = m_listLoaded;
                    arrGUIManager[i].m_hashObject = m_hashObject;
                    arrGUIManager[i].m_hashDuplicate = m_hashDuplicate;
                    arrGUIManager[i].m_listObject = m_listObject;
                    arrGUIManager[i].m_listStep = m_listStep;
                    arrGUIManager[i].m_hashStep = m_hashStep;
                    arrGUIManager[i].m_listDestroy = m_listDestroy;
                    arrGUIManager[i].m_hashFontPath = m_hashFontPath;
                    arrGUIManager[i].m_listShowUI = m_listShowUI;
                    arrGUIManager[i].m_listShowList = m_listShowList;
                    arrGUIManager[i].m_uiUnique = m_uiUnique;
                    // Destroy takes effect at the end of the frame, so the singleton is repointed
                    // right after it, and the break stops at the first other manager.
                    Destroy(gameObject);
                    GSingletonMono<GUIManager>.g_Instance = arrGUIManager[i];
                    break;
                }
            }
            // Recorded even when no other manager exists, so the scan is skipped for the rest of
            // this frame.
            g_nFrameCount = Time.frameCount;
        }
    }

    /// <summary>
    /// 씬 언로딩 처리.
    /// </summary>
    void OnUnloadSceneCB(UnityEngine.SceneManagement.Scene scene)
    {
        // 숨겨 두었던 UI 들을 다시 보여 준다.
        ShowList(true);
    }

    //------------------------------------------------------------
    // Step.
    //! 대기 UI 단계 리스팅
    List<GUIBase> m_listStep = new List<GUIBase>();

    //! 대기 UI 단계 리스팅
    Dictionary<Transform, int> m_hashStep = new Dictionary<Transform, int>();

    //------------------------------------------------------------
    /// <summary>
    ///! 스텝 순차 진행 한다.
    void OnPlayStep()
    {
        // Each tick shows the oldest queued UI (first in, first out); the repeating invoke cancels
        // itself once the queue is empty.
        if (0 < m_listStep.Count)
        {
            m_listStep[0].Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            m_listStep.RemoveAt(0);
        }
        else
        {
            CancelInvoke("OnPlayStep");
        }
    }

    //------------------------------------------------------------
    /// <summary>
    ///! Step 값 초기화.
    void OnResetStep()
    {
        // Clearing every count makes all targets start again at 1 after a quiet second.
        m_hashStep.Clear();
    }

    //------------------------------------------------------------
    /// <summary>
    ///! Step 값 리턴.
    public int GetStepCount(Transform tmTarget, GUIBase ui, bool IsAddList)
    {
        // Counts calls per target transform within a burst. The first call records 1 and queues
        // nothing; later calls increment, and with IsAddList they queue ui for OnPlayStep. Three
        // calls for one target within a second return 1, 2, 3; a call after a second with no calls
        // at all returns 1.
        if (m_hashStep.ContainsKey(tmTarget))
        {
            ++m_hashStep[tmTarget];
            if (IsAddList)
            {
                if (m_listStep.Count == 0)
                {
                    // The 0.1 s repeat starts only when the queue was empty, so queued UIs appear
                    // one per tick.
                    InvokeRepeating("OnPlayStep", 0.1f, 0.1f);
                }
                m_listStep.Add(ui);
            }
        }
        else
        {
            m_hashStep[tmTarget] = 1;
        }

        // Reset Step Count.
        CancelInvoke("OnResetStep");
        // Cancelling and invoking again moves the reset to one second after the latest call for
        // any target.
        Invoke("OnResetStep", 1.0f);

        return m_hashStep[tmTarget];
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 로딩 추가
    public void AddObject(string strPath, string strResID)
    {
        // Records are keyed by resource ID alone, so a later call with another path keeps the
        // first path. An existing record whose prefab is still null is queued again, which can put
        // it in the load list twice and retries a load that found nothing.
        UIObject uiObject = null;
        // 리스트를 돌며 중복데이터 체크.
        if (m_hashObject.TryGetValue(strResID, out uiObject))
        {
            if (null == uiObject.objectUI)
                m_listObject.Add(uiObject);
        }
        else
        {
            uiObject = new UIObject();

            uiObject.strPath = strPath;
            uiObject.strResID = strResID;

            // 맵에 추가 하고 로드 리스트에도 추가.
            m_hashObject.Add(strResID, uiObject);
            m_listObject.Add(uiObject);
        }
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 리소스를 읽는다.
    public bool LoadObject()
    {
        // 로딩 할 프리팹이 존재 하면.
        int i = m_listObject.Count - 1;
        // Loads one record per call, the most recently queued first; callers can loop while it
        // returns true to empty the queue.
        if (0 <= i)
        {
            UIObject uiObject = m_listObject[i];

            // 프리팹을 로딩 한다.
            string strPath = uiObject.strPath + "/" + uiObject.strResID;
            // The path is folder plus resource ID, e.g. "UI" and "ShopPopup" give "UI/ShopPopup";
            // a missing asset leaves objectUI null, and DuplicateUI then builds an empty
            // GameObject carrying T.
            uiObject.objectUI = Resources.Load(strPath);
            m_listObject.RemoveAt(i);
        }
        return (0 < m_listObject.Count);
    }

    public T GetLoad<T>() where T : GUIBase
    {
        return GetLoad<T>(resPath);
    }

    public T GetLoad<T>(string strPath) where T : GUIBase
    {
        // typeof(T).ToString() is the namespace-qualified type name, so the prefab must be named
        // after the class.
        string strResID = typeof(T).ToString();

        // 리소스 요청.
        AddObject(strPath, strResID);
        // When AddObject has just queued the record, LoadObject takes it first because it works
        // from the end.
        LoadObject();

        return Get<T>(strResID);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI 타입으로 구하기.
    public T Get<T>() where T : GUIBase
    {
        string strResID = typeof(T).ToString();
        return Get<T>(strResID);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 리소스 아이디로 구하기.
    public T Get<T>(string strResID) where T : GUIBase
    {
        // Falls back in order: cached entry, then any live object of type T, then a new copy from
        // DuplicateUI. A destroyed cached object compares equal to null and takes the same path.
        // FindObjectOfType sees only active objects, so an inactive existing UI is not found here.
        GUIBase uiBase = null;

        // 추가 된것을 읽는다.
        if ((false == m_hashList.TryGetValue(strResID, out uiBase))
                || null == uiBase)
        {
            // 검색 하고.
            if (null == (uiBase = GameObject.FindObjectOfType<T>()))
            {
                // 복제 처리.
                uiBase = DuplicateUI<T>(strResID);
            }
            // 추가 처리.
            if (null != uiBase)
                m_hashList[strResID] = uiBase;
        }

        // Null only when every step failed, and nothing is cached in that case.
        return uiBase as T;
    }

    public T DuplicateUI<T>(string strResID) where T : GUIBase
    {
        // With a load record, builds a new copy: the loaded prefab is instantiated under this
        // manager, or a bare GameObject with T added is made at the scene root when loading found
        // nothing.
        UIObject uiObject = null;
        // 리스트를 돌며 중복데이터 체크.
        if (m_hashObject.TryGetValue(strResID, out uiObject))
        {
            // 추가 한다.
            GameObject goUI = null;
            if (null == uiObject.objectUI)
            {
                goUI = new GameObject(strResID);
                goUI.AddComponent<T>();
            }
            else
            {
                goUI = GameObject.Instantiate(uiObject.objectUI, tmCache) as GameObject;
                goUI.name = strResID;
            }
            // The copy is deactivated before it is returned, so the caller decides when it shows.
            T goGUIBase = goUI.GetComponent<T>() as T;
            goUI.SetActive(false);
            return goGUIBase;
        }
        // 마지막으로 스탠다드 버전으로 체크 한다.
        if (!string.IsNullOrEmpty(resPath))
        {
            // 리소스 위치는 다를 수 있으니.
            AddObject(resPath, strResID);
            // AddObject creates the record under resPath, so the recursive call takes the first
            // branch and cannot recurse again.
            LoadObject();
            return DuplicateUI<T>(strResID);
        }
        // Null when there is no record and no default folder.
        return null;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI 타입으로 구하기.
    public T GetPool<T>(GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Default) where T : GUIBase
    {
        // Each type gets its own pool list on first request. Every object returned is inactive and
        // marked isUsed; an entry is handed out again only once its isUsed flag is false.
        string strResID = typeof(T).ToString();

        List<GUIBase> listBase = null;
        if (!m_hashDuplicate.TryGetValue(strResID, out listBase))
        {
            listBase = new List<GUIBase>();
            m_hashDuplicate.Add(strResID, listBase);
        }

        // Scans from the end, dropping destroyed entries along the way and reusing the first free
        // one.
        for (int i = listBase.Count; 0 < i;)
        {
            GUIBase guiBase = listBase[--i];
            if (null == guiBase)
                listBase.RemoveAt(i);
            else if (!guiBase.isUsed)
            {
                guiBase.isUsed = true;
                guiBase.gameObject.SetActive(false);
                return guiBase as T;
            }
        }

        // 없으면.
        T goGUIBase = DuplicateUI<T>(strResID);

        // A new copy joins the pool only if DuplicateUI produced one; otherwise null is returned
        // and the pool is unchanged.
        if (null != goGUIBase)
        {
            goGUIBase.isUsed = true;
            listBase.Add(goGUIBase);
            goGUIBase.gameObject.SetActive(false);
        }

        return goGUIBase;
    }

    //------------------------------------------------------------
    /// <summary>
    /// 중복된 유아이리스트를 가져온다.
    public List<GUIBase> GetPoolList<T>() where T : GUIBase
    {
        // Returns the live pool list itself, or null when GetPool was never called for T.
        string strResID = typeof(T).ToString();

        List<GUIBase> listBase = null;
        if (m_hashDuplicate.TryGetValue(strResID, out listBase))
            return listBase;

        return listBase;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! Listup Ui
    public void Add(GUIBase uiBase)
    {
        // Registers one UI per concrete type. Passing the same object again does nothing; any
        // other object of a listed type is never added and is destroyed unless a pool exists under
        // its resID, which is how GetPool copies survive registering.
        for (int i = 0, n = m_listLoaded.Count; i < n; ++i)
        {
            if (m_listLoaded[i] == uiBase)
            {
                return;
            }

            if (m_listLoaded[i].GetType() == uiBase.GetType())
            {
                if (!m_hashDuplicate.ContainsKey(uiBase.resID))
                {
                    // 스탠다드와 중복된다!!!
                    Destroy(uiBase.gameObject);
                }
                return;
            }
        }
        m_listLoaded.Add(uiBase);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 지우기
    public void Remove<T>() where T : GUIBase
    {
        string strResID = typeof(T).ToString();
        Remove(strResID);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI Base 사용.
    public void Remove(GUIBase uiBase)
    {
        // A null UI is ignored.
        if (null == uiBase)
            return;

        Remove(uiBase.resID);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 리소스 아이디로 지우기.
    public void Remove(string strResID)
    {
        GUIBase uiBase = null;
        // Unknown IDs are ignored; a known one leaves both the cache and the loaded list before
        // its object is destroyed, so a later Get finds or builds a new one.
        if (m_hashList.TryGetValue(strResID, out uiBase))
        {
            m_hashList.Remove(strResID);
            m_listLoaded.Remove(uiBase);
            Destroy(uiBase.gameObject);
        }
    }

    //------------------------------------------------------------
    //! 디스플레이 처리 대기 UI 리스트
    List<GUIBase> m_listShowUI = new List<GUIBase>();

    //! 씬 이동시 숨겨진 UI 리스트
    List<GUIBase> m_listShowList = new List<GUIBase>();

    //------------------------------------------------------------
    /// <summary>
    ///! 씬 이동을 할경우 예외로 처리될 UI 들에 대한 표기를 숨긴다.
    public void ShowList(bool isShow)
    {
        // 숨겨 두었던 리스트 대상 UI 들을 다시 보여 준다.
        if (isShow)
        {
            // Restores every UI hidden by the last ShowList(false) and then forgets them; each
            // scene unload calls this branch.
            if (0 < m_listShowList.Count)
            {
                for (int i = 0, n = m_listShowList.Count; i < n; ++i)
                {
                    m_listShowList[i].visible = true;
                }
                m_listShowList.Clear();
            }
        }
        // 리스트 대상 UI 들을 숨기고 리스트에 등록한다.
        else
        {
            // Only UIs cached in m_hashList with isShowList set are hidden and recorded; pooled
            // copies and unregistered UIs are untouched.
            m_listShowList.Clear();
            Dictionary<string, GUIBase>.Enumerator e = m_hashList.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value.isShowList)
                {
                    e.Current.Value.visible = false;
                    m_listShowList.Add(e.Current.Value);
                }
            }
        }
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI 디스플레이 멈춤대기 리스트에 등록
    public void AddShowList(GUIBase uiBase)
    {
        // A Unique popup replaces any open Unique one, which is closed with Show(false, Total,
        // Hide), and never enters m_listShowUI. A UniqueQueue popup first hides the topmost other
        // UniqueQueue entry. Every non-Unique popup then moves to the end of the list, which
        // RemoveShowList treats as the top, so adding one twice keeps a single entry.
        switch (uiBase.popupType)
        {
            // 특정 UI 단독으로만 처리되는 타입.
            case GUIBase.E_POPUP_TYPE.Unique:
                // 대기 리스트가 이미 동작중이라면, 대기중인 UI 들 제거.
                if (null != m_uiUnique)
                {
                    m_uiUnique.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                }
                m_uiUnique = uiBase;
                return;
            // 현재 또는 이전 UI들 끼리만 처리되는 타입.
            case GUIBase.E_POPUP_TYPE.UniqueQueue:
                _ShowUniqueUI(false, uiBase);
                break;
        }
        m_listShowUI.Remove(uiBase);
        m_listShowUI.Add(uiBase);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI 디스플레이 처리 대기 리스트에서 제거
    ///return : IShow 상태 다시 원복.
    public bool RemoveShowList(GUIBase uiBase)
    {
        // 단독으로 출력되는 창이 무조건 먼저 닫히게 처리.
        if (null != m_uiUnique && null == uiBase)
        {
            // 이전 표시를 허용 하지 않으면.
            if (!m_uiUnique.IsEnableClose())
            {
                // A Unique popup that refuses to close blocks the request, and nothing beneath it
                // is touched.
                return false;
            }

            // A null uiBase means close the top, and an open Unique popup counts as the top, so it
            // is closed alone and false is returned even if other popups remain.
            m_uiUnique.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
            m_uiUnique = null;

            // 모든 창이 싹 닫혀야 되기 때문에. 무조건 리턴 false
            return false;
        }

        // 지우는 대상이 단독이었다면.
        if (m_uiUnique == uiBase)
        {
            // Clearing the slot is enough for a Unique popup, since it never sits in m_listShowUI.
            m_uiUnique = null;
        }

        // Returns true only when m_listShowUI is empty, meaning nothing is left to close; every
        // path that closes or removes something returns false.
        if (0 < m_listShowUI.Count)
        {
            // 만약 비워져있다면.
            if (null == uiBase)
            {
                // For a close-the-top request the last entry is chosen: with [A, B, C], C is
                // closed if its IsEnableClose allows it.
                uiBase = m_listShowUI[m_listShowUI.Count - 1];

                // 이전 표시를 허용 하지 않으면.
                if (!uiBase.IsEnableClose())
                {
                    return false;
                }
                uiBase.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
            }

            // 대기 중인 리스트에서 제외.
            for (int i = m_listShowUI.Count; 0 < i; )
            {
                // Searching from the end removes only the topmost occurrence; after that, removing
                // a UniqueQueue popup makes the next UniqueQueue entry below it visible again.
                GUIBase ui = m_listShowUI[--i];
                if (ui == uiBase)
                {
                    m_listShowUI.RemoveAt(i);
                    break;
                }
            }
        }
        // 당장 화면에 표현될 것이 없을때만.
        else
        {
            return true;
        }

        // 지워지는 UI 가 유니크큐라는 전재하에 디스플레이 처리.
        if (uiBase.popupType == GUIBase.E_POPUP_TYPE.UniqueQueue)
            _ShowUniqueUI(true, null);

        return false;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 비어 있는지 체크
    public bool IsEmptyList()
    {
        // When reqWait is false this calls RemoveShowList(null), which closes the top popup if it
        // may close, so the call changes state; it returns true only when no popup was open.
        return (false == reqWait && RemoveShowList(null));
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UniqueQueue UI 표기 처리
    void _ShowUniqueUI(bool IsShow, GUIBase uiBase)
    {
        // Affects only the topmost UniqueQueue entry other than uiBase, setting visible to IsShow
        // when its isShow differs; entries of other popup types are skipped.
        for (int i = m_listShowUI.Count - 1; 0 <= i; --i)
        {
            switch (m_listShowUI[i].popupType)
            {
                case GUIBase.E_POPUP_TYPE.UniqueQueue:
                    if (uiBase == m_listShowUI[i])
                        continue;

                    if (IsShow != m_listShowUI[i].isShow)
                        m_listShowUI[i].visible = IsShow;
                    // break leaves only the switch, so setting i to -1 is what ends the loop after
                    // the first match.
                    i = -1;
                    break;
            }
        }
    }

    //------------------------------------------------------------
    //! 제거 예약 리스트
    List<GUIBase> m_listDestroy = new List<GUIBase>();

    //------------------------------------------------------------
    /// <summary>
    ///! 제거 예약.
    public void AddDestroyUI(GUIBase uiBase)
    {
        // Each UI is scheduled at most once; OnLevelFinishedLoading settles the list at the next
        // scene load.
        if (!m_listDestroy.Contains(uiBase))
            m_listDestroy.Add(uiBase);
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 제거 취소.
    public void RemoveDestroyUI(GUIBase uiBase)
    {
        // Cancels a scheduled removal; a UI that was never scheduled is ignored.
        m_listDestroy.Remove(uiBase);
    }

    #region static method
    //------------------------------------------------------------
    /// \return 초 단위 시간을 시:분:초 또는 분:초 문자열로 보내준다.
    public static string TimeToString(int nTotalSec)
    {
        // Hours appear only when non-zero: 3725 gives 1 h, 2 min, 5 s and "01:02:05", while 125
        // gives "02:05". D2 sets a minimum width, so 360000 seconds gives "100:00:00".
        int nHour = nTotalSec / 3600;
        int nMin = (nTotalSec / 60) % 60;
        int nSec = (nTotalSec % 60);

        if (0 < nHour)
        {
            string strTime = string.Format("{0:D2}:{1:D2}:{2:D2}", nHour, nMin, nSec);
            return strTime;
        }
        else
        {
            string strTime = string.Format("{0:D2}:{1:D2}", nMin, nSec);
            return strTime;
        }
    }
    //------------------------------------------------------------
    /// <summary>
    /// 버튼 활성화/비활성화 처리.
    /// </summary>
    public static void EnableButton(UIButton button, bool IsEnable)
    {
        // Acts only on a change, so repeated calls do not reapply the button state.
        if (button.enabled != IsEnable)
        {
            button.enabled = IsEnable;
            button.SetState(IsEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        }
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 리소스 경로 설정.
    static string g_strLocalizationPath = string.Empty;
    public static void SetLocalizationPath(string strPath)
    {
        // The folder is kept in a static that LoadFunction reads, so it has to be set before
        // localization files are read through this loader.
        g_strLocalizationPath = strPath;
        Localization.loadFunction = (Localization.LoadFunction)LoadFunction;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! 로딩
    /// \로컬라이징 경로에 파일이 없거나 실패처리 일 경우 NULL 처리된다.
    public static byte[] LoadFunction(string path)
    {
        // Reads the file as a TextAsset under the stored folder, e.g. folder "Lang" and path
        // "English" give "Lang/English"; null when no such asset exists.
        TextAsset textAsset = Resources.Load<TextAsset>(g_strLocalizationPath + "/" + path);
        if (null != textAsset)
        {
            return textAsset.bytes;
        }
        return null;
    }

    //------------------------------------------------------------
    /// <summary>
    /// 스크롤 뷰 포지션 설정.
    public static void SetScrollViewPosRect(UIScrollView uiScrollView, Transform tmItem, float strength, bool considerInactive)
    {
        // 위치 설정
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(tmItem, considerInactive);

        // Measures the item's widget bounds relative to the item itself, then reuses the bounds
        // overload.
        SetScrollViewPosRect(uiScrollView, tmItem, bounds, strength);
    }

    //------------------------------------------------------------
    /// <summary>
    /// 스크롤 뷰 포지션 설정.
    public static void SetScrollViewPosRect(UIScrollView uiScrollView, Transform tmItem, Bounds boundsItem, float strength = 10f)
    {
        // Moves the panel only as far as needed to bring the item's bounds inside the visible
        // area, working in the panel's local space; corner 1 supplies the left and top edges and
        // corner 3 the right and bottom edges.
        Transform foundationTransform = uiScrollView.panel.cachedTransform;
        Vector3[] corners = uiScrollView.panel.worldCorners;
        Vector3 tmPos1 = foundationTransform.InverseTransformPoint(corners[1]);
        Vector3 tmPos3 = foundationTransform.InverseTransformPoint(corners[3]);
        Vector3 tmPosItem = foundationTransform.InverseTransformPoint(tmItem.position);
        Vector2 panelMoveOffset = Vector2.zero;

        if (UIDrawCall.Clipping.SoftClip == uiScrollView.panel.clipping)
        {
            // Soft clipping is actually inset by the edge softness, so we need to adjust for this.
            tmPos1.x += uiScrollView.panel.clipSoftness.x;
            tmPos3.x -= uiScrollView.panel.clipSoftness.x;
            tmPos3.y += uiScrollView.panel.clipSoftness.y;
            tmPos1.y -= uiScrollView.panel.clipSoftness.y;
        }

        if (uiScrollView.canMoveHorizontally)
        {
            // Example: a visible left edge at -100 and an item left edge at -130 give an offset of
            // +30. If the item also passes the right edge, that check runs second and wins,
            // aligning the right edge instead.
            if (tmPos1.x > tmPosItem.x + boundsItem.min.x)
            {
                panelMoveOffset.x = tmPos1.x - (tmPosItem.x + boundsItem.min.x);
            }
            if (tmPos3.x < tmPosItem.x + boundsItem.max.x)
            {
                panelMoveOffset.x = tmPos3.x - (tmPosItem.x + boundsItem.max.x);
            }
        }
        if (uiScrollView.canMoveVertically)
        {
            // Vertically the top edge is checked first and the bottom check overrides it in the
            // same way.
            if (tmPos1.y < tmPosItem.y + boundsItem.max.y)
            {
                panelMoveOffset.y = tmPos1.y - (tmPosItem.y + boundsItem.max.y);
            }
            if (tmPos3.y > tmPosItem.y + boundsItem.min.y)
            {
                panelMoveOffset.y = tmPos3.y - (tmPosItem.y + boundsItem.min.y);
            }
        }

        // Offsets shorter than about 0.03 units (squared length below 0.001) start no spring, so
        // an item already in view leaves the panel where it is.
        if (0.001f <= panelMoveOffset.sqrMagnitude)
        {
            Vector3 origin = uiScrollView.panel.cachedTransform.localPosition;
            Vector3 to = origin + (Vector3)panelMoveOffset;

            // SpringPanel animates the panel toward the target at the given strength.
            SpringPanel.Begin(uiScrollView.panel.cachedGameObject, to, strength);
        }
    }

    //------------------------------------------------------------
    /// <summary>
    /// 스크롤 뷰 포지션 설정. // UIScrollView.SetDragAmount() 사용을 권장.
    public static void SetScrollViewPos(UIScrollView uiScrollView, Vector3 pos, float strength)
    {
        // Constrain the current target position to the bounds.
        Bounds bounds = uiScrollView.bounds;
        // Aims for the panel position that puts pos at the centre of the clipped view, then clamps
        // it to a range derived from the content bounds and the clip size.
        Vector4 clipRegion = uiScrollView.panel.finalClipRegion;
        Vector3[] corners = uiScrollView.panel.worldCorners;
        Vector3 sc = (corners[2] + corners[0]) * 0.5f;

        Vector3 startLocal = uiScrollView.panel.cachedTransform.InverseTransformPoint(pos);
        Vector3 startCenter = uiScrollView.panel.cachedTransform.InverseTransformPoint(sc);
        Vector3 delta = startLocal - startCenter;

        if (!uiScrollView.canMoveHorizontally) delta.x = 0;
        if (!uiScrollView.canMoveVertically) delta.y = 0;
        // Axes the view cannot scroll along keep their position, and z never changes.
        delta.z = 0f;

        Vector3 panelPos = uiScrollView.panel.cachedTransform.localPosition - delta;

        // The content pivot decides which edge of the bounds lines up with the clip region: px and
        // py lerp between the min and max centre positions by the pivot's fractions.
        Vector2 po = NGUIMath.GetPivotOffset(uiScrollView.contentPivot);
        float left = po.x;
        float top = 1f - po.y;

        float ox = clipRegion.z * 0.5f;
        float oy = clipRegion.w * 0.5f;
        float minx = bounds.min.x + ox;
        float maxx = bounds.max.x - ox;
        float miny = bounds.min.y + oy;
        float maxy = bounds.max.y - oy;

        float px = Mathf.Lerp(minx, maxx, left);
        float py = Mathf.Lerp(maxy, miny, top);

        Vector3 lp = uiScrollView.panel.cachedTransform.localPosition;
        Vector2 cs = uiScrollView.panel.clipping == UIDrawCall.Clipping.SoftClip ? uiScrollView.panel.clipSoftness : Vector2.zero;

        // Offset the min and max coordinates to make it relative to the bounds center.
        if (uiScrollView.canMoveHorizontally)
        {
            // With disableDragIfFits, content narrower than the clip counts as exactly clip width,
            // so the range shrinks to the soft-clip margin.
            float bw = uiScrollView.disableDragIfFits ? Mathf.Max(bounds.size.x, clipRegion.z) : bounds.size.x;
            lp.x += clipRegion.x - px;
            // The allowed x range spans content width minus clip width plus the soft-clip margins,
            // e.g. content 500 wide in a 300 wide clip allows 200 units of travel.
            panelPos.x = Mathf.Max(panelPos.x, lp.x - cs.x - (bw - clipRegion.z));
            panelPos.x = Mathf.Min(panelPos.x, lp.x + cs.x);
        }

        if (uiScrollView.canMoveVertically)
        {
            float bh = uiScrollView.disableDragIfFits ? Mathf.Max(bounds.size.y, clipRegion.w) : bounds.size.y;
            lp.y += clipRegion.y - py;
            panelPos.y = Mathf.Max(panelPos.y, lp.y - cs.y);
            // The vertical clamp mirrors the horizontal one, with the extra travel added to the
            // upper limit instead of the lower.
            panelPos.y = Mathf.Min(panelPos.y, lp.y + cs.y + (bh - clipRegion.w));
        }

        SpringPanel.Begin(uiScrollView.panel.cachedGameObject, panelPos, strength);
    }
    #endregion // static method
    #region helper class
    //------------------------------------------------------------
    /// <summary>
    ///! UI Object Help class
    public class UIObject
    {
        /// <summary>
        /// Only the first AddObject call for a resource ID sets this folder.
        /// </summary>
        public string strPath;
        public string strResID;
        /// <summary>
        /// Null until LoadObject runs, and still null if Resources.Load found nothing.
        /// </summary>
        public Object objectUI;
    }

    //------------------------------------------------------------
    /// <summary>
    ///! UI Depth 예약 리스팅용 비교자 정의
    public class CompDepth : IComparer<GUIBase>
    {
        /// <summary>
        /// Orders UIs by ascending panel depth; if either side has no panel, the two compare as
        /// equal.
        /// </summary>
        public int Compare(GUIBase lhs, GUIBase rhs)
        {
            if (null != lhs.nguiPanel && null != rhs.nguiPanel
                    && lhs.nguiPanel.depth > rhs.nguiPanel.depth)
            {
                return 1;
            }
            if (null != lhs.nguiPanel && null != rhs.nguiPanel
                    && lhs.nguiPanel.depth < rhs.nguiPanel.depth)
            {
                return -1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Coroutine that waits delay seconds of unscaled time multiplied by TIME_SCALE, so
    /// Time.timeScale has no effect; with TIME_SCALE 2, a 1 s delay ends after about 0.5 s of real
    /// time.
    /// </summary>
    static public IEnumerator OnDelay(float delay)
    {
        // A zero or negative delay ends without yielding a single frame.
        if (!Mathf.Approximately(delay, 0.0f))
        {
            float fTime = 0.0f;
            while (fTime < delay)
            {
                fTime += Time.unscaledDeltaTime * TIME_SCALE;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shared by every OnDelay wait; at zero, pending waits never finish.
    /// </summary>
    static public float TIME_SCALE = 1.0f;
    #endregion // helper class
}
#endregion
