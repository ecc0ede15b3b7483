/*
 * Keeps pools of GSound instances keyed by resource path, plus one looping background track, and
 * stores the SFX and BGM mute flags in PlayerPrefs. _GetSound hands out an idle pooled instance,
 * or loads the clip and creates a new one. Add and PlayBGM then write the playback settings and
 * activate it, so GSound.OnEnable applies them and plays. Returning a sound only reparents it
 * under the manager and deactivates it, which marks it free for the next request with the same
 * path.
 */
using UnityEngine;
using System.Collections.Generic;

// 사운드 매니저
public class GSoundManager : GSingletonMono<GSoundManager>
{
    Transform m_tmCache = null;
    /// <summary>
    /// Maps each resource path to every instance created for it, active or idle. Destroyed entries
    /// are pruned lazily during scans.
    /// </summary>
    Dictionary<string, List<GSound>> m_hashList = new Dictionary<string, List<GSound>>();

    GSound m_soundBGM = null;
    /// <summary>
    /// Path of the current BGM, used to skip a repeated PlayBGM request. StopBGM sets it to empty;
    /// Release and Stop set it to null.
    /// </summary>
    string m_strBGM = null;

    bool m_IsSFXMute = false;
    bool m_IsBGMMute = false;

    #region Properties

    public Transform tmCache
    {
        get
        {
            if(null ==m_tmCache)
            {
                m_tmCache = transform;
            }
            return m_tmCache;
        }
    }

    public Dictionary<string, List<GSound>> hashList
    {
        get
        {
            return m_hashList;
        }
    }

    public string bgm
    {
        get
        {
            return m_strBGM;
        }
    }
    
