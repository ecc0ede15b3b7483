/*
 * Turns NGUI press and drag events into a virtual stick. A press records the touch and can move
 * the background to it. Each drag makes dir the pointer's screen offset from the background center
 * and places the direction sprite by type. posRate is set from the drag in Absolute mode, or grown
 * by a 0.025-second timer in Relative mode. Release (also on disable) or touching the cancel
 * sprite restores positions and alphas and zeroes both outputs.
 */
using UnityEngine;

public class SAUIPlayDPad : MonoBehaviour 
{
	public enum E_TYPE { Absolute=0, Rotate, Relative, Total }

	public E_TYPE type{get; set;}

	public float maxDistanceDir	= 60.0f;
	public float userRotateDistance	= 80.0f;
	
	public UISprite			uiSpriteCancel;
	public System.Action	callbackCancel{get; set;}

	public UISprite			uiSpriteBG;
	public Transform		tmBG;
	public UISprite			uiSpriteDir;
	public bool            	reposition;
	public float           	pressedBGAlpha;
	public float           	unpressedBGAlpha;
	public float			pressedDirAlpha;
	public float			unpressedDirAlpha;
	public float           	dragThreshold;
    public Transform		tmDirFX;
	public TweenAlpha		tweenAlphaDirFX;
	public bool				isEnabled{get;set;}
	public bool				isShowDir{get;set;}

	private bool           	m_IsPressed;
	private Vector2        	m_ptPressedPos			= Vector2.zero;
	private Vector2			m_ptDragPos				= Vector2.zero;
	private Vector2        	m_ptDir					= Vector2.zero;
	private Vector3			m_vinitSpriteBG			= Vector3.zero;
	private Vector3			m_vinitSpriteDir		= Vector3.zero;
	private Vector3 		m_vDirLocalPos			= Vector3.zero;
	/// <summary>
	/// Only Absolute drags and the Relative timer write this; every press and release zeroes it.
	/// </summary>
	private	Vector3			m_vPosRate				= Vector3.zero;

	public Vector3 pressedPos { get { return UICamera.currentCamera.ScreenToWorldPoint(m_ptPressedPos); } }
	/// <summary>
	/// Reads as zero until pressed and dragged past dragThreshold; the setter skips that check.
	/// </summary>
	public Vector2 dir { get { return m_IsPressed && dragThreshold < m_ptDir.magnitude ? m_ptDir : Vector2.zero; } set{ m_ptDir = value; } }
	public bool isPressed { get { return m_IsPressed; } set { m_IsPressed = value; } }
	public bool isDrag	{ get { return !Mathf.Approximately(dir.sqrMagnitude, 0) && m_IsPressed; } }
	public Vector3 posRate { get { return m_vPosRate; } set { m_vPosRate = value; } }
 
	// ===================================================================================
	// Unity Event

	void Awake()
	{
		isEnabled	= true;
		isShowDir	= true;
	}
	void Start()
	{
		if(null != uiSpriteBG)
		{
			m_vinitSpriteBG = uiSpriteBG.cachedTransform.position;
		}
		if(null != uiSpriteDir)
		{
			m_vinitSpriteDir= uiSpriteDir.cachedTransform.position;
		}
		// The forced release applies the unpressed alphas; the positions cached above are what
		// reposition restores on release.
		_OnPressed(false, false);
	}
	void OnDisable()
	{
		if(isPressed)
		{
			// Skips the enabled and active checks so the release still applies while the object
			// goes inactive.
			_OnPressed(false, false);
		}
	}

    public void Reset() 
    {
		m_vPosRate			= Vector3.zero;
		m_ptDir				= Vector2.zero;
        m_ptDragPos			= Vector2.zero;
    }

    public void OnPress(bool isDown) 
    {
		_OnPressed(isDown);
    }
	
