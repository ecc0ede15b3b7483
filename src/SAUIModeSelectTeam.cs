/*
 * Drives the team battle card on the mode selection screen. Awake builds four pooled reward box
 * items in the grid, and Show reattaches the shared star box. Select opens team making with map 2,
 * and Practice creates a one-player Photon room with map 3, then moves the lobby to room settings
 * or back to mode selection through the Photon callbacks. Update greys out the practice sprite
 * while the team make popup is open, and both click handlers refuse input while that grey is
 * applied.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SAUIModeSelectTeam : GUIBase
{
    public Transform tmStarBox;
    public Transform tmCenterPos;
    public Transform tmEvent;
    public UIGrid uiGrid;
    public UISprite uiSpritePracticeButton;

    private SAUIEventProgress m_uiItemEvent;
    /// <summary>
    /// Fixed at four reward boxes once Awake has run; index i always holds the item for slot i.
    /// </summary>
    private List<SAUIRewardBoxItem> m_listItem = new List<SAUIRewardBoxItem>();

    public override void Awake()
    {
        base.Awake();

        this._FitPosition();

        SAUIFitManager fitManager = GSingletonMono<SAUIFitManager>.Inst;
        fitManager.callbackResize += this._FitPosition;

        // Every item is parented first and the grid is repositioned once at the end, so the four
        // boxes are laid out in a single pass.
        for (int i = 0, max = 4; i < max; ++i)
        {
            var uiRewardBoxItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIRewardBoxItem>(E_SHOW_TYPE.Default);
            uiRewardBoxItem.slot = i;
            uiRewardBoxItem.tmCache.parent = this.uiGrid.transform;
            uiRewardBoxItem.tmCache.localScale = Vector3.one;
            uiRewardBoxItem.tmCache.localRotation = Quaternion.identity;
            uiRewardBoxItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
            this.m_listItem.Add(uiRewardBoxItem);
        }

        this.uiGrid.Reposition();
    }

    private void Update()
    {
        // The grayscale value works as a flag: 1 while the team make popup shows, 0 otherwise. The
        // click handlers compare against 1 to ignore input.
        if (true == this.uiSpritePracticeButton.gameObject.activeInHierarchy)
        {
            if (true == GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
            {
                this.uiSpritePracticeButton.grayscale = 1.0f;
            }
            else
            {
                this.uiSpritePracticeButton.grayscale = 0.0f;
            }
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (true == IsShow)
        {
            // Each item is given its slot index again on every show, the same assignment that
            // UpdateBoxSlot makes for one slot.
            for (int i = 0, max = this.m_listItem.Count; i < max; ++i)
            {
                this.m_listItem[i].slot = i;
            }

            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().colliderButton.enabled = true;
            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().parent = this.tmStarBox;
        }

        // This runs for both showing and hiding, so hiding this card hides the star box too. The
        // reparenting and collider enabling happen only on show.
        GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().Show(IsShow, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        return true;
    }

    public void ActiveEventUI(bool active, SAEventManager.S_Event stEvent)
    {
        if (active)
        {
            // The widget is created only while tmEvent is empty. The result screen's activeEvent
            // flag is set only at that first creation.
            if (0 == this.tmEvent.childCount)
            {
                this.m_uiItemEvent = GSingletonMono<GUIManager>.Inst.GetPool<SAUIEventProgress>(E_SHOW_TYPE.Default);
                this.m_uiItemEvent.tmCache.parent = this.tmEvent;
                this.m_uiItemEvent.tmCache.localPosition = Vector3.zero;
                this.m_uiItemEvent.tmCache.localRotation = Quaternion.identity;
                this.m_uiItemEvent.tmCache.localScale = Vector3.one;
                GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().activeEvent = active;

                this.m_uiItemEvent.Show(stEvent);
            }
        }
        else
        {
            if (null != this.m_uiItemEvent)
            {
                this.m_uiItemEvent.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
        }
    }

    /// <summary>
    /// Reassigns one item's slot. A slot outside 0 to 3 is ignored without error.
    /// </summary>
    public void UpdateBoxSlot(int slot)
    {
        if (0 > slot || this.m_listItem.Count <= slot)
        {
            return;
        }

        this.m_listItem[slot].slot = slot;
    }

    /// <summary>
    /// Returns null for an out-of-range slot. With four items, slot 4 and slot -1 both give null.
    /// </summary>
    public SAUIRewardBoxItem GetItem(int slot)
    {
        if (0 > slot || this.m_listItem.Count <= slot)
        {
            return null;
        }

        return this.m_listItem[slot];
    }

    private void _FitPosition()
    {
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                this.tmCenterPos.localPosition = new Vector3(-417.0f, -14.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._18x9:
                this.tmCenterPos.localPosition = new Vector3(-470.0f, -56.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._4x3:
                this.tmCenterPos.localPosition = new Vector3(-417.0f, 62.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._IPhoneX:
                this.tmCenterPos.localPosition = new Vector3(-492.0f, -56.0f, 0.0f);
                break;

            default:
                this.tmCenterPos.localPosition = new Vector3(-417.0f, -56.0f, 0.0f);
                break;
        }
    }

    public void OnClickSelect()
    {
        // Clicks are dropped while the lobby is tweening or while the practice sprite is greyed.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
        {
            return;
        }

        if (Mathf.Approximately(1.0f, this.uiSpritePracticeButton.grayscale))
        {
            return;
        }

        SAActon.Log(SAActon.E_TYPE.TeamBattle, 0, 1);

        if (false == GSingletonMono<SATutorialManager>.Inst.isPlay)
        {
            GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();

            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 2;
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.TeamMake;
        }

        GSingletonMono<GSoundManager>.Inst.Add
            (GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_TEAM));
    }

    public void OnClickPractice()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
        {
            return;
        }

        if (Mathf.Approximately(1.0f, this.uiSpritePracticeButton.grayscale))
        {
            return;
        }

        // Unlike OnClickSelect, this path sets player properties and the map even during a
        // tutorial.
        GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();

        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 3;

        // The leave handler is assigned before the room is requested. OnPhotonJoinCB hides the
        // wait popup, which is shown only when CreateRoom returns true.
        GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = this.OnPhotonLeaveRoomCB;
        if (true == GSingletonPun<GPhotonManager>.Inst.CreateRoom
            (string.Empty, 1, this.OnPhotonJoinCB, null, false, 300.0f, 300.0f))
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        }

        GSingletonMono<GSoundManager>.Inst.Add
            (GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_TEAM_MATCH));
    }

    public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
    {
        // When SAWeb.DISCONNECT is set, the callback returns before hiding the wait popup, so the
        // popup stays as it was.
        if (true == SAWeb.DISCONNECT)
        {
            return;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        if (true == error)
        {
            if (true == SAConfig.DEV && null != codeAndMsg)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("{0} error={1}", Localization.Get("TEXT_CREATE_ROOM_FAILED"), codeAndMsg));
            }

            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CREATE_ROOM_FAILED"));

            // A failed creation reuses the leave handler to tear down play state and return the
            // lobby to mode selection.
            this.OnPhotonLeaveRoomCB();
        }
        else
        {
            SAActon.Log(SAActon.E_TYPE.JoinRoom, 0, 1);

            // The menu is set only when it differs, so an already open room settings menu is not
            // assigned again.
            if (SAUISceneLobby.E_MENU.SettingRoom != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
            }

            GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/PhotonObject");
        }
    }

    public void OnPhotonLeaveRoomCB()
    {
        if (true == SAWeb.DISCONNECT)
        {
            return;
        }

        // Cleanup and the return to mode selection happen only when rejoining is not enabled.
        // Otherwise the lobby is left unchanged.
        if (false == GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
        {
            GSingletonMono<SAPlayManager>.Inst.Destroy(false);

            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Back();

            if (SAUISceneLobby.E_MENU.ModeSelect != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ModeSelect;
            }
        }
    }
}
