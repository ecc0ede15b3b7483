/*
 * Holds skill description rows and turns a description factor code into a number or a label for
 * display. OnCallback reads four factor slots for each of the skill, buff, extra buff and summon
 * groups, plus one costume factor, and stores the entry by id. GetTypeValue is static. It fetches
 * the skill and skill level through the SACSVManager singleton, picks a source table by the
 * hundreds digit of the factor code, and reads or scales one field from it. GetTypeText maps
 * skill, skill level and bullet factor codes to localized strings.
 */
using System.Collections.Generic;

public class SACSVSkillDesc : GCSVParser
{
    /// <summary>
    /// Chooses which id GetTypeValue follows. For buff codes, Default prefers the level's buff and
    /// Ext its extra buff; for summon codes, Default uses the level's summon and BulletSummon the
    /// summon of the level's bullet.
    /// </summary>
    public enum E_ID_TYPE
    {
        Default,    // 일반 스킬이나, 스킬로 버프를 거는 경우
        Ext,        // 스킬로 버프를 거는 경우
        Costume,    // 의상 획득시
        BulletSummon,

        Total,
    }

    /// <summary>
    /// Codes group by hundreds: 1xx skill, 2xx skill level, 3xx bullet, 4xx buff, 5xx summon and
    /// 6xx costume. GetTypeValue divides by 100 to pick the group, so 403 goes to group 4.
    /// </summary>
    public enum E_TYPE
    {
        None                    = 0,

        Skill_PressSkillTime    = 101,      // 스킬 구사 시간(0.###)
        Skill_MP                = 102,      // 마나 사용
        Skill_Distance          = 103,      // 스킬 사정거리(###)
        Skill_LimitTime         = 104,      // 스킬 지속시간(0.##)
        Skill_Char_MP           = 105,      // 캐릭터 스킬 게이지 사용

        // Skill Level ----------------------------------------------
        Skill_Level_Damage      = 201,      // 공격력(###) 
        Skill_Level_Heal        = 202,      // 힐량(###)

        // Bullet ---------------------------------------------------
        Bullet_Duration         = 301,      // 지속시간(#pt /###)
        Bullet_Range            = 302,      // 발동범위(m, 0.###)

        // Buff -----------------------------------------------------
        /// <summary>지속시간(#pt /###)</summary>
        Buff_Duration           = 401,
        /// <summary>초당 증감 HP/MP(0.###)</summary>
        Buff_Value              = 402,
        /// <summary>자신 공격력 증감 비율(#% x##)</summary>
        Buff_AttackRate         = 403,
        /// <summary>자신 공격속도 증감 비율(#% x#)</summary>
        Buff_AttackSpeedRate    = 404,
        /// <summary>대상 인플럭트 증감 비율(#% x##)</summary>
        Buff_DamageRate         = 405,
        Buff_MovementSpeedRate  = 406,
        /// <summary>자신 MP 증가속도 증감 비율(#% x#)</summary>
        Buff_MPFillTimeRate     = 407,
        /// <summary>초당 증감 HP(0.###)</summary>
        Buff_HPRecoveryRate     = 408,      // 값

        // Summon ---------------------------------------------------
        /// <summary>이동속도(###)</summary>
        Summon_MovementSpeed    = 501,
        /// <summary>HP% 지속시간(#pt /###)</summary>
        Summon_HP               = 502, 
        /// <summary>지속시간(#pt /###)</summary>
        Summon_Duration         = 503,
        /// <summary>공격력(0.##) #d (% 공격력, 0.###) #s</summary>
        Summon_Attack           = 504,

        // Costume --------------------------------------------------
        Costume_IncTime         = 601,
        Costume_TargetApply     = 602,
        /// <summary>공격력 증감 #% x##</summary>
        Costume_AttackRate      = 603,
        /// <summary>이동속도 증감 #% x#</summary>
        Costume_MovementSpeedRate = 604,
        /// <summary>초당 증감 HP % 값</summary>
        Costume_HP              = 605,

        Total                   = 606,
    }

    /// <summary>
    /// One description row. Each factor array has MAX_TYPE_COUNT slots, filled from columns
    /// numbered 1 to 4.
    /// </summary>
    public struct S_Data
    {
        /// <summary>스킬 ID 스킬 설명에 사용 </summary>
        public GCryptValue<int>                 id;

        // 스킬 설명에 사용할 요소 ------------
        public GCryptValue<E_TYPE>[]            factor;
        public GCryptValue<string>[]            factorIcon;

