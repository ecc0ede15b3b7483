using UnityEngine.SceneManagement;

/// <summary>
/// Scene change through the engine's SceneManager.
/// </summary>
public static class GChangeScene
{
	/// <summary>
	/// Loads sceneName, replacing the open scenes (or added to them when isAdditive).
	/// With isClear, unused assets and managed memory are freed first.
	/// </summary>
	public static void Run(string sceneName, bool isAdditive = false, bool isClear = true)
	{
		if (string.IsNullOrEmpty(sceneName))
			return;

		if (isClear)
		{
			GGC.gc();
		}

		SceneManager.LoadScene(sceneName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
	}
}
