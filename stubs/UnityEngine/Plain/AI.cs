// Stand-in for the Unity engine (UnityEngine.AI navigation): the walkable area is the top of the scene's floor colliders (layers "BG" and "Room"), an agent's radius in from their edges as a baked mesh keeps it (a scene without floor colliders is walkable everywhere); paths are straight lines and an agent walks them at its speed as frames pass.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
	public enum NavMeshObstacleShape { Capsule, Box }
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }
	public enum OffMeshLinkType { LinkTypeManual, LinkTypeDropDown, LinkTypeJumpAcross }

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public struct OffMeshLinkData
	{
		public bool valid { get; internal set; }
		public bool activated { get; internal set; }
		public OffMeshLinkType linkType { get; internal set; }
		public Vector3 startPos { get; internal set; }
		public Vector3 endPos { get; internal set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_corners = new Vector3[0];
		public Vector3[] corners => (Vector3[])m_corners.Clone();
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		public int GetCornersNonAlloc(Vector3[] results) { int n = Math.Min(results.Length, m_corners.Length); Array.Copy(m_corners, results, n); return n; }
		public void ClearCorners() { m_corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		const float AGENT_RADIUS = 0.5f;
		// The walkable point nearest to sourcePosition within maxDistance.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			int floorMask = LayerMask.GetMask("BG", "Room");
			bool anyFloor = false;
			Vector3 best = sourcePosition;
			float bestDistance = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (floorMask & (1 << c.gameObject.layer)) == 0) continue;
				anyFloor = true;
				Bounds b = c.bounds;
				Vector3 p = new Vector3(Mathf.Clamp(sourcePosition.x, Math.Min(b.center.x, b.min.x + AGENT_RADIUS), Math.Max(b.center.x, b.max.x - AGENT_RADIUS)), b.max.y,
					Mathf.Clamp(sourcePosition.z, Math.Min(b.center.z, b.min.z + AGENT_RADIUS), Math.Max(b.center.z, b.max.z - AGENT_RADIUS)));
				float d = (p - sourcePosition).magnitude;
				if (d < bestDistance) { bestDistance = d; best = p; }
			}
			if (!anyFloor) { best = sourcePosition; bestDistance = 0f; }
			if (bestDistance > maxDistance)
			{
				hit = new NavMeshHit { position = sourcePosition, normal = Vector3.zero, distance = float.PositiveInfinity, mask = 0, hit = false };
				return false;
			}
			hit = new NavMeshHit { position = best, normal = Vector3.up, distance = bestDistance, mask = 1, hit = true };
			return true;
		}
		/// <summary>
		/// This always returns true with a complete two-corner straight line from source to target,
		/// whatever the area mask, floors or obstacles. Unity's CalculatePath gives a partial or
		/// invalid path, and false, when no route exists.
		/// </summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			if (path == null) return false;
			path.m_corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
		/// <summary>
		/// This never reports a hit and always returns false, so every straight move reads as
		/// clear. Unity's Raycast stops at the first navmesh edge and returns true there.
		/// </summary>
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = (targetPosition - sourcePosition).magnitude, mask = 1, hit = false };
			return false;
		}
		public static int GetAreaFromName(string areaName) => areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1;
	}

	public class NavMeshObstacle : Behaviour
	{
		public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 1f;
		public bool carving { get; set; }
		public bool carveOnlyStationary { get; set; } = true;
		public Vector3 velocity { get; set; }
	}

	// Walks the straight path to its destination at speed; the walk is stepped when the agent is next read in a later frame.
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;
		bool m_hasPath, m_stopped;
		Vector3 m_velocity;
		int m_frame = -1;
		float m_time;
		NavMeshPath m_path = new NavMeshPath();

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float baseOffset { get; set; }
		public bool autoBraking { get; set; } = true;
		public bool autoRepath { get; set; } = true;
		public bool autoTraverseOffMeshLink { get; set; } = true;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public int areaMask { get; set; } = NavMesh.AllAreas;
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		/// <summary>
		/// These are fixed values: the agent always counts as on the navmesh and never on a link,
		/// and a path is never pending. In Unity these read false while the agent is off the mesh,
		/// and pathPending stays true until a requested path is ready.
		/// </summary>
		public bool isOnNavMesh => true;
		public bool isOnOffMeshLink => false;
		public OffMeshLinkData currentOffMeshLinkData => new OffMeshLinkData();
		public OffMeshLinkData nextOffMeshLinkData => new OffMeshLinkData();
		public bool pathPending => false;
		public bool isPathStale => false;
		public NavMeshPathStatus pathStatus => m_path.status;
		public bool hasPath { get { Step(); return m_hasPath; } }
		public Vector3 velocity { get { Step(); return m_velocity; } set { m_velocity = value; } }
		public Vector3 desiredVelocity { get { Step(); return m_velocity; } }
		public Vector3 destination { get { Step(); return m_hasPath ? m_destination : transform.position; } set { SetDestination(value); } }
		public Vector3 nextPosition { get { Step(); return transform.position; } set { transform.position = value; } }
		public Vector3 steeringTarget { get { Step(); return m_hasPath ? m_destination : transform.position; } }
		public float remainingDistance { get { Step(); return m_hasPath ? Dist(transform.position, m_destination) : 0f; } }
		public NavMeshPath path { get { Step(); return m_path; } set { SetPath(value); } }
		public bool isStopped { get { return m_stopped; } set { Step(); m_stopped = value; if (value) m_velocity = Vector3.zero; } }
		static float Dist(Vector3 a, Vector3 b) { a.y = 0f; b.y = 0f; return (b - a).magnitude; }

		public bool SetDestination(Vector3 target)
		{
			Step();
			m_destination = target;
			NavMesh.CalculatePath(transform.position, target, areaMask, m_path);
			m_hasPath = true;
			return true;
		}
		public bool SetPath(NavMeshPath p)
		{
			if (p == null || p.m_corners.Length == 0) return false;
			Step();
			m_path = new NavMeshPath { m_corners = (Vector3[])p.m_corners.Clone(), status = p.status };
			m_destination = p.m_corners[p.m_corners.Length - 1];
			m_hasPath = true;
			return true;
		}
		public bool CalculatePath(Vector3 target, NavMeshPath p) => NavMesh.CalculatePath(transform.position, target, areaMask, p);
		public void ResetPath() { Step(); m_hasPath = false; m_velocity = Vector3.zero; m_path.ClearCorners(); }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_hasPath = false; m_velocity = Vector3.zero; m_frame = Time.frameCount; m_time = Time.time; return true; }
		public void Move(Vector3 offset) { transform.position = transform.position + offset; }
		public void CompleteOffMeshLink() { }
		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(transform.position, targetPosition, out hit, areaMask);
		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit) => NavMesh.SamplePosition(transform.position, out hit, maxDistance, areaMask);
		public bool FindClosestEdge(out NavMeshHit hit) { hit = new NavMeshHit { position = transform.position, hit = false }; return false; }

		void Step()
		{
			int f = Time.frameCount; float now = Time.time;
			if (m_frame < 0) { m_frame = f; m_time = now; return; }
			if (f == m_frame) return;
			float dt = now - m_time;
			m_frame = f; m_time = now;
			if (!m_hasPath || m_stopped || !enabled || gameObject == null || !gameObject.activeInHierarchy || dt <= 0f) { if (!m_hasPath) m_velocity = Vector3.zero; return; }
			Vector3 pos = transform.position, to = m_destination - pos;
			to.y = 0f;
			float d = to.magnitude, reach = Math.Max(stoppingDistance, 0.0001f);
			if (d <= reach) { m_hasPath = false; m_velocity = Vector3.zero; return; }
			float step = Math.Min(speed * dt, d);
			Vector3 dir = to / d;
			if (updatePosition) transform.position = pos + dir * step;
			if (updateRotation && dir != Vector3.zero) transform.rotation = Quaternion.LookRotation(dir);
			// Velocity jumps straight to full speed and drops to zero on arrival, because
			// acceleration and autoBraking are never read. In Unity the agent speeds up and slows
			// down by them.
			m_velocity = dir * speed;
			if (d - step <= reach) { m_hasPath = false; }
		}
	}
}
