/*
 * Popup shown to a user who received a team invite from ownerID. On show it greys the inviter's
 * item in SAUITeamMake, starts a countdown from MATCH_TIME_INVITE_WAIT and plays a sound. Update
 * waits until the inviter's friend data can be found, plays the entry tweens and shows the name,
 * then counts down and closes at zero. OK joins the owner's team, sends accept and opens
 * SAUITeamMakePopup; Cancel sends reject. Both play the tweens in reverse, and OnEndTweenAnimation
 * hides the popup when a reverse ends. Hiding clears ownerID and the cached data.
 */
using UnityEngine;

// 같이할 사람 초대하기
//
public class SAUITeamMakeInvite : GUIBase
{
    public UILabel      uiLabelNickName;
    public UILabel      uiLabelTime;
    public TweenAlpha   tweenAlpha;
    public TweenPosition tweenPos;

    // 초대자 UID
    public string ownerID { get; set; }

    // 맵 ID
    private int m_nMapID = 0;
    public int mapID
    {
        get { return m_nMapID; }
        set { m_nMapID = value; }
    }

    // 초대자 정보
    private SAFriendManager.S_Data m_stData = null;
    /// <summary>
    /// Looks up the inviter lazily and caches the result; while FindData returns null, every access
    /// tries again.
    /// </summary>
    public SAFriendManager.S_Data data
    {
        get
        {
            if(null == m_stData)
                m_stData = GSingletonMono<SAFriendManager>.Inst.FindData(ownerID);

            return m_stData;
        }
    }

    //-------------------------------------------------------------------------
    private float m_fTime = 0f;

    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------

    public override void Awake()
    {
        base.Awake();

        // Sets the popup's parent to the top UI transform.
        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    //-------------------------------------------------------------------------

    // 보여집니다
    public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
    {
        if(!base.Show(IsShow, ePopup, eType))
            return false;

        if(IsShow)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetInvitePopup(ownerID, true);

            // The tweens stay off until the inviter's data is found and Update starts them.
            tweenAlpha.enabled = false;
            tweenPos.enabled = false;
            // The countdown in seconds comes from the config table.
            m_fTime = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_TIME_INVITE_WAIT);

            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.INVITE_GAME),
                                                    false, null, true, 0f, false, 1f, 100f, 1f);
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetInvitePopup(ownerID, false);
            // Clearing both makes the next invite look up its own inviter instead of reusing this
            // one.
            ownerID = string.Empty;
            m_stData = null;
        }

        return true;
    }

    //-------------------------------------------------------------------------

    void Update()
    {
        // Unscaled time keeps the countdown running whatever Time.timeScale is, and it runs during
        // the data wait as well.
        m_fTime -= Time.unscaledDeltaTime;

        // The field is checked directly: the data getter fills it, so this branch runs only until
        // the first successful lookup, and later frames take the countdown branch.
        if(null == m_stData)
        {
            // 초대자 정보 표시
            if(null != data)
            {
                tweenAlpha.PlayForward();
                tweenAlpha.ResetToBeginning();
                tweenPos.PlayForward();
                tweenPos.ResetToBeginning();

                uiLabelNickName.text = data.nickName;
            }
        }
        else
        {
            // The label shows whole seconds floored at zero: 4.7 shows "(4)" and -0.2 shows "(0)".
            uiLabelTime.text = string.Format("({0})", (int)Mathf.Max(0, m_fTime));

            if(0 >= m_fTime)
            {
                Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
        }
    }

    //-------------------------------------------------------------------------

    // 수락 버튼 클릭
    public void OnClickOK()
    {
        // Clicks are ignored while either tween is running, so the buttons cannot act during the
        // entry animation or again once the exit has started.
        if (tweenAlpha.enabled || tweenPos.enabled)
            return;

        // 현재 팀원 구성 씬에 있다면 로비로 돌아가라
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.TeamMake ||
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.ModeSelect)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().OnClickBack();
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
        }

        // The inviter becomes the team owner, and both the local user and the owner are added to
        // the team before the accept is sent.
        GSingletonMono<SAFriendManager>.Inst.teamOwnerID = ownerID;

        GSingletonMono<SAFriendManager>.Inst.AddTeam(SAWeb.UID);
        GSingletonMono<SAFriendManager>.Inst.AddTeam(GSingletonMono<SAFriendManager>.Inst.teamOwnerID);

        GSingletonMono<SAWebSocketManager>.Inst.SendPartyInviteAccept(GSingletonMono<SAFriendManager>.Inst.teamOwnerID);

        // The reverse tweens end in OnEndTweenAnimation, which hides the popup.
        tweenAlpha.PlayReverse();
        tweenPos.PlayReverse();

        // 팝업 표시
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = m_nMapID;
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                                                false, null, true, 0f, false, 1f, 100f, 1f);
    }

    // 거부 버튼 클릭
    public void OnClickCancel()
    {
        if (tweenAlpha.enabled || tweenPos.enabled)
            return;

        // Only a reject is sent; the team state in the friend manager is not changed here.
        GSingletonMono<SAWebSocketManager>.Inst.SendPartyInviteReject(ownerID);

        tweenAlpha.PlayReverse();
        tweenPos.PlayReverse();

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                                                false, null, true, 0f, false, 1f, 100f, 1f);
    }

    // 창 연출 종료
    public void OnEndTweenAnimation()
    {
        // Only the end of a reverse play hides the popup; the end of the forward entry leaves it
        // shown.
        if (tweenPos.direction == AnimationOrTween.Direction.Reverse)
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }
}