        // 스킬로 건 버프 ----------------------
        public GCryptValue<string>              buffTextID;
        public GCryptValue<string>              buffFactorIcon;
        public GCryptValue<E_TYPE>[]            buffFactor;

        public GCryptValue<string>              buffExtTextID;
        public GCryptValue<string>              buffExtFactorIcon;
        public GCryptValue<E_TYPE>[]            buffExtFactor;

        // 소환 시키는 스킬 관련 --------------
        public GCryptValue<string>              summonTextID;
        public GCryptValue<string>              summonFactorIcon;
        public GCryptValue<E_TYPE>[]            summonFactoer;

        // 의상 획득시 혜택 -------------------
        public GCryptValue<string>              costumeTextID;
        public GCryptValue<E_TYPE>              costumeFactoer;
    }

    /// <summary>
    /// Fixes every factor array at 4 elements, whatever the row holds.
    /// </summary>
    private const int MAX_TYPE_COUNT    = 4;

    private Dictionary<int, S_Data>             m_hashList;

    public SACSVSkillDesc()
    {
        m_hashList  = new Dictionary<int, S_Data>();

        SetCallback(OnCallback);
    }

    ~SACSVSkillDesc()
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
        S_Data t_data = new S_Data();

        t_data.id.value     = GetItem_Int(hashValue, "id");

        // The array is sized first, and the loop then reads factor1 to factor4 into elements 0 to
        // 3.
        t_data.factor       = new GCryptValue<E_TYPE>[MAX_TYPE_COUNT];
        for (int i = 0; i < t_data.factor.Length; ++i)
        {
            string t_tag = "factor" + (i + 1).ToString();
            t_data.factor[i].value = GetItem_Enum<E_TYPE>(hashValue, t_tag);
        }

        t_data.factorIcon       = new GCryptValue<string>[MAX_TYPE_COUNT];
        for (int i = 0; i < t_data.factorIcon.Length; ++i)
        {
            string t_tag = "factor_icon" + (i + 1).ToString();
            t_data.factorIcon[i].value = GetItem_Str(hashValue, t_tag);
        }

        // 스킬로 버프 -----------------------------
        t_data.buffTextID.value     = GetItem_Str(hashValue, "buff_text_id");
        t_data.buffFactorIcon.value = GetItem_Str(hashValue, "buff_factor_icon");
        t_data.buffFactor           = new GCryptValue<E_TYPE>[MAX_TYPE_COUNT];

        for (int i = 0; i < t_data.buffFactor.Length; ++i)
        {
            string t_tag = "buff_factor" + (i + 1).ToString();
            t_data.buffFactor[i].value = GetItem_Enum<E_TYPE>(hashValue, t_tag);
        }
        // -----------------------------------------

        t_data.buffExtTextID.value      = GetItem_Str(hashValue, "buff_ext_text_id");
        t_data.buffExtFactorIcon.value  = GetItem_Str(hashValue, "buff_ext_factor_icon");
        t_data.buffExtFactor            = new GCryptValue<E_TYPE>[MAX_TYPE_COUNT];
        for (int i = 0; i < t_data.buffExtFactor.Length; ++i)
        {
            string t_tag = "buff_ext_factor" + (i + 1).ToString();
            t_data.buffExtFactor[i].value = GetItem_Enum<E_TYPE>(hashValue, t_tag);
        }

        // 소환 -----------------------------------
        t_data.summonTextID.value      = GetItem_Str(hashValue, "summon_text_id");
        t_data.summonFactorIcon.value  = GetItem_Str(hashValue, "summon_factor_icon");
        t_data.summonFactoer           = new GCryptValue<E_TYPE>[MAX_TYPE_COUNT];

        for (int i = 0; i < t_data.summonFactoer.Length; ++i)
        {
            string t_tag = "summon_factor" + (i + 1).ToString();
            t_data.summonFactoer[i].value  = GetItem_Enum<E_TYPE>(hashValue, t_tag);
        }
        
        // 의상 획득시 -----------------------------
        t_data.costumeTextID.value     = GetItem_Str(hashValue, "costume_desc");
        // A single costume factor, not an array like the other groups.
        t_data.costumeFactoer.value    = GetItem_Enum<E_TYPE>(hashValue, "costume_factor");

