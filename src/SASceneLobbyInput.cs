/*
 * Handles lobby touches on the 3D scene. A press records whether it began on an NGUI widget and,
 * if not, stops the costume preview; clicks and drags then act on the world only when the press
 * was off the UI. A click can select a box slot, toggle the shortcut menu over the character or
 * fold the chat, and otherwise hides the shortcut menu. A drag spins the lobby's rotate target.
 */
using UnityEngine;

public class SASceneLobbyInput : GInput
{
	public SASceneLobby sceneLobby;

	/// <summary>
	/// Set on each press and cleared on release; while true, clicks and drags skip world handling.
	/// </summary>
	bool m_IsNGUIEvent;

	public SASceneLobbyInput()
	{
	}

	public override void OnPress(int inputID, Vector3 pos)
	{
		base.OnPress(inputID, pos);

		if(false == (m_IsNGUIEvent = GInputManager.IsCheckNGUIEvent()))
			GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelectCostume>().play = false;
	}

	public override void OnUnPress(int inputID, Vector3 pos)
	{
		base.OnUnPress(inputID, pos);
		m_IsNGUIEvent = false;
	}

	public override void OnClick(Vector3 pos)
	{
		base.OnClick(pos);

		if(GSingletonMono<SATutorialManager>.Inst.isPlay)
			return;

		if(null == Camera.main)
			return;

		if(!m_IsNGUIEvent)
		{
			SAUILobbyShortcut lobbyShortcut = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShortcut>();
			SAUILobbyChat lobbyChat = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>();
			SAUIModeSelectTeam modeSeceltTeamUI = GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>();
			SAUISceneLobby sceneLobbyUI = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>();

			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(pos);

			// World clicks are handled only while the lobby menu equals 0.
			if(((int)sceneLobbyUI.menu) == 0)
			{
				// A hit on a box slot selects the matching team item; GetBoxSlot returns -1 when
				// the collider is not a slot.
				if(Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, SAObject.layerMask[7]))
				{
					var index = sceneLobby.GetBoxSlot(raycastHit.collider.transform);
					if(index != -1)
					{
						var item = modeSeceltTeamUI.GetItem(index);

						if(null != item)
						{
							item.OnClickSelect();
						}
					}
				}

				if(Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, SAObject.layerMask[0]))
				{
					if(sceneLobbyUI.objChar.IsAnimationState("Ready"))
						sceneLobbyUI.UpdateAnimation();

					// Returning here skips the final hide below, so the toggle result stands.
					lobbyShortcut.Show(!lobbyShortcut.isShow);
					return;
				}
				else if(!Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, SAObject.layerMask[4]))
				{
					// Runs when the ray misses the character and also misses layer mask 4: an
					// extended, visible chat is folded.
					if(lobbyChat.extend && lobbyChat.isShow)
					{
						lobbyChat.extend = false;
					}
				}
			}
		}

		// Clicks on the shortcut menu's own widgets keep it open.
		if(null != UICamera.selectedObject &&
			null != UICamera.selectedObject.GetComponentInParent<SAUILobbyShortcut>())
		{
			return;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShortcut>().Show(false);
	}

	public override void OnDrag(Vector3 pos, Vector3 delta)
	{
		base.OnDrag(pos, delta);

		if(GSingletonMono<SATutorialManager>.Inst.isPlay)
			return;

		if(null == Camera.main)
			return;

		if(m_IsNGUIEvent)
			return;

		if(null == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().tmObjRotate)
			return;

		// Yaw only: a delta.x of 10 turns the target by -10 degrees around Y.
		var euler = new Vector3(0, -delta.x, 0);
		var localRot = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().tmObjRotate.localRotation;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().tmObjRotate.localRotation = 
			Quaternion.Euler(localRot.eulerAngles + euler);
	}
}
