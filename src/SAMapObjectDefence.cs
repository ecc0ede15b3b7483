/*
 * Runs one team's defence turret slot on an antenna map. It lazily spawns its SAObjectDefence from
 * the CSV entry the map selects, then drives a Hide, Wake, AttackReady, Attack state machine from
 * Update. A coroutine refreshes the enemy list every 0.05 s into m_listSearch, which the state
 * handlers read. After SetRepairTimestamp, Update pauses the state machine and shows a countdown,
 * then returns to Hide when the repair time passes. Attacks are sent through the local player with
 * a future timestamp, and the Attack state waits for the network time to reach it. GetData and
 * SetData carry the slot's sync data.
 */
using System.Collections;
using UnityEngine;

public class SAMapObjectDefence : MonoBehaviour
{
    /// <summary>
    /// Cached slot index from the map; 0 means it has not been fetched yet.
    /// </summary>
    GCryptValue<int>    m_cvIndex;
    Transform           m_tmCache;
    SAObjectDefence     m_objDefence;
    SAUIObjectRepair    m_uiRepair;
    GCryptValue<int>    m_cvRepairEndTimestamp;
    GCryptValue<int>    m_cvAttackTimestamp;
    GCryptValue<int>    m_cvAttackIndex;
    GameObject          m_goDestroyed;
    GFSM<E_STATE>       m_fsm;
    /// <summary>
    /// Seconds counted down by Wake (the wake delay) and by AttackReady (the hide delay).
    /// </summary>
    float               m_fDelay;
    Coroutine           m_coroutineUpdate;
    /// <summary>
    /// The latest enemy list from OnUpdate, read by the state handlers to wake, attack or hide. It
    /// is cleared on entering Hide and whenever attackTimestamp returns to 0.
    /// </summary>
    GList<SAObject>     m_listSearch            = new GList<SAObject>();

