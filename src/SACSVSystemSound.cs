/*
 * Maps system sound ids, written as E_ID names in the id column, to the sound path in the same
 * row. OnCallBack, registered in the constructor, parses each row's id text into E_ID and stores
 * the sound column under it. GetData reads the result, and Release clears the map.
 */
using System.Collections.Generic;

public class SACSVSystemSound : GCSVParser
{
    public enum E_ID : int
    {
        NONE = 0,
        MENU_IN,
        MENU_OUT,
        BASIC_BUTTON,
        POPUP,
        ETC_POPUP,
        ETC_POPUP_CLOSE,
        SYSTEM_MESSGE,

        INVITE_GAME,

        BOX_DROP,
        BOX_OPEN_READY,
        BOX_OPEN,
        BOX_REWARD_FLY,
        BOX_GET_POTIN,
        BOX_GET_REWARD,

        LEVEL_UP_PROGRESS,
        LEVEL_UP_TEXT_POP,
        LEVEL_UP_STAT,

        USER_LEVEL_EXP_UP,

        LIKE_GET,
        LIKE_PROGRESS,
        LIKE_COMPLETE,

        ROCKET_COUNTDOWN,
        ROCKET_FIRE,
        ROCKET_BOOM,

        GAME_WIN,
        GAME_LOSE,
        GAME_DRAW,

        MODE_SELECT_BUTTON,
        MODE_BATTLE_SCHOOL,
        MODE_TEAM,
        MODE_TEAM_MATCH,

        INGAME_COUNTDOWN,
        INGAME_WARNING,

        TUTORIAL_POP,

        COUNT_INC,
        COUNT_INC_GOLD,

        TEAM_USER_INFO,
        TEAM_VS_EFFECT,
        TEAM_RESULT,
        TEAM_MVP,

        BATTLESCHOOL_USER_INFO,
        BATTLESCHOOL_START,

        ARENA_RANK_UP,

        TOTAL
    };

    /// <summary>
    /// Holds only ids whose rows were parsed and added; hashList exposes this same live dictionary.
    /// </summary>
    private Dictionary<E_ID, string>    m_hashPath;
    public   Dictionary<E_ID, string>   hashList   { get { return m_hashPath; } }

    public SACSVSystemSound()
    {
        m_hashPath = new Dictionary<E_ID, string>();
        SetCallback(OnCallBack);
    }
    ~SACSVSystemSound() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashPath.Clear();
    }

    public void OnCallBack(Dictionary<string, string> hashValue)
    {
        // Any exception thrown while parsing the id or adding it is swallowed, including the
        // ArgumentException Add raises for an id already loaded. That row is then skipped, so the
        // first row for an id is kept.
        try
        {
            E_ID    id          = GValueParse.EnumParse<E_ID>(GetItem_Str(hashValue, "id"));
            m_hashPath.Add(id, GetItem_Str(hashValue, "sound"));
        }
        catch (System.Exception)
        {

        }

    }

    public string   GetData(E_ID id)
    {
        string      retData     = id.ToString();
        if(m_hashPath.TryGetValue(id, out retData) == true)
        {
            return retData;
        }

        // Ids with no loaded row, NONE and TOTAL included unless the table lists them, give an
        // empty string.
        return string.Empty;
    }
}
