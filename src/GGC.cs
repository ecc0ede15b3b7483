using UnityEngine;

/// <summary>
/// Frees what is no longer used: the engine's unused assets, then managed memory.
/// </summary>
public static class GGC
{
	public static void gc()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
