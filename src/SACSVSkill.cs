/*
 * Turns skill table rows into S_Data entries keyed by id, and also keeps the ids in load order.
 * OnCallback first reads the fixed columns, then the per-motion columns numbered 1 up to
 * motion_type_count. Last, it widens the angle of self-targeted skills and of self-targeted extra
 * buffs to a full circle. GetData returns a stored entry or a default one. GetDataType looks up an
 * id list for a type and otherwise returns the list of every loaded id. Release clears the entry
 * lookup and the id list after the base release.
 */
using System.Collections.Generic;

public class SACSVSkill : GCSVParser
{
    /// <summary>
    /// MySelf is checked in OnCallback, both for target and for extBuffTarget, to force a 360
    /// degree angle.
    /// </summary>
    public enum E_TARGET
    {
        None,

        AllyAll,            // 우군 전체
        Enemy,              // 적군 
        Both,               // 적군 / 우군
        MySelf,             // 자기자신
        AllyOnly,           // 우군만

        Total,
    }

    /// <summary>
    /// Read from the press_type column into pressType.
    /// </summary>
    public enum E_PRESS_TYPE
    {
        None,

        PressDownUp,
        PressDown,

        Total,
    }

    /// <summary>
    /// Read from the ui_type column into uiType.
    /// </summary>
    public enum E_UI_TYPE
    {
        None,
        
        Arrow,              // 캐릭터 방향 화살표
        Range,              // 사각형
        Stair,              // Stair
        Target,
        Ally,               // 캐릭터 방향 화살표와 타원
        Enemy,
        FanShape,           // 부채꼴
        FanShapeSmall,      // 부채꼴

        Total,
    }

    /// <summary>
    /// Read from the ui_input column into uiInput.
    /// </summary>
    public enum E_UI_INPUT
    {
        None,

        UIRot,          // 스킬 UI 터치부분의 방향에 맞춰 회전  
        UIPos,          // 스킬 UI 터치부분으로 이동
        Char4DirRot,    // 캐릭터 4방향 회전

        Total,
    }

    /// <summary>
    /// Read from the beam_type column into beamType.
    /// </summary>
    public enum E_BEAM
    {
        None,
        Beam,               // 광선
        Lightning,          // 뇌전
        Total,
    }

    /// <summary>
    /// One skill row. Every array field has motionTypeCount elements, and index i holds the column
    /// whose name ends in i + 1.
    /// </summary>
    public struct S_Data
    {
        // Base --------------------------------------------------------
        public GCryptValue<int>                 id;
        public GCryptValue<string>              name;
        public GCryptValue<string>              desc;
        public GCryptValue<string>              icon;

        public GCryptValue<E_TARGET>            target;
        public GCryptValue<E_PRESS_TYPE>        pressType;
        public GCryptValue<E_UI_TYPE>           uiType;
        public GCryptValue<E_UI_INPUT>          uiInput;

        public GCryptValue<bool>                enableMovingReady;
        public GCryptValue<bool>                enableMovingUse;
        public GCryptValue<float>               rotationSpeed;
        public GCryptValue<float>               pressApplyDelay;

        public GCryptValue<int>                 mp;
        public GCryptValue<float>               distance;
        public GCryptValue<float>               angle;
        public GCryptValue<float>               startAngleWidth;
        public GCryptValue<float>               delay;
        public GCryptValue<float>               castTime;
        public GCryptValue<float>               limitTime;

        // Motion Type -------------------------------------------------

        public GCryptValue<float>               motionTypeResetDelay;

        public GCryptValue<int>                 motionTypeCount;
        /// <summary>
        /// Length equals motionTypeCount; element 0 comes from motion_type_1.
        /// </summary>
        public GCryptValue<int>[]               motionType;

        // Press Skill Type --------------------------------------------
        public GCryptValue<int>                 pressSkillID;
        public GCryptValue<float>               pressSkillTime;

        // Time Skill ---------------------------------------------------
        public GCryptValue<E_BEAM>              beamType;
        public GCryptValue<string>              beamPrefab;
        public GCryptValue<bool>                beamPenetrate;

        // Move Skill --------------------------------------------------
        public GCryptValue<float>               moveTime;
        public GCryptValue<float>               moveDistance;
        public GCryptValue<float>               moveMaxHeight;
        public GCryptValue<bool>                movePushSearch;

        // Push Skill --------------------------------------------------
        public GCryptValue<float>               pushApplyTime;
        public GCryptValue<float>               pushTime;
        public GCryptValue<float>               pushDistance;
        public GCryptValue<float>               pushMaxHeight;
        public GCryptValue<float>               pushSearchDistance;

        // Pull Skill --------------------------------------------------
        public GCryptValue<float>               pullApplyTime;
        public GCryptValue<float>               pullTime;
        public GCryptValue<float>               pullDistance;
        public GCryptValue<float>               pullMaxHeight;

        // Char Skill --
        public GCryptValue<bool>                moveCharCollision;

        // Effect ------------------------------------------------------
        public GCryptValue<string>[]            useEffect;
        public GCryptValue<string>[]            useSound;

