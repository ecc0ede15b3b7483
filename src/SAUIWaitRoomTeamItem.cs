/*
 * Shows one team member's row in the wait room: a nickname, a character or costume icon with its
 * level, and a weapon icon with its level, each looked up by id in the CSV tables. The combined
 * SetData sets the name first, then the character part, then the weapon part. Each part can also
 * be refreshed on its own through its own overload.
 */
using SAData;
using UnityEngine;

/// <summary>
/// 대기실 팀 정보 표시 목록
/// </summary>
public class SAUIWaitRoomTeamItem : SAUIWaitRoomPlayerItem
{
    public UILabel uiLabelCharLevel;
    public UILabel uiLabelWeaponLevel;
    public UITexture uiTextureCharIcon;
    public UITexture uiTextureWeaponIcon;
    
    public void SetData(string nickName, int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int WeaponLevel)
    {
        SetData(nickName);
        SetData(charID, charLevel, costumeID, costumeLevel);
        SetData(weaponID, WeaponLevel);
    }

    public void SetData(int charID, int charLevel, int costumeID, int costumeLevel)
    {
        // A costume id of 0 selects the character's icon and charLevel; any other id uses the
        // costume's icon and costumeLevel, and charLevel is then ignored.
        if(costumeID == 0)
        {
            var _charCSV = GSingleton<SACSVManager>.Inst.character.GetData(charID);

            // A level of 0 or below clears the label, so passing 0 hides the level; a level of 3
            // shows "Lv.3".
            if(0 < charLevel)
            {
                uiLabelCharLevel.text = string.Format("Lv.{0}", charLevel);
            }
            else
            {
                uiLabelCharLevel.text = string.Empty;
            }

            uiTextureCharIcon.mainTexture = GResources.Load<Texture>(_charCSV.icon.value);            
        }
        else
        {
            var _costumeCSV = GSingleton<SACSVManager>.Inst.costume.GetData(costumeID);

            if (0 < costumeLevel)
            {
                uiLabelCharLevel.text = string.Format("Lv.{0}", costumeLevel);
            }
            else
            {
                uiLabelCharLevel.text = string.Empty;
            }

            uiTextureCharIcon.mainTexture = GResources.Load<Texture>(_costumeCSV.icon.value);   
        }

        
    }

    /// <summary>
    /// Same rule as the character part: a weapon level of 0 or below leaves the label empty, while
    /// the icon is still loaded.
    /// </summary>
    public void SetData(int weaponID, int weaponLevel)
    {
        var _weaponCSV = GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);

        if (0 < weaponLevel)
        {
            uiLabelWeaponLevel.text = string.Format("Lv.{0}", weaponLevel);
        }
        else
        {
            uiLabelWeaponLevel.text = string.Empty;
        }

        uiTextureWeaponIcon.mainTexture = GResources.Load<Texture>(_weaponCSV.icon.value);        
    }
}
