using UnityEngine;

/// <summary>
/// Keeps its object standing on the ground below it, height above the hit point, while enabled
/// (the nav mesh agent turns it off while it moves the object itself).
/// </summary>
public class GPosition : MonoBehaviour
{
	/// <summary> Height above the ground. </summary>
	public float height = 0f;
	/// <summary> How far above the object the downward ray starts. </summary>
	public float rayHeight = 10f;
	/// <summary> Layers that count as ground. </summary>
	public int layerMask = Physics.DefaultRaycastLayers;

	private Transform m_tmCache = null;

	public Transform tmCache
	{
		get
		{
			if (null == m_tmCache)
				m_tmCache = transform;
			return m_tmCache;
		}
	}

	/// <summary>
	/// The object's position put on the ground (unchanged where no ground is found).
	/// </summary>
	public Vector3 GetPos()
	{
		return GetPos(tmCache.position, rayHeight, height, Vector3.down, 0f, layerMask);
	}

	void LateUpdate()
	{
		tmCache.position = GetPos();
	}

	/// <summary>
	/// Casts from pos moved rayHeight up, along dir, over distance (0: no limit) against mask;
	/// gives the hit point raised by addHeight, or pos when nothing is hit.
	/// </summary>
	public static Vector3 GetPos(Vector3 pos, float rayHeight, float addHeight, Vector3 dir, float distance, int mask)
	{
		RaycastHit hit;
		Vector3 vOrigin = pos + Vector3.up * rayHeight;
		float fDistance = (0f < distance) ? distance : Mathf.Infinity;

		if (Physics.Raycast(vOrigin, dir, out hit, fDistance, mask))
		{
			return hit.point + Vector3.up * addHeight;
		}
		return pos;
	}
}
