/*
 * Language picker shown from the options popup. Show marks the toggle for the current Localization
 * language, and clicks only record the choice in m_eLanguage. The choice is applied when the popup
 * hides: if it differs from the current language, Localization switches and the SAUIOption label
 * is updated.
 */
using UnityEngine;

public class SAUIOptionLanguage : GUIBase 
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------
    public UIToggle[] uiToggleList;


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    SAUIOption.E_LANGUAGE m_eLanguage = SAUIOption.E_LANGUAGE.Total;


    //-------------------------------------------------------------
    // inline function
    //-------------------------------------------------------------
    // function
    public override void Awake()
    {
        base.Awake();

        // Parented under the tmTop transform of SAUIManager.
        this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            // If the current language does not parse into E_LANGUAGE, the catch marks the English
            // toggle instead.
            try
            {
                m_eLanguage = GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(Localization.language);
                uiToggleList[(int)m_eLanguage].Set(true, false);
            }
            catch(System.Exception)
            {
                uiToggleList[(int)SAUIOption.E_LANGUAGE.English].Set(true, false);
            }
        }
        else
        {
            if(m_eLanguage != SAUIOption.E_LANGUAGE.Total)
            {
                try
                {
                    // The choice is compared by parsed value, so closing without a change does
                    // nothing.
                    if(m_eLanguage != GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(Localization.language))
                    {
                        Localization.language = m_eLanguage.ToString();
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().language = m_eLanguage;
                    }
                }
                catch(System.Exception)
                {
                    uiToggleList[(int)SAUIOption.E_LANGUAGE.English].Set(true, false);
                }
            }
        }

        return true;
    }
    


    // 언어 체인지
    public void OnClickSelect(string index)
    {
        try
        {
            // index carries the enum name from the button; a parse that throws leaves the previous
            // choice in place.
            m_eLanguage = GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(index);
        }
        catch(System.Exception)
        {
        }
    }

    // 팝업 닫기 버튼
    public void OnClickClose()
    {
        Show(false, E_POPUP_TYPE.Total);
    }
}
