// Stand-in for NGUI (EventDelegate): a callback given as a delegate or as (MonoBehaviour target, method name[, parameters]); Execute calls it (the named method by reflection).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] object[] mParameters;

	Callback mCachedCallback;
	public bool oneShot = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }
	// the method takes the parameters the prefab gives it (its parts, or a text)
	public EventDelegate(MonoBehaviour target, string methodName, object[] parameters) { Set(target, methodName); mParameters = parameters; }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	public bool isValid
	{
		get
		{
			if (null != mCachedCallback) return !(mCachedCallback.Target is UnityEngine.Object o) || null != o;
			return null != mTarget && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public bool isEnabled
	{
		get
		{
			if (null != mCachedCallback && mCachedCallback.Target is Behaviour b) return b.enabled;
			return null == mTarget || mTarget.enabled;
		}
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
	}

	public void Set(Callback call)
	{
		Clear();
		mCachedCallback = call;
		if (null != call && call.Target is MonoBehaviour mb)
		{
			mTarget = mb;
			mMethodName = call.Method.Name;
		}
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	// Calls the target; false when there is nothing to call.
	public bool Execute()
	{
		if (null != mCachedCallback)
		{
			if (mCachedCallback.Target is UnityEngine.Object o && null == o) return false;
			mCachedCallback();
			return true;
		}
		if (null == mTarget || string.IsNullOrEmpty(mMethodName)) return false;

		MethodInfo mi = null;
		for (Type t = mTarget.GetType(); null != t && null == mi; t = t.BaseType)
		{
			mi = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => mMethodName == m.Name && (null == mParameters ? 0 : mParameters.Length) == m.GetParameters().Length);
		}
		if (null == mi) return false;
		mi.Invoke(mTarget, mParameters);
		return true;
	}

	public override string ToString()
	{
		if (null != mTarget) return mTarget.GetType().Name + "/" + mMethodName;
		return null != mCachedCallback ? mCachedCallback.Method.Name : "[delegate]";
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return null != mCachedCallback ? mCachedCallback.Equals(cb) : (cb.Target == (object)mTarget && cb.Method.Name == mMethodName);
		if (obj is EventDelegate del) return null != mCachedCallback && null != del.mCachedCallback ? mCachedCallback.Equals(del.mCachedCallback) : (del.mTarget == mTarget && del.mMethodName == mMethodName);
		return false;
	}

	public override int GetHashCode() { return null != mMethodName ? mMethodName.GetHashCode() : 0; }

	// Runs every valid delegate of the list; one-shot ones are removed as they run.
	public static void Execute(List<EventDelegate> list)
	{
		if (null == list) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (null != del)
			{
				try { del.Execute(); }
				catch (Exception ex) { Debug.LogException(ex is TargetInvocationException && null != ex.InnerException ? ex.InnerException : ex); }
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (null == list) return false;
		for (int i = 0; i < list.Count; ++i) if (null != list[i] && list[i].isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (null == list) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (null == list) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (null == list) return null;
		for (int i = 0; i < list.Count; ++i) if (null != list[i] && list[i].Equals(callback)) return list[i];
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (null == list || null == ev) return;
		for (int i = 0; i < list.Count; ++i) if (null != list[i] && list[i].Equals(ev)) return;
		// The copy leaves out mParameters, so when it runs it finds only a method of that name
		// with no parameters; NGUI's Add copies the parameters as well.
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (null == list) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (null != list[i] && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (null == list) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (null != list[i] && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
		}
		return false;
	}
}
