/*
 * Base behaviour for summoned objects. The summon holds encrypted stats copied from its summoner,
 * and takes its HP, size, lifetime and effects from a summon table row. Assign csv before calling
 * Init, because the setter sets HP and the physics layer and Init reads the row's effect names.
 * Each frame, LateUpdate removes an expired summon from the play manager's summon list. Incoming
 * damage and heal are scaled by the summon's own buffs, and a shield buff absorbs damage first.
 * Subclasses reach targets through _SearchObject, _SetTargetDamage and _UpdateObjectMovement.
 */
using UnityEngine;

public class SAObjectSummon : SAObject
{
  // ===== field =====
  private SACSVSummon.S_Data m_stCSV;
  /// <summary>
  /// Holds milliseconds on the same clock as the Photon manager's timeStamp; endTimestamp and the
  /// subclasses add durations to it after converting them from seconds.
  /// </summary>
  private GCryptValue<int> m_cvCreateTimestamp = new GCryptValue<int>();
  private GCryptValue<E_OBJECT> m_cvSendType = new GCryptValue<E_OBJECT>();
  private GCryptValue<int> m_cvSenderIndex = new GCryptValue<int>();
  private GCryptValue<SACSVSkill.E_TARGET> m_cvTarget = new GCryptValue<SACSVSkill.E_TARGET>();
  private GCryptValue<int> m_cvDamage = new GCryptValue<int>();
  private GCryptValue<int> m_cvHeal = new GCryptValue<int>();
  private GCryptValue<int> m_cvCharID = new GCryptValue<int>();
  private GCryptValue<int> m_cvSkillID = new GCryptValue<int>();
  private GCryptValue<int> m_cvCostumeBuffID = new GCryptValue<int>();
  private GCryptValue<int> m_cvRoomIndex = new GCryptValue<int>();
  private GCryptValue<int> m_cvCostumeID = new GCryptValue<int>();
  private GCryptValue<int> m_cvCostumeLevel = new GCryptValue<int>();
  /// <summary>
  /// These start as the row's effect names, and Init may replace them with costume-level ones.
  /// </summary>
  private string m_strPullHitEffect;
  private string m_strDestructionEffect;

  // ===== property =====
  public PunTeams.Team senderTeam { get; set; }
  public override E_OBJECT type { get { return E_OBJECT.Summon; } }
  public SACSVSummon.S_Data csv
  {
    get
    {
      return m_stCSV;
    }
    set
    {
      m_stCSV = value;
      // Every assignment resets hp to the row's full value.
      hp = m_stCSV.hp;

      // 캐릭터 충돌을 체크하는 오브젝트 설정
      if (m_stCSV.charCollision == false)
      {
        // Without charCollision the summon goes on the Default layer; with it, on the Object
        // layer, and OnEnable then gives it no team.
        GLayer.SetLayer(gameObject, layerMask[(int)E_LAYER_MASK.Default]);
      }
      else
      {
        GLayer.SetLayer(gameObject, layerMask[(int)E_LAYER_MASK.Object]);
      }
    }
  }
  public int createTimestamp { get { return m_cvCreateTimestamp; } set { m_cvCreateTimestamp.value = value; } }
  public E_OBJECT sendType { get { return m_cvSendType; } set { m_cvSendType.value = value; } }
  public int senderIndex { get { return m_cvSenderIndex; } set { m_cvSenderIndex.value = value; } }
  public SACSVSkill.E_TARGET target { get { return m_cvTarget; } set { m_cvTarget.value = value; } }
  public int damage { get { return m_cvDamage; } set { m_cvDamage.value = value; } }
  public int heal { get { return m_cvHeal; } set { m_cvHeal.value = value; } }
  public int charID { get { return m_cvCharID; } set { m_cvCharID.value = value; } }
  public int skillID { get { return m_cvSkillID; } set { m_cvSkillID.value = value; } }
  public int costumeBuffID { get { return m_cvCostumeBuffID; } set { m_cvCostumeBuffID.value = value; } }
  public int costumeID { get { return m_cvCostumeID; } set { m_cvCostumeID.value = value; } }
  public int costumeLevel { get { return m_cvCostumeLevel; } set { m_cvCostumeLevel.value = value; } }
  // HP
  public override int maxHP { get { SACSVSummon.S_Data _csv = csv; return _csv.hp; } }
  // 크기
  public override float size { get { SACSVSummon.S_Data _csv = csv; return _csv.size; } }
  // 소환 종료 시간
  public int endTimestamp
  {
    get
    {
      int _createTimestamp = createTimestamp;
      SACSVSummon.S_Data _csv = csv;

      // Duration is in seconds and is rounded up to whole milliseconds; for example, created at
      // 10000 with duration 2.5 gives 12500.
      return _createTimestamp + Mathf.CeilToInt(_csv.duration * 1000.0f);
    }
  }
  // 남은 시간
  public int leftTimestamp { get { return endTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp; } }