	/// <summary>
	/// With checkState false, Start and OnDisable can force a release; otherwise presses are
	/// ignored while disabled or inactive.
	/// </summary>
	private	void _OnPressed(bool isDown, bool checkState = true)
	{
		if(true == checkState)
		{
			if(false == isEnabled || false == gameObject.activeInHierarchy )
				return;
		}

		m_IsPressed	= isDown;
		if (isDown) 
		{
			m_ptPressedPos	= UICamera.lastEventPosition;
			if (reposition) 
			{
				uiSpriteBG.cachedTransform.position	= pressedPos;
				// Drag origin for the direction sprite; it is only updated when reposition is on.
				m_vDirLocalPos	= uiSpriteBG.cachedTransform.localPosition;

				if(null != tmBG)
				{
					tmBG.position	= pressedPos;
				}
			}
			if(null != uiSpriteDir && isShowDir)
			{
				if(E_TYPE.Rotate == type)
				{
					Vector3 v3PlayerPosition	= uiSpriteBG.cachedTransform.position;
					Vector3 v3PressedPosition	= pressedPos;
					Vector3 v3Dir				= v3PressedPosition-v3PlayerPosition;

					// Rotate puts the sprite userRotateDistance from the background center toward
					// the touch; with reposition that vector is zero, leaving the sprite at the
					// center.
					Vector3 v3DirLocalPosition	= uiSpriteBG.cachedTransform.localPosition + v3Dir.normalized*userRotateDistance;
					uiSpriteDir.cachedTransform.localPosition	= v3DirLocalPosition;
				}
				else
				{
					uiSpriteDir.cachedTransform.position	= pressedPos;
				}
			}

			// Seeds the drag point so m_ptDragPos − m_ptPressedPos is the touch's screen offset
			// from the background center (zero with reposition); drag deltas then keep m_ptDir
			// tracking the pointer's offset from that center.
			m_ptDragPos	= m_ptPressedPos + (m_ptPressedPos - ( Vector2 )UICamera.current.cachedCamera.WorldToScreenPoint(uiSpriteBG.cachedTransform.position));
			m_ptDir		= Vector2.zero;
			if(null != uiSpriteBG)
			{
				uiSpriteBG.alpha	= pressedBGAlpha;
			}
			if(null != uiSpriteDir)
			{
				if(isShowDir)
                {
					uiSpriteDir.alpha	= pressedDirAlpha;
                }
                else
                {
					uiSpriteDir.alpha	= unpressedDirAlpha;
                }
			}

			m_vPosRate	= Vector3.zero;
			if(E_TYPE.Relative == type)
			{
				// Cancelled first so repeated presses never stack timers.
				CancelInvoke("_OnInvokePosUpdate");
				InvokeRepeating("_OnInvokePosUpdate", 0.025f, 0.025f);
			}
		}
        else 
        {			
			if(null != tmDirFX)
			{
				tmDirFX.gameObject.SetActive(false);
			}
			if(null != tweenAlphaDirFX)
			{
				tweenAlphaDirFX.PlayReverse();
			}

			if(null != uiSpriteBG)
			{
				uiSpriteBG.alpha	= unpressedBGAlpha;
				if(reposition)
				{
					uiSpriteBG.cachedTransform.position	= m_vinitSpriteBG;
					if(null != tmBG)
					{
						tmBG.position	= m_vinitSpriteBG;
					}
					if(null != uiSpriteDir && isShowDir)
					{
						uiSpriteDir.cachedTransform.position	= m_vinitSpriteDir;
					}
				}
			}
			if(null != uiSpriteDir)
			{		
				uiSpriteDir.alpha	= unpressedDirAlpha;
			}

			m_vPosRate	= Vector3.zero;
			m_ptDir		= Vector2.zero;
			if(E_TYPE.Relative == type)
			{
				CancelInvoke("_OnInvokePosUpdate");
			}
        }
    }
	
