// The start: the Unity player's part. It registers each scene the game loads with the game
// MonoBehaviour that drives it, loads the start scene (SASceneIntro) and runs frames. A line on
// standard input stands for a touch NGUI would deliver: "click <Screen> <Method> [arg]" calls that
// screen's method; "wait <seconds>" lets frames run; "quit" (or the end of input) ends it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
				if (0 == word.Length) { }
				else if ("quit" == word[0]) break;
				else if ("wait" == word[0] && 2 == word.Length) waitUntil = clock.Elapsed.TotalSeconds + double.Parse(word[1]);
				else if ("click" == word[0] && 3 <= word.Length) Click(word[1], word[2], 4 == word.Length ? word[3] : null);
				else Console.WriteLine("? " + line);
			}
			PlayerLoop.Step(FRAME);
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
	// ("x_y_r" to the right, "x_y_b" below) under the "[Door]" root.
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
		Type type = play.GetComponent(s_game.GetType("SAScenePlay")).GetType();
		Component c = play.GetComponent(type);
		type.GetField("goRoom").SetValue(c, room);
		type.GetField("goBG").SetValue(c, bg);
		type.GetField("objHide").SetValue(c, hide);
		type.GetField("goDoor").SetValue(c, door.ToArray());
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
					// The UI cameras draw only their UI layer (GUIManager.uiCameraMain is the one culling exactly "UI").
					cam.AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Camera" == name ? "UI" : "UI_Top");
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
			}
		});
	}

	// A touch: the screen's method, found on the live object of that type.
	static void Click(string screen, string method, string arg)
	{
		Type type = s_game.GetType(screen);
		UnityEngine.Object target = null == type ? null : UnityEngine.Object.FindObjectOfType(type);
		MethodInfo info = null == target ? null : type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (null == info)
		{
			Console.WriteLine("host: no " + screen + "." + method + " on screen");
			return;
		}
		ParameterInfo[] param = info.GetParameters();
		object[] values = new object[param.Length];
		if (0 < param.Length && null != arg)
		{
			values[0] = param[0].ParameterType.IsEnum ? Enum.Parse(param[0].ParameterType, arg) : Convert.ChangeType(arg, param[0].ParameterType);
		}
		info.Invoke(target, values);
	}
}
