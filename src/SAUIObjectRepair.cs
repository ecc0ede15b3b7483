/*
 * Shows a repair countdown bar and a whole-second label over a world object. The caller sets
 * endTime first and then pushes leftTime, or sets infinity for a full bar with no timer.
 */
using System.Text;
using UnityEngine;

public class SAUIObjectRepair : GUIBase 
{
    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public GUIWorldToScreen uiWorldToScreen = null;
    public UIProgressBar uiProgressBar      = null;
    public UILabel uiLabelTime              = null;

    StringBuilder m_sbTime                  = new StringBuilder();


    //-------------------------------------------------------------
    // inline function
    public float endTime
    {
        get;
        set;
    }

    public float leftTime
    {
        set 
        {
            // The bar shows the completed fraction: with endTime 10 and 4 seconds left it reads
            // 0.6, and the label shows 4 because the cast truncates.
            float fTime = value / endTime;

            m_sbTime.Length = 0;
            m_sbTime.Append((int)value);
            uiProgressBar.value = 1f - Mathf.Clamp01(fTime);
            uiLabelTime.text = m_sbTime.ToString();
        }
    }

    public bool infinity
    {
        set
        {
            // Only true has an effect; false leaves the last shown values.
            if(true == value)
            {
                uiProgressBar.value = 1f;
                uiLabelTime.text = "N/A";
            }
        }
    }


    //-------------------------------------------------------------
    // function
}
