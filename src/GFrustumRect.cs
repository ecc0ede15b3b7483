/*
 * Approximates the part of a horizontal ground plane that a camera sees as an outer trapezoid,
 * plus an inner one pulled in by a margin, and uses the two to stop movement at the visible edge.
 * GetFrustumRect must run first, because GetDestinationPos, _GetDestinationPosIn and Render read
 * the corner and direction fields it fills, which stay zero until then.
 */
using UnityEngine;

//! @brief 카메라 프러스트 범위를 사각형으로 근사화하여 계산해주는 클래스
public class GFrustumRect
{
	private Vector3 m_vTL = Vector3.zero;
	private Vector3 m_vTR = Vector3.zero;
	private Vector3 m_vBL = Vector3.zero;
	private Vector3 m_vBR = Vector3.zero;

	private Vector3 m_vTLIn = Vector3.zero;
	private Vector3 m_vTRIn = Vector3.zero;
	private Vector3 m_vBLIn = Vector3.zero;
	private Vector3 m_vBRIn = Vector3.zero;

	private Vector3 m_vDirL = Vector3.zero;
	private Vector3 m_vDirR = Vector3.zero;

	//! @brief 프러스트를 Aabb 사각형으로 계산하기
	public void GetFrustumRect(Camera cam, float fWidth, float fHeight, float fInDistance, float fY)
	{
		Vector2 wh = new Vector2(fWidth, fHeight);

		// Screen y grows upward, so ray1 and ray2 start near the top edge and ray3 and ray4 near
		// the bottom, each inset by fWidth and fHeight.
		Ray ray1 = cam.ScreenPointToRay(new Vector3(wh.x, Screen.height - wh.y, cam.nearClipPlane));
		Ray ray2 = cam.ScreenPointToRay(new Vector3(Screen.width - wh.x, Screen.height - wh.y, cam.nearClipPlane));
		Ray ray3 = cam.ScreenPointToRay(new Vector3(wh.x, wh.y, cam.nearClipPlane));
		Ray ray4 = cam.ScreenPointToRay(new Vector3(Screen.width - wh.x, wh.y, cam.nearClipPlane));

		// This is the distance along each ray to the plane y = fY: with origin.y 10, fY 0 and
		// direction.y -0.5, t is 20 and the point lands at y 0.
		m_vTL = ray1.GetPoint((ray1.origin.y - fY) / -ray1.direction.y);
		m_vTR = ray2.GetPoint((ray2.origin.y - fY) / -ray2.direction.y);
		m_vBL = ray3.GetPoint((ray3.origin.y - fY) / -ray3.direction.y);
		m_vBR = ray4.GetPoint((ray4.origin.y - fY) / -ray4.direction.y);

		// Turning an edge (x, z) into (z, -x) gives its XZ perpendicular: for a camera looking
		// along +z, TL - BL is (0, 0, 1) and becomes (1, 0, 0), which points inward.
		m_vDirL = new Vector3((m_vTL - m_vBL).z, 0f, -(m_vTL - m_vBL).x).normalized;
		m_vDirR = new Vector3((m_vBR - m_vTR).z, 0f, -(m_vBR - m_vTR).x).normalized;

		m_vTLIn = m_vTL + (m_vDirL * fInDistance);
		m_vTRIn = m_vTR + (m_vDirR * fInDistance);
		m_vBLIn = m_vBL + (m_vDirL * fInDistance);
		m_vBRIn = m_vBR + (m_vDirR * fInDistance);

		// 바닥이 카메라에 비춰지는 영역을 못 벗어나도록 안쪽으로 교정 (시퀸스에서만 사용)
		Vector3 vDst = Vector3.zero;

		Vector3 vDirection = (m_vBLIn - m_vTLIn).normalized;
		// Casts from the inner top corner down the inner side; where this meets the outer bottom
		// edge, the inner bottom corner is placed fInDistance short of that point so it stays on
		// visible ground.
		if (GMath.GetIntersectPoint(m_vBL, m_vBR, m_vTLIn, m_vTLIn + vDirection * cam.farClipPlane, out vDst))
		{
			m_vBLIn = m_vTLIn + vDirection * ((vDst - m_vTLIn).magnitude - fInDistance);
		}

		vDirection = (m_vBRIn - m_vTRIn).normalized;
		if (GMath.GetIntersectPoint(m_vBL, m_vBR, m_vTRIn, m_vTRIn + vDirection * cam.farClipPlane, out vDst))
		{
			m_vBRIn = m_vTRIn + vDirection * ((vDst - m_vTRIn).magnitude - fInDistance);
		}
	}

	//! @brief 출발점에서 목적지로 이동 시, 벽걸리는 지점에 대한 결과 받아오기
	public Vector3 GetDestinationPos(Vector3 vSrc, Vector3 vDst)
	{
		Vector3 vCross = Vector3.zero;
		// Only the outer left, right and bottom edges are tested, in that order, and || stops at
		// the first crossing; the path to that crossing is then clipped against the inner edges
		// and stopped one unit back toward vSrc.
		if (GMath.GetIntersectPoint(m_vTL, m_vBL, vSrc, vDst, out vCross) ||
			GMath.GetIntersectPoint(m_vTR, m_vBR, vSrc, vDst, out vCross) ||
			GMath.GetIntersectPoint(m_vBL, m_vBR, vSrc, vDst, out vCross))
		{
			return _GetDestinationPosIn(vSrc, vCross, 1f);
		}

		return vDst;
	}

	//! @brief 테스트를 위한 렌더링
	public void Render()
	{
		Debug.DrawLine(m_vTL, m_vBL, Color.blue);
		Debug.DrawLine(m_vTR, m_vBR, Color.blue);
		Debug.DrawLine(m_vBL, m_vBR, Color.blue);

		Debug.DrawLine(m_vTL, m_vTLIn, Color.red);
		Debug.DrawLine(m_vBL, m_vBLIn, Color.red);
		Debug.DrawLine(m_vTR, m_vTRIn, Color.yellow);
		Debug.DrawLine(m_vBR, m_vBRIn, Color.yellow);
		Debug.DrawLine(m_vBL, m_vBLIn, Color.green);
		Debug.DrawLine(m_vBR, m_vBRIn, Color.green);

		Debug.DrawLine(m_vTLIn, m_vBLIn, Color.blue);
		Debug.DrawLine(m_vTRIn, m_vBRIn, Color.blue);
		Debug.DrawLine(m_vBLIn, m_vBRIn, Color.blue);
	}

	//! @brief 이 영역바깥으로 나가지 못하도록 영역 사이에 지점으로 변환
	private Vector3 _GetDestinationPosIn(Vector3 vSrc, Vector3 vDst, float fDistance)
	{
		Vector3 vCrossIn = Vector3.zero;

		Vector3 vDirection = (vSrc - vDst).normalized;
		if (GMath.GetIntersectPoint(m_vTLIn, m_vBLIn, vSrc, vDst, out vCrossIn))
		{
			vCrossIn += vDirection * fDistance;
		}
		else if (GMath.GetIntersectPoint(m_vTRIn, m_vBRIn, vSrc, vDst, out vCrossIn))
		{
			vCrossIn += vDirection * fDistance;
		}
		else if (GMath.GetIntersectPoint(m_vBLIn, m_vBRIn, vSrc, vDst, out vCrossIn))
		{
			vCrossIn += vDirection * fDistance;
		}
		else
		{
			vCrossIn = vDst;
		}

		return vCrossIn;
	}
}
