using System;
using System.Collections.Generic;

/// <summary>
/// A value kept masked in memory, so a memory scanner does not find it in clear.
/// Numbers, bools, enums and dates are stored XOR-ed with a key drawn anew on every write;
/// strings are stored as XOR-ed characters; any other type is kept boxed.
///
/// It is a struct so that fields and array elements work unconstructed: default(GCryptValue&lt;T&gt;)
/// reads default(T) ("" for string). The masked value lives in a small shared cell, so a copy
/// (a Dictionary value taken with TryGetValue, a struct passed along) still writes through to the
/// same value once the cell exists, the way the callers use it.
/// </summary>
public struct GCryptValue<T>
{
	private enum E_KIND
	{
		Int32,
		Int64,
		Single,
		Double,
		Boolean,
		Enum,
		DateTime,
		String,
		Other,
	}

	private static readonly E_KIND g_eKind = _GetKind();

	private static E_KIND _GetKind()
	{
		Type type = typeof(T);
		if (type.IsEnum)					return E_KIND.Enum;
		if (type == typeof(int))			return E_KIND.Int32;
		if (type == typeof(long))			return E_KIND.Int64;
		if (type == typeof(float))			return E_KIND.Single;
		if (type == typeof(double))			return E_KIND.Double;
		if (type == typeof(bool))			return E_KIND.Boolean;
		if (type == typeof(DateTime))		return E_KIND.DateTime;
		if (type == typeof(string))			return E_KIND.String;
		return E_KIND.Other;
	}

	/// <summary>
	/// Value read before anything is written: default(T), and "" for string.
	/// </summary>
	private static T defaultValue
	{
		get
		{
			if (E_KIND.String == g_eKind)
				return (T)(object)string.Empty;
			return default(T);
		}
	}

	//------------------------------------------------------------------------------
	// Key source: a xorshift generator of its own, so the engine's seeded Random is not consumed.
	private static ulong g_ulSeed = (ulong)DateTime.UtcNow.Ticks | 1UL;
	private static readonly object g_lock = new object();

	private static long _NextKey()
	{
		lock (g_lock)
		{
			ulong x = g_ulSeed;
			x ^= x << 13;
			x ^= x >> 7;
			x ^= x << 17;
			g_ulSeed = x;
			return (long)x;
		}
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// The shared cell holding the masked value and the change callback.
	/// </summary>
	private sealed class S_Cell
	{
		public bool		IsSet		= false;
		public long		key			= 0;
		public long		masked		= 0;
		public char[]	chars		= null;
		public object	boxed		= null;
		public Action<T> callbackChanged = null;

		public void Set(T v)
		{
			key = _NextKey();
			chars = null;
			boxed = null;
			masked = 0;

			switch (g_eKind)
			{
				case E_KIND.Int32:		masked = (long)(int)(object)v ^ key; break;
				case E_KIND.Int64:		masked = (long)(object)v ^ key; break;
				case E_KIND.Single:		masked = (long)BitConverter.SingleToInt32Bits((float)(object)v) ^ key; break;
				case E_KIND.Double:		masked = BitConverter.DoubleToInt64Bits((double)(object)v) ^ key; break;
				case E_KIND.Boolean:	masked = ((bool)(object)v ? 1L : 0L) ^ key; break;
				case E_KIND.Enum:		masked = Convert.ToInt64(v) ^ key; break;
				case E_KIND.DateTime:	masked = ((DateTime)(object)v).ToBinary() ^ key; break;
				case E_KIND.String:
					{
						string s = (string)(object)v;
						if (null != s)
						{
							chars = new char[s.Length];
							for (int i = 0; i < s.Length; ++i)
							{
								chars[i] = (char)(s[i] ^ (char)(key >> ((i & 3) << 4)));
							}
						}
					}
					break;
				default:				boxed = v; break;
			}
			IsSet = true;
		}

		public T Get()
		{
			if (false == IsSet)
				return defaultValue;

			switch (g_eKind)
			{
				case E_KIND.Int32:		return (T)(object)(int)(masked ^ key);
				case E_KIND.Int64:		return (T)(object)(masked ^ key);
				case E_KIND.Single:		return (T)(object)BitConverter.Int32BitsToSingle((int)(masked ^ key));
				case E_KIND.Double:		return (T)(object)BitConverter.Int64BitsToDouble(masked ^ key);
				case E_KIND.Boolean:	return (T)(object)(0 != (masked ^ key));
				case E_KIND.Enum:		return (T)Enum.ToObject(typeof(T), masked ^ key);
				case E_KIND.DateTime:	return (T)(object)DateTime.FromBinary(masked ^ key);
				case E_KIND.String:
					{
						// A null string reads as "", like an unset one.
						if (null == chars)
							return defaultValue;

						char[] arr = new char[chars.Length];
						for (int i = 0; i < chars.Length; ++i)
						{
							arr[i] = (char)(chars[i] ^ (char)(key >> ((i & 3) << 4)));
						}
						return (T)(object)new string(arr);
					}
				default:				return (T)boxed;
			}
		}
	}

	private S_Cell m_cell;

	public GCryptValue(T value)
	{
		m_cell = new S_Cell();
		m_cell.Set(value);
	}

	/// <summary>
	/// Writing fires callbackChanged with the new value.
	/// </summary>
	public T value
	{
		get
		{
			return (null == m_cell) ? defaultValue : m_cell.Get();
		}
		set
		{
			if (null == m_cell)
			{
				m_cell = new S_Cell();
			}
			m_cell.Set(value);

			if (null != m_cell.callbackChanged)
			{
				m_cell.callbackChanged(value);
			}
		}
	}

	/// <summary>
	/// Called with the new value on every write of value.
	/// </summary>
	public Action<T> callbackChanged
	{
		get
		{
			return (null == m_cell) ? null : m_cell.callbackChanged;
		}
		set
		{
			if (null == m_cell)
			{
				if (null == value)
					return;
				m_cell = new S_Cell();
			}
			m_cell.callbackChanged = value;
		}
	}

	public static implicit operator T(GCryptValue<T> cv)
	{
		return cv.value;
	}

	public static implicit operator GCryptValue<T>(T value)
	{
		return new GCryptValue<T>(value);
	}

	public override string ToString()
	{
		T v = value;
		return (null == v) ? string.Empty : v.ToString();
	}

	public override bool Equals(object obj)
	{
		if (obj is GCryptValue<T>)
			return EqualityComparer<T>.Default.Equals(value, ((GCryptValue<T>)obj).value);
		if (obj is T)
			return EqualityComparer<T>.Default.Equals(value, (T)obj);
		return false;
	}

	public override int GetHashCode()
	{
		T v = value;
		return (null == v) ? 0 : v.GetHashCode();
	}
}
