/// <summary>
/// Base for input receivers that register with GInputManager while enabled and receive press, drag,
/// zoom, rotate and click callbacks. OnDrag records the latest delta and its time. OnUnPress
/// replays that delta, scaled by the time since it arrived, as one more drag. Zoom and rotate clear
/// the drag time so a release after them replays nothing.
/// </summary>
public class GInput : UnityEngine.MonoBehaviour
{
	public bool			checkNGUIEvent		= true;

	protected UnityEngine.Vector3	m_vPressPos	= UnityEngine.Vector3.zero;
	protected UnityEngine.Vector3	m_vDrag		= UnityEngine.Vector3.zero;

	/// <summary>
	/// Time of the last drag; zero means there is no drag to replay on release.
	/// </summary>
	public float		pressedTime			{ get; set; }
	public float		unPressSmooth		{ get; set; }
	public bool			pressed				{ get; set; }
	public bool			clicked				{ get; set; }

	private void	Awake()
	{
		// Smoothing factor dividing the replayed drag; a larger value gives a smaller trailing
		// delta.
		this.unPressSmooth = 10f;
	}

	public virtual void	OnEnable()
	{
		GSingletonMono<GInputManager>.Inst.Add(this);
	}

	public virtual void	OnDisable()
	{
		if (GSingletonMono<GInputManager>.IsValid())
			GSingletonMono<GInputManager>.Inst.Remove(this);

		// Clears press state so a release lost while disabled does not leave the receiver stuck
		// pressed.
		pressed = false;
		clicked = false;
	}

	public virtual void OnPressMulti(int inputID, UnityEngine.Vector3 pos, int nCount)
	{
	}

	public virtual void OnPress(int inputID, UnityEngine.Vector3 pos)
	{
		m_vPressPos	= pos;
		
		m_vDrag.x	= 0.0f;
		m_vDrag.y	= 0.0f;
		m_vDrag.z	= 0.0f;
		
		this.pressed = true;
	}

	public virtual void OnUnPress(int inputID, UnityEngine.Vector3 pos)
	{
		this.pressed = false;

		if (0.0001f < this.pressedTime)
		{
			//==========================================================================
			// 드래그 종료시 남은 버퍼 처리
			float fDeltaTime_Calc	= UnityEngine.Time.time - this.pressedTime;
			UnityEngine.Vector3 vDelta		= m_vDrag;
			// At least one frame, so a release in the drag's own frame does not divide by zero.
			fDeltaTime_Calc			= UnityEngine.Mathf.Max(UnityEngine.Time.deltaTime, fDeltaTime_Calc);
			// For example, a delta of (5, 0) last seen 0.05 seconds ago with smoothing 10 gives a
			// divisor of 0.5 and a replayed delta of (10, 0); z is left unscaled.
			float fDeltaTime_Calc_Delta = (fDeltaTime_Calc * this.unPressSmooth);

			vDelta.x				/= fDeltaTime_Calc_Delta;
			vDelta.y				/= fDeltaTime_Calc_Delta;

			// This call sets pressedTime again, so it is cleared right after.
			OnDrag(m_vPressPos, vDelta);

			//==========================================================================

            this.pressedTime = 0f;
		}
	}

	public virtual void OnClick(UnityEngine.Vector3 pos)
	{
	}

	public virtual void OnDbClick(UnityEngine.Vector3 pos)
	{
	}

	public virtual void OnZoom(UnityEngine.Vector3 center, float delta)
	{
		this.pressedTime = 0.0f;
	}

	public virtual void OnRotate(float axisX, float axisY)
	{
		this.pressedTime = 0.0f;
	}

	public virtual void OnDrag(UnityEngine.Vector3 pos, UnityEngine.Vector3 delta)
	{
		this.pressedTime = UnityEngine.Time.time;

		m_vPressPos	= pos;
		m_vDrag		= delta;
	}

	protected void _SendMessage(UnityEngine.GameObject go)
	{
		if (null == go)
			return;

		GInputEventMessage eventMessage = go.GetComponent<GInputEventMessage>();
		if (null != eventMessage)
			eventMessage.OnEventMessage(go);
	}
}
