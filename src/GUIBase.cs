/*
 * Base class for NGUI screens that GUIManager tracks and opens or closes. Awake registers the
 * screen, caches its optional GUIPlayAnimation, labels and sound components, and applies the
 * language font. Show switches visibility and adds non-fixed popups to GUIManager's show list or
 * removes them. While enabled, a screen listens for scene unloads and, for the scene recorded at
 * Show time, hides itself or asks GUIManager to remove it. Screens whose showType is Destroy join
 * GUIManager's destroy list when disabled and leave it when enabled again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel))] // every screen prefab draws through its own panel
public class GUIBase : MonoBehaviour
{
    #region enums

    // 팝업창 아이템 가치 체크
    public enum E_POPUP_TYPE
    {
        Fixed = 0,              // normal UI
        UniqueQueue,            // only one
        Unique,                 // only one auto close prev ui
        Popup,                  // popup (여러개 존재)
        Total,
    }
    // 팝업창 종료시 Hide, Destroy 선택
    public enum E_SHOW_TYPE
    {
        Default = 0,
        Destroy,                // 없애기 UI
        Hide,                   // SetActive(false);
        Total,
    }

    #endregion

    #region properties

    public E_POPUP_TYPE popupType
    {
        get;
        set;
    }
    public E_SHOW_TYPE showType
    {
        get;
        set;
    }
    public System.Action<GUIBase, bool> callbackShow
    {
        get;
        set;
    }
    public virtual Transform parent
    {
        // A null parent means the GUIManager root. Local position, rotation, scale and layer are
        // reset only when the parent actually changes.
        set
        {
            Transform tmParent = value;
            if (null == tmParent)
            {
                tmParent = GSingletonMono<GUIManager>.Inst.tmCache;
            }

            if (tmCache.parent != tmParent)
            {
                tmCache.parent = tmParent;
                tmCache.localPosition = Vector3.zero;
                tmCache.localRotation = Quaternion.identity;
                tmCache.localScale = Vector3.one;

                if (gameObject.layer != tmParent.gameObject.layer)
                {
                    gameObject.SetLayer(tmParent.gameObject.layer);
                }
            }
        }
    }
    public UIPanel nguiPanel
    {
        get
        {
            if (null == m_nguiPanel)
            {
                m_nguiPanel = GetComponent<UIPanel>();
            }
            return m_nguiPanel;
        }
    }
    public bool isShow
    {
        get
        {
            return m_IsShow;
        }
    }
    public bool isUsed
    {
        get
        {
            return m_IsUsed;
        }
        set
        {
            m_IsUsed = value;
        }
    }
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }
            return m_tmCache;
        }
    }
    public string resID
    {
        get
        {
            return GetType().ToString();
        }
    }
    public int loadLevel
    {
        get
        {
            return m_nLoadLevel;
        }
    }
    public virtual bool isShowList
    {
        get
        {
            return m_IsShow;
        }
    }
    public bool sfxMute
    {
        // Write-only. It mutes every child AudioSource and sets every child UIPlaySound volume to
        // 0 when muted, 1 otherwise. The arrays are filled in Awake, so children added later are
        // not affected.
        set
        {
            if (null != m_audioSource)
            {
                for (int i = 0; i < m_audioSource.Length; i++)
                {
                    m_audioSource[i].mute = value;
                }
            }

            if (null != m_uiPlaySound)
            {
                for (int i = 0; i < m_uiPlaySound.Length; i++)
                {
                    m_uiPlaySound[i].volume = (value) ? 0f : 1f;
                }
            }
        }
    }

    #endregion
    #region MonoBehaviour

    public virtual void Awake()
    {
        GSingletonMono<GUIManager>.Inst.Add(this);

        m_IsShow = gameObject.activeInHierarchy;
        m_uiPlayAnimation = gameObject.GetComponent<GUIPlayAnimation>();
        if (null != m_uiPlayAnimation)
        {
            if (string.IsNullOrEmpty(m_uiPlayAnimation.Param))
            {
                m_uiPlayAnimation.Param = "Active";
            }
            // The animation starts disabled. OnEnable and Show drive it through play, and its end
            // event calls OnFinishAnimation to finish a hide.
            m_uiPlayAnimation.eventDelegate.Set(this, "OnFinishAnimation");
            m_uiPlayAnimation.enabled = false;
        }

        // Labels are only collected when GUIManager has fonts; otherwise OnLocalize does nothing.
        if (0 < GSingletonMono<GUIManager>.Inst.GetFontCount())
        {
            m_arrLabel = GetComponentsInChildren<UILabel>();
        }
        else
        {
            m_arrLabel = null;
        }

        m_uiPlaySound = GetComponentsInChildren<UIPlaySound>();
        m_audioSource = GetComponentsInChildren<AudioSource>();

        OnLocalize();
    }

    public virtual void OnLocalize()
    {
        if (null == m_arrLabel)
        {
            return;
        }

        string language = Localization.language;

        for (int i = 0, nMax = m_arrLabel.Length; i < nMax; ++i)
        {
            // Only labels using a bitmap font get the language's dynamic font; the others keep
            // their own.
            if (null != m_arrLabel[i].bitmapFont)
            {
                m_arrLabel[i].bitmapFont.dynamicFont = GSingletonMono<GUIManager>.Inst.GetFont(language);
            }
        }
    }

    // if enable, that UI add ShowList, if undo,, remove
    public virtual void OnEnable()
    {
        m_IsShow = true;
        if (null != m_uiPlayAnimation)
        {
            m_uiPlayAnimation.play = true;
        }

        // set show 라면, destroy 제거해주고, 
        if (E_SHOW_TYPE.Destroy == showType)
        {
            // Takes the screen off the list that OnDisable put it on.
            GSingletonMono<GUIManager>.Inst.RemoveDestroyUI(this);
        }

        // scene change 됬을때, open Popup 꺼주기
        SceneManager.sceneUnloaded += OnUnloadSceneCB;

        sfxMute = GSingletonMono<GUIManager>.Inst.sfxMute;

        // show 되었을 때 콜백
        if (null != callbackShow)
        {
            callbackShow(this, true);
        }
    }

    public virtual void OnDisable()
    {
        m_IsShow = false;
        if (E_SHOW_TYPE.Destroy == showType)
        {
            GSingletonMono<GUIManager>.Inst.AddDestroyUI(this);
        }

        // remove scene change 됬을때, open Popup 꺼주기
        SceneManager.sceneUnloaded -= OnUnloadSceneCB;

        // hide 되었을 때 콜백
        if (null != callbackShow)
        {
            callbackShow(this, false);
        }
    }

    // destroy로 설정하면, isShowList에서 제거되므로 이쪽에서 아예 visible에서 처리해준다.
    public virtual bool visible
    {
        get
        {
            return m_IsShow;
        }
        set
        {
            m_IsShow = value;
            if (value)
            {
                gameObject.SetActive(true);
            }
            else
            {
                NGUITools.SetActive(gameObject, false);
            }
        }
    }

    #endregion

    public virtual bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // show, type setting
        if (IsShow && E_SHOW_TYPE.Default != eType)
        {
            showType = eType;
            m_nLoadLevel = SceneManager.GetActiveScene().buildIndex;
        }

        // different set
        if (visible != IsShow || gameObject.activeSelf != IsShow)
        {
            // Deactivate할 때 nguiPanel visible false 아니면 AlwaysDraw 갯수 등 액티브 문제 발생
            visible = IsShow;

            // animation
            if (null != m_uiPlayAnimation)
            {
                // With an animation, the object stays active even when hiding so the close
                // animation can play. OnFinishAnimation deactivates it once the animation ends.
                gameObject.SetActive(true);
                m_IsShow = IsShow;
                m_uiPlayAnimation.play = IsShow;
            }

            if (IsShow)
            {
                // popup type setting
                popupType = ePopup;

                // popup 관리에 넣어주기
                if (E_POPUP_TYPE.Fixed != popupType)
                {
                    GSingletonMono<GUIManager>.Inst.AddShowList(this);
                }

                // show 설정 해주는 것들
                isUsed = true;
            }
            else
            {
                // Hiding uses the popupType stored by the last show, not ePopup, so callers may
                // pass any value when closing.
                if (E_POPUP_TYPE.Fixed != popupType)
                {
                    // 팝업 전용 인벤토리에 존재한다면 지워 달라하기
                    GSingletonMono<GUIManager>.Inst.RemoveShowList(this);
                }

                // hide 설정 해주는 것들
                isUsed = false;
            }

            // True only when the state changed; false means the screen was already in the
            // requested state.
            return true;
        }

        // 꺼질꺼나 켜질 필요가 없다.
        return false;
    }

    // 닫아지는데 지장 없음
    public virtual bool IsEnableClose()
    {
        return true;
    }

    /// <summary>
    /// Runs on every scene unload, but acts only when the unloaded scene's build index matches the
    /// one recorded in Show. Destroy screens go to GUIManager.Remove. Hide screens are closed and,
    /// when animated, deactivated at once instead of waiting for OnFinishAnimation.
    /// </summary>
    private void OnUnloadSceneCB(Scene scene)
    {
        if (E_SHOW_TYPE.Default != showType)
        {
            // 레벨 체크
            if (m_nLoadLevel == scene.buildIndex)
            {
                switch (showType)
                {
                    case E_SHOW_TYPE.Destroy:
                        GSingletonMono<GUIManager>.Inst.Remove(this);
                        break;

                    case E_SHOW_TYPE.Hide:
                        if (m_IsShow)
                        {
                            // Total is ignored on hide. Hide does not overwrite showType because
                            // IsShow is false.
                            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                        }

                        if (null != m_uiPlayAnimation)
                        {
                            NGUITools.SetActive(gameObject, false);
                        }
                        break;
                }
            }
        }
    }

    public void OnFinishAnimation()
    {
        if (false == m_IsShow)
        {
            // 혼선방지를 위해 바로 NGUIToolsSetActive 사용 ex) UI ClosePopupObj
            NGUITools.SetActive(gameObject, false);
        }
    }
    #region members

    UIPanel m_nguiPanel = null;                     // panel variable

    Transform m_tmCache = null;                     // transform 

    GUIPlayAnimation m_uiPlayAnimation = null;      // popup 애니메이션 on off

    int m_nLoadLevel = 0;                           // 현재 신번호 
    bool m_IsUsed = false;                          // IsShowList에 들어갔는지
    bool m_IsShow = false;

    UILabel[] m_arrLabel = null;                    // 자식에 들어있는 모든 Nguilabel(bitmapFont) - font 바꿀 때, Label이 bitmap이면 dynamicFont에 font 넣어주는 용도

    UIPlaySound[] m_uiPlaySound = null;
    AudioSource[] m_audioSource = null;

    #endregion

    /// <summary>
    /// Coroutine that waits fTime seconds of unscaled time, so it still finishes when
    /// Time.timeScale is 0. At 60 fps a 0.5 s wait takes about 30 frames; a value of 0 or less ends
    /// without yielding.
    /// </summary>
    public static IEnumerator OnUnscaledDelay(float fTime)
    {
        float fDelay = 0f;
        while (fDelay < fTime)
        {
            fDelay += Time.unscaledDeltaTime;
            yield return null;
        }
    }
}
