/*
 * Lifecycle half of the lobby menu. Awake hides the event marker, applies the aspect-ratio layout
 * and subscribes to resizes. Each successful Show(true) calls Update, which sets the button mode
 * and event marker, and then refreshes all four notice badges.
 */
using UnityEngine;

public partial class SAUILobbyMenu : GUIBase
{
    #region Unity Methods
    public override void Awake()
    {
        base.Awake();
        // Starts with the event marker hidden until Update decides it.
        activeEvent = false;
        _FitPosition();
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }

    #endregion
    #region Public Property
    /// <summary>
    /// Reads and writes the active state of goEvent directly; no separate field is kept.
    /// </summary>
    public bool activeEvent
    {
        get
        {
            return goEvent.activeSelf;
        }
        set
        {
            goEvent.SetActive(value);
        }
    }
    #endregion
    #region Public Methods
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        // When the base Show refuses, nothing here is refreshed and false is passed on.
        if (!base.Show(IsShow, ePopup, eType)) { return false; }

        if (IsShow)
        {
            Update();
            UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
            UpdateNoticeCount(SAItemCountManager.E_FLAG.Friend);
            UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
            UpdateNoticeCount(SAItemCountManager.E_FLAG.Shop);
        }

        return true;
    }

    #endregion

    #region Private Methods
    void Update()
    {
        // Search mode is used while the team-make popup is open or while the Photon client is in a
        // room.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow || GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            SetButtonMode(true, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
        }
        else
        {
            SetButtonMode(false, 0);
        }

        // Counts the events that qualify: BattleSchool counts only if the survival mode screen
        // allows entry, and TeamBattle counts whenever it is valid. For example, a valid
        // BattleSchool with entry disabled plus no TeamBattle gives 0 and hides the marker.
        int iEvent = 0;

        if (GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.BattleSchool))
        {
            if (GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectSurvival>().enterEnable)
            {
                ++iEvent;
            }
        }

        if (GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.TeamBattle))
        {
            ++iEvent;
        }

        activeEvent = (0 < iEvent);
    }

    #endregion
    #region UI Methods
    #endregion
}
