// Stand-in for the Unity engine (UnityEngine physics): colliders and rigidbodies keep what is set on them; Physics.Raycast tests the ray against the live colliders' world bounds (a slab test against the axis-aligned box, no exact shapes), and SphereCast, CapsuleCast and BoxCast the shape's box swept the same way (each collider's bounds grown by it); the other queries find no hits.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum ForceMode2D { Force, Impulse }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's layers that the game names.
		static readonly string[] s_names = BuildNames();
		static string[] BuildNames()
		{
			var n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			string[] user = { "BG", "Box", "BoxOpen", "Character", "Forest", "Monster", "Object", "Player", "Result", "Room", "UI_Top", "Wall" };
			for (int i = 0; i < user.Length; i++) n[8 + i] = user[i];
			return n;
		}
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask m) => m.m_mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_mask = i };
		public static int NameToLayer(string layerName) { for (int i = 0; i < 32; i++) if (s_names[i] != null && s_names[i] == layerName) return i; return -1; }
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? (s_names[layer] ?? "") : "";
		public static int GetMask(params string[] layerNames) { int m = 0; if (layerNames != null) foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public class Collider : Component
	{
		// every collider made, for the casts (a destroyed one leaves the list at the next cast)
		internal static readonly List<Collider> s_all = new List<Collider>();
		public Collider() { s_all.Add(this); }
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public PhysicMaterial material { get; set; }
		/// <summary>
		/// Both names share one material here; in Unity, reading material gives the collider its
		/// own copy of the shared one.
		/// </summary>
		public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
		public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;
		// World bounds from the shape's local box and the transform.
		protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds;
				Transform t = transform;
				Vector3 c = l.center, e = l.extents;
				Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++) b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
		public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
		public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
			// The normal is the reverse of the ray's direction, not the surface normal at the hit
			// point that Unity reports.
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = -ray.direction, distance = d, collider = this };
			return true;
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		protected override Bounds LocalBounds => new Bounds(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		protected override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		protected override Bounds LocalBounds
		{
			get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return new Bounds(center, s); }
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		protected override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds();
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// The transform moves at once here; Unity applies MovePosition and MoveRotation during the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }
		// Forces change the velocity at once (nothing integrates them over time).
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * Time.fixedDeltaTime / Math.Max(mass, 1E-07f); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / Math.Max(mass, 1E-07f); break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// Torque and explosion forces are ignored here, so angularVelocity and velocity stay as
		/// they are; Unity changes them.
		/// </summary>
		public void AddTorque(Vector3 torque) { }
		public void AddExplosionForce(float force, Vector3 position, float radius) { }
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		/// <summary>
		/// A body counts as sleeping whenever its velocity is zero, whatever its angularVelocity
		/// and whether or not Sleep was called.
		/// </summary>
		public bool IsSleeping() => velocity == Vector3.zero;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public Vector2 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode) { if (!isKinematic) velocity += mode == ForceMode2D.Impulse ? force / Math.Max(mass, 1E-07f) : force * Time.fixedDeltaTime / Math.Max(mass, 1E-07f); }
		/// <summary>
		/// Torque is ignored here and angularVelocity is left unchanged.
		/// </summary>
		public void AddTorque(float torque) { }
		public void Sleep() { velocity = Vector2.zero; }
		public void WakeUp() { }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => collider != null ? collider.transform : null;
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Vector3 relativeVelocity { get; internal set; }
	}

	// Raycast and the shape casts: the live colliders' world bounds (AABB slab test), nearest first; the other queries answer no hit.
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;
		static bool Miss(out RaycastHit hit) { hit = new RaycastHit(); return false; }
		// The nearest enabled collider of an active object on a layer of the mask whose bounds the ray enters
		// within maxDistance; as in Unity, a collider the ray starts inside is not hit.
		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q) => Cast(origin, Vector3.zero, direction, out hit, maxDistance, layerMask, q);
		// A shape (its box of half-size `extents` round origin) swept along direction: each collider's bounds grown by
		// the shape's half-size, hit by the ray from the shape's centre; a collider the shape starts in is not hit.
		static bool Cast(Vector3 origin, Vector3 extents, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			hit = new RaycastHit();
			if (direction.sqrMagnitude < 1E-12f) return false;
			Vector3 dir = direction.normalized;
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			bool found = false;
			Collider.s_all.RemoveAll(c => c.m_destroyed);
			foreach (Collider c in Collider.s_all)
			{
				if (!c.enabled || null == c.gameObject || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
				Bounds b = c.bounds;
				if (b.extents == Vector3.zero) continue;
				Bounds grown = new Bounds(b.center, (b.extents + extents) * 2f);
				if (!Slab(grown, origin, dir, out float d, out Vector3 n) || d > maxDistance || (found && d >= hit.distance)) continue;
				hit = new RaycastHit { point = b.ClosestPoint(origin + dir * d), normal = n, distance = d, collider = c };
				found = true;
			}
			return found;
		}
		// the half-size of the world box round a box of half-size h turned by q
		static Vector3 Turned(Quaternion q, Vector3 h)
		{
			Vector3 x = q * new Vector3(h.x, 0f, 0f), y = q * new Vector3(0f, h.y, 0f), z = q * new Vector3(0f, 0f, h.z);
			return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
		}
		static bool Slab(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f; int axis = -1;
			Vector3 lo = b.min, hi = b.max;
			dist = 0f; normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i], s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
			}
			if (axis < 0 || tmin < 0f || tmax < tmin) return false;
			dist = tmin; normal[axis] = sign;
			return true;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction) => Cast(origin, direction, out _, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Cast(origin, direction, out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, out _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Cast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) => Cast(origin, direction, out hitInfo, maxDistance, layerMask, q);
		public static bool Raycast(Ray ray) => Cast(ray.origin, ray.direction, out _, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, float maxDistance) => Cast(ray.origin, ray.direction, out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
		public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) => 0;
		public static bool Linecast(Vector3 start, Vector3 end) => false;
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => false;
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) => Miss(out hitInfo);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, Vector3.one * radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, Vector3.one * radius, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray.origin, Vector3.one * radius, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) => new RaycastHit[0];
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => CapsuleCast(point1, point2, radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast((point1 + point2) * 0.5f, Vector3.Max(point1 - point2, point2 - point1) * 0.5f + Vector3.one * radius, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask) => Cast(center, Turned(orientation, halfExtents), direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask) => new RaycastHit[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => new Collider[0];
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) => new Collider[0];
		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask) => new Collider[0];
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) => false;
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
	}
}
