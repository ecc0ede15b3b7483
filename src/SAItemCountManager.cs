/*
 * Counts, for notices, how many characters, costumes and weapons the player can unlock or level
 * up. It does this by comparing owned piece amounts from SAUserManager against the requirements in
 * the SACSVManager tables. Each of the four cached counts has a bit in updateFlags. Its getter
 * recomputes only while that bit is set and then clears it with XOR, so callers mark a count stale
 * by setting its bit through updateFlags and otherwise get the stored number back. All four bits
 * start set through Total, so the first read of each count computes it unless updateFlags is
 * changed first. Friend responses, the free shop item and the per-character costume notice are
 * read live on every call.
 */
using System;
using System.Collections.Generic;

public sealed class SAItemCountManager : GSingletonMono<SAItemCountManager>
{
    /// <summary>
    /// Bit flags. NewCostume, Char, Costume and Weapon are the stale bits of the four cached
    /// counts. Shop and Friend are combinations that also carry bit 4 (and bit 5 for Friend).
    /// Setting Shop therefore marks both the character and costume counts stale, and setting Friend
    /// marks the character count stale.
    /// </summary>
    [Flags]
    public enum E_FLAG : byte
    {
        None = 0,
        NewCostume = 1,

        Char = 1 << 1,
        Costume = 1 << 2,
        Weapon = 1 << 3,

        Shop = Char | Costume | 1 << 4,
        Friend = Char | 1 << 4 | 1 << 5,

        // Dirty marks set at login and on the daily reset; no count here reads them yet. Quest
        // shares bit 4 and FriendCount bit 5 with Shop and Friend, to stay within the byte.
        Quest = 1 << 4,
        QuestCount = Quest,
        FriendCount = 1 << 5,
        OpenBox = 1 << 6,
        MailCount = 1 << 7,
        /// <summary>
        /// The four count bits together (1|2|4|8 = 15), used as the starting state.
        /// </summary>
        Total = NewCostume | Char | Costume | Weapon,
    }

    int m_nNewCostumeCount;
    int m_nLevelUpCharCount;
    int m_nLevelUpCostumeCount;
    int m_nLevelUpWeaponCount;
    E_FLAG m_eUpdateState = E_FLAG.Total;

    public E_FLAG updateFlags
    {
        get { return m_eUpdateState; }
        set { m_eUpdateState = value; }
    }

    /// <summary>
    /// Filled once on first access and then reused. Enum.GetValues lists every declared member,
    /// including None and the combined values Shop, Friend and Total.
    /// </summary>
    static E_FLAG[] g_listEnumFlags = null;
    public static E_FLAG[] allFlag
    {
        get
        {
            if (null == g_listEnumFlags)
            {
                g_listEnumFlags = (E_FLAG[]) System.Enum.GetValues(typeof(E_FLAG));
            }
            return g_listEnumFlags;
        }
    }

    public int creatorNoticeCount
    {
        get
        {
            // Reads both getters, so it may recompute either stale count and clear its bit.
            return levelUpCharCount + levelUpCostumeCount;
        }
    }

