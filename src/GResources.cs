using UnityEngine;

/// <summary>
/// Loads an asset by its Resources path: from the loaded asset bundles first (through
/// GAssetBundleManager, when it exists), then from Resources.
/// </summary>
public static class GResources
{
	public static Object Load(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;

		Object obj = null;
		// The bundle manager is only asked when it is already alive, so a load does not make it.
		if (GSingletonMono<GAssetBundleManager>.IsValid())
		{
			obj = GSingletonMono<GAssetBundleManager>.Inst.Load(path);
		}

		if (null == obj)
		{
			obj = Resources.Load(path);
		}
		return obj;
	}

	public static T Load<T>(string path) where T : Object
	{
		if (string.IsNullOrEmpty(path))
			return null;

		T obj = null;
		if (GSingletonMono<GAssetBundleManager>.IsValid())
		{
			obj = GSingletonMono<GAssetBundleManager>.Inst.Load<T>(path);
		}

		if (null == obj)
		{
			obj = Resources.Load<T>(path);
		}
		return obj;
	}
}
