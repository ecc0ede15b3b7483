// Stand-in for NGUI (widgets): UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel, UIAtlas, UIFont and BetterList; they keep what is set on them and report it back.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// NGUI's list with a public buffer and a size.
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	/// <summary>
	/// No range check here; NGUI's BetterList.RemoveAt leaves the list unchanged for an index
	/// outside 0..size-1.
	/// </summary>
	public void RemoveAt(int index)
	{
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public int IndexOf(T item)
	{
		for (int i = 0; i < size; ++i) if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }
	public void Clear() { Array.Clear(buffer, 0, buffer.Length); size = 0; }
	public T[] ToArray() { T[] a = new T[size]; Array.Copy(buffer, a, size); return a; }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; ++i) yield return buffer[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

// Base of widgets and panels: anchors, alpha and cached transform.
public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public bool isAnchored
	{
		get { return null != leftAnchor.target || null != rightAnchor.target || null != bottomAnchor.target || null != topAnchor.target; }
	}

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public abstract float alpha { get; set; }

	// Alpha multiplied by the alphas of the parent rects (widgets under a panel fade with it).
	public virtual float finalAlpha
	{
		get
		{
			Transform p = transform.parent;
			UIRect parentRect = null != p ? p.GetComponentInParent<UIRect>() : null;
			return alpha * (null != parentRect ? parentRect.finalAlpha : 1f);
		}
	}

	public abstract Vector3[] localCorners { get; }
	public abstract Vector3[] worldCorners { get; }
}

// A rectangle with a size, pivot, depth and colour.
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	protected float mGrayscale = 0f;

	public virtual Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	// This project's NGUI: 0 draws in colour, 1 fully grey.
	public float grayscale
	{
		get { return mGrayscale; }
		set { mGrayscale = Mathf.Clamp01(value); }
	}

	public virtual Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(value, minWidth); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(value, minHeight); }
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
		set { width = Mathf.RoundToInt(value.x); height = Mathf.RoundToInt(value.y); }
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

	public virtual Texture mainTexture { get; set; }
	public virtual Material material { get; set; }

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}

	/// <summary>
	/// Empty in this stub; NGUI's MarkAsChanged flags the widget so that its panel rebuilds the
	/// geometry.
	/// </summary>
	public virtual void MarkAsChanged() { }

	// x = left, y = bottom, z = right, w = top, in local space.
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new Vector3[] { new Vector3(d.x, d.y, 0f), new Vector3(d.x, d.w, 0f), new Vector3(d.z, d.w, 0f), new Vector3(d.z, d.y, 0f) };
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
}

// Sprite and texture base: type, flip and fill.
public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	protected float mFillAmount = 1f;

	public virtual Type type { get; set; }
	public Flip flip { get; set; }
	public FillDirection fillDirection { get; set; }
	public bool invert { get; set; }

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

// One sprite of an atlas.
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
	public int borderLeft, borderRight, borderTop, borderBottom;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	public Material spriteMaterial;
	public float pixelSize = 1f;

	public Texture texture { get { return null != spriteMaterial ? spriteMaterial.mainTexture : null; } }

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i) if (spriteList[i].name == name) return spriteList[i];
		return null;
	}
}

public class UISprite : UIBasicSprite
{
	protected UIAtlas mAtlas;
	protected string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UISpriteData GetAtlasSprite() { return null != mAtlas ? mAtlas.GetSprite(mSpriteName) : null; }
	public bool isValid { get { return null != GetAtlasSprite(); } }

	public override Texture mainTexture
	{
		get { return null != mAtlas ? mAtlas.texture : null; }
		set { }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (null != sp && (Type.Simple == type || Type.Filled == type))
		{
			// The atlas pixelSize is not applied here; NGUI multiplies the padded sprite size by
			// it before it sets width and height.
			width = sp.width + sp.paddingLeft + sp.paddingRight;
			height = sp.height + sp.paddingTop + sp.paddingBottom;
		}
	}
}

public class UITexture : UIBasicSprite
{
	protected Texture mTexture;
	protected Shader mShader;

	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (null != mTexture && (Type.Simple == type || Type.Filled == type))
		{
			width = Mathf.RoundToInt(mTexture.width * uvRect.width);
			height = Mathf.RoundToInt(mTexture.height * uvRect.height);
		}
	}
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont { get; set; }
	public int defaultSize = 16;
	public UIAtlas atlas;
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Crispness { Never, OnDesktop, Always }

	protected string mText = "";

	public Font trueTypeFont;
	public UIFont bitmapFont;
	public int fontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int maxLineCount = 0;
	public bool supportEncoding = true;
	public int spacingX = 0;
	public int spacingY = 0;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	// The text as it would be drawn: symbols stripped when encoding is on.
	public string processedText { get { return supportEncoding ? NGUIText.StripSymbols(mText) : mText; } }

	// No glyph layout here: the text line under a point is counted down from the label's top edge by
	// the line height (fontSize + spacingY); its link is the [url=...] on that line.
	public string GetUrlAtPosition(Vector3 worldPos) { return GetUrlAtPosition((Vector2)transform.InverseTransformPoint(worldPos)); }
	public string GetUrlAtPosition(Vector2 localPos)
	{
		Vector4 d = drawingDimensions;
		string[] lines = mText.Split('\n');
		int line = Mathf.FloorToInt((d.w - localPos.y) / Math.Max(1, fontSize + spacingY));
		if (localPos.x < d.x || localPos.x > d.z || 0 > line || lines.Length <= line) return null;
		int begin = lines[line].IndexOf("[url=");
		int end = 0 > begin ? -1 : lines[line].IndexOf(']', begin);
		return 0 > end ? null : lines[line].Substring(begin + 5, end - begin - 5);
	}
}
