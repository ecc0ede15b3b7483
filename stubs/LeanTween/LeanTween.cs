// Stand-in for LeanTween (tweens, LTDescr, LeanTweenType): moveLocalX/Y, move/moveLocal, rotate, scale, alpha, value and cancel; tweens run over Time each frame on a hidden runner object and call their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
	easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc,
	easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, easeShake,
	punch, once, clamp, pingPong, animationCurve
}

// One tween: what it changes, over how long, with which ease, and what it calls.
public class LTDescr
{
	internal enum Kind { MoveX, MoveY, MoveZ, Move, MoveLocal, MoveLocalX, MoveLocalY, MoveLocalZ, Rotate, RotateLocal, RotateAroundZ, Scale, ScaleX, ScaleY, Alpha, Value }

	static int g_nextId = 1;

	public int id;
	public GameObject gameObject;
	public Transform trans;
	public float time;
	public float delay;
	public float passed;
	public bool useEstimatedTime;
	public bool toggle = true;
	public LeanTweenType tweenType = LeanTweenType.linear;
	public LeanTweenType loopType = LeanTweenType.once;
	public int loopCount = 0;
	public AnimationCurve animationCurve;
	public Vector3 from;
	public Vector3 to;

	internal Kind kind;
	internal bool started;
	internal int direction = 1;
	internal Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;
	internal Action<float> onUpdateFloat;
	internal Action<Vector3> onUpdateVector3;
	internal Action onStart;

	internal LTDescr(Kind kind, GameObject go, float time)
	{
		this.id = g_nextId++;
		this.kind = kind;
		this.gameObject = go;
		this.trans = null != go ? go.transform : null;
		this.time = time;
	}

