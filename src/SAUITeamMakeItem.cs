/*
 * One row in the team-making screen, used both as a friend row and as a team slot. The state
 * setter switches backgrounds and buttons, and for most states the result depends on _IsTeamItem,
 * which is true when no uiChildItem is linked. Inviting on a friend row starts _OnInvokeInvite
 * once per second to count down m_fTime; on timeout it unlinks any child and goes back to Invite.
 * The data override fills the row from the local user when the state is My. OnClickInvite and
 * OnClickOut send the party messages and call into SAUITeamWait and SAUITeamMake.
 */
using UnityEngine;

public class SAUITeamMakeItem : SAUIFriendItemBase
{
    // UI
    public GameObject goButtonInvite;
    public GameObject goButtonInviting;
    public GameObject goButtonInviteDone;
    public GameObject goBgFriend;
    public GameObject goBgTeam;
    public GameObject goBgInvitable;
    public GameObject goBgTeamInviting;
    public UILabel uiLabelInviteTime;
    public UISprite uiSpriteButton;
    public UIProgressBar uiProgressBar;
    public UIButtonScale uiButtonScale;

    // 내부 변수
    private float           m_fTime = 0.0f;

    // 친구의 사이드 팀원
    public SAUITeamMakeItem uiChildItem { get; set; }

    //-------------------------------------------------------------------------

    // 상태
    public enum E_STATE
    {
        Empty,      // 없음
        Invite,     // 초대
        Inviting,   // 초대중
        Match,      // 게임중
        Wait,       // 시작대기
        My,         // 나의
        Total,
    };

    /// <summary>
    /// Starting at Total means the first assignment of any real state passes the change check and
    /// sets up the visuals.
    /// </summary>
    private E_STATE m_eState = E_STATE.Total;
    public E_STATE state
    {
        get { return m_eState; }
        set
        {
            if(m_eState != value)
            {
                m_eState = value;

                // The button scales on press only in Invite.
                uiButtonScale.enabled = (E_STATE.Invite == m_eState);

                switch(m_eState)
                {
                // Empty changes only team slots, turning them into a blank invitable background;
                // friend rows keep their look.
                case E_STATE.Empty:
                    if(_IsTeamItem())
                    {
                        goInfo.SetActive(false);
                        goButtonInvite.SetActive(false);
                        goButtonInviteDone.SetActive(false);
                        goButtonInviting.SetActive(false);

                        goBgInvitable.SetActive(true);      // 초대 가능
                        goBgFriend.SetActive(false);
                        goBgTeam.SetActive(false);
                        goBgTeamInviting.SetActive(false);
                        goDataRequest.SetActive(false);

                        CancelInvoke("_OnInvokeInvite");
                    }
                    break;
                case E_STATE.Invite:
                    goBgInvitable.SetActive(false);
                    goBgFriend.SetActive(true);
                    goBgTeam.SetActive(false);
                    goBgTeamInviting.SetActive(false);
                    goButtonInvite.SetActive(true);     // 초대하기
                    goButtonInviting.SetActive(false);
                    goButtonInviteDone.SetActive(false);
                    goInfo.SetActive(true);

                    // Leaving Invite-related states stops any running countdown.
                    CancelInvoke("_OnInvokeInvite");
                    break;
                case E_STATE.Inviting:
                    // A team slot only changes its backgrounds; only friend rows start the
                    // countdown.
                    if(_IsTeamItem())
                    {
                        goBgFriend.SetActive(false);
                        goBgTeam.SetActive(true);
                        goBgTeamInviting.SetActive(true);
                        goBgInvitable.SetActive(false);
                        goInfo.SetActive(true);
                    }
                    else
                    {
                        goBgInvitable.SetActive(false);
                        goBgFriend.SetActive(true);
                        goBgTeam.SetActive(false);
                        goButtonInvite.SetActive(false);    // 초대중
                        goButtonInviting.SetActive(true);
                        goButtonInviteDone.SetActive(false);
                        goInfo.SetActive(true);

                        // The first tick runs at once, then every second.
                        InvokeRepeating("_OnInvokeInvite", 0, 1f);
                    }
                    break;
                // Match sets only the button scale above and changes nothing else.
                case E_STATE.Match:
                    break;
                case E_STATE.Wait:
                    if(_IsTeamItem())
                    {
                        goBgTeamInviting.SetActive(false);
                        goDataRequest.SetActive(false);
                    }
                    else
                    {
                        goButtonInvite.SetActive(false);        // 초대완료
                        goButtonInviting.SetActive(false);
                        goButtonInviteDone.SetActive(true);
                        goBgTeamInviting.SetActive(false);

                        // A friend row whose invite was accepted stops its countdown and shows the
                        // done button.
                        CancelInvoke("_OnInvokeInvite");
                    }
                    break;
                case E_STATE.My:
                    if(_IsTeamItem())
                    {
                        goBgInvitable.SetActive(false);
                        goBgFriend.SetActive(false);
                        goBgTeam.SetActive(true);
                        goBgTeamInviting.SetActive(false);
                        goDataRequest.SetActive(false);
                    }
                    break;
                }
            }
        }
    }

