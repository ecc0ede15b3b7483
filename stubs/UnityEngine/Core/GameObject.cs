// Stand-in for the Unity engine (GameObject, Component, Behaviour): objects with components, active state, tag and layer; messages run through the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal int m_sceneHandle;
		string m_tag = "Untagged";
		Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components != null)
			{
				foreach (Type t in components)
					AddComponent(t);
			}
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_sceneHandle = SceneManagement.SceneManager.ActiveHandle;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset)
				PlayerLoop.RegisterObject(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_isAsset || m_destroyed)
					return false;
				Transform t = m_transform;
				while (t != null)
				{
					if (!t.m_gameObject.m_activeSelf)
						return false;
					t = t.m_parent;
				}
				return true;
			}
		}

		[Obsolete]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
				PlayerLoop.HierarchyActiveChanged(this, now);
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted as a tag here, and null or empty is stored as Untagged, while
			// Unity accepts only tags defined in the project and reports an error for other tags.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		/// <summary>
		/// This is a plain string comparison here, while Unity reports an error when the tag is not
		/// defined in the project.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		/// <summary>
		/// Any int is stored as the layer in this stub, while Unity accepts only layers from 0 to
		/// 31 and reports an error for other values.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public SceneManagement.Scene scene
		{
			get { return SceneManagement.SceneManager.SceneFromHandle(transform.root.gameObject.m_sceneHandle); }
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type");
				return null;
			}
			if (componentType == typeof(Transform))
				return m_transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)a;
				foreach (Type rt in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (rt != null && GetComponent(rt) == null)
						AddComponent(rt);
				}
			}
			PlayerLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c.GetType().Name == type)
					return c;
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
					results.Add((T)(object)c);
			}
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !m_isAsset)
				return null;
			if (includeInactive || m_activeSelf)
			{
				Component c = GetComponent(type);
				if (c != null)
					return c;
			}
			else
				return null;
			foreach (Transform child in m_transform.m_children)
			{
				Component c = child.m_gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			if (includeInactive || m_isAsset || activeInHierarchy)
				CollectInChildren(this, includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			if (includeInactive || m_isAsset || activeInHierarchy)
				CollectInChildren(this, includeInactive, list, type);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results, Type type = null)
		{
			if (!includeInactive && !go.m_activeSelf)
				return;
			foreach (Component c in go.m_components)
			{
				if (c.m_destroyed)
					continue;
				if (type != null ? type.IsInstanceOfType(c) : c is T)
					results.Add((T)(object)c);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				CollectInChildren(child.m_gameObject, includeInactive, results, type);
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			Component c = GetComponentInParent(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			Transform t = m_transform;
			while (t != null)
			{
				if (includeInactive || t.m_gameObject.activeInHierarchy || m_isAsset)
				{
					Component c = t.m_gameObject.GetComponent(type);
					if (c != null)
						return c;
				}
				t = t.m_parent;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Transform t = m_transform;
			while (t != null)
			{
				if (includeInactive || t.m_gameObject.activeInHierarchy)
				{
					foreach (Component c in t.m_gameObject.m_components)
					{
						if (!c.m_destroyed && c is T)
							list.Add((T)(object)c);
					}
				}
				t = t.m_parent;
			}
			return list.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			Transform t = m_transform;
			while (t != null)
			{
				received |= Messages.SendToObject(t.m_gameObject, methodName, value);
				t = t.m_parent;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = Messages.SendToObject(go, methodName, parameter);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				received |= Broadcast(child.m_gameObject, methodName, parameter);
			return received;
		}

		// ---- static finds ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != first)
					continue;
				if (name.StartsWith("/") && go.transform.parent != null)
					continue;
				if (slash < 0)
					return go;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (go.activeInHierarchy && go.CompareTag(tag))
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, while Unity throws in that
		/// case.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (go.activeInHierarchy && go.CompareTag(tag))
					list.Add(go);
			}
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject == null ? null : m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set
			{
				if (m_gameObject == null)
					base.name = value;
				else
					m_gameObject.name = value;
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_gameObject.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_gameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_live;		// OnEnable called and no OnDisable since

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
