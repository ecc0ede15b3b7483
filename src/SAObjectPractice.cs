/*
 * A practice dummy that wanders between points from mapObjectPractice, can be thrown along an arc,
 * and comes back to full HP some time after dying. Update runs only one mode per frame, in this
 * order: an active arc, a pending respawn, then wandering if no emotion coroutine runs and
 * pushSearchTarget is false. While wandering, the dummy first walks back to m_vLastPos, where its
 * wandering last left off, if something moved it away from there. It spends any step length left
 * over on heading toward m_vTargetPos, and _Moving tests each step for wall collisions. SetDamage
 * uses the same damage pipeline as the monster, and the SetTargetPos overloads start arcs.
 */
using UnityEngine;

public class SAObjectPractice : SAObject
{
  /// <summary>
  /// Wall layer mask for the collision tests in _Moving, set in Awake.
  /// </summary>
  private int                     m_nLayerMask;
  private GCryptValue<int>        m_cvMaxHP;
  private GCryptValue<float>      m_cvMovementSpeed;

  /// <summary>
  /// The fields from here down to m_IsTargetPos describe the arc started by SetTargetPos and played
  /// back in Update.
  /// </summary>
  private Vector3                 m_vTargetBeginPos       = Vector3.zero;
  private Vector3                 m_vTargetEndPos         = Vector3.zero;
  private float                   m_fTargetTime;
  private float                   m_fTargetDuration;
  private float                   m_fTargetMaxHeight;
  private int                     m_nTargetPriority;
  private bool                    m_IsTargetPos;

  /// <summary>
  /// The current wander destination. m_vLastPos is where the dummy goes back to before wandering
  /// on.
  /// </summary>
  private Vector3                 m_vTargetPos            = Vector3.zero;
  private Vector3                 m_vLastPos              = Vector3.zero;

  /// <summary>
  /// Time still to wait at a reached destination before the next point is picked.
  /// </summary>
  private float                   m_fDelay;

  /// <summary>
  /// Time spent not moving, used to trigger the idle laugh.
  /// </summary>
  private float                   m_fWaitTime;

  //
  //--------------------------------------------------------------------------------------------------
  //

  public static int               ANI_ID_MOVEMENT         = Animator.StringToHash("Movement");
  public const string             ANI_STR_LAUGH           = "Laugh";
  public const string             ANI_STR_CRY             = "Cry";

  public int                      respawnTimestamp        { get; set; }

  public SAMapObjectPractice      mapObjectPractice       { get; set; }

  public override E_OBJECT        type                    { get { return E_OBJECT.Practice; } }
  public override PunTeams.Team   team                    { get { return PunTeams.Team.red; } }

  public override int             maxHP                   { get { return m_cvMaxHP.value; } set { m_cvMaxHP.value = value; } }

  public override float           weaponMovementSpeed     { get { return 0.0f; } }
  public override float           movementSpeed           { get { return m_cvMovementSpeed.value * (1.0f + weaponMovementSpeed) * movementSpeedRate; } set { m_cvMovementSpeed.value = value; } }

  public override bool            isTargetPos             { get { return m_IsTargetPos; } }
  public  Vector3                 targetPos               { set                           
          {
            m_vTargetPos = value;
            // Setting the current position as the resume point means no return step happens right
            // after a new destination is set.
            m_vLastPos = tmCache.position;
          } }

  //
  //--------------------------------------------------------------------------------------------------
  //

  public override void Awake() 
  {
    base.Awake();

    GLayer.SetLayer(gameObject, layerMask[(int)E_LAYER_MASK.Monster]);

    m_nLayerMask = layerMask[(int)E_LAYER_MASK.Ray_WallObject];

    // Because of the "as" cast, the animator gets a null controller if the loaded asset is not a
    // RuntimeAnimatorController.
    animator.runtimeAnimatorController = GResources.Load("Weapon_Animation/Controllers/c_anim_spinner") as RuntimeAnimatorController;

    m_vUIHPPos = SAConfig.UI_PRACTICE_DUMMY_NAME_POS;
  }