    // 팀 아이템인지 여부
    private bool _IsTeamItem()
    {
        // True when no child is linked.
        return (null == uiChildItem);
    }

    // 초대 대기시간
    private void _OnInvokeInvite()
    {
        // Each tick takes one second off while time remains. With 10 seconds the first tick shows
        // "(9)", the tenth shows "(0)", and the eleventh, about ten seconds after the start, times
        // out.
        bool bTimeout = (0.0f >= m_fTime);

        if(!bTimeout)
        {
            m_fTime -= 1.0f;
            uiLabelInviteTime.text = string.Format("({0})", m_fTime);
        }
        else
        {
            // 팀원에게 초대 대기취소 알림 (팀원한테만 하면 알아서 좌우로 퍼진다)
            if(null != uiChildItem)
            {
                // Calls SetTeamInviteReject with this row's own uid, which resets the row that uid
                // maps to and empties its child before the link is cleared here.
                GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamInviteReject(uid);
                uiChildItem = null;
            }

            state = E_STATE.Invite;
        }
    }

    //-------------------------------------------------------------------------

    public override SAFriendManager.S_Data data
    {
        get
        {
            return base.data;
        }
        set
        {
            // 나의 결과일 경우
            if(E_STATE.My == m_eState)
            {
                int arenaGrade = GSingletonMono<SAUserManager>.Inst.arenaGrade;
                // The arena grade row is taken from the user manager's current grade and gives the
                // grade name key and icon.
                SACSVArenaGrade.S_Data arenaData = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(arenaGrade);

                uiLabelUserLevel.text = string.Format("Lv.{0}", GSingletonMono<SAUserManager>.Inst.level.ToString());
                uiLabelName.text = GSingletonMono<SAUserManager>.Inst.nickName;
                uiLabelWinPoint.text = string.Format("{0:N0}", GSingletonMono<SAUserManager>.Inst.winPoint);
                uiLocalizeArenaGrade.setKey = arenaData.name.value;
                uiSpriteGrade.spriteName = arenaData.icon.value;
                goInfo.SetActive(true);
                goDataRequest.SetActive(false);
            }
            else
            {
                // Every other state passes the value to the base class.
                base.data = value;
            }
        }
    }

    //-------------------------------------------------------------------------

    // 초대 버튼 클릭
    public void OnClickInvite()
    {
        // 회색상태이면 초대불가
        if(Mathf.Approximately(uiSpriteButton.grayscale, 1f))
            return;

        // Only a row in Invite can send an invite.
        if(state == E_STATE.Invite)
        {
            // 리턴값이 실패 하면 처리하지 않습니다
            if(false == GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().SetTeamInviteRequest(this))
                return;

            // The countdown length comes from the same config entry the invite popup uses.
            m_fTime = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_TIME_INVITE_WAIT);

            GSingletonMono<SAWebSocketManager>.Inst.SendPartyInvite( uid
                , GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
        }
    }

    // 추방 버튼 클릭
    public void OnClickOut()
    {
        // Sends the kick for this uid, then SetTeamOut resets the row to Invite and unlinks and
        // empties its child.
        GSingletonMono<SAWebSocketManager>.Inst.SendPartyKickOut(uid);
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamOut(uid);
    }
}
