/*
 * Shows a slide-in costume list for one character. Assigning charID hides the old cards and builds
 * a new set: one base card for the character and one card per costume row. play starts or reverses
 * the position and alpha tweens, and OnEndTweenAnimation hides the panel once the reverse
 * finishes. Show filters the cards for Practice mode, highlights the saved costume and closes
 * itself when there is nothing to pick. Clicks save the choice and reassign charID on the
 * character picker, so it reloads the model and voice.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIWaitRoomSelectCostume : GUIBase
{
	#region Variables
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;
	public TweenPosition tweenPosShow;
	public TweenAlpha tweenAlphaShow;
	public Transform tmAnchor;
	public UIPanel uiPanelCostume;
	public UISprite uiSpriteCostumeBg;

	int m_nSelectID = 0;
	GCryptValue<int> m_cvCharID = 0;
	List<SAUICardItem> m_listItem = new List<SAUICardItem>();
	#endregion

	#region Property
	public int charID
	{
		get
		{
			return m_cvCharID.value;
		}
		set
		{
			// Rebuilds only on a new character. Hiding resets the id to 0, so the next assignment
			// always rebuilds.
			if(m_cvCharID.value != value)
			{
				List<int> listCostume = GSingleton<SACSVManager>.Inst.costume.GetDataList(value);

				if (0 < m_listItem.Count)
				{
					for (int i = 0; i < m_listItem.Count; ++i)
					{
						m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
					}
					m_listItem.Clear();
				}
				
				m_cvCharID.value = value;

				// 의상이 없을 때를 대비해서 1개는 추가
				int nCount = (null != listCostume ? listCostume.Count : 0) + 1;
				for (int i = 0; i < nCount; ++i)
				{
					SAUICardItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItem>();
					if (0 == i)
					{
						// The base card is named "000" and costume cards use their id padded to
						// three digits, so the base card sorts first under name ordering.
						uiItem.name = "000";
						uiItem.type = SACSVArenaUnlock.E_TYPE.Character;
						uiItem.id = value;
						uiItem.callbackClick = OnClickCharItemCB;
					}
					else
					{
						int nCostumeID = listCostume[i - 1];
						uiItem.name = nCostumeID.ToString("000");
						uiItem.type = SACSVArenaUnlock.E_TYPE.Costume;
						uiItem.id = nCostumeID;
						uiItem.callbackClick = OnClickCostumeItemCB;
					}
					uiItem.visibleLevel = true;
					uiItem.tmCache.parent = uiGrid.transform;
					uiItem.tmCache.localPosition = Vector3.zero;
					uiItem.tmCache.localRotation = Quaternion.identity;
					uiItem.tmCache.localScale = Vector3.one;
					uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

					m_listItem.Add(uiItem);
				}
			}
		}
	}

	public int selectID
	{
		private get
		{
			return m_nSelectID;
		}
		set
		{
			int nData = value;
			// A saved costume of 0 means the base look, so the character's own id is used to
			// highlight the base card.
			if(0 == nData)
			{
				nData = charID;
			}

			for (int i = 0; i < m_listItem.Count; ++i)
			{
				if (m_listItem[i].id == nData)
				{
					m_listItem[i].selected = true;
					GUIManager.SetScrollViewPosRect(uiScrollView
						, m_listItem[i].tmCache
						, m_listItem[i].bounds
						, tweenPosShow.direction == AnimationOrTween.Direction.Forward ? 10000.0f : 10.0f);
				}
				else
				{
					m_listItem[i].selected = false;
				}
			}
		}
	}

	public bool play
	{
		set
		{
			// The grid is repositioned first. true tweens in only when hidden, then shows the
			// panel. false reverses the tweens only when shown, and the actual hide happens in
			// OnEndTweenAnimation.
			uiGrid.Reposition();
			
			if (value)
			{
				if (false == isShow)
				{
					tweenPosShow.PlayForward();
					tweenAlphaShow.PlayForward();
				}
				Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			}
			else if (isShow)
			{
				tweenPosShow.PlayReverse();
				tweenAlphaShow.PlayReverse();
			}
		}
	}
	#endregion

	#region Override Methods
	public override void Awake()
	{
		base.Awake();

		_FitPosition();
		SAUIFitManager fitMgr = GSingletonMono<SAUIFitManager>.Inst;
		fitMgr.callbackResize += _FitPosition;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// Unlike the character picker, the base result is ignored and the refresh always runs.
		base.Show(IsShow, ePopup, eType);

		if (IsShow)
		{
			// 연습모드
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			// Practice shows only owned cards at level 1. Example: the base card owned and no
			// costumes owned gives a count of 1, so the panel closes at once.
			if(SACSVMap.E_TYPE.Practice == csvMap.type.value)
			{
				int nCount = 0;
				for (int i = 0; i < m_listItem.Count; ++i)
				{
					if (m_listItem[i].hasItem)
					{
						m_listItem[i].visible = true;
						m_listItem[i].fixedLevel = 1;
						++nCount;
					}
					else
					{
						m_listItem[i].visible = false;
					}
				}

				// 의상이 1개 이하면 닫기
				if (1 >= nCount)
				{
					return Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				}
			}
			else
			{
				for (int i = 0; i < m_listItem.Count; ++i)
				{
					m_listItem[i].visible = true;
					m_listItem[i].fixedLevel = 0;
				}
			}

			uiGrid.Reposition();
			// Highlights the saved costume, or the base card when none is saved.
			selectID = GSingletonMono<SAUserManager>.Inst.GetSelectCostume(charID);
			for (int i = 0; i < m_listItem.Count; ++i)
			{
				m_listItem[i].UpdateInfo();
			}

			// 캐릭터밖에 없는 경우 의상 선택창에서 캐릭터 버튼 클릭 막기
			if (1 == m_listItem.Count)
			{
				return Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
			}
		}
		else
		{
			// Cleared so the next charID assignment rebuilds the cards.
			m_cvCharID.value = 0;
		}

		return true;
	}
	#endregion

	#region Private Methods
	void _FitPosition()
	{
		uiSpriteCostumeBg.pivot = UIWidget.Pivot.Top;

		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchor.localPosition = new Vector3(-640.0f, -4.0f, 0.0f);
			uiSpriteCostumeBg.height = 600;
			uiPanelCostume.clipOffset = new Vector2(6.0f, 5.0f);
			uiPanelCostume.baseClipRegion = new Vector4(69.0f, -185.0f, 310.0f, 560.0f);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			tmAnchor.localPosition = new Vector3(-720.0f, 0.0f, 0.0f);
			uiSpriteCostumeBg.height = 598;
			uiPanelCostume.clipOffset = new Vector2(0.0f, 0.0f);
			uiPanelCostume.baseClipRegion = new Vector4(0.0f, -179.0f, 164.0f, 562.0f);
			break;

		case SAUIFitManager.E_RATIO._4x3:
			tmAnchor.localPosition = new Vector3(-640.0f, 60.0f, 0.0f);
			uiSpriteCostumeBg.height = 760;
			uiPanelCostume.clipOffset = new Vector2(6.0f, -91.0f);
			uiPanelCostume.baseClipRegion = new Vector4(69.0f, -167.0f, 310.0f, 720.0f);
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			tmAnchor.localPosition = new Vector3(-750.0f, 0.0f, 0.0f);
			uiSpriteCostumeBg.height = 598;
			uiPanelCostume.clipOffset = new Vector2(0.0f, 0.0f);
			uiPanelCostume.baseClipRegion = new Vector4(0.0f, -179.0f, 164.0f, 562.0f);
			break;

		default:
			tmAnchor.localPosition = new Vector3(-640.0f, 0.0f, 0.0f);
			uiSpriteCostumeBg.height = 598;
			uiPanelCostume.clipOffset = new Vector2(0.0f, 0.0f);
			uiPanelCostume.baseClipRegion = new Vector4(0.0f, -179.0f, 164.0f, 562.0f);
			break;
		}
	}
	#endregion

	#region Event
	// 캐릭터 선택
	void OnClickCharItemCB(int id)
	{
		// Saving costume 0 clears the costume. Reassigning the picker's charID lets its setter
		// notice the costume change and reload the model.
		selectID = id;
		GSingletonMono<SAUserManager>.Inst.SetSelectCostume(id, 0);
		GSingletonMono<SAUserManager>.Inst.Save();

		// 캐릭터 선택창 변경
		GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>().charID = id;
	}

	// 의상 선택
	void OnClickCostumeItemCB(int id)
	{
		// Lock
		if (0 >= GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_COSTUME");
			return;
		}

		selectID = id;
		GSingletonMono<SAUserManager>.Inst.SetSelectCostume(charID, id);
		GSingletonMono<SAUserManager>.Inst.Save();

		// 캐릭터 선택창 변경
		GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>().charID = charID;

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
			false, null, true);
	}

	public void OnEndTweenAnimation()
	{
		// Only the end of the reverse tween hides the panel, completing a close requested through
		// play.
		if (tweenPosShow.direction == AnimationOrTween.Direction.Reverse)
		{
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}
	#endregion
}
