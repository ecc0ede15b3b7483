/*
 * Shield buff whose buffValue is the remaining shield, read as a fraction of max HP when the CSV
 * targetApply flag is set and as a flat amount otherwise; it stays alive while buffValue is above
 * zero.
 */
using UnityEngine;


/// <summary>
/// 보호막 버프
/// </summary>
public class SABuffShield : SABuff
{
    public override bool OnUpdate()
    {
        if(0.0f < buffValue)
            return true;

        return false;
    }


    /// <summary>
    /// Absorbs amount and reports the overflow: value 0.2 with max HP 500 is 100, so a hit of 130
    /// leaves 0 shield and result 30. An empty shield returns false with all of amount.
    /// </summary>
    public override bool UpdateValue(out int result, int amount)
    {
        if (buffValue == 0.0f)
        {
            result = amount;
            return false;
        }


        int val = 0;

        if (m_stCSV.targetApply.value)
            val = (int)(buffValue * m_objSrc.maxHP);
        else
            val = (int)buffValue;

        val -= amount;

        if (0 <= val)
            result = 0;
        else
            result = -val;


        val = Mathf.Max(val, 0);

        if (m_stCSV.targetApply.value)
            buffValue = (float)val / (float)m_objSrc.maxHP;
        else
            buffValue = val;


        return true;
    }


    public override bool UpdateValue(int amount)
    {
        if (buffValue == 0.0f)
            return false;

        int val = 0;
        if (m_stCSV.targetApply.value)
            val = (int)(buffValue * m_objSrc.maxHP);
        else
            val = (int)buffValue;

        val -= amount;
        val = Mathf.Max(val, 0);
        if(m_stCSV.targetApply.value)
            buffValue = (float)val / (float)m_objSrc.maxHP;
        else
            buffValue = val;

        return true;
    }
}
