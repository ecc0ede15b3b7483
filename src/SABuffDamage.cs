/*
 * Deals damage every second: each OnUpdate tick applies the row's value to the source through
 * SetDamage and spawns the effect prefab once more. It returns false when the source is gone,
 * which ends the buff.
 */
using UnityEngine;

public class SABuffDamage : SABuff
{
	//================================================================================
	// 함수 - virtual
	//================================================================================
	public override bool OnUpdate()
	{
		if(null == m_objSrc)
		{
			return false;
		}

		m_objSrc.SetDamage(SAObject.E_OBJECT.Total, 0, 0, 0, 0, 0, (int)m_stCSV.value.value, 0, true, 0, false, 0, 0);

		SAObjectEffect.Create(prefabEffect, m_objSrc.tmCache);

		return base.OnUpdate();
	}
}
