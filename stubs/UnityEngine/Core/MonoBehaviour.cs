// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions): coroutines and Invoke timers stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
		internal bool m_startPending;

		public bool useGUILayout { get; set; }

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine is only logged here and gives null in this stub, unlike Unity, which
			// throws a NullReferenceException.
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
				return null;
			return PlayerLoop.StartCoroutine(this, e, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutines(this, c => c.m_root == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				PlayerLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			PlayerLoop.StopCoroutines(this, c => c.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, c => true);
		}

		// ---- invoke ----
		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal double m_waitUntil;
		internal int m_waitFrame;
		internal bool m_done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_until;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
			m_until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_until; }
		}

		public override void Reset()
		{
			m_until = Time.realtimeSinceStartup + waitTime;
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;
		bool m_allowSceneActivation = true;

		/// <summary>
		/// A handler added after Complete has already run is never called in this stub, unlike
		/// Unity, which calls a handler at once when it is added to an operation that is already
		/// done.
		/// </summary>
		public event Action<AsyncOperation> completed;

		public virtual bool isDone
		{
			get { return m_isDone; }
		}

		public virtual float progress
		{
			get { return m_progress; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation
		{
			get { return m_allowSceneActivation; }
			set { m_allowSceneActivation = value; }
		}

		internal void Complete()
		{
			if (m_isDone)
				return;
			m_progress = 1f;
			m_isDone = true;
			Action<AsyncOperation> cb = completed;
			if (cb != null)
			{
				try
				{
					cb(this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