    public int newCostumeCount
    {
        get
        {
            // Returns the cached value unless the NewCostume bit is set.
            if (E_FLAG.NewCostume != (m_eUpdateState & E_FLAG.NewCostume))
                return m_nNewCostumeCount;

            m_nNewCostumeCount = 0;
            foreach (var char_data in GSingleton<SACSVManager>.Inst.character.hashList)
            {
                int charID = char_data.Key;
                // Only characters the player has (level above 0) are considered.
                if (GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) <= 0)
                    continue;

                List<int> list = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
                for (int i = 0; i < list.Count; ++i)
                {
                    int costum_charID = list[i];
                    int costum_level = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costum_charID);
                    // Level 0 means the costume is not unlocked yet. It counts once its pieces
                    // reach the level-0 requirement: 12 owned against 10 required counts, 9 does
                    // not.
                    if (costum_level == 0)
                    {
                        int pieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(costum_charID);
                        int reqPieceAmount = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costum_charID, 0).pieceAmount.value;
                        if( pieceAmount >= reqPieceAmount )
                        {
                            ++m_nNewCostumeCount;
                        }
                    }
                }
            }

            // The bit is known to be set at this point, so XOR clears it. Later reads return the
            // cache until the bit is set again.
            m_eUpdateState ^= E_FLAG.NewCostume;

            return m_nNewCostumeCount;
        }
    }

    public int levelUpCharCount
    {
        get
        {
            if (E_FLAG.Char != (m_eUpdateState & E_FLAG.Char))
                return m_nLevelUpCharCount;

            m_nLevelUpCharCount = 0;
            foreach (var data in GSingleton<SACSVManager>.Inst.character.hashList)
            {
                int charID = data.Key;
                if (GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) <= 0)
                    continue;
                // Characters already at max level are skipped, so the requirement lookup below
                // only runs for levels that have a next step.
                if (GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(charID) == GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID))
                    continue;

                int pieceAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(charID);
                // Uses the row for the current level, which holds the cost of reaching the next
                // one.
                int reqPieceAmount = GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID)).pieceAmount.value;
                if (pieceAmount < reqPieceAmount)
                    continue;

                ++m_nLevelUpCharCount;
            }

            m_eUpdateState ^= E_FLAG.Char;

            return m_nLevelUpCharCount;
        }
    }

    public int levelUpCostumeCount
    {
        get
        {
            if (E_FLAG.Costume != (m_eUpdateState & E_FLAG.Costume))
                return m_nLevelUpCostumeCount;

            m_nLevelUpCostumeCount = 0;
            foreach (var data in GSingleton<SACSVManager>.Inst.character.hashList)
            {
                int charID = data.Key;
                if (GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) <= 0)
                    continue;

                List<int> list = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
                for (int i = 0; i < list.Count; ++i)
                {
                    int costumID = list[i];
                    int level = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costumID);
                    int maxLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(costumID);
                    // Negative levels and levels at or past max are skipped. Level 0 passes, so a
                    // locked costume with enough pieces is counted here as well as in
                    // newCostumeCount.
                    if (0 > level || level >= maxLevel)
                        continue;

                    int pieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(costumID);
                    int reqPieceAmount = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumID, level).pieceAmount.value;
                    if (pieceAmount < reqPieceAmount)
                        continue;

                    ++m_nLevelUpCostumeCount;
                }
            }

            m_eUpdateState ^= E_FLAG.Costume;

            return m_nLevelUpCostumeCount;
        }
    }

    public int levelUpWeaponCount
    {
        get
        {
            if (E_FLAG.Weapon != (m_eUpdateState & E_FLAG.Weapon))
                return m_nLevelUpWeaponCount;

            m_nLevelUpWeaponCount = 0;
            // Walks every weapon in the table with no ownership check, unlike the character and
            // costume counts.
            foreach (var data in GSingleton<SACSVManager>.Inst.weapon.hashList)
            {
                int weaponID = data.Key;
                if (GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(weaponID) == GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID))
                    continue;

                int pieceAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(weaponID);
                int reqPieceAmount = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID)).pieceAmount.value;
                // A zero requirement is never counted, even though any piece amount would meet it.
                if (0 == reqPieceAmount)
                    continue;

                if (pieceAmount < reqPieceAmount)
                    continue;

                ++m_nLevelUpWeaponCount;
            }

            m_eUpdateState ^= E_FLAG.Weapon;

            return m_nLevelUpWeaponCount;
        }
    }

    public int friendResponseCount
    {
        get
        {
            // Live number of pending friend responses; it is not cached and has no flag bit.
            return GSingletonMono<SAFriendManager>.Inst.listResponse.Count;
        }
    }

    public bool IsFreeItemSoldOut
    {
        get
        {
            // Looks only at shop piece slot 0; a missing entry reads as not sold out.
            SAUserManager.S_ShopPiece data = GSingletonMono<SAUserManager>.Inst.GetShopPiece(0);
            return data != null
                ? data.buyComplete
                : false;    
        }
    }

    public bool HasSeenFreeItem
    {
        get
        {
            // Kept in PlayerPrefs as 0 or 1. Any nonzero stored value reads as true, and a missing
            // key reads as false.
            return UnityEngine.PlayerPrefs.GetInt("HasSeenFreeItem", 0) != 0
                ? true
                : false;
        }
        set
        {
            UnityEngine.PlayerPrefs.SetInt("HasSeenFreeItem", value == false ? 0 : 1);
        }
    }

    /// <summary>
    /// Counts one character's costumes whose piece amount meets the requirement for their current
    /// level and which are below max level. Returns -1, not 0, when the costume table has no list
    /// for charID. It is not cached, and unlike the properties above it does not check that the
    /// character is owned.
    /// </summary>
    public int GetCostumeNoticeCount(int charID)
    {
        int count = 0;
        var list = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
        if (null == list)
            return -1;
        
        for (int i = 0, max = list.Count; i < max; ++i)
        {
            int pieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(list[i]);
            int reqPieceAmount = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(list[i], GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(list[i])).pieceAmount.value;
          
            if (pieceAmount >= reqPieceAmount && GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(list[i]) != GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(list[i]))
                count++;
        }

        return count;
    }
}
