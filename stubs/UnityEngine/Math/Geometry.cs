// Stand-in for the Unity engine (UnityEngine): Rect, Bounds, Ray, Plane, RaycastHit, AnimationCurve/Keyframe (real evaluation) and the seeded Random.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float m_x, m_y, m_w, m_h;
		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public Rect(Vector2 position, Vector2 size) { m_x = position.x; m_y = position.y; m_w = size.x; m_h = size.y; }
		public Rect(Rect r) { this = r; }
		public static Rect zero => new Rect(0f, 0f, 0f, 0f);
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		public void Set(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get { return new Vector2(m_w, m_h); } set { m_w = value.x; m_h = value.y; } }
		public Vector2 center { get { return new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); } set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }
		public float xMin { get { return m_x; } set { float o = xMax; m_x = value; m_w = o - m_x; } }
		public float yMin { get { return m_y; } set { float o = yMax; m_y = value; m_h = o - m_y; } }
		public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
		public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
		public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_center, m_extents;
		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }
		public void SetMinMax(Vector3 min, Vector3 max) { m_extents = (max - min) * 0.5f; m_center = min + m_extents; }
		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
		public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
		public void Expand(float amount) { m_extents += new Vector3(amount, amount, amount) * 0.5f; }
		public void Expand(Vector3 amount) { m_extents += amount * 0.5f; }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
		public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
		public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
		public bool IntersectRay(Ray ray) => IntersectRay(ray, out float _);
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; Vector3 a = min, b = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1E-12f) { if (o < a[i] || o > b[i]) { distance = 0f; return false; } continue; }
				float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
			}
			distance = tmin < 0f ? 0f : tmin;
			return tmax >= Math.Max(tmin, 0f);
		}
		public static bool operator ==(Bounds a, Bounds b) => a.m_center == b.m_center && a.m_extents == b.m_extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
		public override string ToString() => "Center: " + m_center + ", Extents: " + m_extents;
	}

	public struct Ray
	{
		Vector3 m_origin, m_direction;
		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;
		public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
	}

	public struct Plane
	{
		Vector3 m_normal; float m_distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { m_normal = inNormal.normalized; m_distance = -Vector3.Dot(m_normal, inPoint); }
		public Plane(Vector3 inNormal, float d) { m_normal = inNormal.normalized; m_distance = d; }
		public Plane(Vector3 a, Vector3 b, Vector3 c) { m_normal = Vector3.Cross(b - a, c - a).normalized; m_distance = -Vector3.Dot(m_normal, a); }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(m_normal, p) + m_distance;
		public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0f;
		public Vector3 ClosestPointOnPlane(Vector3 p) => p - m_normal * GetDistanceToPoint(p);
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_normal), ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Math.Abs(vdot) < 1E-06f) { enter = 0f; return false; }
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Vector3 barycentricCoordinate { get; set; }
		public int triangleIndex { get; set; }
		public Vector2 textureCoord { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	// Keys sorted by time; Evaluate is the Hermite curve between the keys, clamped outside them.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;
		public AnimationCurve(params Keyframe[] keys) { m_keys = keys ?? new Keyframe[0]; Sort(); }
		public AnimationCurve() { m_keys = new Keyframe[0]; }
		public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Sort(); } }
		public int length => m_keys.Length;
		public Keyframe this[int i] => m_keys[i];
		/// <summary>
		/// Both wrap modes are stored but Evaluate never reads them, unlike Unity, where Loop and
		/// PingPong repeat the curve outside its first and last keys.
		/// </summary>
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		void Sort() { Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); }
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe k) { var l = new System.Collections.Generic.List<Keyframe>(m_keys); foreach (var e in l) if (e.time == k.time) return -1; l.Add(k); m_keys = l.ToArray(); Sort(); return Array.IndexOf(m_keys, k); }
		public void RemoveKey(int i) { var l = new System.Collections.Generic.List<Keyframe>(m_keys); l.RemoveAt(i); m_keys = l.ToArray(); }
		public int MoveKey(int i, Keyframe k) { RemoveKey(i); return AddKey(k); }
		public float Evaluate(float t)
		{
			int n = m_keys.Length;
			if (n == 0) return 0f;
			if (n == 1 || t <= m_keys[0].time) return m_keys[0].value;
			if (t >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && t > m_keys[i + 1].time) i++;
			Keyframe a = m_keys[i], b = m_keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tan = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
	}

	// Unity's xorshift128 generator; the default seed is fixed so runs repeat.
	public static class Random
	{
		public struct State { internal uint s0, s1, s2, s3; }
		/// <summary>
		/// Unity instead seeds its generator with a random value at startup, so its sequences
		/// differ from run to run.
		/// </summary>
		static State s_state = Make(0x2F6B6F5);
		static State Make(int seed) { unchecked { State s; s.s0 = (uint)seed; s.s1 = s.s0 * 1812433253u + 1u; s.s2 = s.s1 * 1812433253u + 1u; s.s3 = s.s2 * 1812433253u + 1u; return s; } }
		public static void InitState(int seed) { s_state = Make(seed); }
		[Obsolete] public static int seed { get { return (int)s_state.s0; } set { InitState(value); } }
		public static State state { get { return s_state; } set { s_state = value; } }
		static uint Next() { unchecked { uint t = s_state.s0 ^ (s_state.s0 << 11); s_state.s0 = s_state.s1; s_state.s1 = s_state.s2; s_state.s2 = s_state.s3; s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8); return s_state.s3; } }
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			uint r = Next();
			return max > min ? min + (int)(r % (uint)(max - min)) : min - (int)(r % (uint)(min - max));
		}
		public static Vector2 insideUnitCircle { get { float a = value * 2f * Mathf.PI, r = (float)Math.Sqrt(value); return new Vector2((float)Math.Cos(a) * r, (float)Math.Sin(a) * r); } }
		public static Vector3 onUnitSphere { get { float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z)); return new Vector3((float)Math.Cos(a) * r, (float)Math.Sin(a) * r, z); } }
		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
		public static Quaternion rotation { get { Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); return q.normalized; } }
		/// <summary>
		/// Returns the same normalized random quaternion as rotation, unlike Unity, where
		/// rotationUniform gives a uniformly distributed rotation.
		/// </summary>
		public static Quaternion rotationUniform => rotation;
		public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
	}
}
