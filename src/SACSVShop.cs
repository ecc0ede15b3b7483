/*
 * Loads shop rows into three lookups as OnCallback receives each set of column values. The lookups
 * are every entry by its id, the ids grouped by tab in load order, and, for Piece-tab entries, the
 * shop id keyed by the entry's item value. GetData, GetDataTab and GetPieceID only read these
 * lookups, so they find nothing until rows have been loaded. Release runs the base parser's
 * release, then clears the entry and tab lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVShop : GCSVParser
{
    /// <summary>
    /// Tab values start at 1, so an enum holding 0 matches no named tab.
    /// </summary>
    public enum E_TAB
    {
        Package = 1,        // 패키지
        Piece,              // 조각 구매
        Box,                // 상자 구매
        Gold,               // 젬으로 골드 구매
        Cash,               // 인앱 다이야 구매

        Total,
    }

    /// <summary>
    /// Price kinds are not contiguous: Gold and Cash are 1 and 2, Inapp is 101, and Total follows
    /// at 102.
    /// </summary>
    public enum E_PRICE
    {
        Gold    = 1,
        Cash    = 2,
        Inapp   = 101,
        Total,
    }

    /// <summary>
    /// One shop row, with each value read from its own column in OnCallback.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int>         id;

        public GCryptValue<E_TAB>       tab;
        public GCryptValue<NetBase.E_ITEM> itemType;
        public GCryptValue<int>         itemValue;
        public GCryptValue<int>         amount;

        public GCryptValue<E_PRICE>     priceType;
        public GCryptValue<int>         price;

        public GCryptValue<string>      nationalCode;
        public GCryptValue<string>      product;

        public GCryptValue<string>      name;
        public GCryptValue<string>      image;

        public GCryptValue<int>         buyGrade;
    }

    private Dictionary<int, S_Data>             m_hashList;
    /// <summary>
    /// Ids for each tab, in the order their rows arrived; a list exists only for tabs that have at
    /// least one entry.
    /// </summary>
    private Dictionary<E_TAB, List<int>>        m_hsahTab;
    /// <summary>
    /// Maps a Piece entry's itemValue to its shop id; a later row with the same itemValue replaces
    /// the earlier id.
    /// </summary>
    private Dictionary<int, int>                m_hashPieceID;

    public Dictionary<int, S_Data> hashList     { get { return m_hashList; } }

    public SACSVShop()
    {
        m_hashList      = new Dictionary<int, S_Data>();
        m_hsahTab       = new Dictionary<E_TAB, List<int>>();
        m_hashPieceID   = new Dictionary<int, int>();

        // Registers OnCallback with the base parser so each set of column values fills the lookups
        // below.
        SetCallback(OnCallback);
    }

    ~SACSVShop()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
        m_hsahTab.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data t_data = new S_Data();

        t_data.id.value          = GetItem_Int(hashValue, "id");

        t_data.tab.value         = GetItem_Enum<E_TAB>(hashValue, "category");
        t_data.itemType.value    = GetItem_Enum<NetBase.E_ITEM>(hashValue, "item_type");
        t_data.itemValue.value   = GetItem_Int(hashValue, "item_value");
        t_data.amount.value      = GetItem_Int(hashValue, "item_amount");

        t_data.priceType.value   = GetItem_Enum<E_PRICE>(hashValue, "price_type");
        t_data.price.value       = GetItem_Int(hashValue, "price");

        t_data.nationalCode.value = GetItem_Str(hashValue, "national_code");
        t_data.product.value     = GetItem_Str(hashValue, "product");

        t_data.name.value        = GetItem_Str(hashValue, "item_name");
        t_data.image.value       = GetItem_Str(hashValue, "image");

        t_data.buyGrade.value    = GetItem_Int(hashValue, "arena_grade");

        // Dictionary.Add throws on a duplicate id, so ids must be unique in the table; the throw
        // happens before the tab list is touched.
        m_hashList.Add(t_data.id.value, t_data);

        List<int> listTab = null;

        // Creates the tab's list on first use and stores it, so later rows of the same tab append
        // to the same list.
        if (m_hsahTab.TryGetValue(t_data.tab.value, out listTab) == false)
        {
            listTab = new List<int>();
            m_hsahTab.Add(t_data.tab.value, listTab);
        }

        listTab.Add(t_data.id.value);

        if (t_data.tab.value == E_TAB.Piece)
        {
            // The indexer overwrites instead of throwing, so the last Piece row for an item value
            // wins.
            m_hashPieceID[t_data.itemValue.value] = t_data.id.value;
        }
    }

    public S_Data GetData(int id)
    {
        S_Data t_data;

        if (m_hashList.TryGetValue(id, out t_data))
            return t_data;

        // An unknown id yields a default-constructed S_Data rather than null or an exception.
        return new S_Data();
    }

    public List<int> GetDataTab(E_TAB tab)
    {
        List<int> t_list = null;

        if (m_hsahTab.TryGetValue(tab, out t_list))
            return t_list;

        // A tab with no entries gives null, so callers must check. A found list is the stored list
        // itself, so changing it changes the lookup.
        return null;
    }

    public int GetPieceID(int slot)
    {
        int t_id = -1;

        if (m_hashPieceID.TryGetValue(slot, out t_id))
        {
            return t_id;
        }

        // -1 signals that no Piece entry was loaded for that item value.
        return -1;
    }
}
