/*
 * Reads package rows into one id-keyed lookup holding gold and jewel amounts, box arena and grade,
 * show ids and image names. OnCallback adds one entry per call, GetData reads one back, and
 * Release clears the lookup after the base release.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVShopPackage : GCSVParser
{
    public struct S_Data
    {
        public GCryptValue<int>     id;

        public GCryptValue<int>     goldAmount;
        public GCryptValue<int>     jewelAmount;

        public GCryptValue<int>     boxArena;
        public GCryptValue<int>     boxGrade;

        public GCryptValue<int>     showChar;
        public GCryptValue<int>     showWeapon;
        public GCryptValue<int>     showCostume;

        public GCryptValue<string>  goldImage;
        public GCryptValue<string>  jewelImage;
    }

    private Dictionary<int, S_Data>     m_hashList;

    public Dictionary<int, S_Data> hashList     { get { return m_hashList; } }

    public SACSVShopPackage()
    {
        m_hashList      = new Dictionary<int, S_Data>();

        SetCallback(OnCallback);
    }

    ~SACSVShopPackage()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        // Each field is read from its own column; the column names differ from the field names,
        // for example show_character fills showChar.
        S_Data t_data = new S_Data();

        t_data.id.value             = GetItem_Int(hashValue, "id");

        t_data.goldAmount.value     = GetItem_Int(hashValue, "gold_amount");
        t_data.jewelAmount.value    = GetItem_Int(hashValue, "jewel_amount");

        t_data.boxArena.value       = GetItem_Int(hashValue, "box_arena");
        t_data.boxGrade.value       = GetItem_Int(hashValue, "box_grade");

        t_data.showChar.value       = GetItem_Int(hashValue, "show_character");
        t_data.showWeapon.value     = GetItem_Int(hashValue, "show_weapon");
        t_data.showCostume.value    = GetItem_Int(hashValue, "show_costume");

        t_data.goldImage.value      = GetItem_Str(hashValue, "gold_image");
        t_data.jewelImage.value     = GetItem_Str(hashValue, "jewel_image");

        // Dictionary.Add throws on a duplicate id, so each package id may appear once.
        m_hashList.Add(t_data.id.value, t_data);
    }

    public S_Data GetData(int id)
    {
        S_Data t_data = new S_Data();

        // TryGetValue sets t_data to the default value when the id is missing, so an unknown id
        // returns a default-constructed struct.
        if (m_hashList.TryGetValue(id, out t_data))
            return t_data;

        return t_data;
    }
}
