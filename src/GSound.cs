/*
 * Plays one audio clip from its own GameObject, either on its own or as a pooled instance owned by
 * GSoundManager. The public fields are only settings: each OnEnable copies them into a lazily
 * added AudioSource and schedules playback after START_DELAY. For non-looping clips it also
 * schedules Destroy at the clip's end. Destroy either deletes the object or, when a pool id is
 * set, hands it back to the manager, which deactivates it for reuse.
 */
using UnityEngine;

[AddComponentMenu("Soltevo/Sound")]
public class GSound : MonoBehaviour
{
    public float VOLUME = 1f;
    public AudioClip AUDIOCLIP = null;
    public bool LOOP = false;
    public float START_DELAY = 0f;
    public bool MUTE = false;
    public float MIN_DISTANCE = 0f;
    public float MAX_DISTANCE = 0f;
    public float SPATIALBLEND = 0f;

    GPoolID m_poolID = null;
    Transform m_tmCache = null;
    AudioSource m_audioSource = null;

    #region Properties
    
    public AudioSource audioSource
    {
        get
        {
            if (null == m_audioSource)
            {
                // Added on first access and stopped at once; later accesses reuse the same
                // component.
                if (null != (m_audioSource = gameObject.AddComponent<AudioSource>()))
                {
                    m_audioSource.Stop();
                }
            }

            return m_audioSource;
        }
    }
    public string id
    {
        get
        {
            return (null == m_poolID) ? null : m_poolID.id;
        }
        set
        {
            // Setting an id adds the pool marker component once. A null id means the sound is not
            // pooled, and Destroy deletes its object.
            if (null == m_poolID)
            {
                m_poolID = gameObject.AddComponent<GPoolID>();
            }
            m_poolID.id = value;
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

    #endregion

    void OnEnable()
    {
        if(null == audioSource)
        {
            return;
        }

        audioSource.clip = AUDIOCLIP;
        audioSource.mute = MUTE;
        audioSource.bypassEffects = false;
        audioSource.playOnAwake = false;
        audioSource.loop = LOOP;
        audioSource.spread = 0f;
        audioSource.panStereo = 0f;
        audioSource.volume = VOLUME;
        audioSource.spatialBlend = SPATIALBLEND;
        audioSource.minDistance = MIN_DISTANCE;
        audioSource.maxDistance = MAX_DISTANCE;
        // Linear rolloff is applied only to sounds with some 3D blend. A pure 2D sound keeps the
        // source's current rolloff mode.
        if (false == Mathf.Approximately(SPATIALBLEND, 0f))
        {
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }

        // 다시 재생
        Invoke("_OnInvokeStartDelay", START_DELAY);

        // 삭제시간 체크
        if (false == LOOP)
        {
            // The end time includes the delay: a 2.5 s clip with START_DELAY 0.5 starts at 0.5 s
            // and is destroyed or recycled at 3.0 s.
            Invoke("_OnInvokePlayEnd", audioSource.clip.length + START_DELAY);
        }
    }

    void _OnInvokeStartDelay()
    {
        if(null != audioSource)
        {
            audioSource.Play();
        }
    }

    void _OnInvokePlayEnd()
    {
        Destroy();
    }

    public void Destroy()
    {
        // 멈출 수 있다면 멈추고
        if (null != audioSource)
        {
            audioSource.Stop();
        }

        // 풀 문자열이 없다면
        if (null == id)
        {
            // 파괴
            Destroy(gameObject);
        }
        else
        {
            // 풀로 회수 하고
            GSingletonMono<GSoundManager>.Inst.Remove(this);
        }
    }

    /// <summary>
    /// The object is built inactive so OnEnable does not run until the fields below are set. The
    /// final SetActive(true) then configures and starts playback. Returns null for a null clip, and
    /// places the object at the parent's origin with unit scale.
    /// </summary>
    static public GSound Create(AudioClip audioclip, bool IsLoop, Transform tmParent, float fDelay = 0f, bool Is3DSound = false, bool mute = false)
    {
        if (null == audioclip)
        {
            return null;
        }

        // 만들고
        GameObject objNew = new GameObject();
        GSound sound = null;

        // 비활성화
        objNew.SetActive(false);

        // sound 체크
        if (null == (sound = objNew.GetComponent<GSound>()))
        {
            sound = objNew.AddComponent<GSound>();
        }

        // 이름 넣어주고
        objNew.name = audioclip.name;

        // 부모 넣어주고
        sound.tmCache.parent = tmParent;

        // position 0 rotation 0 scale 1
        sound.tmCache.localPosition = Vector3.zero;
        sound.tmCache.localRotation = Quaternion.identity;
        sound.tmCache.localScale = Vector3.one;

        // 오디오 세팅
        sound.AUDIOCLIP = audioclip;
        sound.LOOP = IsLoop;
        sound.START_DELAY = fDelay;
        sound.MUTE = mute;

        // 3D sound setting
        if (Is3DSound)
        {
            sound.SPATIALBLEND = 1f;
        }
        else
        {
            sound.SPATIALBLEND = 0f;
        }

        // 활성화
        objNew.SetActive(true);

        return sound;
    }
}
