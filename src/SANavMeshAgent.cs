/*
 * Moves objSrc along a NavMesh path without a NavMeshAgent. Destinations become a list of path
 * corners, and Moving steps the object toward the current corner each frame, advancing as each
 * corner is reached. When a step would collide, the object slides instead and the path is
 * recalculated from the new spot toward m_vTargetPos. Spots where that already happened are
 * remembered, so reaching one again ends the path. ResetPath clears this state.
 */
using UnityEngine;

public class SANavMeshAgent : MonoBehaviour
{
	UnityEngine.AI.NavMeshPath m_path				= null;
	GList<Vector3> m_listPath						= new GList<Vector3>();
	int m_nSelPath									= 0;
	int m_nColLayerMask								= 0;
	Vector3 m_vTargetPos							= Vector3.zero;
	GList<Vector3> m_listColPos						= new GList<Vector3>();

	public SAObject								objSrc					{ get; set; }
	public UnityEngine.AI.NavMeshPath			path					{ get { if(null == m_path) m_path = new UnityEngine.AI.NavMeshPath(); return m_path; } }
	public bool									isDestinationPos		{ get { if(0 == m_listPath.Count) return true; return false; } }
	/// <summary>
	/// Current corner, or the object's own position when no path is left.
	/// </summary>
	public Vector3								selPath					{ get { if(0 == m_listPath.Count || m_listPath.Count <= m_nSelPath) { return objSrc.tmCache.position; } return m_listPath[m_nSelPath]; } }
	public int									colLayerMask			{ get { return m_nColLayerMask; } }

	public virtual void Awake()
	{
		// Layer mask for the collision check in Moving: wall objects and characters.
		m_nColLayerMask = SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject] | SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_Character];
	}
	public virtual void OnEnable()
	{
		ResetPath();
	}

	public bool SetDestination(Vector3 target)
	{
		ResetPath();
		m_vTargetPos = target;
        return _CalculatePath(objSrc.tmCache.position, target);
    }
	/// <summary>
	/// Chains legs: each waypoint is planned from the previous one and its corners are appended.
	/// m_vTargetPos ends at the last waypoint, which is where a collision replan aims.
	/// </summary>
	public void SetDestination(Vector3[] path)
	{
		ResetPath();
		m_vTargetPos = objSrc.tmCache.position;
		for(int i=0; i<path.Length; ++i)
		{
			_CalculatePath(m_vTargetPos, path[i]);
			m_vTargetPos = path[i];
		}
    }

	public bool _CalculatePath(Vector3 pos, Vector3 target)
	{
        UnityEngine.AI.NavMeshHit hit;
        // The sample radius equals the start-to-target distance, so a farther target may be
        // snapped to a NavMesh point farther from it.
        if (UnityEngine.AI.NavMesh.SamplePosition(target, out hit, (target - pos).magnitude, UnityEngine.AI.NavMesh.AllAreas))
        {
            if(UnityEngine.AI.NavMesh.CalculatePath(pos, hit.position, UnityEngine.AI.NavMesh.AllAreas, path))
            {
                if (path.status != UnityEngine.AI.NavMeshPathStatus.PathInvalid)
                {
                    Vector3 vTarget;
                    for (int i = 0, max = path.corners.Length; i < max; ++i)
                    {
                        vTarget = path.corners[i];
                        // Corners closer than about 0.003 units in XZ to the start are dropped,
                        // which removes the first corner at the start itself.
                        if (0.00001f <= GMath.GetDistanceXZ(pos, vTarget).sqrMagnitude)
                        {
                            m_listPath.Add(vTarget);
                        }
                    }
                }
            }
        }
		// Corners are appended, not replaced, so the result covers the whole list, earlier legs
		// included.
		return 0 < m_listPath.Count ? true : false;
    }
	public void ResetPath() 
	{
        // Does nothing before objSrc is set, so OnEnable on a fresh component clears nothing.
        if (null == objSrc) return; 
        path.ClearCorners();
        m_listPath.Clear();
        m_nSelPath = 0;
        m_listColPos.Clear();
    }

	public bool Moving(float movementSpeed, float rotationSpeed, float deltaTime)
	{
		if(true == objSrc.enableMoving)
		{
			// Distance budget for this frame, spent across corners. Example: speed 5 and deltaTime
			// 0.02 give 0.1; a corner 0.04 away is reached and 0.06 remains for the next one.
			float fDist = movementSpeed * deltaTime;
			while(0 < m_listPath.Count && m_listPath.Count-1 >= m_nSelPath && 0.00001f <= fDist)
			{
				Vector3 vPos = objSrc.tmCache.position;
				Quaternion quatRot = objSrc.tmCache.rotation;
				Vector3 vTarget = m_listPath[m_nSelPath];
				Vector3 vDist = GMath.GetDistanceXZ(vTarget, vPos);
				Vector3 vDir = vDist.normalized;
                float fDistParam = vDist.magnitude;
                float fDistance = Mathf.Min(fDist, fDistParam);

                bool bCollision_Inv;
                if(SAObject.E_COLLISION.None == objSrc.IsCollsion(vPos, vDir, quatRot, fDistance, m_nColLayerMask))
				{					
					objSrc.tmCache.position = vPos + vDir * fDistance;

                    if (fDistParam <= fDistance)
                    {
                        ++m_nSelPath;
                        // Passing the last corner clears the path, which ends the loop and makes
                        // Moving return false.
                        if (m_listPath.Count <= m_nSelPath) ResetPath();
                        fDistance = fDistParam;
                    }
				}
				else
				{
					objSrc.tmCache.position = SAObjectSync.Moving(vPos, vTarget, objSrc.tmCache.rotation, movementSpeed, deltaTime, true, out bCollision_Inv, m_nColLayerMask, objSrc.gameObject.layer, objSrc.colliderCast, true);
					// Replans only if the slide moved the object at least about 0.03 units from a
					// spot not yet recorded; otherwise the path is dropped.
					if(false == _IsColPosContains(vPos) && 0.001f <= (objSrc.tmCache.position-vPos).sqrMagnitude)
					{
						m_listColPos.Add(vPos);
						fDistance = (objSrc.tmCache.position-vPos).magnitude;
						m_listPath.Clear();
						m_nSelPath = 0;
						_CalculatePath(objSrc.tmCache.position, m_vTargetPos);
					}
                    else
                    {
                        ResetPath();
                    }
				}
				objSrc.tmCache.rotation = GPhotonObject.UpdateRotation(quatRot, vDir, rotationSpeed);
				// A step too small to count ends the loop, so a blocked object cannot loop here
				// without moving.
				if(0.00001f > fDistance) break;
				fDist -= fDistance;
			}
		}
		if(0 == m_listPath.Count) return false;
		return true;
    }

    bool _IsColPosContains(Vector3 pos)
    {
        for(int i=0, max=m_listColPos.Count; i<max; ++i)
        {
            if(0.0001f > (m_listColPos[i] - pos).sqrMagnitude)
            {
                return true;
            }
        }
        return false;
    }
}
