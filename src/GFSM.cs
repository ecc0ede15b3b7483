using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Finite state machine over the enum E. AddState(owner, E.X) binds the owner's OnXEnter,
/// OnXUpdate and OnXExit methods (any visibility, each optional).
/// The machine starts in the enum's first value (value 0), entered on the first Update.
/// state = X asks for a change that the next Update applies (Exit of the old state, Enter of the
/// new, then its Update); stateImmediately = X applies it at once. Both re-enter the state when X
/// is the current one.
/// </summary>
public class GFSM<E> where E : struct
{
	private class S_State
	{
		public Action	enter;
		public Action	update;
		public Action	exit;
	}

	private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	private Dictionary<E, S_State>	m_hashState	= new Dictionary<E, S_State>();
	private E						m_eState	= default(E);
	private E						m_eNext		= default(E);
	private bool					m_IsChange	= true;
	private bool					m_IsEntered	= false;

	/// <summary>
	/// The current state; writing it asks for a change applied on the next Update.
	/// </summary>
	public E state
	{
		get { return m_eState; }
		set
		{
			m_eNext = value;
			m_IsChange = true;
		}
	}

	/// <summary>
	/// Changes the state at once: the old state's Exit, then the new state's Enter.
	/// </summary>
	public E stateImmediately
	{
		set
		{
			m_IsChange = false;
			_Change(value);
		}
	}

	public void AddState(object owner, E eState)
	{
		if (null == owner)
			return;

		string strName = eState.ToString();
		S_State st = new S_State();
		st.enter = _Bind(owner, "On" + strName + "Enter");
		st.update = _Bind(owner, "On" + strName + "Update");
		st.exit = _Bind(owner, "On" + strName + "Exit");
		m_hashState[eState] = st;
	}

	/// <summary>
	/// Applies a pending change, then runs the current state's Update.
	/// </summary>
	public void Update()
	{
		if (m_IsChange)
		{
			m_IsChange = false;
			_Change(m_eNext);
		}

		S_State st = null;
		if (m_hashState.TryGetValue(m_eState, out st) && null != st.update)
		{
			st.update();
		}
	}

	/// <summary>
	/// Back to the first state, to be entered again on the next Update (no Exit is called).
	/// </summary>
	public void Reset()
	{
		m_eState = default(E);
		m_eNext = default(E);
		m_IsChange = true;
		m_IsEntered = false;
	}

	private void _Change(E eNext)
	{
		S_State st = null;
		if (m_IsEntered && m_hashState.TryGetValue(m_eState, out st) && null != st.exit)
		{
			st.exit();
		}

		m_eState = eNext;
		m_IsEntered = true;

		if (m_hashState.TryGetValue(m_eState, out st) && null != st.enter)
		{
			st.enter();
		}
	}

	private static Action _Bind(object owner, string strMethod)
	{
		// Private methods of a base class are only found on the class that declares them.
		for (Type type = owner.GetType(); null != type && typeof(object) != type; type = type.BaseType)
		{
			MethodInfo mi = type.GetMethod(strMethod, FLAGS, null, Type.EmptyTypes, null);
			if (null != mi && typeof(void) == mi.ReturnType)
			{
				return (Action)Delegate.CreateDelegate(typeof(Action), owner, mi);
			}
		}
		return null;
	}
}
