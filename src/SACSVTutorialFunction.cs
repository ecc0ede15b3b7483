/*
 * Loads tutorial function definitions, one S_Data per id, where type names the kind of function
 * and the other columns carry its settings. OnCallback, registered in the constructor, reads every
 * column of a row and adds the struct under its id. GetData and hashList read that table, and
 * Release clears it.
 */
using UnityEngine;

public class SACSVTutorialFunction : GCSVParser
{
    /// <summary>
    /// Members are numbered explicitly from 1 to 35, so 0 matches no member, and Total follows
    /// DefenceAttack at 36.
    /// </summary>
    public enum E_TYPE : int
    {
        CutScene            = 1,
        CharHP              = 2,
        CharMPTimeSpeed     = 3,
        CharSP              = 4,
        CharAutoSP          = 5,
        CharRespawnRoom     = 6,
        TargetPos           = 7,
        ShowUI              = 8,
        HintMessage         = 9,
        Indicator           = 10,
        CloseRoomTime       = 11,
        CloseRoom           = 12,
        CloseRoomNotice     = 13,
        RespawnHealBox      = 14,
        RespawnItemBox      = 15,
        GameResult          = 16,
        JoinRoom            = 17,
        CreateLikePoint     = 18,
        ItemBoxDropItem     = 19,
        DestroyAntenna      = 20,
        IndicatorLikePoint  = 21,
        EnableRocket        = 22,
        AntennaLike         = 23,
        CreateDummy         = 24,
        RoomOutChar         = 25,
        CloseRoomRestart    = 26,
        IndicatorWeaponItem = 27,
        DefenceInvincibility = 28,
        AtennaInvincibility  = 29,
        NickNameInput       = 30,
        SelectCostume       = 31,
        StopRespawnWeaponItem= 32,
        CreateWeaponItem    = 33,
        CharPos             = 34,
        DefenceAttack       = 35,
        Total,
    };

    /// <summary>
    /// One function's settings, copied out of the table on each GetData call. targetPos, uiPos and
    /// charPos are plain Vector3 values rather than GCryptValue, each assembled from three axis
    /// columns.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<E_TYPE>              type;
        public GCryptValue<float>               charHPRate;
        public GCryptValue<float>               charMPTimeSpeed;
        public GCryptValue<int>                 charSP;
        public GCryptValue<bool>                charAutoSP;
        public GCryptValue<int>                 charID;
        public GCryptValue<int>                 weaponID;
        public Vector3                          targetPos;
        public GCryptValue<string>              prefabTargetPos;
        public GCryptValue<bool>                showUIState;
        public GCryptValue<string>              showUIObjectName;
        public GCryptValue<float>               showUIDuration;
        public GCryptValue<string>              hintMsgTexture;
        public GCryptValue<string>              hintMsgText;
        public Vector3                          uiPos;

        public GCryptValue<int>                 roomIndex;
        public GCryptValue<int>                 mapID;

        public GCryptValue<bool>                enableCreateLikePoint;
        public GCryptValue<int>                 itemBoxItemID;
        public GCryptValue<bool>                enableUseRocket;
        public GCryptValue<bool>                enableAntennaLike;
        public GCryptValue<bool>                enableRespawnHealBox;
        public GCryptValue<bool>                enableRespawnItemBox;
        public GCryptValue<bool>                enableInvincibility;
        public Vector3                          charPos;

