using UnityEngine;

/// <summary>
/// Layer helpers.
/// </summary>
public static class GLayer
{
	/// <summary>
	/// Puts go and every object under it (inactive ones too) on layer, so a camera's culling
	/// mask sees the whole hierarchy the same way. Callable as go.SetLayer(layer).
	/// </summary>
	public static void SetLayer(this GameObject go, int layer)
	{
		if (null == go)
			return;

		go.layer = layer;

		Transform tm = go.transform;
		for (int i = 0, n = tm.childCount; i < n; ++i)
		{
			SetLayer(tm.GetChild(i).gameObject, layer);
		}
	}
}