	public int uniqueId { get { return id; } }

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setTime(float time) { this.time = time; return this; }
	public LTDescr setEase(LeanTweenType easeType) { tweenType = easeType; return this; }
	public LTDescr setEase(AnimationCurve curve) { animationCurve = curve; tweenType = LeanTweenType.animationCurve; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { useEstimatedTime = useUnScaledTime; return this; }
	public LTDescr setFrom(Vector3 from) { this.from = from; started = true; return this; }
	public LTDescr setFrom(float from) { this.from = new Vector3(from, 0f, 0f); started = true; return this; }
	public LTDescr setTo(Vector3 to) { this.to = to; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam) { onCompleteObject = onComplete; this.onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
	public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }
	public LTDescr setLoopPingPong(int loops) { loopType = LeanTweenType.pingPong; loopCount = 0 == loops ? -1 : loops * 2; return this; }
	public LTDescr setLoopClamp() { return setLoopClamp(-1); }
	public LTDescr setLoopClamp(int loops) { loopType = LeanTweenType.clamp; loopCount = 0 == loops ? -1 : loops; return this; }
	public LTDescr setLoopOnce() { loopType = LeanTweenType.once; loopCount = 0; return this; }
	public LTDescr setRepeat(int repeat) { loopCount = repeat; if (LeanTweenType.once == loopType) loopType = LeanTweenType.clamp; return this; }
	public LTDescr pause() { toggle = false; return this; }
	public LTDescr resume() { toggle = true; return this; }

	// Reads the start value from the target when the tween begins (after its delay).
	internal void Begin()
	{
		started = true;
		if (null == trans) return;
		switch (kind)
		{
			case Kind.MoveX: case Kind.MoveY: case Kind.MoveZ: case Kind.Move: from = trans.position; break;
			case Kind.MoveLocal: case Kind.MoveLocalX: case Kind.MoveLocalY: case Kind.MoveLocalZ: from = trans.localPosition; break;
			case Kind.Rotate:
				from = trans.eulerAngles;
				to = new Vector3(LeanTween.closestRot(from.x, to.x), LeanTween.closestRot(from.y, to.y), LeanTween.closestRot(from.z, to.z));
				break;
			case Kind.RotateLocal:
				from = trans.localEulerAngles;
				to = new Vector3(LeanTween.closestRot(from.x, to.x), LeanTween.closestRot(from.y, to.y), LeanTween.closestRot(from.z, to.z));
				break;
			case Kind.RotateAroundZ: from = Vector3.zero; break;
			case Kind.Scale: case Kind.ScaleX: case Kind.ScaleY: from = trans.localScale; break;
			case Kind.Alpha:
				{
					// Alpha reads and writes the NGUI UIRect alpha of the object, starting from 1
					// when it has none; LeanTween's alpha instead changes the color of the
					// object's renderer material.
					UIRect rect = gameObject.GetComponent<UIRect>();
					from = new Vector3(null != rect ? rect.alpha : 1f, 0f, 0f);
				}
				break;
		}
	}

	float LastAngle;

	// Sets the target for the eased ratio (0..1).
	internal void Apply(float ratio)
	{
		float t = LeanTween.ease(tweenType, animationCurve, ratio);
		Vector3 v = from + (to - from) * t;
		if (Kind.Value == kind)
		{
			if (null != onUpdateFloat) onUpdateFloat(v.x);
			if (null != onUpdateVector3) onUpdateVector3(v);
			return;
		}
		if (null == trans) return;
		Vector3 p;
		switch (kind)
		{
			case Kind.MoveX: p = trans.position; p.x = v.x; trans.position = p; break;
			case Kind.MoveY: p = trans.position; p.y = v.x; trans.position = p; break;
			case Kind.MoveZ: p = trans.position; p.z = v.x; trans.position = p; break;
			case Kind.Move: trans.position = v; break;
			case Kind.MoveLocal: trans.localPosition = v; break;
			case Kind.MoveLocalX: p = trans.localPosition; p.x = v.x; trans.localPosition = p; break;
			case Kind.MoveLocalY: p = trans.localPosition; p.y = v.x; trans.localPosition = p; break;
			case Kind.MoveLocalZ: p = trans.localPosition; p.z = v.x; trans.localPosition = p; break;
			case Kind.Rotate: trans.eulerAngles = v; break;
			case Kind.RotateLocal: trans.localEulerAngles = v; break;
			case Kind.RotateAroundZ:
				trans.Rotate(0f, 0f, v.x - LastAngle);
				LastAngle = v.x;
				break;
			case Kind.Scale: trans.localScale = v; break;
			case Kind.ScaleX: p = trans.localScale; p.x = v.x; trans.localScale = p; break;
			case Kind.ScaleY: p = trans.localScale; p.y = v.x; trans.localScale = p; break;
			case Kind.Alpha:
				{
					UIRect rect = gameObject.GetComponent<UIRect>();
					if (null != rect) rect.alpha = v.x;
				}
				break;
		}
		if (null != onUpdateFloat) onUpdateFloat(t);
	}

	// Advances by dt; true when the tween is over.
	internal bool Step(float dt)
	{
		if (!toggle) return false;
		if (null != trans && null == gameObject) return true;
		if (0f < delay)
		{
			delay -= dt;
			if (0f < delay) return false;
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			Begin();
			if (null != onStart) onStart();
		}
		passed += dt * direction;
		bool end = time <= 0f || (1 == direction ? passed >= time : passed <= 0f);
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		Apply(ratio);
		if (!end) return false;

		if (LeanTweenType.once != loopType && 0 != loopCount)
		{
			if (0 < loopCount) --loopCount;
			if (LeanTweenType.pingPong == loopType) direction = -direction;
			else passed = 0f;
			if (0 != loopCount) return false;
		}

		if (null != onComplete) onComplete();
		if (null != onCompleteObject) onCompleteObject(onCompleteParam);
		return true;
	}
}

// The hidden object whose Update runs the tweens.
public class LeanTweenRunner : MonoBehaviour
{
	protected virtual void Update() { LeanTween.update(); }
}

public static class LeanTween
{
	/// <summary>
	/// Tweens sit in an unbounded list here, so any number can run at once, while LeanTween keeps a
	/// fixed number of slots (400 unless init is given another count) and logs an error when they
	/// run out.
	/// </summary>
	static List<LTDescr> g_tweens = new List<LTDescr>();
	static LeanTweenRunner g_runner;
	static int g_lastFrame = -1;

	public static int tweensRunning { get { return g_tweens.Count; } }

