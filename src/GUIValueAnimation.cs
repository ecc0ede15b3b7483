/*
 * Counts a displayed number from its current value to target over duration, after startDelay and
 * eased by animationCurve. Each frame it writes the number to a label and, optionally, a progress
 * bar. Setting target restarts the coroutine while the component is enabled. OnEnable starts it
 * when value and target differ and otherwise disables the component, which also turns itself off
 * when a run ends.
 */
using UnityEngine;
using System.Collections;

public class GUIValueAnimation : MonoBehaviour
{
    public AnimationCurve animationCurve;
    public UILabel uiLabelValue;
    public UIProgressBar uiProgressValue;

    public float startDelay = 0.0f;
    public float duration = 0.0f;

    public string stringFormat = string.Empty;
    public bool unscaleTime = true;

    public enum E_TYPE
    {
        Number,
        Time,
        Percent,

        Total,
    }

    public E_TYPE type       = E_TYPE.Number;

    public System.Action<float> callbackChanged { get; set; }
    public float progressBarStart { get; set; }
    public float valueStart { get; set; }

    private float m_fValue              = 0.0f;
    private float m_fTarget             = 0.0f;
    private float m_fProgressBarTotal   = 0.0f;

    public float progressBarTotal
    {
        get { return m_fProgressBarTotal; }
        set
        {
            // Also resets progressBarStart to 0, so set progressBarStart after this.
            m_fProgressBarTotal = value;
            progressBarStart = 0f;
        }
    }

    public float value
    {
        set
        {
            // Jumps straight to the value with no animation and resets valueStart to 0, so set
            // valueStart after this.
            m_fValue = value;
            m_fTarget = value;
            valueStart = 0f;
        }
    }

    public float target
    {
        get { return m_fTarget; }
        set
        {
            m_fTarget = value;
            // While disabled, only the target is stored; the animation starts on the next enable.
            if (enabled)
            {
                OnEnable();
            }
        }
    }

    private void OnEnable()
    {
        if (m_fValue != m_fTarget)
        {
            StopAllCoroutines();
            StartCoroutine(OnPlay());
        }
        else
        {
            enabled = false;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator OnPlay()
    {
        float   fTime  = 0.0f;
        // Starts from the value shown now, so a target change mid-run continues from the current
        // count.
        float   fBegin = m_fValue;

        _UpdateLabel();

        if (0.0f < startDelay)
        {
            yield return new WaitForSeconds(startDelay);
        }

        while (true)
        {
            float   t       = Mathf.Clamp01(fTime / duration);
            float   fRatio  = t;

            if (null != animationCurve)
            {
                // The curve shapes the lerp factor, while fRatio keeps the raw time ratio so the
                // loop still ends if the curve never reaches 1.
                t       = animationCurve.Evaluate(t);
            }

            m_fValue    = Mathf.Lerp(fBegin, m_fTarget, t);
            // Time advances after it is used, so the first frame shows the start value; each step
            // is scaled by GUIManager.TIME_SCALE.
            fTime       += (unscaleTime ? Time.unscaledDeltaTime : Time.deltaTime) * GUIManager.TIME_SCALE;

            _UpdateLabel();

            if (null != callbackChanged)
            {
                callbackChanged(m_fValue);
            }

            if (1.0f <= t || 1.0f <= fRatio)
            {
                break;
            }

            yield return null;
        }

        // Snaps to the target in case the last curve value was not exactly 1.
        m_fValue    = m_fTarget;
        enabled     = false;
    }

    private void _UpdateLabel()
    {
        string  format  = string.Empty;

        // Progress mode needs a bar and a positive total. For example, value 35, valueStart 10,
        // progressBarStart 0 and total 50 give the label 25/50 and a bar at 0.7.
        if (null != uiProgressValue && 0.0f < progressBarTotal)
        {
            if (null != uiLabelValue)
            {
                if(!string.IsNullOrEmpty(stringFormat))
                {
                    uiLabelValue.text   = string.Format(stringFormat, (m_fValue - valueStart), progressBarTotal);
                }
                else
                {
                    uiLabelValue.text   = string.Format("{0:F0}/{1:F0}", (m_fValue - valueStart), progressBarTotal);
                }
            }

            uiProgressValue.value   = Mathf.Clamp01((m_fValue - progressBarStart) / progressBarTotal);

        }
        else
        {
            switch (type)
            {
                case E_TYPE.Number:
                    // N0 rounds to a whole number with group separators, for example 1234.6 shows
                    // as 1,235 in an English culture.
                    format  = "N0";
                    break;
                case E_TYPE.Time:
                    {
                        if (null != uiLabelValue)
                        {
                            uiLabelValue.text   = GUIManager.TimeToString(Mathf.CeilToInt(m_fValue));
                        }
                        return;
                    }
                case E_TYPE.Percent:
                    // Percent keeps two decimals only when the fraction is at least 0.01: 12.5
                    // shows 12.50, while 12.004 shows 12.
                    if (0.01f <= (m_fValue - (int)m_fValue))
                    {
                        format = "F2";
                    }
                    else
                    {
                        format = "N0";
                    }
                    break;
            }

            if (null != uiLabelValue)
            {
                if(!string.IsNullOrEmpty(stringFormat))
                {
                    // stringFormat receives the already formatted number as {0}.
                    uiLabelValue.text     = string.Format(stringFormat, m_fValue.ToString(format));
                }
                else
                {
                    uiLabelValue.text     = m_fValue.ToString(format);
                }
            }
        }


    }

}
