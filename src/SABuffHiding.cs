/*
 * Fades the source after the base Init: it becomes half transparent when IsSameTeam holds for its
 * index and fully transparent otherwise. Release restores the full alpha target before the base
 * cleanup.
 */
using UnityEngine;

public class SABuffHiding : SABuff
{
	public override void Init(SAObject objSrc, SACSVBuff.S_Data csv, int beginTimestamp, int endTimestamp, 
		int itemID, int costumeID, int costumeLevel)
	{
		base.Init(objSrc, csv, beginTimestamp, endTimestamp, itemID, costumeID, costumeLevel);

		if(null != m_objSrc)
		{
			if (SAPlayManager.IsSameTeam(m_objSrc.index))
			{
				m_objSrc.alphaRateTarget = 0.5f;
			}
			else
			{
				m_objSrc.alphaRateTarget = 0.0f;
			}
		}
	}

	public override void Release()
	{
		if (null != m_objSrc)
		{
			m_objSrc.alphaRateTarget = 1.0f;
		}

		base.Release();
	}
}
