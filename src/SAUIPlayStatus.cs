/*
 * Runs the in-match heads-up display. Show(true) picks which panels appear from the map's type and
 * mode. It also resets the cached battery and ping states and starts a coroutine that polls every
 * 0.1 s for remaining time, ping, battery and Blackout buff rates. Update counts frames once per
 * second while the FPS label is active. Score and death-count callbacks write into the same
 * StringBuilder as the polling code, and each user clears it first. Button handlers leave the
 * room, switch to the practice settings, toggle emoticons and zoom, and a 5-second Invoke
 * re-enables emoticon sending after each send.
 */
using UnityEngine;
using System.Collections;
using System.Text;

//=====================================================================
// SAUIPlayStatus
//=====================================================================
public class SAUIPlayStatus : GUIBase
{
    //=========================================================
    // <public Member Variabls>
    //=========================================================
    public UILabel              uiLabelFPS;

    public UILabel              uiLabelTime;
    public UILabel              uiLabelPing;

    public UILabel              uiLabelBattery;
    public UIProgressBar        uiProgressBattery;
    public UISprite[]           uiSpritePing;

    public UIProgressBar        uiProgressBarRed;
    public UIProgressBar        uiProgressBarBlue;

    public UILabel              uiLabelScoreRed;
    public UILabel              uiLabelScoreBlue;

    public GameObject           goTeamScore;

    // 나가기 버튼(ESC 사용)
    public GameObject           goExitButton;

    public GameObject           goTime;
    public GameObject           goTimeNormal;
    public GameObject           goTimeHurry;

    public GameObject           goEmoticonList;
    public UISprite[]           uiSpriteEmoticonList;

    public GameObject           goButtonEmoticonOn;
    public GameObject           goButtonEmoticonOff;

    public UIWidget             uiWidgetEmoticon;
    public UIWidget             uiWidgetOrder;

    public TweenScale           tweenScaleScoreRed;
    public TweenScale           tweenScaleScoreBlue;

