/*
 * Loads arena grade rows keyed by grade number, each holding a point threshold, display asset
 * names and AI tuning values wrapped in GCryptValue. As the parser delivers rows, OnCallback
 * stores them and widens the lowest and highest grade seen. GetGradeLevel then walks grade numbers
 * upward from a starting grade, comparing a point total with each grade's needPoint. It assumes
 * every grade between min and max exists, since a missing grade comes back as default data rather
 * than an error.
 */
using System.Collections.Generic;

using UnityEngine;

public class SACSVArenaGrade : GCSVParser {

    public SACSVArenaGrade() {
        m_hashList = new Dictionary<int, S_Data>();

        SetCallback(OnCallback);
    }

    public Dictionary<int, S_Data> hashList {
        get { return m_hashList; }
    }

    public int maxGrade {
        get { return m_nMaxGrade; }
    }

    public int minGrade {
        get { return m_nMinGrade; }
    }


    #region SADataType
    public struct S_Data {
        public GCryptValue<int> arenaGrade;
        public GCryptValue<int> needPoint;

        public GCryptValue<string> icon;
        public GCryptValue<string> name;
        public GCryptValue<string> iconScore;
        public GCryptValue<string> iconBG;

        public GCryptValue<int> aiWeaponMin;
        public GCryptValue<int> aiWeaponMax;
        public GCryptValue<float> aiActionRate;
        public GCryptValue<float> userAIActionRate;
        public GCryptValue<int> aiCostumeRate;
        public GCryptValue<int> aiCostumeLevel;
        public GCryptValue<float> aiTargetDistance;
        public GCryptValue<int> aiCharLevel;
        public GCryptValue<int> aiWeaponLevel;
    }

    #endregion
    #region variable

    private Dictionary<int, S_Data> m_hashList;

    /// <summary>
    /// The two bounds start at opposite extremes so the first row sets both; until a row loads, min
    /// stays above max.
    /// </summary>
    private int m_nMinGrade = int.MaxValue;
    private int m_nMaxGrade = int.MinValue;

    #endregion

    ~SACSVArenaGrade() {
        Release();
    }

    #region public-method

    public override void Release() {
        base.Release();
        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue) {
        S_Data data = new S_Data();
        
        data.arenaGrade.value = GetItem_Int(hashValue, "arena_grade");
        data.needPoint.value = GetItem_Int(hashValue, "need_point");
        data.icon.value = GetItem_Str(hashValue, "icon");
        data.name.value = GetItem_Str(hashValue, "name");
        data.iconScore.value = GetItem_Str(hashValue, "icon_score");
        data.iconBG.value = GetItem_Str(hashValue, "iconBG");
        data.aiWeaponMin.value = GetItem_Int(hashValue, "ai_weapon_min");
        data.aiWeaponMax.value = GetItem_Int(hashValue, "ai_weapon_max");
        data.aiActionRate.value = GetItem_Float(hashValue, "ai_action_rate");
        data.userAIActionRate.value = GetItem_Float(hashValue, "user_ai_action_rate");
        data.aiCostumeRate.value = GetItem_Int(hashValue, "ai_costume_rate");
        data.aiCostumeLevel.value = GetItem_Int(hashValue, "ai_costume_level");
        data.aiTargetDistance.value = GetItem_Float(hashValue, "ai_target_distance");
        data.aiCharLevel.value = GetItem_Int(hashValue, "ai_char_level");
        data.aiWeaponLevel.value = GetItem_Int(hashValue, "ai_weapon_level");

        // Dictionary.Add throws on a repeated arena_grade, so each grade must appear once in the
        // CSV.
        m_hashList.Add(data.arenaGrade.value, data);

        m_nMinGrade = Mathf.Min(m_nMinGrade, data.arenaGrade.value);
        m_nMaxGrade = Mathf.Max(m_nMaxGrade, data.arenaGrade.value);
    }

    /// <summary>
    /// Returns a default S_Data instead of throwing when the grade is absent.
    /// </summary>
    public S_Data GetData(int arenaGrade) {
        S_Data data;
        if(m_hashList.TryGetValue(arenaGrade, out data)) {
            return data;
        }

        return default(S_Data);
    }

    public int GetGradeLevel(int point) {
        return GetGradeLevel(m_nMinGrade, point);
    }

    /// <summary>
    /// Returns the grade just below the first one whose needPoint exceeds point, or the max grade
    /// if none does. Example: grades 1, 2, 3 need 0, 100, 300 and point is 150 from grade 1; 150
    /// fails only 300, so the result is 2. A point below nowGrade's own need returns nowGrade - 1.
    /// With no rows loaded the loop never runs and int.MinValue is returned.
    /// </summary>
    public int GetGradeLevel(int nowGrade, int point) {
        for (int i = nowGrade; i <= m_nMaxGrade; ++i) {
            S_Data sData = GetData(i);
            if (point < sData.needPoint.value) {
                return i - 1;
            }
        }

        return m_nMaxGrade;
    }

    #endregion
}
