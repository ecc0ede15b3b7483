/*
 * Shared key strings for player and room property tables, plus the room-state values stored under
 * RoomState, so every writer and reader of those tables uses the same names.
 */
using UnityEngine;
using SAData;

public class SAProperties {
    #region Const

    public const string UserLevel = "UL";
    public const string CharID = "CRI";
    public const string CharLevel = "CRL";
    public const string CostumeID = "CTI";
    public const string CostumeLevel = "CTL";
    public const string WeaponID = "WPI";
    public const string WeaponLevel = "WPL";
    public const string ArenaGrade = "AG";
    public const string MapID = "MapId";
    public const string Team = "Team";
    public const string WinTeam = "WinTeam";
    public const string RoomState = "RS";

    #endregion
    #region Enum

    /// <summary>
    /// None is 0, MatchSettingEnter 1, RoomUpdateTime 2; Total marks the end of the range.
    /// </summary>
    public enum E_ROOM_STATE : int {
        None = 0,
        MatchSettingEnter,
        RoomUpdateTime,
        Total
    }

    #endregion
}
