/*
 * A weapon pickup that is never drop-animated. While enabled, it runs a coroutine every 0.1
 * seconds that records the forest collider beneath it and looks for a player close enough to
 * collect it. Update shows the item when it is outside any forest or shares a forest with the
 * player targeted by the play manager, and hides it otherwise. When a qualifying player is within
 * that player's size, the local player sends the pickup request and the coroutine ends. OnEnable
 * and OnDisable start and stop the coroutine, so it runs only while the object is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAObjectWeaponItem : SAObjectItem
{
  private Coroutine  m_coroutineUpdate;

  /// <summary>
  /// -1 until assigned; it is passed unchanged in every pickup request.
  /// </summary>
  private int        m_nPosIndex = -1;

  //
  //--------------------------------------------------------------------------------------------------
  //

  public override bool isAniDrop { get { return false; } }
  public          int  posIndex { get { return m_nPosIndex; } set { m_nPosIndex = value; } }

  //
  //--------------------------------------------------------------------------------------------------
  //

  public override void Update()
  {
    base.Update();

    if (null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
    {
      // Visibility changes only while a player target exists; otherwise alphaTarget keeps its last
      // value.
      if (null == colliderForest || (null != colliderForest && GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.colliderForest == colliderForest))
      {
        alphaTarget = 1.0f;
      }
      else
      {
        alphaTarget = 0.0f;
      }
    }
  }

  public override void Destroy()
  {
    base.Destroy();

    // Resets the forest link and visibility so a reused item starts out fully visible.
    colliderForest = null;
    alpha = 1.0f;
    alphaTarget = 1.0f;
  }

  public override void OnEnable()
  {
    base.OnEnable();

    // This check keeps a second loop from starting when the first one is still running.
    if (null == m_coroutineUpdate)
    {
      m_coroutineUpdate = StartCoroutine(OnUpdate());
    }
  }

  public override void OnDisable()
  {
    base.OnDisable();

    if (null != m_coroutineUpdate)
    {
      StopCoroutine(m_coroutineUpdate);
      m_coroutineUpdate = null;
    }
  }

  IEnumerator OnUpdate()
  {
    WaitForSeconds  delay     = new WaitForSeconds(0.1f);

    RaycastHit      hit;

    Vector3         posMove;

    bool            IsExit    = false;
    // Waits one frame before the first check.
    yield return null;


    while (false == IsExit)
    {
      //Raycast forest
      if (Physics.Raycast(tmCache.position + Vector3.up, Vector3.down, out hit, float.PositiveInfinity, layerMask[(int)E_LAYER_MASK.Ray_Forest]))
      {
        // The ray starts one unit above the item and goes straight down with no distance limit,
        // against the forest layer only.
        colliderForest = hit.collider;
      }
      else
      {
        colliderForest = null;
      }

      // Only an item that is not dropping can be collected.
      if (false == isDrop)
      {
        posMove = tmCache.position;
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && (GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf) && 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
        {
          // The local player is checked first; it must be active, alive and within its own size of
          // the item.
          if (GSingletonMono<SAPlayManager>.Inst.myPlayer.size >= (posMove - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).magnitude)
          {
            GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetWeaponItem(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, index, csv.id.value, m_nPosIndex);

            IsExit = true;
            break;
          }
        }

        if (true == enabled && null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
          // Players are skipped when null, still connecting, inactive or dead. The first one in
          // range gets the pickup, and the request is sent through the local player.
          foreach (KeyValuePair<int,SAObjectPlayer> kvp in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
          {
            if (null == kvp.Value) continue;

            if (null != kvp.Value.objSync)
            {
              if ( true ==  kvp.Value.objSync.connectting) continue;
            }

            if ((!kvp.Value.gameObject.activeSelf) || (0 >= kvp.Value.hp)) continue;

            if (kvp.Value.size >= (posMove - kvp.Value.tmCache.position).magnitude)
            {
              GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetWeaponItem(kvp.Value.index, index, csv.id.value, m_nPosIndex);

              IsExit = true;
              break;
            }
          }
        }
      }

      yield return delay;
    }

    // Clearing the handle lets OnEnable start a new loop after a pickup ends this one.
    m_coroutineUpdate = null;
  }
}
