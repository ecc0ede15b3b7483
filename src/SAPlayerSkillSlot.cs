/*
 * Tracks a player's two skill resources and on-ground skill indicators. mp refills by one point
 * each time fillTimestamp has passed on the network timestamp, counted from useTimestamp. sp is
 * spent by character skills and gained from the mp that other skills spend, so Use moves points
 * from one pool to the other. Init stores the skill IDs, fills mp to the current maxMP, caps sp
 * from the character skill's cost and enables Update, so maxMP must be set first. LoadUI creates
 * six pooled indicators; SetUIType selects, scales and shows one, UpdateInput aims it, and
 * ResetUI, ReleaseSelectUI and the uiDuration countdown hide it.
 */
using UnityEngine;

public class SAPlayerSkillSlot : MonoBehaviour {

    public SAObject						objSrc { get; set; }

    private GCryptValue<int >			m_cvUseTimestamp;
    /// <summary>
    /// Network timestamp from which the next mp point is timed; Init sets it to 0.
    /// </summary>
    public int							useTimestamp { get { return m_cvUseTimestamp.value; } set { m_cvUseTimestamp.value = value; } }

    private GCryptValue<int > 			m_cvCharSkillD;
    public int							charSkillID { get { return m_cvCharSkillD.value; } private set { m_cvCharSkillD.value = value; } }

    private GCryptValue<int >			m_cvCharSkilLevel;
    public int							charSkillLevel { get { return m_cvCharSkilLevel.value; } private set { m_cvCharSkilLevel.value = value; } }

    private GCryptValue<int >			m_cvWeaponSkillD;
    public int							weaponSkillID { get { return m_cvWeaponSkillD.value; } private set { m_cvWeaponSkillD.value = value; } }

    private GCryptValue<int >			m_cvWeaponSkilLevel;
    public int							weaponSkillLevel { get { return m_cvWeaponSkilLevel.value; } private set { m_cvWeaponSkilLevel.value = value; } }

    private GCryptValue<int >			m_cvAttckID;
    public int							attackID { get { return m_cvAttckID.value; } private set { m_cvAttckID.value = value; } }

    private GCryptValue<int >			m_cvAttckLevel;
    public int							attackLevel { get { return m_cvAttckLevel.value; } private set { m_cvAttckLevel.value = value; } }

    private GCryptValue<int >			m_cvChargeLevel;
    public int							chargeLevel { get { return m_cvChargeLevel.value; } private set { m_cvChargeLevel.value = value; } }

    // 변신중에 뭔가 죽을 수 있다. 하여 별도관리
    private GCryptValue<int >			m_cvCostumeBuffID;
    public int							costumeBuffID { get { return m_cvCostumeBuffID.value; } private set { m_cvCostumeBuffID.value = value; } }

    private GCryptValue<SACSVSkill.E_TARGET > m_cvCostumeTarget;
    public SACSVSkill.E_TARGET          costumeTarget { get { return m_cvCostumeTarget.value; } private set { m_cvCostumeTarget.value = value; } }

    private GCryptValue<int >			m_cvMP;
    private GCryptValue<int >			m_cvMaxMP;
    /// <summary>
    /// Init does not set this but reads it to fill mp, so it must be assigned before Init.
    /// </summary>
    public int							maxMP { get { return m_cvMaxMP.value; } set { m_cvMaxMP.value = value; } }
    public int							mp {
        get { return m_cvMP.value; }
        set {
            // Capped at maxMP.
            int newValue = Mathf.Min(value, maxMP);
            if(m_cvMP.value != newValue) {
                // Dropping from a full bar starts the refill clock now. E.g. with max 5, going 5→3
                // stamps useTimestamp, but a later 3→2 does not, so the refill timing already
                // under way is kept.
                if(m_cvMaxMP.value == m_cvMP.value && m_cvMaxMP.value > newValue) {
                    useTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
                }
                m_cvMP.value = newValue;
            }
        }
    }

    private GCryptValue<float >			m_cvMPTimeSpeedRate;
    public float						mpTimeSpeedRate { get { return m_cvMPTimeSpeedRate.value; } set { m_cvMPTimeSpeedRate.value = value; } }

