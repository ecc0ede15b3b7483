// Stand-in for NGUI (helpers): NGUITools, NGUIMath and NGUIText, the parts the game calls, computed from their inputs.
using System;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		// compatibilityMode is ignored and only go.SetActive runs, while NGUI's SetActive does
		// more work on the hierarchy when it activates an object.
		if (null != go) go.SetActive(state);
	}

	public static bool GetActive(Behaviour mb) { return null != mb && mb.enabled && mb.gameObject.activeInHierarchy; }
	public static bool GetActive(GameObject go) { return null != go && go.activeInHierarchy; }

	// Fits the object's box collider to its widget.
	public static void UpdateWidgetCollider(GameObject go)
	{
		// Only a BoxCollider on an object with its own UIWidget is fitted here; NGUI also fits a
		// BoxCollider2D and, without a widget, falls back to the bounds of the child widgets.
		if (null == go) return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		UIWidget w = go.GetComponent<UIWidget>();
		if (null == box || null == w) return;
		Vector4 d = w.drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return null != go ? go.GetComponentInParent<T>() : null;
	}
}

public static class NGUIMath
{
	// (0,0) bottom-left .. (1,1) top-right.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (UIWidget.Pivot.Top == pv || UIWidget.Pivot.Center == pv || UIWidget.Pivot.Bottom == pv) v.x = 0.5f;
		else if (UIWidget.Pivot.TopRight == pv || UIWidget.Pivot.Right == pv || UIWidget.Pivot.BottomRight == pv) v.x = 1f;
		if (UIWidget.Pivot.Left == pv || UIWidget.Pivot.Center == pv || UIWidget.Pivot.Right == pv) v.y = 0.5f;
		else if (UIWidget.Pivot.TopLeft == pv || UIWidget.Pivot.Top == pv || UIWidget.Pivot.TopRight == pv) v.y = 1f;
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	// Bounds of every widget under content (content included), in relativeTo's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (null == content || null == relativeTo) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(considerInactive);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!considerInactive && !w.enabled) continue;
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corners[j]);
				if (!any) { min = v; max = v; any = true; }
				else { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			}
		}
		if (!any)
		{
			Vector3 c = relativeTo.InverseTransformPoint(content.position);
			return new Bounds(c, Vector3.zero);
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	// A screen position as a local position under relativeTo (through the UI camera when there is one).
	public static Vector2 ScreenToPixels(Vector2 pos, Transform relativeTo)
	{
		Camera cam = null;
		if (null != relativeTo)
		{
			// The first UICamera in the list is used whatever the layer of relativeTo, where NGUI
			// picks the UI camera for that object's layer.
			for (int i = 0; i < UICamera.list.size && null == cam; ++i)
			{
				UICamera uc = UICamera.list[i];
				if (null != uc) cam = uc.cachedCamera;
			}
		}
		if (null == cam) return pos;
		Vector3 wp = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f));
		return relativeTo.InverseTransformPoint(wp);
	}

	public static float SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float dampeningFactor = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float totalDampening = Mathf.Pow(dampeningFactor, ms);
		velocity *= totalDampening;
		return totalDampening;
	}

	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	// Removes NGUI's inline codes: [rrggbb], [rrggbbaa], [-], [b] [i] [u] [s] [c] [sub] [sup] and their closers, [url=...] [/url].
	public static string StripSymbols(string text)
	{
		if (null == text) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int len = '[' == text[i] ? SymbolLength(text, i) : 0;
			if (0 < len) { i += len; continue; }
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	static int SymbolLength(string text, int index)
	{
		int close = text.IndexOf(']', index + 1);
		if (close < 0) return 0;
		string s = text.Substring(index + 1, close - index - 1);
		switch (s)
		{
			case "-": case "b": case "i": case "u": case "s": case "c": case "sub": case "sup":
			case "/b": case "/i": case "/u": case "/s": case "/c": case "/sub": case "/sup": case "/url":
				return s.Length + 2;
		}
		if (s.StartsWith("url=")) return s.Length + 2;
		if ((6 == s.Length || 8 == s.Length) && IsHex(s)) return s.Length + 2;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s) if (!Uri.IsHexDigit(c)) return false;
		return true;
	}
}

// NGUI's time source that ignores the time scale.
public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
