/*
 * Box-shaped cast for a BoxCollider, using its scaled half extents, a cached size, one reused hit
 * struct and a reused list for multi-hit results.
 */
using UnityEngine;


public class GIColliderCastBox : GIColliderCast
{
    private BoxCollider m_collider;
    private Transform m_tmCache;
    /// <summary>
    /// Returned by every Cast; on a miss or a disabled collider it still holds the last hit's
    /// fields.
    /// </summary>
    GColliderCast.S_Collider hit = new GColliderCast.S_Collider();
    private GList<GColliderCast.S_Collider> m_listCollider = new GList<GColliderCast.S_Collider>();

    /// <summary>
    /// Expects a BoxCollider; GColliderCast passes one only after an exact type check.
    /// </summary>
    public GIColliderCastBox(Collider collider)
    {
        m_collider = collider as BoxCollider;
        m_tmCache = m_collider.transform;
    }

    private Vector3 m_vSize = Vector3.zero;
    private Vector3 m_vColSize = Vector3.zero;
    /// <summary>
    /// Half extents are lossyScale × size / 2, recomputed when the collider size changes or the
    /// transform reports hasChanged; size (2, 1, 2) at scale (1, 3, 1) gives (1, 1.5, 1).
    /// </summary>
    public Vector3 size
    {
        get
        {
            if (m_vColSize != m_collider.size)
            {
                m_vColSize = m_collider.size;
                m_tmCache.hasChanged = true;
            }

            if (m_tmCache.hasChanged)
            {
                m_vSize = Vector3.Scale(m_tmCache.lossyScale, m_vColSize * 0.5f);
                // Resets the transform's shared hasChanged flag, which other readers of it also
                // see.
                m_tmCache.hasChanged = false;
            }
            return m_vSize;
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
            hit = this.hit;
            return false;
        }
        Vector3 vCenter = vPos + m_collider.center;

        RaycastHit _oHit;
        // Oriented by qRot; the direction-only overload passes the transform's rotation.
        if (Physics.BoxCast(vCenter, size, vDir, out _oHit, qRot, fMaxDistance, nLayerMask))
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
        return Cast(m_tmCache.position, m_tmCache.rotation, vDir, out hit, fMaxDistance, nLayerMask);
    }

    public override GColliderCast.S_Collider[] CastAll(Vector3 vPos, Quaternion qRot, Vector3 vDir, float fMaxDistance, int nLayerMask)
    {
        // Null when disabled; otherwise an array, empty if nothing was hit.
        if (!m_collider.enabled)
            return null;
        Vector3 vCenter = vPos + m_collider.center;

        RaycastHit[] hits = Physics.BoxCastAll(vCenter, size, vDir, qRot, fMaxDistance, nLayerMask);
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
        return CastAll(m_tmCache.position, m_tmCache.rotation, vDir, fMaxDistance, nLayerMask);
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
