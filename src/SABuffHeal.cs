/*
 * Heals every second: each tick heals the source and spawns the effect prefab. It returns false
 * without a source, which ends the buff.
 */
using UnityEngine;

public class SABuffHeal : SABuff
{
	//================================================================================
	// 함수 - virtual
	//================================================================================
	public override bool OnUpdate()
	{
		if (null == m_objSrc)
		{
			return false;
		}

		int nValue = 0;
		if(m_stCSV.targetApply.value)
		{
			// When targetApply is set, the value is a fraction of max HP; for example, 0.05 of
			// 2000 gives 100, with the result truncated to an int.
			nValue = (int)(m_stCSV.value.value * m_objSrc.maxHP);
		}
		else
		{
			nValue = (int)m_stCSV.value.value;
		}

		m_objSrc.SetHeal(SAObject.E_OBJECT.Player, 0, 0, 0, 0, 0, nValue, 0, true, 0, 0);

		SAObjectEffect.Create(prefabEffect, m_objSrc.tmCache);

		return base.OnUpdate();
	}
}