        public GCryptValue<string>[]            damageEffect;       // 몬스터나 적 캐릭터에게 줌 ( 일반 공격 )
        public GCryptValue<string>[]            damageSound;

        public GCryptValue<string>              pushHitEffect;      // 몬스터나 적 캐릭터가 맞으면 출력(밀림 스킬)
        public GCryptValue<string>              pullHitEffect;      // 몬스터나 적 캐릭터가 맞으면 출력(당김 스킬)

        // 소환 --------------------------------------------------------
        public GCryptValue<float>               summonApplyTime;
        public GCryptValue<float>               summonDistance;

        // 스킬로 버프 -------------------------------------------------
        public GCryptValue<E_TARGET>            extBuffTarget;
        public GCryptValue<float>               extBuffDistance;
        public GCryptValue<float>               extBuffAngle;
        public GCryptValue<float>               extBuffStartAngleWidth;

        // Char Skill --------------------------------------------------
        public GCryptValue<bool>                isCharSkill;
        public GCryptValue<string>              prefabIndicator;

        public GCryptValue<bool>                isHitAnimation;
    }

    private Dictionary<int, S_Data>             m_hashList;
    /// <summary>
    /// Per-type id lists consulted by GetDataType before it falls back to m_listAll.
    /// </summary>
    private Dictionary<int, List<int>>          m_hashType;
    /// <summary>
    /// Every loaded id in the order rows arrived; GetDataType returns it when a type has no list of
    /// its own.
    /// </summary>
    private List<int>                           m_listAll;

    public Dictionary<int, S_Data> hashList     { get { return m_hashList; } }

    public SACSVSkill()
    {
        m_hashList      = new Dictionary<int, S_Data>();
        m_hashType      = new Dictionary<int, List<int>>();
        m_listAll       = new List<int>();

        SetCallback(OnCallback);
    }

    ~SACSVSkill()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
        m_listAll.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data t_data = new S_Data();

        t_data.id.value                 = GetItem_Int(hashValue, "id");
        t_data.name.value               = GetItem_Str(hashValue, "name");
        t_data.desc.value               = GetItem_Str(hashValue, "desc");
        t_data.icon.value               = GetItem_Str(hashValue, "icon");

        t_data.target.value             = GetItem_Enum<E_TARGET>   (hashValue, "target");
        t_data.pressType.value          = GetItem_Enum<E_PRESS_TYPE>(hashValue, "press_type");
        t_data.uiType.value             = GetItem_Enum<E_UI_TYPE>   (hashValue, "ui_type");
        t_data.uiInput.value            = GetItem_Enum<E_UI_INPUT>  (hashValue, "ui_input");

        t_data.enableMovingReady.value  = GetItem_Bool(hashValue,  "enable_moving_ready");
        t_data.enableMovingUse.value    = GetItem_Bool(hashValue,  "enable_moving_use");
        t_data.rotationSpeed.value      = GetItem_Float(hashValue, "rotation_speed");
        t_data.pressApplyDelay.value    = GetItem_Float(hashValue, "press_apply_delay");

        t_data.mp.value                 = GetItem_Int(hashValue,   "mp");
        t_data.distance.value           = GetItem_Float(hashValue, "distance");
        t_data.angle.value              = GetItem_Float(hashValue, "angle");
        t_data.startAngleWidth.value    = GetItem_Float(hashValue, "start_angle_width");
        t_data.delay.value              = GetItem_Float(hashValue, "delay");
        t_data.castTime.value           = GetItem_Float(hashValue, "cast_time");
        t_data.limitTime.value          = GetItem_Float(hashValue, "limit_time");

        // Motion Type -------------------------------------------------
        t_data.motionTypeResetDelay.value = GetItem_Float(hashValue, "motion_type_reset_delay");

        t_data.motionTypeCount.value    = GetItem_Int(hashValue,   "motion_type_count");
        // The count sizes the array. A count of 0 gives an empty array and skips the loop, while a
        // negative count makes the array allocation throw.
        t_data.motionType               = new GCryptValue<int>[t_data.motionTypeCount.value];

        for (int i = 0; i < t_data.motionTypeCount.value; ++i)
        {
            // Column suffixes are 1-based: with a count of 3, indices 0 to 2 read motion_type_1 to
            // motion_type_3.
            string t_tag = (i + 1).ToString();

            t_data.motionType[i].value = GetItem_Int(hashValue, "motion_type_" + t_tag);
        }

        // Press Skill Type --------------------------------------------
        t_data.pressSkillID.value       = GetItem_Int(hashValue,   "press_skill_id");
        t_data.pressSkillTime.value     = GetItem_Float(hashValue, "press_skill_time");

        // Time Skill ---------------------------------------------------
        t_data.beamType.value           = GetItem_Enum<E_BEAM>(hashValue, "beam_type");
        t_data.beamPrefab.value         = GetItem_Str(hashValue,  "beam_prefab");
        t_data.beamPenetrate.value      = GetItem_Bool(hashValue, "beam_penetrate");