    /// <summary>
    /// Black by default; _UpdateBattery uses colorBatteyLow at 20% or below and colorBattey above
    /// it.
    /// </summary>
    public Color colorBattey    = new Color(0.0f, 0.0f, 0.0f);
    public Color colorBatteyLow = new Color(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Chosen by _UpdatePing: best at 100 ms or less, normal up to 350 ms, bad above that.
    /// </summary>
    public Color colorPingBest      = new Color(0.0f, 0.0f, 0.0f);
    public Color colorPingNormal    = new Color(0.0f, 0.0f, 0.0f);
    public Color colorPingBad       = new Color(0.0f, 0.0f, 0.0f);

    public GameObject           goSurvive;
    public UILabel              uiLabelSurvive;

    public UIGrid               uiGridRate;
    public GameObject           goAttackRate;
    public GameObject           goMaxHPRate;
    public UILabel              uiLabelAttackRate;
    public UILabel              uiLabelMaxHPRate;

    public GameObject           goPractice;

    public Transform            tmPivot;
    //=========================================================
    // <private Member Variabls>
    //=========================================================
    float                       m_fTime;

    /// <summary>
    /// Last whole-second remaining time written to the label, used to skip redraws and to spot the
    /// Antenna sound window.
    /// </summary>
    int                         m_nLeftTime;
    /// <summary>
    /// Frames counted in the current one-second window.
    /// </summary>
    int                         m_nFPS;

    //=========================================================
    // <private variabls>
    //=========================================================
    Coroutine                   m_coroutineUpdate;
    /// <summary>
    /// Reused for every label string to avoid new allocations; each user sets Length to 0 before
    /// appending.
    /// </summary>
    StringBuilder               m_sbText = new StringBuilder();

    //=========================================================
    // <super Member Function>
    //=========================================================
    public override void Awake()
    {
        base.Awake();

        // Places the pivot for the current screen now, and the resize callback below repeats this
        // on every resize.
        _FitPosition();

        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

        int nInx = 0;
        // Assigns emoticon icons in the enumeration order of the table's hashList; extra rows are
        // ignored, and spare sprites keep their existing names.
        foreach(var var in GSingleton<SACSVManager>.Inst.emoticon.hashList)
        {
            if(uiSpriteEmoticonList.Length <= nInx)
            {
                break;
            }

            var uiSprite = uiSpriteEmoticonList[nInx];
            var csv = var.Value;

            uiSprite.spriteName = csv.icon.value;

            ++nInx;
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // When the base refuses the show or hide, nothing here is reconfigured.
        if(!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(IsShow)
        {
            // The setter clears the grayscale and cancels any pending unlock Invoke.
            emoticonEnable = true;

            // Neither -1 value matches a state computed from real readings, so the next poll
            // repaints battery and ping text and colors.
            m_nBattery = -1;
            m_nPingState = -1;

            // The FPS label is visible only in DEV builds, and Update counts frames only while it
            // is active.
            uiLabelFPS.gameObject.SetActive(SAConfig.DEV);

            // Practice GUI
            var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // A Practice map outside the tutorial shows the practice panel and no exit button;
            // otherwise the exit button appears only in DEV and not during the tutorial.
            if(SACSVMap.E_TYPE.Practice == csvMap.type.value && false == GSingletonMono<SATutorialManager>.Inst.isPlay)
            {
                goPractice.SetActive(true);
                goExitButton.SetActive(false);
            }
            else
            {
                goPractice.SetActive(false);

                if(true == SAConfig.DEV)
                {
                    goExitButton.SetActive((GSingletonMono<SATutorialManager>.Inst.isPlay == false));
                }
                else
                {
                    goExitButton.SetActive(false);
                }
            }

            // FreeForAll hides team score and timer, Team shows both; any other mode leaves them
            // as they were.
            switch(GSingletonMono<SAPlayManager>.Inst.csvMap.mode.value)
            {
                case SACSVMap.E_MODE.FreeForAll:
                goTeamScore.SetActive(false);
                goTime.SetActive(false);
                break;

                case SACSVMap.E_MODE.Team:
                goTeamScore.SetActive(true);
                goTime.SetActive(true);
                break;
            }

            float fTime = GSingletonMono<SAPlayManager>.Inst.progressTime;

            // Joining before the start delay has run out shows the countdown for what remains,
            // e.g. startDelay 5 and progressTime 1.5 give leftTime 3.5.
            if(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value > fTime)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIPlayCountDown>().leftTime = GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value - fTime;
                GSingletonMono<GUIManager>.Inst.Get<SAUIPlayCountDown>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            }

            // The emoticon list always opens closed; the button state is synced without a sound.
            goEmoticonList.SetActive(false);
            _UpdateButtonEmoticon();

            m_fTime = 0.0f;
            // Rewinds the score pop tweens so a stale scale does not carry over.
            tweenScaleScoreRed.ResetToBeginning();
            tweenScaleScoreBlue.ResetToBeginning();

            // 블랙 아웃 전용
            var csvData = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // Only Blackout maps show the survivor count and the buff-rate grid.
            if(SACSVMap.E_TYPE.Blackout == csvData.type.value)
            {
                goSurvive.SetActive(true);
                uiGridRate.gameObject.SetActive(true);
            }
            else
            {
                goSurvive.SetActive(false);
                uiGridRate.gameObject.SetActive(false);
            }

            // The null check keeps a repeated Show(true) from starting a second polling loop.
            if(null == m_coroutineUpdate)
            {
                m_coroutineUpdate = StartCoroutine(OnUpdate());
            }
        }
        else
        {
            // Disabling also schedules the 5-second unlock Invoke.
            emoticonEnable = false;

            if(null != m_coroutineUpdate)
            {
                // Clearing the handle lets the next Show(true) start a fresh coroutine.
                StopCoroutine(m_coroutineUpdate);
                m_coroutineUpdate = null;
            }
        }
        return true;
    }

    //=========================================================
    void Update()
    {
        if(true == uiLabelFPS.gameObject.activeSelf)
        {
            // Unscaled time keeps the rate honest when timeScale is changed.
            m_fTime += Time.unscaledDeltaTime;

            if(m_fTime < 1.0f)
            {
                m_nFPS++;
            }
            else
            {
                m_sbText.Length = 0;
                m_sbText.Append("FPS ");
                m_sbText.Append(m_nFPS);

                uiLabelFPS.text = m_sbText.ToString();

                m_nFPS = 0;
                // Subtracting one second instead of zeroing keeps the overshoot, e.g. 1.02 becomes
                // 0.02, so windows do not drift.
                m_fTime--;
            }
        }
    }

    //=========================================================
    // <Private Member Function>
    //=========================================================
    IEnumerator OnUpdate()
    {
        // One WaitForSeconds instance is reused for every 0.1 s poll.
        var delay = new WaitForSeconds(0.1f);
        // Threshold below which emptyRoomTTL is pushed again; 0 means it has not been pushed yet.
        int nUpdateEmptyTTL = 0;

        // The loop ends on its own once the panel is hidden, then clears the handle at the end.
        while(true == isShow)
        {
            // Nothing is updated until the client is in a room whose update timestamp has arrived.
            if(true == GSingletonPun<GPhotonManager>.Inst.inRoom &&
               0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
            {
                // Truncated to whole seconds, so the label is rewritten at most once per second.
                var nLeftTime = (int)(GSingletonMono<SAPlayManager>.Inst.leftTime);
                if(m_nLeftTime != nLeftTime)
                {
                    m_sbText.Length = 0;
                    m_sbText.Append(GUIManager.TimeToString(nLeftTime));
                    uiLabelTime.text = m_sbText.ToString();

                    // 블랙 아웃 모드가 아닐 경우에만 남은 시간 체크 UI
                    var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
                    if(SACSVMap.E_TYPE.Blackout != csvMap.type.value)
                    {
                        // The hurry look appears only in the last 60 s of matches longer than 60
                        // s, e.g. limit 180 with 45 left gives hurry, while a 60 s limit always
                        // shows normal.
                        if(60.0f >= GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value || 60 < nLeftTime)
                        {
                            goTimeNormal.SetActive(true);
                            goTimeHurry.SetActive(false);
                        }
                        else
                        {
                            goTimeNormal.SetActive(false);
                            goTimeHurry.SetActive(true);
                        }

                        // 안테나 끝나기 3초전 사운드 처리
                        if(SACSVMap.E_TYPE.Antenna == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value &&
                           false == GSingletonPun<GPhotonManager>.Inst.ContainsRoomProperties("WinTeam") &&
                           0 != m_nLeftTime && 57.0f < nLeftTime && 60.0f >= m_nLeftTime)
                        {
                            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.INGAME_COUNTDOWN),
                                                                   false, null, false, 0.0f, false, 1.0f, 100.0f, 1.0f);
                        }
                    }


                    if(false == GSingletonMono<SATutorialManager>.Inst.isPlay)
                    {
                        // 2016/08/20 - 튜토리얼이 아닌 경우에만 방 인원 자동 닫히는 시간 체크
                        if(SACSVMap.E_TYPE.Practice != GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                        {
                            // Pushes the TTL on the first pass, then whenever the time drops below
                            // a threshold 10 s under the last push, e.g. 120 pushes and sets 110,
                            // and the next push happens at 109.
                            if(0 == nUpdateEmptyTTL || nUpdateEmptyTTL > nLeftTime)
                            {
                                GSingletonPun<GPhotonManager>.Inst.emptyRoomTTL = nLeftTime;
                                nUpdateEmptyTTL = nLeftTime - 10;
                            }
                        }
                    }

                    // Stored after the checks above, because the Antenna test compares the old
                    // value with the new one.
                    m_nLeftTime = nLeftTime;
                }

                // Ping, battery and rates are refreshed every poll, not only when the second
                // changes.
                _UpdatePing();
                _UpdateBattery();
                _UpdateStatusRate();
            }

            yield return delay;
        }

        m_coroutineUpdate = null;
    }

    //=========================================================
    void _FitPosition()
    {
        // The _IPhoneX ratio shifts the pivot 24 units left; every ratio keeps y at -22.
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._IPhoneX:
            tmPivot.localPosition = new Vector3(-24.0f, -22.0f, 0.0f);
            break;

            default:
            tmPivot.localPosition = new Vector3(0.0f, -22.0f, 0.0f);
            break;
        }
    }

    //=========================================================
    // <Public Callback Member Function>
    //=========================================================
    public void OnUpdateScoreBlueCB(int value)
    {
        // When a target is set, the score is capped at it, so the bar never passes full.
        if(0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
        {
            value = Mathf.Min(value, GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
        }

        // Any nonzero update replays the pop, so a score reset to 0 stays still.
        if(0 != value)
        {
            tweenScaleScoreBlue.ResetToBeginning();
            tweenScaleScoreBlue.PlayForward();
        }

        // With a target the label reads value/target and the bar fills proportionally, e.g. 7 of
        // 10 shows "7/10" and 0.7.
        if(0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
        {
            m_sbText.Length = 0;
            m_sbText.Append(value);
            m_sbText.Append("/");
            m_sbText.Append(GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);

            uiLabelScoreBlue.text = m_sbText.ToString();

            uiProgressBarBlue.value = (float)value / GSingletonMono<SAPlayManager>.Inst.csvMap.target.value;
        }
        else
        {
            // Without a target only the number is shown and the bar is left untouched.
            uiLabelScoreBlue.text = string.Format("[b]{0}[-]", value);
        }
    }
    /// <summary>
    /// Mirrors OnUpdateScoreBlueCB for the red widgets, with the same capping at the target.
    /// </summary>
    public void OnUpdateScoreRedCB(int value)
    {
        if(0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
        {
            value = Mathf.Min(value, GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
        }

        if(0 != value)
        {
            tweenScaleScoreRed.ResetToBeginning();
            tweenScaleScoreRed.PlayForward();
        }

        if(0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
        {
            m_sbText.Length = 0;
            m_sbText.Append(value);
            m_sbText.Append("/");
            m_sbText.Append(GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);

            uiLabelScoreRed.text = m_sbText.ToString();

            uiProgressBarRed.value = (float)value / GSingletonMono<SAPlayManager>.Inst.csvMap.target.value;
        }
        else
        {
            uiLabelScoreRed.text = string.Format("[b]{0}[-]", value);
        }
    }

    public void OnUpdateDeathCountCB(int value)
    {
        // Survivors are joined players minus deaths, e.g. 8 joined and 3 deaths give 5, formatted
        // into the localized text.
        int nSurvive = GSingletonMono<SAPlayManager>.Inst.playerJoinCount - value;
        uiLabelSurvive.text = string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), nSurvive);
    }

    public void OnClickExit()
    {
        // Ignored outside a room, so a repeated click after leaving does nothing.
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        // 2016/11/02 - 포스 종료를 위해
        if(1 == GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length)
        {
            GSingletonPun<GPhotonManager>.Inst.lockedRoom = true;
        }

        // The loading screen goes up first, then team, tutorial and play helpers are torn down
        // before LeaveRoom.
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

        GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
        GSingletonMono<SATutorialManager>.Inst.Destroy();
        GSingletonMono<SAPlayFuncManager>.Inst.Reset();
        GSingletonMono<SAPlayManager>.Inst.LeaveRoom();

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_OUT),
                                               false, null, true);
    }

    public void OnClickEmoticonList()
    {
        // Toggles the list, then plays the open or close sound that matches its new state.
        goEmoticonList.SetActive(!goEmoticonList.activeSelf);
        _UpdateButtonEmoticon(true);
    }

    public void OnClickEmoticon(GameObject go)
    {
        // Ignored without a local player or while the 5-second cooldown is running.
        if(null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
            return;
        }

        if(false == emoticonEnable)
        {
            return;
        }

        // The emoticon id is the text after the first underscore in the button's object name, e.g.
        // "Emoticon_3" sends 3, so every button name needs an underscore.
        var strSplit = go.name.Split(new char []{'_'});
        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendEmoticon(GValueParse.IntParse(strSplit[1]));

        goEmoticonList.SetActive(false);

        // Starts the cooldown; the setter schedules the re-enable 5 s later.
        emoticonEnable = false;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP),
                                               false, null, true);
    }

    public void OnClickZoom()
    {
        // Toggles between -45 and -35; any other current value becomes -45. Approximately avoids
        // an exact float compare.
        if(Mathf.Approximately(SACamera.Inst.zoomTarget, -45.0f))
        {
            SACamera.Inst.zoomTarget = -35.0f;
        }
        else
        {
            SACamera.Inst.zoomTarget = -45.0f;
        }
    }

    public void OnClickPracticeExit()
    {
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
        // Before leaving, the lobby is told to open ModeSelect and the team popup's map is
        // cleared.
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 0;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;

        GSingletonPun<GPhotonManager>.Inst.emptyRoomTTL = 0.0f;
        GSingletonMono<SATutorialManager>.Inst.Destroy();
        GSingletonMono<SAPlayFuncManager>.Inst.Reset();
        GSingletonMono<SAPlayManager>.Inst.LeaveRoom();

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_OUT),
                                               false, null, true);
    }

    public void OnClickPacticeSetting()
    {
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        ((SAObjectSync)(GSingletonPun<GPhotonManager>.Inst.objMyPlayer)).settingRoomReadyComplete.value = false;
        GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync = false;
        GSingletonPun<GPhotonManager>.Inst.SetRoomProperties("RS", SAProperties.E_ROOM_STATE.MatchSettingEnter, false);

        // Play state is destroyed before the lobby menu is reserved and SceneTemp loads.
        GSingletonMono<SAPlayManager>.Inst.Destroy(true);

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.SettingRoom;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
        GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneTemp");
    }

    public void OnClickOption()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP),
                                               false, null, true);
    }

    //=========================================================
    void _UpdateStatusRate()
    {
        // 블랙아웃 모드 전용 UI 갱신
        if(SACSVMap.E_TYPE.Blackout != GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
        {
            return;
        }

        // Without a target object nothing is updated, and the last values stay on screen.
        if(null == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
        {
            return;
        }

        var status = GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.buff.statusPassive;

        // Rates are fractions truncated to whole percent, e.g. 0.157 shows "+15%"; zero or
        // negative hides the entry.
        if(0.0f < status.attackRate.value)
        {
            m_sbText.Length = 0;
            m_sbText.Append("+");
            m_sbText.Append((int)(status.attackRate.value * 100.0f));
            m_sbText.Append("%");

            uiLabelAttackRate.text = m_sbText.ToString();
            goAttackRate.SetActive(true);
        }
        else
        {
            goAttackRate.SetActive(false);
        }

        if(0.0f < status.maxHPRate.value)
        {
            m_sbText.Length = 0;
            m_sbText.Append("+");
            m_sbText.Append((int)(status.maxHPRate.value * 100.0f));
            m_sbText.Append("%");

            uiLabelMaxHPRate.text = m_sbText.ToString();
            goMaxHPRate.SetActive(true);
        }
        else
        {
            goMaxHPRate.SetActive(false);
        }
    }

    //=========================================================
    void _UpdateButtonEmoticon(bool bPlaySound = false)
    {
        // The on/off buttons mirror the list's visibility; a sound plays only when a click asks
        // for one.
        if(true == goEmoticonList.activeSelf)
        {
            goButtonEmoticonOn.SetActive(true);
            goButtonEmoticonOff.SetActive(false);

            if(true == bPlaySound)
            {
                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP),
                                                       false, null, true);
            }
        }
        else
        {
            goButtonEmoticonOn.SetActive(false);
            goButtonEmoticonOff.SetActive(true);

            if(true == bPlaySound)
            {
                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE),
                                                       false, null, true);
            }
        }
    }

    //=========================================================
    bool emoticonEnable
    {
        get
        {
            return m_IsEnableEmoticon;
        }
        set
        {
            // Enabling cancels a pending unlock so an early re-enable leaves no stray timer;
            // disabling grays both widgets and re-enables after 5 s. Invoke finds
            // _InvokeUnlockEmoicon by its name string, so renaming the method breaks both calls
            // without a compile error.
            m_IsEnableEmoticon = value;

            if(true == m_IsEnableEmoticon)
            {
                uiWidgetOrder.grayscale = 0.0f;
                uiWidgetEmoticon.grayscale = 0.0f;

                CancelInvoke("_InvokeUnlockEmoicon");
            }
            else
            {
                // 5초후 이모티콘 버튼 사용 가능으로, 전송 TTL 만큼 체크 하게 변경
                uiWidgetOrder.grayscale = 1.0f;
                uiWidgetEmoticon.grayscale = 1.0f;

                Invoke("_InvokeUnlockEmoicon", 5.0f);
            }
        }
    }
    //=========================================================
    bool m_IsEnableEmoticon = true;

    /// <summary>
    /// Target of the name-based Invoke in the emoticonEnable setter.
    /// </summary>
    void _InvokeUnlockEmoicon()
    {
        emoticonEnable = true;
    }

    //=========================================================
    void _UpdateBattery()
    {
        // 0.0f ~ 1.0 사이의 값을 리턴 100퍼센트일때 1.0 50퍼센트 면 0.5
        var fBatteryLevel = SystemInfo.batteryLevel;

        // 반올림 처리
        var nBatteryLevel = (int)((fBatteryLevel * 100.0f) + 0.5f);

        // Text and color change only when the rounded percent changes, e.g. 0.876 becomes 88.
        if(m_nBattery != nBatteryLevel)
        {
            m_nBattery = nBatteryLevel;

            m_sbText.Length = 0;
            m_sbText.Append(m_nBattery);
            m_sbText.Append("%");

            uiLabelBattery.text = m_sbText.ToString();

            // 20% or below uses the low color.
            if(20 >= m_nBattery)
            {
                uiProgressBattery.foregroundWidget.color = colorBatteyLow;
            }
            else
            {
                uiProgressBattery.foregroundWidget.color = colorBattey;
            }
        }

        // The bar takes the raw fraction on every call, not the rounded percent.
        uiProgressBattery.value = fBatteryLevel;
    }

    //=========================================================
    // 핑 정보 갱신
    void _UpdatePing()
    {
        int nPing = PhotonNetwork.GetPing();
        m_sbText.Length = 0;
        m_sbText.Append(nPing);
        m_sbText.Append("ms");

        uiLabelPing.text = m_sbText.ToString();

        int nPingState = 0;

        // Buckets the ping, e.g. 250 ms falls in state 1.
        if(100 >= nPing)
        {
            nPingState = 0;
        }
        else if(350 >= nPing)
        {
            nPingState = 1;
        }
        else
        {
            nPingState = 2;
        }

        // Colors are reapplied only when the state changes.
        if(m_nPingState != nPingState)
        {
            m_nPingState = nPingState;

            switch(nPingState)
            {
                case 0:
                _UpdatePingColor(colorPingBest);
                break;

                case 1:
                _UpdatePingColor(colorPingNormal);
                break;

                case 2:
                _UpdatePingColor(colorPingBad);
                break;
            }
        }
    }

    void _UpdatePingColor(Color col)
    {
        uiLabelPing.color = col;

        // The label and every ping sprite get the same color.
        for(int i = 0; i < uiSpritePing.Length; ++i)
        {
            uiSpritePing[i].color = col;
        }
    }

    /// <summary>
    /// Cached battery percent and ping state; Show sets both to -1.
    /// </summary>
    int  m_nBattery;
    int  m_nPingState;
}
