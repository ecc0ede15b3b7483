using UnityEngine;

/// <summary>
/// Frame rate meter: fps is the number of frames over the last measured half second.
/// </summary>
public class GFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;

	private float m_fFPS = 0f;
	private float m_fTime = 0f;
	private int m_nFrames = 0;

	public float fps
	{
		get { return m_fFPS; }
	}

	void Update()
	{
		m_fTime += Time.unscaledDeltaTime;
		++m_nFrames;

		if (m_fTime >= updateInterval)
		{
			m_fFPS = m_nFrames / m_fTime;
			m_fTime = 0f;
			m_nFrames = 0;
		}
	}
}
