/*
 * Watches an Animator each frame and turns its state changes into enter, update, exit and end
 * callbacks. It also records, per clip name, whether the clip has ended and how many loops it has
 * played. Update compares each layer's current state hash with the hash stored for that layer; a
 * change closes out the previous clip and opens the one now playing. All layers share one clip
 * name and one normalised time. OnEnable clears the stored hashes, so the first Update after
 * enabling reports the current state as newly entered.
 */
using System.Collections.Generic;
using UnityEngine;

public class GAnimator : MonoBehaviour
{
    public delegate void func(string strAniState);
    public delegate void funcState(string strAniState, float fNormalizedTime, float fLength);

    Animator            m_animator;

    func                m_callbackEnd;
    funcState           m_callbackEnter;
    funcState           m_callbackExit;
    funcState           m_callbackUpdate;

    List<int>           m_listShortNameHash = new List<int>();
    float               normalizedTime;

    string              m_strClipName = string.Empty;
    Dictionary<string, bool>
                        m_hashEndAnimation = new Dictionary<string, bool>();
    Dictionary<string, int>
                        m_hashLoopCount = new Dictionary<string, int>();

    public Animator animator
    {
        get
        {
            if (null == m_animator)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
        // Assigning null disables the component and assigning an Animator enables it; assigning
        // the same value changes nothing.
        set
        {
            if (m_animator != value)
            {
                m_animator = value;
                if (null != m_animator)
                {
                    enabled = true;
                }
                else
                {
                    enabled = false;
                }
            }
        }
    }

    public func callbackEnd
    {
        set { m_callbackEnd = value; }
    }

    public funcState callbackEnter
    {
        get { return m_callbackEnter; }
        set { m_callbackEnter = value; }
    }

    public funcState callbackUpdate
    {
        get { return m_callbackUpdate; }
        set { m_callbackUpdate = value; }
    }

    public funcState callbackExit
    {
        get { return m_callbackExit; }
        set { m_callbackExit = value; }
    }

    /// <summary>
    /// Pads with zeros up to the layer count, so a newly seen layer counts as changed on its first
    /// frame unless its state hash is 0.
    /// </summary>
    List<int> listShortNameHash
    {
        get
        {
            while (m_listShortNameHash.Count < animator.layerCount)
                m_listShortNameHash.Add(0);
            return m_listShortNameHash;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (null == animator)
        {
            enabled = false;
            return;
        }

        for (int nLayerIndex = 0; nLayerIndex < animator.layerCount; ++nLayerIndex)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(nLayerIndex);
            // The state changed on this layer. The previous clip loses its loop count, is flagged
            // ended, and receives end and then exit callbacks before the new clip's enter.
            if (listShortNameHash[nLayerIndex] != stateInfo.shortNameHash)
            {
                m_hashLoopCount.Remove(m_strClipName);
                m_hashEndAnimation[m_strClipName] = true;
                if (null != m_callbackEnd
                    && false == string.IsNullOrEmpty(m_strClipName))
                {
                    m_callbackEnd(m_strClipName);
                }

                if (null != m_callbackExit
                    && false == string.IsNullOrEmpty(m_strClipName))
                {
                    m_callbackExit(m_strClipName, 0, 0);
                }

                normalizedTime = 0;
                // Only the first entry of the layer's clip info is used. With no clips the name is
                // empty, and an empty name suppresses all callbacks.
                m_strClipName = _GetCurrentClipName(nLayerIndex);

                if (null != m_callbackEnter
                    && false == string.IsNullOrEmpty(m_strClipName))
                {
                    m_callbackEnter(m_strClipName, 0, 0);
                }

                m_hashLoopCount[m_strClipName] = 0;
                m_hashEndAnimation[m_strClipName] = false;
                listShortNameHash[nLayerIndex] = stateInfo.shortNameHash;
            }
            else if (normalizedTime > stateInfo.normalizedTime)
            {
                // Time went backwards within the same state, for example from 0.9 to 0.1 when it
                // replays. Clearing the stored hash makes the next frame treat this as a fresh
                // entry and fire the callbacks again.
                listShortNameHash[nLayerIndex] = 0;
            }
            else
            {
                normalizedTime = stateInfo.normalizedTime;

                // For a looping state, the integer part of normalizedTime is the loop count: 2.4
                // gives 2.
                if (true == stateInfo.loop)
                    m_hashLoopCount[m_strClipName] = Mathf.FloorToInt(stateInfo.normalizedTime);
                else if (1.0f <= stateInfo.normalizedTime)
                {
                    // A non-looping state counts as ended once normalizedTime reaches 1, and
                    // callbackEnd is called again on every later frame while it stays there.
                    m_hashEndAnimation[m_strClipName] = true;
                    if (null != m_callbackEnd
                        && false == string.IsNullOrEmpty(m_strClipName))
                    {
                        m_callbackEnd(m_strClipName);
                    }
                }                

                if (null != m_callbackUpdate
                    && false == string.IsNullOrEmpty(m_strClipName))
                {
                    m_callbackUpdate(m_strClipName, stateInfo.normalizedTime, stateInfo.length);
                }
            }
        }
    }

    // 현재의 에니메이션 상태를 편하게 알수 있기위해 기본적으로 한개의 레이어는 있어야 된다.
    void OnEnable()
    {
        // The end flags and stored hashes are cleared here; loop counts are kept.
        m_strClipName = string.Empty;
        m_hashEndAnimation.Clear();
        m_listShortNameHash.Clear();
    }

    // 현재 할당된 에니메이션이 끝났는지 조사한다.
    public bool IsEndAnimation(string strAniState)
    {
        // Unknown names read as not ended. An ended flag stays true after the clip is left, until
        // OnEnable or a new entry of that clip resets it.
        if (false == m_hashEndAnimation.ContainsKey(strAniState))
        {
            return false;
        }

        return m_hashEndAnimation[strAniState];
    }

    /// <summary>
    /// Counts are removed when a clip is left, so this returns 0 after leaving as well as for
    /// unknown names.
    /// </summary>
    public int GetLoopCount(string strAniState)
    {
        if (false == m_hashLoopCount.ContainsKey(strAniState))
        {
            return 0;
        }

        return m_hashLoopCount[strAniState];
    }

    string _GetCurrentClipName(int nLayerIndex)
    {
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(nLayerIndex);
        if (0 == clipInfo.Length)
            return string.Empty;

        return clipInfo[0].clip.name;
    }
}
