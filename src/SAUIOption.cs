/*
 * Runs the options popup, which holds sound, auto-target and language settings, the version text,
 * and links for reporting and the community page. Showing it also drives the screen fade,
 * SAUIManager registration and the ad banner. It reads current values from the sound and user
 * managers into the toggles and lays out extra lobby buttons when the lobby state is shown. Toggle
 * clicks write straight back to those managers. Hiding closes the language sub-popup, which
 * updates this panel through the language setter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SAUIOption : GUIBase
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------
    public enum E_LANGUAGE
    {
        Korean,
        English,
        Japanese,
        Chinese2,
        Total,
    }


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public UIToggle uiToggleBGM             = null;
    public UIToggle uiToggleSFX             = null;
    public UIToggle uiToggleAutoTarget      = null;
    public UIToggle uiToggleAutoTargetEnemy = null;
    public UIToggle uiToggleAutoTargetObject= null;
    public UILabel uiLabelVersion           = null;
    public UILabel uiLabelSelectLanguage    = null;
    public GameObject goInGame              = null;
    public GameObject goLobby               = null;
    public GameObject goButtonClose         = null;
    public Transform tmAnchor               = null;

    /// <summary>
    /// Display names added in Awake in E_LANGUAGE order and indexed by the language setter.
    /// </summary>
    List<string> m_listLocalLanguage        = new List<string>();


    //-------------------------------------------------------------
    // inline function
    public E_LANGUAGE language
    {
        set
        {
            uiLabelSelectLanguage.text = m_listLocalLanguage[(int)value];
        }
    }


    //-------------------------------------------------------------
    // function
    public override void Awake()
    {
        base.Awake();

        uiLabelVersion.text = string.Format("v{0}", Application.version);
        m_listLocalLanguage.Add("한국어");
        m_listLocalLanguage.Add("English");
        m_listLocalLanguage.Add("日本語");
        m_listLocalLanguage.Add("繁體中文");

        _FitPosition();
        // _FitPosition runs once now and again on each resize reported by SAUIFitManager.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIOption>(this, IsShow, ePopup, true);
        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);

        if(true == IsShow)
        {
            // Set with false updates the toggle without firing its change notification, so opening
            // the panel does not write the settings back.
            uiToggleBGM.Set(!GSingletonMono<GSoundManager>.Inst.bgmMute, false);
            uiToggleSFX.Set(!GSingletonMono<GSoundManager>.Inst.sfxMute, false);
            uiToggleAutoTarget.Set(GSingletonMono<SAUserManager>.Inst.autoTarget, false);
            // Only the toggle matching the current auto-target type is turned on.
            if(SAUserManager.E_AUTO_TARGET.Enemy == GSingletonMono<SAUserManager>.Inst.autoTargetType)
                uiToggleAutoTargetEnemy.Set(true, false);
            else
                uiToggleAutoTargetObject.Set(true, false);

            // The current Localization language name is parsed into E_LANGUAGE to pick the label.
            language = GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(Localization.language);

            // In the lobby, both button groups show side by side and the close button moves right;
            // in game, only the centered in-game group shows.
            if(true == GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().isShow)
            {
                goInGame.transform.localPosition = new Vector3(-190f, 0f, 0f);
                goButtonClose.transform.localPosition = new Vector3(420f, 207f, 0f);
                goInGame.SetActive(true);
                goLobby.SetActive(true);
            }
            else
            {
                goInGame.transform.localPosition = new Vector3(0f, 0f, 0f);
                goButtonClose.transform.localPosition = new Vector3(230f, 207f, 0f);
                goInGame.SetActive(true);
                goLobby.SetActive(false);
            }
        }
        else
        {
            // Hiding the options also closes the language list, which is where a pending language
            // choice is applied.
            GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(false, E_POPUP_TYPE.Total);
        }

        return true;
    }

    void _FitPosition()
    {
        // Every ratio falls through to the same fixed anchor position.
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._18x9:
                break;
            default:
                break;
        }

        tmAnchor.localPosition = new Vector3(0f, 40f, 0f);
    }

    public void OnClickClose()
    {
        Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE)
            , false, null, true, 0f, false, 1f, 100f, 1f);
    }

    /////////////////////////////////////////////////////////////////
    public void OnClickBGM()
    {
        // Toggles hold an on state while the manager holds mute, hence the negation.
        GSingletonMono<GSoundManager>.Inst.bgmMute = !uiToggleBGM.value;
    }

    public void OnClickSFX()
    {
        GSingletonMono<GSoundManager>.Inst.sfxMute = !uiToggleSFX.value;
    }

    public void OnClickAutoTarget()
    {
        GSingletonMono<SAUserManager>.Inst.autoTarget = uiToggleAutoTarget.value;
    }

    public void OnClickAutoTargetEnemy()
    {
        GSingletonMono<SAUserManager>.Inst.autoTargetType = SAUserManager.E_AUTO_TARGET.Enemy;
    }

    public void OnClickAutoTargetObject()
    {
        GSingletonMono<SAUserManager>.Inst.autoTargetType = SAUserManager.E_AUTO_TARGET.Object;
    }

    public void OnClickCode()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIDeviceCode>().Show(true, E_POPUP_TYPE.Popup);
    }

    public void OnClickLanguage()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(true, E_POPUP_TYPE.Popup);
    }

    public void OnClickEmail()
    {
        string subject = "support@mail.example";
        // Subject and body are URL-escaped for the mailto link; the body appends the nickname,
        // device model and OS under the localized report text.
        string title = _EscapeURL(Localization.Get("TEXT_REPORT_TITLE"));
        string text = _EscapeURL(Localization.Get("TEXT_REPORT_DESC") + "\n" 
                + "\n"
                + "\n"
                + "________\n"
                + "Nickname : " + GSingletonMono<SAUserManager>.Inst.nickName + "\n"
                + "\n"
                + "Device Model : " + SystemInfo.deviceModel + "\n" 
                + "\n"
                + "Device OS : " + SystemInfo.operatingSystem + "\n"
                + "\n"
                + "________");

        Application.OpenURL("mailto:" + subject + "?subject=" + title + "&body=" + text);
    }

    public void OnClickCafe()
    {
        Application.OpenURL("https://www.facebook.com/examplegames");
    }

    string _EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
