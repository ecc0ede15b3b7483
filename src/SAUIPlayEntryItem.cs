/*
 * Draws one player's card on the entry screen, with an Antenna team layout and a Blackout layout
 * in the same object. Setting map stores the type and activates the matching layout. character and
 * nickname write to the widgets of the stored layout, so map must be set before them. weapon and
 * team only touch Antenna widgets, and isMine only Blackout ones.
 */
using UnityEngine;

public class SAUIPlayEntryItem : GUIBase
{
#region Variables
    public GameObject goTeamBattle;
    public GameObject goBlackout;

    [Header("Antenna")]
    public GameObject   goTeamBlue;
    public GameObject   goTeamRed;
    public UILabel      uiLabelAntennaName;
    public UITexture    uiTextureAntennaChar;
    public UITexture    uiTextureAntennaWeapon;
    
    [Header("Blackout")]
    public GameObject   goOther;
    public GameObject   goMe;
    public UILabel      uiLabelBlackoutName;
    public UITexture    uiTextureBlackoutChar;

    private SACSVMap.E_TYPE     m_eMap      = SACSVMap.E_TYPE.Total;
#endregion Variables

#region Properties
    public SACSVMap.E_TYPE map
    {
        get { return m_eMap; }
        set { 
            m_eMap = value;
            // For map types other than Blackout and Antenna, the value is stored but both roots
            // keep their state; character and nickname then change nothing.
            switch (value)
            {
            case SACSVMap.E_TYPE.Blackout:
                goBlackout.SetActive(true);
                goTeamBattle.SetActive(false);
                break;

            case SACSVMap.E_TYPE.Antenna:
                goBlackout.SetActive(false);
                goTeamBattle.SetActive(true);
                break;
            }
        }
    }

    public string character
    {
        set {
            switch(map)
            {
            case SACSVMap.E_TYPE.Antenna:
                // value is a resource path loaded through GResources and shown as the portrait.
                uiTextureAntennaChar.mainTexture = GResources.Load<Texture>(value);
                break;

            case SACSVMap.E_TYPE.Blackout:
                uiTextureBlackoutChar.mainTexture = GResources.Load<Texture>(value);
                break;
            }
        }
    }

    public string weapon
    {
        set {
            uiTextureAntennaWeapon.mainTexture = GResources.Load<Texture>(value);
        }
    }

    public string nickname
    {
        set {
            switch(map)
            {
            case SACSVMap.E_TYPE.Antenna:
                uiLabelAntennaName.text = value;
                break;

            case SACSVMap.E_TYPE.Blackout:
                uiLabelBlackoutName.text = value;
                break;
            }
        }
    }

    public bool isMine
    {
        set {
            // Exactly one of the two frames stays active, marking the local player's card.
            goOther.SetActive(!value); 
            goMe.SetActive(value);
        }
    }

    public PunTeams.Team team
    {
        set {
            switch(value)
            {
            case PunTeams.Team.blue:
                goTeamBlue.SetActive(true);
                goTeamRed.SetActive(false);
                // Colour components are given as 0-255 values divided by 255, because Color takes
                // channels in the 0-1 range.
                uiLabelAntennaName.effectColor = new Color(36.0f / 255.0f, 112.0f / 255.0f, 168.0f / 255.0f);
                break;

            case PunTeams.Team.red:
                goTeamBlue.SetActive(false);
                goTeamRed.SetActive(true);
                uiLabelAntennaName.effectColor = new Color(179.0f / 255.0f, 34.0f / 255.0f, 37.0f / 255.0f);
                break;
            }
        }
    }
#endregion Properties
}
