/*
 * Picks a shape cast for the first collider found on this object or its children, and offers
 * static ray casts that return the shared S_Collider result.
 */
using UnityEngine;

public class GColliderCast : MonoBehaviour
{
    public struct S_Collider
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    private GIColliderCast m_colliderCast;
    private Collider m_collider;
    public new Collider collider
    {
        get
        {
            if (null == m_collider)
                m_collider = GetComponentInChildren<Collider>();
            return m_collider;
        }
    }

    public GIColliderCast colliderCast
    {
        get
        {
            // Built once, chosen by exact type; any other collider type leaves it null.
            if (null == m_colliderCast && null != collider)
            {
                System.Type eType = collider.GetType();

                if (typeof(BoxCollider) == eType)
                    m_colliderCast = new GIColliderCastBox(collider);
                else if (typeof(CapsuleCollider) == eType)
                    m_colliderCast = new GIColliderCastCapsule(collider);
                else if (typeof(SphereCollider) == eType)
                    m_colliderCast = new GIColliderCastSphere(collider);
            }
            return m_colliderCast;
        }
    }

    //////////////////////////////////////////////////////////////////////
    void Awake()
    {
        if (null == collider)
        {
            return;
        }
    }

    public static bool RayCast(Vector3 pos, Vector3 dir, out float hitDistance, float distance, int layerMask)
    {
        S_Collider hit;
        if (RayCast(pos, dir, out hit, distance, layerMask))
        {
            hitDistance = hit.distance;
            return true;
        }

        // A miss reports the full distance.
        hitDistance = distance;
        return false;
    }

    public static bool RayCast(Vector3 pos, Vector3 dir, out S_Collider hit, float distance, int layerMask)
    {
        hit.collider = null;
        hit.distance = distance;
        hit.normal = Vector3.zero;
        hit.point = Vector3.zero;

        RaycastHit _oHit;
        if (Physics.Raycast(pos, dir, out _oHit, hit.distance, layerMask))
        {
            hit.collider = _oHit.collider;
            hit.distance = _oHit.distance;
            hit.normal = _oHit.normal;
            hit.point = _oHit.point;

            return true;
        }

        // A ray starting inside a collider does not hit it, so a second ray runs back from the far
        // end; a hit at 3 back along a ray of length 10 gives a forward distance of 7.
        Vector3 vPos = pos + dir * hit.distance;
        if (Physics.Raycast(vPos, -dir, out _oHit, hit.distance, layerMask)
            && hit.distance > _oHit.distance)
        {
            hit.collider = _oHit.collider;
            hit.distance -= _oHit.distance;
            hit.normal = _oHit.normal;
            // The point is placed along the forward ray, while the normal is that of the surface
            // the back ray met.
            hit.point = pos + dir * hit.distance;

            return true;
        }

        return false;
    }
}