    public SAMapAntenna map { get; set; }
    public PunTeams.Team team { get; set; }
    public int index
    {
        // If the map returns 0, the index is fetched again on every read.
        get
        {
            if (0 == m_cvIndex.value)
                m_cvIndex.value = map.GetDefenceIndex(this);

            return m_cvIndex.value;
        }
    }

    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache) m_tmCache = transform;
            return m_tmCache;
        }
    }

    public SAObjectDefence  objDefence
    {
        get
        {
            // Spawned lazily from the CSV entry chosen by team and the map's selection. A
            // selection of -1 deactivates this object and returns null, and each later read
            // repeats that.
            if (null == m_objDefence)
            {
                int sel = map.GetDefenceSel(this);
                if (-1 == sel)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    SACSVIngameDefenceObject.S_Data csv = GSingleton<SACSVManager>.Inst.inGameDefenceObject.GetData(SAPlayManager.Inst.csvMap.GetDefenceID(team, sel));
                    if (null != (m_objDefence = SAPlayManager.Inst.pool.Add<SAObjectDefence>(csv.prefab, false, tmCache)))
                    {
                        m_objDefence.mapObjDefence      = this;
                        m_objDefence.index              = index;
                        m_objDefence.team               = team;
                        m_objDefence.csv                = csv;
                        m_objDefence.hp                 = csv.hp;
                        m_objDefence.navMeshObstacle.enabled = true;
                        m_objDefence.tmCache.localPosition  = Vector3.zero;
                        m_objDefence.tmCache.localRotation  = Quaternion.identity;
                        m_objDefence.tmCache.localScale     = Vector3.one;
                        m_objDefence.gameObject.SetActive(true);
                        m_objDefence.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                    }
                }
            }
            return m_objDefence;
        }
    }

    /// <summary>
    /// Works like the antenna's repair widget, but endTime comes from this defence's CSV regenTime.
    /// The setter only acts on null.
    /// </summary>
    public SAUIObjectRepair uiRepair
    {
        set
        {
            if((null == value) && (null != m_uiRepair))
            {
                m_uiRepair.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiRepair = null;
            }
        }
        get
        {
            if (null == m_uiRepair)
            {
                if (null != (m_uiRepair = GUIManager.Inst.GetPool<SAUIObjectRepair>()))
                {
                    m_uiRepair.uiWorldToScreen.target = tmCache;
                    m_uiRepair.uiWorldToScreen.wolrdLocalPos = SAConfig.UI_ANTENNA_REPAIR_POS;
                    m_uiRepair.endTime = objDefence.csv.regenTime;
                    m_uiRepair.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                }
            }
            return m_uiRepair;
        }
    }

    public int  repairEndTimestamp
    {
        get { return m_cvRepairEndTimestamp.value; }
        set
        {
            if (0 == value) uiRepair = null;

            m_cvRepairEndTimestamp.value = value;
        }
    }

    public int  attackTimestamp
    {
        get { return m_cvAttackTimestamp.value; }
        set
        {
            // Only a real change runs this; a return to 0 also drops the stored targets.
            if (m_cvAttackTimestamp.value != value)
            {
                m_cvAttackTimestamp.value = value;

                if (0 == value)
                {
                    m_listSearch.Clear();
                }
            }
        }
    }

    public int  attackIndex
    {
        get { return m_cvAttackIndex.value; }
        set { m_cvAttackIndex.value = value; }
    }

    public bool enabledBattery
    {
        // True while a repair end time is pending.
        get { return (0 == repairEndTimestamp) ? false : true; }
    }

    public bool visibleObjDestroyed
    {
        set
        {
            if ((null != m_goDestroyed) && (value != m_goDestroyed.activeSelf)) m_goDestroyed.SetActive(value);
        }
    }

    public GFSM<E_STATE>    fsm
    {
        get
        {
            // Built on first use with four states; Total is not registered.
            if(null == m_fsm)
            {
                m_fsm = new GFSM<E_STATE>();
                m_fsm.AddState(this, E_STATE.Hide);
                m_fsm.AddState(this, E_STATE.Wake);
                m_fsm.AddState(this, E_STATE.AttackReady);
                m_fsm.AddState(this, E_STATE.Attack);
            }
            return m_fsm;
        }
    }

    public E_STATE state
    {
        get { return fsm.state; }
        set { fsm.state = value; }
    }

    public E_STATE stateImmediately
    {
        set { fsm.stateImmediately = value; }
    }

    void    Awake()
    {
        if (null != (m_goDestroyed = SAPlayManager.Inst.pool.Add(SAPlayManager.Inst.csvMap.prefabTowerDestroy, false, tmCache)))
        {
            Transform tmDestroyed = m_goDestroyed.transform;
            tmDestroyed.localPosition = Vector3.zero;
            tmDestroyed.localRotation = Quaternion.identity;
            tmDestroyed.localScale = Vector3.one;
        }

        // Zeroing runs both setters, which release any repair widget and clear the target list.
        repairEndTimestamp  = 0;
        attackTimestamp     = 0;

        // Reading objDefence spawns it here; it starts at full hp in its hidden pose.
        if (null != objDefence)
        {
            objDefence.team = team;
            objDefence.hp   = objDefence.maxHP;
            objDefence.SetState(SAObjectDefence.E_STATE.Hide, false);
        }
    }

    void    OnEnable()
    {
        if (null == m_coroutineUpdate) m_coroutineUpdate = StartCoroutine(OnUpdate());
    }

    void    OnDisable()
    {
        if (null != m_coroutineUpdate)
        {
            StopCoroutine(m_coroutineUpdate);
            m_coroutineUpdate = null;
        }
    }

    void    Update()
    {
        if (false == GPhotonManager.Inst.inRoom) return;
        if (0 == GPhotonManager.Inst.roomUpdateTimestamp) return;
        if (SAPlayManager.Inst.gameOver) return;
        // Nothing runs while no defence object exists, including when the map assigned none.
        if (null == objDefence) return;

        // While repairing with no attack in flight, the state machine is paused and only the
        // countdown runs. For example, end 130000 and now 127500 show 2.5 s. At 0 or below, the
        // slot returns to Hide.
        if ((  0 == attackTimestamp) &&
            (  0 != repairEndTimestamp))
        {
            float leftTime = (repairEndTimestamp - GPhotonManager.Inst.timeStamp) / 1000.0f;
            uiRepair.leftTime = leftTime;

            if (0.0f >= leftTime)
            {
                repairEndTimestamp  = 0;
                state               = E_STATE.Hide;
                objDefence.SetState(SAObjectDefence.E_STATE.Hide, true);
            }
        }
        else fsm.Update();
    }

    IEnumerator OnUpdate()
    {
        WaitForSeconds delay = new WaitForSeconds(0.05f);
        // The first search waits one frame after the coroutine starts.
        yield return null;

        while (enabled)
        {
            // Searching pauses during Attack, so the targets sent with the attack stay in the list
            // until it resolves.
            if (E_STATE.Attack != state)
            {
                // The trigger flag passed to Search is true only on Blackout maps.
                bool trigger = SAPlayManager.Inst.csvMap.type == SACSVMap.E_TYPE.Blackout ? true : false;
                GList<SAObject> listSearch = SAPlayManager.Inst.Search(tmCache.position, tmCache.forward, tmCache.rotation, 360, objDefence.csv.searchDistance, 0, index, objDefence.type, team, SACSVSkill.E_TARGET.Enemy, true, trigger);

                m_listSearch.Clear();
                if (null != listSearch) for (int i = 0, max = listSearch.Count; i < max; ++i) m_listSearch.Add(listSearch[i]);
            }

            if(0 < m_listSearch.Count)
            {
                // The defence aims at the first listed target.
                objDefence.targetPos = m_listSearch[0].tmCache.position;
            }

            yield return delay;
        }

        // Cleared once the loop exits, so OnEnable can start a new one.
        m_coroutineUpdate = null;
    }

    /// <summary>
    /// Resets the cached index so it is fetched again on reuse, and returns the defence and the
    /// destroyed model to the pool. Disabling the component stops the search coroutine.
    /// </summary>
    public void Destroy()
    {
        uiRepair = null;
        m_cvIndex.value = 0;

        if (null != m_objDefence)
        {
            m_objDefence.Destroy();

            SAPlayManager.Inst.pool.Remove(m_objDefence.gameObject, SAPlayManager.Inst.tmCache);
            m_objDefence = null;
        }

        if (null != m_goDestroyed)
        {
            SAPlayManager.Inst.pool.Remove(m_goDestroyed, SAPlayManager.Inst.tmCache);
            m_goDestroyed = null;
        }

        enabled          = false;
    }

    public void SetRepairTimestamp(int timestamp)
    {
        // Converts regenTime from seconds to milliseconds. For example, destroyed at 120000 with
        // regenTime 10 gives 130000.
        repairEndTimestamp  = timestamp + (int)(objDefence.csv.regenTime * 1000);
        objDefence.SetState(SAObjectDefence.E_STATE.Destroy, true);
    }

    public void SetData(SAData.S_Defence data)
    {
        objDefence.hp       = data.hp;

        // With no repair pending, the state follows whether an attack is in flight; otherwise the
        // defence is shown destroyed.
        if (0 == data.repairEndTimestamp)
        {
            stateImmediately = E_STATE.Hide;
            if (0 != data.attackTimestamp) stateImmediately = E_STATE.Wake;
            if (0 != data.attackTimestamp) stateImmediately = E_STATE.Attack;
        }
        else objDefence.SetState(SAObjectDefence.E_STATE.Destroy, false);

        // Assigned after the state change, so the received attack values replace the 0 that
        // OnHideEnter can write.
        attackTimestamp     = data.attackTimestamp;
        attackIndex         = data.attackIndex;
        repairEndTimestamp  = data.repairEndTimestamp;
    }

    public SAData.S_Defence GetData()
    {
        SAData.S_Defence data   = new SAData.S_Defence();
        data.index              = index;
        data.repairEndTimestamp = repairEndTimestamp;
        data.attackTimestamp    = attackTimestamp;
        data.attackIndex        = attackIndex;
        // hp is 0 if the defence object cannot be obtained.
        data.hp                 = (null != objDefence) ? objDefence.hp : 0;

        return data;
    }

    void    OnHideEnter()
    {
        m_listSearch.Clear();

        // Full hp and the HP bar are restored only when the bar is hidden, so a plain return to
        // Hide keeps any damage taken.
        if(!objDefence.uiHP.isShow)
        {
            objDefence.team = team;
            objDefence.hp = objDefence.maxHP;
            objDefence.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
        }

        attackTimestamp = 0;
    }

    void    OnHideUpdate()
    {
        // Wakes only when defence attacks are allowed globally and the search found an enemy.
        if (true == SAPlayFuncManager.Inst.enableDefenceAttack)
        {
            if (0 < m_listSearch.Count)
            {
                objDefence.SetState(SAObjectDefence.E_STATE.Wake, true);
                state = E_STATE.Wake;
            }
        }
    }

    void    OnWakeEnter()
    {
        // A pending attack, such as one received through SetData, skips the wake delay.
        if (0 == attackTimestamp) m_fDelay = objDefence.csv.wakeDelay;
        else                      m_fDelay = 0.0f;
    }

    void    OnWakeUpdate()
    {
        if (0.0f < m_fDelay) m_fDelay -= GDateTime.deltaTime;
        else                 state = E_STATE.AttackReady;
    }

    void    OnAttackReadyEnter()
    {
        m_fDelay = 0.0f;
    }

    void    OnAttackReadyUpdate()
    {
        // Acts only when no attack is in flight.
        if (0 == attackTimestamp)
        {
            if (0 == m_listSearch.Count)
            {
                // An m_fDelay of 0 means the hide countdown has not started. It then counts
                // hideDelay down, for example 2 s at 60 fps takes about 120 frames, and hides at 0
                // or below.
                if (Mathf.Approximately(m_fDelay, 0.0f))
                {
                    m_fDelay = objDefence.csv.hideDelay;
                }

                m_fDelay -= GDateTime.deltaTime;
                if(0.0f >= m_fDelay)
                {
                    state = E_STATE.Hide;
                    objDefence.SetState(SAObjectDefence.E_STATE.Hide, true);
                }
            }
            else if (0 == repairEndTimestamp)
            {
                // Reached only when targets exist and no repair is pending. A slot under repair
                // keeps its targets without attacking.
                state = E_STATE.Attack;
                // The attack is sent for a time attackDelay ahead, with the next attack index. For
                // example, now 50000 with attackDelay 0.5 gives 50500.
                SAPlayManager.Inst.myPlayer.SendDefenceAttack(index, objDefence.csv.damage, SAPlayManager.Inst.GetObjectListToString(m_listSearch), GPhotonManager.Inst.timeStamp + Mathf.CeilToInt(objDefence.csv.attackDelay * 1000), attackIndex + 1);
            }
        }
    }

    void    OnAttackEnter()
    {
        
    }

    void    OnAttackUpdate()
    {
        // Attack is entered while attackTimestamp is still 0, so it waits here until that becomes
        // nonzero.
        if (0 == attackTimestamp) return;

        // Once network time reaches the attack time, zeroing the timestamp also empties the target
        // list, and the next search refills it.
        if (attackTimestamp <= GPhotonManager.Inst.timeStamp)
        {
            attackTimestamp = 0;
            state           = E_STATE.AttackReady;
        }
    }

    public enum E_STATE
    {
        Hide,
        Wake,
        AttackReady,
        Attack,
        Total
    }
}
