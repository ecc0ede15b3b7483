// The tests' start: a fresh player (objects, time, prefs, Photon's in-process server) with the
// host's scenes registered, and frames run until a condition holds.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static void Start(string scene = null)
	{
		PlayerLoop.Reset();
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "SA-tests", "prefs.json");
		PlayerPrefs.DeleteAll();
		PhotonNetwork.StandInReset();
		Host.RegisterScenes();
		if (null != scene)
		{
			SceneManager.LoadScene(scene);
		}
	}

	public static bool Run(Func<bool> until, int frames = 900)
	{
		return PlayerLoop.RunUntil(until, frames);
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}
}
