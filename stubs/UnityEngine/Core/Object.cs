// Stand-in for the Unity engine (UnityEngine.Object): base of every engine object; destroyed objects compare equal to null; Instantiate clones, Destroy at end of frame, Find*.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61,
	}

	public class Object
	{
		static int s_nextId;
		int m_instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return IsNullObject(this);
			Object o = other as Object;
			if (ReferenceEquals(o, null))
				return false;
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNullObject(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNullObject(a), bn = IsNullObject(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNullObject(o);
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
			o.m_destroyed = false;
			return o;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNullObject(obj))
				return;
			PlayerLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNullObject(obj))
				return;
			// allowDestroyingAssets is ignored in this stub, so any object is destroyed, unlike
			// Unity, which refuses to destroy an asset unless that flag is true.
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go == null)
				return;
			// A child object here makes its whole root hierarchy survive scene loads with no
			// message, unlike Unity, which logs a warning when the object is not a root.
			go.transform.root.gameObject.m_sceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in PlayerLoop.FindLive(type, false))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in PlayerLoop.FindLive(typeof(T), false))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(PlayerLoop.FindLive(type, false)).ToArray();
		}
	}
}
