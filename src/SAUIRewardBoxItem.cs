/*
 * Shows the user's box in one slot. The cell starts in one of four visual states and reacts to
 * clicks. Assigning `slot` fetches the box from `SAUserManager` and sets the icon, the time label
 * and the starting state. `Update` then polls the box each frame and moves the state as its timer
 * runs. Clicking a finished box shows `SAUIOpenBox`, sends a `BoxOpen` request and marks the slot
 * opened locally. The reply fills `SAUIOpenBox` with the rewards.
 */
using UnityEngine;

public sealed class SAUIRewardBoxItem : GUIBase
{
    public enum E_BOX_TYPE
    {
        Empty = 0,
        Ready,
        Openable,
        Opening,
        /// <summary>
        /// `Total` is never shown. It is the starting value of `m_eBoxType`, so the first
        /// assignment of any real state always passes the change test in `type` and updates the
        /// visuals.
        /// </summary>
        Total,
    }

    public UILabel     uiLabelFixedTime;
    public UILabel     uiLabelLeftTime;
    public UITexture   uiTextureIcon;

    public GameObject  goEmptyState;
    public GameObject  goInfo;

    public GameObject  goReadyState;
    public GameObject  goOpenableState;
    public GameObject  goOpeningState;

    private SAUserManager.S_Box m_stBox;
    private int                 m_nSlot;

    private E_BOX_TYPE          m_eBoxType = E_BOX_TYPE.Total;

