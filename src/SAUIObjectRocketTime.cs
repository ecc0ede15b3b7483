/*
 * Shows a rocket's timer over it in one of three states. SetTime is called with the state and the
 * remaining seconds. Active and Respawn fill the bar as time runs out against the map's configured
 * durations. Countdown drains it over a fixed 2 seconds and plays a tick sound once per whole
 * second. The label shows the remaining time rounded to whole seconds.
 */
using System.Text;
using UnityEngine;

public class SAUIObjectRocketTime : GUIBase
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------
    public enum E_STATE
    {
        Active,
        Countdown,
        Respawn,
        Total,
    }


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public GUIWorldToScreen uiWorldToScreen     = null;
    public UILabel uiLabelTime                  = null;
    public UIProgressBar uiProgressBarTime      = null;

    /// <summary>
    /// Last whole second a countdown tick was played for; reset to 0 by the other states.
    /// </summary>
    int m_nTime                                 = 0;
    StringBuilder m_sbTime                      = new StringBuilder();


    //-------------------------------------------------------------
    // inline function
    // function
    public void SetTime(E_STATE state, float leftTime, SAMapObjectRocket objRocket)
    {
        float fValue = 0f;
        switch(state)
        {
            case E_STATE.Active:
                // Elapsed fraction: with a 10 s active time and 4 s left, the bar is at 0.6.
                fValue = 1f - Mathf.Clamp01(leftTime / GSingletonMono<SAPlayManager>.Inst.csvMap.rocketActiveTime.value);
                m_nTime = 0;
                break;
            case E_STATE.Countdown:
                // Countdown uses a fixed 2 s and shows the remaining fraction, so 1.5 s left gives
                // 0.75.
                fValue = Mathf.Clamp01(leftTime / 2);
                
                // The sound plays when the truncated second changes, such as from 1.9 to 0.9.
                // Other states reset m_nTime to 0, so entering Countdown with a second or more
                // left ticks at once.
                if(m_nTime != (int)leftTime)
                {
                    GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_COUNTDOWN)
                        , false, objRocket.tmCache, true, 0f, true, 2f, 10f, 1f);
                    m_nTime = (int)leftTime;
                }
                break;
            case E_STATE.Respawn:
                fValue = 1f - Mathf.Clamp01(leftTime / GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value);
                m_nTime = 0;
                break;
        }

        m_sbTime.Length = 0;
        // Adding 0.5 before truncating rounds to the nearest second for non-negative times: 2.6
        // shows 3 and 2.4 shows 2.
        m_sbTime.Append((int)(leftTime + 0.5f));
        uiLabelTime.text = m_sbTime.ToString();
        uiProgressBarTime.value = fValue;
    }
}
