/*
 * Shows a countdown to dtEndTime on a label. It refreshes once per second while enabled and
 * whenever dtEndTime is set, and calls OnEndCB on each refresh once no time is left.
 */
using UnityEngine;
using System;

public class GUIDateTime : MonoBehaviour
{
    //DateTime만으로 해결할 수 없을 때 사용. dtLeftTime을 직접 설정
    private TimeSpan m_tsLeftTime;
    private DateTime m_dtEndTime = new DateTime();          // 종료시간
    private DateTime m_dtOldNow = new DateTime();           // 마지막 갱신시간

    public string dayFormat { get; set; }
    public float leftSeconds
    {
        get
        {
            // The span is recomputed only when GDateTime.Now has changed since the last read, so
            // repeated reads within one refresh see the same value.
            if (m_dtOldNow != GDateTime.Now)        // 한번씩만 호출해야 타이밍이 맞다
            {
                m_tsLeftTime = m_dtEndTime - GDateTime.Now;
                m_dtOldNow = GDateTime.Now;
            }
            return (float)m_tsLeftTime.TotalSeconds;
        }
    }

    #region extenel interface

    public UILabel uiLabelLeftTime;
    public Action OnEndCB;

    public DateTime dtEndTime
    {
        get
        {
            return m_dtEndTime;
        }
        set
        {
            m_dtEndTime = value;
            _UpdateCB();
        }
    }

    void OnEnable()
    {
        InvokeRepeating("_UpdateCB", 0f, 1f);
    }
    void OnDisable()
    {
        CancelInvoke("_UpdateCB");
    }

    void _UpdateCB()
    {
        if (0f >= leftSeconds && null != OnEndCB)
        {
            OnEndCB();
        }

        if (null != uiLabelLeftTime)
        {
            // With days left, dayFormat supplies the day part and the time follows; 1 day 2 h 3
            // min 4 s gives the day text, then 02:03:04. A negative span leaves the label
            // unchanged.
            if (0 < m_tsLeftTime.Days)
                uiLabelLeftTime.text = string.Format(dayFormat + " {1:d2}:{2:d2}:{3:d2}", m_tsLeftTime.Days, m_tsLeftTime.Hours, m_tsLeftTime.Minutes, m_tsLeftTime.Seconds);
            else if (0d <= m_tsLeftTime.TotalSeconds)
                uiLabelLeftTime.text = string.Format("{0:d2}:{1:d2}:{2:d2}", m_tsLeftTime.Hours, m_tsLeftTime.Minutes, m_tsLeftTime.Seconds);
        }
    }

    #endregion extenel interface
}