    public bool sfxMute
    {
        get
        {
            return m_IsSFXMute;
        }
        set
        {
            // 이전 상태랑 다르다면
            if (m_IsSFXMute != value)
            {
                m_IsSFXMute = value;

                // 프리 저장된 사운드를 활성화중인 것들 전부 Mute 해준다.
                var List = m_hashList.GetEnumerator();
                while (List.MoveNext())
                {
                    int nLen = List.Current.Value.Count;
                    // Walks each list backwards so RemoveAt on a destroyed sound does not skip the
                    // next entry. Idle sounds are skipped because _GetSound reapplies mute when
                    // they are reused.
                    while (--nLen >= 0)
                    {
                        GSound Sound = List.Current.Value[nLen];
                        if (null == Sound)
                        {
                            List.Current.Value.RemoveAt(nLen);
                            continue;
                        }

                        // 끈다면 굳이 안해줌.
                        if (false == Sound.gameObject.activeInHierarchy)
                        {
                            continue;
                        }

                        // 뮤트가 배경사운드가 아닌 것들만 해준다.
                        // 그 안에 플레이 되고 있는 사운드들 ON OFF
                        if (m_soundBGM != Sound)
                        {
                            Sound.audioSource.mute = value;
                        }
                    }
                }
                GSingletonMono<GUIManager>.Inst.sfxMute = value;

                // 저장
                PlayerPrefs.SetInt("SFX_MUTE", (value) ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
    
    public bool bgmMute
    {
        get
        {
            return m_IsBGMMute;
        }
        set
        {
            // 이전 상태랑 다르다면
            if (m_IsBGMMute != value)
            {
                m_IsBGMMute = value;

                // 현재 틀어지는 배경음악 OFF
                if (null != m_soundBGM)
                {
                    m_soundBGM.audioSource.mute = value;
                }

                // 저장
                PlayerPrefs.SetInt("BGM_MUTE", (value) ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
    
    #endregion

    public void Load()
    {
        int nBGM = PlayerPrefs.GetInt("BGM_MUTE", 0);
        int nSFX = PlayerPrefs.GetInt("SFX_MUTE", 0);

        // Both flags start false, so only a stored 1 gets past the setters' change check. In that
        // case the SFX setter also pushes the state to GUIManager.
        bgmMute = (1 == nBGM) ? true : false;
        sfxMute = (1 == nSFX) ? true : false;
    }

    public void Release()
    {
        if (0 < m_hashList.Count)
        {
            var List = m_hashList.GetEnumerator();
            while (List.MoveNext())
            {
                int i = 0, nLen = List.Current.Value.Count;
                for (; i < nLen; ++i)
                {
                    if (null != List.Current.Value[i])
                    {
                        Destroy(List.Current.Value[i].gameObject);
                    }
                }
                List.Current.Value.Clear();
            }
            m_hashList.Clear();
        }

        m_soundBGM = null;
        m_strBGM = null;
    }

    public void Stop()
    {
        if (0 < m_hashList.Count)
        {
            var List = m_hashList.GetEnumerator();
            while (List.MoveNext())
            {
                int i = 0, nLen = List.Current.Value.Count;
                for (; i < nLen; ++i)
                {
                    // Only active sounds are stopped. GSound.Destroy returns pooled ones through
                    // Remove, which only deactivates them, so the lists stay intact while they are
                    // walked.
                    if (null != List.Current.Value[i] && true == List.Current.Value[i].gameObject.activeSelf)
                    {
                        List.Current.Value[i].Destroy();
                    }
                }
            }
        }

        m_soundBGM = null;
        m_strBGM = null;
    }

    public void PlayBGM(string strResID, float volume = 1f)
    {
        // An empty path, or the path already playing, is ignored, so repeating a call does not
        // restart the track.
        if (string.IsNullOrEmpty(strResID) ||
            true == strResID.Equals(m_strBGM))
        {
            // 같은 BGM은 틀지 않는다.
            return;
        }

        // 이전에 재생중이던 사운드를 끈다.
        if (null != m_soundBGM)
        {
            Remove(m_soundBGM);
        }

        // id에 매칭되는 사운드를 할당
        GSound sound = _GetSound(strResID, true, tmCache, 0f, false, m_IsBGMMute);
        if (null != sound)
        {
            sound.VOLUME = volume;
            sound.LOOP = true;
            sound.START_DELAY = 0f;
            sound.gameObject.SetActive(true);
        }
        
        m_soundBGM = sound;
        m_strBGM = strResID;
    }

    public void StopBGM()
    {
        if (null != m_soundBGM)
        {
            Remove(m_soundBGM);
            m_soundBGM = null;
        }

        m_strBGM = string.Empty;
    }

    public GSound Add(string strResID, bool IsLoop = false, Transform tmParent = null, bool isWorldPos = false, float fDelay = 0f, bool Is3DSound = false, float minDist = 1f, float maxDist = 100.0f, float volume = 1f)
    {
        if (string.IsNullOrEmpty(strResID))
        {
            return null;
        }

        // id에 매칭되는 사운드를 할당
        GSound sound = _GetSound(strResID, IsLoop, tmParent, fDelay, Is3DSound, m_IsSFXMute);
        if (null != sound)
        {
            // 월드 포지션 체크
            if (isWorldPos)
            {
                sound.tmCache.parent = null;
            }

            // These fields take effect only through GSound.OnEnable on the SetActive(true) below,
            // which is why they are written while the object is still inactive.
            sound.MIN_DISTANCE = minDist;
            sound.MAX_DISTANCE = maxDist;
            sound.LOOP = IsLoop;
            sound.START_DELAY = fDelay;

            sound.VOLUME = volume;

            // 3D sound setting
            sound.SPATIALBLEND = (Is3DSound) ? 1f : 0f;

            // 활성화
            sound.gameObject.SetActive(true);
        }

        return sound;
    }

    public void Remove(GSound sound)
    {
        if (null == sound)
        {
            return;
        }

        // 로컬 위치
        sound.tmCache.parent = tmCache;
        
        // 비활성화 시키고 회수
        sound.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scans the path's list from the end, dropping destroyed entries. It returns the first
    /// inactive instance after moving it to tmParent's local origin and setting its mute, leaving
    /// loop, delay and 3D flags to the caller. Otherwise it loads the clip from Resources and
    /// creates a new instance.
    /// </summary>
    private GSound _GetSound(string strResID, bool IsLoop, Transform tmParent, float fDelay, bool Is3DSound, bool mute)
    {
        List<GSound> List = null;

        // 지역 리스트에 넣기
        if (false == m_hashList.TryGetValue(strResID, out List))
        {
            List = new List<GSound>();

            m_hashList.Add(strResID, List);
        }

        // 리스트 체크
        int nLen = List.Count;
        while (--nLen >= 0)
        {
            GSound sound = List[nLen];
            if (null == sound)
            {
                List.RemoveAt(nLen);
            }
            else if (false == sound.gameObject.activeSelf)
            {
                sound.MUTE = mute;
                sound.tmCache.parent = tmParent;
                sound.tmCache.localPosition = Vector3.zero;
                sound.tmCache.localRotation = Quaternion.identity;
                sound.tmCache.localScale = Vector3.one;
                return sound;
            }
        }

        // new
        GSound soundnew = GSound.Create(Resources.Load(strResID) as AudioClip, IsLoop, tmParent, fDelay, Is3DSound, mute);
        if (null != soundnew)
        {
            soundnew.id = strResID;
            // GSound.Create has already activated the new object. It is switched off again so the
            // caller's settings apply on the next activation.
            soundnew.gameObject.SetActive(false);
            List.Add(soundnew);
        }

        return soundnew;
    }
}
