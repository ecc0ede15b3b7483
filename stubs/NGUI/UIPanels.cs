// Stand-in for NGUI (panels, roots, cameras): UIPanel with its clip region, UIDrawCall.Clipping, UIRoot.list and its height, UICamera.list and the last event's state.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	protected float mAlpha = 1f;
	protected Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	protected Vector2 mClipOffset = Vector2.zero;

	public int depth = 0;
	public int sortingOrder = 0;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector2 clipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// x, y = centre, z, w = size, before the offset.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public bool hasClipping { get { return UIDrawCall.Clipping.SoftClip == clipping || UIDrawCall.Clipping.TextureMask == clipping; } }

	// The clip region with its offset; an unclipped panel covers the screen (in UIRoot pixels).
	public Vector4 finalClipRegion
	{
		get
		{
			if (UIDrawCall.Clipping.None == clipping)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public Vector2 GetViewSize()
	{
		if (UIDrawCall.Clipping.None != clipping) return new Vector2(mClipRange.z, mClipRange.w);
		float h = 0 < UIRoot.list.Count ? UIRoot.list[0].activeHeight : Screen.height;
		float w = 0 < Screen.height ? h * Screen.width / Screen.height : h;
		return new Vector2(w, h);
	}

	// Corners in order bottom-left, top-left, top-right, bottom-right.
	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	public void Refresh() { }
	public void RebuildAllDrawCalls() { }

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Constrained;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// The virtual screen height the UI is laid out in.
	public int activeHeight
	{
		get
		{
			if (Scaling.Flexible == scalingStyle) return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
			return manualHeight;
		}
	}

	// UI pixels per screen pixel.
	public float pixelSizeAdjustment
	{
		get { return 0 < Screen.height ? (float)activeHeight / Screen.height : 1f; }
	}

	public static void Broadcast(string funcName)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			UIRoot root = list[i];
			if (null != root) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

public class UICamera : MonoBehaviour
{
	public static BetterList<UICamera> list = new BetterList<UICamera>();
	static UICamera g_current;
	static Camera g_currentCamera;
	public static Vector2 lastEventPosition = Vector2.zero;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static GameObject hoveredObject;

	static GameObject g_selectedObject;
	// This project's NGUI: when set, only a press on this object (or its children) goes through.
	static GameObject g_checkPressed;

	public bool useMouse = true;
	public bool useTouch = true;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// The camera of the event being handled; outside an event the last one, else the first UI camera.
	public static UICamera current
	{
		get { return null != g_current ? g_current : (0 < list.size ? list[0] : null); }
		set { g_current = value; }
	}

	public static Camera currentCamera
	{
		get { return null != g_currentCamera ? g_currentCamera : mainCamera; }
		set { g_currentCamera = value; }
	}

	public static Camera mainCamera
	{
		get { UICamera c = 0 < list.size ? list[0] : null; return null != c ? c.cachedCamera : null; }
	}

	public static GameObject selectedObject
	{
		get { return g_selectedObject; }
		set { g_selectedObject = value; }
	}

	public static GameObject checkPressed { get { return g_checkPressed; } }
	public static void SetCheckPressed(GameObject go) { g_checkPressed = go; }
	public static void ResetCheckPressed() { g_checkPressed = null; }

	// True when a press on go may go through (no restriction, or go is under the allowed object).
	public static bool IsPressAllowed(GameObject go)
	{
		if (null == g_checkPressed) return true;
		for (Transform t = null != go ? go.transform : null; null != t; t = t.parent) if (t.gameObject == g_checkPressed) return true;
		return false;
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
		if (g_current == this) g_current = null;
		if (null != g_currentCamera && g_currentCamera == cachedCamera) g_currentCamera = null;
	}
}