    public float						mpFillTime { 
        get { 
            // Fraction of the current refill interval that has elapsed, from 0 to 1.
            int diffTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp - this.useTimestamp; 
            return Mathf.Clamp01((float)diffTimestamp / (float)this.fillTimestamp); 
        } 
    }

    private GCryptValue<int >			m_cvSP;
    /// <summary>
    /// Capped at maxSP, which Init takes from the character skill's cost.
    /// </summary>
    public int							sp { get { return m_cvSP.value; } set { m_cvSP.value = Mathf.Min(value, m_cvMaxSP.value); } }
    private GCryptValue<int >			m_cvMaxSP;
    public int							maxSP { get { return m_cvMaxSP.value; } }

    public float						mpRate { get { return Mathf.Clamp01((float)mp / (float)m_cvMaxMP.value); } }
    /// <summary>
    /// Progress toward a full mp bar; see GetNeedMPTimeRate.
    /// </summary>
    public float						mpTimeRate { get { return GetNeedMPTimeRate(m_cvMaxMP.value); } }

    /// <summary>
    /// Pooled indicators created by LoadUI and removed again by Destroy.
    /// </summary>
    private SAObjectSkillUI				m_objUIArrow = null;
    private SAObjectSkillUI				m_objUIRange = null;
    private SAObjectSkillUI				m_objUIStair = null;
    private SAObjectSkillUI				m_objUITarget = null;
    private SAObjectSkillUI				m_objUIFanShape = null;
    private SAObjectSkillUI				m_objUIFanShapeSmall = null;
    /// <summary>
    /// The indicator in use, or null; uiDir and uiPos read its pose and return zero when none is
    /// selected.
    /// </summary>
    private SAObjectSkillUI				m_objSelect = null;

    public Vector3						uiDir {
        get {
            if(null == m_objSelect) {
                return Vector3.zero;
            }
            return m_objSelect.tmCache.forward;
        }
    }
    public Vector3 uiPos {
        get {
            if(null == m_objSelect) {
                return Vector3.zero;
            }
            return m_objSelect.tmCache.position;
        }
    }

    public int fillTimestamp {
        get {
            float buffTime;
            if(null != objSrc) {
                SACSVBuff.S_Status stBuffStatus = objSrc.buff.status;
                buffTime = stBuffStatus.mpFillTimeRate.value;
            }
            else {
                buffTime = 0.0f;
            }
            // A 7 s base interval is halved when leftTime is 60 or less, stretched by the buff
            // rate, divided by mpTimeSpeedRate and scaled by 1000. E.g. rate 1, 30 left and buff
            // 0.2 give ceil(7 × 0.5 × 1.2 × 1000) = 4200.
            float stageTime = GSingletonMono<SAPlayManager>.Inst.leftTime <= 60.0f ? 0.5f : 1.0f;
            return Mathf.CeilToInt(7.0f / this.mpTimeSpeedRate * stageTime * (1.0f + buffTime) * 1000.0f);
        }
    }

    /// <summary>
    /// Skill distance of the current indicator; UpdateInput's UIPos case scales the input offset by
    /// it.
    /// </summary>
    private float						m_fUseDistance		= 0.0f;
    private float						m_fUIDuration		= 0.0f;
    public float						uiDuration {
        set {
            // Takes effect once per reset: it frees the indicator from its parent so it stays
            // where it is, and starts the countdown in Update. Later writes are ignored until
            // ResetUI(false, …) clears the flag.
            if(false == m_IsResetUI && null != m_objSelect) {
                m_objSelect.tmCache.parent = null;
                m_fUIDuration = value;
                m_IsResetUI = true;
            }
        }
    }

    /// <summary>
    /// Largest distance among the three skills, filled by Init.
    /// </summary>
    private float						m_fMaxDistance		= 0;
    public float						maxDistance { get { return m_fMaxDistance; } }

    /// <summary>
    /// Target type of the last skill passed to SetUIType; Total until then.
    /// </summary>
    private SACSVSkill.E_TARGET			m_eTarget			= SACSVSkill.E_TARGET.Total;
    public SACSVSkill.E_TARGET			target { get { return m_eTarget; } }

