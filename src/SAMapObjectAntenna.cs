/*
 * Keeps one team's antenna slot on the map: it spawns the team's antenna object from the map CSV,
 * shows a destroyed model while a repair timer runs, and respawns the antenna when the timer ends.
 * Add handles both states: a nonzero repair end time removes the antenna, and zero creates or
 * refreshes it with the given timestamps and hp. Update drives the repair countdown and its UI,
 * but only while in a Photon room that has a room timestamp and the game is not over. A 0.1 s
 * coroutine toggles the local player's guide indicator, and GetData reports the same fields Add
 * takes.
 */
using System.Collections;
using UnityEngine;

public class SAMapObjectAntenna : MonoBehaviour
{
    /// <summary>
    /// The live antenna object. It is null while the slot is destroyed or repairing, which is what
    /// Update, GetData and enabledBattery test.
    /// </summary>
    SAObjectAntenna     m_objAntenna;
    SAUIObjectRepair    m_uiRepair;
    GameObject          m_goDestroyed;
    Transform           m_tmCache;
    Coroutine           m_coroutine;
    /// <summary>
    /// Cached result of enabledGuide; null means it has not been decided yet.
    /// </summary>
    bool?               m_IsEnabledGuide;
    /// <summary>
    /// Repair end time in the network timestamp's millisecond units, since Update divides the
    /// difference by 1000 for seconds. A value of 0 means no repair is pending.
    /// </summary>
    GCryptValue<int>    m_cvRepairEndTimestamp;

    public SAMap        map { get; set; }
    public PunTeams.Team team { get; set; }
    public Transform    tmCache
    {
        get
        {
            if (null == m_tmCache) m_tmCache = transform;
            return m_tmCache;
        }
    }

    public int  repairEndTimestamp
    {
        get { return m_cvRepairEndTimestamp.value; }
        set
        {
            // Zeroing the repair time also hides and releases the repair widget, so callers only
            // need to set 0.
            if (0 == value) uiRepair = null;

            m_cvRepairEndTimestamp.value = value;
        }
    }

    public SAObjectAntenna  objAntenna { get { return m_objAntenna; } }

