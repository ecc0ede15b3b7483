/*
 * Shows the match entry UI with the given callbacks while the map's start delay is still running;
 * once progressTime reaches startDelay it skips the UI and calls only callbackEnd.
 */
using UnityEngine;

public class SAMapReady : MonoBehaviour
{
	public static void Create(System.Action callbackStart, System.Action callbackEnd)
	{
		if(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value > GSingletonMono<SAPlayManager>.Inst.progressTime)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayEntry>().callbackBegin	= callbackStart;
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayEntry>().callbackEnd	= callbackEnd;
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayEntry>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		else
		{
			if(null != callbackEnd) { callbackEnd(); }
		}
	}

	public System.Action callbackStart { get; set; }
	public System.Action callbackEnd { get; set; }
}