	public static void init()
	{
		if (null != g_runner) return;
		GameObject go = new GameObject("~LeanTween");
		g_runner = go.AddComponent<LeanTweenRunner>();
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	// Steps every tween once per frame; finished ones are dropped after their callbacks.
	public static void update()
	{
		if (g_lastFrame == Time.frameCount) return;
		g_lastFrame = Time.frameCount;
		LTDescr[] list = g_tweens.ToArray();
		for (int i = 0; i < list.Length; ++i)
		{
			LTDescr d = list[i];
			if (!g_tweens.Contains(d)) continue;
			bool done;
			try { done = d.Step(d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime); }
			catch (Exception ex) { Debug.LogException(ex); done = true; }
			if (done) g_tweens.Remove(d);
		}
	}

	static LTDescr Add(LTDescr d)
	{
		init();
		g_tweens.Add(d);
		return d;
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject go, Vector3 to, float time)
	{
		LTDescr d = new LTDescr(kind, go, time);
		d.to = to;
		return Add(d);
	}

	public static LTDescr moveX(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveX, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveY(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveY, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveZ(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveZ, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr move(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Move, go, to, time); }
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.MoveLocal, go, to, time); }
	public static LTDescr moveLocalX(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalX, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveLocalY(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveLocalZ(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalZ, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr rotate(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Rotate, go, to, time); }
	public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.RotateLocal, go, to, time); }
	public static LTDescr rotateAroundZ(GameObject go, float add, float time) { return Add(LTDescr.Kind.RotateAroundZ, go, new Vector3(add, 0f, 0f), time); }
	public static LTDescr scale(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, go, to, time); }
	public static LTDescr scaleX(GameObject go, float to, float time) { return Add(LTDescr.Kind.ScaleX, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr scaleY(GameObject go, float to, float time) { return Add(LTDescr.Kind.ScaleY, go, new Vector3(to, 0f, 0f), time); }
	public static LTDescr alpha(GameObject go, float to, float time) { return Add(LTDescr.Kind.Alpha, go, new Vector3(to, 0f, 0f), time); }

	public static LTDescr value(GameObject go, float from, float to, float time)
	{
		LTDescr d = Add(LTDescr.Kind.Value, go, new Vector3(to, 0f, 0f), time);
		d.setFrom(from);
		return d;
	}

	public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(go, from, to, time).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value(GameObject go, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = Add(LTDescr.Kind.Value, go, to, time);
		d.setFrom(from);
		return d;
	}

	public static void cancel(GameObject go) { cancel(go, false); }

	// Drops the object's tweens (with callComplete, their completion callbacks run first).
	public static void cancel(GameObject go, bool callComplete)
	{
		for (int i = g_tweens.Count - 1; i >= 0; --i)
		{
			LTDescr d = g_tweens[i];
			if (d.gameObject != go) continue;
			g_tweens.RemoveAt(i);
			if (callComplete && null != d.onComplete) d.onComplete();
		}
	}

	public static void cancel(int uniqueId)
	{
		for (int i = g_tweens.Count - 1; i >= 0; --i) if (g_tweens[i].id == uniqueId) g_tweens.RemoveAt(i);
	}

	/// <summary>
	/// go is ignored and the tween is matched by id alone, unlike LeanTween, which also checks that
	/// the tween with that id belongs to go.
	/// </summary>
	public static void cancel(GameObject go, int uniqueId) { cancel(uniqueId); }

	public static void cancelAll() { g_tweens.Clear(); }

	public static bool isTweening(GameObject go)
	{
		for (int i = 0; i < g_tweens.Count; ++i) if (g_tweens[i].gameObject == go) return true;
		return false;
	}

	public static bool isTweening(int uniqueId)
	{
		for (int i = 0; i < g_tweens.Count; ++i) if (g_tweens[i].id == uniqueId) return true;
		return false;
	}

	public static LTDescr descr(int uniqueId)
	{
		for (int i = 0; i < g_tweens.Count; ++i) if (g_tweens[i].id == uniqueId) return g_tweens[i];
		return null;
	}

	// The target angle moved by whole turns to be the nearest one to from.
	public static float closestRot(float from, float to)
	{
		float minusWhole = 0f - (360f - to);
		float plusWhole = 360f + to;
		float toDiffAbs = Mathf.Abs(to - from);
		float minusDiff = Mathf.Abs(minusWhole - from);
		float plusDiff = Mathf.Abs(plusWhole - from);
		if (toDiffAbs < minusDiff && toDiffAbs < plusDiff) return to;
		return minusDiff < plusDiff ? minusWhole : plusWhole;
	}

	// The eased value (0..1) for the ratio (0..1).
	public static float ease(LeanTweenType type, AnimationCurve curve, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case LeanTweenType.animationCurve: return null != curve ? curve.Evaluate(t) : t;
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
			case LeanTweenType.easeInQuart: return t * t * t * t;
			case LeanTweenType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
			case LeanTweenType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
			case LeanTweenType.easeInQuint: return t * t * t * t * t;
			case LeanTweenType.easeOutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
			case LeanTweenType.easeInOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
			case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case LeanTweenType.easeInExpo: return 0f == t ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case LeanTweenType.easeOutExpo: return 1f == t ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case LeanTweenType.easeInOutExpo: if (0f == t || 1f == t) return t; return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case LeanTweenType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
			case LeanTweenType.easeInOutCirc: return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
			case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case LeanTweenType.easeInOutBack: { const float s2 = s * 1.525f; if (t < 0.5f) return 0.5f * (4f * t * t * ((s2 + 1f) * 2f * t - s2)); float u = 2f * t - 2f; return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f); }
			case LeanTweenType.easeOutBounce: return BounceOut(t);
			case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * BounceOut(2f * t - 1f) + 0.5f;
			case LeanTweenType.easeInElastic: return 0f == t || 1f == t ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * Mathf.PI / 3f));
			case LeanTweenType.easeOutElastic: return 0f == t || 1f == t ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			case LeanTweenType.easeInOutElastic:
				if (0f == t || 1f == t) return t;
				return t < 0.5f
					? -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f))
					: 0.5f * Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f)) + 1f;
			case LeanTweenType.easeSpring: return Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t;
			// punch and easeShake fall here and move linearly to the target, while LeanTween
			// drives them with built-in curves that swing back to the start.
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