  public override void Update() 
  { 
    base.Update();    

    float deltaTime = GDateTime.smoothDeltaTime;
    Vector3 pos = tmCache.position;

    if (m_IsTargetPos)
    {
      m_fTargetTime += deltaTime;

      // Clamp01 keeps the final frame at the end point; for example 0.25 s into a 0.5 s arc gives
      // a rate of 0.5.
      float rate = Mathf.Clamp01(m_fTargetTime / m_fTargetDuration);
      pos = Vector3.Lerp(m_vTargetBeginPos, m_vTargetEndPos, rate);

      // The sine curve adds no height at the start or end and the full maxHeight at the midpoint;
      // with maxHeight 2 and a rate of 0.5 it adds 2.
      pos.y += Mathf.Sin(Mathf.PI * rate) * m_fTargetMaxHeight;

      tmCache.position = pos;

      if (m_fTargetDuration <= m_fTargetTime)
      {
        // After this, m_nTargetPriority no longer blocks new arcs, because the guard in
        // SetTargetPos only applies while an arc is active.
        m_IsTargetPos = false;
        m_fTargetMaxHeight = 0.0f;
      }
    }
    else if (0 != respawnTimestamp)
    {
      // HP is restored once the Photon timestamp reaches the time set by the killing hit.
      if (respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
      {
        hp = maxHP;
        respawnTimestamp = 0;
      }
    }
    else if (null == m_coroutineEmotion && pushSearchTarget == false)
    {
      Vector3 targetDir = m_vTargetPos - pos;
      float targetMagnitude = targetDir.magnitude;

      float movement = 0.0f;
      bool isPracticeMoving = false;
      // Within 0.001 units counts as arrived. The dummy then counts down the delay before taking
      // the next point and a fresh delay from mapObjectPractice.
      if (0.001f >= targetMagnitude)
      {
        m_fDelay -= deltaTime;
        if (0.0f >= m_fDelay)
        {
          m_vTargetPos = mapObjectPractice.NextPos();
          m_fDelay = mapObjectPractice.waitDelay;
        }
      }
      else
      {
        if (true == enableMoving)
        {
          bool isCollFore = false;

          float nextMovement;
          movement = movementSpeed * deltaTime;

          // The dummy is away from its resume point, for example after an arc, so the first step
          // heads back to it.
          if (0.00001f <= (m_vLastPos - pos).magnitude)
          {
            isCollFore = true;
            pos = _Moving(pos, m_vLastPos, movement, out nextMovement, out isPracticeMoving);

            if (true == isPracticeMoving)
            {
              movement = nextMovement;

              // Leftover step length means the resume point was reached, so the move toward the
              // target may also update m_vLastPos. For example a step of 0.5 with 0.2 left to the
              // resume point leaves 0.3 for the target.
              if (0.00001f <= nextMovement)
              {
                isCollFore = false;
              }
            }
          }

          // If the return step was blocked, movement still holds the full step and is tried toward
          // the target. If the return used up the whole step, nothing more moves.
          if (0.0f < movement)
          {
            pos = _Moving(pos, m_vTargetPos, movement, out nextMovement, out isPracticeMoving);
          }

          // The position is written only when the last step attempted was not blocked.
          if (true == isPracticeMoving)
          {
            tmCache.position = pos;

            // m_vLastPos moves only once the dummy is back on its resume point, or never left it.
            if (false == isCollFore)
            {
              m_vLastPos = pos;
            }
          }
        }
      }

      // The animator exposed by the buff, when present, is driven instead of the object's own
      // animator.
      if (null != buff.animatorChar)
      {
        buff.animatorChar.SetFloat(ANI_ID_MOVEMENT, (true == isPracticeMoving) ? 1.0f : 0.0f);
      }
      else
      {
        animator.SetFloat(ANI_ID_MOVEMENT, (true == isPracticeMoving) ? 1.0f : 0.0f);
      }

      if (false == isPracticeMoving)
      {
        m_fWaitTime += deltaTime;
        // After 5 seconds without moving there is a 50% chance of a laugh, and the timer restarts
        // either way.
        if (5.0f <= m_fWaitTime)
        {
          if( Random.Range(0, 100) < 50 )
          {
            SetEmotion(ANI_STR_LAUGH, false, false);
          }

          m_fWaitTime = 0.0f;
        }
      }
      else
      {
        m_fWaitTime = 0.0f;
      }
    }
  }

  private Vector3 _Moving(Vector3 pos, Vector3 targetPos, float movement, out float nextMovement, out bool isMoving)
  {
    Vector3 dir         = targetPos - pos;
    Vector3 dirNormal   = dir.normalized;
    float magnitude     = dir.magnitude;
    Quaternion rotation = tmCache.rotation;

    // The step is clamped to the remaining distance and the rest is reported; for example a step
    // of 1 with 0.4 to go moves 0.4 and gives nextMovement 0.6.
    if (movement >= magnitude)
    {
      nextMovement = movement - magnitude;
      movement = magnitude;
    }
    else
    {
      nextMovement = 0.0f;
    }

    // When the step would collide, the position stays as it was and isMoving is false, but
    // nextMovement is still reported.
    if (E_COLLISION.None != IsCollsion(pos, dirNormal, rotation, movement, m_nLayerMask))
    {
      isMoving = false;
    }
    else
    {
      pos += dirNormal * movement;
      // The rotation turns toward the direction of travel, using 6.0 as the turn factor.
      tmCache.rotation = GPhotonObject.UpdateRotation(rotation, dirNormal, 6.0f);

      isMoving = true;
    }

    return pos;
  }

  public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID,
    int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
  {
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

    damage = Mathf.CeilToInt(damage * (1.0f + buff.status.damageRate.value));
    SABuff shieldBuff = buff.Find(SACSVBuff.E_TYPE.Shield);
    int shieldDamage = damage;
    if (null != shieldBuff)
    {
      if (shieldBuff.UpdateValue(out shieldDamage, damage))
      {
        SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));
      }
    }

