using UnityEngine;
using System.Collections.Generic;

//! @brief Bezier 계산을 위한 클래스
public class GBezier
{
	private List<Vector2> m_listPath = new List<Vector2>();
	public GBezier()
	{
	}

	public List<Vector2> path
	{
		get
		{
			return m_listPath;
		}
	}

	//! @brief 베지어 곡선 만들기
	public void Make(Vector2 src, Vector2 dst, Vector2 seq, float fSamplingTime)
	{
		// Make rebuilds the path from scratch each call; the returned list is the same instance,
		// so callers see the new points.
		m_listPath.Clear();
		// fSamplingTime must be above zero or this loop never ends; with 0.25 the samples are 0,
		// 0.25, 0.5, 0.75.
		for (float f = 0.0f; f < 1.0f; f += fSamplingTime)
		{
			m_listPath.Add(GetPos(src, dst, seq, f));
		}

		// The end point is added explicitly because float stepping may stop short of 1; with a
		// step of 0.25 this gives 5 points.
		m_listPath.Add(GetPos(src, dst, seq, 1.0f));
	}

	//! @brief 특정 시간에 베지어 곡선에 위치하는 위치 받아오기
	public static Vector2 GetPos(Vector2 ptSrc, Vector2 ptDst, Vector2 ptSeg, float fTime)
	{
		// Quadratic Bezier weights; they always sum to 1, so t=0 gives ptSrc, t=1 gives ptDst, and
		// t=0.5 weights 0.25, 0.5, 0.25.
		float a = fTime * fTime;
		float b = 2 * fTime * (1f - fTime);
		float c = (1f - fTime) * (1f - fTime);

		Vector2 pos = Vector2.zero;
		pos.x = ptSrc.x * c + ptSeg.x * b + ptDst.x * a;
		pos.y = ptSrc.y * c + ptSeg.y * b + ptDst.y * a;

		return pos;
	}

	//! @brief 특정 시간에 베지어 곡선에 위치하는 위치 받아오기
	public static Vector3 GetPos(Vector3 vSrc, Vector3 vDst, Vector3 vSeg, float fTime)
	{
		float a = fTime * fTime;
		float b = 2 * fTime * (1f - fTime);
		float c = (1f - fTime) * (1f - fTime);

		Vector3 pos = Vector3.zero;
		pos.x = vSrc.x * c + vSeg.x * b + vDst.x * a;
		pos.y = vSrc.y * c + vSeg.y * b + vDst.y * a;
		pos.z = vSrc.z * c + vSeg.z * b + vDst.z * a;

		return pos;
	}
}
