/*
 * Small components for animated UI. One sets a bool parameter on a child Animator through an added
 * GAnimator and runs an event when its end callback fires. Another rewinds child tweens each time
 * its object is enabled, and the last pins child renderers to a front or back sorting order every
 * frame.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
//------------------------------------------------------------
//! UI 애니메이션 스크립트.
/// \UI Animation.cs 의 주석을 참고.
[AddComponentMenu("Soltevo/UI/GUIPlayAnimation")]
public class GUIPlayAnimation : MonoBehaviour
{
    //------------------------------------------------------------
    //! GUI PlayAnimation 참조.
    public Animator animator;
    //------------------------------------------------------------
    //! GUI PlayAnimation 이벤트 델리게이션.
    public EventDelegate eventDelegate;
    GAnimator m_animator;

    //------------------------------------------------------------
    //! 파라메터 값.
    public string Param = string.Empty;
    public bool play
    {
        set
        {
            if (null != m_animator)
            {
                // Works only after Awake found an Animator; enabled is set here and cleared again
                // in OnEndAnimation.
                m_animator.animator.SetBool(Param, value);
                this.enabled = true;
            }
        }
    }
    //------------------------------------------------------------
    void Start()
    {
    }
    //------------------------------------------------------------
    ///! GamePlayAnimation 함수.
    void Awake()
    {
        if (null == animator)
        {
            animator = gameObject.GetComponentInChildren<Animator>();
        }
        // GUIPlayAnimation 컴포넌트는 꺼 둔다.
        if (null == animator)
        {
            this.enabled = false;
            return;
        }

        // GAnimator is added at runtime, and its callbackEnd is pointed at OnEndAnimation.
        m_animator = gameObject.AddComponent<GAnimator>() as GAnimator;
        m_animator.animator = animator;
        m_animator.callbackEnd = new GAnimator.func(OnEndAnimation);
    }
    //------------------------------------------------------------
    // 애니메이션 완료 처리.
    public void OnEndAnimation(string strAniState)
    {
        if (eventDelegate != null)
        {
            eventDelegate.Execute();
        }
        this.enabled = false;
    }
}
//************************************************************
//! GUI Tween 초기화 스크립트
/*!
    \클라이언트 에서 사용 되는 UI의 컴포넌트 초기화를 위한 스크립트
*/
//************************************************************
public class GUIResetTween : MonoBehaviour
{
    //! 트윈 목록
    UITweener[] m_tweenList = null;
    //------------------------------------------------------------
    void Awake()
    {
        // Collected once, so tweens added later are not reset, and inactive children are not
        // included here.
        m_tweenList = GetComponentsInChildren<UITweener>();
    }
    //------------------------------------------------------------
    void OnEnable()
    {
        if (null != m_tweenList)
        {
            for ( int i = 0; i < m_tweenList.Length; i++ )
            {
                m_tweenList[i].ResetToBeginning();
            }
        }
    }
}
//------------------------------------------------------------
//! Particle RenderQueue
//결합용
public class GUIParticleRenderQueue : MonoBehaviour
{
    public enum RenderType
    {
        FRONT,          // 가장 앞.
        BACK,           // 가장 뒤.
    }

    public RenderType type;

    Renderer[] m_renderers;

    int m_lastQueue;

    void Start()
    {
        m_renderers = this.GetComponentsInChildren<Renderer>();
    }
    void LateUpdate()
    {
        // BACK gives sorting order -1 and FRONT gives 1, reapplied every LateUpdate to the
        // renderers collected at Start, so other changes to their order do not last.
        m_lastQueue = type == RenderType.BACK ? -1 : 1;
        for (int i = 0; i < m_renderers.Length; i++)
            m_renderers[i].sortingOrder = m_lastQueue;
    }
}
