// Stand-in for NGUI (scrolling and layout): UIScrollView keeps its panel's position and clip offset, SpringPanel moves a panel over time, UIGrid lays its children out by cell size.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates NGUI's scrolling and layout without touch input. Scroll views move only when code calls
/// them, and the bounds, scrollbar and restrict calls do nothing.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public delegate void OnDragNotification();

	public static BetterList<UIScrollView> list = new BetterList<UIScrollView>();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public bool smoothDragStart = true;
	public float momentumAmount = 35f;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	UIPanel m_panel;

	public UIPanel panel
	{
		get
		{
			if (null == m_panel)
			{
				m_panel = GetComponent<UIPanel>();
				if (null == m_panel) m_panel = gameObject.AddComponent<UIPanel>();
			}
			return m_panel;
		}
	}

	public bool canMoveHorizontally
	{
		get { return Movement.Horizontal == movement || Movement.Unrestricted == movement || (Movement.Custom == movement && 0f != customMovement.x); }
	}

	public bool canMoveVertically
	{
		get { return Movement.Vertical == movement || Movement.Unrestricted == movement || (Movement.Custom == movement && 0f != customMovement.y); }
	}

	// Bounds of the content (the widgets under the panel) in the panel's space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// <summary>
	/// These update calls and RestrictWithinBounds are empty in this stub, unlike NGUI, which
	/// recalculates bounds, repositions scrollbars and springs the content back inside the panel.
	/// </summary>
	public void InvalidateBounds() { }
	public void UpdatePosition() { }
	public void UpdateScrollbars() { }
	public void UpdateScrollbars(bool recalculateBounds) { }

	// Moves the content: the panel goes by the offset and its clip region the other way.
	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	public void StopMove()
	{
		currentMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (null != sp) sp.enabled = false;
	}

	// Puts the content at a fraction (0..1) of its scroll range on each axis that moves.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		StopMove();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		if (UIDrawCall.Clipping.SoftClip == panel.clipping)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		if (!canMoveHorizontally) ox = clip.x;
		if (!canMoveVertically) oy = clip.y;

		// The change in clip centre, applied as a move of the content the other way.
		MoveRelative(new Vector3(clip.x - ox, clip.y - oy, 0f));
	}

	// Back to the start of the content (top-left for the default pivot).
	public void ResetPosition()
	{
		Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(po.x, 1f - po.y, false);
		SetDragAmount(po.x, 1f - po.y, true);
	}

	public void RestrictWithinBounds(bool instant) { }

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// Forwards no drags here, unlike NGUI, where dragging this object scrolls scrollView.
	/// </summary>
	public UIScrollView scrollView;
}

// Springs a panel's local position to a target, moving its clip offset with it.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		if (!enabled) return;
		float delta = Time.unscaledDeltaTime;
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;

		Vector3 offset = after - before;
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (null != panel)
		{
			Vector2 co = panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			panel.clipOffset = co;
		}

		if (done)
		{
			enabled = false;
			if (null != onFinished)
			{
				current = this;
				onFinished();
				current = null;
			}
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (null == sp) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Reposition ignores this and keepWithinPanel here; NGUI springs children to their cells and
	/// keeps the content within the panel.
	/// </summary>
	public bool animateSmoothly = false;
	// Inactive children take no cell (the game hides list items by deactivating them).
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	protected bool mReposition = false;

	public bool repositionNow
	{
		get { return mReposition; }
		set { if (value) { mReposition = true; enabled = true; } }
	}

	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (null != t && t.gameObject.activeSelf)) list.Add(t);
		}
		if (Sorting.Alphabetic == sorting) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (Sorting.Horizontal == sorting) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (Sorting.Vertical == sorting) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (Sorting.Custom == sorting && null != onCustomSort) list.Sort(onCustomSort);
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public int GetIndex(Transform trans) { return GetChildList().IndexOf(trans); }

	// Puts the children in cells of cellWidth x cellHeight, maxPerLine to a row (or column).
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;

		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			Vector3 pos = Arrangement.CellSnap == arrangement
				? new Vector3(0 < cellWidth ? Mathf.Round(t.localPosition.x / cellWidth) * cellWidth : t.localPosition.x,
					0 < cellHeight ? Mathf.Round(t.localPosition.y / cellHeight) * cellHeight : t.localPosition.y, depth)
				: Arrangement.Horizontal == arrangement
					? new Vector3(cellWidth * x, -cellHeight * y, depth)
					: new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;

			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && 0 < maxPerLine)
			{
				x = 0;
				++y;
			}
		}

		// A pivot other than top-left moves the whole block so the pivot point sits at the origin.
		if (UIWidget.Pivot.TopLeft != pivot && Arrangement.CellSnap != arrangement)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;
			if (Arrangement.Horizontal == arrangement)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}
			for (int i = 0; i < list.Count; ++i)
			{
				Transform t = list[i];
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}

		if (null != onReposition) onReposition();
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
	}
}
