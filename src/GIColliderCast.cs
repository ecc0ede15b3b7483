/*
 * Shape-cast contract: toggle the collider, and cast for the first hit or for all hits, either
 * from a given pose or from the collider's own transform, reporting S_Collider results.
 */
using UnityEngine;

public abstract class GIColliderCast
{
    public abstract void SetEnabledCollider(bool IsEnable);
    public abstract bool Cast(Vector3 vPos, Quaternion qRot, Vector3 vDir, out GColliderCast.S_Collider hit, float fMaxDistance, int nLayerMask);
    public abstract bool Cast(Vector3 vDir, out GColliderCast.S_Collider hit, float fMaxDistance, int nLayerMask);
    public abstract GColliderCast.S_Collider[] CastAll(Vector3 vPos, Quaternion qRot, Vector3 vDir, float fMaxDistance, int nLayerMask);
    public abstract GColliderCast.S_Collider[] CastAll(Vector3 vDir, float fMaxDistance, int nLayerMask);
}
