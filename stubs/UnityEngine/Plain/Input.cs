// Stand-in for the Unity engine (UnityEngine.Input, Screen): input state that a test or the host sets (mouse, keys, axes, a queue of touch frames), read by the game as Unity's Input; the screen's size and settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
		public float radius { get; set; }
		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this() { this.fingerId = fingerId; this.position = position; rawPosition = position; this.phase = phase; tapCount = 1; pressure = 1f; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	// The "Down"/"Up" of a key or button set between frames is seen during the first frame that asks for it.
	public static class Input
	{
		sealed class Btn { public bool held; public int downFrame = int.MinValue, upFrame = int.MinValue; public bool downPending, upPending; }
		static readonly object s_lock = new object();
		static readonly Dictionary<KeyCode, Btn> s_keys = new Dictionary<KeyCode, Btn>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		/// <summary>
		/// Only these four button names are known here, and GetButton, GetButtonDown and
		/// GetButtonUp return false for any other name, while Unity throws an ArgumentException for
		/// a button that is not set up.
		/// </summary>
		static readonly Dictionary<string, KeyCode> s_buttons = new Dictionary<string, KeyCode> { { "Fire1", KeyCode.LeftControl }, { "Jump", KeyCode.Space }, { "Submit", KeyCode.Return }, { "Cancel", KeyCode.Escape } };
		static readonly Queue<Touch[]> s_touchFrames = new Queue<Touch[]>();
		static Touch[] s_touches = new Touch[0];
		static bool s_touchesQueued;
		static int s_touchFrame = int.MinValue;

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static bool mousePresent { get; set; } = true;
		public static bool touchSupported { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
		public static string inputString { get; set; } = "";
		public static string compositionString { get; set; } = "";
		public static bool imeIsSelected { get; set; }
		public static Vector2 compositionCursorPos { get; set; }
		public static bool backButtonLeavesApp { get; set; }

		static Btn B(KeyCode k) { if (!s_keys.TryGetValue(k, out Btn b)) { b = new Btn(); s_keys[k] = b; } return b; }
		static Btn Bind(KeyCode k)
		{
			Btn b = B(k); int f = Time.frameCount;
			// A press and release set between the same two frames are seen in two frames, down first.
			if (b.downPending) { b.downPending = false; b.downFrame = f; }
			else if (b.upPending && b.downFrame != f) { b.upPending = false; b.upFrame = f; }
			return b;
		}
		// Test/host side: press or release a key (mouse buttons are KeyCode.Mouse0 + n).
		public static void SetKey(KeyCode key, bool down)
		{
			lock (s_lock)
			{
				Btn b = B(key);
				if (down == b.held) return;
				b.held = down;
				if (down) b.downPending = true; else b.upPending = true;
			}
		}
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetAxis(string axisName, float value) { lock (s_lock) s_axes[axisName] = value; }
		// Test/host side: the touches of the coming frames, one array a frame; after the last queued frame the touches are empty again.
		public static void EnqueueTouches(params Touch[] frame) { lock (s_lock) s_touchFrames.Enqueue(frame ?? new Touch[0]); }
		// Test/host side: touches that stay until changed.
		public static void SetTouches(params Touch[] touches) { lock (s_lock) { s_touches = touches ?? new Touch[0]; s_touchesQueued = false; s_touchFrame = Time.frameCount; } }
		public static void ResetInputAxes() { lock (s_lock) { s_axes.Clear(); s_keys.Clear(); } }

		public static bool GetKey(KeyCode key) { lock (s_lock) { Btn b = Bind(key); return b.held || b.upPending; } }
		public static bool GetKeyDown(KeyCode key) { lock (s_lock) return Bind(key).downFrame == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { lock (s_lock) return Bind(key).upFrame == Time.frameCount; }
		public static bool GetKey(string name) => GetKey(ParseKey(name));
		public static bool GetKeyDown(string name) => GetKeyDown(ParseKey(name));
		public static bool GetKeyUp(string name) => GetKeyUp(ParseKey(name));
		static KeyCode ParseKey(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : (KeyCode)char.ToLowerInvariant(name[0]);
			switch (name) { case "escape": return KeyCode.Escape; case "return": case "enter": return KeyCode.Return; case "space": return KeyCode.Space; case "left shift": return KeyCode.LeftShift; case "left ctrl": return KeyCode.LeftControl; case "backspace": return KeyCode.Backspace; case "tab": return KeyCode.Tab; }
			// An unknown key name gives KeyCode.None here, so GetKey and its kin return false,
			// while Unity throws an ArgumentException for a key name it does not know.
			return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
		}
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static bool GetButton(string name) => s_buttons.TryGetValue(name, out KeyCode k) && GetKey(k);
		public static bool GetButtonDown(string name) => s_buttons.TryGetValue(name, out KeyCode k) && GetKeyDown(k);
		public static bool GetButtonUp(string name) => s_buttons.TryGetValue(name, out KeyCode k) && GetKeyUp(k);
		/// <summary>
		/// The value given to SetAxis comes back at once with no smoothing; an axis never set gives
		/// 0 here, while Unity throws an ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			lock (s_lock)
			{
				if (s_axes.TryGetValue(axisName, out float v)) return v;
				if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y * 0.1f;
				return 0f;
			}
		}
		/// <summary>
		/// Only -1, 0 or 1 come back here, even when SetAxis gave a fraction such as 0.4.
		/// </summary>
		public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
		public static bool anyKey { get { lock (s_lock) { foreach (var kv in s_keys) if (kv.Value.held || kv.Value.upPending) return true; return touchCount > 0; } } }
		public static bool anyKeyDown { get { lock (s_lock) { foreach (var k in new List<KeyCode>(s_keys.Keys)) if (Bind(k).downFrame == Time.frameCount) return true; return false; } } }

		static Touch[] Current()
		{
			int f = Time.frameCount;
			if (f != s_touchFrame)
			{
				s_touchFrame = f;
				if (s_touchFrames.Count > 0) { s_touches = s_touchFrames.Dequeue(); s_touchesQueued = true; }
				else if (s_touchesQueued) { s_touches = new Touch[0]; s_touchesQueued = false; }
			}
			return s_touches;
		}
		public static int touchCount { get { lock (s_lock) return Current().Length; } }
		public static Touch[] touches { get { lock (s_lock) return (Touch[])Current().Clone(); } }
		public static Touch GetTouch(int index) { lock (s_lock) { Touch[] t = Current(); if (index < 0 || index >= t.Length) throw new ArgumentException("Index out of bounds."); return t[index]; } }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Rect safeArea => new Rect(0f, 0f, width, height);
		/// <summary>
		/// The refresh rate is always 60 here, whatever the display.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		/// <summary>
		/// The new size takes effect at once here, while Unity applies a resolution change only
		/// when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
	}
}
