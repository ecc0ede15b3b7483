/*
 * Runs a reward box-opening screen. Callers queue reward entries with AddBoxItem. Show(true)
 * spawns a pooled 3D box scene and starts the OnPlay coroutine, and OnClickNext moves the sequence
 * on. OnPlay waits for a queued entry, plays the open animation, then dequeues entries one by one.
 * For each entry it shows a card, or first opens a select popup when the entry's selectIndex is
 * -1, and folds duplicate cards into earlier ones. Show(false) restores the music, lobby camera
 * and next GUI and returns pooled objects; if entries are still queued, the current card is parked
 * instead of released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIOpenBox : GUIBase
{
	/// <summary>
	/// One queued reward. id and amount are parallel candidate arrays, and selectIndex picks among
	/// them, or is -1 to make OnPlay ask the player through a popup.
	/// </summary>
	public struct S_Data
	{
		public GCryptValue<NetBase.E_ITEM> type;

		public GCryptValue<int>[] id;

		public GCryptValue<int>[] amount;

		public GCryptValue<int> selectIndex;
	}

	public Action callbackShowOff;

	public UIGrid uiGridGetItem;

	public UILabel uiLabelBoxAmount;

	public UITexture uiTextureBox;

	public GameObject goItem;

	public GameObject goItemAmount;

	public UISprite uiSpriteBG;

	/// <summary>
	/// Starts at Total and is set by the uiNext setter, so the next GUI can be reshown with its own
	/// popup type once the queue is empty.
	/// </summary>
	private GUIBase.E_POPUP_TYPE m_ePopupTypeNext = GUIBase.E_POPUP_TYPE.Total;

	private GUIBase m_uiNext;

	private UITweener[] m_uiTween;

	private Coroutine m_coroutine;

	private List<SAUIOpenBoxItem> m_listItem = new List<SAUIOpenBoxItem>();

	private Queue<S_Data> m_queueGetItem = new Queue<S_Data>();

	/// <summary>
	/// Set by OnClickNext while OnPlay runs, and by OnPlay itself after a select popup closes.
	/// OnPlay waits on it between steps and clears it once used.
	/// </summary>
	private bool m_IsNextItem;

	/// <summary>
	/// Scratch list filled only by AddBoxItem for Daily boxes and cleared at the end of every
	/// AddBoxItem call.
	/// </summary>
	private List<int> m_listHasItem = new List<int>();

	/// <summary>
	/// The card on display while more entries are queued. If Show(true) runs again before OnPlay
	/// moved it, it is deactivated first.
	/// </summary>
	private SAUIOpenBoxItem m_uiItemDeactive;

	private GameObject m_goBoxOpen;

	private SAObjectBoxUI m_objBoxUI;

	private Camera m_cameraBoxOpen;

	private string m_strRecentBGM = string.Empty;

	private SACSVBoxInfo.S_Data m_stCSV;

	public bool IsPreUpdate;

	public NetBase.E_BOX_TYPE type
	{
		get;
		set;
	}

	/// <summary>
	/// Reloads the CSV row, texture and box model only when the grade changes or no model is
	/// loaded. _LoadObjBoxUI does nothing until Show(true) has created the BoxOpen scene, which
	/// then loads the model itself.
	/// </summary>
	public int grade
	{
		set
		{
			if (m_stCSV.grade.value != value || null == m_objBoxUI)
			{
				m_stCSV = GSingleton<SACSVManager>.Inst.boxInfo.GetData(value);
				uiTextureBox.mainTexture = GResources.Load<Texture>(string.Format("UI/Textures/Box/{0}", m_stCSV.icon.value));
				_LoadObjBoxUI();
			}
		}
	}

	/// <summary>
	/// Hides the given GUI at once; Show(false) reshows it only after every queued entry has been
	/// consumed.
	/// </summary>
	public GUIBase uiNext
	{
		set
		{
			m_uiNext = value;
			if (null != m_uiNext)
			{
				m_ePopupTypeNext = m_uiNext.popupType;
				m_uiNext.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
		}
	}

	public bool unfinished => 0 < m_queueGetItem.Count;

	public override void Awake()
	{
		base.Awake();
		// Cached once; OnPlay rewinds and replays every one of these for each reward that needs no
		// selection.
		m_uiTween = GetComponentsInChildren<UITweener>();
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		if (IsShow)
		{
			m_IsNextItem = false;
			uiSpriteBG.gameObject.SetActive(value: true);
			m_strRecentBGM = GSingletonMono<GSoundManager>.Inst.bgm;
			GSingletonMono<GSoundManager>.Inst.PlayBGM("AUdio/bgm/bgm_box_reward", 0.2f);
			// visible is cleared while the GUI list is hidden and set back afterwards, so this
			// panel stays visible when the others are hidden.
			visible = false;
			GSingletonMono<GUIManager>.Inst.ShowList(false);
			visible = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = false;
			// The box scene must exist before _LoadObjBoxUI below, which parents the box model
			// inside it.
			if (null != (m_goBoxOpen = GSingletonMono<SAPlayManager>.Inst.pool.Add("Common/Prefabs/BoxOpen/BoxOpen", true, null)))
			{
				m_cameraBoxOpen = m_goBoxOpen.GetComponentInChildren<Camera>();
			}
			_LoadObjBoxUI();
			// A card left over from a run stopped mid-way is merged or parked before the new run
			// adds cards.
			if (null != m_uiItemDeactive)
			{
				_DeactiveCard(m_uiItemDeactive);
				m_uiItemDeactive = null;
			}
			m_coroutine = StartCoroutine(OnPlay());
		}
		else
		{
			// Restores the track recorded by Show(true).
			GSingletonMono<GSoundManager>.Inst.PlayBGM(m_strRecentBGM, 0.2f);
			GSingletonMono<GUIManager>.Inst.ShowList(true);
			_ReleaseBoxUI();
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			if (null != m_goBoxOpen)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goBoxOpen, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_goBoxOpen = null;
			}
			GSingletonMono<SAUIManager>.Inst.Show<SAUIOpenBox>(this, false, ePopup, true);
			// Stopping the coroutine keeps any unconsumed entries in the queue for the next
			// Show(true).
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
				m_coroutine = null;
			}
			if (m_queueGetItem.Count == 0)
			{
				_ReleaseItem();
				if (null != m_uiNext)
				{
					m_uiNext.Show(true, m_ePopupTypeNext, E_SHOW_TYPE.Hide);
					m_uiNext = null;
				}
			}
			else if (!m_IsNextItem && 0 < m_listItem.Count)
			{
				// The run stopped while a card still waited for a press: the last card is merged
				// into an earlier duplicate or parked hidden under the grid, as _DeactiveCard
				// does.
				SAUIOpenBoxItem uiItem = m_listItem[m_listItem.Count - 1];
				if (!_IsSameItem(uiItem))
				{
					uiItem.tmCache.parent = uiGridGetItem.transform;
					uiItem.tmCache.localPosition = Vector3.zero;
					uiItem.tmCache.localRotation = Quaternion.identity;
					uiItem.tmCache.localScale = Vector3.one;
					uiItem.visible = false;
				}
			}
			// The panel is hidden before the callback runs.
			if (callbackShowOff != null)
			{
				visible = false;
				callbackShowOff();
			}
		}
		return true;
	}

	/// <summary>
	/// While OnPlay runs, a press only raises the step flag. OnPlay clears m_coroutine after its
	/// final one-second wait, and from then on a press plays the reward sound and closes the
	/// screen.
	/// </summary>
	public void OnClickNext()
	{
		if (m_coroutine != null)
		{
			m_IsNextItem = true;
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_GET_REWARD), false, null, true, 0f, false, 1f, 100f, 1f);
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	public bool AddBoxItem(NetBase.E_ITEM type, int id, int amount)
	{
		// A single reward becomes one-element arrays with selectIndex 0, so OnPlay takes index 0
		// without a popup.
		return AddBoxItem(type, new int[1]
		{
			id
		}, new int[1]
		{
			amount
		}, 0);
	}

	/// <summary>
	/// Drops queued entries and releases cards; a running coroutine is not stopped here.
	/// </summary>
	public void Reset()
	{
		m_queueGetItem.Clear();
		_ReleaseItem();
		m_uiItemDeactive = null;
		IsPreUpdate = false;
	}

	public void AddBoxFinalizer()
	{
		// Closes at once only when nothing was queued.
		if (m_queueGetItem.Count == 0)
		{
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	public bool AddBoxItem(NetBase.E_ITEM type, int[] id, int[] amount, int selectIndex)
	{
		// Gold and Cash are rejected (false) only when the amount array is empty or its first
		// value is not positive; id is not checked.
		if (type == NetBase.E_ITEM.Gold || type == NetBase.E_ITEM.Cash)
		{
			if (0 >= amount.Length || 0 >= amount[0])
			{
				return false;
			}
		}
		else
		{
			switch (this.type)
			{
			case NetBase.E_BOX_TYPE.Normal:
				// Normal boxes reject a null or empty array, or a zero first id or first amount.
				if (id == null || 0 >= id.Length || id[0] == 0 || amount == null || 0 >= amount.Length || amount[0] == 0)
				{
					return false;
				}
				break;
			case NetBase.E_BOX_TYPE.Daily:
				// Daily boxes with selectIndex of zero or less gather every character or weapon id
				// the user holds pieces of. selectIndex becomes -1 so OnPlay opens the daily
				// select popup.
				if (0 >= selectIndex)
				{
					switch (type)
					{
					case NetBase.E_ITEM.Char:
					{
						foreach (KeyValuePair<int, SACSVCharacter.S_Data> hash in GSingleton<SACSVManager>.Inst.character.hashList)
						{
							if (0 < GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(hash.Key))
							{
								m_listHasItem.Add(hash.Key);
							}
						}
						break;
					}
					case NetBase.E_ITEM.Weapon:
					{
						foreach (KeyValuePair<int, SACSVWeapon.S_Data> hash2 in GSingleton<SACSVManager>.Inst.weapon.hashList)
						{
							if (0 < GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(hash2.Key))
							{
								m_listHasItem.Add(hash2.Key);
							}
						}
						break;
					}
					}
					selectIndex = -1;
				}
				break;
			}
		}
		S_Data item = new S_Data();
		item.type.value = type;
		// Builds the candidate list from the non-zero given ids, then the owned ids not already
		// among them, and gives each candidate amount[0]. Example: id {5,0,9} with owned {3,5}
		// removes 5, so num is 2 and num2 is 3; ids become {5,9,3} and all three amounts are
		// amount[0].
		if (0 < m_listHasItem.Count)
		{
			int num = 0;
			for (int i = 0; i < id.Length; i++)
			{
				if (id[i] != 0)
				{
					m_listHasItem.Remove(id[i]);
					num++;
				}
			}
			int num2 = num + m_listHasItem.Count;
			item.id = new GCryptValue<int>[num2];
			item.amount = new GCryptValue<int>[num2];
			int num3 = 0;
			for (int j = 0; j < id.Length; j++)
			{
				if (id[j] != 0)
				{
					item.id[num3].value = id[j];
					num3++;
				}
			}
			int k = 0;
			for (int count = m_listHasItem.Count; k < count; k++)
			{
				item.id[num3 + k].value = m_listHasItem[k];
			}
			for (int l = 0; l < item.amount.Length; l++)
			{
				item.amount[l].value = amount[0];
			}
		}
		else
		{
			// Without owned ids, both arrays are copied as given, and their lengths may differ.
			item.id = new GCryptValue<int>[id.Length];
			for (int m = 0; m < id.Length; m++)
			{
				item.id[m].value = id[m];
			}
			item.amount = new GCryptValue<int>[amount.Length];
			for (int n = 0; n < amount.Length; n++)
			{
				item.amount[n].value = amount[n];
			}
		}
		item.selectIndex.value = selectIndex;
		m_queueGetItem.Enqueue(item);
		// Cleared so the next call starts empty.
		m_listHasItem.Clear();
		return true;
	}

	private void _SetListActive(bool value)
	{
		int i = 0;
		for (int count = m_listItem.Count; i < count; i++)
		{
			m_listItem[i].gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Merges the card into an earlier duplicate or parks it hidden under the grid. Clearing
	/// m_IsNextItem makes the next step wait for a fresh press.
	/// </summary>
	private void _DeactiveCard(SAUIOpenBoxItem uiItem)
	{
		if (!_IsSameItem(uiItem))
		{
			uiItem.tmCache.parent = uiGridGetItem.transform;
			uiItem.tmCache.localPosition = Vector3.zero;
			uiItem.tmCache.localRotation = Quaternion.identity;
			uiItem.tmCache.localScale = Vector3.one;
			uiItem.visible = false;
		}
		m_IsNextItem = false;
	}

	private IEnumerator OnPlay()
	{
		yield return new WaitForEndOfFrame();
		uiSpriteBG.gameObject.SetActive(value: false);
		if (null != m_objBoxUI)
		{
			m_objBoxUI.gameObject.SetActive(value: true);
		}
		goItemAmount.SetActive(value: false);
		float fLatency = 0f;
		// Idles until at least one entry is queued, then readies the box and waits for the first
		// press.
		while (m_queueGetItem.Count == 0)
		{
			yield return null;
		}
		if (null != m_objBoxUI)
		{
			m_objBoxUI.action = SAObjectBoxUI.E_ACTION.SpawnReady;
		}
		while (!m_IsNextItem)
		{
			yield return null;
		}
		m_IsNextItem = false;
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_OPEN), false, null, true, 0f, false, 1f, 100f, 1f);
		m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Open;
		// Lets the open animation play before the panel itself is shown.
		yield return new WaitForSeconds(0.533f);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIOpenBox>(this, true, popupType, true);
		while (0 < m_queueGetItem.Count)
		{
			S_Data data = m_queueGetItem.Peek();
			bool IsDelay = false;
			// The counter shows the queued count and pauses 0.5 s only the first time it appears.
			// It then shows the count without the current entry; with 3 queued it shows 3, then 2.
			if (!goItemAmount.activeSelf)
			{
				IsDelay = true;
			}
			goItemAmount.SetActive(value: true);
			uiLabelBoxAmount.text = m_queueGetItem.Count.ToString();
			if (IsDelay)
			{
				yield return new WaitForSeconds(0.5f);
			}
			uiLabelBoxAmount.text = (m_queueGetItem.Count - 1).ToString();
			// Each card comes from the GUI pool and sits under goItem until it is parked under the
			// grid.
			SAUIOpenBoxItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>(E_SHOW_TYPE.Default);
			int nSelectIndex = data.selectIndex.value;
			bool IsSelected = false;
			uiItem.type = data.type.value;
			uiItem.selected = false;
			uiItem.tmCache.parent = goItem.transform;
			uiItem.tmCache.localPosition = Vector3.zero;
			uiItem.tmCache.localRotation = Quaternion.identity;
			uiItem.tmCache.localScale = Vector3.one;
			uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
			m_listItem.Add(uiItem);
			// For a selection, the card and counter are hidden and the matching popup is shown;
			// the grid is repositioned on two frames. The loop waits until the popup closes, reads
			// its selectIndex, then sets the step flag so no extra press is needed.
			if (nSelectIndex == -1)
			{
				uiItem.visible = false;
				goItemAmount.SetActive(value: false);
				switch (type)
				{
				case NetBase.E_BOX_TYPE.Normal:
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
					yield return new WaitForEndOfFrame();
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().data = data;
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().uiGrid.Reposition();
					yield return new WaitForEndOfFrame();
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().uiGrid.Reposition();
					while (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().isShow)
					{
						yield return null;
					}
					nSelectIndex = GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().selectIndex;
					break;
				case NetBase.E_BOX_TYPE.Daily:
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
					yield return new WaitForEndOfFrame();
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().data = data;
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().uiGrid.Reposition();
					yield return new WaitForEndOfFrame();
					GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().uiGrid.Reposition();
					while (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().isShow)
					{
						yield return null;
					}
					nSelectIndex = GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().selectIndex;
					break;
				}
				m_IsNextItem = true;
				fLatency = 0f;
			}
			else
			{
				// Direct rewards play the tweens and fly sound. The 0.75 s latency delays the next
				// step, but a press made meanwhile is still honoured afterwards.
				goItemAmount.SetActive(value: true);
				for (int j = 0; j < m_uiTween.Length; j++)
				{
					m_uiTween[j].ResetToBeginning();
					m_uiTween[j].PlayForward();
				}
				// In a Daily box the entry's selectIndex (Recv) is taken as the item id itself, not as an
				// index into data.id.
				if (type == NetBase.E_BOX_TYPE.Daily)
				{
					IsSelected = true;
				}
				string file = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_REWARD_FLY);
				GSingletonMono<GSoundManager>.Inst.Add(file, false, null, true, 0f, false, 1f, 100f, 1f);
				fLatency = 0.75f;
			}
			// Dequeued only after any selection, so unfinished stays true while a popup is open.
			m_queueGetItem.Dequeue();
			// In a Daily box the chosen index is the item id itself and the amount is amount[0].
			// Otherwise the index picks from the parallel arrays.
			if (IsSelected)
			{
				uiItem.id = nSelectIndex;
				uiItem.amount = data.amount[0].value;
			}
			else
			{
				uiItem.id = data.id[nSelectIndex].value;
				uiItem.amount = data.amount[nSelectIndex].value;
			}
			// With IsPreUpdate set, the reward is only displayed and not applied to user data.
			if (!IsPreUpdate)
			{
				GSingletonMono<SAUserManager>.Inst.UpdateGetItem(data.type.value, uiItem.id, uiItem.amount);
			}
			// Recorded so an interrupted run can still park this card.
			if (1 <= m_queueGetItem.Count)
			{
				m_uiItemDeactive = uiItem;
			}
			yield return new WaitForSeconds(fLatency);
			while (!m_IsNextItem)
			{
				yield return null;
			}
			_DeactiveCard(uiItem);
			m_uiItemDeactive = null;
		}
		// After the last entry, the item notice counts refresh, all cards are shown and laid out
		// on the grid, and each one plays. The one-second wait must end before OnClickNext can
		// close the screen.
		GSingletonMono<SAItemCountManager>.Inst.updateFlags = SAItemCountManager.E_FLAG.Total;
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);
		_SetListActive(value: true);
		goItemAmount.SetActive(value: false);
		uiGridGetItem.Reposition();
		int i = 0;
		for (int count = m_listItem.Count; i < count; i++)
		{
			m_listItem[i].Play();
		}
		yield return new WaitForSeconds(1f);
		m_coroutine = null;
	}

	/// <summary>
	/// Expects uiItem to be the last card. It checks the earlier cards for one with the same type
	/// and id, adds the amount to it, hides uiItem and removes the last list entry. Example: [gold
	/// 100, gold 50] becomes [gold 150].
	/// </summary>
	private bool _IsSameItem(SAUIOpenBoxItem uiItem)
	{
		int i = 0;
		for (int num = m_listItem.Count - 1; i < num; i++)
		{
			if (m_listItem[i].type == uiItem.type && m_listItem[i].id == uiItem.id)
			{
				m_listItem[i].amount += uiItem.amount;
				uiItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				m_listItem.RemoveAt(m_listItem.Count - 1);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True while any cached tween component is still enabled.
	/// </summary>
	private bool _IsPlayTween()
	{
		for (int i = 0; i < m_uiTween.Length; i++)
		{
			if (m_uiTween[i].enabled)
			{
				return true;
			}
		}
		return false;
	}

	private void _ReleaseBoxUI()
	{
		if (null != m_objBoxUI)
		{
			// The box model goes back to the pool under the play manager's transform.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objBoxUI = null;
		}
	}

	/// <summary>
	/// Hides every card and empties the list.
	/// </summary>
	private void _ReleaseItem()
	{
		if (0 < m_listItem.Count)
		{
			int i = 0;
			for (int count = m_listItem.Count; i < count; i++)
			{
				m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
			m_listItem.Clear();
		}
	}

	/// <summary>
	/// Does nothing until the box scene exists. Otherwise it replaces the model with the CSV row's
	/// prefab, parents it to "[Pos]/box/1", resets its state and slot, and enables its animator.
	/// </summary>
	private void _LoadObjBoxUI()
	{
		if (!(null == m_goBoxOpen))
		{
			_ReleaseBoxUI();
			m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(m_stCSV.prefab.value, false, null);
			if (null != m_objBoxUI)
			{
				m_objBoxUI.parent = m_goBoxOpen.transform.Find("[Pos]/box/1");
				m_objBoxUI.state = SAObjectBoxUI.E_STATE.Total;
				m_objBoxUI.slot = -1;
				m_objBoxUI.animator.enabled = true;
			}
		}
	}
}