        // Dictionary.Add throws on a duplicate id, so each description id may appear once.
        m_hashList.Add(t_data.id.value, t_data);
    }

    public S_Data GetData(int id)
    {
        S_Data t_data = new S_Data();

        if (m_hashList.TryGetValue(id, out t_data))
            return t_data;

        return t_data;
    }

    public static float GetTypeValue(int id, int level, E_TYPE type, E_ID_TYPE idType)
    {
        // Both records are fetched up front for every code, including costume codes that use
        // neither.
        SACSVSkill.S_Data            t_skillData        = GSingleton<SACSVManager>.Inst.skill.GetData(id);
        SACSVSkillLevel.S_Data       t_skillLevelData   = GSingleton<SACSVManager>.Inst.skillLevel.GetData(id, level);

        // Integer division picks the group, so 402 / 100 = 4 goes to the buff branch. A code whose
        // group matches but which the inner switch doesn't list breaks out and returns 0;
        // Bullet_Duration (301) is one such code.
        switch ((int)type / 100)
        {
            case 1:
                switch (type)
                {
                    case E_TYPE.Skill_PressSkillTime:   return t_skillData.pressSkillTime.value;
                    // Skill_MP and Skill_Char_MP both report the same mp field.
                    case E_TYPE.Skill_MP:
                    case E_TYPE.Skill_Char_MP:          return t_skillData.mp.value;
                    case E_TYPE.Skill_Distance:         return t_skillData.distance.value;
                    case E_TYPE.Skill_LimitTime:        return t_skillData.limitTime.value;
                }
                break;

            case 2:
                switch (type)
                {
                    // Level values come from the first element of the damage and heal arrays.
                    case E_TYPE.Skill_Level_Damage:     return t_skillLevelData.damage[0].value;
                    case E_TYPE.Skill_Level_Heal:       return t_skillLevelData.heal[0].value;
                }
                break;

            case 3:
                // The bullet is found through the skill level's bulletID; only Bullet_Range reads
                // from it.
                SACSVBullet.S_Data t_bulletData    = GSingleton<SACSVManager>.Inst.bullet.GetData(t_skillLevelData.bulletID.value);

                switch (type)
                {
                    case E_TYPE.Bullet_Range:       return t_bulletData.range.value;
                }
                break;

            case 4:
                SACSVBuff.S_Data    t_buffData;

                // If the level has a summon whose own buffID is nonzero, that buff is used
                // whatever idType is. Otherwise Default prefers the level's buffID and Ext prefers
                // extBuffID, and each falls back to the other id when its own id is 0.
                if (t_skillLevelData.summonID.value != 0)
                {
                    SACSVSummon.S_Data t_data = GSingleton<SACSVManager>.Inst.summon.GetData(t_skillLevelData.summonID.value);

                    if (t_data.buffID.value != 0)
                        t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_data.buffID.value);
                    else
                    {
                        switch (idType)
                        {
                            case E_ID_TYPE.Default:
                                if (t_skillLevelData.buffID.value != 0)
                                    t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.buffID.value);
                                else
                                    t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.extBuffID.value);
                                break;

                            case E_ID_TYPE.Ext:
                                if (t_skillLevelData.extBuffID.value != 0)
                                    t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.extBuffID.value);
                                else
                                    t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.buffID.value);
                                break;

                            // For buff codes, Costume and BulletSummon id types return 0 here.
                            default:
                                return 0f;
                        }
                    }
                }
                else
                {
                    // Same selection as above, used when the level has no summon.
                    switch (idType)
                    {
                        case E_ID_TYPE.Default:
                            if (t_skillLevelData.buffID.value != 0)
                                t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.buffID.value);
                            else
                                t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.extBuffID.value);
                            break;

                        case E_ID_TYPE.Ext:
                            if (t_skillLevelData.extBuffID.value != 0)
                                t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.extBuffID.value);
                            else
                                t_buffData = GSingleton<SACSVManager>.Inst.buff.GetData(t_skillLevelData.buffID.value);
                            break;

                        default:
                            return 0f;
                    }
                }

                switch (type)
                {
                    case E_TYPE.Buff_Duration: return t_buffData.duration.value;
                    case E_TYPE.Buff_Value:
                        // Heal buffs report their value unchanged. Other buff types show its
                        // magnitude as a percentage, so -0.15 becomes 15.
                        if (t_buffData.type.value == SACSVBuff.E_TYPE.Heal)
                            return t_buffData.value.value;
                        else
                            return UnityEngine.Mathf.Abs(t_buffData.value.value * 100f);

                    // Rates are stored as fractions and shown as unsigned percentages, so 0.2 and
                    // -0.2 both give 20.
                    case E_TYPE.Buff_AttackRate:        return UnityEngine.Mathf.Abs(t_buffData.status.attackRate.value * 100f);
                    case E_TYPE.Buff_AttackSpeedRate:   return UnityEngine.Mathf.Abs(t_buffData.status.attackSpeedRate.value * 100f);
                    case E_TYPE.Buff_DamageRate:        return UnityEngine.Mathf.Abs(t_buffData.status.damageRate.value * 100f);
                    case E_TYPE.Buff_MovementSpeedRate: return UnityEngine.Mathf.Abs(t_buffData.status.movementSpeedRate.value * 100f);
                    case E_TYPE.Buff_MPFillTimeRate:    return UnityEngine.Mathf.Abs(t_buffData.status.mpFillTimeRate.value * 100f);
                    case E_TYPE.Buff_HPRecoveryRate:    return UnityEngine.Mathf.Abs(t_buffData.status.hpRecoveryRate.value * 100f);
                }
                break;

            case 5:
                // Starts at 0 so an idType other than Default or BulletSummon leaves no summon and
                // the method returns 0.
                int t_summonID = 0;
                switch (idType)
                {
                    case E_ID_TYPE.Default:     t_summonID = t_skillLevelData.summonID.value;   break;
                    // Takes the summon of the bullet that the skill level fires, not the level's
                    // own summonID.
                    case E_ID_TYPE.BulletSummon:
                        SACSVBullet.S_Data t_rulletData = GSingleton<SACSVManager>.Inst.bullet.GetData(t_skillLevelData.bulletID.value);
                        t_summonID = t_rulletData.summonID.value;
                        break;
                }

                // A summon id of 0 skips the lookup, and the method returns 0.
                if (t_summonID != 0)
                {
                    SACSVSummon.S_Data t_summonData = GSingleton<SACSVManager>.Inst.summon.GetData(t_summonID);
                    switch (type)
                    {
                        case E_TYPE.Summon_MovementSpeed:   return t_summonData.movementSpeed.value;
                        case E_TYPE.Summon_HP:              return t_summonData.hp.value;
                        case E_TYPE.Summon_Duration:        return t_summonData.duration.value;
                        // Summon_Attack reads the skill level's summonDamage, not a field of the
                        // summon row.
                        case E_TYPE.Summon_Attack:          return t_skillLevelData.summonDamage.value;
                    }
                }
                break;

            case 6:
                // The same id and level are used here to look up a costume level.
                SACSVCostumeLevel.S_Data t_costumeLevelData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, level);
                switch (type)
                {
                    case E_TYPE.Costume_IncTime:            return t_costumeLevelData.incTime.value;
                    // Costume rates are multiplied by 100 without Abs, so negative values stay
                    // negative: -0.1 gives -10. IncTime is returned unscaled.
                    case E_TYPE.Costume_TargetApply:        return t_costumeLevelData.targetApply.value * 100.0f;
                    case E_TYPE.Costume_AttackRate:         return t_costumeLevelData.attackRate.value * 100.0f;
                    case E_TYPE.Costume_MovementSpeedRate:  return t_costumeLevelData.movementSpeedRate.value * 100.0f;
                    case E_TYPE.Costume_HP:                 return t_costumeLevelData.hp.value * 100.0f;
                }
                break;
        }

        // None, codes outside groups 1 to 6 and unmatched codes within a group all end here as 0.
        return 0f;
    }

    /// <summary>
    /// Maps a factor code to its localized label; buff, summon and costume codes have no case here.
    /// </summary>
    public static string GetTypeText(E_TYPE type)
    {
        switch (type)
        {
            // 스킬 설명용 템플릿
            case E_TYPE.Skill_PressSkillTime:   return Localization.Get("TEXT_SKILL_FACTOR_PRESS_SKILL_TIME");
            case E_TYPE.Skill_MP:               return Localization.Get("TEXT_SKILL_FACTOR_MP");
            case E_TYPE.Skill_Char_MP:          return Localization.Get("TEXT_SKILL_FACTOR_CHAR_SKILL_MP");
            case E_TYPE.Skill_Distance:         return Localization.Get("TEXT_SKILL_FACTOR_DISTANCE");
            case E_TYPE.Skill_LimitTime:        return Localization.Get("TEXT_SKILL_FACTOR_LIMIT_TIME");

            case E_TYPE.Skill_Level_Damage:     return Localization.Get("TEXT_SKILLLEVELR_FACTOR_DAMAGE");
            case E_TYPE.Skill_Level_Heal:       return Localization.Get("TEXT_SKILLLEVELR_FACTOR_HEAL");

            case E_TYPE.Bullet_Duration:        return Localization.Get("TEXT_BULLET_FACTOR_DURATION");
            case E_TYPE.Bullet_Range:           return Localization.Get("TEXT_BULLET_FACTOR_RANGE");
        }

        // Every code not listed above, None included, gets an empty string.
        return string.Empty;
    }
}
