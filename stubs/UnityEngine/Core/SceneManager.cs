// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders registered by the host; a load (next frame) destroys the old scene's root objects except DontDestroyOnLoad ones, then runs the builder.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Internal;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes here are named builder callbacks registered by the host, and a handle maps to a name,
	/// a build index and a loaded flag. Loads are queued and run when the frame loop calls
	/// ProcessPending. A queued load waits while its operation disallows activation. A Single load
	/// unloads every loaded scene except the DontDestroyOnLoad one, destroying their root objects.
	/// The new scene is active while its builder creates objects, and sceneLoaded fires after the
	/// scene is marked loaded.
	/// </summary>
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		internal int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		public int handle { get { return m_Handle; } }
		public string name { get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d == null ? null : d.name; } }
		/// <summary>
		/// This stub builds the path from the scene name under a fixed Assets/Scenes folder, while
		/// Unity reports the scene's real asset path.
		/// </summary>
		public string path { get { string n = name; return n == null ? null : "Assets/Scenes/" + n + ".unity"; } }
		public int buildIndex { get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d == null ? -1 : d.buildIndex; } }
		public bool isLoaded { get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d != null && d.loaded; } }
		public bool isDirty { get { return false; } }
		public int rootCount { get { return GetRootGameObjects().Length; } }

		public bool IsValid()
		{
			return SceneManager.Data(m_Handle) != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (go.transform.parent == null && go.m_sceneHandle == m_Handle)
					list.Add(go);
			}
			return list.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
		public override string ToString() { return name; }
	}

	public static class SceneManager
	{
		internal class SceneData
		{
			public string name;
			public int buildIndex;
			public bool loaded;
		}

		class Pending
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
		}

		internal const int DontDestroyOnLoadHandle = -1;
		const int FirstHandle = 1;

		static readonly List<string> s_names = new List<string>();
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly Dictionary<int, SceneData> s_scenes = new Dictionary<int, SceneData>();
		static readonly List<Pending> s_pending = new List<Pending>();
		static int s_nextHandle = FirstHandle + 1;
		static int s_active = FirstHandle;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager()
		{
			ResetState();
		}

		internal static void ResetState()
		{
			s_scenes.Clear();
			s_pending.Clear();
			s_scenes[FirstHandle] = new SceneData { name = "", buildIndex = -1, loaded = true };
			s_scenes[DontDestroyOnLoadHandle] = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
			s_active = FirstHandle;
		}

		/// <summary>Host: registers a scene by name; build creates its root objects (build index = registration order).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_builders.ContainsKey(name))
				s_names.Add(name);
			s_builders[name] = build;
		}

		/// <summary>Whether a scene with this name was registered.</summary>
		public static bool IsRegistered(string name)
		{
			return name != null && s_builders.ContainsKey(name);
		}

		internal static int ActiveHandle { get { return s_active; } }

		internal static SceneData Data(int handle)
		{
			SceneData d;
			return s_scenes.TryGetValue(handle, out d) ? d : null;
		}

		internal static Scene SceneFromHandle(int handle)
		{
			return new Scene(handle);
		}

		public static int sceneCount
		{
			get
			{
				int n = 0;
				foreach (KeyValuePair<int, SceneData> kv in s_scenes)
				{
					if (kv.Key != DontDestroyOnLoadHandle && kv.Value.loaded)
						n++;
				}
				return n;
			}
		}

		public static int sceneCountInBuildSettings { get { return s_names.Count; } }

		public static Scene GetActiveScene()
		{
			return new Scene(s_active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
				return false;
			Scene old = GetActiveScene();
			s_active = scene.m_Handle;
			if (activeSceneChanged != null)
				activeSceneChanged(old, scene);
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (KeyValuePair<int, SceneData> kv in s_scenes)
			{
				if (kv.Value.loaded && kv.Value.name == name)
					return new Scene(kv.Key);
			}
			return new Scene(0);
		}

		public static Scene GetSceneAt(int index)
		{
			int i = 0;
			foreach (KeyValuePair<int, SceneData> kv in s_scenes)
			{
				if (kv.Key == DontDestroyOnLoadHandle || !kv.Value.loaded)
					continue;
				if (i++ == index)
					return new Scene(kv.Key);
			}
			return new Scene(0);
		}

		static string NameOf(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < s_names.Count ? s_names[buildIndex] : null;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(NameOf(sceneBuildIndex) ?? ("#" + sceneBuildIndex), LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(NameOf(sceneBuildIndex) ?? ("#" + sceneBuildIndex), mode);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Queue(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex) ?? ("#" + sceneBuildIndex), LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Queue(sceneName, mode);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// Unlike Unity's asynchronous unload, this stub unloads the scene at once, and the
			// operation it returns is already complete.
			AsyncOperation op = new AsyncOperation();
			Scene s = GetSceneByName(sceneName);
			if (s.IsValid())
				Unload(s.m_Handle);
			op.Complete();
			return op;
		}

		static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
		{
			if (!IsRegistered(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			Pending p = new Pending();
			p.name = sceneName;
			p.mode = mode;
			p.op = new AsyncOperation();
			s_pending.Add(p);
			return p.op;
		}

		/// <summary>Runs the scene loads asked for so far (the frame loop calls this at the start of each frame).</summary>
		public static void ProcessPending()
		{
			int n = s_pending.Count;
			while (n-- > 0 && s_pending.Count > 0)
			{
				Pending p = s_pending[0];
				if (!p.op.allowSceneActivation)
				{
					p.op.m_progress = 0.9f;
					return;
				}
				s_pending.RemoveAt(0);
				PlayerLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
				Load(p.name, p.mode);
				p.op.Complete();
				PlayerLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad);
			}
		}

		static void Unload(int handle)
		{
			SceneData d = Data(handle);
			if (d == null || !d.loaded)
				return;
			foreach (GameObject go in new Scene(handle).GetRootGameObjects())
				PlayerLoop.DestroyNow(go);
			d.loaded = false;
			if (sceneUnloaded != null)
			{
				try { sceneUnloaded(new Scene(handle)); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				List<int> old = new List<int>();
				foreach (KeyValuePair<int, SceneData> kv in s_scenes)
				{
					if (kv.Key != DontDestroyOnLoadHandle && kv.Value.loaded)
						old.Add(kv.Key);
				}
				foreach (int h in old)
					Unload(h);
			}
			int handle = s_nextHandle++;
			s_scenes[handle] = new SceneData { name = name, buildIndex = s_names.IndexOf(name), loaded = false };
			if (mode == LoadSceneMode.Single)
			{
				s_active = handle;
				Time.LevelLoaded();
			}
			int prevActive = s_active;
			s_active = handle;
			try
			{
				Action build = s_builders[name];
				if (build != null)
					build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			s_active = mode == LoadSceneMode.Single ? handle : prevActive;
			s_scenes[handle].loaded = true;
			Debug.Log("Scene loaded: " + name);
			if (sceneLoaded != null)
			{
				try { sceneLoaded(new Scene(handle), mode); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
