// Stand-in for the Unity engine (the player loop): the frame loop the host calls; runs Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy by reflection, coroutines, Invoke timers and end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Internal
{
	public static class PlayerLoop
	{
		enum Phase { Outside, Fixed, Normal, EndOfFrame }

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static readonly object s_waitEndOfFrame = new object();
		static readonly object s_waitFixed = new object();
		static Phase s_phase = Phase.Outside;
		static float s_fixedAccumulator;

		/// <summary>Thread id of the thread that runs the frames (set by the first Step).</summary>
		public static int mainThreadId { get; private set; }

		/// <summary>Set by Application.Quit: the host should stop running frames.</summary>
		public static bool quitRequested { get; internal set; }

		/// <summary>Called at the start of every frame (before FixedUpdate/Start/Update), for stand-ins that need a per-frame hook.</summary>
		public static event Action onFrameStart;

		/// <summary>Called after LateUpdate of every frame.</summary>
		public static event Action onFrameEnd;

		/// <summary>Queues an action to run on the frame loop's thread at the start of the next frame (safe from any thread).</summary>
		public static void Post(Action action)
		{
			if (action != null)
				s_posted.Enqueue(action);
		}

		/// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
		public static void Step(float deltaTime)
		{
			mainThreadId = Environment.CurrentManagedThreadId;
			Time.Advance(deltaTime);
			RunPosted();
			SceneManager.ProcessPending();
			Fire(onFrameStart);

			// fixed updates
			s_fixedAccumulator += Time.deltaTime;
			int fixedSteps = 0;
			float fdt = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
			// At most eight fixed steps run per frame, and any time still owed is dropped, unlike
			// Unity, which limits the catch-up by Time.maximumDeltaTime. For example, with
			// fixedDeltaTime 0.02 a 0.5 s frame owes 25 steps, runs 8 and discards the remaining
			// 0.34 s.
			while (s_fixedAccumulator >= fdt && fixedSteps < 8)
			{
				s_fixedAccumulator -= fdt;
				fixedSteps++;
				s_phase = Phase.Fixed;
				Time.s_inFixed = true;
				try
				{
					CallAll("FixedUpdate");
					StepCoroutines(Phase.Fixed);
				}
				finally
				{
					Time.s_inFixed = false;
				}
			}
			if (fixedSteps == 8)
				s_fixedAccumulator = 0f;

			s_phase = Phase.Normal;
			// Start runs only after the fixed steps, and CallAll requires m_started, so a
			// behaviour still waiting for Start misses that frame's FixedUpdate calls, unlike
			// Unity, which calls Start before the first FixedUpdate.
			RunStarts();
			CallAll("Update");
			RunInvokes();
			StepCoroutines(Phase.Normal);
			CallAll("LateUpdate");
			Fire(onFrameEnd);
			s_phase = Phase.EndOfFrame;
			StepCoroutines(Phase.EndOfFrame);
			ProcessDestroyQueue();
			s_phase = Phase.Outside;
		}

		/// <summary>Runs frames of deltaTime each until the predicate holds or maxFrames have run; returns whether it held.</summary>
		public static bool RunUntil(Func<bool> predicate, int maxFrames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (predicate())
					return true;
				Step(deltaTime);
			}
			return predicate();
		}

		/// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
		public static void SendApplicationPause(bool paused)
		{
			CallAllWithArg("OnApplicationPause", paused);
		}

		/// <summary>Sends OnApplicationFocus(focus) to every live MonoBehaviour.</summary>
		public static void SendApplicationFocus(bool focus)
		{
			CallAllWithArg("OnApplicationFocus", focus);
		}

		/// <summary>Sends OnApplicationQuit to every MonoBehaviour and destroys every object (the end of the player).</summary>
		public static void Shutdown()
		{
			Application.s_isQuitting = true;
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_awoken)
					Messages.Call(b, "OnApplicationQuit");
			}
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.transform.parent == null)
					DestroyGameObject(go);
			}
			PlayerPrefs.Save();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingStart.Clear();
		}

		/// <summary>Forgets every object and timer and resets Time (for tests that start a fresh player).</summary>
		public static void Reset()
		{
			Shutdown();
			// objects made while the old ones were torn down (a singleton asked for from OnDestroy) are gone too
			foreach (GameObject go in s_objects.ToArray())
			{
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
				go.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			quitRequested = false;
			Application.s_isQuitting = false;
			Time.ResetClock();
			Input.ResetInputAxes();	// a key pressed before is not seen again when the frame count comes round to its frame
			SceneManager.ResetState();
		}

		static readonly HashSet<RuntimeInitializeLoadType> s_initDone = new HashSet<RuntimeInitializeLoadType>();

		/// <summary>Runs the static [RuntimeInitializeOnLoadMethod] methods of that load type in the loaded assemblies, once (the scene manager calls it around the first scene load).</summary>
		public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType)
		{
			if (!s_initDone.Add(loadType))
				return;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic)
					continue;
				string n = a.GetName().Name;
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("xunit"))
					continue;
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null)
						continue;
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						RuntimeInitializeOnLoadMethodAttribute at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (at == null || at.loadType != loadType || m.GetParameters().Length != 0 || m.ContainsGenericParameters)
							continue;
						try
						{
							m.Invoke(null, null);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException ?? e);
						}
					}
				}
			}
		}

		static void Fire(Action a)
		{
			if (a == null)
				return;
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static void RunPosted()
		{
			int n = s_posted.Count;
			Action a;
			while (n-- > 0 && s_posted.TryDequeue(out a))
				Fire(a);
		}

		// ---------------- registry ----------------
		internal static void RegisterObject(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !s_behaviours.Contains(mb))
				s_behaviours.Add(mb);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed)
					yield return go;
			}
		}

		internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
		{
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy))
					continue;
				if (wantGo)
					yield return go;
				foreach (Component c in go.m_components.ToArray())
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						yield return c;
				}
			}
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				foreach (GameObject g in Subtree(child.m_gameObject))
					yield return g;
			}
		}

		// ---------------- lifecycle ----------------
		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_gameObject;
			if (go.m_isAsset)
				return;
			RegisterComponent(c);
			Behaviour b = c as Behaviour;
			if (b != null && go.activeInHierarchy)
				Activate(b);
		}

		static void Activate(Behaviour b)
		{
			if (b.m_destroyed)
				return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				if (mb != null)
					Messages.Call(mb, "Awake");
			}
			if (b.m_destroyed || !b.m_enabled || b.m_live || !b.m_gameObject.activeInHierarchy)
				return;
			b.m_live = true;
			if (mb != null)
			{
				Messages.Call(mb, "OnEnable");
				if (!mb.m_started && !mb.m_startPending)
				{
					mb.m_startPending = true;
					s_pendingStart.Add(mb);
				}
			}
		}

		static void Deactivate(Behaviour b)
		{
			if (!b.m_live)
				return;
			b.m_live = false;
			if (b is Animator)
				((Animator)b).Rebind();	// as Unity's, a deactivated animator starts again from its default state
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null)
				Messages.Call(mb, "OnDisable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (go.m_isAsset || go.m_destroyed)
				return;
			foreach (GameObject g in new List<GameObject>(Subtree(go)))
			{
				if (g.m_destroyed)
					continue;
				if (active)
				{
					if (!g.activeInHierarchy)
						continue;
					foreach (Component c in g.m_components.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (b != null)
							Activate(b);
					}
				}
				else
				{
					foreach (Component c in g.m_components.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (b == null)
							continue;
						Deactivate(b);
						if (b is MonoBehaviour)
							StopCoroutines((MonoBehaviour)b, co => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			GameObject go = b.m_gameObject;
			if (go == null || go.m_isAsset || b.m_destroyed || !go.activeInHierarchy)
				return;
			if (b.m_enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		static void RunStarts()
		{
			if (s_pendingStart.Count == 0)
				return;
			MonoBehaviour[] list = s_pendingStart.ToArray();
			s_pendingStart.Clear();
			foreach (MonoBehaviour mb in list)
			{
				mb.m_startPending = false;
				if (mb.m_destroyed || mb.m_started)
					continue;
				if (!mb.m_live)
					continue;
				mb.m_started = true;
				Messages.Call(mb, "Start");
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_live && b.m_started && !b.m_destroyed)
					Messages.Call(b, message);
			}
		}

		static void CallAllWithArg(string message, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_live && !b.m_destroyed)
					Messages.Call(b, message, arg);
			}
		}

		// ---------------- destruction ----------------
		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		static void ProcessDestroyQueue()
		{
			if (s_destroyQueue.Count == 0)
				return;
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_destroyQueue.Count; i++)
			{
				if (s_destroyQueue[i].Value <= Time.time)
				{
					due.Add(s_destroyQueue[i].Key);
					s_destroyQueue.RemoveAt(i);
					i--;
				}
			}
			foreach (Object o in due)
				DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				DestroyComponent(c);
				if (c.m_gameObject != null)
					c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			MonoBehaviour mb = c as MonoBehaviour;
			if (b != null)
				Deactivate(b);
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				if (mb.m_awoken)
					Messages.Call(mb, "OnDestroy");
				CancelInvoke(mb, null);
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed)
				return;
			List<GameObject> tree = new List<GameObject>(Subtree(go));
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b != null)
						Deactivate(b);
				}
			}
			foreach (GameObject g in tree)
			{
				if (g.m_destroyed)
					continue;
				foreach (Component c in g.m_components.ToArray())
				{
					if (!c.m_destroyed && !(c is Transform))
						DestroyComponent(c);
				}
				g.transform.m_destroyed = true;
				g.m_destroyed = true;
				s_objects.Remove(g);
			}
			Transform t = go.transform;
			if (t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
				t.m_parent = null;
			}
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_root = routine;
			co.m_methodName = methodName;
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			// as Unity does, a coroutine that ran to its end without yielding gives no Coroutine
			return co.m_done ? null : co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			for (int i = 0; i < s_coroutines.Count; i++)
			{
				Coroutine co = s_coroutines[i];
				if (ReferenceEquals(co.m_owner, owner) && match(co))
				{
					co.m_done = true;
					s_coroutines.RemoveAt(i);
					i--;
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_stack.Clear();
			s_coroutines.Remove(co);
			// a coroutine waiting on this one goes on at once, as in Unity
			foreach (Coroutine w in s_coroutines.ToArray())
			{
				if (ReferenceEquals(w.m_wait, co) && !w.m_done)
				{
					w.m_wait = null;
					Advance(w);
				}
			}
		}

		static void Advance(Coroutine co)
		{
			while (true)
			{
				if (co.m_done)
					return;
				if (co.m_stack.Count == 0 || co.m_owner == null || co.m_owner.m_destroyed)
				{
					Finish(co);
					return;
				}
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_owner);
					Finish(co);
					return;
				}
				if (co.m_done)
					return;
				if (!moved)
				{
					co.m_stack.Pop();
					continue;
				}
				object y = top.Current;
				co.m_wait = null;
				co.m_waitUntil = 0f;
				co.m_waitFrame = Time.frameCount + 1;
				if (y == null)
					return;
				if (y is WaitForSeconds)
				{
					co.m_waitUntil = Time.s_time + ((WaitForSeconds)y).m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					co.m_wait = s_waitEndOfFrame;
					co.m_waitFrame = (s_phase == Phase.Fixed || s_phase == Phase.Normal) ? Time.frameCount : Time.frameCount + 1;
					return;
				}
				if (y is WaitForFixedUpdate)
				{
					co.m_wait = s_waitFixed;
					return;
				}
				if (y is Coroutine || y is AsyncOperation)
				{
					co.m_wait = y;
					if (y is Coroutine ? ((Coroutine)y).m_done : ((AsyncOperation)y).isDone)
					{
						co.m_wait = null;
						continue;
					}
					return;
				}
				if (y is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)y);
					continue;
				}
				return;
			}
		}

		static void StepCoroutines(Phase phase)
		{
			if (s_coroutines.Count == 0)
				return;
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					continue;
				if (co.m_owner == null || co.m_owner.m_destroyed)
				{
					Finish(co);
					continue;
				}
				object w = co.m_wait;
				bool ready;
				if (w == s_waitEndOfFrame)
					ready = phase == Phase.EndOfFrame && Time.frameCount >= co.m_waitFrame;
				else if (w == s_waitFixed)
					ready = phase == Phase.Fixed;
				else if (phase != Phase.Normal)
					ready = false;
				else if (w is Coroutine)
					ready = ((Coroutine)w).m_done;
				else if (w is AsyncOperation)
					ready = ((AsyncOperation)w).isDone;
				else
					ready = Time.frameCount >= co.m_waitFrame && Time.s_time >= co.m_waitUntil;
				if (ready)
					Advance(co);
			}
		}

		// ---------------- invoke ----------------
		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float next;
			public float rate;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			if (Messages.Find(owner.GetType(), method, null) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.next = Time.time + Math.Max(0f, time);
			e.rate = rate;
			s_invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_invokes.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			if (s_invokes.Count == 0)
				return;
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e))
					continue;
				if (e.owner == null || e.owner.m_destroyed)
				{
					s_invokes.Remove(e);
					continue;
				}
				if (Time.time < e.next)
					continue;
				if (e.rate > 0f)
				{
					e.next += e.rate;
					if (e.next < Time.time)
						e.next = Time.time;
				}
				else if (e.rate == 0f)
					e.next = Time.time;
				else
					s_invokes.Remove(e);
				Messages.Call(e.owner, e.method);
			}
		}
	}

	/// <summary>Finds and calls MonoBehaviour messages by reflection (public and non-public instance methods, base classes included).</summary>
	public static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		/// <summary>The method a message with this name (and optional argument) would call, or null.</summary>
		public static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo zero = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg))
						return m;
				}
				else if (zero == null)
					zero = m;
			}
			return zero;
		}

		/// <summary>Calls the message on the behaviour; exceptions are logged. Returns whether a receiver was found.</summary>
		public static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name, arg);
			if (m == null)
				return false;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
				IEnumerator e = r as IEnumerator;
				if (e != null && !b.m_destroyed && b.m_gameObject != null && b.m_gameObject.activeInHierarchy)
					PlayerLoop.StartCoroutine(b, e, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, b);
			}
			catch (Exception e)
			{
				Debug.LogException(e, b);
			}
			return true;
		}

		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
					received |= Call(mb, name, arg);
			}
			return received;
		}
	}
}
