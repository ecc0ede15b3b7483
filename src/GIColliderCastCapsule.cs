/*
 * Capsule-shaped cast for a CapsuleCollider. The segment between its hemisphere centers is fixed
 * at construction along Vector3.up, while the radius follows the collider and the transform's
 * scale. It reuses one hit struct and a list for multi-hit results.
 */
using UnityEngine;


public class GIColliderCastCapsule : GIColliderCast
{
    private CapsuleCollider m_collider;
    private Transform m_tmCache;
    GColliderCast.S_Collider hit = new GColliderCast.S_Collider();
    private GList<GColliderCast.S_Collider> m_listCollider = new GList<GColliderCast.S_Collider>();

    public GIColliderCastCapsule(Collider collider)
    {
        m_collider = collider as CapsuleCollider;
        m_tmCache = m_collider.transform;

        // Segment length is height minus the two radii, clamped at 0, so a capsule no taller than
        // 2 × radius casts as a sphere; height 3 and radius 0.5 give length 2.
        m_vHeight = Vector3.up * Mathf.Max(0f, m_collider.height - m_collider.radius * 2f);
        // Bottom point is the center minus half the distance between the hemisphere centers. Example:
        // center (0,1,0), height 2 and radius 0.5 give (0,0.5,0) and (0,1.5,0).
        m_vLocal = m_collider.center - m_vHeight * 0.5f;
    }

    private float m_fRadius;
    private float m_fColRadius;
    /// <summary>
    /// Largest lossyScale axis times the collider radius, cached until the radius or the transform
    /// changes; radius 0.5 at scale (1, 2, 1) gives 1.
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
                m_tmCache.hasChanged = false;
            }
            return m_fRadius;
        }
    }

    private Vector3 m_vLocal = Vector3.zero;
    private Vector3 m_vHeight = Vector3.zero;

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
            // On a disabled collider the out value is the previous hit's data.
            hit = this.hit;
            return false;
        }
        // qRot is not applied, so the capsule keeps the Vector3.up axis.
        Vector3 vPoint0 = vPos + m_vLocal;
        Vector3 vPoint1 = vPoint0 + m_vHeight;

        RaycastHit _oHit;
        if (Physics.CapsuleCast(vPoint0, vPoint1, radius, vDir, out _oHit, fMaxDistance, nLayerMask))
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
        // The transform's rotation is not passed; identity is used.
        return Cast(m_tmCache.position, Quaternion.identity, vDir, out hit, fMaxDistance, nLayerMask);
    }

    /// <summary>
    /// This overload casts whether or not the collider is enabled; the direction-only overload
    /// returns null when it is disabled.
    /// </summary>
    public override GColliderCast.S_Collider[] CastAll(Vector3 vPos, Quaternion qRot, Vector3 vDir, float fMaxDistance, int nLayerMask)
    {
        Vector3 vPoint0 = vPos + m_vLocal;
        Vector3 vPoint1 = vPoint0 + m_vHeight;

        RaycastHit[] hits = Physics.CapsuleCastAll(vPoint0, vPoint1, radius, vDir, fMaxDistance, nLayerMask);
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
        if (!m_collider.enabled)
            return null;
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
