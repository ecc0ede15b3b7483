/*
 * Moves a tutorial pointer onto a UI element found by name under the first UIRoot. Setting
 * targetUIName drops the cached transform, and the target getter finds it again lazily. If the
 * found element has a Collider, the getter registers it with UICamera.SetCheckPressed and sets
 * isCheckPressed, which SAUITutorialClickBG reads. Update moves the panel onto the target and
 * offsets the icon by localPos. Hiding clears the registration and the target.
 */
using UnityEngine;

public class SAUITutorialIndicator : GUIBase
{
	public GameObject goIcon;
	public Vector3 localPos { get; set; }
	private Transform m_tmTarget;
	private Transform m_tmIcon;
	private string m_strTargetUIName = string.Empty;
	private bool m_IsCheckPressed;
	public bool isCheckPressed
	{
		get { return m_IsCheckPressed; }
	}
	public string targetUIName
	{
		set
		{
			// Assigning the same name keeps the cached transform, so no new lookup is made.
			if (!m_strTargetUIName.Equals(value))
			{
				m_strTargetUIName = value;
				m_tmTarget = null;
			}
		}
	}
	private Transform target
	{
		get
		{
			if (null == m_tmTarget && !string.IsNullOrEmpty(m_strTargetUIName))
			{
				if (null != (m_tmTarget = UIRoot.list[0].transform.Find(m_strTargetUIName)) && null != m_tmTarget.GetComponent<Collider>())
				{
					UICamera.SetCheckPressed(m_tmTarget.gameObject);
					m_IsCheckPressed = true;
				}
			}
			// An inactive target stays cached but reads as null, so Update hides the icon until
			// the target is active again.
			if (null != m_tmTarget && !m_tmTarget.gameObject.activeInHierarchy)
			{
				return null;
			}
			return m_tmTarget;
		}
	}
	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
		m_tmIcon = goIcon.transform;
	}
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			Update();
		}
		else
		{
			if (m_IsCheckPressed)
			{
				UICamera.ResetCheckPressed();
				m_IsCheckPressed = false;
			}
			m_tmTarget = null;
		}
		return true;
	}
	private void Update()
	{
		if (null == target)
		{
			goIcon.SetActive(false);
			return;
		}
		tmCache.position = target.position;
		m_tmIcon.localPosition = localPos;
		goIcon.SetActive(true);
	}
}