        public GCryptValue<bool>                enableDefenceAttack;
    };

    /// <summary>
    /// hashList returns this same dictionary, so callers can enumerate every function row or change
    /// the live table.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, S_Data>      m_hashList;
    public  System.Collections.Generic.Dictionary<int, S_Data>      hashList    { get { return m_hashList; } }

    public SACSVTutorialFunction()
    {
        m_hashList = new System.Collections.Generic.Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }
    ~SACSVTutorialFunction() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(System.Collections.Generic.Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value                   = GetItem_Int(hashValue, "id");
        // OnCallback never branches on type, so rows of every type fill all fields from whatever
        // their columns hold.
        data.type.value                 = GetItem_Enum<E_TYPE>(hashValue, "type");

        data.charHPRate.value           = GetItem_Float(hashValue, "char_hp_rate");
        data.charMPTimeSpeed.value      = GetItem_Float(hashValue, "char_mp_time_speed");
        data.charSP.value               = GetItem_Int(hashValue, "char_sp");
        data.charAutoSP.value           = GetItem_Bool(hashValue, "char_auto_sp");

        data.charID.value               = GetItem_Int(hashValue, "char_id");
        data.weaponID.value             = GetItem_Int(hashValue, "weapon_id");

        // Each position is written one axis at a time straight into the struct's Vector3; columns
        // target_pos_x, target_pos_y and target_pos_z of 1.5, 0 and -2 give (1.5, 0, -2).
        data.targetPos.x                = GetItem_Float(hashValue, "target_pos_x");
        data.targetPos.y                = GetItem_Float(hashValue, "target_pos_y");
        data.targetPos.z                = GetItem_Float(hashValue, "target_pos_z");

        data.prefabTargetPos.value      = GetItem_Str(hashValue, "prefab_target_pos");

        data.showUIState.value          = GetItem_Bool(hashValue, "show_ui_state");
        data.showUIObjectName.value     = GetItem_Str(hashValue, "show_ui_object_name");
        data.showUIDuration.value       = GetItem_Float(hashValue, "show_ui_duration");

        data.uiPos.x                    = GetItem_Float(hashValue, "ui_pos_x");
        data.uiPos.y                    = GetItem_Float(hashValue, "ui_pos_y");
        data.uiPos.z                    = GetItem_Float(hashValue, "ui_pos_z");

        data.hintMsgTexture.value       = GetItem_Str(hashValue, "hint_message_texture");
        data.hintMsgText.value          = GetItem_Str(hashValue, "hint_message_text");

        // Shifts the one-based room_index column to a zero-based index, so 1 becomes 0 and a
        // column value of 0 is stored as -1.
        data.roomIndex.value            = GetItem_Int(hashValue, "room_index") - 1;
        data.mapID.value                = GetItem_Int(hashValue, "map_id");

        data.enableCreateLikePoint.value= GetItem_Bool(hashValue, "enabld_create_like_point");
        data.itemBoxItemID.value        = GetItem_Int(hashValue, "itembox_item_id");
        data.enableUseRocket.value      = GetItem_Bool(hashValue, "enabld_use_rocket");
        data.enableAntennaLike.value    = GetItem_Bool(hashValue, "enabld_antenna_like");
        data.enableRespawnHealBox.value = GetItem_Bool(hashValue, "enabld_respawn_healbox");
        data.enableRespawnItemBox.value = GetItem_Bool(hashValue, "enabld_respawn_itembox");
        data.enableInvincibility.value  = GetItem_Bool(hashValue, "enabld_invincibility");
        data.charPos.x                  = GetItem_Float(hashValue, "char_pos_x");
        data.charPos.y                  = GetItem_Float(hashValue, "char_pos_y");
        data.charPos.z                  = GetItem_Float(hashValue, "char_pos_z");

        data.enableDefenceAttack.value  = GetItem_Bool(hashValue, "enabld_defence_attack");

        // Dictionary.Add throws ArgumentException on a second row with an id already loaded, so
        // ids must be unique.
        m_hashList.Add(data.id.value, data);
    }

    public S_Data   GetData(int id)
    {
        S_Data      retData;
        if(m_hashList.TryGetValue(id, out retData) == true)
        {
            return retData;
        }

        // Unknown ids give a default S_Data whose three Vector3 positions are all zero; with no
        // IsValidData here, hashList.ContainsKey tells a missing id apart.
        return new S_Data();
    }
}
