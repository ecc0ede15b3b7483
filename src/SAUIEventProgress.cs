/*
 * A countdown widget for an event. Show(S_Event) stores the event and shows the widget only while
 * time remains. The Show override parses the begin and end times, fills the value label and starts
 * OnInvokeLeftTime once a second; that method updates the time text and progress bar and hides the
 * widget when time runs out. leftTime is the number of seconds to the end, clamped at 0, using the
 * local clock when no web server URL is set and GDateTime.Now otherwise.
 */
using System;
using UnityEngine;

public class SAUIEventProgress : GUIBase
{
    public UILabel uiLabelTime;
    public UILabel uiLabelValue;
    public UIProgressBar uiProgressBar;

    private SAEventManager.S_Event m_stEvent;
    private DateTime m_dtBeginTime = default(DateTime);
    private DateTime m_dtEndTime = default(DateTime);

    private int leftTime
    {
        get
        {
            var end = GValueParse.DateParse(this.m_stEvent.end);

            // 만약 첫담인 경우 (관리자 페이지에 접근하지않은경우) : 로컬 현재 타임
            if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                return Mathf.Max((int)(end - System.DateTime.Now).TotalSeconds, 0);
            }

            // 서버 타임의 경우 '서버 타임 + 스톱워치'를 하여 변환합니다.
            return Mathf.Max((int)(end - GDateTime.Now).TotalSeconds, 0);
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (IsShow)
        {
            this.m_dtBeginTime = GValueParse.DateParse(this.m_stEvent.begin);
            this.m_dtEndTime = GValueParse.DateParse(this.m_stEvent.end);
            
            uiLabelValue.text = string.Format(Localization.Get(GSingleton<SACSVManager>.Inst.eventInfo.GetData(this.m_stEvent.group).textID.value), (int)this.m_stEvent.value);

            // The guard stops a repeated show from stacking a second once-a-second timer.
            if (false == IsInvoking())
            {
                InvokeRepeating("OnInvokeLeftTime", 0, 1);
            }
        }
        else
        {
            // Stops every pending invoke on this component, not only the countdown.
            CancelInvoke();
            // On hide the widget is also detached from its parent.
            tmCache.parent = null;
        }

        return true;
    }

    public void Show(SAEventManager.S_Event stEvent)
    {
        m_stEvent = stEvent;

        if (null != m_stEvent)
        {
            // An event that has already ended is hidden without starting the countdown.
            if (0 == leftTime)
            {
                Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
            else
            {
                Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            }
        }
        else
        {
            Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        }
    }

    private void OnInvokeLeftTime()
    {
        var lt = leftTime;

        if (0 != lt)
        {
            uiLabelTime.text = SAConfig.TimeToString(lt);

            // The bar shows the share of the event left: a 3600-second event with 900 seconds left
            // gives 0.25, so the bar drains toward the end.
            var total = (int)(this.m_dtEndTime - this.m_dtBeginTime).TotalSeconds;
            // Gauge
            uiProgressBar.value = (float)lt / (float)total;            
        }
        else
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }
}