        // Move Skill --------------------------------------------------
        t_data.moveTime.value           = GetItem_Float(hashValue, "move_time");
        t_data.moveDistance.value       = GetItem_Float(hashValue, "move_distance");
        t_data.moveMaxHeight.value      = GetItem_Float(hashValue, "move_max_height");
        t_data.movePushSearch.value     = GetItem_Bool(hashValue,  "move_push_search");

        // Push Skill --------------------------------------------------
        t_data.pushApplyTime.value      = GetItem_Float(hashValue, "push_apply_time");       // 스킬 핸들링 시간에서 이시간 이후로 적용됨
        t_data.pushTime.value           = GetItem_Float(hashValue, "push_time");
        t_data.pushDistance.value       = GetItem_Float(hashValue, "push_distance");
        t_data.pushMaxHeight.value      = GetItem_Float(hashValue, "push_max_height");
        t_data.pushSearchDistance.value = GetItem_Float(hashValue, "push_search_distance");

        // Pull Skill --------------------------------------------------
        t_data.pullApplyTime.value      = GetItem_Float(hashValue, "pull_apply_time");       // 스킬 핸들링 시간에서 이시간 이후로 적용됨
        t_data.pullTime.value           = GetItem_Float(hashValue, "pull_time");
        t_data.pullDistance.value       = GetItem_Float(hashValue, "pull_distance");
        t_data.pullMaxHeight.value      = GetItem_Float(hashValue, "pull_max_height");

        // Char Skill Type ---------------------------------------------
        t_data.moveCharCollision.value  = GetItem_Bool(hashValue, "char_collision");

        // Effect ------------------------------------------------------
        t_data.useEffect                = new GCryptValue<string>[t_data.motionTypeCount.value];
        t_data.useSound                 = new GCryptValue<string>[t_data.motionTypeCount.value];

        t_data.damageEffect             = new GCryptValue<string>[t_data.motionTypeCount.value];
        t_data.damageSound              = new GCryptValue<string>[t_data.motionTypeCount.value];

        // The loop uses the same 1-based suffixes as the motion type loop, so arrays at the same
        // index describe the same motion.
        for (int i = 0; i < t_data.motionTypeCount.value; ++i)
        {
            string t_tag = (i + 1).ToString();

            t_data.useEffect[i].value = GetItem_Str(hashValue, "use_effect_" + t_tag);
            t_data.useSound[i].value  = GetItem_Str(hashValue, "use_sound_" + t_tag);

            t_data.damageEffect[i].value = GetItem_Str(hashValue, "damage_effect_" + t_tag);
            t_data.damageSound[i].value = GetItem_Str(hashValue,  "damage_sound_" + t_tag);
        }

        t_data.pushHitEffect.value       = GetItem_Str(hashValue, "push_hit_effect");
        t_data.pullHitEffect.value       = GetItem_Str(hashValue, "pull_hit_effect");

        // Summon ------------------------------------------------------
        t_data.summonApplyTime.value     = GetItem_Float(hashValue, "summon_apply_time");
        t_data.summonDistance.value      = GetItem_Float(hashValue, "summon_distance");

        // Ext Buff ----------------------------------------------------
        t_data.extBuffTarget.value          = GetItem_Enum<E_TARGET>(hashValue, "ext_buff_target");
        t_data.extBuffDistance.value        = GetItem_Float(hashValue,  "ext_buff_distance");
        t_data.extBuffAngle.value           = GetItem_Float(hashValue,  "ext_buff_angle");
        t_data.extBuffStartAngleWidth.value = GetItem_Float(hashValue,  "ext_buff_start_angle_width");

        // Char Skill --------------------------------------------------
        t_data.isCharSkill.value    = GetItem_Bool(hashValue, "char_skill");
        t_data.prefabIndicator.value = GetItem_Str(hashValue, "prefab_indicator"); 

        t_data.isHitAnimation.value = GetItem_Bool(hashValue, "hit_animation"); 

        // This runs after every column has been read, so for self-targeted skills it overrides
        // whatever the angle column held.
        if (t_data.target.value == E_TARGET.MySelf)
            t_data.angle.value = 360f;

        // The extra buff angle is widened on its own target, independent of the skill's main
        // target.
        if (t_data.extBuffTarget.value == E_TARGET.MySelf)
            t_data.extBuffAngle.value = 360f;

        // Dictionary.Add throws on a duplicate id before the id reaches m_listAll, so the two
        // collections never disagree about that row.
        m_hashList.Add(t_data.id.value, t_data);
        m_listAll.Add(t_data.id.value);
    }

    public S_Data GetData(int id)
    {
        S_Data t_data = new S_Data();

        // TryGetValue resets t_data to default when the id is missing, so an unknown id returns a
        // default-constructed struct.
        if (m_hashList.TryGetValue(id, out t_data))
            return t_data;

        return t_data;
    }

    public List<int> GetDataType(int type)
    {
        List<int> t_list = null;

        if (m_hashType.TryGetValue(type, out t_list))
            return t_list;

        // Returns the shared list itself, so a caller that modifies it changes m_listAll.
        return m_listAll;
    }
}
