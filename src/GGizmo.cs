/// <summary>
/// Editor-time helper that, for the FrustumRect type, finds where the main camera's four
/// screen-corner rays would meet the horizontal plane at height DISTANCE if the camera sat at this
/// object's pose. Update borrows the main camera, moves it here, casts the rays and restores it.
/// The results go into m_vPlaneRect, indexed by E_Rect.
/// </summary>
[UnityEngine.AddComponentMenu("Soltevo/Debug/Gizmo")]
[UnityEngine.ExecuteInEditMode]

public class GGizmo : UnityEngine.MonoBehaviour
{
	public enum E_TYPE
	{
		Sphere=0,	
		Cube,		
		Frustum,	
		SphereFill,	
		Line,		
		FrustumRect,

		Total,
	}

	/// <summary>
	/// Values index m_vPlaneRect; Total sizes the array.
	/// </summary>
	public enum E_Rect
	{
		TopLeft		= 0,
		TopRight	,
		BottomLeft	,
		BottomRight	,

		Total		,
	}

	public E_TYPE		TYPE	= E_TYPE.Sphere;
	public float		RADIUS	= 2.0f;
	public UnityEngine.Color COLOR	= UnityEngine.Color.green;
	public string		TEXT	= string.Empty;
	public float		DISTANCE = 0.0f;

	private UnityEngine.Color m_colorSelect		= default;
	private UnityEngine.Vector3[] m_vPlaneRect	= new UnityEngine.Vector3[(int)E_Rect.Total];
	private bool		m_IsSelectColor			= false;
	private UnityEngine.Vector2 m_ptScreenSize	= UnityEngine.Vector2.zero;
	private float		m_fDistance				= 0.0f;
	//==============================================

	public UnityEngine.Color colorSelect		{ set { if (COLOR == value) { m_IsSelectColor = false; } else { m_colorSelect = value; m_IsSelectColor = true; } } }  

	//=============================================================================
	// MonoBehaviour Interface
	public void Update()
	{
		// Requires Camera.main to exist; its position and rotation are restored at the end of the
		// method.
		if (E_TYPE.FrustumRect != TYPE)
			return;

		// Rot Backup
		UnityEngine.Vector3		vBackPos	= UnityEngine.Camera.main.transform.position;
		UnityEngine.Quaternion	qBackRot	= UnityEngine.Camera.main.transform.rotation;

		// CalcFrustumRect
		UnityEngine.Camera.main.transform.position = this.transform.position;
		UnityEngine.Camera.main.transform.rotation = this.transform.rotation;

		m_ptScreenSize.x = UnityEngine.Screen.width;
		m_ptScreenSize.y = UnityEngine.Screen.height;

		m_fDistance = DISTANCE;

		float fNear = UnityEngine.Camera.main.nearClipPlane;
		UnityEngine.Ray rayTopLeft		= UnityEngine.Camera.main.ScreenPointToRay(new UnityEngine.Vector3(0,					m_ptScreenSize.y, fNear));
		UnityEngine.Ray rayTopRight		= UnityEngine.Camera.main.ScreenPointToRay(new UnityEngine.Vector3(m_ptScreenSize.x,	m_ptScreenSize.y, fNear));
		UnityEngine.Ray rayBottomLeft	= UnityEngine.Camera.main.ScreenPointToRay(new UnityEngine.Vector3(0,					0,				  fNear));
		UnityEngine.Ray rayBottomRight	= UnityEngine.Camera.main.ScreenPointToRay(new UnityEngine.Vector3(m_ptScreenSize.x,	0,				  fNear));

		// Solves origin.y plus t times direction.y equal to the distance. For example, origin y
		// 10, direction y -0.5 and distance 0 give t = 20. A ray with zero vertical direction
		// divides by zero.
		m_vPlaneRect[(int)E_Rect.TopLeft	]	= rayTopLeft.	GetPoint((rayTopLeft.	origin.y-m_fDistance)/-rayTopLeft.	direction.y);
		m_vPlaneRect[(int)E_Rect.TopRight	]	= rayTopRight.	GetPoint((rayTopRight.	origin.y-m_fDistance)/-rayTopRight.	direction.y);
		m_vPlaneRect[(int)E_Rect.BottomLeft	]	= rayBottomLeft.GetPoint((rayBottomLeft.origin.y-m_fDistance)/-rayBottomLeft.direction.y);
		m_vPlaneRect[(int)E_Rect.BottomRight]	= rayBottomRight.GetPoint((rayBottomRight.origin.y-m_fDistance)/-rayBottomRight.direction.y);

		// Pins every corner exactly to the plane height regardless of rounding in the ray solve.
		for (int i = 0; i < m_vPlaneRect.Length; ++i)
			m_vPlaneRect[i].y = m_fDistance;

		// Rot Restore
		UnityEngine.Camera.main.transform.position = vBackPos;
		UnityEngine.Camera.main.transform.rotation = qBackRot;
	}
}