	private void OnDrag(Vector2 delta) 
    {
		if(false == isEnabled)	
			return;

        if (!m_IsPressed) 
			return;

		m_ptDragPos	+= delta;
		m_ptDir		= m_ptDragPos - m_ptPressedPos;
		if(null != uiSpriteDir && isShowDir)
		{
			Vector3 v3BGLocalPosition		= uiSpriteBG.cachedTransform.localPosition;
			Vector3 v3DirLocalPosition		= m_vDirLocalPos + (Vector3)(NGUIMath.ScreenToPixels(m_ptDragPos, uiSpriteBG.cachedTransform) - NGUIMath.ScreenToPixels(m_ptPressedPos, uiSpriteBG.cachedTransform));
			Vector3 v3DirLocalPositionDelta	= v3DirLocalPosition - v3BGLocalPosition;
			float	fDir		= v3DirLocalPositionDelta.magnitude;
			// A maxDistanceDir of zero falls back to half the background width, e.g. 120 wide
			// gives 60.
			float	fMaxDirDist	= Mathf.Approximately(maxDistanceDir, 0.0f) ? uiSpriteBG.width*0.5f : maxDistanceDir;
		
			switch(type)
			{
				case E_TYPE.Absolute:
					fDir	= Mathf.Min(fDir, fMaxDirDist);
					break;
				case E_TYPE.Rotate:
					fDir	= userRotateDistance;
					break;
				case E_TYPE.Relative:
					// Relative snaps to userRotateDistance once the drag reaches 20 pixels,
					// otherwise to the center.
					if(20 <= fDir)
					{
						fDir	= userRotateDistance;
					}
					else
					{
						fDir	= 0;
					}
					break;
			}

			Vector3 v3NewLocalPosition	= v3BGLocalPosition + v3DirLocalPositionDelta.normalized * fDir;
			uiSpriteDir.cachedTransform.localPosition	= v3NewLocalPosition;
			
			if(E_TYPE.Absolute == type)
            {
				Vector2 vNewDir	= m_ptDir.normalized * fDir;
				// Gives a 0..1 weight: with a limit of 60 and a 30-pixel drag, vNewDir is 30 long
				// and posRate is half the camera-axis direction.
				m_vPosRate	= (SACamera.Inst.xAxis * vNewDir.x + SACamera.Inst.yAxis * vNewDir.y)/fMaxDirDist;
            }
            else
            {
				// Other modes take the sprite offset as dir, so a Relative drag under 20 leaves
				// dir zero and isDrag false.
				m_ptDir		= v3NewLocalPosition - v3BGLocalPosition;
            }
			

			if(null != tmDirFX)
			{
				if(false == tmDirFX.gameObject.activeSelf)
				{
					tmDirFX.gameObject.SetActive(true);
					if(null != tweenAlphaDirFX)
					{
						tweenAlphaDirFX.PlayForward();
					}
				}

				// Angle measured from straight up: a rightward dir (x>0, y=0) gives −90°.
				float fDirChange	= (Mathf.Atan2(m_ptDir.y, m_ptDir.x)*Mathf.Rad2Deg) - 90.0f;
				tmDirFX.localRotation	= Quaternion.Euler(new Vector3(0f, 0f, fDirChange));

				if(null != tweenAlphaDirFX)
				{
					tweenAlphaDirFX.transform.localRotation	= Quaternion.Euler(new Vector3(0f, 0f, fDirChange));
				}
			}


			if(null != uiSpriteCancel )
			{
				if(uiSpriteCancel.gameObject.activeSelf)
				{
					// The pointer is over the cancel sprite when its local pixel offset from the
					// sprite's origin is shorter than half the sprite's diagonal; this is checked
					// only while the direction sprite is shown.
					Vector2 vSpriteCancelHalf			= new Vector2(uiSpriteCancel.width, uiSpriteCancel.height)/2;
					Vector2 vSpriteCancelScreenSqrMagnitude	= vSpriteCancelHalf;
					Vector2 vCurPositionScreenSqrMagnitude	= NGUIMath.ScreenToPixels(UICamera.lastEventPosition, uiSpriteCancel.cachedTransform);

					if(vSpriteCancelScreenSqrMagnitude.sqrMagnitude > vCurPositionScreenSqrMagnitude.sqrMagnitude)
					{
						if(null != callbackCancel)
						{
							callbackCancel();
						}

						// Releases after the callback, zeroing dir and posRate.
						OnPress(false);
					}
				}
			}	
		}
	}


	void _OnInvokePosUpdate()
	{
		// Each tick adds the unit drag direction on the camera axes divided by the limit, then
		// caps the length at 1 while keeping the direction; a zero dir adds nothing.
		float fMaxDirDist	= Mathf.Approximately(maxDistanceDir, 0.0f) ? uiSpriteBG.width*0.5f : maxDistanceDir;
		Vector2 vTemp		= m_ptDir.normalized;
		m_vPosRate += (SACamera.Inst.xAxis * vTemp.x + SACamera.Inst.yAxis * vTemp.y)/fMaxDirDist;
		
		float	fMagnitude	= m_vPosRate.magnitude;
		fMagnitude	= Mathf.Min(fMagnitude, 1.0f);
		m_vPosRate	= m_vPosRate.normalized * fMagnitude;
	}
}
