// Stand-in for the Unity engine (UnityEngine.Events, EventSystems, UI, SocialPlatforms namespaces): UnityAction delegates and a UnityEvent that calls its listeners; the other namespaces only hold what src names.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public class UnityEvent
	{
		readonly List<UnityAction> m_listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke()
		{
			foreach (UnityAction a in m_listeners.ToArray())
				a();
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in m_listeners.ToArray())
				a(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public bool sendNavigationEvents { get; set; } = true;
		/// <summary>
		/// This always returns false in this stub, while Unity returns true when the pointer is
		/// over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : Behaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today, Week, AllTime }
	public enum UserScope { Global, FriendsOnly }
}
