// Stand-in for CodeStage AntiCheat (ObscuredTypes: ObscuredInt, ObscuredLong, ObscuredFloat, ObscuredBool, ObscuredString): each keeps its value masked with a per-value key and reads it back; implicit conversions to and from the plain type.
using System;
using System.Threading;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Each obscured value here is only XORed with a key from this counter and kept with no fake
	/// copy. Unlike Anti-Cheat Toolkit, a changed value is never detected and
	/// ObscuredCheatingDetector is never told.
	/// </summary>
	internal static class ObscuredKey
	{
		private static int s_Seed = Environment.TickCount;

		public static int Next()
		{
			int k = Interlocked.Increment(ref s_Seed) * 1103515245 + 12345;
			return 0 == k ? 0x5A5A5A5A : k;
		}
	}

	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		private int m_Key;
		private int m_Hidden;

		public ObscuredInt(int value)
		{
			m_Key = ObscuredKey.Next();
			m_Hidden = value ^ m_Key;
		}

		public int GetDecrypted() { return m_Hidden ^ m_Key; }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
		public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.GetDecrypted() + 1); }
		public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.GetDecrypted() - 1); }
		public bool Equals(ObscuredInt other) { return GetDecrypted() == other.GetDecrypted(); }
		public int CompareTo(ObscuredInt other) { return GetDecrypted().CompareTo(other.GetDecrypted()); }
		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}

	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>
	{
		private long m_Key;
		private long m_Hidden;

		public ObscuredLong(long value)
		{
			m_Key = ((long)ObscuredKey.Next() << 32) | (uint)ObscuredKey.Next();
			m_Hidden = value ^ m_Key;
		}

		public long GetDecrypted() { return m_Hidden ^ m_Key; }
		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.GetDecrypted(); }
		public bool Equals(ObscuredLong other) { return GetDecrypted() == other.GetDecrypted(); }
		public int CompareTo(ObscuredLong other) { return GetDecrypted().CompareTo(other.GetDecrypted()); }
		public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}

	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
	{
		private int m_Key;
		private int m_Hidden;

		public ObscuredFloat(float value)
		{
			m_Key = ObscuredKey.Next();
			m_Hidden = BitConverter.SingleToInt32Bits(value) ^ m_Key;
		}

		public float GetDecrypted() { return BitConverter.Int32BitsToSingle(m_Hidden ^ m_Key); }
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.GetDecrypted(); }
		public bool Equals(ObscuredFloat other) { return GetDecrypted().Equals(other.GetDecrypted()); }
		public int CompareTo(ObscuredFloat other) { return GetDecrypted().CompareTo(other.GetDecrypted()); }
		public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}

	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int m_Key;
		private int m_Hidden;

		public ObscuredBool(bool value)
		{
			m_Key = ObscuredKey.Next();
			m_Hidden = (value ? 1 : 0) ^ m_Key;
		}

		public bool GetDecrypted() { return 0 != (m_Hidden ^ m_Key); }
		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.GetDecrypted(); }
		public bool Equals(ObscuredBool other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}

	/// <summary>A class like the real one: null stays null.</summary>
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly char m_Key;
		private readonly char[] m_Hidden;

		public ObscuredString(string value)
		{
			m_Key = (char)(ObscuredKey.Next() & 0xFFFF | 1);
			m_Hidden = value.ToCharArray();
			for(int i = 0; i < m_Hidden.Length; ++i)
				m_Hidden[i] = (char)(m_Hidden[i] ^ m_Key);
		}

		public string GetDecrypted()
		{
			char[] c = new char[m_Hidden.Length];
			for(int i = 0; i < c.Length; ++i)
				c[i] = (char)(m_Hidden[i] ^ m_Key);
			return new string(c);
		}

		public int Length { get { return m_Hidden.Length; } }
		public static implicit operator ObscuredString(string value) { return null == value ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return null == value ? null : value.GetDecrypted(); }
		public static bool operator ==(ObscuredString a, ObscuredString b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b)); }
		public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }
		public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted(); }
	}
}