    if (true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, shieldDamage, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex))
    {
      // A dummy that is already dead, waiting to respawn, reports the hit as not applied.
      if (0 == hp)
      {
        return false;
      }

      hp -= shieldDamage;
      if (0 >= hp)
      {
        hp = 0;

        // Adds 3.0f * 1000.0f, which is 3000, to the current Photon timestamp; Update restores HP
        // when that time is reached.
        respawnTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(3.0f*1000.0f);

        // The attacker gets like points for each kill.
        GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint(sendIndex, SAConfig.PRACTICE_DUMMY_DEATH_LIKE_POINT);
        
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
          // Unlike the monster, the kill is logged with 0 instead of this object's index.
          SAActon.Log(SAActon.E_TYPE.MonterKill, 0, 1);
        }
      }
      else
      {
        // A surviving hit plays the cry emotion unless the dummy is stunned.
        if (false == (buff.Has(SACSVBuff.E_TYPE.Stun)))
        {
          SetEmotion(ANI_STR_CRY, false, false);
        }
      }

      return true;
    }

    return false;
  }

  public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
  {
    // A request is dropped only while an arc is running and its priority is lower; an equal or
    // higher priority restarts the arc from the given position.
    if (true == m_IsTargetPos && priority < m_nTargetPriority)
    {
      return;
    }

    m_vTargetBeginPos = pos;
    m_vTargetEndPos = target;

    m_fTargetTime = 0.0f;
    m_fTargetDuration = duration;
    m_fTargetMaxHeight = maxHeight;

    m_nTargetPriority = priority;
    m_IsTargetPos = true;
  }

  public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
  {
    if (true == m_IsTargetPos && priority < m_nTargetPriority)
    {
      return;
    }

    m_vTargetBeginPos = pos;
    // The end point lies distance units along dir; for example pos (0,0,0), dir (1,0,0) and
    // distance 3 give (3,0,0).
    m_vTargetEndPos = pos + dir * distance;

    m_fTargetTime = 0.0f;
    m_fTargetDuration = duration;
    m_fTargetMaxHeight = maxHeight;

    m_nTargetPriority = priority;
    m_IsTargetPos = true;
  }
}
