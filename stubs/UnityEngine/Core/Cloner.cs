// Stand-in for the Unity engine (Instantiate's copy): deep-clones a GameObject hierarchy with its components, copying fields by reflection and remapping references inside the hierarchy to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Internal;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component)
				srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(srcGo, map, pairs);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);

			if (pos.HasValue)
			{
				if (parent != null)
					root.transform.SetParent(parent, false);
				root.transform.position = pos.Value;
				root.transform.rotation = rot.Value;
			}
			else
			{
				if (srcGo.transform.parent != null)
				{
					root.transform.localPosition = srcGo.transform.position;
					root.transform.localRotation = srcGo.transform.rotation;
				}
				if (parent != null)
					root.transform.SetParent(parent, worldStays);
			}
			root.m_sceneHandle = SceneManagement.SceneManager.ActiveHandle;
			foreach (GameObject g in PlayerLoop.Subtree(root))
			{
				g.m_isAsset = false;
				PlayerLoop.RegisterObject(g);
				foreach (Component c in g.m_components)
					PlayerLoop.RegisterComponent(c);
			}
			root.transform.hasChanged = true;
			if (root.activeInHierarchy)
				PlayerLoop.HierarchyActiveChanged(root, true);
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CloneObject(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, true);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.m_activeSelf = src.m_activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			dst.isStatic = src.isStatic;
			Transform st = src.transform, dt = dst.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component n;
				try
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
				}
				catch (Exception)
				{
					n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				}
				n.m_gameObject = dst;
				dst.m_components.Add(n);
				if (c is Behaviour)
					((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.m_children)
			{
				if (child.m_gameObject.m_destroyed)
					continue;
				GameObject cc = CloneObject(child.m_gameObject, map, pairs);
				cc.transform.m_parent = dt;
				dt.m_children.Add(cc.transform);
			}
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool script = src is MonoBehaviour;
			Type stop = script ? typeof(MonoBehaviour) : (src is Behaviour ? typeof(Behaviour) : typeof(Component));
			for (Type t = src.GetType(); t != null && t != stop && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || (script && f.IsInitOnly))
						continue;
					if (script && !IsSerializedField(f))
						continue;
					f.SetValue(dst, Remap(f.GetValue(src), map, script, 0));
				}
			}
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType)
				return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface)
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
		}

		static object Remap(object v, Dictionary<object, object> map, bool deep, int depth)
		{
			if (v == null)
				return null;
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate)
				return v;
			if (depth > 8)
				return v;
			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1)
					return arr.Clone();
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(Remap(arr.GetValue(i), map, deep, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v)
					list.Add(Remap(o, map, deep, depth + 1));
				return list;
			}
			if (!t.IsValueType && deep && IsSerializableType(t))
			{
				if (map.TryGetValue(v, out mapped))
					return mapped;
				object copy = s_memberwiseClone.Invoke(v, null);
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsInitOnly && !f.IsLiteral)
							f.SetValue(copy, Remap(f.GetValue(v), map, deep, depth + 1));
					}
				}
				return copy;
			}
			return v;
		}
	}
}