  // ===== interface =====
  public void Init()
  {
    m_strPullHitEffect = m_stCSV.pullHitEffect;
    m_strDestructionEffect = m_stCSV.destructionEffect;
    
    // A costumeID of 0 means no costume. A costume override replaces an effect name only when it
    // is non-empty; otherwise the row's name stays.
    if (0 != costumeID)
    {
      var csvItem = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, costumeLevel);
      if (false == string.IsNullOrEmpty(csvItem.pullHitEffect))
      {
        m_strPullHitEffect = csvItem.pullHitEffect;
      }

      if (false == string.IsNullOrEmpty(csvItem.destructionEffect))
      {
        m_strDestructionEffect = csvItem.destructionEffect;
      }
    }
    
    // Enabling and activating here makes Unity run OnEnable, which reads csv and senderIndex, so
    // both must be set before Init.
    enabled = true;
    gameObject.SetActive(true);
  }

  public override void Awake()
  {
    base.Awake();

    m_vUIHPPos = SAConfig.UI_SUMMON_NAME_POS;
  }

  public virtual void LateUpdate()
  {
    // Outside a room the expiry check is skipped, so an expired summon stays until the game is
    // back in a room.
    if (GSingletonPun<GPhotonManager>.Inst.inRoom == false)
    {
      return;
    }

    // 소환 종료
    if (0 >= leftTimestamp)
    {
      // The destruction effect is spawned at the summon's transform before the summon leaves the
      // summon list.
      SAObjectEffect.Create(m_strDestructionEffect, tmCache, true, false);
      GSingletonMono<SAPlayManager>.Inst.summon.Remove(this);
      return;
    }
  }
  
  public override void OnEnable()
  {
    base.OnEnable();
    // Only summons with HP get a team and an HP bar team. Collision summons get Team.none; the
    // others take the summoner's team, looked up through senderIndex.
    if (0 < maxHP)
    {
      SACSVSummon.S_Data _csv = csv;
      if (_csv.charCollision == true)
      {
        team = PunTeams.Team.none;
      }
      else
      {
        team = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderIndex);
      }

      uiHP.team = team;
    }
  }

  public override void Destroy()
  {
    base.Destroy();

    uiHP = null;
  }
  
  public override bool SetDeath(bool isDeath, bool update)
  {
    bool                    ret = base.SetDeath(isDeath, update);
    // A true result also drops the summon from the summon list, the same removal LateUpdate does
    // on expiry.
    if (true == ret)
    {
      GSingletonMono<SAPlayManager>.Inst.summon.Remove(this);
    }

    return ret;
  }

  public override void SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex)
  {
    // With sendRPC the heal is only forwarded over the network, with no local HP change; the
    // non-RPC branch applies it.
    if (true == sendRPC)
    {
      // The lookup uses the summon's own senderIndex field, not the sendIndex parameter.
      GPhotonObject _objSender = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(senderIndex);
      if (null != _objSender)
      {
        SAObjectSync _sender = _objSender as SAObjectSync;
        if (true == _sender.SendHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, heal, seq, bulletIndex))
        {
          return;
        }
      }

      // mystic circle is sent to other clients when system object int is disabled. so check the code below.
      if (E_OBJECT.Player == sendType)
      {
        if ((null != GSingletonMono<SAPlayManager>.Inst.myPlayer) && (GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex))
        {
          GSingletonMono<SAPlayManager>.Inst.myPlayer.SendHealObject(sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, heal, seq, bulletIndex);
        }
      }
      else if (true == GSingletonPun<GPhotonManager>.Inst.isMasterClient)
      { 
        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendHealObject(sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, heal, seq, bulletIndex);
      }
    }
    else
    {
      // For example, heal 10 with hpRecoveryRate 0.05 gives ceil(10.5) = 11.
      int         nRealHP = Mathf.CeilToInt((float)heal * (1.0f + buff.status.hpRecoveryRate));

      base.SetHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, nRealHP, seq, sendRPC, timestamp, bulletIndex);

      // A buff id of 0 means none; buffs are added after the heal is applied.
      if (0 != buffID)
      {
        buff.Add(buffID, 0, 0, 0, timestamp);
      }
      
      if (0 != costumeBuffID)
      {
        buff.Add(costumeBuffID, 0, 0, 0, timestamp);
      }
    }
  }

  public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
  {      
    // Buffs are added before the invincibility check, so they land even on hits that deal no
    // damage.
    if (0 != buffID)
    {
      buff.Add(buffID, 0, 0, 0, timestamp);
    }

    if (0 != costumeBuffID)
    {
      buff.Add(costumeBuffID, 0, 0, 0, timestamp);
    }

    if (true == buff.Has(SACSVBuff.E_TYPE.Invincibility))
    {
      SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
      return false;
    }

    // For example, damage 100 with damageRate 0.25 gives ceil(125) = 125.
    int         nRealDamage = Mathf.CeilToInt((float)damage * (1.0f + buff.status.damageRate));

    // 피해량 보정(사용자가 받는 피해량 증가율 수치지만 소환오브젝트가 기본적으로 아군이어서 버프에 의해 사용자가 받는 피해량 증가는 소환오브젝트에서 받는 피해량 보정으로 대신해준다.)
    SABuff     buffData = buff.Find(SACSVBuff.E_TYPE.Shield);
    int        shieldResultRemain = nRealDamage;
    
    if (null != buffData)
    {
      // UpdateValue writes the damage left after the shield into shieldResultRemain; without a
      // shield buff it stays nRealDamage.
      if (true == buffData.UpdateValue(out shieldResultRemain, nRealDamage))
      {
        SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));
      }
    }

    bool bApply = base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, shieldResultRemain, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex);

    if (true == bApply)
    {
      // 서버폭팔 처리
      if (0 == hp)
      {
        // A summon already at 0 HP reports failure and takes no further damage.
        return false;
      }

      hp -= shieldResultRemain;
      if (0 >= hp)
      {
        // This clamps hp so it never goes negative; for example, hp 30 minus 50 gives -20, which
        // becomes 0.
        hp = 0;
        // 체력이 전부 깎였음.
      }
      
      return true;
    }

    // 실패
    return false;
  }

  // ===== protected =====
  protected void _UpdateObjectMovement(Vector3 pos)
  {
    // Movement runs only when the row defines a pull speed or a push distance.
    if ((0.0f < csv.pullSpeedRate) || (0 < csv.pushMoveDistance))
    {
      bool            bBlackOut = (SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type);
     
      GSingletonMono<SAPlayManager>.Inst.UpdateObjectMovement(pos, index, type, senderTeam, target, size, csv.pullSpeedRate, m_strPullHitEffect, 
        csv.pushMoveDistance, csv.pushMoveTime, csv.pushMaxHeight, csv.pushHitEffect, bBlackOut);
    }
  }

  protected GList<SAObject> _SearchObject(float range)
  {
    GList<SAObject> ret = null;
    // A range of 0 returns null, and every caller checks for null.
    if (false == Mathf.Approximately(range, 0.0f))
    {
      bool bBlackOut = (SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type);
      // The search is a full 360-degree search with radius range * 0.5, so range acts as a
      // diameter: size 4 gives radius 2.
      ret = GSingletonMono<SAPlayManager>.Inst.Search(tmCache.position, tmCache.forward, tmCache.rotation, 360.0f, range * 0.5f, 0.0f, index, type, senderTeam, target, true, bBlackOut);
    }
    return ret;
  }

  protected bool _SetTargetDamage(SAObject objTarget)
  {
    if (null != objTarget)
    {
      if (0 < m_cvDamage)
      {
        // Only positive values are sent, so one target can get both damage and heal. The buff
        // comes from the row's buffID, and sendRPC is true, so the target only forwards the
        // effect.
        objTarget.SetDamage(sendType, senderIndex, charID, skillID, csv.buffID, costumeBuffID, m_cvDamage, 0, true, 0, false, 0, 0);
      }

      if (0 < m_cvHeal)
      {
        objTarget.SetHeal(sendType, senderIndex, charID, skillID, csv.buffID, costumeBuffID, m_cvHeal, 0, true, 0, 0);
      }

      // Returns true for any non-null target, even when neither damage nor heal was sent.
      return true;
    }
    return false;
  }
}
