using UnityEngine;

/// <summary> 전격 이펙트 클래스. </summary>
public class SAObjectEffectLightning : MonoBehaviour
{
	/// <summary> 배경 라인 렌더러. </summary>
	public LineRenderer lineRendererBG;
	/// <summary> 라인 렌더러. </summary>
	public LineRenderer lineRenderer;
	/// <summary> 목표 좌표. </summary>
	public Vector3[] target;
	/// <summary>
	/// Fraction of the total path length currently drawn, 0 to 1.
	/// </summary>
	[Range(0f, 1f)]
	public float distanceRate;
	/// <summary> 연장 스피드. </summary>
	public float speed = 1f;
	/// <summary> 좌우 폭. </summary>
	public float width = 1f;
	/// <summary> 간격. </summary>
	public float step = 1f;
	/// <summary> 변경될 시간. </summary>
	public float changeTime = 0.1f;
	/// <summary> 감소 비율. </summary>
	public float decRate = 0.5f;

	/// <summary> 캐싱. </summary>
	private Transform m_tmCache;
	/// <summary> 거리. </summary>
	private float m_fDistance;
	/// <summary> 최대 거리. </summary>
	private float m_fMaxDistance;
	/// <summary> 변경될 시간. 지속 시간. </summary>
	private float m_fTime;
	/// <summary> 소스 좌표. </summary>
	private GList<Vector3> m_listSrcPos = new GList<Vector3>();
	/// <summary> 좌표 리스트. </summary>
	private GList<Vector3> m_listPos = new GList<Vector3>();

	/// <summary> Transform </summary>
	public Transform tmCache
	{
		get
		{
			if (null == m_tmCache)
			{
				m_tmCache = transform;
			}//if

			return m_tmCache;
		}//get
	}//tmCache

	/// <summary> 오브젝트 활성화시 호출. </summary>
	private void OnEnable()
	{
		distanceRate = 0f;

		if (null != lineRendererBG)
		{
			lineRendererBG.positionCount = 0;
		}//if

		if (null != lineRenderer)
		{
			lineRenderer.positionCount = 0;
		}//if
	}//OnEnable()

	/// <summary> 프레임 갱신. </summary>
	private void Update()
	{
		// A zero step would make the path loop below never advance.
		if (Mathf.Approximately(step, 0f))
		{
			return;
		}//if

		float fDist = distanceRate;
		distanceRate += speed * GDateTime.smoothDeltaTime;
		distanceRate = Mathf.Min(1f, distanceRate);

		// The jagged path is rebuilt only every changeTime seconds; between rebuilds it is reused.
		if (changeTime > m_fTime)
		{
			m_fTime += GDateTime.smoothDeltaTime;
		}//if
		else
		{
			Vector3 vSrcPos = tmCache.position;
			m_fMaxDistance = 0f;

			m_listSrcPos.Clear();
			m_listSrcPos.Add(vSrcPos);
			for (int i = 0; i < target.Length; ++i)
			{
				Vector3 vDir = target[i] - vSrcPos;
				Vector3 vNormalizedDir = vDir.normalized;
				// Side axis perpendicular to the segment, along which the bolt jitters.
				Vector3 vSideDir = GMath.GetAnglePos(vNormalizedDir, 90f);

				float fLength = vDir.magnitude;
				float fRandomPos = 0f;
				float fLengthCur = 0f;
				// Points every step units; the last may overshoot, so position is clamped to
				// fLength with Min.
				while (fLengthCur < fLength)
				{
					fLengthCur += step;

					// 중앙은 좌표 랜덤 처리
					float fRate = Mathf.Clamp01(fLengthCur / fLength);
					// Jitter weight ramps up over the first decRate of the segment, down over the
					// last decRate, and is 1 between; with decRate 0.5 and 0.25 along, weight is
					// 0.5. Ends stay near source and target.
					if (decRate > fRate)
					{
						fRate /= decRate;
					}//if
					else if (1f - decRate < fRate)
					{
						fRate = (1f - fRate) / decRate;
					}//if
					else
					{
						fRate = 1f;
					}//else
					
					// Jitter accumulates as a random walk, not a fresh offset per point.
					fRandomPos += Random.Range(-width, width);
					m_listSrcPos.Add(vSrcPos + vNormalizedDir * Mathf.Min(fLengthCur, fLength) + fRandomPos * fRate * vSideDir);
					// Sums the polyline length so distanceRate maps to a real distance.
					if (2 <= m_listSrcPos.Count)
					{
						int iSrc = m_listSrcPos.Count - 2;
						m_fMaxDistance += (m_listSrcPos[iSrc + 1] - m_listSrcPos[iSrc]).magnitude;
					}//if
				}//while
				// Multiple targets chain: each segment starts where the previous target was.
				vSrcPos = target[i];
			}//for

			m_fTime = 0f;
		}//else

		// m_fTime is 0 right after a rebuild, so new paths are always pushed to the renderers.
		if (!Mathf.Approximately(fDist, distanceRate) || Mathf.Approximately(m_fTime, 0f))
		{
			// 지정된 거리가 되지 않을 경우, 지정된 거리만 그린다.
			m_fDistance = 0f;
			m_listPos.Clear();
			for (int i = 0, iMax = m_listSrcPos.Count; i < iMax; ++i)
			{
				if (0 < i)
				{
					float fPosDist = (m_listSrcPos[i] - m_listSrcPos[i - 1]).magnitude;
					m_fDistance += fPosDist;

					// Keeps only points whose running length is within the drawn fraction.
					if (distanceRate < m_fDistance / m_fMaxDistance)
					{
						break;
					}//if
				}//if

				m_listPos.Add(m_listSrcPos[i]);
			}//for

			lineRendererBG.positionCount = m_listPos.Count;
			lineRenderer.positionCount = m_listPos.Count;
			if (0 < m_listSrcPos.Count)
			{
				Vector3[] arrPos = m_listSrcPos.ToArray();

				lineRendererBG.SetPositions(arrPos);
				lineRenderer.SetPositions(arrPos);
			}//if
		}//if
	}//Update()    
}//class SAObjectEffectLightning
