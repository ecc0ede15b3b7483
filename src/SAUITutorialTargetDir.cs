using UnityEngine;

/// <summary>
/// 튜토리얼 목표 방향 표시. Puts the prefabPoint effect on targetPos in the world and, while the
/// target is off screen, turns the arrow at the screen edge towards it.
/// </summary>
public class SAUITutorialTargetDir : GUIBase
{
	// 화면 중심에서 화살표까지 거리 (UI 단위)
	private const float ARROW_RADIUS = 280.0f;

	public GameObject goArrow;

	private string m_strPrefabPoint = string.Empty;
	private Vector3 m_vTargetPos = Vector3.zero;
	private GameObject m_goPoint;

	/// <summary>
	/// Path of the effect placed on the target. A different path drops the current effect; the
	/// new one is made on the next show.
	/// </summary>
	public string prefabPoint
	{
		get
		{
			return m_strPrefabPoint;
		}
		set
		{
			string strValue = null == value ? string.Empty : value;
			if (false == m_strPrefabPoint.Equals(strValue))
			{
				_ReleasePoint();
				m_strPrefabPoint = strValue;
				if (isShow)
				{
					_CreatePoint();
				}
			}
		}
	}

	public Vector3 targetPos
	{
		get
		{
			return m_vTargetPos;
		}
		set
		{
			m_vTargetPos = value;
			if (null != m_goPoint)
			{
				m_goPoint.transform.position = value;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			_CreatePoint();
			Update();
		}
		else
		{
			_ReleasePoint();
		}
		return true;
	}

	private void Update()
	{
		if (null != m_goPoint)
		{
			m_goPoint.transform.position = m_vTargetPos;
		}

		Camera cam = Camera.main;
		if (null == cam || null == goArrow)
		{
			if (null != goArrow)
				goArrow.SetActive(false);
			return;
		}

		Vector3 vp = cam.WorldToViewportPoint(m_vTargetPos);
		// 카메라 뒤의 목표는 반대편 가장자리로
		if (0.0f > vp.z)
		{
			vp.x = 1.0f - vp.x;
			vp.y = 1.0f - vp.y;
		}
		bool isOnScreen = 0.0f <= vp.z && 0.0f <= vp.x && 1.0f >= vp.x && 0.0f <= vp.y && 1.0f >= vp.y;
		if (isOnScreen)
		{
			goArrow.SetActive(false);
			return;
		}

		Vector2 dir = new Vector2(vp.x - 0.5f, vp.y - 0.5f);
		if (dir.sqrMagnitude < 0.000001f)
		{
			dir = Vector2.up;
		}
		dir.Normalize();

		float fAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		Transform tmArrow = goArrow.transform;
		tmArrow.localPosition = new Vector3(dir.x * ARROW_RADIUS, dir.y * ARROW_RADIUS, 0.0f);
		tmArrow.localRotation = Quaternion.Euler(0.0f, 0.0f, fAngle);
		goArrow.SetActive(true);
	}

	private void _CreatePoint()
	{
		if (null != m_goPoint || string.IsNullOrEmpty(m_strPrefabPoint))
			return;

		if (null != (m_goPoint = GSingletonMono<SAPlayManager>.Inst.pool.Add(m_strPrefabPoint, true, GSingletonMono<SAPlayManager>.Inst.tmCache)))
		{
			m_goPoint.transform.position = m_vTargetPos;
			m_goPoint.transform.rotation = Quaternion.identity;
		}
	}

	private void _ReleasePoint()
	{
		if (null != m_goPoint)
		{
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goPoint, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goPoint = null;
		}
	}
}
