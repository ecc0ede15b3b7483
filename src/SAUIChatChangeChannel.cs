/*
 * A popup for switching the chat channel. Show drives the screen fade, the manager registration
 * and the banner along with the base show, and fills the input with the current channel from the
 * web socket manager. OnClickChangeChannel checks the typed number, asks the socket manager to
 * switch only when the number differs, and closes.
 */
using UnityEngine;

public class SAUIChatChangeChannel : GUIBase
{
    public UIInput uiInputChannel;
    public UILabel uiLabelNowChannel;
    public UILabel uiLabelInput;

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // If the base refuses the show or hide, none of the fade, banner or field updates run and
        // false is returned.
        if (!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIChatChangeChannel>(this, IsShow, ePopup, true);
        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);

        // This also runs on hide, so a number typed and then cancelled is replaced by the current
        // channel before the next opening.
        uiInputChannel.value = uiLabelInput.text = GSingletonMono<SAWebSocketManager>.Inst.channelIndex.ToString();

        if (IsShow)
        {
            uiLabelNowChannel.text = string.Format(Localization.Get("TEXT_CHAT_NOW_CHANNEL"), 
                                                   GSingletonMono<SAWebSocketManager>.Inst.channelIndex);
        }

        return true;
    }

    public void OnClickChangeChannel()
    {
        // Without a UID or session key the click does nothing, and the popup stays open.
        if (string.IsNullOrEmpty(SAWeb.UID) || string.IsNullOrEmpty(SAWeb.SESSION_KEY))
        {
            return;
        }

        // The number is read from the label text, not from the input's value.
        int nChannel = GValueParse.IntParse(uiLabelInput.text);

        // Zero (also what an empty or non-numeric entry reads as) or a negative entry shows an
        // error and puts 1 in the field.
        if (0 >= nChannel)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CHAT_CHANNEL_ERROR"));

            nChannel = 1;
            uiInputChannel.value = uiLabelInput.text = nChannel.ToString();
            return;
        }
        
        // Choosing the channel already in use sends no request, but the popup still closes and the
        // click sound still plays.
        if (GSingletonMono<SAWebSocketManager>.Inst.channelIndex != nChannel)
        {
            GSingletonMono<SAWebSocketManager>.Inst.SendChangedChannel(nChannel);
        }
        
        Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                                               false,
                                               null);   // 특정객체 연결되지 않도록 null
    }

    public void OnClickClose()
    {
        Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        
        // SOUND : 버튼음
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON),
                                               false,
                                               null);   // 특정객체 연결되지 않도록 null
    }
}