    /// <summary>
    /// Set while an indicator is held for a countdown or a deferred reset; while set, uiDuration
    /// writes are ignored.
    /// </summary>
    private bool						m_IsResetUI			= false;

    private void Update() {
        // Nothing runs outside a room.
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom) {
            return;
        }

        // Below max, at most one point is added per frame. useTimestamp moves forward by exactly
        // one interval rather than to now, so leftover time counts toward the next point. E.g.
        // interval 4000 and elapsed 4500 give +1 mp with 500 already counted.
        if(m_cvMaxMP.value > this.mp) {
            int elapsed = GSingletonPun<GPhotonManager>.Inst.timeStamp - this.useTimestamp;
            int timestamp = this.fillTimestamp;
            if(timestamp <= elapsed) {
                this.mp += 1;
                this.useTimestamp += timestamp;
            }
        }

        // A zero duration means no countdown, so the indicator stays until it is reset elsewhere.
        if(m_IsResetUI && false == Mathf.Approximately(m_fUIDuration, 0.0f)) {
            m_fUIDuration -= Time.deltaTime;
            if(0.0f >= m_fUIDuration) {
                ResetUI(false, false);
            }
        }
    }

    public void Init(int charSkillID, int charSkillLevel, int weaponSkillID, int weaponSkillLevel, int attackID, int attackLevel,
        int chargeLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget) 
    {
        this.charSkillID = charSkillID;
        this.charSkillLevel = charSkillLevel;
        this.weaponSkillID = weaponSkillID;
        this.weaponSkillLevel = weaponSkillLevel;
        this.attackID = attackID;
        this.attackLevel = attackLevel;
        this.chargeLevel = chargeLevel;
        this.costumeBuffID = costumeBuffID;
        this.costumeTarget = costumeTarget;
        // Filling mp to maxMP does not stamp useTimestamp; it is zeroed right after.
        this.mp = m_cvMaxMP.value;
        this.mpTimeSpeedRate = 1.0f;
        this.useTimestamp = 0;

        SACSVSkill.S_Data csvCharSkill = GSingleton<SACSVManager>.Inst.skill.GetData(charSkillID);
        // The sp cap is the character skill's mp cost.
        m_cvMaxSP.value = csvCharSkill.mp.value;

        // Starting from float.MinValue lets the first Max take the character skill's distance as
        // it is.
        m_fMaxDistance = float.MinValue;
        m_fMaxDistance = Mathf.Max(m_fMaxDistance, csvCharSkill.distance.value);
        SACSVSkill.S_Data csvWeaponSkill = GSingleton<SACSVManager>.Inst.skill.GetData(weaponSkillID);
        m_fMaxDistance = Mathf.Max(m_fMaxDistance, csvWeaponSkill.distance.value);
        SACSVSkill.S_Data csvAttack = GSingleton<SACSVManager>.Inst.skill.GetData(attackID);
        m_fMaxDistance = Mathf.Max(m_fMaxDistance, csvAttack.distance.value);

        this.enabled = true;
    }

    /// <summary>
    /// Each loaded indicator has Destroy called, is removed from the pool under the play manager's
    /// transform and is cleared, so LoadUI can create it again. Disabling the component then stops
    /// mp regen and the countdown.
    /// </summary>
    public void Destroy() {
        if(null != m_objUIArrow) {
            m_objUIArrow.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUIArrow.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUIArrow = null;
        }
        if(null != m_objUIRange) {
            m_objUIRange.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUIRange.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUIRange = null;
        }
        if(null != m_objUIStair) {
            m_objUIStair.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUIStair.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUIStair = null;
        }
        if(null != m_objUITarget) {
            m_objUITarget.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUITarget.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUITarget = null;
        }
        if(null != m_objUIFanShape) {
            m_objUIFanShape.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUIFanShape.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUIFanShape = null;
        }
        if(null != m_objUIFanShapeSmall) {
            m_objUIFanShapeSmall.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objUIFanShapeSmall.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objUIFanShapeSmall = null;
        }
        this.enabled = false;
    }

    /// <summary>
    /// Character skills are paid from sp and all others from mp; the csv mp column is the cost in
    /// both cases.
    /// </summary>
    public bool IsUse(int id) {
        SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(id);
        if(csv.isCharSkill.value) {
            if(this.sp >= csv.mp.value) {
                return true;
            }
            else {
                return false;
            }
        }
        else {
            if(this.mp >= csv.mp.value) {
                return true;
            }
            else {
                return false;
            }
        }
    }

    /// <summary>
    /// With checkMP false, nothing is checked or charged and true is returned.
    /// </summary>
    public bool Use(int id, bool checkMP = true) {
        if(checkMP) {
            if(false == IsUse(id)) {
                return false;
            }
        }

        SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(id);
        if(checkMP) {
            if(csv.isCharSkill.value) {
                this.sp -= csv.mp.value;
            }
            else {
                // mp spent on a non-character skill is added to sp, capped by maxSP. E.g. cost 2,
                // mp 5, sp 3 and maxSP 4 give mp 3 and sp 4.
                this.mp -= csv.mp.value;
                this.sp += csv.mp.value;
            }
        }

        return true;
    }

    /// <summary>
    /// Measures progress from an empty bar to holding need points. begin is useTimestamp minus one
    /// interval per point held; end is useTimestamp plus one interval per point missing. E.g.
    /// interval 7000, mp 1, useTimestamp 10000 and need 3 give begin 3000 and end 24000, so at
    /// 17000 the rate is 14000 / 21000 ≈ 0.67.
    /// </summary>
    public float GetNeedMPTimeRate(int need) {
        int curMP = this.mp;
        if(need <= curMP) {
            return 1.0f;
        }
        else {
            int timestamp = this.fillTimestamp;
            int useTimestamp = this.useTimestamp;
            int begin = useTimestamp - (curMP * timestamp);
            int end = useTimestamp + ((need - curMP) * timestamp);
            return Mathf.Clamp01((float)(GSingletonPun<GPhotonManager>.Inst.timeStamp - begin) / (float)(end - begin));
        }
    }

    public void LoadUI() {
        if(null == m_objUIArrow) {
            // Each indicator is created once, starts inactive and copies objSrc. Its Update does
            // nothing without a source, so objSrc must be set before LoadUI.
            m_objUIArrow = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UI_direction", true, this.transform);
            m_objUIArrow.objSrc = this.objSrc;
            m_objUIArrow.gameObject.SetActive(false);
        }
        if(null == m_objUIRange) {
            m_objUIRange = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UI_range_green", true, this.transform);
            m_objUIRange.objSrc = this.objSrc;
            m_objUIRange.gameObject.SetActive(false);
        }
        if(null == m_objUIStair) {
            m_objUIStair = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UIStair", true, this.transform);
            m_objUIStair.objSrc = this.objSrc;
            m_objUIStair.gameObject.SetActive(false);
        }
        if(null == m_objUITarget) {
            m_objUITarget = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UI_target_green", true, this.transform);
            m_objUITarget.objSrc = this.objSrc;
            m_objUITarget.gameObject.SetActive(false);
        }
        if(null == m_objUIFanShape) {
            m_objUIFanShape = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UI_rotation_big", true, this.transform);
            m_objUIFanShape.objSrc = this.objSrc;
            m_objUIFanShape.gameObject.SetActive(false);
        }
        if(null == m_objUIFanShapeSmall) {
            m_objUIFanShapeSmall = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI >("Effect/Prefabs/Indicator/UI_rotation_small", true, this.transform);
            m_objUIFanShapeSmall.objSrc = this.objSrc;
            m_objUIFanShapeSmall.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the indicator visible but frozen: it is detached, and skillID 0 stops readiness
    /// recoloring.
    /// </summary>
    public void LockSelectUI() {
        if(null != m_objSelect) {
            m_objSelect.skillID = 0;
            m_objSelect.tmCache.parent = null;
        }
    }

    public void ReleaseSelectUI() {
        if(null != m_objSelect) {
            m_objSelect.gameObject.SetActive(false);
            m_objSelect = null;
        }
    }

    public void ResetUI(bool checkDuration, bool releaseUI) {
        // Deferred mode keeps the indicator shown and marks a reset as pending, so later
        // uiDuration writes are ignored; the UI type stays set.
        if(checkDuration) {
            m_IsResetUI = true;
            if(null != m_objSelect) {
                m_objSelect.tmCache.parent = null;
                m_objSelect.skillID = 0;
            }
        }
        else {
            // Immediate mode detaches the indicator and then either deactivates and drops it, or
            // fades it out while it stays selected until SAObjectSkillUI.Update releases it at
            // alpha 0. Clearing m_eUIType makes the next _SetUIType rebuild even for the same
            // type.
            if(null != m_objSelect) {
                m_objSelect.tmCache.parent = null;
                if(releaseUI) {
                    ReleaseSelectUI();
                }
                else {
                    m_objSelect.Show(false);
                }
            }
            m_fUIDuration = 0.0f;
            m_IsResetUI = false;
            m_eUIType = SACSVSkill.E_UI_TYPE.Total;
        }
    }

    private SACSVSkill.E_UI_TYPE		m_eUIType			= SACSVSkill.E_UI_TYPE.Total;

    public void SetUIType(SACSVSkill.S_Data csv, SACSVSkillLevel.S_Data csvLevel, float charSize, float duration, bool check = false) {
        // With check set, an indicator already in use is kept.
        if(check && null != m_objSelect) {
            return;
        }
        float size = 0.0f;
        // A new indicator waits 0.1 s before fading in; one that replaces a showing indicator
        // fades in at once.
        float startDelay = null != m_objSelect ? 0.0f : 0.1f;
        // Releases the current indicator and clears m_eUIType, so _SetUIType always picks anew.
        ResetUI(false, true);
        switch(csv.uiType.value) {
            case SACSVSkill.E_UI_TYPE.Arrow: {
                // Arrow width is startAngleWidth, or the character size when that is 0.
                if(Mathf.Approximately(csv.startAngleWidth.value, 0.0f)) {
                    size = charSize;
                }
                else {
                    size = csv.startAngleWidth.value;
                }
            } break;
            case SACSVSkill.E_UI_TYPE.Target: {
                // Target size is the level bullet's range, or its summon's size if the bullet has
                // a summon, else the level's own summon size, else 1. Other types leave size at 0,
                // which they do not use.
                if(0 != csvLevel.bulletID.value) {
                    SACSVBullet.S_Data csvBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(csvLevel.bulletID.value);
                    if(0 == csvBullet.summonID.value) {
                        size = csvBullet.range.value;
                    }
                    else {
                        SACSVSummon.S_Data csvSummon = GSingleton<SACSVManager>.Inst.summon.GetData(csvBullet.summonID.value);
                        size = csvSummon.size.value;
                    }
                }
                else if(0 != csvLevel.summonID.value) {
                    SACSVSummon.S_Data csvSummon = GSingleton<SACSVManager>.Inst.summon.GetData(csvLevel.summonID.value);
                    size = csvSummon.size.value;
                }
                else {
                    size = 1.0f;
                }
            } break;
        }
        // A skill with zero mp cost passes false, so its indicator is not recolored by readiness.
        _SetUIType(csv.id.value, csv.uiType.value, csv.distance.value, size, duration, startDelay, csv.mp.value == 0 ? false : true);
        m_eTarget = csv.target.value;
    }

    private void _SetUIType(int skillID, SACSVSkill.E_UI_TYPE uiType, float distance, float range, float duration, float startDelay, bool checkReadySkill) {
        // Acts only when the type changes; after SetUIType's reset that holds unless uiType is
        // Total.
        if(m_eUIType != uiType) {
            Vector3 vScale = Vector3.one;
            m_fUIDuration = duration;
            m_eUIType = uiType;
            switch(m_eUIType) {
                case SACSVSkill.E_UI_TYPE.Arrow:
                    m_objSelect = m_objUIArrow;
                    // Arrow scales width by range and length by distance. Range treats distance as
                    // a radius and doubles it; Stair keeps scale 1; Ally and Enemy show no
                    // indicator.
                    vScale = new Vector3(range, 1.0f, distance);
                    break;
                case SACSVSkill.E_UI_TYPE.Range:
                    m_objSelect = m_objUIRange;
                    vScale = new Vector3(distance * 2.0f, 1.0f, distance * 2.0f);
                    break;
                case SACSVSkill.E_UI_TYPE.Stair:
                    m_objSelect = m_objUIStair;
                    break;
                case SACSVSkill.E_UI_TYPE.Target:
                    m_objSelect = m_objUITarget;
                    vScale = new Vector3(range, 1.0f, range);
                    break;
                case SACSVSkill.E_UI_TYPE.Ally:
                    m_objSelect = null;
                    break;
                case SACSVSkill.E_UI_TYPE.Enemy:
                    m_objSelect = null;
                    break;
                case SACSVSkill.E_UI_TYPE.FanShape:
                    m_objSelect = m_objUIFanShape;
                    vScale = new Vector3(distance, 1.0f, distance);
                    break;
                case SACSVSkill.E_UI_TYPE.FanShapeSmall:
                    m_objSelect = m_objUIFanShapeSmall;
                    vScale = new Vector3(distance, 1.0f, distance);
                    break;
            }

            if(null != m_objSelect) {
                // Parenting to the local player and zeroing the local pose places the indicator on
                // the player. Detaching afterwards keeps that world pose, but the indicator no
                // longer follows the player.
                m_objSelect.tmCache.parent = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache;
                m_objSelect.tmCache.localPosition = Vector3.zero;
                m_objSelect.tmCache.localRotation = Quaternion.identity;
                m_objSelect.tmScale.localScale = vScale;
                m_objSelect.tmCache.parent = null;
                m_fUseDistance = distance;

                if(false == checkReadySkill) {
                    // Assigns the parameter, not a field, so only the indicator receives 0.
                    skillID = 0;
                }
                m_objSelect.Show(true, skillID, startDelay);
            }
        }
    }

    /// <summary>
    /// Moves the selected indicator or the player, depending on input. Every path returns false,
    /// and near-zero directions are ignored in the UIRot and UIPos cases.
    /// </summary>
    public bool UpdateInput(SACSVSkill.E_UI_INPUT input, Vector3 dir, Vector3 posRate) {
        if(null == m_objSelect) {
            return false;
        }
        float smoothDeltaTime = GDateTime.smoothDeltaTime;
        Vector3 vNewPos = Vector3.zero;
        Vector3 vCharPos = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position;

        Vector3 vForward = Vector3.zero;
        switch(input) {
            case SACSVSkill.E_UI_INPUT.None: {
            } break;
            case SACSVSkill.E_UI_INPUT.UIRot: {

                if(0.001f > dir.sqrMagnitude) { return false; }
                m_objSelect.tmCache.position = vCharPos;
                m_objSelect.tmCache.rotation = Quaternion.LookRotation(dir, Vector3.up);
            } break;
            case SACSVSkill.E_UI_INPUT.Char4DirRot: {

                Vector3 euler = Quaternion.LookRotation(dir, Vector3.up).eulerAngles;
                // Snaps the yaw to the nearest multiple of 90 and rotates the player, not the
                // indicator. E.g. 130° gives int(1.94) = 1, i.e. 90°, and 140° gives int(2.06) =
                // 2, i.e. 180°.
                dir = Quaternion.Euler(new Vector3(0.0f, (int)(euler.y / 90.0f + 0.5f) * 90.0f, 0.0f)).eulerAngles;
                GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.rotation = Quaternion.Euler(dir);
            } break;
            case SACSVSkill.E_UI_INPUT.UIPos: {
                if(0.001f > dir.sqrMagnitude) { return false; }

                // posRate is scaled by the skill distance, e.g. (0.5, 0, 0) with distance 8 lands
                // 4 units along x from the player. The result goes to GPosition.GetPos with a
                // downward direction and the Ray_BG layer mask.
                vNewPos = vCharPos + posRate * m_fUseDistance;
                m_objSelect.tmCache.position = GPosition.GetPos(vNewPos, 10.0f, 0.0f, 
                    Vector3.down, 0.0f, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_BG]);
                m_objSelect.tmCache.rotation = Quaternion.LookRotation(dir, Vector3.up);
            } break;
        }

        return false;
    }
}
