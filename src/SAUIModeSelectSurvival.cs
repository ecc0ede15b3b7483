/*
 * Drives the survival-mode card on the mode selection screen. Entry is gated by the user's
 * mostWinPoint against the needPoint of the arena grade linked to map 1. Show uses that gate to
 * either unlock the card and attach the daily gold reward under tmPos, or dim the card and show
 * the lock with the required grade. OnClickSelect then opens team making or matches directly. An
 * event progress widget can be attached from the pool under tmEvent.
 */
using UnityEngine;

public class SAUIModeSelectSurvival : GUIBase
{
    public Transform tmPos;
    public Transform tmCenterPos;
    public Transform tmEvent;
    public GameObject goLock;
    public UIWidget[] arrUiWidget;
    public UILabel uiLabelLock;
    public UISprite uiSpriteLockGrade;

    /// <summary>
    /// Pooled event widget. It is kept after being hidden so a later deactivate call can still
    /// reach it.
    /// </summary>
    private SAUIEventProgress m_uiItemEvent;

    /// <summary>
    /// Looks up map 1, then its arena grade row, then needPoint. With a needPoint of 300 and a
    /// mostWinPoint of 250, the getter returns false.
    /// </summary>
    public bool enterEnable
    {
        get
        {
            SACSVMap.S_Data csvMap = GSingleton<SACSVManager>.Inst.map.GetData(1);
            int arenaGrade = csvMap.arenaGrade.value;
            var csvArenaGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
            int winPoint = csvArenaGrade.needPoint.value;
            int mostWinPoint = GSingletonMono<SAUserManager>.Inst.mostWinPoint;

            return (mostWinPoint >= winPoint);
        }

        set
        {
            // The setter acts only when no web server URL is configured. It forces mostWinPoint to
            // 99999 or 0 so the getter returns the requested value for any realistic needPoint.
            if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                if (value)
                {
                    GSingletonMono<SAUserManager>.Inst.mostWinPoint = 99999;
                }
                else
                {
                    GSingletonMono<SAUserManager>.Inst.mostWinPoint = 0;
                }
            }
        }
    }

    /// <summary>
    /// Tints every assigned widget in arrUiWidget. The dimmed colour comes from the hex string, or
    /// a mid grey if parsing fails. Undimmed widgets are reset to white.
    /// </summary>
    private bool dimmed
    {
        set
        {
            Color color;

            if (value)
            {
                if (false == ColorUtility.TryParseHtmlString("#303541", out color))
                {
                    color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
                }
            }
            else
            {
                color = Color.white;
            }

            for (int i = 0, max = this.arrUiWidget.Length; i < max; ++i)
            {
                if (null == this.arrUiWidget[i])
                {
                    continue;
                }

                this.arrUiWidget[i].color = color;
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        this._FitPosition();

        SAUIFitManager fitManager = GSingletonMono<SAUIFitManager>.Inst;
        fitManager.callbackResize += this._FitPosition;
    }

    /// <summary>
    /// Rebuilds the lock label so a language change updates the required point count. Show performs
    /// the same formatting when the card opens.
    /// </summary>
    public override void OnLocalize()
    {
        base.OnLocalize();

        SACSVMap.S_Data csvMap = GSingleton<SACSVManager>.Inst.map.GetData(1);
        int arenaGrade = csvMap.arenaGrade.value;
        var csvArenaGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
        int winPoint = csvArenaGrade.needPoint.value;

        this.uiLabelLock.text = string.Format(Localization.Get("TEXT_ENTER_MODE_ARENA_GRADE")
            , winPoint);
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // If the base class refuses the show or hide, this override makes no changes and reports
        // the refusal.
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (true == IsShow)
        {
            SACSVMap.S_Data csvMap = GSingleton<SACSVManager>.Inst.map.GetData(1);
            int arenaGrade = csvMap.arenaGrade.value;
            var csvArenaGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);
            int winPoint = csvArenaGrade.needPoint.value;

            this.uiLabelLock.text = string.Format(Localization.Get("TEXT_ENTER_MODE_ARENA_GRADE")
                , winPoint);

            if (this.enterEnable)
            {
                // The shared daily gold reward widget is reparented under this card before being
                // shown, so it appears here only while entry is open.
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().parent = this.tmPos;
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                this.dimmed = false;
                this.goLock.SetActive(false);
                this.tmEvent.gameObject.SetActive(true);
            }
            else
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                this.dimmed = true;
                this.goLock.SetActive(true);
                this.tmEvent.gameObject.SetActive(false);

                // The lock sprite uses the icon of the same arena grade whose needPoint set the
                // lock.
                int mapArenaGrade = csvMap.arenaGrade.value;
                this.uiSpriteLockGrade.spriteName = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(mapArenaGrade).icon.value;
            }
        }

        return true;
    }

    public void ActiveEventUI(bool active, SAEventManager.S_Event stData)
    {
        if (true == active)
        {
            // A widget is taken from the pool only while tmEvent is empty, so repeated activations
            // do not stack more than one widget.
            if (0 == this.tmEvent.childCount && null != this.tmEvent)
            {
                this.m_uiItemEvent = GSingletonMono<GUIManager>.Inst.GetPool<SAUIEventProgress>(E_SHOW_TYPE.Default);
                this.m_uiItemEvent.tmCache.parent = this.tmEvent;
                this.m_uiItemEvent.tmCache.localPosition = Vector3.zero;
                this.m_uiItemEvent.tmCache.localRotation = Quaternion.identity;
                this.m_uiItemEvent.tmCache.localScale = Vector3.one;

                this.m_uiItemEvent.Show(stData);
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
    /// Places the centre anchor for the current aspect ratio. Both x and y vary, and 16:10 and 4:3
    /// share an x of 250.
    /// </summary>
    private void _FitPosition()
    {
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                this.tmCenterPos.localPosition = new Vector3(250.0f, -14.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._18x9:
                this.tmCenterPos.localPosition = new Vector3(300.0f, -56.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._4x3:
                this.tmCenterPos.localPosition = new Vector3(250.0f, 62.0f, 0.0f);
                break;

            case SAUIFitManager.E_RATIO._IPhoneX:
                this.tmCenterPos.localPosition = new Vector3(360.0f, -56.0f, 0.0f);
                break;

            default:
                this.tmCenterPos.localPosition = new Vector3(247.0f, -56.0f, 0.0f);
                break;
        }
    }

    public void OnClickSelect()
    {
        // A locked card only blocks entry, with a toast, when a web server URL is set. Without
        // one, the click goes through even while locked.
        if (false == this.enterEnable)
        {
            if (false == string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_SHOP_BUY_ARENA_GRADE_LACK"));
                return;
            }
        }

        SAActon.Log(SAActon.E_TYPE.BattleSchool, 0, 1);

        // While a tutorial plays, the log and sound still happen, but no player properties, map id
        // or menu change is applied.
        if (false == GSingletonMono<SATutorialManager>.Inst.isPlay)
        {
            GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();

            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 1;

            // The mode is read from SAPlayManager's current csvMap, not from the map 1 row set
            // just above. FreeForAll starts matching at once, while any other mode opens the team
            // making menu.
            var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (SACSVMap.E_MODE.FreeForAll == csvMap.mode.value)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().OnClickMatch();
            }
            else
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.TeamMake;
            }
        }

        GSingletonMono<GSoundManager>.Inst.Add
            (GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_BATTLE_SCHOOL));
    }
}
