// Stand-in for the Unity engine (UnityEngine): Color, Color32 and ColorUtility with Unity's values and conversions.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Color keeps float channels and Color32 byte channels. Turning a Color into a Color32 clamps
	/// each channel to 0..1, multiplies it by 255 and rounds with Math.Round, so 0.5 gives 127.5
	/// and then 128 under its half-to-even rule. ColorUtility reads a case-insensitive colour name,
	/// or a '#' followed by 3, 4, 6 or 8 hex digits, into a Color. In the short forms each digit is
	/// multiplied by 17, so "#F80" gives 255, 136 and 0 over 255.
	/// </summary>
	public struct Color : IEquatable<Color>
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
		public float this[int i] { get { switch (i) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException("Invalid Color index(" + i + ")!"); } } set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color index(" + i + ")!"); } } }
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);
		public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
		public float maxColorComponent => Math.Max(Math.Max(r, g), b);
		public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
		public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
		public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
		public static Color operator *(float d, Color x) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
		public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
		public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
		public static bool operator !=(Color x, Color y) => !(x == y);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
		public static void RGBToHSV(Color c, out float H, out float S, out float V)
		{
			float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
			V = max; S = max > 0f ? d / max : 0f;
			if (d <= 0f) { H = 0f; return; }
			float h = max == c.r ? (c.g - c.b) / d : max == c.g ? 2f + (c.b - c.r) / d : 4f + (c.r - c.g) / d;
			h /= 6f; if (h < 0f) h += 1f; H = h;
		}
		public static Color HSVToRGB(float H, float S, float V)
		{
			if (S <= 0f) return new Color(V, V, V, 1f);
			float h = (H - (float)Math.Floor(H)) * 6f; int i = (int)Math.Floor(h); float f = h - i;
			float p = V * (1f - S), q = V * (1f - S * f), t = V * (1f - S * (1f - f));
			switch (i % 6) { case 0: return new Color(V, t, p); case 1: return new Color(q, V, p); case 2: return new Color(p, V, t); case 3: return new Color(p, q, V); case 4: return new Color(t, p, V); default: return new Color(V, p, q); }
		}
		public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
		public override bool Equals(object o) => o is Color c && Equals(c);
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => "RGBA(" + r.ToString("F3", CultureInfo.InvariantCulture) + ", " + g.ToString("F3", CultureInfo.InvariantCulture) + ", " + b.ToString("F3", CultureInfo.InvariantCulture) + ", " + a.ToString("F3", CultureInfo.InvariantCulture) + ")";
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		public static Color32 Lerp(Color32 x, Color32 y, float t) { t = Mathf.Clamp01(t); return new Color32((byte)(x.r + (y.r - x.r) * t), (byte)(x.g + (y.g - x.g) * t), (byte)(x.b + (y.b - x.b) * t), (byte)(x.a + (y.a - x.a) * t)); }
		public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
	}

	public static class ColorUtility
	{
		static readonly System.Collections.Generic.Dictionary<string, Color> s_names = new System.Collections.Generic.Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", Color.red }, { "cyan", Color.cyan }, { "blue", Color.blue }, { "darkblue", new Color(0f, 0f, 160f / 255f) }, { "lightblue", new Color(173f / 255f, 216f / 255f, 230f / 255f) },
			{ "purple", new Color(128f / 255f, 0f, 128f / 255f) }, { "yellow", new Color(1f, 1f, 0f) }, { "lime", Color.green }, { "fuchsia", Color.magenta }, { "magenta", Color.magenta },
			{ "white", Color.white }, { "silver", new Color(192f / 255f, 192f / 255f, 192f / 255f) }, { "grey", new Color(128f / 255f, 128f / 255f, 128f / 255f) }, { "gray", new Color(128f / 255f, 128f / 255f, 128f / 255f) },
			{ "black", Color.black }, { "orange", new Color(1f, 165f / 255f, 0f) }, { "brown", new Color(165f / 255f, 42f / 255f, 42f / 255f) }, { "maroon", new Color(128f / 255f, 0f, 0f) },
			{ "green", new Color(0f, 128f / 255f, 0f) }, { "olive", new Color(128f / 255f, 128f / 255f, 0f) }, { "navy", new Color(0f, 0f, 128f / 255f) }, { "teal", new Color(0f, 128f / 255f, 128f / 255f) }, { "aqua", Color.cyan },
		};
		public static bool TryParseHtmlString(string s, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(s)) return false;
			if (s[0] != '#') { if (s_names.TryGetValue(s, out Color c)) { color = c; return true; } return false; }
			string h = s.Substring(1);
			if (!uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
			switch (h.Length)
			{
				case 3: color = new Color(((v >> 8) & 15) * 17 / 255f, ((v >> 4) & 15) * 17 / 255f, (v & 15) * 17 / 255f, 1f); return true;
				case 4: color = new Color(((v >> 12) & 15) * 17 / 255f, ((v >> 8) & 15) * 17 / 255f, ((v >> 4) & 15) * 17 / 255f, (v & 15) * 17 / 255f); return true;
				case 6: color = new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, 255); return true;
				case 8: color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v); return true;
				default: return false;
			}
		}
		public static string ToHtmlStringRGB(Color c) { Color32 k = c; return k.r.ToString("X2") + k.g.ToString("X2") + k.b.ToString("X2"); }
		public static string ToHtmlStringRGBA(Color c) { Color32 k = c; return k.r.ToString("X2") + k.g.ToString("X2") + k.b.ToString("X2") + k.a.ToString("X2"); }
	}
}
