// The start: the Unity player's part. It registers each scene the game loads with the game
// MonoBehaviour that drives it, loads the start scene (SASceneIntro) and runs frames. A line on
// standard input stands for a touch NGUI would deliver: "click <Screen> <Method> [arg]" calls that
// screen's method; "wait <seconds>" lets frames run; "quit" (or the end of input) ends it.
// <Screen> is the first live object of that class, "<Screen>#n" the n-th (0-based), "<Screen>=shown"
// the one whose labels show that text or whose field holds that value. An arg for a GameObject/
// Transform/Component parameter names a part of the screen (a field, "field[i]" for an array's
// element, or a child's name); a Vector2/Vector3 arg is "x,y[,z]". "type <Screen> <UIInput field>
// <text>" puts the text into that input as the keyboard does, "submit <Screen> <UIInput field>"
// submits it; "key <KeyCode>" presses a key for one frame; "touch <finger> down|move|up <x>,<y>" is
// a finger on the screen (more fingers may follow on the line, in the same frame); "touch <finger> down
// <Screen> <part>" puts it on a part of a screen as NGUI's touch (OnPress, OnDrag, OnPress(false) and
// OnClick to the part's components), "click <Screen> <part> [x,y]" taps a part; "net ping <ms>" /
// "net drop" give the Photon connection a round trip time / lose it. A line not understood (or with an
// arg that does not fit) answers "? line".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;

public static class Host
{
	const float FRAME = 1f / 30f;
	static readonly Assembly s_game = Assembly.Load("Assembly-CSharp");

