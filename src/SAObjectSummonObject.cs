/*
 * A plain summon with only the base summon behaviour.
 */
using UnityEngine;

public class SAObjectSummonObject : SAObjectSummon
{
  // ===== interface =====
  public SAObjectSummonObject() { }
}
