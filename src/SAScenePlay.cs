/*
 * Sets up the play scene and keeps it in step with Photon. Start picks the HUD, music and
 * analytics screen by map type and registers the connect, join and leave-room callbacks. It also
 * creates the map-ready sequence, whose start and end handlers turn input off and then bring the
 * play HUD up. A leave without rejoin tears play down and loads SceneTemp, while a successful
 * rejoin restarts OnRejoinRoom, which waits for room data before letting the local player sync.
 */
#define DEBUG_LOG_CONSOLE
#define DEBUG_MESSAGE_TRIGGER

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAScenePlay : MonoBehaviour
{
    static public SAScenePlay   g_inst = null;
    
    public GameObject[]         goBG;
    public SAObject[]           objHide;
    public GameObject[]         goDoor;
    public GameObject[]         goRoom;

    private bool        m_IsAutoDisconnect = false;
    
    void Awake()
    {
        g_inst = this;
    }

	void Start()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
        GSingletonPun<GPhotonManager>.Inst.callbackConnect = OnPhotonConnectCB;
        GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;
        GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;

        GSingletonMono<SAPlayManager>.Inst.Init();

        // The weapon-change panel is shown or hidden to match the player's enableWeaponChange
        // flag.
        if(true == GSingletonMono<SAPlayManager>.Inst.myPlayer.enableWeaponChange)
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        else
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        // Blackout maps get the room minimap and hide the order widget; every other type shows
        // that widget and plays the team-battle music.
        if(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().uiWidgetOrder.gameObject.SetActive(false);
            GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/battle_school", 0.2f);
            SAAnalytics.LogScreen("Play", "BattleSchool");
        }
        else
        {
            GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/team_battle", 0.2f);
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().uiWidgetOrder.gameObject.SetActive(true);
            SAAnalytics.LogScreen("Play", "TeamBattle");
        }
        SAMapReady.Create(OnReadyEventStart, OnReadyEventEnd);

        // Watch mode opens only on Blackout when the local player exists with hp at or below 0 and
        // its sync object has inGameReward set.
        if(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout
           && null != GSingletonMono<SAPlayManager>.Inst.myPlayer
           && 0 >= GSingletonMono<SAPlayManager>.Inst.myPlayer.hp
           && null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer
           && true == (GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).inGameReward.value)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIAnnouncement>().InGame = true;

        SAActon.Log(SAActon.E_TYPE.InGame, GSingletonMono<SAPlayManager>.Inst.csvMap.id.value, 1);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Ignored once SAWeb has disconnected. Without rejoin, Practice maps and teams of at most one
    /// are sent back to mode select in the lobby, then play is destroyed and SceneTemp is loaded
    /// behind the loading screen.
    /// </summary>
    private void OnPhotonLeaveRoomCB()//레디각이 따로없고 여기서 타이밍 맞춰리로드해줘야되는데..
    {
        if(SAWeb.DISCONNECT) return;

        if(false == GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
        {
            if(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Practice)
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;
            else if(1 >= GSingletonMono<SAFriendManager>.Inst.teamCount)
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;

            GSingletonMono<SAPlayManager>.Inst.Destroy(true);
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneTemp");
        }
    }

    /// <summary>
    /// MaxCcuReached shows the capacity popup, and client or server timeouts are left alone. Any
    /// other error disconnects with the cause in the message, and a successful connect hides the
    /// popup.
    /// </summary>
    private void OnPhotonConnectCB(bool error, DisconnectCause cause)
    {
        if(true == error)
        {
            if(DisconnectCause.MaxCcuReached == cause)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
                GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

            }
            else if(DisconnectCause.DisconnectByClientTimeout != cause
                    && DisconnectCause.DisconnectByServerTimeout != cause)
            {
                SAWeb.Disconnect("Photon connection error=" + cause.ToString());
            }
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }
    }

    /// <summary>
    /// A failed rejoin on a map with maxUser of 1 or less ends the session, and larger maps just
    /// leave the room. On success, running coroutines are stopped first so only one OnRejoinRoom
    /// waits at a time.
    /// </summary>
    private void OnPhotonJoinCB(bool error, object[] codeAndMsg)
    {
        if(SAWeb.DISCONNECT) return;

        if(true == error)//re join fail
        {
            const int COLOSEM_MAX_USER = 1;
            if(COLOSEM_MAX_USER >= GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)
                SAWeb.Disconnect("tutorial timeout");
            else
                GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(OnRejoinRoom());
        }
    }

    /// <summary>
    /// After a rejoin, waits for the local player and the first room update. Then it waits until
    /// every user can sync or room data arrives, and lets the player sync again once it has.
    /// </summary>
    private IEnumerator OnRejoinRoom()
    {
        while(null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
            yield return null;

        while(0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)//첫 룸 데이터
            yield return null;

        while(false == GSingletonPun<GPhotonManager>.Inst.allUserEnableSync)
        {
            if(true == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
                break;

            yield return null;
        }

        // With no room data and no connected users, the client fills the data in itself. A
        // one-user map activates the local player and marks data received, re-applying the blue
        // team rocket's own data if the player rides. Other maps feed the stored room properties
        // to the RPC room-data handler.
        if(false == GSingletonPun<GPhotonManager>.Inst.recvRoomData
           && 1 > GSingletonPun<GPhotonManager>.Inst.connectedUserCount)
        {
            if(1 == GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)//Play with AI
            {
                GSingletonMono<SAPlayManager>.Inst.ActivePlayer();
                GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
                if(true == GSingletonMono<SAPlayManager>.Inst.myPlayer.ride)
                {
                    SAMapObjectRocket rocket = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindRocket(PunTeams.Team.blue, 1);
                    if(null != rocket)
                        rocket.SetData(rocket.GetData());
                }
            }
            else
            {
                // Only non-empty property data is used; otherwise recvRoomData stays false and the
                // wait below continues until data comes from the room.
                byte[] pData = GSingletonPun<GPhotonManager>.Inst.GetRoomPropertiesData();
                if(null != pData && 0 < pData.Length)
                {
                    GPhotonManager.callbackRPCRoomData(pData);
                    GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
                }
            }
        }

        // With the room data in, the player syncs again, as SceneLoading leaves it when the map starts.
        while(false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
            yield return null;

        GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync = true;
    }

    /// <summary>
    /// Runs when the map-ready sequence begins and hides the player input.
    /// </summary>
    public void OnReadyEventStart()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
    }

    /// <summary>
    /// Runs when the sequence ends: status, input, messages and warnings are shown, and respawn is
    /// hidden.
    /// </summary>
    public void OnReadyEventEnd()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayRespawn>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWarning>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
    }
}
