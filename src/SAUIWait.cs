/*
 * Attaches a waiting popup to the UI manager's top transform and leaves showing and hiding to
 * GUIBase.
 */
using UnityEngine;

public class SAUIWait : GUIBase
{
	public override void Awake()
	{
		base.Awake();
		
		this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
    
    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
        if(false == base.Show(IsShow, ePopup, eType))
		{
			return	false;
		}
        
        return true;
    }
}
