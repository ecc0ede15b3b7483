// Stand-in for the Unity engine (Transform): a real parent/child hierarchy with local position, rotation and scale, and the world values computed from them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a real parent/child tree with local position, rotation and scale. World values are
	/// derived by walking up the parents. Any local change marks this transform and all its
	/// descendants as changed. Reparenting can keep the world pose by recomputing local values, and
	/// it reports a change of active-in-hierarchy state to the frame loop.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1,
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		public bool hasChanged { get; set; }

		void Changed()
		{
			hasChanged = true;
			foreach (Transform c in m_children)
				c.Changed();
		}

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent))
				return;
			for (Transform t = p; t != null; t = t.m_parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("SetParent: a transform can't be the parent of its own ancestor");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			if (m_parent == null)
			{
				// leaving the root: keep the scene
			}
			else
			{
				m_gameObject.m_sceneHandle = root.m_gameObject.m_sceneHandle;
				m_parent.m_children.Remove(this);
			}
			m_parent = p;
			if (p != null)
				p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Changed();
			bool nowActive = m_gameObject.activeInHierarchy;
			if (wasActive != nowActive)
				PlayerLoop.HierarchyActiveChanged(m_gameObject, nowActive);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
					t = t.m_parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public Transform Find(string n)
		{
			if (n == null)
				return null;
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform found = null;
				foreach (Transform c in cur.m_children)
				{
					if (c.m_gameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
					return null;
				cur = found;
			}
			return cur;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_parent)
			{
				if (ReferenceEquals(t, p))
					return true;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			// A root transform always reports index 0 here, and SetSiblingIndex does nothing on
			// it, whereas Unity orders root objects within their scene.
			return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
				return;
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			if (index < 0)
				index = 0;
			if (index > list.Count)
				index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (Transform c in m_children.ToArray())
				c.SetParent(null, true);
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// ---- local values ----
		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; Changed(); }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = Normalize(value); Changed(); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; Changed(); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_localScale;
				for (Transform t = m_parent; t != null; t = t.m_parent)
					s = Vector3.Scale(s, t.m_localScale);
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
			set { rotation = Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), value); }
		}

		public Vector3 up
		{
			get { return rotation * new Vector3(0f, 1f, 0f); }
			set { rotation = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return Matrix4x4.TRS(position, rotation, lossyScale); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
		{
			position = pos;
			rotation = rot;
		}

		// ---- conversions ----
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			q = Quaternion.Inverse(m_localRotation) * (q - m_localPosition);
			return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return Quaternion.Inverse(rotation) * d;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		public Vector3 TransformVector(Vector3 v)
		{
			return rotation * Vector3.Scale(lossyScale, v);
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 q = Quaternion.Inverse(rotation) * v;
			Vector3 s = lossyScale;
			return new Vector3(Div(q.x, s.x), Div(q.y, s.y), Div(q.z, s.z));
		}

		// ---- moves ----
		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World)
				position = position + translation;
			else
				position = position + TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null)
				position = position + relativeTo.TransformDirection(translation);
			else
				position = position + translation;
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = m_localRotation * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z)
		{
			Rotate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(float x, float y, float z, Space relativeTo)
		{
			Rotate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
				localRotation = m_localRotation * q;
			else
				rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null)
				LookAt(target.position, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			if (target != null)
				LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.x == 0f && d.y == 0f && d.z == 0f)
				return;
			rotation = Quaternion.LookRotation(d, worldUp);
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-12f)
				return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}
}
