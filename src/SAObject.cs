/*
 * Gives each in-match object, such as players, summons, monsters, item boxes and map pieces, a
 * common MonoBehaviour base with an identity (type and index), hit points, team, visibility and
 * movement rules. Helper components such as skills, buffs, AI, the HP bar and collider casting are
 * attached lazily the first time their property is read. Tint, fade and grayscale effects work on
 * a per-object list of renderers, each paired with private alpha and grayscale material copies,
 * and the color, alpha and grayscale setters swap those materials in and out. Update fades alpha
 * toward its target, shows queued damage numbers when their time comes and expires the
 * moving-obstacle effect, while SetDamage fills that queue and starts a red flash. Destroy resets
 * per-match state so the object can be pooled, OnDestroy also frees the material copies, and
 * static helpers convert between S_Index values, strings and live objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most gameplay values here are virtual with neutral defaults (type Total, id 0, maxHP 0, size 1),
/// so a subclass changes behaviour by overriding those members.
/// </summary>
public class SAObject : MonoBehaviour
{
    /// <summary>
    /// Object categories used as the type half of an S_Index; base objects report Total, which no
    /// lookup in GetIndexTarget handles.
    /// </summary>
    public enum E_OBJECT
    {
        Player,
        Summon,
        ItemBox,
        Defence,
        Monster,
        Antenna,
        Rocket,
        Practice,

        /// <summary>
        /// Count of real categories; it also works as the "no type" value returned by the base type
        /// property.
        /// </summary>
        Total,
    }

    /// <summary>
    /// Indices into the static layerMask table; the Ray_ entries hold bit masks for physics casts,
    /// while the plain entries hold raw layer numbers for comparing or assigning gameObject.layer.
    /// </summary>
    public enum E_LAYER_MASK
    {
        Ray_Character,
        Ray_Wall,
        Ray_Object,
        Ray_Forest,
        Ray_UI,
        Ray_WallObject,
        Ray_Monster,
        Ray_Box,
        Default,
        UI,
        Wall,
        Character,
        Object,
        Forest,
        UITop,
        Room,
        Monster,
        Box,
        BoxOpen,
        Result,
        Ray_BG,     // floor mask (layer "BG"); last, so the uses by number (layerMask[18] ...) keep their index

        Total,
    }

    /// <summary>
    /// Result of IsCollsion: which kind of collider the cast met first, or None when nothing was
    /// hit.
    /// </summary>
    public enum E_COLLISION
    {
        None,
        Wall,
        Object,
        Character,

        Total,
    }

    /// <summary>
    /// Pairs an object category with its index, so one object can be named across the match and
    /// resolved again through GetIndexTarget.
    /// </summary>
    [System.Serializable]
    public struct S_Index
    {
        public E_OBJECT type;
        public int index;

        public S_Index(E_OBJECT _type, int _index)
        {
            type = _type;
            index = _index;
        }
    }

    /// <summary>
    /// One pending floating damage number: the Time.time at which to show it and the signed amount,
    /// both held in GCryptValue wrappers and read through the properties below.
    /// </summary>
    private struct S_Damage
    {
        private GCryptValue<float> m_cvTime;
        private GCryptValue<int> m_cvDamage;

        public float time { get { return m_cvTime.value; } set { m_cvTime.value = value; } }
        public int damage { get { return m_cvDamage.value; } set { m_cvDamage.value = value; } }
    }

    /// <summary>
    /// A tracked renderer plus its three materials: the original shared one and two per-object
    /// copies made in _AddRenderer, so changing the copies never alters the shared source asset.
    /// </summary>
    protected struct S_Renderer
    {
        public Renderer renderer;

        public Material materialSrc;
        public Material materialAlpha;
        public Material materialGrayscale;
    }

    /// <summary>
    /// While true, enableMoving returns false.
    /// </summary>
    public bool ride { get; set; }
    public bool enableMovingSkill { get; set; } // 움직일수 있는 스킬 사용 가능

    public bool enableRoomHide { get; set; }
    public float searchDistance { get; set; } // AI 에서 검색할 거리

    /// <summary>
    /// Fade speed multiplier that Update applies to smoothDeltaTime when moving alpha toward
    /// alphaTarget * alphaRateTarget.
    /// </summary>
    public float alphaSpeed { get; set; }
    public float colorSpeed { get; set; }
    /// <summary>
    /// Update fades toward the product of alphaTarget and alphaRateTarget, so either factor alone
    /// can dim the object; OnEnable resets both to 1.
    /// </summary>
    public float alphaTarget { get; set; }
    public float alphaRateTarget { get; set; }

    /// <summary>
    /// Scene anchor points set in the inspector; tmBullet is the parent that _LoadWeaponBullet
    /// passes to the pool for the weapon bullet object.
    /// </summary>
    public Transform tmHitPos;
    public Transform[] tmAttackPos;
    public Transform tmBlockPos;
    public Transform tmBullet;

    public Vector3 pushSearchLocalPos { get; set; }
    public Collider colliderForest { get; set; }

    /// <summary>
    /// Built once and shared by every instance; null only until the first read of layerMask.
    /// </summary>
    private static int[] g_nLayerMask = null;
    /// <summary>
    /// Fills the table on first access by asking Unity for each named layer. Example: if the "Wall"
    /// layer is number 9, Ray_Wall stores 1 &lt;&lt; 9 = 512 for casts, while Wall stores 9 for
    /// layer comparisons.
    /// </summary>
    public static int[] layerMask
    {
        get
        {
            if (g_nLayerMask == null)
            {
                g_nLayerMask = new int[(int)E_LAYER_MASK.Total];

                g_nLayerMask[(int)E_LAYER_MASK.Ray_Character] = 1 << LayerMask.NameToLayer("Character");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Wall] = 1 << LayerMask.NameToLayer("Wall");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Object] = 1 << LayerMask.NameToLayer("Object");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Forest] = 1 << LayerMask.NameToLayer("Forest");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_UI] = 1 << LayerMask.NameToLayer("UI");
                // Combined mask of walls and objects, built from the two entries just filled in
                // above, so those must come first.
                g_nLayerMask[(int)E_LAYER_MASK.Ray_WallObject] = g_nLayerMask[(int)E_LAYER_MASK.Ray_Wall] | g_nLayerMask[(int)E_LAYER_MASK.Ray_Object];
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Monster] = 1 << LayerMask.NameToLayer("Monster");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Box] = 1 << LayerMask.NameToLayer("Box");

                // From here on the entries are layer numbers, not bit masks, so they must not be
                // passed as a cast's layer mask.
                g_nLayerMask[(int)E_LAYER_MASK.Default] = LayerMask.NameToLayer("Default");
                g_nLayerMask[(int)E_LAYER_MASK.UI] = LayerMask.NameToLayer("UI");
                g_nLayerMask[(int)E_LAYER_MASK.Wall] = LayerMask.NameToLayer("Wall");
                g_nLayerMask[(int)E_LAYER_MASK.Character] = LayerMask.NameToLayer("Character");
                g_nLayerMask[(int)E_LAYER_MASK.Object] = LayerMask.NameToLayer("Object");
                g_nLayerMask[(int)E_LAYER_MASK.Forest] = LayerMask.NameToLayer("Forest");
                g_nLayerMask[(int)E_LAYER_MASK.UITop] = LayerMask.NameToLayer("UI_Top");
                g_nLayerMask[(int)E_LAYER_MASK.Room] = LayerMask.NameToLayer("Room");
                g_nLayerMask[(int)E_LAYER_MASK.Monster] = LayerMask.NameToLayer("Monster");
                g_nLayerMask[(int)E_LAYER_MASK.Box] = LayerMask.NameToLayer("Box");
                g_nLayerMask[(int)E_LAYER_MASK.BoxOpen] = LayerMask.NameToLayer("BoxOpen");
                g_nLayerMask[(int)E_LAYER_MASK.Result] = LayerMask.NameToLayer("Result");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_BG] = 1 << LayerMask.NameToLayer("BG");
            }

            return g_nLayerMask;
        }
    }

    /// <summary>
    /// Local offset from tmCache where the HP bar is anchored; handed to the bar in the uiHP
    /// getter.
    /// </summary>
    protected Vector3 m_vUIHPPos = Vector3.zero;
    /// <summary>
    /// Filled in Awake and by subclasses through _AddRenderer; every material swap in color, alpha
    /// and grayscale walks this list.
    /// </summary>
    protected List<S_Renderer> m_listRenderer = new List<S_Renderer>();
    private Dictionary<string, int> m_hashPressApplyTime = new Dictionary<string, int>(); // 꾹 눌럿을때 딜레이 시간

    private GCryptValue<int> m_cvIndex;

    /// <summary>
    /// Base objects report Total and id 0; the objectAI getter branches on this type.
    /// </summary>
    public virtual E_OBJECT type { get { return E_OBJECT.Total; } }
    public virtual int id { get { return 0; } }

    public virtual int index { get { return m_cvIndex.value; } set { m_cvIndex.value = value; } }

    private Animator m_animator;
    /// <summary>
    /// Searches children including inactive ones, so the animator is found even while the object is
    /// still disabled.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (null == m_animator)
            {
                // Also while the object waits inactive in the pool (its hp may be set before it is shown).
                m_animator = GetComponentInChildren<Animator>(true);
            }

            return m_animator;
        }
    }

    private GColliderCast m_colliderCast;
    /// <summary>
    /// Adds a new GColliderCast the first time it is read and reuses it afterwards;
    /// GetColliderCastPos and IsCollsion cast through it.
    /// </summary>
    public GColliderCast colliderCast
    {
        get
        {
            if (null == m_colliderCast)
            {
                m_colliderCast = gameObject.AddComponent<GColliderCast>();
            }

            return m_colliderCast;
        }
    }

    private Transform m_tmCache;
    /// <summary>
    /// Caches the transform reference after the first read.
    /// </summary>
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }
            return m_tmCache;
        }
    }

    private SAObjectAI m_objectAI;
    /// <summary>
    /// Chooses the AI type on first read: monsters get SAObjectAITutorial; any other type gets
    /// SAObjectAIBlackout on Blackout maps and SAObjectAIAntenna elsewhere. The new component
    /// starts disabled and is linked back to this object.
    /// </summary>
    public SAObjectAI objectAI
    {
        get
        {
            if (null == m_objectAI)
            {
                if (type == E_OBJECT.Monster)
                {
                    m_objectAI = gameObject.AddComponent<SAObjectAITutorial>();
                }
                else
                {
                    // Reads the map data from the play manager singleton, so the getter needs that
                    // manager to exist whenever the type is not Monster.
                    SACSVMap.S_Data stData = GSingletonMono<SAPlayManager>.Inst.csvMap;
                    if (stData.type.value == SACSVMap.E_TYPE.Blackout)
                    {
                        m_objectAI = gameObject.AddComponent<SAObjectAIBlackout>();
                    }
                    else
                    {
                        m_objectAI = gameObject.AddComponent<SAObjectAIAntenna>();
                    }
                }

                m_objectAI.enabled = false;
                m_objectAI.objSrc = this;
            }

            return m_objectAI;
        }
        // Whatever value is assigned is ignored: the current AI component, if any, is destroyed
        // and cleared, and the next read creates a new one.
        set
        {
            if (null != m_objectAI)
            {
                UnityEngine.Object.Destroy(m_objectAI);
                m_objectAI = null;
            }
        }
    }

    protected SAUIObjectHP m_uiHP;
    /// <summary>
    /// Takes an HP bar from the UI pool on first read and wires it to this object; if the pool
    /// returns null, the next read asks again.
    /// </summary>
    public virtual SAUIObjectHP uiHP
    {
        get
        {
            if (null == m_uiHP)
            {
                if (null != (m_uiHP = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectHP>(GUIBase.E_SHOW_TYPE.Default)))
                {
                    m_uiHP.objSrc = this;
                    // From here on every change to the hit points reaches the bar through this
                    // callback, until the setter unhooks it.
                    m_cvHP.callbackChanged = new System.Action<int>(m_uiHP.OnUpdateHPCB);

                    m_uiHP.uiWorldToScreen.target = tmCache;
                    m_uiHP.uiWorldToScreen.wolrdLocalPos = m_vUIHPPos;
                }
            }

            return m_uiHP;
        }
        // Only assigning null does anything: it unhooks the HP callback, hides the bar and drops
        // the reference; assigning a bar is ignored.
        set
        {
            if (null == value && null != m_uiHP)
            {
                m_cvHP.callbackChanged = null;
                m_uiHP.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiHP = null;
            }
        }
    }

    private GCryptValue<float> m_cvNextAttackRate;

    public float nextAttackRate { get { return m_cvNextAttackRate.value; } set { m_cvNextAttackRate.value = value; } }

    private SAPlayerSkillSlot m_skillSlot;
    /// <summary>
    /// Reuses a SAPlayerSkillSlot already on the object; only one added here is linked to this
    /// object and starts disabled.
    /// </summary>
    public SAPlayerSkillSlot skillSlot
    {
        get
        {
            if (null == m_skillSlot)
            {
                if (null == (m_skillSlot = GetComponent<SAPlayerSkillSlot>()))
                {
                    m_skillSlot = gameObject.AddComponent<SAPlayerSkillSlot>();
                    m_skillSlot.objSrc = this;
                    m_skillSlot.enabled = false;
                }
            }

            return m_skillSlot;
        }
    }

    private SAObjectSkill m_skill;
    /// <summary>
    /// Reuses an existing SAObjectSkill or adds one and links it back; enableMoving, IsSkillReady
    /// and the Send methods all depend on it.
    /// </summary>
    public SAObjectSkill skill
    {
        get
        {
            if (null == m_skill)
            {
                if (null == (m_skill = gameObject.GetComponent<SAObjectSkill>()))
                {
                    m_skill = gameObject.AddComponent<SAObjectSkill>();
                    m_skill.objSrc = this;
                }
            }
            return m_skill;
        }
    }

    private SABuffManager m_buff;
    /// <summary>
    /// Reuses or adds the buff manager; a newly added one starts disabled and is not linked back
    /// here.
    /// </summary>
    public SABuffManager buff
    {
        get
        {
            if (null == m_buff)
            {
                if (null == (m_buff = GetComponent<SABuffManager>()))
                {
                    m_buff = gameObject.AddComponent<SABuffManager>();
                    m_buff.enabled = false;
                }
            }

            return m_buff;
        }
    }

    protected GCryptValue<int> m_cvHP;
    private bool m_IsDeath;
    private bool m_IsSendRPC;

    /// <summary>
    /// Stores the value and then keeps the animator's death flag in sync. With this class's maxHP
    /// of 0 the sync is skipped, so only a subclass reporting a positive maxHP makes hp drive
    /// SetDeath.
    /// </summary>
    public virtual int hp
    {
        get { return m_cvHP.value; }
        set
        {
            m_cvHP.value = value;

            // Example: with maxHP 100, setting hp to -5 or 0 calls SetDeath(true), and setting it
            // to 1 calls SetDeath(false).
            if (0 < maxHP)
            {
                if (0 >= value)
                {
                    SetDeath(true);
                }
                else
                {
                    SetDeath(false);
                }
            }
        }
    }

    public virtual int maxHP { get { return 0; } set { } }
    public virtual float size { get { return 1.0f; } }
    /// <summary>
    /// One plus the buff rate. Example: a buff status rate of 0.2 gives 1.2, and -0.5 gives 0.5.
    /// </summary>
    public float movementSpeedRate
    {
        get
        {
            float fResult = 1.0f;

            SACSVBuff.S_Status stk = buff.status;

            return fResult + stk.movementSpeedRate.value;
        }
    }
    /// <summary>
    /// (1 + weaponMovementSpeed) scaled by movementSpeedRate. With the base weaponMovementSpeed of
    /// 1 and a buff rate of 0.2 this is 2 * 1.2 = 2.4.
    /// </summary>
    public virtual float movementSpeed
    {
        get
        {
            float fResult = 1.0f + weaponMovementSpeed;

            return fResult * movementSpeedRate;
        }

        set { }
    }

    /// <summary>
    /// Returns false on the first blocking condition it finds: stun or a stop buff, pending
    /// bullets, an action skill, riding, push search, or no hit points left.
    /// </summary>
    public virtual bool enableMoving
    {
        get
        {
            if(buff.Has(SACSVBuff.E_TYPE.Stun) || buff.status.stop.value)
            {
                return false;
            }

            if (0 < skill.bulletCount) // 신화 스킬 업데이트중 잠시 stop
            {
                return false;
            }

            if (skill.isPlayActionSkill)
            {
                return false;
            }

            if (ride)
            {
                return false;
            }

            if (pushSearchTarget)
            {
                return false;
            }

            if (0 >= hp)
            {
                return false;
            }

            // During a skill-tagged animation or while a press skill is held, movement depends
            // only on enableMovingSkill.
            if (IsAnimationState("Skill") || 0 != skill.pressSkillID)
            {
                if (enableMovingSkill)
                {
                    return true;
                }

                return false;
            }

            return true;
        }
    }

    public virtual bool isMine { get { return true; } }

    private Color m_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Applied to the renderers only when the value changes, which keeps the per-frame writes from
    /// OnPlayDamage cheap once the color settles.
    /// </summary>
    public virtual Color color
    {
        get
        {
            return m_color;
        }

        set
        {
            if (m_color != value)
            {
                m_color = value;

                // A fully white color counts as "no tint".
                if (1.0f <= m_color.r && 1.0f <= m_color.g && 1.0f <= m_color.b && 1.0f <= m_color.a)
                {
                    // Untinted and opaque: the original shared materials go back on. Untinted but
                    // faded: only the alpha material values are refreshed, and which material each
                    // renderer uses is not changed.
                    if (Mathf.Approximately(m_fAlpha, 1.0f))
                    {
                        for (int i = 0; i < m_listRenderer.Count; ++i)
                        {
                            // UNITY BUG 예외처리
                            // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                            if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                            {
                                m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_listRenderer.Count; ++i)
                        {
                            m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                            m_listRenderer[i].materialAlpha.SetFloat("_Alpha", m_fAlpha);
                        }
                    }
                }
                else
                {
                    // Tinted: a colour with alpha near 0 hides each renderer; otherwise the
                    // renderer follows the applied visibility and uses the alpha copy carrying the
                    // tint and the current alpha.
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        if (Mathf.Approximately(m_color.a, 0.0f))
                        {
                            m_listRenderer[i].renderer.enabled = false;
                        }
                        else
                        {
                            m_listRenderer[i].renderer.enabled = m_IsSetVisible;

                            // UNITY BUG 예외처리
                            // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                            if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialAlpha)
                            {
                                m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialAlpha;
                            }

                            m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                            m_listRenderer[i].materialAlpha.SetFloat("_Alpha", m_fAlpha);
                        }
                    }
                }
            }
        }
    }

    private float m_fAlpha = 1.0f;

    /// <summary>
    /// Skips changes within Mathf.Approximately of the current value. At 1 or above the original
    /// materials return, but only when the color is untinted; below 1 the alpha copies are used, or
    /// the renderers are hidden near 0.
    /// </summary>
    public virtual float alpha
    {
        get
        {
            return m_fAlpha;
        }

        set
        {
            float fPrev = m_fAlpha;
            float fAlpha = value;

            if (Mathf.Approximately(fPrev, fAlpha))
            {
                return;
            }

            m_fAlpha = value;

            // At full opacity with a tint still active, nothing is changed here, so the renderers
            // keep whichever tinted material they already use.
            if (1.0f <= fAlpha)
            {
                if (1.0f <= m_color.r && 1.0f <= m_color.g && 1.0f <= m_color.b && 1.0f <= m_color.a)
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;

                        // UNITY BUG 예외처리
                        // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    if (Mathf.Approximately(fAlpha, 0.0f))
                    {
                        m_listRenderer[i].renderer.enabled = false;
                    }
                    else
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;

                        // UNITY BUG 예외처리
                        // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialAlpha)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialAlpha;
                        }

                        m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                        m_listRenderer[i].materialAlpha.SetFloat("_Alpha", fAlpha);
                    }
                }
            }

            // The weapon bullet gets both its alpha and its target, so its own fade does not pull
            // it back toward an older value.
            if (null != m_objWeaponBullet)
            {
                m_objWeaponBullet.alpha = value;
                m_objWeaponBullet.alphaTarget = value;
            }
        }
    }

    private float m_fGrayscale;

    /// <summary>
    /// At 0 or below the original materials return, but only when the color is untinted; above 0
    /// every renderer uses its grayscale copy with _LuminosityAmount set to the value. Later color
    /// or alpha changes can swap that copy out again.
    /// </summary>
    public virtual float grayscale
    {
        get
        {
            return m_fGrayscale;
        }

        set
        {
            m_fGrayscale = value;

            if (0.0f >= value)
            {
                if (1.0f <= m_color.r && 1.0f <= m_color.g && 1.0f <= m_color.b && 1.0f <= m_color.a)
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;

                        // UNITY BUG 예외처리
                        // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    m_listRenderer[i].renderer.enabled = m_IsSetVisible;

                    // UNITY BUG 예외처리
                    // RENDERER 가 쉐어드 인데, 애니메이션 등에 의해서 MATERIAL 이 복제가 되는 경우가 곧잘 있다. 방어코드
                    if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialGrayscale)
                    {
                        m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialGrayscale;
                    }

                    m_listRenderer[i].materialGrayscale.SetFloat("_LuminosityAmount", value);
                }
            }
            
            // The weapon bullet receives the same grayscale value.
            if(null != m_objWeaponBullet)
            {
                m_objWeaponBullet.grayscale = value;
            }
        }
    }

    private PunTeams.Team m_eTeam;

    public virtual PunTeams.Team team
    {
        get
        {
            return m_eTeam;
        }

        set
        {
            m_eTeam = value;
        }
    }

    private SAObjectBeam m_objBeam;
    /// <summary>
    /// Attached on first read unless already present; only a newly added component is linked back
    /// to this object.
    /// </summary>
    public SAObjectBeam objBeam
    {
        get
        {
            if (null == m_objBeam)
            {
                if (null == (m_objBeam = gameObject.GetComponent<SAObjectBeam>()))
                {
                    m_objBeam = gameObject.AddComponent<SAObjectBeam>();
                    m_objBeam.objSrc = this;
                }
            }

            return m_objBeam;
        }
    }

    private SAObjectLightning m_objLightning;
    public SAObjectLightning objLightning
    {
        get
        {
            if(null == m_objLightning)
            {
                if(null == (m_objLightning = gameObject.GetComponent<SAObjectLightning>()))
                {
                    m_objLightning = gameObject.AddComponent<SAObjectLightning>();
                    m_objLightning.objSrc = this;
                }
            }

            return m_objLightning;
        }
    }

    private SANavMeshObstacle m_navMeshObstacle;
    /// <summary>
    /// Attached on first read unless already present; only a newly added one is linked back here,
    /// and it starts disabled.
    /// </summary>
    public SANavMeshObstacle navMeshObstacle
    {
        get
        {
            if (null == m_navMeshObstacle)
            {
                if (null == (m_navMeshObstacle = gameObject.GetComponent<SANavMeshObstacle>()))
                {
                    m_navMeshObstacle = gameObject.AddComponent<SANavMeshObstacle>();
                    m_navMeshObstacle.objSrc = this;
                    m_navMeshObstacle.enabled = false;
                }
            }

            return m_navMeshObstacle;
        }
    }

    /// <summary>
    /// Set by _LoadWeaponBullet and cleared by _ReleaseWeaponBullet; the alpha, grayscale, roomHide
    /// and enable handlers forward their changes to it.
    /// </summary>
    private SAObjectWeaponBullet m_objWeaponBullet;
    public SAObjectWeaponBullet objWeaponBullet { get { return m_objWeaponBullet; } }
    public virtual float attackSpeed { get { return 1.0f; } }
    public virtual float weaponMovementSpeed { get { return 1.0f; } }
    public virtual float weaponAttackDistance { get { return 0.0f; } }
    public virtual float weaponAttackAngle { get { return 0.0f; } }
    public virtual float weaponAttackStartAngleWidth { get { return 0.0f; } }

    // 밀리면서 타겟 탐색 중이다.
    private GCryptValue<bool> m_cvPushSearchTarget;
    public bool pushSearchTarget { get { return m_cvPushSearchTarget.value; } set { m_cvPushSearchTarget.value = value; } }

    /// <summary>
    /// Running red-flash coroutine; SetDamage starts a new flash only while this is null, so hits
    /// during a flash do not restart it.
    /// </summary>
    private UnityEngine.Coroutine m_coroutineDamage;
    /// <summary>
    /// Pending damage numbers in order of display time; Update shows them and Destroy flushes them.
    /// </summary>
    private GQueue<S_Damage> m_queueDamage = new GQueue<S_Damage>();

    /// <summary>
    /// Frame number and display time of the last damage number, used to space out several hits
    /// landing in the same frame.
    /// </summary>
    private int m_nDamageFrameCount;
    private float m_fDamageTime;
    /// <summary>
    /// m_IsVisible is the visibility requested by callers, while m_IsSetVisible is what was last
    /// applied to the renderers after the buff and room-hide overrides.
    /// </summary>
    private bool m_IsVisible = true;
    private bool m_IsSetVisible = true;
    private GCryptValue<bool> m_cvEnableRotate;

    /// <summary>
    /// Countdown that keeps the moving-obstacle effect alive; UpdateMovingObstacle refreshes it and
    /// Update runs it down.
    /// </summary>
    private float m_fMovingObstacleTime;
    private SAObject m_objMovingObstacle;
    private bool m_IsMovingObstacle;

    /// <summary>
    /// Masks built in Awake and chosen between in GetColliderCastPos depending on charCollision.
    /// </summary>
    private int m_nLayerMaskCharWall;
    private int m_nLayerMaskWall;

    private bool m_IsRoomHide; // SAObjectRoomHide 에 의해서 숨는다.
    /// <summary>
    /// Storing the flag alone changes nothing on screen, so the setter re-runs visible with the
    /// last requested value to recompute what is applied.
    /// </summary>
    public bool roomHide
    {
        get { return m_IsRoomHide; }
        set
        {
            m_IsRoomHide = value;

            visible = m_IsVisible;

            if(null != objWeaponBullet)
            {
                m_objWeaponBullet.roomHide = value;
                // Makes the bullet apply its own room-hide state by reassigning its current
                // visibility.
                m_objWeaponBullet.visible = m_objWeaponBullet.visible;
            }
        }
    }

    /// <summary>
    /// Remembers the requested value, then forces it to false while the change-character buff is
    /// active or the object is room-hidden. The renderers are touched only when the applied value
    /// actually changes.
    /// </summary>
    public bool visible
    {
        get { return m_IsVisible; }
        set
        {
            bool bVisible = value;
            m_IsVisible = bVisible;

            if (buff.isChangeChar)
            {
                bVisible = false;
            }
            else if(m_IsRoomHide)
            {
                bVisible = false;
            }

            if (m_IsSetVisible != bVisible)
            {
                m_IsSetVisible = bVisible;

                visibleRenderer = bVisible;
            }
        }
    }

    /// <summary>
    /// Sets enabled on every tracked renderer without updating m_IsSetVisible, so a later visible
    /// change can override it.
    /// </summary>
    public bool visibleRenderer
    {
        set
        {
            int nCounter = 0;
            int nCount = m_listRenderer.Count;

            while (nCounter < nCount)
            {
                m_listRenderer[nCounter++].renderer.enabled = value;
            }
        }
    }
    
    /// <summary>
    /// The visibility last applied to the renderers, after the overrides.
    /// </summary>
    public bool setVisible { get { return m_IsSetVisible; } }

    public virtual bool movingObstacle { get { return m_IsMovingObstacle; } set { m_IsMovingObstacle = value; } }

    public int layerMaskWall { get { return m_nLayerMaskWall; } }
    public int layerMaskCharWall { get { return m_nLayerMaskCharWall; } }

    /// <summary>
    /// Base objects have no target movement: the begin and end positions are the current position
    /// and the timing values are zero.
    /// </summary>
    public virtual bool isTargetPos { get { return false; } }
    public virtual Vector3 targetBeginPos { get { return tmCache.position; } }
    public virtual Vector3 targetEndPos { get { return tmCache.position; } }
    public virtual float targetTime { get { return 0.0f; } set { } }
    public virtual float targetMaxHeight { get { return 0.0f; } }
    public virtual float targetDuration { get { return 0.0f; } }
    public virtual int targetPriority { get { return 0; } }
    public virtual bool enabledRotation { get { return m_cvEnableRotate.value; } set { m_cvEnableRotate.value = value; } }

    public virtual bool isSendRPC { get { return m_IsSendRPC; } set { m_IsSendRPC = value; } }

    /// <summary>
    /// Gathers the renderers, builds the wall and character cast masks, loads the emotion animator
    /// controller and attaches the collider caster early.
    /// </summary>
    public virtual void Awake()
    {
        // Without the includeInactive flag this only finds renderers that are active at Awake;
        // later ones must be added through _AddRenderer.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderers.Length; ++i)
        {
            _AddRenderer(renderers[i]);
        }

        // Walls plus objects; used for casts that ignore characters.
        m_nLayerMaskWall = layerMask[(int)E_LAYER_MASK.Ray_Wall] | layerMask[(int)E_LAYER_MASK.Ray_Object];
        // Characters and monsters on top of the wall mask, for casts that must stop at other
        // bodies too.
        m_nLayerMaskCharWall = layerMask[(int)E_LAYER_MASK.Ray_Character] | layerMask[(int)E_LAYER_MASK.Ray_Monster] | m_nLayerMaskWall;

        m_acEmoticon = GResources.Load("Common/Controllers/Player/c_anim_emotion") as RuntimeAnimatorController;

        enableRoomHide = true;

        if(null != colliderCast)
        {
            colliderCast.enabled = true; // 미리 위치 갖게 하기
        }
    }
    
    /// <summary>
    /// Registers a renderer with two copies of its material, giving each copy a matching
    /// see-through or grayscale shader when the source shader is a known one. Renderers with no
    /// material are skipped, so later swaps never meet a null source.
    /// </summary>
    protected void _AddRenderer(Renderer renderer)
    {
        if(null == renderer || null == renderer.sharedMaterial)
        {
            return ;
        }

        S_Renderer stRenderer;
        stRenderer.renderer = renderer;

        stRenderer.materialSrc = renderer.sharedMaterial;
        // Two separate copies, so setting the alpha colour and the grayscale amount never touches
        // each other or the shared source material.
        stRenderer.materialAlpha = new Material(renderer.sharedMaterial);
        stRenderer.materialGrayscale = new Material(renderer.sharedMaterial);

        // For shaders not listed here both copies keep the source shader, so fading and grayscale
        // only change the material properties they set.
        switch (stRenderer.materialAlpha.shader.name)
        {
            case "Unlit/Texture":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/Diffuse Unlit Transparent");
                break;

            case "Taltevik/Default/Diffuse Unlit":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/Diffuse Unlit Transparent");
                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/Diffuse Unlit Grayscale");
                break;

            case "Taltevik/Default/PhantomDiffuse":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Transparent");
                break;

            case "Taltevik/Default/PhantomDiffuse Unlit":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Unlit Transparent");
                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Unlit Grayscale");
                break;

            // The particle shaders also get a mid-grey, half-alpha tint on both copies.
            case "Mobile/Particles/Alpha Blended":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/Alpha Blended");
                stRenderer.materialAlpha.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/Alpha Blended Grayscale");
                stRenderer.materialGrayscale.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                break;

            case "Mobile/Particles/Additive":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/Additive");
                stRenderer.materialAlpha.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/Additive Grayscale");
                stRenderer.materialGrayscale.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                break;

            // Same shader for the alpha copy, but drawn at render queue 3001 (Transparent + 1) so
            // it sorts after ordinary transparent geometry.
            case "Taltevik/Default/Master Shader":
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/Master Shader");
                stRenderer.materialAlpha.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 1;

                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/Master Shader Grayscale");
                stRenderer.materialGrayscale.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 1;
                break;

            case "Taltevik/Default/HalfLambertRim"                  :
                stRenderer.materialAlpha.shader = Shader.Find("Taltevik/Default/HalfLambertRim Transparent");
                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/HalfLambertRim Grayscale");
                break;

            // The source is already transparent, so the alpha copy keeps its shader and only
            // grayscale gets a new one.
            case "Taltevik/Default/HalfLambertRim Transparent"  :
                stRenderer.materialAlpha.shader = stRenderer.materialSrc.shader;
                stRenderer.materialGrayscale.shader = Shader.Find("Taltevik/Default/HalfLambertRim Transparent Grayscale");
                break;
        }

        m_listRenderer.Add(stRenderer);
    }

    /// <summary>
    /// Gives the renderer back its original material, destroys both copies and drops the entry. The
    /// list is walked from the end so RemoveAt never skips an item, and every entry for that
    /// renderer is removed, duplicates included.
    /// </summary>
    protected void _RemoveRenderer(Renderer renderer)
    {
        if (null == renderer)
        {
            return;
        }

        int nFind = m_listRenderer.Count;

        while(0 < nFind)
        {
            if(m_listRenderer[--nFind].renderer == renderer)
            {
                m_listRenderer[nFind].renderer.sharedMaterial = m_listRenderer[nFind].materialSrc;

                if (null != m_listRenderer[nFind].materialAlpha)
                {
                    DestroyImmediate(m_listRenderer[nFind].materialAlpha);
                }

                if (null != m_listRenderer[nFind].materialGrayscale)
                {
                    DestroyImmediate(m_listRenderer[nFind].materialGrayscale);
                }

                m_listRenderer.RemoveAt(nFind);
            }
        }
    }

    /// <summary>
    /// Linear search; when the renderer is not tracked it returns an empty struct whose renderer
    /// field is null.
    /// </summary>
    protected S_Renderer _FindRenderer(Renderer renderer)
    {
        int nCounter = 0;
        int nCount = m_listRenderer.Count;

        while (nCounter < nCount)
        {
            if (m_listRenderer[nCounter].renderer == renderer)
            {
                return m_listRenderer[nCounter];
            }

            ++nCounter;
        }

        return new S_Renderer();
    }

    /// <summary>
    /// Resets the visual state for an object coming out of the pool: no grayscale, full opacity,
    /// full fade targets and speeds, and a white color.
    /// </summary>
    public virtual void OnEnable()
    {
        // Grayscale goes to 0 first, so the alpha and color changes that follow decide the final
        // material.
        grayscale = 0.0f;
        alpha = 1.0f;
        alphaRateTarget = 1.0f;
        alphaTarget = 1.0f;
        alphaSpeed = 1.0f;
        colorSpeed = 1.0f;
        
        pushSearchTarget = false;
        // Since color only reacts to a change, this restores the original materials only if a tint
        // was left from an earlier use.
        color = Color.white;
        
        m_IsSendRPC = false;

        if(null != m_objWeaponBullet)
        {
            m_objWeaponBullet.gameObject.SetActive(true);
        }

        // Room hiding is kept on only for Blackout maps, replacing the value set in Awake; Update
        // checks this flag every frame.
        SACSVMap.S_Data stData = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (stData.type.value == SACSVMap.E_TYPE.Blackout)
        {
            enableRoomHide = true;
        }
        else
        {
            enableRoomHide = false;
        }
    }

    /// <summary>
    /// The weapon bullet is switched off along with its owner and switched on again in OnEnable.
    /// </summary>
    public virtual void OnDisable()
    {
        if (null != m_objWeaponBullet)
        {
            m_objWeaponBullet.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the shared teardown first, then puts the original materials back and frees the
    /// per-object copies.
    /// </summary>
    private void OnDestroy()
    {
        Destroy();

        if (m_listRenderer.Count > 0)
        {
            for (int i = 0; i < m_listRenderer.Count; ++i)
            {
                // Renderers destroyed with the object compare equal to null and are skipped.
                if (null == m_listRenderer[i].renderer)
                {
                    continue;
                }

                m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;

                UnityEngine.Object.DestroyImmediate(m_listRenderer[i].materialAlpha);
                UnityEngine.Object.DestroyImmediate(m_listRenderer[i].materialGrayscale);

            }
            m_listRenderer.Clear();
        }

        m_hashPressApplyTime.Clear();
        
    }

    /// <summary>
    /// Runs once per frame: room-hide check, alpha fade, damage numbers due, then the
    /// moving-obstacle timer.
    /// </summary>
    public virtual void Update()
    {
        if(enableRoomHide)
        {
            SAMapBlackout.SetRoomHideObject(this);
        }

        // Steps alpha toward the target by at most smoothDeltaTime * alphaSpeed. Example: alpha 1,
        // target 0.5, step 0.016 gives 0.984; when 0.01 remains and the step is 0.016, the step is
        // clipped to 0.01 and lands exactly on the target.
        if (!Mathf.Approximately(m_fAlpha, alphaTarget * alphaRateTarget))
        {
            float fDst = alphaTarget * alphaRateTarget - m_fAlpha;
            float fDeltaTime = GDateTime.smoothDeltaTime * alphaSpeed;

            // 너무 빠르게 sine 되는 것이 방지 용도
            fDeltaTime = Mathf.Min(Mathf.Abs(fDst), fDeltaTime);
            alpha += (0.0f < fDst ? 1.0f : -1.0f) * fDeltaTime;
        }

        // The queue is in time order, so it stops at the first entry not yet due. Example: hits
        // queued for 10.00, 10.08 and 10.16 appear across the frames in which Time.time passes
        // each value.
        while (0 < m_queueDamage.Count)
        {
            S_Damage stDamage = m_queueDamage.Peek();
            if (stDamage.time <= Time.time)
            {
                SAUIPlayDamage.Create(tmCache, stDamage.damage);

                m_queueDamage.Dequeue();
            }
            else
            {
                break;
            }
        }

        // Runs only while UpdateMovingObstacle keeps refreshing the timer; once it reaches zero
        // the effect goes back to the pool and movingObstacle turns false.
        if(0.0f < m_fMovingObstacleTime)
        {
            m_fMovingObstacleTime -= GDateTime.smoothDeltaTime;
            if(0.0f >= m_fMovingObstacleTime)
            {
                _ReleaseMovingObstacle();
                m_fMovingObstacleTime = 0.0f;
                movingObstacle = false;
            }
            else
            {
                movingObstacle = true;
            }
        }
    }

    /// <summary>
    /// Clears per-match state so a pooled object starts fresh: emotion, skill slot, damage flash,
    /// buffs, death flag, queued damage, AI and HP bar. The checks use the backing fields so
    /// teardown never creates a helper component that was never used.
    /// </summary>
    public virtual void Destroy()
    {
        if(null != m_coroutineEmotion)
        {
            StopCoroutine(m_coroutineEmotion);
            m_coroutineEmotion = null;
        }

        // An interrupted emotion leaves the emotion controller on the animator, so the saved
        // original is put back.
        if(null != m_acSrc)
        {
            animator.runtimeAnimatorController = m_acSrc;
            m_acSrc = null;
        }

        if (null != m_skillSlot)
        {
            skillSlot.ResetUI(false, true);
            skillSlot.Destroy();
        }

        if (null != m_coroutineDamage)
        {
            StopCoroutine(m_coroutineDamage);
            m_coroutineDamage = null;
        }

        if (null != m_buff)
        {
            buff.RemoveAll();
        }

        m_nDamageFrameCount = 0;
        m_fDamageTime = 0.0f;
        m_IsDeath = false;

        // Pending damage numbers are all shown right away instead of being dropped.
        while (0 < m_queueDamage.Count)
        {
            S_Damage stDamage = m_queueDamage.Dequeue();

            SAUIPlayDamage.Create(tmCache, stDamage.damage);
        }

        if (null != m_objectAI)
        {
            objectAI = null;
        }

        if (null != m_uiHP)
        {
            uiHP = null;
        }

        // Stops any coroutine still running on this object, including ones started outside this
        // class.
        StopAllCoroutines();
    }

    /// <summary>
    /// Writes the animator's Death flag only when the state changes or update forces it, and
    /// returns whether it wrote.
    /// </summary>
    public virtual bool SetDeath(bool isDeath, bool update = false)
    {
        if (m_IsDeath != isDeath || update)
        {
            m_IsDeath = isDeath;
            animator.SetBool("Death", isDeath);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the heal to hp, capped at maxHP, then shows a positive number and, for skill heals, the
    /// skill's hit effect and sound at index seq. Example: hp 80, heal 30, maxHP 100 gives 100.
    /// </summary>
    public virtual void SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex)
    {
        // A zero heal, or an object whose hp is exactly 0, is left alone.
        if (0 == heal || 0 == hp)
        {
            return ;
        }

        int nHP = hp + heal;

        hp = Mathf.Min(nHP, maxHP);

        SAUIPlayDamage.Create(tmCache, heal);

        if (0 != skillID)
        {
            SACSVSkill.S_Data stSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

            SAObjectEffect.Create(stSkill.damageEffect[seq].value, tmCache, true, false);

            GSingletonMono<GSoundManager>.Inst.Add(stSkill.damageSound[seq].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
        }
    }

    /// <summary>
    /// Queues a negative damage number, plays the skill's hit effect and sound for a skill hit, and
    /// starts the red flash if the object is active. It does not change hp; zero damage returns
    /// false and does nothing.
    /// </summary>
    public virtual bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
    {
        if (0 == damage)
        {
            return false;
        }

        // Hits in the same frame are spaced 0.08 s apart. Example: three hits at Time.time 10 are
        // timed 10.00, 10.08 and 10.16, while a hit in a later frame restarts at that frame's
        // Time.time.
        if (m_nDamageFrameCount == Time.frameCount)
        {
            m_fDamageTime += 0.08f; // 다수의 대미지 표현 0.08f 간격 씩 늘어지게
        }
        else
        {
            m_nDamageFrameCount = Time.frameCount;
            m_fDamageTime = Time.time;
        }

        S_Damage stDamage = new S_Damage();
        stDamage.time = m_fDamageTime;
        // Stored negated, so a damage of 25 shows as -25 while heals show as positive.
        stDamage.damage = -damage;

        m_queueDamage.Enqueue(stDamage);
        
        if (0 != skillID)
        {
            SACSVSkill.S_Data stSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

            SAObjectEffect.Create(stSkill.damageEffect[seq].value, tmCache, true, false);

            GSingletonMono<GSoundManager>.Inst.Add(stSkill.damageSound[seq].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
        }

        // StartCoroutine cannot run on an inactive object, so inactive objects only queue the
        // number.
        if (gameObject.activeSelf && null == m_coroutineDamage)
        {
            m_coroutineDamage = StartCoroutine(OnPlayDamage());
        }

        return true;
    }

    /// <summary>
    /// Flashes the tint red twice, passing the colour to the color setter every frame.
    /// </summary>
    private IEnumerator OnPlayDamage()
    {
        Vector3 vSrc = Vector3.one;
        // Tint at the red end of the flash, with red kept high and green and blue low.
        Vector3 vDst = new Vector3(0.8f, 0.2f, 0.2f);

        Color col;
        col = new Color();

        float fTime = 0;

        // Four 0.1 s legs, swapping the endpoints after each: white to red, red to white, white to
        // red, red to white, about 0.4 s in total.
        for (int i = 0; i < 4; ++i)
        {
            fTime = 0;
            while (0.1f > fTime)
            {
                fTime += GDateTime.deltaTime;

                Vector3 vResult = Vector3.Lerp(vSrc, vDst, Mathf.Clamp01(fTime / 0.1f));

                col.r = vResult.x;
                col.g = vResult.y;
                col.b = vResult.z;
                col.a = 1.0f;
                color = col;

                yield return null;
            }

            Vector3 vTemp = vSrc;
            vSrc = vDst;
            vDst = vTemp;
        }

        // Finishes on plain white so the color setter can put the original materials back, and
        // clears the handle so the next hit can flash again.
        color = new Color(1, 1, 1, 1);
        alpha = m_fAlpha;

        m_coroutineDamage = null;
    }

    /// <summary>
    /// No-op hooks for target movement; objects that move to a target override them, and the bool
    /// form reports false here.
    /// </summary>
    public virtual void ResetTargetCheck()
    {

    }

    public virtual bool SetTargetPos(int timestamp, Vector3 target, float duration, float maxHeight, int priority, float checkDuration, bool charCollision)
    {
        return false;
    }

    public virtual void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time)
    {

    }

    public virtual void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {

    }

    public virtual void SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {

    }

    /// <summary>
    /// A skill is refused while stunned, at zero or less hp, during the change-character buff, or
    /// when the skill slot says it is not usable.
    /// </summary>
    public virtual bool IsSkillReady(int skillID, bool checkIsInTransition = false)
    {
        if(buff.Has(SACSVBuff.E_TYPE.Stun))
        {
            return false;
        }

        if (0 >= hp)
        {
            return false;
        }

        if (buff.isChangeChar)
        {
            return false;
        }

        if (false == skillSlot.IsUse(skillID))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes the weapon bullet for the given prefab from the play manager's pool, parented under
    /// tmBullet and active only if this object is; an empty prefab name loads nothing.
    /// </summary>
    protected void _LoadWeaponBullet( string prefab)
    {
        if (!string.IsNullOrEmpty(prefab))
        {
            if (null != (m_objWeaponBullet = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeaponBullet>(prefab, gameObject.activeSelf, tmBullet)))
            {
                m_objWeaponBullet.objSrc = this;

                // Puts the bullet on this object's layer so it is drawn and cast against like its
                // owner.
                GLayer.SetLayer(m_objWeaponBullet.gameObject, gameObject.layer);
            }
        }
    }

    /// <summary>
    /// Lets the bullet clean itself up, then hands it back to the pool under the play manager's
    /// transform.
    /// </summary>
    protected void _ReleaseWeaponBullet()
    {
        if (null != m_objWeaponBullet)
        {
            m_objWeaponBullet.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objWeaponBullet.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objWeaponBullet = null;
        }
    }

    protected SAObjectPlayer _GetSender(E_OBJECT sendType, int sendIndex, E_OBJECT recvType, int recvIndex)
    {
        SAObjectPlayer objSender = null;

        if(_GetSenderPlayer(out objSender, sendType, sendIndex, recvType, recvIndex))
        {
            return objSender;
        }

        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
        {
            return GSingletonMono<SAPlayManager>.Inst.myPlayer;
        }

        return null;
    }

    /// <summary>
    /// Checks the sender first, then the receiver, and returns true for the first connected player
    /// found. objSender is set only when that player is the local one. Example: a remote connected
    /// sender gives true with a null objSender, so _GetSender returns null without the
    /// master-client fallback.
    /// </summary>
    protected bool _GetSenderPlayer(out SAObjectPlayer objSender, E_OBJECT sendType, int sendIndex, E_OBJECT recvType, int recvIndex)
    {
        objSender = null;

        if (sendType == E_OBJECT.Player)
        {
            SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(sendIndex);

            if (null != objPlayer && null != objPlayer.objSync && objPlayer.objSync.connectting)
            {
                if (GSingletonMono<SAPlayManager>.Inst.myPlayer == objPlayer)
                {
                    objSender = objPlayer;
                }

                return true;
            }
        }

        if (recvType == E_OBJECT.Player)
        {
            SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(recvIndex);

            if (null != objPlayer && null != objPlayer.objSync && objPlayer.objSync.connectting)
            {
                if (GSingletonMono<SAPlayManager>.Inst.myPlayer == objPlayer)
                {
                    objSender = objPlayer;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// In this class the Send methods pass straight to the local skill handlers, adding the current
    /// network timestamp and this object's index where the handler takes them.
    /// </summary>
    public virtual void SendSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
    }

    public virtual void SendSkillUse(int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
    {
        skill.OnSkillUse(GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, pos, rot, dir, target, 0, 0, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
    }

    public virtual void SendPressSkillApply(int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
    {
        skill.OnPressSkillApply(GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
    }

    public virtual void SendPushSearch(E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
    {
        skill.OnPushSearch(type, index, charID, skillID, buffID, damage, localPos);
    }

    public virtual void SendTargetPos(E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
    {
        skill.OnTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
    }

    /// <summary>
    /// Converts a direction and distance into an end point. Example: pos (0,0,0), dir (1,0,0),
    /// distance 5 gives a target of (5,0,0).
    /// </summary>
    public Vector3 GetColliderCastPos(Vector3 pos, Vector3 dir, Quaternion rot, float distance, bool charCollision, bool isJump)
    {
        return GetColliderCastPos(pos, pos + (dir * distance), rot, charCollision, isJump);
    }

    /// <summary>
    /// Sweeps this object's collider from pos toward target and returns where it can stop. A normal
    /// move stops 0.1 short of the first hit, using characters and walls or walls and objects
    /// depending on charCollision. A jump is stopped only by walls on the way, but still needs free
    /// room at the landing spot.
    /// </summary>
    public Vector3 GetColliderCastPos(Vector3 pos, Vector3 target, Quaternion rot, bool charCollision, bool isJump)
    {
        int nLayerMask = 0;
        int nLayerMaskCharWall = charCollision ? m_nLayerMaskCharWall : this.m_nLayerMaskWall;

        GColliderCast.S_Collider stCollider;

        Vector3 vDir = target - pos;
        Vector3 vDirNormal = vDir.normalized;

        if (isJump)
        {
            nLayerMask = layerMask[(int)E_LAYER_MASK.Ray_Wall];
        }
        else
        {
            nLayerMask = nLayerMaskCharWall;
        }

        if (0 != nLayerMask)
        {
            // The shape is swept along the unit direction for the full distance, so the hit
            // distance is measured from pos.
            if (colliderCast.colliderCast.Cast(pos, rot, vDirNormal, out stCollider, vDir.magnitude, nLayerMask))
            {
                // Stops 0.1 before the contact. Example: a wall hit at 4 units while moving along
                // +x from the origin gives (3.9, 0, 0).
                return pos + (vDirNormal * (stCollider.distance - 0.1f));
            }
            else
            {
                if (isJump)
                {
                    // Casts back from the landing spot to find the nearest body there, then casts
                    // forward from just beyond it to the original target. Example: target (10,0,0)
                    // and a back hit at 3 give vJumpTarget (7.1,0,0), and the forward cast spans
                    // 2.9 units.
                    if (colliderCast.colliderCast.Cast(target, rot, -vDirNormal, out stCollider, vDir.magnitude, nLayerMaskCharWall))
                    {
                        Vector3 vJumpTarget = target - (vDirNormal * (stCollider.distance - 0.1f));

                        if (colliderCast.colliderCast.Cast(vJumpTarget, rot, vDirNormal, out stCollider, (target - vJumpTarget).magnitude, nLayerMaskCharWall))
                        {
                            target = vJumpTarget + (vDirNormal * (stCollider.distance - 0.1f));
                        }
                    }
                    else if (colliderCast.colliderCast.Cast(pos, rot, vDirNormal, out stCollider, vDir.magnitude, nLayerMaskCharWall))
                    {
                        // Used when the backward cast finds nothing; this forward cast from pos
                        // can still stop the landing point before a body.
                        target = pos + (vDirNormal * (stCollider.distance - 0.1f));
                    }
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Classifies the first hit by its layer: Wall, Object, or Character for any other layer,
    /// monsters included. The caller supplies the layer mask.
    /// </summary>
    public E_COLLISION IsCollsion(Vector3 pos, Vector3 dir, Quaternion rot, float distance, int layerMask)
    {
        GColliderCast.S_Collider stCollider;

        if (colliderCast.colliderCast.Cast(pos, rot, dir, out stCollider, distance, layerMask))
        {
            if (stCollider.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                return E_COLLISION.Wall;
            }
            else if (stCollider.collider.gameObject.layer == LayerMask.NameToLayer("Object"))
            {
                return E_COLLISION.Object;
            }
            else
            {
                return E_COLLISION.Character;
            }
        }

        return E_COLLISION.None;
    }

    /// <summary>
    /// Must be called every frame to keep the effect: each call sets a short lifetime of at least
    /// 0.05 s, or two smoothed frames if longer, which Update then counts down. Example: at 0.016 s
    /// per frame the lifetime is 0.05 s.
    /// </summary>
    public virtual void UpdateMovingObstacle(string prefabEffect)
    {
        m_fMovingObstacleTime = Mathf.Max(0.05f, GDateTime.smoothDeltaTime * 2);

        // The effect object is taken from the pool only once and stays attached under this object
        // until the timer runs out.
        if (null == m_objMovingObstacle)
        {
            if (null != (m_objMovingObstacle = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObject>(prefabEffect, true, tmCache)))
            {
                m_objMovingObstacle.tmCache.localPosition = Vector3.zero;
                m_objMovingObstacle.tmCache.localRotation = Quaternion.identity;
                m_objMovingObstacle.tmCache.localScale = Vector3.one;
            }
        }
    }

    private void _ReleaseMovingObstacle()
    {
        if (null != m_objMovingObstacle)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objMovingObstacle.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objMovingObstacle = null;
        }
    }

    /// <summary>
    /// Returns the stored time for this sender and skill, or stores and returns the given timestamp
    /// on first use. The key uses the numeric type, e.g. "0_3_1001" for Player index 3 and skill
    /// 1001.
    /// </summary>
    public int GetPressApplyTime(E_OBJECT type, int index, int skillID, int timestamp)
    {
        string szKey = string.Format("{0}_{1}_{2}", (int)type, index, skillID);

        int nTime = 0;
        if (false == m_hashPressApplyTime.TryGetValue(szKey, out nTime))
        {
            nTime = timestamp;
            m_hashPressApplyTime.Add(szKey, nTime);
        }

        return nTime;
    }

    /// <summary>
    /// Existing keys move to timestamp + delay; a new key stores just the timestamp, without the
    /// delay. Example: timestamp 5000 with delay 300 stores 5300 for a known key but 5000 for a new
    /// one.
    /// </summary>
    public void UpdatePressApplyTime(E_OBJECT type, int index, int skillID, int delay, int timestamp)
    {
        string szKey = string.Format("{0}_{1}_{2}", (int)type, index, skillID);

        if (m_hashPressApplyTime.ContainsKey(szKey))
        {
            m_hashPressApplyTime[szKey] = timestamp + delay;
        }
        else
        {
            m_hashPressApplyTime.Add(szKey, timestamp); // 시스템 - 어플리케이션 시작시부터 카운팅 -> so 서버타임으로
        }
    }

    /// <summary>
    /// True once the current state on animator layer 0 no longer carries the tag. It reads only the
    /// cached animator, so it returns false if the animator property was never read or the object
    /// is inactive.
    /// </summary>
    public bool IsEndAnimationState(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        if (false == m_animator.GetCurrentAnimatorStateInfo(0).IsTag(tag))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True while the current state on layer 0 has the tag and has played to the end at least once
    /// (normalizedTime 1 or more); false with no cached animator or when inactive.
    /// </summary>
    public bool IsEndAnimation(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        AnimatorStateInfo animatorStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
        if (animatorStateInfo.IsTag(tag) && 1.0f <= animatorStateInfo.normalizedTime)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Whether the current state on layer 0 has the tag; enableMoving uses it with "Skill".
    /// </summary>
    public bool IsAnimationState(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        return m_animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);
    }

    /// <summary>
    /// Handle of the running emotion; playEmotion is true while it is set.
    /// </summary>
    protected Coroutine m_coroutineEmotion;
    public bool playEmotion { get { return !(null == m_coroutineEmotion); } }
    /// <summary>
    /// m_acEmoticon is the emotion controller loaded in Awake; m_acSrc holds the normal controller
    /// while an emotion runs and is null otherwise.
    /// </summary>
    protected RuntimeAnimatorController m_acEmoticon;
    protected RuntimeAnimatorController m_acSrc;

    /// <summary>
    /// With update true, any running emotion is stopped and the original controller restored before
    /// a new one starts. Without it the call is ignored while an emotion plays or when the trigger
    /// is empty. Either way nothing starts unless hp is above 0.
    /// </summary>
    public void SetEmotion(string trigger, bool loop, bool update)
    {
        if (update)
        {
            if (null != m_coroutineEmotion)
            {
                StopCoroutine(m_coroutineEmotion);
            }

            if (null != m_acSrc)
            {
                animator.runtimeAnimatorController = m_acSrc;
                m_acSrc = null;
            }
        }
        else
        {
            if (null != m_coroutineEmotion || string.IsNullOrEmpty(trigger))
            {
                return;
            }
        }


        if (0 < hp)
        {
            m_coroutineEmotion = StartCoroutine(OnPlayEmotion(trigger, loop));
        }
    }

    /// <summary>
    /// Swaps to the emotion controller, fires the trigger and waits until the animator is back in a
    /// Ready-tagged state or hp runs out, then restores the original controller.
    /// </summary>
    protected virtual IEnumerator OnPlayEmotion(string trigger, bool loop)
    {
        // Cancels any held press skill before the controller is swapped out.
        skill.pressSkillID = 0;
        m_acSrc = animator.runtimeAnimatorController;
        animator.runtimeAnimatorController = m_acEmoticon;

        animator.SetTrigger(trigger);
        animator.SetBool("End", false);

        // Waits for the end of the frame before checking the state, so the trigger set above has
        // been picked up.
        yield return new WaitForEndOfFrame();

        while (0 < hp)
        {
            AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);

            // Ends only when no transition is running and the Ready-tagged state has been reached,
            // so the exit transition finishes first.
            if (false == animator.IsInTransition(0) && asi.IsTag("Ready"))
            {
                break;
            }

            // For looping emotions the clip restarts from time 0 each time it reaches its end,
            // until the Ready state comes.
            if (loop)
            {
                if (1.0f <= asi.normalizedTime) // 새로나온 애니메이션 제일 처음에 구작롣 체크
                {
                    animator.Play(asi.fullPathHash, 0, 0.0f);
                }
            }

            yield return null;
        }

        animator.runtimeAnimatorController = m_acSrc;
        m_acSrc = null;

        // A death during the emotion set the flag on the emotion controller, so it is set again on
        // the restored one.
        if (0 >= hp)
        {
            animator.SetBool("Death", true);
        }

        m_coroutineEmotion = null;
    }

    /// <summary>
    /// Uses the enum name, e.g. Player with index 3 gives "Player_3"; Str2Idx reads this form back.
    /// </summary>
    public static string Idx2Str(E_OBJECT obj, int index)
    {
        return string.Format("{0}_{1}", obj, index);
    }

    /// <summary>
    /// Splits on '_' and parses the name case-insensitively, so "player_3" also gives Player and 3.
    /// A string without '_' has no second part, and the indexing throws.
    /// </summary>
    public static void Str2Idx(string data, out E_OBJECT type, out int index)
    {
        string[] arrData = data.Split('_');

        type = (SAObject.E_OBJECT)System.Enum.Parse(typeof(SAObject.E_OBJECT), arrData[0], true);
        index = GValueParse.IntParse(arrData[1]);
    }

    /// <summary>
    /// Builds an S_Index by filling both of its fields through the out overload.
    /// </summary>
    public static SAObject.S_Index Str2Idx(string data)
    {
        SAObject.S_Index stIndex = new SAObject.S_Index();
        Str2Idx(data, out stIndex.type, out stIndex.index);

        return stIndex;
    }

    /// <summary>
    /// Resolves an S_Index to a live object through the play manager's lookups; unknown indices and
    /// types without a case, such as Rocket, give null.
    /// </summary>
    public static SAObject GetIndexTarget(SAObject.S_Index stIndex)
    {
        switch (stIndex.type)
        {
            case E_OBJECT.Player: return GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(stIndex.index);
            case E_OBJECT.Summon: return GSingletonMono<SAPlayManager>.Inst.summon.Find(stIndex.index);
            // Map-based types need a loaded map; item boxes, defences, antennas and practice
            // targets return the object wrapped by the map entry.
            case E_OBJECT.ItemBox:
                {
                    if (null != GSingletonMono<SAPlayManager>.Inst.map)
                    {
                        SAMapObjectItemBox objItemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(stIndex.index);

                        if (null != objItemBox)
                        {
                            return objItemBox.objItemBox;
                        }
                    }
                }
                break;

            // Defence and Antenna lookups need the current map to be an SAMapAntenna, and Practice
            // needs an SAMapPractice, for the cast to give a map.
            case E_OBJECT.Defence:
                {
                    if (null != GSingletonMono<SAPlayManager>.Inst.map)
                    {
                        SAMapObjectDefence objDefence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(stIndex.index);

                        if (null != objDefence)
                        {
                            return objDefence.objDefence;
                        }
                    }
                }
                break;

            case E_OBJECT.Antenna:
                {
                    if (null != GSingletonMono<SAPlayManager>.Inst.map)
                    {
                        SAMapObjectAntenna objAntenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(stIndex.index);

                        if (null != objAntenna)
                        {
                            return objAntenna.objAntenna;
                        }
                    }
                }
                break;

            case E_OBJECT.Practice:
                {
                    if (null != GSingletonMono<SAPlayManager>.Inst.map)
                    {
                        SAMapObjectPractice objPractice = (GSingletonMono<SAPlayManager>.Inst.map as SAMapPractice).FindPractice(stIndex.index);

                        if (null != objPractice)
                        {
                            return objPractice.obj;
                        }
                    }
                }
                break;
            case E_OBJECT.Monster: return GSingletonMono<SAPlayManager>.Inst.monster.Find(stIndex.index);
        }

        return null;
    }

    /// <summary>
    /// False for null and for objects whose own GameObject is inactive; a parent being inactive is
    /// not checked.
    /// </summary>
    public static bool IsValid(SAObject obj)
    {
        if (null == obj)
        {
            return false;
        }

        if (!obj.gameObject.activeSelf)
        {
            return false;
        }

        return true;
    }
}
