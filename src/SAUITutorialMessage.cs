/*
 * Shows tutorial text with a narrator NPC model. SetText localizes the key and shows the panel, or
 * hides it when the text is empty. On show, the NPC is taken from the SAPlayManager pool under
 * tmNPC only once and given tmNPC's layer. On hide, it goes back to the pool. Update hides the NPC
 * while the loading screen is shown.
 */
using UnityEngine;

public class SAUITutorialMessage : GUIBase
{
	public Transform tmNPC;
	public UILabel uiLabelText;
	private GameObject m_goNPC;
	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (isShow)
		{
			if (null == m_goNPC && (m_goNPC = GSingletonMono<SAPlayManager>.Inst.pool.Add("Common/Prefabs/NPC/npc_narrator", true, tmNPC)) != null)
			{
				Transform transform = this.m_goNPC.transform;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
				GLayer.SetLayer(m_goNPC, tmNPC.gameObject.layer);
			}
		}
		else if (null != m_goNPC)
		{
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goNPC, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goNPC = null;
		}
		return true;
	}
	private void Update()
	{
		if (null != m_goNPC)
		{
			if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().isShow)
			{
				m_goNPC.SetActive(false);
			}
			else
			{
				m_goNPC.SetActive(true);
			}
		}
	}
	public void SetText(string texture, string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			uiLabelText.text = Localization.Get(text);
			Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		}
		else
		{
			Show(false, E_POPUP_TYPE.Total);
		}
	}
}
