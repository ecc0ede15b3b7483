/*
 * Moves Camera.main between two position, rotation and field-of-view poses. PlayForward or
 * PlayReverse sets the endpoints and enables the component; OnEnable then reloads the timers from
 * the public settings. Update waits out the start delay, then advances t either at a decaying
 * speed or linearly over duration, and blends all three values by t. A positive delay makes a
 * forward run hold at the end and then play back.
 */
using UnityEngine;

public class GCameraAni : MonoBehaviour
{
    public Vector3 posFrom { get; set; }
    public Vector3 posTo { get; set; }
    public Quaternion rotateFrom { get; set; }
    public Quaternion rotateTo { get; set; }
    public float fovFrom { get; set; }
    public float fovTo { get; set; }
    public float duration { get; set; }
    public float delay { get; set; }
    public float speed { get; set; }
    public float decSpeed { get; set; }
    public float minSpeed { get; set; }
    public float startDelay { get; set; }

    /// <summary>
    /// Working endpoints for the current run, swapped whenever the direction changes.
    /// </summary>
    private float m_fFOVFrom;
    private float m_fFOVTo;
    private float m_fTime;
    private float m_fDelay;
    private float m_fStartDelay;
    private float m_fSpeed;
    private Vector3 m_vPosFrom      = Vector3.zero;
    private Vector3 m_vPosTo        = Vector3.zero;
    private Quaternion m_qRotateFrom = Quaternion.identity;
    private Quaternion m_qRotateTo = Quaternion.identity;
    /// <summary>
    /// Direction of the current run; when false, the hold delay is counted down before the camera
    /// moves.
    /// </summary>
    private bool m_IsForward = true;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Time.smoothDeltaTime is used throughout, so the timing follows the smoothed frame time.
        if (0.0f < m_fStartDelay)
        {
            m_fStartDelay -= Time.smoothDeltaTime;
            return;
        }

        if (false == m_IsForward && 0.0f < m_fDelay )
        {
            m_fDelay -= Time.smoothDeltaTime;
            return;
        }

        float t = 0.0f;

        // In speed mode m_fTime is itself t and duration is ignored. For example, speed 2,
        // decSpeed 1 and a frame of 0.1 add 0.2 to t and leave speed at 1.9, never below minSpeed.
        if (0.0f < m_fSpeed)
        {
            m_fTime += m_fSpeed * Time.smoothDeltaTime;
            m_fSpeed -= decSpeed * Time.smoothDeltaTime;
            if (m_fSpeed < minSpeed)
                m_fSpeed = minSpeed;
            t = Mathf.Clamp01(m_fTime);
        }
        else
        {
            // Linear mode: with duration 2, t reaches 1 after two seconds.
            m_fTime += Time.smoothDeltaTime;
            t = Mathf.Clamp01(m_fTime / duration);
        }

        Camera.main.transform.position = Vector3.Lerp(m_vPosFrom, m_vPosTo, t);
        Camera.main.transform.rotation = Quaternion.Slerp(m_qRotateFrom, m_qRotateTo, t);
        Camera.main.fieldOfView = Mathf.Lerp(m_fFOVFrom, m_fFOVTo, t);
        
        // m_fTime is reset so the next run starts from t = 0.
        if( 1.0f <= t)
        {
            m_fTime = 0.0f;
            if (false == (0.0f < m_fDelay))
            {   //   delay 시간이 없으면 그냥 종료
                enabled = false;
            }
            else
            {   //   delay 시간이 있다면 Ani를 역으로 재생
                m_IsForward = (false == m_IsForward);
                if (false == m_IsForward)
                {
                    m_vPosFrom = posTo;
                    m_vPosTo = posFrom;
                    m_qRotateFrom = rotateTo;
                    m_qRotateTo = rotateFrom;
                    m_fFOVFrom = fovTo;
                    m_fFOVTo = fovFrom;
                    // The start delay is armed again, so the return run waits for startDelay and
                    // then the hold delay, with the camera still at the forward end.
                    m_fStartDelay = startDelay;
                }
                else
                {
                    m_fDelay = 0.0f;
                }
            }
        }
    }

	/// <summary>
	/// Runs only when enabled goes from false to true, so calling Play on an already enabled
	/// component does not reset the timer or the delays.
	/// </summary>
	void OnEnable ()
    {
        m_fTime         = 0.0f;
        m_fDelay        = delay;
        m_fSpeed        = speed;
        m_fStartDelay   = startDelay;
	}

    public void Play()
    {
        PlayForward();
    }
    /// <summary>
    /// The endpoints are set before enabled is turned on, so OnEnable and the first Update see the
    /// new run.
    /// </summary>
    public void PlayForward()
    {
        m_IsForward     = true;
        m_vPosFrom      = posFrom;
        m_vPosTo        = posTo;
        m_qRotateFrom   = rotateFrom;
        m_qRotateTo     = rotateTo;
        m_fFOVFrom      = fovFrom;
        m_fFOVTo        = fovTo;
        enabled         = true;
    }
    /// <summary>
    /// A reverse run waits out delay first, then moves from posTo back to posFrom and stops.
    /// </summary>
    public void PlayReverse()
    {
        m_IsForward     = false;
        m_vPosFrom      = posTo;
        m_vPosTo        = posFrom;
        m_qRotateFrom   = rotateTo;
        m_qRotateTo     = rotateFrom;
        m_fFOVFrom      = fovTo;
        m_fFOVTo        = fovFrom;
        enabled         = true;
    }
}
