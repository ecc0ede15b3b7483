/*
 * Drives a weapon bullet through a five-state machine stepped in FixedUpdate. In Idle it trails
 * its source's bullet anchor; after SetAttack it flies for 0.2 s to the given character position.
 * It then spawns the real bullet through SAObjectSkill.CreateBullet and waits hidden until the
 * network timestamp passes the bullet's regen time, after which it snaps back to the anchor.
 * SetAttack stores all attack data in one struct that OnAttackEnter replays later. Wall trigger
 * contacts are tracked in a flag that is also cleared on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAObjectWeaponBullet : SAObject {

    public enum E_STATE {

        Idle,
        AttackMoving,
        Attack,
        Regen,
        Destroy,

        Total,
    }

    private SAObject						m_objSrc			= null;
    /// <summary>
    /// Every assignment, even of the same source, re-snaps the bullet to the anchor through
    /// ResetPos.
    /// </summary>
    public SAObject							objSrc { set { m_objSrc = value; ResetPos(); } }

    private Vector3							m_vSrcPos			= Vector3.zero;

    private GFSM<E_STATE >					m_fsm				= null;
    /// <summary>
    /// Built on first access, registering every state except Total.
    /// </summary>
    public	GFSM<E_STATE >					fsm {
        get {
            if(null == m_fsm) {
                m_fsm = new GFSM<E_STATE >();
                m_fsm.AddState(this, E_STATE.Idle);
                m_fsm.AddState(this, E_STATE.AttackMoving);
                m_fsm.AddState(this, E_STATE.Attack);
                m_fsm.AddState(this, E_STATE.Regen);
                m_fsm.AddState(this, E_STATE.Destroy);
            }
            return m_fsm;
        }
    }

    public E_STATE							state { get { return this.fsm.state; } set { this.fsm.state = value; } }
    public E_STATE							stateImmediately { set { this.fsm.stateImmediately = value; } }

    /// <summary>
    /// Holds the arguments of the last SetAttack until OnAttackEnter spawns the bullet.
    /// </summary>
    private SAObjectSkill.S_Bullet m_stBullet = new SAObjectSkill.S_Bullet();

    /// <summary>
    /// Network timestamp after which the bullet may return to Idle; set when Attack is entered.
    /// </summary>
    private GCryptValue<int >				m_cvRegenTime;

    /// <summary>
    /// Seconds spent in AttackMoving, reset on entry.
    /// </summary>
    private float							m_fTime				= 0.0f;

    private void FixedUpdate() {
        fsm.Update();
    }

    public override void OnDisable() {
        base.OnDisable();
        // Resetting here means a pooled bullet that is re-enabled starts from the machine's
        // initial state rather than mid-attack.
        fsm.Reset();
        m_IsInWall = false;
    }

    public void SetAttack(int timestamp, int bulletID, Vector3 charPos, Vector3 dir, float distance, 
        Vector3 targetPos, int senderIndex, int damage, int summonDamage, int heal, int seq, List<S_Index > searchIndex, 
        bool isDamage, int skillID, int charID, int costumeBuffID, SACSVSkill.E_TARGET target, int buffID, PunTeams.Team senderTeam) 
    {
        m_stBullet.timestamp = timestamp;
        m_stBullet.bulletID = bulletID;
        m_stBullet.charPos = charPos;
        m_stBullet.forward = dir;
        m_stBullet.distance = distance;
        m_stBullet.targetPos = targetPos;
        // The sender type is fixed to Player; no argument sets it.
        m_stBullet.sendType = SAObject.E_OBJECT.Player;
        m_stBullet.senderIndex = senderIndex;
        m_stBullet.damage = damage;
        m_stBullet.summonDamage = summonDamage;
        m_stBullet.heal = heal;
        m_stBullet.seq = seq;
        m_stBullet.searchIndex = searchIndex;
        m_stBullet.isDamage = isDamage;
        m_stBullet.charID = charID;
        m_stBullet.skillID = skillID;
        m_stBullet.target = target;
        m_stBullet.costumeBuffID = costumeBuffID;
        m_stBullet.buffID = buffID;
        m_stBullet.senderTeam = senderTeam;

        // Entering AttackMoving starts the flight from the current position to charPos.
        state = E_STATE.AttackMoving;
    }

    public void ResetPos() {
        // Without a source the bullet is placed at the world origin.
        if(null == m_objSrc) {
            this.tmCache.position = Vector3.zero;
            this.tmCache.rotation = Quaternion.identity;
            this.tmCache.localScale = Vector3.one;
        }
        else {
            // Parenting to the anchor and zeroing the local pose puts the bullet exactly on the
            // anchor. Because setting Transform.parent keeps the world pose, the later reparent to
            // the play manager leaves it there but stops it following the anchor.
            this.tmCache.parent = m_objSrc.tmBullet;
            this.tmCache.localPosition = Vector3.zero;
            this.tmCache.localRotation = Quaternion.identity;
            this.tmCache.localScale = Vector3.one;
        }
        this.tmCache.parent = GSingletonMono<SAPlayManager>.Inst.tmCache;
    }

    private void OnIdleEnter() {
        this.visible = true;
        this.animator.SetBool("Visible", true);
    }
    private void OnIdleUpdate() {
        if(null == m_objSrc) {
            return;
        }
        Vector3 vPosPrev = this.tmCache.position;
        // Slerp with 0.03 covers about 3% of the remaining way per fixed step, so the bullet
        // trails the anchor smoothly.
        Vector3 vPos = Vector3.Slerp(vPosPrev, m_objSrc.tmBullet.position, 0.03f);

        Vector3 t = vPos - vPosPrev;
        // This is the distance moved this step, not an angle.
        float angle = t.magnitude;
        this.tmCache.position = vPos;
        Vector3 eulerAngles = Vector3.zero;
        // At 0.05 units of movement or less the bullet copies the source's facing; otherwise it
        // faces its direction of travel, so tiny steps cause no jitter.
        if(0.05f >= angle) {
            eulerAngles = m_objSrc.tmCache.rotation.eulerAngles;
        }
        else {
            eulerAngles = Quaternion.LookRotation(t.normalized, Vector3.up).eulerAngles;
        }
        // Turns fixedDeltaTime × 5 of the way per step, e.g. 0.1 with a 0.02 s step.
        this.tmCache.rotation = Quaternion.Slerp(this.tmCache.rotation, Quaternion.Euler(eulerAngles), Time.fixedDeltaTime * 5.0f);
    }
    private void OnIdleExit() {

    }

    private void OnAttackMovingEnter() {
        animator.SetTrigger("Attack");
        this.animator.SetBool("Visible", false);
        // The flight starts from wherever idle trailing left the bullet.
        m_vSrcPos = this.tmCache.position;
        m_fTime = 0.0f;
    }
    private void OnAttackMovingUpdate() {
        m_fTime += Time.fixedDeltaTime;
        // The flight lasts 0.2 s; with a 0.02 s fixed step the rate reaches 1 after 10 steps.
        float rate = Mathf.Clamp01(m_fTime / 0.2f);
        this.tmCache.position = Vector3.Slerp(m_vSrcPos, m_stBullet.charPos, rate);
        if(1.0f <= rate) {
            stateImmediately = E_STATE.Attack;
        }
    }

    private void OnAttackEnter() {
        SACSVBullet.S_Data csv = GSingleton<SACSVManager>.Inst.bullet.GetData(m_stBullet.bulletID);
        // regenTime is scaled by 1000 and rounded up before it is added to the attack timestamp,
        // e.g. 1.25 adds 1250.
        m_cvRegenTime.value = m_stBullet.timestamp + Mathf.CeilToInt(csv.regenTime.value * 1000.0f);
        // The spawned bullet starts at this object's position, which is the end of the flight, and
        // also receives the source's position.
        SAObjectSkill.CreateBullet(m_stBullet.bulletID, this.tmCache.position, m_stBullet.forward, m_stBullet.distance, 
            m_stBullet.targetPos, m_stBullet.senderIndex, m_stBullet.sendType, m_stBullet.damage, m_stBullet.summonDamage, m_stBullet.heal, 
            m_stBullet.searchIndex, m_stBullet.isDamage, m_stBullet.skillID, m_stBullet.charID, m_stBullet.costumeBuffID, m_stBullet.seq, m_stBullet.target, 
            m_stBullet.buffID, m_stBullet.senderTeam, m_objSrc.tmCache.position, SAObject.layerMask[5]);
    }
    private void OnAttackUpdate() {
        // Attack lasts a single fixed step: the bullet hides and moves on to Regen.
        visible = false;
        state = E_STATE.Regen;
    }
    private void OnAttackExit() {

    }

    private void OnRegenEnter() {
    }
    private void OnRegenUpdate() {
        if(m_cvRegenTime.value <= GSingletonPun<GPhotonManager>.Inst.timeStamp) {
            // Reassigning the source runs ResetPos, so the hidden bullet is moved back to the
            // anchor before Idle makes it visible again.
            objSrc = m_objSrc;
            state = E_STATE.Idle;
        }
    }
    private void OnRegenExit() { }

    private void OnDestroyEnter() { }
    private void OnDestroyUpdate() { }
    private void OnDestroyExit() { }

    private bool m_IsInWall = false;
    public bool isInWall {
        get {
            return m_IsInWall;
        }
    }

    void OnTriggerEnter(Collider other) {
        // Compares the collider's layer with the Wall entry of layerMask; the flag is cleared
        // again on exit and on disable.
        if(other.gameObject.layer == SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Wall]) {
            m_IsInWall = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if(other.gameObject.layer == SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Wall]) {
            m_IsInWall = false;
        }
    }
}
