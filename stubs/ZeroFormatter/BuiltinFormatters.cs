// Stand-in for ZeroFormatter (built-in formatters): primitives, strings, enums, arrays, lists, dictionaries, and [ZeroFormattable] classes by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ZeroFormatter.Comparers;
using ZeroFormatter.Internal;
using ZeroFormatter.Segments;

namespace ZeroFormatter.Formatters
{
	public class Int32Formatter<TTypeResolver> : Formatter<TTypeResolver, int> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 4; }
		public override int Serialize(ref byte[] bytes, int offset, int value) { return BinaryUtil.WriteInt32(ref bytes, offset, value); }
		public override int Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 4; return BinaryUtil.ReadInt32(ref bytes, offset); }
	}

	public class Int16Formatter<TTypeResolver> : Formatter<TTypeResolver, short> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 2; }
		public override int Serialize(ref byte[] bytes, int offset, short value) { return BinaryUtil.WriteInt16(ref bytes, offset, value); }
		public override short Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 2; return BinaryUtil.ReadInt16(ref bytes, offset); }
	}

	public class Int64Formatter<TTypeResolver> : Formatter<TTypeResolver, long> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 8; }
		public override int Serialize(ref byte[] bytes, int offset, long value) { return BinaryUtil.WriteInt64(ref bytes, offset, value); }
		public override long Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 8; return BinaryUtil.ReadInt64(ref bytes, offset); }
	}

	public class ByteFormatter<TTypeResolver> : Formatter<TTypeResolver, byte> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 1; }
		public override int Serialize(ref byte[] bytes, int offset, byte value) { return BinaryUtil.WriteByte(ref bytes, offset, value); }
		public override byte Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 1; return BinaryUtil.ReadByte(ref bytes, offset); }
	}

	public class SByteFormatter<TTypeResolver> : Formatter<TTypeResolver, sbyte> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 1; }
		public override int Serialize(ref byte[] bytes, int offset, sbyte value) { return BinaryUtil.WriteSByte(ref bytes, offset, value); }
		public override sbyte Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 1; return BinaryUtil.ReadSByte(ref bytes, offset); }
	}

	public class UInt16Formatter<TTypeResolver> : Formatter<TTypeResolver, ushort> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 2; }
		public override int Serialize(ref byte[] bytes, int offset, ushort value) { return BinaryUtil.WriteUInt16(ref bytes, offset, value); }
		public override ushort Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 2; return BinaryUtil.ReadUInt16(ref bytes, offset); }
	}

	public class UInt32Formatter<TTypeResolver> : Formatter<TTypeResolver, uint> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 4; }
		public override int Serialize(ref byte[] bytes, int offset, uint value) { return BinaryUtil.WriteUInt32(ref bytes, offset, value); }
		public override uint Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 4; return BinaryUtil.ReadUInt32(ref bytes, offset); }
	}

	public class UInt64Formatter<TTypeResolver> : Formatter<TTypeResolver, ulong> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 8; }
		public override int Serialize(ref byte[] bytes, int offset, ulong value) { return BinaryUtil.WriteUInt64(ref bytes, offset, value); }
		public override ulong Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 8; return BinaryUtil.ReadUInt64(ref bytes, offset); }
	}

	public class SingleFormatter<TTypeResolver> : Formatter<TTypeResolver, float> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 4; }
		public override int Serialize(ref byte[] bytes, int offset, float value) { return BinaryUtil.WriteSingle(ref bytes, offset, value); }
		public override float Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 4; return BinaryUtil.ReadSingle(ref bytes, offset); }
	}

	public class DoubleFormatter<TTypeResolver> : Formatter<TTypeResolver, double> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 8; }
		public override int Serialize(ref byte[] bytes, int offset, double value) { return BinaryUtil.WriteDouble(ref bytes, offset, value); }
		public override double Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 8; return BinaryUtil.ReadDouble(ref bytes, offset); }
	}

	public class BooleanFormatter<TTypeResolver> : Formatter<TTypeResolver, bool> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 1; }
		public override int Serialize(ref byte[] bytes, int offset, bool value) { return BinaryUtil.WriteBoolean(ref bytes, offset, value); }
		public override bool Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 1; return BinaryUtil.ReadBoolean(ref bytes, offset); }
	}

	public class CharFormatter<TTypeResolver> : Formatter<TTypeResolver, char> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return 2; }
		public override int Serialize(ref byte[] bytes, int offset, char value) { return BinaryUtil.WriteChar(ref bytes, offset, value); }
		public override char Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 2; return BinaryUtil.ReadChar(ref bytes, offset); }
	}

	/// <summary>DateTime as its 8-byte ToBinary form (ticks and kind).</summary>
	public class DateTimeFormatter<TTypeResolver> : Formatter<TTypeResolver, DateTime> where TTypeResolver : ITypeResolver, new()
	{
		/// <summary>
		/// ZeroFormatter writes a DateTime as 12 bytes (seconds as a long, then nanoseconds as an
		/// int, after converting to UTC). This stub writes the 8-byte ToBinary value and keeps the
		/// Kind, so neither can read the other's DateTime bytes.
		/// </summary>
		public override int? GetLength() { return 8; }
		public override int Serialize(ref byte[] bytes, int offset, DateTime value) { return BinaryUtil.WriteInt64(ref bytes, offset, value.ToBinary()); }
		public override DateTime Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 8; return DateTime.FromBinary(BinaryUtil.ReadInt64(ref bytes, offset)); }
	}

	public class TimeSpanFormatter<TTypeResolver> : Formatter<TTypeResolver, TimeSpan> where TTypeResolver : ITypeResolver, new()
	{
		/// <summary>
		/// ZeroFormatter writes a TimeSpan as 12 bytes (seconds, then nanoseconds); this stub
		/// writes only the 8-byte tick count.
		/// </summary>
		public override int? GetLength() { return 8; }
		public override int Serialize(ref byte[] bytes, int offset, TimeSpan value) { return BinaryUtil.WriteInt64(ref bytes, offset, value.Ticks); }
		public override TimeSpan Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize) { byteSize = 8; return new TimeSpan(BinaryUtil.ReadInt64(ref bytes, offset)); }
	}

	/// <summary>[int byte count, -1 for null][UTF-8 bytes].</summary>
	public class StringFormatter<TTypeResolver> : Formatter<TTypeResolver, string> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, string value)
		{
			if (value == null) return BinaryUtil.WriteInt32(ref bytes, offset, -1);
			BinaryUtil.EnsureCapacity(ref bytes, offset, 4);
			var count = BinaryUtil.WriteString(ref bytes, offset + 4, value);
			BinaryUtil.WriteInt32(ref bytes, offset, count);
			return 4 + count;
		}

		public override string Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			var count = BinaryUtil.ReadInt32(ref bytes, offset);
			if (count == -1)
			{
				byteSize = 4;
				return null;
			}
			byteSize = 4 + count;
			return BinaryUtil.ReadString(ref bytes, offset + 4, count);
		}
	}

	/// <summary>[int length, -1 for null][bytes].</summary>
	public class ByteArrayFormatter<TTypeResolver> : Formatter<TTypeResolver, byte[]> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, byte[] value)
		{
			if (value == null) return BinaryUtil.WriteInt32(ref bytes, offset, -1);
			BinaryUtil.EnsureCapacity(ref bytes, offset, 4 + value.Length);
			BinaryUtil.WriteInt32(ref bytes, offset, value.Length);
			Buffer.BlockCopy(value, 0, bytes, offset + 4, value.Length);
			return 4 + value.Length;
		}

		public override byte[] Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			var length = BinaryUtil.ReadInt32(ref bytes, offset);
			if (length == -1)
			{
				byteSize = 4;
				return null;
			}
			var result = new byte[length];
			Buffer.BlockCopy(bytes, offset + 4, result, 0, length);
			byteSize = 4 + length;
			return result;
		}
	}

	/// <summary>An enum as its underlying integer, in the underlying type's width.</summary>
	public class EnumFormatter<TTypeResolver, T> : Formatter<TTypeResolver, T>
		where TTypeResolver : ITypeResolver, new()
		where T : struct, Enum
	{
		static readonly int size = Unsafe.SizeOf<T>();

		public override int? GetLength() { return size; }

		public override int Serialize(ref byte[] bytes, int offset, T value)
		{
			switch (size)
			{
				case 1: return BinaryUtil.WriteByte(ref bytes, offset, Unsafe.As<T, byte>(ref value));
				case 2: return BinaryUtil.WriteInt16(ref bytes, offset, Unsafe.As<T, short>(ref value));
				case 4: return BinaryUtil.WriteInt32(ref bytes, offset, Unsafe.As<T, int>(ref value));
				default: return BinaryUtil.WriteInt64(ref bytes, offset, Unsafe.As<T, long>(ref value));
			}
		}

		public override T Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			byteSize = size;
			switch (size)
			{
				case 1: { var v = BinaryUtil.ReadByte(ref bytes, offset); return Unsafe.As<byte, T>(ref v); }
				case 2: { var v = BinaryUtil.ReadInt16(ref bytes, offset); return Unsafe.As<short, T>(ref v); }
				case 4: { var v = BinaryUtil.ReadInt32(ref bytes, offset); return Unsafe.As<int, T>(ref v); }
				default: { var v = BinaryUtil.ReadInt64(ref bytes, offset); return Unsafe.As<long, T>(ref v); }
			}
		}
	}

	/// <summary>[bool has value][value].</summary>
	public class NullableFormatter<TTypeResolver, T> : Formatter<TTypeResolver, T?>
		where TTypeResolver : ITypeResolver, new()
		where T : struct
	{
		public override int? GetLength()
		{
			var inner = Formatter<TTypeResolver, T>.Default.GetLength();
			return inner == null ? null : 1 + inner.Value;
		}

		public override int Serialize(ref byte[] bytes, int offset, T? value)
		{
			BinaryUtil.WriteBoolean(ref bytes, offset, value.HasValue);
			var length = GetLength();
			if (value.HasValue)
			{
				return 1 + Formatter<TTypeResolver, T>.Default.Serialize(ref bytes, offset + 1, value.Value);
			}
			if (length != null)
			{
				BinaryUtil.EnsureCapacity(ref bytes, offset, length.Value);
				return length.Value;
			}
			return 1;
		}

		public override T? Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			var has = BinaryUtil.ReadBoolean(ref bytes, offset);
			var length = GetLength();
			if (!has)
			{
				byteSize = length ?? 1;
				return null;
			}
			int size;
			var v = Formatter<TTypeResolver, T>.Default.Deserialize(ref bytes, offset + 1, tracker, out size);
			byteSize = 1 + size;
			return v;
		}
	}

	/// <summary>Shared element loop for the sequence formatters: [int count, -1 for null][elements].</summary>
	internal static class SequenceHelper
	{
		/// <summary>
		/// Every sequence here is written as the count followed by the elements back to back.
		/// ZeroFormatter keeps that layout only for fixed-length elements. For variable-length
		/// elements such as strings it adds a byte size and a per-element offset table, so those
		/// lists do not match the library's bytes.
		/// </summary>
		public static int Write<TTypeResolver, T>(ref byte[] bytes, int offset, IEnumerable<T> value, int count)
			where TTypeResolver : ITypeResolver, new()
		{
			if (value == null) return BinaryUtil.WriteInt32(ref bytes, offset, -1);
			var start = offset;
			offset += BinaryUtil.WriteInt32(ref bytes, offset, count);
			var formatter = Formatter<TTypeResolver, T>.Default;
			foreach (var item in value)
			{
				offset += formatter.Serialize(ref bytes, offset, item);
			}
			return offset - start;
		}

		/// <summary>Reads the elements into add; returns the count (-1 for null).</summary>
		public static int Read<TTypeResolver, T>(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize, Func<int, Action<int, T>> begin)
			where TTypeResolver : ITypeResolver, new()
		{
			var count = BinaryUtil.ReadInt32(ref bytes, offset);
			if (count == -1)
			{
				byteSize = 4;
				return -1;
			}
			var add = begin(count);
			var formatter = Formatter<TTypeResolver, T>.Default;
			var pos = offset + 4;
			for (int i = 0; i < count; i++)
			{
				int size;
				add(i, formatter.Deserialize(ref bytes, pos, tracker, out size));
				pos += size;
			}
			byteSize = pos - offset;
			return count;
		}
	}

	public class ArrayFormatter<TTypeResolver, T> : Formatter<TTypeResolver, T[]> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, T[] value)
		{
			return SequenceHelper.Write<TTypeResolver, T>(ref bytes, offset, value, value == null ? 0 : value.Length);
		}

		public override T[] Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			T[] result = null;
			SequenceHelper.Read<TTypeResolver, T>(ref bytes, offset, tracker, out byteSize, n => { result = new T[n]; return (i, v) => result[i] = v; });
			return result;
		}
	}

	public class CollectionFormatter<TTypeResolver, TElement, TCollection> : Formatter<TTypeResolver, TCollection>
		where TTypeResolver : ITypeResolver, new()
		where TCollection : ICollection<TElement>, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, TCollection value)
		{
			return SequenceHelper.Write<TTypeResolver, TElement>(ref bytes, offset, value, value == null ? 0 : value.Count);
		}

		public override TCollection Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			TCollection result = default(TCollection);
			SequenceHelper.Read<TTypeResolver, TElement>(ref bytes, offset, tracker, out byteSize, n => { result = new TCollection(); return (i, v) => result.Add(v); });
			return result;
		}
	}

	public class InterfaceListFormatter<TTypeResolver, T> : Formatter<TTypeResolver, IList<T>> where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, IList<T> value)
		{
			return SequenceHelper.Write<TTypeResolver, T>(ref bytes, offset, value, value == null ? 0 : value.Count);
		}

		/// <summary>
		/// This returns a plain List&lt;T&gt; filled at once. ZeroFormatter returns a lazy list
		/// segment that reads elements when they are accessed and reports changes through the
		/// DirtyTracker.
		/// </summary>
		public override IList<T> Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			List<T> result = null;
			SequenceHelper.Read<TTypeResolver, T>(ref bytes, offset, tracker, out byteSize, n => { result = new List<T>(n); return (i, v) => result.Add(v); });
			return result;
		}
	}

	/// <summary>ICollection/IEnumerable/IReadOnlyList of T, read back as a List.</summary>
	public class AssignableListFormatter<TTypeResolver, T, TInterface> : Formatter<TTypeResolver, TInterface>
		where TTypeResolver : ITypeResolver, new()
		where TInterface : class, IEnumerable<T>
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, TInterface value)
		{
			var list = value == null ? null : value.ToList();
			return SequenceHelper.Write<TTypeResolver, T>(ref bytes, offset, list, list == null ? 0 : list.Count);
		}

		public override TInterface Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			List<T> result = null;
			SequenceHelper.Read<TTypeResolver, T>(ref bytes, offset, tracker, out byteSize, n => { result = new List<T>(n); return (i, v) => result.Add(v); });
			return result as TInterface;
		}
	}

	/// <summary>[key][value].</summary>
	public class KeyValuePairFormatter<TTypeResolver, TKey, TValue> : Formatter<TTypeResolver, KeyValuePair<TKey, TValue>>
		where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength()
		{
			var k = Formatter<TTypeResolver, TKey>.Default.GetLength();
			var v = Formatter<TTypeResolver, TValue>.Default.GetLength();
			return (k == null || v == null) ? null : k.Value + v.Value;
		}

		public override int Serialize(ref byte[] bytes, int offset, KeyValuePair<TKey, TValue> value)
		{
			var size = Formatter<TTypeResolver, TKey>.Default.Serialize(ref bytes, offset, value.Key);
			size += Formatter<TTypeResolver, TValue>.Default.Serialize(ref bytes, offset + size, value.Value);
			return size;
		}

		public override KeyValuePair<TKey, TValue> Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			int ks, vs;
			var key = Formatter<TTypeResolver, TKey>.Default.Deserialize(ref bytes, offset, tracker, out ks);
			var val = Formatter<TTypeResolver, TValue>.Default.Deserialize(ref bytes, offset + ks, tracker, out vs);
			byteSize = ks + vs;
			return new KeyValuePair<TKey, TValue>(key, val);
		}
	}

	/// <summary>[int count, -1 for null] then key, value for each entry.</summary>
	internal static class DictionaryHelper
	{
		public static int Write<TTypeResolver, TKey, TValue>(ref byte[] bytes, int offset, IDictionary<TKey, TValue> value)
			where TTypeResolver : ITypeResolver, new()
		{
			if (value == null) return BinaryUtil.WriteInt32(ref bytes, offset, -1);
			var start = offset;
			offset += BinaryUtil.WriteInt32(ref bytes, offset, value.Count);
			var kf = Formatter<TTypeResolver, TKey>.Default;
			var vf = Formatter<TTypeResolver, TValue>.Default;
			foreach (var pair in value)
			{
				offset += kf.Serialize(ref bytes, offset, pair.Key);
				offset += vf.Serialize(ref bytes, offset, pair.Value);
			}
			return offset - start;
		}

		public static Dictionary<TKey, TValue> Read<TTypeResolver, TKey, TValue>(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
			where TTypeResolver : ITypeResolver, new()
		{
			var count = BinaryUtil.ReadInt32(ref bytes, offset);
			if (count == -1)
			{
				byteSize = 4;
				return null;
			}
			var result = new Dictionary<TKey, TValue>(count, ZeroFormatterEqualityComparer<TKey>.Default);
			var kf = Formatter<TTypeResolver, TKey>.Default;
			var vf = Formatter<TTypeResolver, TValue>.Default;
			var pos = offset + 4;
			for (int i = 0; i < count; i++)
			{
				int size;
				var key = kf.Deserialize(ref bytes, pos, tracker, out size);
				pos += size;
				var val = vf.Deserialize(ref bytes, pos, tracker, out size);
				pos += size;
				result[key] = val;
			}
			byteSize = pos - offset;
			return result;
		}
	}

	public class DictionaryFormatter<TTypeResolver, TKey, TValue> : Formatter<TTypeResolver, Dictionary<TKey, TValue>>
		where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, Dictionary<TKey, TValue> value)
		{
			return DictionaryHelper.Write<TTypeResolver, TKey, TValue>(ref bytes, offset, value);
		}

		public override Dictionary<TKey, TValue> Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			return DictionaryHelper.Read<TTypeResolver, TKey, TValue>(ref bytes, offset, tracker, out byteSize);
		}
	}

	public class InterfaceDictionaryFormatter<TTypeResolver, TKey, TValue> : Formatter<TTypeResolver, IDictionary<TKey, TValue>>
		where TTypeResolver : ITypeResolver, new()
	{
		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, IDictionary<TKey, TValue> value)
		{
			return DictionaryHelper.Write<TTypeResolver, TKey, TValue>(ref bytes, offset, value);
		}

		public override IDictionary<TKey, TValue> Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			return DictionaryHelper.Read<TTypeResolver, TKey, TValue>(ref bytes, offset, tracker, out byteSize);
		}
	}

	/// <summary>
	/// A [ZeroFormattable] class with no generated formatter: the same layout as the generated ones
	/// ([int size][int last index][int offset per index][fields]), read back eagerly into a new T.
	/// </summary>
	public class ReflectionObjectFormatter<TTypeResolver, T> : Formatter<TTypeResolver, T>
		where TTypeResolver : ITypeResolver, new()
		where T : class, new()
	{
		static readonly PropertyInfo[] byIndex;
		static readonly int lastIndex;

		static ReflectionObjectFormatter()
		{
			var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetCustomAttribute<IgnoreFormatAttribute>(true) == null && p.GetCustomAttribute<IndexAttribute>(true) != null)
				.ToArray();
			lastIndex = props.Length == 0 ? -1 : props.Max(p => p.GetCustomAttribute<IndexAttribute>(true).Index);
			byIndex = new PropertyInfo[lastIndex + 1];
			foreach (var p in props)
			{
				byIndex[p.GetCustomAttribute<IndexAttribute>(true).Index] = p;
			}
		}

		public override int? GetLength() { return null; }

		public override int Serialize(ref byte[] bytes, int offset, T value)
		{
			var segment = value as IZeroFormatterSegment;
			if (segment != null) return segment.Serialize(ref bytes, offset);
			if (value == null) return BinaryUtil.WriteInt32(ref bytes, offset, -1);

			var start = offset;
			offset += 8 + 4 * (lastIndex + 1);
			BinaryUtil.EnsureCapacity(ref bytes, start, offset - start);
			for (int i = 0; i <= lastIndex; i++)
			{
				BinaryUtil.WriteInt32(ref bytes, start + 8 + 4 * i, offset - start);
				var p = byIndex[i];
				if (p == null) continue;
				var f = FormatterFactory.GetBoxed(typeof(TTypeResolver), p.PropertyType);
				offset += f.SerializeBoxed(ref bytes, offset, p.GetValue(value));
			}
			return ObjectSegmentHelper.WriteSize(ref bytes, start, offset, lastIndex);
		}

		public override T Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			byteSize = BinaryUtil.ReadInt32(ref bytes, offset);
			if (byteSize == -1)
			{
				byteSize = 4;
				return null;
			}
			var binaryLastIndex = BinaryUtil.ReadInt32(ref bytes, offset + 4);
			var result = new T();
			for (int i = 0; i <= lastIndex && i <= binaryLastIndex; i++)
			{
				var p = byIndex[i];
				if (p == null || !p.CanWrite) continue;
				var f = FormatterFactory.GetBoxed(typeof(TTypeResolver), p.PropertyType);
				int size;
				var v = f.DeserializeBoxed(ref bytes, offset + BinaryUtil.ReadInt32(ref bytes, offset + 8 + 4 * i), tracker, out size);
				p.SetValue(result, v);
			}
			return result;
		}
	}
}