    public int  slot
    {
        set
        {
            m_nSlot = value;

            // A null result means the slot has no box, so the cell shows the empty state and
            // `m_stBox` stays null.
            if ( null != (m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData(m_nSlot)) )
            {
                if ( m_stBox.isOpen )
                {
                    type = E_BOX_TYPE.Opening;
                }
                else
                {
                    type = E_BOX_TYPE.Ready;
                }

                SACSVBoxInfo.S_Data    st = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stBox.boxGrade);

                uiTextureIcon.mainTexture = GResources.Load<Texture>(string.Format("UI/Textures/Box/{0}", st.icon.value));
                // The fixed time label shows the box's time left at the moment the slot is
                // assigned.
                uiLabelFixedTime.text     = SAConfig.TimeToString(m_stBox.leftTime);
            }
            else
            {
                type = E_BOX_TYPE.Empty;
            }
        }
    }
    public SAUserManager.S_Box  boxData
    {
        // Fetches the box again when none is cached, which lets a slot that was empty pick up a
        // box added later. Only `OnLocalize` and `OnClickSelect` go through this getter.
        get
        {
            if ( null == m_stBox )
            {
                if ( null != (m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData(m_nSlot)) )
                {
                    if ( m_stBox.isOpen )
                    {
                        type = E_BOX_TYPE.Opening;
                    }
                    else
                    {
                        type = E_BOX_TYPE.Ready;
                    }

                    SACSVBoxInfo.S_Data    st = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stBox.boxGrade);

                    uiTextureIcon.mainTexture = GResources.Load<Texture>(string.Format("UI/Textures/Box/{0}", st.icon.value));
                }
                else
                {
                    type = E_BOX_TYPE.Empty;
                }
            }

            return (m_stBox);
        }
    }


    public E_BOX_TYPE   type
    {
        get { return (m_eBoxType); }
        set
        {
            // State objects are toggled only on an actual change. This keeps the per-frame
            // assignments from `Update` cheap.
            if ( m_eBoxType != value )
            {
                m_eBoxType = value;

                switch ( m_eBoxType )
                {
                case E_BOX_TYPE.Empty:
                    goEmptyState.SetActive(true);
                    goInfo.SetActive(false);

                    goReadyState.SetActive(false);
                    goOpenableState.SetActive(false);
                    goOpeningState.SetActive(false);
                    break;

                case E_BOX_TYPE.Ready:
                    goEmptyState.SetActive(false);
                    goInfo.SetActive(true);

                    goReadyState.SetActive(true);
                    goOpenableState.SetActive(false);
                    goOpeningState.SetActive(false);
                    break;

                case E_BOX_TYPE.Openable:
                    goEmptyState.SetActive(false);
                    goInfo.SetActive(true);

                    goReadyState.SetActive(false);
                    goOpenableState.SetActive(true);
                    goOpeningState.SetActive(false);
                    break;

                case E_BOX_TYPE.Opening:
                    goEmptyState.SetActive(false);
                    goInfo.SetActive(true);

                    goReadyState.SetActive(false);
                    goOpenableState.SetActive(false);
                    goOpeningState.SetActive(true);
                    break;
                }
            }
        }
    }

    public override void OnLocalize()
    {
        base.OnLocalize();

        // After a language change, only a closed box waiting to start has its fixed time label
        // re-rendered.
        if ( (null != boxData) && (E_BOX_TYPE.Ready == m_eBoxType) )
        {
            uiLabelFixedTime.text  = SAConfig.TimeToString(m_stBox.leftTime);
        }
    }

    /// <summary>
    /// Reads the cached `m_stBox` without fetching it again. An open box with 0 or fewer seconds
    /// left becomes `Openable`. An open box with time left shows `Opening` and a countdown that is
    /// refreshed every frame.
    /// </summary>
    void    Update()
    {
        if ( null == m_stBox )
        {
            type = E_BOX_TYPE.Empty;
            return;
        }

        if ( m_stBox.isOpen )
        {
            if ( 0 >= m_stBox.leftTime )
            {
                type = E_BOX_TYPE.Openable;
            }
            else
            {
                type = E_BOX_TYPE.Opening;
                uiLabelLeftTime.text = SAConfig.TimeToString(m_stBox.leftTime);
            }
        }
        else
        {
            type = E_BOX_TYPE.Ready;
        }
    }

    //! Listener
    public void OnClickSelect()
    {
        if ( null != boxData )
        {
            // Only an opened box whose timer has run out is opened here. Any other box shows its
            // info popup.
            if ( (true == m_stBox.isOpen) && (0 >= m_stBox.leftTime) )
            {
                // The grade is set before the popup is shown. The reward list is filled later,
                // when the `BoxOpen` reply arrives in `OnWebResponseBoxOpenCB`.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

                SAWeb.Request<NetBase.BoxOpen.Req>(OnWebResponseBoxOpenCB, new NetBase.BoxOpen.Req(m_nSlot));

                // The slot is marked opened in `SAUserManager` right after the request is sent,
                // before the reply comes back.
                GSingletonMono<SAUserManager>.Inst.OpenBox(m_nSlot);
            }
            else
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().slot = m_nSlot;
                GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().Show(true, E_POPUP_TYPE.Popup);
            }
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_SHOW_TO_GET_BOX");
        }
    }

    private void OnWebResponseBoxOpenCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        NetBase.BoxOpen.Ack ack = null;

        switch ( SAWeb.Response<NetBase.BoxOpen.Ack>(req, resp, out ack) )
        {
        case SAWeb.E_RESPONSE.Success:
            {
                // The popup is cleared first, then given the type and grade from the reply. Gold
                // and cash are always added, with id 0.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type  = (NetBase.E_BOX_TYPE)ack.Rewards.Type;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ack.Rewards.Grade;
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);

                    // A piece group is added only when both the group and its id array are
                    // present. Its id, count and `Recv` arrays are passed together.
                    if ( null != ack.Rewards.Chars && null != ack.Rewards.Chars.Id )
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char,    ack.Rewards.Chars.Id,    ack.Rewards.Chars.Cnt,    ack.Rewards.Chars.Recv);
                    }
                    if ( null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id )
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
                    }
                    if ( null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id )
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon,  ack.Rewards.Weapons.Id,  ack.Rewards.Weapons.Cnt,  ack.Rewards.Weapons.Recv);
                    }
                }
                // Called after all items are added. Opening a box also adds 1 to the `OpenBox`
                // quest target.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

                GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
            }
            break;

        case SAWeb.E_RESPONSE.Local:
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type  = NetBase.E_BOX_TYPE.Normal;
                // For a `Local` result, the popup is filled with fixed values: normal type, this
                // slot's grade, set gold and cash, and three characters.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold,   0, 12345);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash,   0, 67);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char,   1, 1);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char,   2, 2);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char,   3, 3);
                }
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxFinalizer();

                GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
            }
            break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            // Server, web and JSON failures disconnect using the request's URI. Any other result
            // is ignored.
            SAWeb.Disconnect(req.Uri.ToString());
            break;

        default:
            break;
        }
    }
}
