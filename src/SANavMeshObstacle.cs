/*
 * Gives the object a carving NavMesh obstacle sized from its collider, adding the component lazily
 * if none is attached, and turns it on when objSrc is assigned.
 */
using UnityEngine;
public class SANavMeshObstacle : MonoBehaviour
{
	SAObject										m_objSrc				= null;
	UnityEngine.AI.NavMeshObstacle					m_navMeshObstacle		= null;

	public UnityEngine.AI.NavMeshObstacle			navMeshObstacle
	{
		get
		{
			if(null == m_navMeshObstacle)
			{
				// An existing NavMeshObstacle is used as is; only a newly added one is shaped
				// here.
				if(null == (m_navMeshObstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>()))
				{
					// Only the first collider found on this object or its children sizes the
					// obstacle; types other than box, capsule and sphere leave the shape at its
					// defaults.
					Collider collider = gameObject.GetComponentInChildren<Collider>();
					m_navMeshObstacle = gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
					if(null != collider)
					{
						if(typeof(BoxCollider) == collider.GetType())
						{
							m_navMeshObstacle.shape		= UnityEngine.AI.NavMeshObstacleShape.Box;
							m_navMeshObstacle.size		= (collider as BoxCollider).size;
						}
						else if(typeof(CapsuleCollider) == collider.GetType())
						{
							CapsuleCollider capsule		= collider as CapsuleCollider;
							m_navMeshObstacle.shape		= UnityEngine.AI.NavMeshObstacleShape.Capsule;
							m_navMeshObstacle.radius	= capsule.radius;
							m_navMeshObstacle.height	= capsule.height;
						}
						else if(typeof(SphereCollider) == collider.GetType())
						{
							SphereCollider sphere		= collider as SphereCollider;
							// A sphere is mapped to a capsule whose height equals the radius.
							m_navMeshObstacle.shape		= UnityEngine.AI.NavMeshObstacleShape.Capsule;
							m_navMeshObstacle.radius	= sphere.radius;
							m_navMeshObstacle.height	= sphere.radius;
						}
					}
					else
					{
						m_navMeshObstacle.shape			= UnityEngine.AI.NavMeshObstacleShape.Capsule;
						// Reads objSrc, which the objSrc setter stores before reading this
						// property.
						m_navMeshObstacle.radius		= objSrc.size * 0.5f;
					}
					// Carves only while stationary and starts disabled; assigning objSrc enables
					// it.
					m_navMeshObstacle.carving				= true;
					m_navMeshObstacle.carveOnlyStationary	= true;
					m_navMeshObstacle.enabled				= false;
				}
			}
			return m_navMeshObstacle;
		}
	}
	public SAObject									objSrc					
	{
		get { return m_objSrc; }
		set
		{
			m_objSrc = value;
			navMeshObstacle.enabled = true;
		}
	}
}
