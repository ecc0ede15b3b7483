// Stand-in for the Unity engine (ScriptableObject): a data asset; CreateInstance runs its Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Creates instances by reflection, then runs Awake and then OnEnable. For each, only the most
	/// derived parameterless declaration below ScriptableObject runs, and any exception it throws
	/// is logged.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = Type.GetType(className);
			if (t == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType(className);
					if (t != null)
						break;
				}
			}
			return t == null ? null : CreateInstance(t);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			CallMessage(o, "Awake");
			CallMessage(o, "OnEnable");
			return o;
		}

		internal static void CallMessage(object o, string name)
		{
			for (Type t = o.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null)
					continue;
				try
				{
					m.Invoke(o, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				return;
			}
		}
	}
}
