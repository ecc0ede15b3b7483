/*
 * Sphere-shaped cast for a SphereCollider, with a radius that follows the collider and the
 * transform's largest scale axis, one reused hit struct and a reused list for multi-hit results.
 */
using UnityEngine;

public class GIColliderCastSphere : GIColliderCast
{
    private SphereCollider m_collider;
    private Transform m_tmCache;
    GColliderCast.S_Collider hit = new GColliderCast.S_Collider();
    private GList<GColliderCast.S_Collider> m_listCollider = new GList<GColliderCast.S_Collider>();

    public GIColliderCastSphere(Collider collider)
    {
        m_collider = collider as SphereCollider;
        m_tmCache = m_collider.transform;
    }

    private float m_fRadius;
    private float m_fColRadius;
    /// <summary>
    /// Cached until the radius or the transform changes; radius 0.5 at scale (2, 1, 1) gives 1, so
    /// uneven scale sizes the sphere by the largest axis.
    /// </summary>
    public float radius
    {
        get
        {
            if (!Mathf.Approximately(m_fColRadius, m_collider.radius))
            {
                m_fColRadius = m_collider.radius;
                m_tmCache.hasChanged = true;
            }

            if (m_tmCache.hasChanged)
            {
                Vector3 oLocalScale = m_tmCache.lossyScale;
                m_fRadius = Mathf.Max(Mathf.Max(oLocalScale.x, oLocalScale.y), oLocalScale.z) * m_fColRadius;
                // Clearing hasChanged resets the flag on the shared transform for every other
                // reader too.
                m_tmCache.hasChanged = false;
            }
            return m_fRadius;
        }
    }

    public override void SetEnabledCollider(bool IsEnable)
    {
        if (null == m_collider)
            return;
        m_collider.enabled = IsEnable;
    }

    public override bool Cast(Vector3 vPos, Quaternion qRot, Vector3 vDir, out GColliderCast.S_Collider hit, float fMaxDistance, int nLayerMask)
    {
        if (!m_collider.enabled)
        {
            // On a disabled collider the out value still carries the previous hit's fields.
            hit = this.hit;
            return false;
        }
        Vector3 vCenter = vPos + m_collider.center;

        RaycastHit _oHit;
        // A sphere has no orientation, so qRot is not used.
        if (Physics.SphereCast(vCenter, radius, vDir, out _oHit, fMaxDistance, nLayerMask))
        {
            this.hit.collider = _oHit.collider;
            this.hit.normal = _oHit.normal;
            this.hit.distance = _oHit.distance;
            this.hit.point = _oHit.point;

            hit = this.hit;
            return true;
        }

        hit = this.hit;
        return false;
    }

    public override bool Cast(Vector3 vDir, out GColliderCast.S_Collider hit, float fMaxDistance, int nLayerMask)
    {
        // Identity is passed since rotation does not change a sphere.
        return Cast(m_tmCache.position, Quaternion.identity, vDir, out hit, fMaxDistance, nLayerMask);
    }

    public override GColliderCast.S_Collider[] CastAll(Vector3 vPos, Quaternion qRot, Vector3 vDir, float fMaxDistance, int nLayerMask)
    {
        // Null when disabled; otherwise an array, empty if nothing was hit.
        if (!m_collider.enabled)
            return null;
        Vector3 vCenter = vPos + m_collider.center;

        RaycastHit[] hits = Physics.SphereCastAll(vCenter, radius, vDir, fMaxDistance, nLayerMask);
        m_listCollider.Clear();
        for (int i = 0; i < hits.Length; i++)
        {
            GColliderCast.S_Collider oColl = new GColliderCast.S_Collider();
            oColl.collider = hits[i].collider;
            oColl.normal = hits[i].normal;
            oColl.distance = hits[i].distance;
            oColl.point = hits[i].point;
            m_listCollider.Add(oColl);
        }

        return m_listCollider.ToArray();
    }

    public override GColliderCast.S_Collider[] CastAll(Vector3 vDir, float fMaxDistance, int nLayerMask)
    {
        // The enabled check happens in the overload called here.
        return CastAll(m_tmCache.position, Quaternion.identity, vDir, fMaxDistance, nLayerMask);
    }

    /// <summary>
    /// Scans the results of the last CastAll by collider.
    /// </summary>
    bool _Contains(Collider col)
    {
        for (int i = 0; i < m_listCollider.Count; i++)
        {
            if (m_listCollider[i].collider == col)
                return true;
        }
        return false;
    }
}
