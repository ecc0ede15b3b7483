/*
 * A monster whose stats come from a CSV row in csv and whose movement is handled by objectAI. Each
 * frame Update drives the Movement and MovementSpeed animator parameters. Once both
 * alphaRateTarget and alpha are near zero, it removes itself from the play manager's monster
 * collection. SetDamage adds any buffs carried by the hit, rejects the hit under invincibility,
 * scales the damage and passes it through a shield buff before the base class decides whether it
 * lands. A killing hit zeroes alphaRateTarget, which is one of the two conditions Update waits for
 * before removal.
 */
using UnityEngine;

public class SAObjectMonster : SAObject
{
  public static int           ANI_ID_MOVEMENT         = Animator.StringToHash("Movement");
  public static int           ANI_ID_MOVEMENTSPEED    = Animator.StringToHash("MovementSpeed");

  public SACSVMonster.S_Data  csv                     { get; set; }
  public override E_OBJECT    type                    { get { return E_OBJECT.Monster; } }
  public override int         id                      { get { return csv.id.value; } }
  public override PunTeams.Team  team                 { get { return PunTeams.Team.red; } }

  public override int         maxHP                   { get { return csv.hp.value; } }

  public override float       weaponMovementSpeed     { get { return 0.0f; } }
  /// <summary>
  /// weaponMovementSpeed is fixed at 0, so the middle factor is 1; for example a CSV speed of 4
  /// with movementSpeedRate 0.5 gives 2.
  /// </summary>
  public override float       movementSpeed           { get { return csv.movementSpeed.value * (1.0f + weaponMovementSpeed) * movementSpeedRate; } }

  public override float       alpha                   
  { 
    get { return base.alpha; }
    set
    {
      base.alpha = value;

      if (null != m_uiHP)
      {
        // The HP widget stays fully opaque until the body is below half alpha, then fades twice as
        // fast; for example a body alpha of 0.25 gives a widget alpha of 0.5.
        m_uiHP.uiWidgetAlpha.alpha = (0.5f > value) ? (value / 0.5f) : 1.0f;
      }
    } 
  }

  /// <summary>
  /// Write-only; the value is stored on objectAI, not on this object.
  /// </summary>
  public int                  respawnRoomIndex        { set { objectAI.respawnRoomIndex = value; } }
  public override bool        isTargetPos             { get { return objectAI.isTargetPos; } }

  //
  //--------------------------------------------------------------------------------------------------
  // 

  public override void Awake() 
  {
    base.Awake();

    GLayer.SetLayer(gameObject, layerMask[(int)E_LAYER_MASK.Monster]);

    m_vUIHPPos = SAConfig.UI_MONSTER_NAME_POS;
  }

  public override void  Update()
  {
    base.Update();

    // Both the target and the current alpha must be near zero, so a monster that is still fading
    // out keeps animating until its alpha reaches zero.
    if (Mathf.Approximately(alphaRateTarget, 0.0f) && Mathf.Approximately(alpha, 0.0f))
    {
      GSingletonMono<SAPlayManager>.Inst.monster.Remove(this);
    }
    else
    {
      if (true == objectAI.isMoving)
      {
        animator.SetFloat(ANI_ID_MOVEMENT, 1.0f);
      }
      else
      {
        animator.SetFloat(ANI_ID_MOVEMENT, 0.0f);
      }

      // The result is effective speed over CSV speed, which here equals movementSpeedRate; for
      // example a rate of 1.5 plays the movement animation at 1.5x.
      animator.SetFloat(ANI_ID_MOVEMENTSPEED, movementSpeed / csv.movementSpeed.value);   
    }
  }

  public override void Destroy()
  {
    base.Destroy();

    uiHP = null;
  }

  public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID,
    int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
  {
    if (0 != buffID)
    {
      // Buffs from the hit are added before the invincibility check, so they still land when the
      // damage itself is rejected.
      buff.Add(buffID, 0, 0, 0, timestamp);
    }
    if (0 != costumeBuffID)
    {
      buff.Add(costumeBuffID, 0, 0, 0, timestamp);
    }

    if (true == buff.Has(SACSVBuff.E_TYPE.Invincibility))
    {
      SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));     //No Damage
      return false;
    }

    // Rounds up; for example 10 damage with a damageRate of 0.25 gives ceil(12.5) = 13.
    damage = Mathf.CeilToInt(damage * (1.0f + buff.status.damageRate.value));

    SABuff shieldBuff = buff.Find(SACSVBuff.E_TYPE.Shield);
    int shieldDamage = damage;
    if (null != shieldBuff)
    {
      // UpdateValue writes the damage left after the shield into shieldDamage. With no shield
      // buff, shieldDamage keeps the full scaled damage.
      if (shieldBuff.UpdateValue(out shieldDamage, damage))
      {
        SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));       //Shield Damage
      }
    }

    // The base class receives the shield-reduced damage, and HP changes only if it accepts the
    // hit.
    if (true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, shieldDamage, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex))
    {
      // An already dead monster reports the hit as not applied, so kill handling and the kill log
      // run only once.
      if ( 0 == hp ) return false;

      hp -= shieldDamage;
      if (0 >= hp)
      {
        hp = 0;

        alphaRateTarget = 0.0f;

        // The kill is logged only when the attacker's index matches the local player.
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
          SAActon.Log(SAActon.E_TYPE.MonterKill, index, 1);
        }
      }

      return true;
    }

    return false;
  }

  public override bool  SetTargetPos(int timestamp, Vector3 pos, float duration, float maxHeight, int priority, float checkDuration, bool charCollision)
  {
    // The timestamp is not forwarded; objectAI uses only the position and motion arguments.
    return objectAI.SetTargetPos(pos, duration, maxHeight, priority, checkDuration, charCollision);
  }

  public override void  SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect) 
  {
    objectAI.SetTargetPos(pos, target, rot, duration, maxHeight, priority, charCollision, hitEffect);
  }

  public override void  SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
  {
    objectAI.SetTargetPos(pos, dir, distance, duration, maxHeight, priority, charCollision, hitEffect);
  }
}
