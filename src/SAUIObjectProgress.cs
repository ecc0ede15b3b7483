/*
 * Draws a timed progress bar over a player that fills from 0 to 1 over duration and then calls
 * callbackEnd. Time comes from local frame time, or, when endTimestamp is nonzero, from the
 * GPhotonManager room timestamp so clients agree on the remaining time. With enableHitReset on, an
 * HP drop of the player restarts the timer. objPlayer must be set before Show, since Show reads
 * its hp, and hiding clears the player, the end timestamp and the looping sound.
 */
using Photon;
using System;
using UnityEngine;

public class SAUIObjectProgress : GUIBase
{
    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public GUIWorldToScreen     uiWorldToScreen = null;
    public UIProgressBar        uiProgressBarTime   = null;

    SAObjectPlayer              m_objPlayer     = null;
    float                       m_fTime         = 0f;

    /// <summary>
    /// Last seen HP of the player, compared each frame to detect a hit.
    /// </summary>
    GCryptValue<int>            m_cvHP;
    GSound                      m_sound         = null;


    //-------------------------------------------------------------
    // inline function
    public int index
    {
        get;
        set;
    }

    public int data
    {
        get;
        set;
    }

    public int endTimestamp
    {
        get;
        set;
    }

    public bool enableHitReset
    {
        get;
        set;
    }

    public float duration
    {
        get;
        set;
    }

    public Action<SAUIObjectProgress> callbackEnd
    {
        get;
        set;
    }

    public string sound
    {
        get;
        set;
    }

    public SAObjectPlayer objPlayer
    {
        get { return m_objPlayer; }

        set
        {
            m_objPlayer = value;
            if(null != m_objPlayer)
            {
                uiWorldToScreen.target = m_objPlayer.tmCache;
            }
            else
            {
                Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
        }
    }

    public float leftTime
    {
        get 
        {
            // endTimestamp and the room timestamp are in milliseconds, hence the division by 1000;
            // an end 2500 ms ahead gives 2.5 s left.
            if(0 != endTimestamp)
            {
                return (endTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f;
            }

            return duration - m_fTime;
        }
    }


    //-------------------------------------------------------------
    // function
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            m_cvHP.value = m_objPlayer.hp;
            m_fTime = 0f;

            // enabled turns on Unity's per-frame Update until the bar completes.
            enabled = true;

            // The sound property only acts as a switch here: any non-empty value plays the looping
            // like-progress sound, which is removed on hide.
            if(false == string.IsNullOrEmpty(sound))
            {
                m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_PROGRESS)
                    , true, null, false, 0f, false, 1f, 100f, 1f);
            }
        }
        else
        {
            endTimestamp = 0;
            m_objPlayer = null;
            if(null != m_sound)
            {
                GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
                m_sound = null;
            }
        }

        return true;
    }

    void Update()
    {
        if(false == enabled)
            return;

        if(true == enableHitReset)
        {
            // Only a drop in HP resets progress; heals are just recorded.
            if(m_cvHP.value > m_objPlayer.hp)
            {
                m_fTime = 0f;
            }
            m_cvHP.value = m_objPlayer.hp;
        }

        if(0 == endTimestamp)
        {
            m_fTime += GDateTime.deltaTime;
        }
        else
        {
            // In synced mode, elapsed time is derived from the remaining time. With duration 5 and
            // 2 s left, m_fTime is 3 and the bar is at 0.6.
            m_fTime = duration - (endTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f;
        }

        float fValue = Mathf.Clamp01(m_fTime / duration);
        uiProgressBarTime.value = fValue;

        if(1f <= fValue)
        {
            // Update disables itself before invoking callbackEnd, so one completion calls it once.
            enabled = false;
            if(null != callbackEnd)
            {
                callbackEnd.Invoke(this);
            }
        }
    }
}
