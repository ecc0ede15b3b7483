/*
 * A practice map built on the antenna map that also owns an array of practice dummies. On Awake
 * each dummy gets this map and its array index. Enabling, disabling or destroying the map does the
 * same to each non-null dummy after the base class has run.
 */
using UnityEngine;

public class SAMapPractice : SAMapAntenna
{
	public SAMapObjectPractice[]		dummy = null;

    public override void Awake()
    {
        base.Awake();
		for(int i=0; i<dummy.Length; ++i)
        {
			if(null == dummy[i]) { continue; }
			dummy[i].map = this;
			dummy[i].index = i;
        }
    }
	
    public override void OnEnable()
    {
        base.OnEnable();
        if (null != dummy)
        {
            for (int i = 0; i < dummy.Length; ++i)
            {
                if (null != dummy[i]) { dummy[i].enabled = true; }
            }
        }
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
        if (null != dummy)
        {
            for (int i = 0; i < dummy.Length; ++i)
            {
                if(null != dummy[i]) { dummy[i].enabled = false; }
            }
        }
    }

	public override void Destroy()
    {
        base.Destroy();
        if (null != dummy)
		{
            for (int i = 0; i < dummy.Length; ++i)
			{
				if(null != dummy[i]) {  dummy[i].Destroy(); }
			}
		}
    }    

    public SAMapObjectPractice FindPractice(int index)
    {
        // Out-of-range indices return null instead of throwing.
        if (0 > index || dummy.Length <= index) return null;
        return dummy[index];
    }
}
