/*
 * Flickers the source's renderer every 0.1 s of frame time while active. It returns false at once
 * if there is no source, and it forces the renderer visible after the base Release.
 */
using UnityEngine;

public class SABuffInvincibility : SABuff
{
	float m_fFlickerTime = 0;
	bool m_IsVisible = true;

	public override void Release()
	{
		base.Release();
		if (null != m_objSrc)
		{
			m_objSrc.visibleRenderer = true;
		}
	}
	public override bool Update(int nowTimestamp)
	{
		if (null == m_objSrc)
		{
			return false;
		}

		m_fFlickerTime += GDateTime.deltaTime;

		if (0.1f/*CSV*/ <= m_fFlickerTime)
		{
			m_IsVisible = !m_IsVisible;
			m_objSrc.visibleRenderer = m_IsVisible;

			m_fFlickerTime = 0;
		}

		return base.Update(nowTimestamp);
	}
}
