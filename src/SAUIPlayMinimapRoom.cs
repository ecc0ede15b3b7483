/*
 * Draws the Blackout map's room-and-door overlay on the minimap, plus markers for the local
 * player, other players and items. Awake maps named child sprites onto a 3-by-2 grid of rooms,
 * each with four door slots. Show(true) calls UpdateInfo, which copies the map's current door
 * state and hooks the map's door callbacks; from then on those callbacks keep the overlay in step.
 * Update runs each frame to move markers and to detect when the player changes room. m_nLeftTime
 * is shared: both notice callbacks write the whole seconds left into it, and Update reads it to
 * choose a room-change message.
 */
using System;
using UnityEngine;

public class SAUIPlayMinimapRoom : GUIBase
{
	public Transform tmRoomList;
	public Transform tmDoorList;
	public Color colorNotice;
	public Color colorClose;

	public UISprite uiSpriteChar;
	public GameObject goOther;
	public UISprite[] uiSpriteOther;
	public GameObject goItem;
	public Transform tmPivot;

	UISprite[] m_uiSpriteItem;

	/// <summary>
	/// Slot 1 holds this room's "r" door and slot 0 the "r" door of the room at nX-1; slot 3 holds
	/// its "b" door and slot 2 the "b" door of the room at nY-1, so a shared door is one sprite
	/// seen from both rooms.
	/// </summary>
	public class S_RoomObject
	{
		public UISprite uiSpriteRoom;
		public UISprite[] uiSpriteDoor = new UISprite[4];
	}
	/// <summary>
	/// Indexed nX + nY*3, so six slots cover nX 0..2 and nY 0..1; for example, room "2_1" lands at
	/// 5.
	/// </summary>
	S_RoomObject[] m_roomObject = new S_RoomObject[6];

	/// <summary>
	/// Accumulates frame time so OnClosDoorNoticeCB blinks at most once per 0.1 s.
	/// </summary>
	float m_fTime;
	/// <summary>
	/// Whole seconds left in the latest countdown from either notice callback; a value above zero
	/// tells Update that a countdown is running.
	/// </summary>
	int	  m_nLeftTime;

	GCryptValue<float> m_cvShowCharTime;
	public float showCharTime { get { return m_cvShowCharTime.value; } set { m_cvShowCharTime.value = value; } }

	GCryptValue<bool> m_cvShowItem;
	public bool showItem { get { return m_cvShowItem.value; } set { m_cvShowItem.value = value; } }

	GCryptValue<int> m_cvRoomIndex;
	public int roomIndex { get { return m_cvRoomIndex.value; } set { m_cvRoomIndex.value = value; } }

	/// <summary>
	/// False when the map or the followed player is missing; otherwise the map, cast to
	/// SAMapBlackout, decides by the target's position.
	/// </summary>
	public bool inRoom { get { return (null != GSingletonMono<SAPlayManager>.Inst.map && null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget) ? (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).IsInCloseRoom(GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.tmCache.position) : false; } }