    /// <summary>
    /// The getter lazily takes a repair widget from the GUI pool, pins it to this transform and
    /// shows it. The setter only acts on null, hiding and dropping the widget; any other value is
    /// ignored.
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
            if(null == m_uiRepair)
            {
                if(null != (m_uiRepair = GUIManager.Inst.GetPool<SAUIObjectRepair>()))
                {
                    m_uiRepair.uiWorldToScreen.target       = tmCache;
                    m_uiRepair.uiWorldToScreen.wolrdLocalPos= SAConfig.UI_ANTENNA_REPAIR_POS;
                    m_uiRepair.endTime                      = SAPlayManager.Inst.csvMap.antennaRegenTime;
                    m_uiRepair.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                }
            }
            return m_uiRepair;
        }
    }

    void    Awake()
    {
        // The destroyed model is spawned once and kept under this transform; visibleObjDestroyed
        // only toggles it on and off.
        if (null != (m_goDestroyed = SAPlayManager.Inst.pool.Add(SAPlayManager.Inst.csvMap.prefabAntennaDestroy, false, tmCache)))
        {
            Transform tmDestroyed = m_goDestroyed.transform;
            tmDestroyed.localPosition   = Vector3.zero;
            tmDestroyed.localRotation   = Quaternion.identity;
            tmDestroyed.localScale      = Vector3.one;
        }
        
        // Starts with a full-hp antenna and zero timestamps. Update fills in createTimestamp once
        // the room has a timestamp.
        Add(0, 0, 0, 0, SAPlayManager.Inst.csvMap.atennaHP);
    }

    void    OnEnable()
    {
        // The null check keeps a second enable from starting a duplicate loop; OnDisable clears
        // the handle.
        if (null == m_coroutine) m_coroutine = StartCoroutine(OnUpdate());
    }

    void    OnDisable()
    {
        if (null != m_coroutine)
        {
            StopCoroutine(m_coroutine);
            m_coroutine = null;
        }
    }

    void    Update()
    {
        if (false == GPhotonManager.Inst.inRoom) return;
        if (0 == GPhotonManager.Inst.roomUpdateTimestamp) return;
        if (SAPlayManager.Inst.gameOver) return;

        // No antenna object means the slot is destroyed or waiting for repair.
        if (null == m_objAntenna)
        {
            if (0 != repairEndTimestamp)
            {
                // With repair timing switched off, the widget shows an endless wait and the
                // antenna is never respawned here.
                if (SAPlayFuncManager.Inst.enableAntennaRepairTime)
                {
                    // Converts milliseconds to seconds; for example, end 65000 and now 60000 give
                    // 5.0 s. Reading uiRepair here creates and shows the widget on first use.
                    float leftTime = (repairEndTimestamp - GPhotonManager.Inst.timeStamp) / 1000.0f;
                    uiRepair.leftTime = leftTime;

                    if (0.0f >= leftTime)
                    {
                        // The respawn is stamped after the repair end time. The new hp adds the
                        // team's GetAntennaIncHP bonus to the base CSV value.
                        int createTimestamp = repairEndTimestamp + Mathf.CeilToInt(300.0f);
                        Add(createTimestamp, 0, 0, 0, SAPlayManager.Inst.csvMap.atennaHP + SAPlayManager.Inst.GetAntennaIncHP(team));
                        repairEndTimestamp = 0;
                    }
                    else visibleObjDestroyed = true;
                }
                else uiRepair.infinity = true;
            }
        }
        else
        {
            if ((0 == m_objAntenna.createTimestamp) &&
                (0 != GPhotonManager.Inst.roomUpdateTimestamp))
            {
                // The +1 keeps the value nonzero so this branch runs only once. For example,
                // startDelay 3 s gives 3001, and startDelay 0 gives 1.
                m_objAntenna.createTimestamp = 1 + Mathf.CeilToInt(SAPlayManager.Inst.csvMap.startDelay * 1000);
            }
        }
    }

    IEnumerator OnUpdate()
    {
        WaitForSeconds wfsDelay = new WaitForSeconds(0.1f);

        while (enabled)
        {
            if ((null != SAPlayManager.Inst.myPlayer) &&
                (false == SATutorialManager.Inst.isPlay))
            {
                // A null value (guide not yet decided) counts as off.
                if (true == enabledGuide)
                {
                    // The indicator points at this antenna only while it is not under repair and
                    // the local player's like points reach the helper threshold; otherwise any
                    // indicator is released.
                    if ((SAConfig.INGAME_HELPER_LIKE_POINT <= SAPlayManager.Inst.myPlayer.likePoint) &&
                        (0 == repairEndTimestamp))
                    {
                        SAPlayFuncManager.Inst.CreateAntennaIndicator(tmCache);
                    }
                    else SAPlayFuncManager.Inst.ReleaseIndicator();
                }
            }

            yield return wfsDelay;
        }
    }

    /// <summary>
    /// Tears down the whole slot. It releases the repair widget, then returns the antenna and the
    /// destroyed model to the pool. Disabling the component stops the guide coroutine through
    /// OnDisable. Unlike Remove, this also returns the destroyed model.
    /// </summary>
    public void Destroy()
    {
        uiRepair = null;

        if (null != m_objAntenna)
        {
            m_objAntenna.Destroy();

            SAPlayManager.Inst.pool.Remove(m_objAntenna.gameObject, SAPlayManager.Inst.tmCache);
            m_objAntenna = null;
        }

        if (null != m_goDestroyed)
        {
            SAPlayManager.Inst.pool.Remove(m_goDestroyed, SAPlayManager.Inst.tmCache);
            m_goDestroyed = null;
        }

        enabled = false;
    }

    public void Add(int createTimestamp, int destroyTimestamp, int updateTimestamp, int repairEndTimestamp, int hp)
    {
        // Stored first, so a nonzero value takes the removal path and zero releases the repair
        // widget.
        this.repairEndTimestamp = repairEndTimestamp;

        if (0 != repairEndTimestamp)
        {
            Remove();
            return;
        }

        if (null == m_objAntenna)
        {
            string prefab = string.Empty;
            // Teams other than red and blue leave the prefab name empty.
            switch (team)
            {
                case PunTeams.Team.red  : prefab = SAPlayManager.Inst.csvMap.prefabAntennaRed;  break;
                case PunTeams.Team.blue : prefab = SAPlayManager.Inst.csvMap.prefabAntennaBlue; break;
            }

            if (null != (m_objAntenna = SAPlayManager.Inst.pool.Add<SAObjectAntenna>(prefab, false, tmCache)))
            {
                m_objAntenna.index              = (byte)team;
                m_objAntenna.mapObjAntenna      = this;
                m_objAntenna.tmCache.localPosition  = Vector3.zero;
                m_objAntenna.tmCache.localRotation  = Quaternion.identity;
                m_objAntenna.tmCache.localScale     = Vector3.one;
                // Set to 0 on creation; the real hp is applied below to both new and reused
                // antennas.
                m_objAntenna.hp                 = 0;
            }
        }

        if (null != m_objAntenna)
        {
            m_objAntenna.team               = team;
            m_objAntenna.createTimestamp    = createTimestamp;
            m_objAntenna.destroyTimestamp   = destroyTimestamp;
            m_objAntenna.updateTimestamp    = updateTimestamp;
            m_objAntenna.hp                 = hp;

            m_objAntenna.enabled = true;
            m_objAntenna.gameObject.SetActive(true);
            m_objAntenna.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);

            // An hp of 0 or less shows the destroyed model while the antenna object stays active.
            if (0 < hp) visibleObjDestroyed = false;
            else visibleObjDestroyed = true;
        }
    }

    /// <summary>
    /// Releases only the antenna object. The destroyed model and the repair widget are left as they
    /// are.
    /// </summary>
    public void Remove()
    {
        if (null == m_objAntenna) return;

        m_objAntenna.Destroy();

        SAPlayManager.Inst.pool.Remove(m_objAntenna.gameObject, SAPlayManager.Inst.tmCache);
        m_objAntenna.enabled= false;
        m_objAntenna        = null;
    }

    /// <summary>
    /// repairTimestamp is 0 whenever an antenna exists and holds the pending repair end otherwise.
    /// Timestamps and hp stay at their defaults when there is no antenna.
    /// </summary>
    public SAData.S_Antenna GetData()
    {
        SAData.S_Antenna data   = new SAData.S_Antenna();
        data.team               = team;

        if (null != m_objAntenna)
        {
            data.createTimestamp    = m_objAntenna.createTimestamp;
            data.destroyTimestamp   = m_objAntenna.destroyTimestamp;
            data.updateTimestamp    = m_objAntenna.updateTimestamp;
            data.hp                 = m_objAntenna.hp;
            data.repairTimestamp    = 0;
        }
        else data.repairTimestamp = repairEndTimestamp;

        return data;
    }

    public bool enabledBattery
    {
        // True exactly when no antenna object exists.
        get { return (null == m_objAntenna) ? true : false; }
    }

    public bool visibleObjDestroyed
    {
        set
        {
            // SetActive is called only when the state actually changes. Without a destroyed model,
            // the value is ignored.
            if ((null != m_goDestroyed) && (value != m_goDestroyed.activeSelf)) m_goDestroyed.SetActive(value);
        }
    }

    public bool?    enabledGuide
    {
        get
        {
            if(null == m_IsEnabledGuide)
            {
                // Decided once and cached. It is false when the player's arena grade level is
                // above the helper grade limit; otherwise it is whether the local player's team
                // matches this antenna's team. Until the local player object exists, it stays null
                // and is checked again on every read.
                if (SAConfig.INGAME_HELPER_ARENA_GRADE < GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(SAUserManager.Inst.winPoint)) m_IsEnabledGuide = false;
                else
                {
                    if (null != GPhotonManager.Inst.objMyPlayer)
                    {
                        PunTeams.Team myTeam = SAPlayManager.Inst.GetTeam(GPhotonManager.Inst.objMyPlayer.photonView.ownerId);
                        m_IsEnabledGuide = (myTeam == team) ? true : false;
                    }
                }
            }

            return m_IsEnabledGuide;
        }
    }
}
