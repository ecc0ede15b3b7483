/*
 * Shows a package detail popup: which reward kinds a package box gives, each with a min~max
 * amount, plus a spawned box model. Setting data opens the popup first, which zeroes m_nItemCount.
 * Each amount setter then hides its row, or shows and counts it, and the count sizes the
 * background before the grid is repositioned. The box model is taken from the play manager's pool
 * and returned to it by _Release before the next one is spawned.
 */
using UnityEngine;

public class SAUIPackageInfo : GUIBase
{
	public UILabel[] uiLabelAmount;
	public GameObject[] goAmount;
	public UIGrid uiGrid;
	public Transform tmBoxPos;
	public UISprite uiSpriteBg;
	public UISprite uiSpriteIn;

	private int m_nItemCount;
	private SAObjectBoxUI m_objBoxUI;

	public MinMax charAmount
	{
		set
		{
			// A min of -1 marks a hidden row; any other value shows the row as min~max and adds
			// one to m_nItemCount.
			if (value.min == -1)
			{
				goAmount[0].gameObject.SetActive(false);
			}
			else
			{
				m_nItemCount++;
				goAmount[0].gameObject.SetActive(true);
				uiLabelAmount[0].text = string.Format("{0}~{1}", value.min, value.max);
			}
		}
	}

	public MinMax weaponAmount
	{
		set
		{
			if (value.min == -1)
			{
				goAmount[1].gameObject.SetActive(false);
			}
			else
			{
				m_nItemCount++;
				goAmount[1].gameObject.SetActive(true);
				uiLabelAmount[1].text = string.Format("{0}~{1}", value.min, value.max);
			}
		}
	}

	public MinMax costumeAmount
	{
		set
		{
			if (value.min == -1)
			{
				goAmount[2].gameObject.SetActive(false);
			}
			else
			{
				m_nItemCount++;
				goAmount[2].gameObject.SetActive(true);
				uiLabelAmount[2].text = string.Format("{0}~{1}", value.min, value.max);
			}
		}
	}

	public SACSVShopPackage.S_Data data
	{
		set
		{
			Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
			SACSVBoxReward.S_Data reward = GSingleton<SACSVManager>.Inst.boxReward.GetData(value.boxArena.value, value.boxGrade.value);
			SACSVBoxInfo.S_Data boxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(value.boxGrade.value);
			// A show flag other than 1 passes -1 as min, so that row is hidden; max is read either
			// way.
			charAmount = MinMax.Set(value.showChar.value != 1 ? -1 : reward.characterMin.value, reward.characterMax.value);
			weaponAmount = MinMax.Set(value.showWeapon.value != 1 ? -1 : reward.weaponMin.value, reward.weaponMax.value);
			costumeAmount = MinMax.Set(value.showCostume.value != 1 ? -1 : reward.costumeMin.value, reward.costumeMax.value);
			// Each shown row takes 50 units, and the background has 40 more. Example: two rows
			// shown give heights of 100 and 140.
			uiSpriteIn.height = m_nItemCount * 50;
			uiSpriteBg.height = 40 + m_nItemCount * 50;
			uiGrid.Reposition();
			_Release();
			m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(boxInfo.prefab.value, true, null);
			if (null != m_objBoxUI)
			{
				m_objBoxUI.slot = -1;
				m_objBoxUI.parent = tmBoxPos;
				m_objBoxUI.animator.enabled = true;
				m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
				m_objBoxUI.gameObject.SetActive(true);
				GLayer.SetLayer(m_objBoxUI.gameObject, SAObject.layerMask[17]);
			}
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIPackageInfo>(this, IsShow, ePopup, true);
		if (IsShow)
		{
			// m_nItemCount restarts at zero on each successful show; the data setter relies on
			// this, since it calls Show before the amount setters.
			m_nItemCount = 0;
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true, 0f, false, 1f, 100f, 1f);
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null, true, 0f, false, 1f, 100f, 1f);
		}
		return true;
	}

	private void _Release()
	{
		if (null != m_objBoxUI)
		{
			// The box goes back to the pool under the play manager's cache transform and the
			// reference is cleared, so a second call does nothing.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objBoxUI = null;
		}
	}

	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	public struct MinMax
	{
		public int min;
		public int max;

		private MinMax(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Values are built through Set because the constructor is private.
		/// </summary>
		public static MinMax Set(int min, int max)
		{
			return new MinMax(min, max);
		}
	}
}