	public static void Main(string[] args)
	{
		RegisterScenes();
		SceneManager.LoadScene("SceneIntro");

		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while (null != (line = Console.In.ReadLine()))
			{
				lines.Enqueue(line);
			}
			lines.Enqueue("quit");
		});
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double waitUntil = 0;
		while (false == PlayerLoop.quitRequested)
		{
			string line;
			if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryDequeue(out line))
			{
				string[] word = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					if (0 == word.Length) { }
					else if ("quit" == word[0]) break;
					else if ("wait" == word[0] && 2 == word.Length) waitUntil = clock.Elapsed.TotalSeconds + double.Parse(word[1], CultureInfo.InvariantCulture);
					else if ("click" == word[0] && 3 <= word.Length) Click(word[1], word[2], 4 == word.Length ? word[3] : null);
					else if ("type" == word[0] && 4 == word.Length) Field<UIInput>(word[1], word[2]).value = word[3];
					else if ("submit" == word[0] && 3 == word.Length) Field<UIInput>(word[1], word[2]).Submit();
					else if ("key" == word[0] && 2 == word.Length)
					{
						// down and up between two frames: GetKeyDown sees it in the next frame, GetKeyUp in the one after
						Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), word[1]), true);
						Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), word[1]), false);
					}
					else if ("touch" == word[0] && 4 == word.Length) Touches(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
					else if ("net" == word[0] && 3 == word.Length && "ping" == word[1] && int.TryParse(word[2], out int ms)) PhotonNetwork.StandInPing = ms;
					else if ("net" == word[0] && 2 == word.Length && "drop" == word[1]) PhotonNetwork.StandInDrop();
					else Console.WriteLine("? " + line);
				}
				catch (TargetInvocationException e)
				{
					// thrown by the game's own method: logged, and the frame goes on, as in Unity
					Debug.LogException(e.InnerException);
				}
				catch (Exception)
				{
					Console.WriteLine("? " + line);
				}
			}
			PlayerLoop.Step(FRAME);
			// A touch that began or moved stays where it is in the next frames; one that ended is gone.
			if (0 < s_touch.Count)
			{
				foreach (int finger in new List<int>(s_touch.Keys))
				{
					if (TouchPhase.Ended == s_touch[finger].phase)
						s_touch.Remove(finger);
					else
						s_touch[finger] = new Touch(finger, s_touch[finger].position, TouchPhase.Stationary);
				}
				Input.SetTouches(new List<Touch>(s_touch.Values).ToArray());
			}
			Thread.Sleep(Math.Max(0, (int)(FRAME * 1000 - clock.ElapsedMilliseconds % 33)));
		}
		PlayerLoop.Shutdown();
	}

	// The scenes of the build: their root objects are the driving MonoBehaviour and the UI root.
	public static void RegisterScenes()
	{
		Register("SceneIntro", "SASceneIntro");
		Register("SceneLogin", "SASceneLogin");
		Register("SceneLobby", "SASceneLobby");
		Register("SceneLoading", "SASceneLoading");
		Register("SceneTemp", "SASceneTemp");

		// Each map's scene, from the map table: the play scene (its SAMap comes from the map's prefab,
		// which SAPlayManager.LoadMap pools during loading).
		Type mapTable = s_game.GetType("SACSVMap");
		TextAsset text = Resources.Load<TextAsset>("Data/CSV/SACSVMap");
		if (null == mapTable || null == text)
		{
			Debug.LogWarning("host: no map table, map scenes not registered");
			return;
		}
		object table = Activator.CreateInstance(mapTable);
		mapTable.GetMethod("LoadString").Invoke(table, new object[] { text.text });
		foreach (object row in ((System.Collections.IDictionary)mapTable.GetField("m_hashList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table)).Values)
		{
			string scene = Value(row, "scene").ToString();
			if ("Blackout" == Value(row, "type").ToString())
				s_roomScenes.Add(scene);
			Register(scene, "SAScenePlay", "SACamera");
		}
	}

	static readonly HashSet<string> s_roomScenes = new HashSet<string>();

	// Blackout's scene content that SAScenePlay points at and SAMapBlackout reads: per room x + y * 3
	// (3 x 2, 10 apart) its floor (a collider on the "Room" layer, found by a ray down), its background and its hiding cover, and the doors between rooms
	// ("x_y_r" to the right, "x_y_b" below) under the "[Door]" root; the walls round them.
	static void Rooms(GameObject play)
	{
		Type hideType = s_game.GetType("SAObject");
		GameObject[] room = new GameObject[6], bg = new GameObject[6];
		Array hide = Array.CreateInstance(hideType, 6);
		List<GameObject> door = new List<GameObject>();
		GameObject doorRoot = new GameObject("[Door]");
		for (int i = 0; i < 6; ++i)
		{
			int x = i % 3, y = i / 3;
			room[i] = new GameObject(x + "_" + y + "_room");
			room[i].transform.position = new Vector3(x * 10f, 0f, -y * 10f);
			room[i].layer = LayerMask.NameToLayer("Room");
			BoxCollider floor = room[i].AddComponent<BoxCollider>();
			floor.center = new Vector3(0f, -0.5f, 0f);
			floor.size = new Vector3(10f, 1f, 10f);
			bg[i] = new GameObject(x + "_" + y + "_bg");
			bg[i].transform.position = room[i].transform.position;
			hide.SetValue(new GameObject(x + "_" + y + "_hide").AddComponent(hideType), i);
			if (x < 2)
				door.Add(new GameObject(x + "_" + y + "_r"));
			if (y < 1)
				door.Add(new GameObject(x + "_" + y + "_b"));
		}
		foreach (GameObject d in door)
			d.transform.SetParent(doorRoot.transform, false);
		// the walls round the six rooms (layer "Wall"; centre x, z and size x, z each): what is thrown (a dead
		// player's weapon items) stops short of them, and so does a player walking, pushed or moved by a skill
		foreach (Vector4 w in new Vector4[] { new Vector4(10f, 5.5f, 32f, 1f), new Vector4(10f, -15.5f, 32f, 1f), new Vector4(-5.5f, -5f, 1f, 22f), new Vector4(25.5f, -5f, 1f, 22f) })
		{
			GameObject wall = new GameObject("wall");
			wall.layer = LayerMask.NameToLayer("Wall");
			BoxCollider box = wall.AddComponent<BoxCollider>();
			box.center = new Vector3(w.x, 2f, w.y);
			box.size = new Vector3(w.z, 4f, w.w);
		}
		Type type = play.GetComponent(s_game.GetType("SAScenePlay")).GetType();
		Component c = play.GetComponent(type);
		type.GetField("goRoom").SetValue(c, room);
		type.GetField("goBG").SetValue(c, bg);
		type.GetField("objHide").SetValue(c, hide);
		type.GetField("goDoor").SetValue(c, door.ToArray());
	}

	// The lobby scene's stage: the character stands at "[Pos]/obj_rotate/char_pos" (SAUISceneLobby), a drag
	// turns obj_rotate (SASceneLobbyInput).
	static void Stage()
	{
		Transform rotate = new GameObject("obj_rotate").transform;
		rotate.SetParent(new GameObject("[Pos]").transform, false);
		new GameObject("char_pos").transform.SetParent(rotate, false);
	}

	static object Value(object row, string field)
	{
		object crypt = row.GetType().GetField(field).GetValue(row);
		return crypt.GetType().GetProperty("value").GetValue(crypt);
	}

	static void Register(string scene, params string[] behaviours)
	{
		SceneManager.RegisterScene(scene, () =>
		{
			// One UI root (its cameras and the screens put under Camera_Top) lives on across scenes, as the
			// game's screens do when its GUIManager hands them to the next scene: a screen kept by
			// GUIManager is never destroyed with a scene (GUIManager.Add drops a second one of its type).
			GameObject root = null;
			foreach (UIRoot live in UIRoot.list)
				if (null == root && null != live)
					root = live.gameObject;
			if (null == root)
			{
				root = new GameObject("UI Root");
				UnityEngine.Object.DontDestroyOnLoad(root);
				root.AddComponent<UIRoot>();
				foreach (string name in new string[] { "Camera", "Camera_Top" })
				{
					GameObject cam = new GameObject(name);
					cam.transform.SetParent(root.transform, false);
					// The UI cameras draw only their UI layer (GUIManager.uiCameraMain is the one culling exactly "UI"),
					// orthographic, a UI pixel on a screen pixel (the screen's centre at the root).
					Camera c = cam.AddComponent<Camera>();
					c.cullingMask = 1 << LayerMask.NameToLayer("Camera" == name ? "UI" : "UI_Top");
					c.orthographic = true;
					c.orthographicSize = Screen.height / 2f;
					cam.AddComponent<UICamera>();
				}
			}
			foreach (string name in behaviours)
			{
				Type type = s_game.GetType(name);
				if (null == type)
				{
					Debug.LogError("host: " + name + " is not in the build");
					continue;
				}
				// As the scene has it: the behaviour with its serialized references set (blank parts).
				// The lobby has its main camera at the root. The play camera rig holds the main camera, high
				// above and looking down on the field, with the effects the game turns on there (off until
				// then): the shake (SAPlayManager.cameraShake) and the grayscale.
				GameObject main = null;
				if ("SACamera" == name || "SASceneLobby" == name)
				{
					main = new GameObject("Main Camera");
					main.tag = "MainCamera";
					main.AddComponent<Camera>();
				}
				if ("SASceneLobby" == name)
				{
					// in front of the character's stage (at the origin), with the sub camera the lobby's blur draws through
					main.transform.localPosition = new Vector3(0f, 1f, -6f);
					new GameObject("Camera Sub").AddComponent<Camera>().transform.SetParent(main.transform, false);
				}
				if ("SACamera" == name)
				{
					main.transform.localPosition = new Vector3(0f, 15f, -10f);
					main.transform.localRotation = Quaternion.Euler(55f, 0f, 0f);
					((Behaviour)main.AddComponent(s_game.GetType("GCameraShakeSphere"))).enabled = false;
					((Behaviour)main.AddComponent(s_game.GetType("GGrayscale"))).enabled = false;
				}
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(Placeholders.CreatePrefab(name));
				go.name = name;
				if ("SACamera" == name)
					main.transform.SetParent(go.transform, false);
				if ("SAScenePlay" == name && s_roomScenes.Contains(scene))
					Rooms(go);
				if ("SASceneLobby" == name)
					Stage();
			}
		});
	}

	// A touch: the screen's method, found on the live object the line names.
	static void Click(string screen, string method, string arg)
	{
		Component target = Find(screen);
		MethodInfo info = null == target ? null : target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (null == info && null != target)
		{
			// no such method: a tap on that part of the screen (at x,y in its own pixels)
			GameObject part = Part(target, method);
			Press(-1, part, part.transform.TransformPoint(null == arg ? Vector3.zero : (Vector3)Arg(null, typeof(Vector3), arg)));
			Touch(-1, TouchPhase.Ended, null);
			return;
		}
		if (null == info)
		{
			Console.WriteLine("host: no " + screen + "." + method + " on screen");
			return;
		}
		ParameterInfo[] param = info.GetParameters();
		object[] values = new object[param.Length];
		if (0 < param.Length && null != arg)
		{
			values[0] = Arg(target, param[0].ParameterType, arg);
		}
		// NGUI's event position: the touch lands on the touched screen
		if (null != UICamera.current)
			UICamera.lastEventPosition = UICamera.current.cachedCamera.WorldToScreenPoint(target.transform.position);
		info.Invoke(target, values);
	}

	// "Screen" the first live object of that class, "Screen#n" the n-th, "Screen=shown" the one whose labels
	// show that text or whose field holds that value.
	static Component Find(string screen)
	{
		int at = screen.IndexOfAny(new char[] { '#', '=' });
		Type type = s_game.GetType(0 > at ? screen : screen.Substring(0, at));
		int n = 0 < at && '#' == screen[at] ? int.Parse(screen.Substring(at + 1)) : 0;
		foreach (UnityEngine.Object live in null == type ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type))
		{
			Component c = (Component)live;
			if (0 < at && '=' == screen[at] ? Shows(c, screen.Substring(at + 1)) : 0 == n--)
				return c;
		}
		return null;
	}

	static bool Shows(Component c, string shown)
	{
		foreach (UILabel label in c.GetComponentsInChildren<UILabel>())
			if (shown == label.text)
				return true;
		for (Type t = c.GetType(); typeof(MonoBehaviour) != t; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (shown == Convert.ToString(f.GetValue(c), CultureInfo.InvariantCulture))
					return true;
		return false;
	}

	// A line's arg as the parameter's type: a part of the screen for a GameObject/Component, "x,y[,z]" for a vector.
	static object Arg(Component screen, Type type, string arg)
	{
		if (type.IsEnum)
			return Enum.Parse(type, arg);
		if (typeof(Vector2) == type || typeof(Vector3) == type)
		{
			string[] xyz = arg.Split(',');
			Vector3 v = new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), 2 < xyz.Length ? float.Parse(xyz[2], CultureInfo.InvariantCulture) : 0f);
			return typeof(Vector2) == type ? (object)(Vector2)v : v;
		}
		if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
		{
			GameObject part = Part(screen, arg);
			return typeof(GameObject) == type ? part : part.GetComponent(type) ?? throw new ArgumentException(arg);
		}
		return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	// A part of a screen: the GameObject a field holds ("field[i]" an array's element), or its child of that name.
	static GameObject Part(Component screen, string name)
	{
		int br = name.IndexOf('[');
		FieldInfo f = screen.GetType().GetField(0 > br ? name : name.Substring(0, br), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		object v = null == f ? null : f.GetValue(screen);
		if (0 < br && v is Array)
			v = ((Array)v).GetValue(int.Parse(name.Substring(br + 1, name.IndexOf(']') - br - 1)));
		if (v is Component)
			return ((Component)v).gameObject;
		if (v is GameObject)
			return (GameObject)v;
		foreach (Transform child in screen.GetComponentsInChildren<Transform>(true))
			if (name == child.name)
				return child.gameObject;
		throw new ArgumentException(name);
	}

	// The component a screen's part carries (the UIInput a "type" line types into).
	static T Field<T>(string screen, string part) where T : Component
	{
		return Part(Find(screen) ?? throw new ArgumentException(screen), part).GetComponent<T>() ?? throw new ArgumentException(part);
	}

	static readonly SortedDictionary<int, Touch> s_touch = new SortedDictionary<int, Touch>();
	// The fingers on a part of a screen: the part, where the finger is, whether it dragged.
	static readonly Dictionary<int, (GameObject part, Vector2 at, bool drag)> s_ui = new Dictionary<int, (GameObject, Vector2, bool)>();

	// "touch <finger> <phase> <x>,<y>|<Screen> <part> ...": each finger of the line in the same frame.
	static void Touches(string[] word)
	{
		for (int i = 1; i + 2 < word.Length; i += word[i + 2].Contains(',') ? 3 : 4)
		{
			TouchPhase phase = "down" == word[i + 1] ? TouchPhase.Began : "move" == word[i + 1] ? TouchPhase.Moved : "up" == word[i + 1] ? TouchPhase.Ended : throw new ArgumentException(word[i + 1]);
			if (word[i + 2].Contains(','))
				Touch(int.Parse(word[i]), phase, word[i + 2]);
			else if (TouchPhase.Began == phase && !s_ui.ContainsKey(int.Parse(word[i])))
			{
				GameObject part = Part(Find(word[i + 2]) ?? throw new ArgumentException(word[i + 2]), word[i + 3]);
				Press(int.Parse(word[i]), part, part.transform.position);
			}
			else
				throw new ArgumentException(word[i + 2]);
		}
	}

	// A finger down on a part of a screen, as NGUI's touch: the point's screen pixel through the UI camera, and
	// OnPress(true) to each of the part's components.
	static void Press(int finger, GameObject part, Vector3 world)
	{
		if (!UICamera.IsPressAllowed(part))
			return;
		UICamera.lastWorldPosition = world;
		Vector3 at = UICamera.current.cachedCamera.WorldToScreenPoint(world);
		UICamera.lastEventPosition = new Vector2(Mathf.Round(at.x), Mathf.Round(at.y));
		s_ui[finger] = (part, UICamera.lastEventPosition, false);
		part.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
	}

	// A finger put down, moved or lifted at x,y (screen pixels) in the coming frame. One on a part of a screen moves
	// there with OnDrag(delta) to the part's components, and is lifted with OnPress(false), then OnClick if it did not drag.
	static void Touch(int finger, TouchPhase phase, string at)
	{
		if (s_ui.TryGetValue(finger, out var ui))
		{
			Vector2 to = null == at ? ui.at : (Vector2)Arg(null, typeof(Vector2), at);
			UICamera.lastEventPosition = to;
			// as NGUI, a touch's events go to active objects only (not to a screen hidden while the finger is down)
			bool active = null != ui.part && ui.part.activeInHierarchy;
			if (to != ui.at && active)
				ui.part.SendMessage("OnDrag", to - ui.at, SendMessageOptions.DontRequireReceiver);
			s_ui[finger] = (ui.part, to, ui.drag || to != ui.at);
			if (TouchPhase.Ended != phase)
				return;
			s_ui.Remove(finger);
			if (active)
				ui.part.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (active && !ui.drag && to == ui.at)
				ui.part.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}
		Vector2 pos = (Vector2)Arg(null, typeof(Vector2), at);
		if ((TouchPhase.Began != phase) != s_touch.ContainsKey(finger))
			throw new ArgumentException(at);
		Touch t = new Touch(finger, pos, phase);
		if (TouchPhase.Began != phase)
			t.deltaPosition = pos - s_touch[finger].position;
		s_touch[finger] = t;
		Input.SetTouches(new List<Touch>(s_touch.Values).ToArray());
	}
}