	public override void Awake()
	{
		base.Awake();

		_FitPosition();
		SAUIFitManager.Inst.callbackResize += _FitPosition;

		// Room children are named "x_y" and each creates its room entry, so this loop must run
		// before the door loop, which writes into those entries.
		for(int i = 0; i < tmRoomList.childCount; i++)
		{
			Transform tm = tmRoomList.GetChild(i);
			string[] tok = tm.name.Split('_');
			int nX = GValueParse.IntParse(tok[0]);
			int nY = GValueParse.IntParse(tok[1]);

			m_roomObject[nX + (nY * 3)] = new  S_RoomObject();
			m_roomObject[nX + (nY * 3)].uiSpriteRoom = tm.GetComponent<UISprite>();
		}

		// Door children are named "x_y_r" or "x_y_b", and other suffixes are ignored; the room
		// "x_y" must already exist in m_roomObject.
		for (int i = 0; i < tmDoorList.childCount; i++)
		{
			Transform tm = tmDoorList.GetChild(i);
			string[] tok = tm.name.Split('_');
			int nX = GValueParse.IntParse(tok[0]);
			int nY = GValueParse.IntParse(tok[1]);

			switch (tok[2])
			{
				case "r":
					m_roomObject[nX + (nY * 3)].uiSpriteDoor[1] = tm.GetComponent<UISprite>();
					// Only columns 0 and 1 have a room to their right; for example, "1_0_r" also
					// becomes slot 0 of room 2.
					if (3 > nX + 1)
						m_roomObject[nX + 1 + (nY * 3)].uiSpriteDoor[0] = tm.GetComponent<UISprite>();
					break;
				case "b":
					m_roomObject[nX + (nY * 3)].uiSpriteDoor[3] = tm.GetComponent<UISprite>();
					// Only row 0 has a row after it; for example, "0_0_b" also becomes slot 2 of
					// room 3.
					if (2 > nY + 1)
						m_roomObject[nX + ((nY + 1) * 3)].uiSpriteDoor[2] = tm.GetComponent<UISprite>();
					break;
			}
		}

		Transform tmItem = goItem.transform;
		// One marker per child of goItem, which caps how many items Update can show.
		m_uiSpriteItem = new UISprite[tmItem.childCount];
		for (int i = 0; i < m_uiSpriteItem.Length; i++) m_uiSpriteItem[i] = tmItem.GetChild(i).GetComponent<UISprite>();
	}

	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType)) return false;

		if (IsShow)
			UpdateInfo();
		else {
			// Hiding clears both reveal settings and the stored room.
			showItem = false;
			showCharTime = 0f;
			roomIndex = -1;
		}

		return true;
	}

	void Update()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget) return;

		// Item markers show while showItem is set or while showCharTime is still counting down.
		bool isShow = (showItem) || (0f < showCharTime);
		if(goItem.activeSelf != isShow)
		{
			goItem.SetActive(isShow);
			// A newly shown item layer starts with every marker off, and the loops below turn on
			// only the ones filled this frame.
			if (isShow) { 
				for (int i = 0; i < m_uiSpriteItem.Length; i++) m_uiSpriteItem[i].gameObject.SetActive(false);
			}
		}

		// Can end slightly below zero, which every check treats as expired.
		if(0f < showCharTime) showCharTime -= GDateTime.deltaTime;

		uiSpriteChar.cachedTransform.localPosition = SAUIPlayMinimap.GetPos(GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.tmCache.position);

		// i2 counts every live player other than myPlayer, even those whose marker is hidden;
		// players beyond uiSpriteOther.Length get no marker.
		int i2 = 0;
		var it = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
		while(it.MoveNext())
		{
			if (null == it.Current.Value) continue;
			if (it.Current.Value == GSingletonMono<SAPlayManager>.Inst.myPlayer) continue;
			if ((false == it.Current.Value.gameObject.activeSelf) || (0 >= it.Current.Value.hp)) continue;

			// Other players are revealed during the showCharTime window, or at any time if they
			// carry the Ward buff.
			if ((0f < showCharTime) || it.Current.Value.buff.Has(SACSVBuff.E_TYPE.Ward))
			{
				uiSpriteOther[i2].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(it.Current.Value.tmCache.position);
				uiSpriteOther[i2].gameObject.SetActive(true);
			}
			else
			{
				uiSpriteOther[i2].gameObject.SetActive(false);
			}

			i2++;
			if (uiSpriteOther.Length <= i2) break;
		}

		// Turns off slots left over from players who left or died.
		for (int i = i2; i < uiSpriteOther.Length; i++) uiSpriteOther[i].gameObject.SetActive(false);

		if (goItem.activeSelf)
		{
			// Weapon items fill slots first and item boxes get only what is left, since both loops
			// share i2.
			i2 = 0;
			var it2 = GSingletonMono<SAPlayManager>.Inst.weaponItem.hashData.GetEnumerator();
			while(it2.MoveNext())
			{
				m_uiSpriteItem[i2].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(it2.Current.Value.tmCache.position);
				m_uiSpriteItem[i2].gameObject.SetActive(true);

				i2++;
				if (m_uiSpriteItem.Length <= i2) break;
			}

			var it3 = GSingletonMono<SAPlayManager>.Inst.map.hashItemBox.GetEnumerator();
			while(it3.MoveNext())
			{
				if (m_uiSpriteItem.Length <= i2) break;
				// Empty boxes (itemID 0) are skipped, and only boxes whose item has weaponChange
				// set get a marker.
				if (0 == it3.Current.Value.itemID) continue;

				var itemBox = it3.Current;
				var data = itemBox.Value.objItem.csv;

				if(data.weaponChange.value)
				{
					m_uiSpriteItem[i2].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(it3.Current.Value.objItem.tmCache.position);
					m_uiSpriteItem[i2].gameObject.SetActive(true);

					i2++;
					if (m_uiSpriteItem.Length <= i2) break;
				}
			}

			for (int i = i2; i < m_uiSpriteItem.Length; i++) m_uiSpriteItem[i].gameObject.SetActive(false);
		}
		

		var data2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
		// Room tracking runs only on Blackout maps, where map can be cast to SAMapBlackout.
		if (SACSVMap.E_TYPE.Blackout == data2.type.value)
		{
			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				int nRoom = (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomIndex(GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
				if (roomIndex != nRoom)
				{
					// The room is logged one-based; for example, index 2 is logged as 3.
					SAActon.Log(SAActon.E_TYPE.MoveRoom, nRoom + 1, 1);

					roomIndex = nRoom;

					// During a countdown the message plays only when the player stands in a closed
					// room; with no countdown, PlayObjectMessage(false) plays instead.
					if (0 < m_nLeftTime)
					{
						if (inRoom && (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).closeRoom)
							GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(true);
					}
					else
						GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(false);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the overlay from the map's state, then takes over its four callbacks; assignment
	/// replaces any handlers set earlier. Assumes blackout.room has no more rooms than
	/// m_roomObject.
	/// </summary>
	public void UpdateInfo()
	{
		var blackout = (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout);

		// This room keeps no closed tint even when all its doors are shut.
		int nLastRoomIndex = blackout.GetAllCloseLastRoomIndex();

		for (int i = 0; i < blackout.room.Length; i++)
		{
			if (blackout.room[i].allCloseDoor && nLastRoomIndex != i)
			{
				m_roomObject[i].uiSpriteRoom.color = colorClose;
				m_roomObject[i].uiSpriteRoom.gameObject.SetActive(true);
			}
			else
				m_roomObject[i].uiSpriteRoom.gameObject.SetActive(false);

			for (int j = 0; j < blackout.room[i].door.Length; j++)
			{
				// Null entries are doors the room lacks, so their sprites are never touched.
				if (null == blackout.room[i].door[j]) continue;

				if (blackout.room[i].door[j].isOpen) {
					m_roomObject[i].uiSpriteDoor[j].gameObject.SetActive(false);
				}
				else {
					m_roomObject[i].uiSpriteDoor[j].color = colorClose;
					m_roomObject[i].uiSpriteDoor[j].gameObject.SetActive(true);
				}
			}
		}

		blackout.callbackCloseDoor = OnCloseDoorCB;
		blackout.callbackCloseDoorNotice = OnClosDoorNoticeCB;
		blackout.callbackOpenDoor = OnOpenDoorCB;
		blackout.callbackDamageDebuffNotice = OnDamageDebuffNoticeCB;

		for (int i = 0; i < uiSpriteOther.Length; i++) uiSpriteOther[i].gameObject.SetActive(false);
		goItem.SetActive(false);

		// -1 matches no room, so the next Update logs the current room.
		roomIndex = -1;
	}

	/// <summary>
	/// Moves the pivot for the current aspect ratio. Awake calls it and registers it to rerun on
	/// each resize, and unlisted ratios use the origin.
	/// </summary>
	void _FitPosition()
	{
		switch (SAUIFitManager.ratio) 
		{
			case SAUIFitManager.E_RATIO._IPhoneX: tmPivot.localPosition = new Vector3(-135, -17, 0); break;
			case SAUIFitManager.E_RATIO._16x10: tmPivot.localPosition = new Vector3(0, 27, 0); break;
			case SAUIFitManager.E_RATIO._18x9: tmPivot.localPosition = new Vector3(-75, -15, 0); break;
			case SAUIFitManager.E_RATIO._4x3: tmPivot.localPosition = new Vector3(5, 108, 0); break;
			default: tmPivot.localPosition = Vector3.zero; break;
		}
	}

	/// <summary>
	/// An open door means the room is no longer fully closed, so the door and the room tint are
	/// both hidden.
	/// </summary>
	void OnOpenDoorCB(int roomIndex, int doorIndex) 
	{ 
		m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(false);
		m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(false);
	}

	/// <summary>
	/// A closed door is always drawn, but the room tint is drawn only when allCloseDoor is set.
	/// </summary>
	void OnCloseDoorCB(int roomIndex, int doorIndex, bool allCloseDoor) 
	{
		m_roomObject[roomIndex].uiSpriteDoor[doorIndex].color = colorClose;
		m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(true);

		if (allCloseDoor) {
			m_roomObject[roomIndex].uiSpriteRoom.color = colorClose;
			m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(true);
		}
		else
			m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called during a door-closing countdown: it toggles the door sprite and, if roomClose is set,
	/// the room sprite in the notice color about every 0.1 s, and it raises warnings once per
	/// second. Out-of-range indices skip only the blink.
	/// </summary>
	void OnClosDoorNoticeCB(int roomIndex, int doorIndex, bool roomClose, int leftTimestamp) 
	{
		m_fTime += GDateTime.deltaTime;
		if (0.1f <= m_fTime)
		{
			if(0 <= roomIndex && m_roomObject.Length > roomIndex)
			{
				if(0 <= doorIndex && m_roomObject[roomIndex].uiSpriteDoor.Length > doorIndex)
				{
					m_roomObject[roomIndex].uiSpriteDoor[doorIndex].color = colorNotice;
					m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(!m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.activeSelf);
				}

				if(roomClose)
				{
					m_roomObject[roomIndex].uiSpriteRoom.color = colorNotice;
					m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(!m_roomObject[roomIndex].uiSpriteRoom.gameObject.activeSelf);
				}
			}

			m_fTime = 0f;
		}

		// Milliseconds are truncated, e.g. 9500 gives 9, so the block below runs once per second.
		int nNow = leftTimestamp / 1000;
		if(m_nLeftTime != nNow)
		{
			var blackout = (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout);
			// At 0 no warning is raised, but m_nLeftTime still becomes 0, so Update takes its
			// no-countdown branch.
			if (0 < nNow)
			{
				bool isCloseRoom = false;
				if (roomClose)
				{
					// Sound and message play only if the followed player is inside; at exactly 9
					// seconds the message gets true.
					isCloseRoom = inRoom;
					if (isCloseRoom)
					{
						GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.INGAME_WARNING));
						if (nNow == 9)
							GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(true);
						else
							GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().PlayObjectMessage();
					}
				}

				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().CloseDoor(nNow, isCloseRoom);
				blackout.playSelectObjCloseRoomFX = isCloseRoom;
			}

			m_nLeftTime = nNow;
		}
	}

	/// <summary>
	/// Sends DamageDebuff the seconds left whenever the whole second changes, sharing m_nLeftTime
	/// with the door countdown.
	/// </summary>
	void OnDamageDebuffNoticeCB(int leftTimestamp)
	{
		int nNow = leftTimestamp / 1000;
		if (m_nLeftTime != nNow)
		{
			if (0 < nNow)
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().DamageDebuff(nNow);

			m_nLeftTime = nNow;
		}
	}
}
