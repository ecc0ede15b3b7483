// Stand-in for ZeroFormatter (segments): the helpers the generated lazy objects call to read, write and copy their fields in place.
using System;
using ZeroFormatter.Formatters;
using ZeroFormatter.Internal;

namespace ZeroFormatter.Segments
{
	/// <summary>An object read lazily from a byte buffer; it writes itself back.</summary>
	public interface IZeroFormatterSegment
	{
		bool CanDirectCopy();
		ArraySegment<byte> GetBufferReference();
		int Serialize(ref byte[] targetBytes, int offset);
	}

	/// <summary>
	/// Object layout: [int byteSize][int lastIndex][int offset of field 0 .. lastIndex][field data].
	/// Field offsets are relative to the start of the object, so an object's bytes can be copied
	/// anywhere unchanged. Fields are written in index order.
	///
	/// Extra fixed bytes (fields this schema has but the stored data lacks) hold one int per
	/// missing index (binaryLastIndex+1 .. schemaLastIndex) giving where its value sits in the same
	/// array, then the values.
	/// </summary>
	public static class ObjectSegmentHelper
	{
		static int ReadFieldOffset(ArraySegment<byte> originalBytes, int index)
		{
			var array = originalBytes.Array;
			return BinaryUtil.ReadInt32(ref array, originalBytes.Offset + 8 + 4 * index);
		}

		static void WriteFieldOffset(ref byte[] bytes, int startOffset, int offset, int index)
		{
			BinaryUtil.WriteInt32(ref bytes, startOffset + 8 + 4 * index, offset - startOffset);
		}

		static int ExtraPosition(byte[] extraBytes, int index, int binaryLastIndex)
		{
			return BinaryUtil.ReadInt32(ref extraBytes, 4 * (index - binaryLastIndex - 1));
		}

		/// <summary>Writes the total size and last index into the header; returns the size.</summary>
		public static int WriteSize(ref byte[] bytes, int startOffset, int lastOffset, int lastIndex)
		{
			var size = lastOffset - startOffset;
			BinaryUtil.EnsureCapacity(ref bytes, startOffset, size);
			BinaryUtil.WriteInt32(ref bytes, startOffset, size);
			BinaryUtil.WriteInt32(ref bytes, startOffset + 4, lastIndex);
			return size;
		}

		public static int SerializeFromFormatter<TTypeResolver, T>(ref byte[] bytes, int startOffset, int offset, int index, T value)
			where TTypeResolver : ITypeResolver, new()
		{
			WriteFieldOffset(ref bytes, startOffset, offset, index);
			return Formatter<TTypeResolver, T>.Default.Serialize(ref bytes, offset, value);
		}

		public static int SerializeSegment<TTypeResolver, T>(ref byte[] targetBytes, int startOffset, int offset, int index, T segment)
			where TTypeResolver : ITypeResolver, new()
		{
			WriteFieldOffset(ref targetBytes, startOffset, offset, index);
			return Formatter<TTypeResolver, T>.Default.Serialize(ref targetBytes, offset, segment);
		}

		public static int SerializeCacheSegment<TTypeResolver, T>(ref byte[] targetBytes, int startOffset, int offset, int index, ref CacheSegment<TTypeResolver, T> segment)
			where TTypeResolver : ITypeResolver, new()
		{
			WriteFieldOffset(ref targetBytes, startOffset, offset, index);
			return segment.Serialize(ref targetBytes, offset);
		}

		/// <summary>Copies a fixed-size field from the stored bytes (or the extra bytes).</summary>
		public static int SerializeFixedLength<TTypeResolver, T>(ref byte[] targetBytes, int startOffset, int offset, int index, int lastIndex, ArraySegment<byte> originalBytes, byte[] extraBytes, DirtyTracker tracker)
			where TTypeResolver : ITypeResolver, new()
		{
			WriteFieldOffset(ref targetBytes, startOffset, offset, index);
			var length = Formatter<TTypeResolver, T>.Default.GetLength();
			if (length == null) throw new InvalidOperationException("ZeroFormatter: " + typeof(T).FullName + " is not fixed length");
			BinaryUtil.EnsureCapacity(ref targetBytes, offset, length.Value);
			if (index <= lastIndex)
			{
				Buffer.BlockCopy(originalBytes.Array, originalBytes.Offset + ReadFieldOffset(originalBytes, index), targetBytes, offset, length.Value);
			}
			else if (extraBytes != null)
			{
				Buffer.BlockCopy(extraBytes, ExtraPosition(extraBytes, index, lastIndex), targetBytes, offset, length.Value);
			}
			else
			{
				Array.Clear(targetBytes, offset, length.Value);
			}
			return length.Value;
		}

		public static T GetFixedProperty<TTypeResolver, T>(ArraySegment<byte> bytes, int index, int lastIndex, byte[] extraBytes, DirtyTracker tracker)
			where TTypeResolver : ITypeResolver, new()
		{
			int size;
			if (index <= lastIndex)
			{
				var array = bytes.Array;
				return Formatter<TTypeResolver, T>.Default.Deserialize(ref array, bytes.Offset + ReadFieldOffset(bytes, index), tracker, out size);
			}
			if (extraBytes == null) return default(T);
			return Formatter<TTypeResolver, T>.Default.Deserialize(ref extraBytes, ExtraPosition(extraBytes, index, lastIndex), tracker, out size);
		}

		/// <summary>Writes a fixed-size field in place and marks the object changed.</summary>
		public static void SetFixedProperty<TTypeResolver, T>(ArraySegment<byte> bytes, int index, int lastIndex, byte[] extraBytes, T value, DirtyTracker tracker)
			where TTypeResolver : ITypeResolver, new()
		{
			if (index <= lastIndex)
			{
				var array = bytes.Array;
				Formatter<TTypeResolver, T>.Default.Serialize(ref array, bytes.Offset + ReadFieldOffset(bytes, index), value);
			}
			else if (extraBytes != null)
			{
				Formatter<TTypeResolver, T>.Default.Serialize(ref extraBytes, ExtraPosition(extraBytes, index, lastIndex), value);
			}
			tracker.Dirty();
		}

		/// <summary>Reads a field that is itself an object (lazy view over the same buffer).</summary>
		public static T DeserializeSegment<TTypeResolver, T>(ArraySegment<byte> originalBytes, int index, int lastIndex, DirtyTracker tracker)
			where TTypeResolver : ITypeResolver, new()
		{
			if (index > lastIndex) return default(T);
			var array = originalBytes.Array;
			int size;
			return Formatter<TTypeResolver, T>.Default.Deserialize(ref array, originalBytes.Offset + ReadFieldOffset(originalBytes, index), tracker, out size);
		}

		/// <summary>The bytes of one field (empty segment when the stored data lacks it).</summary>
		public static ArraySegment<byte> GetSegment(ArraySegment<byte> originalBytes, int index, int lastIndex, DirtyTracker tracker)
		{
			if (index > lastIndex) return default(ArraySegment<byte>);
			var start = ReadFieldOffset(originalBytes, index);
			var end = index == lastIndex ? originalBytes.Count : ReadFieldOffset(originalBytes, index + 1);
			return new ArraySegment<byte>(originalBytes.Array, originalBytes.Offset + start, end - start);
		}

		/// <summary>Null when the stored data has every field of the schema.</summary>
		public static byte[] CreateExtraFixedBytes(int binaryLastIndex, int schemaLastIndex, int[] elementSizes)
		{
			if (binaryLastIndex >= schemaLastIndex) return null;
			var first = binaryLastIndex + 1;
			var count = schemaLastIndex - binaryLastIndex;
			var total = 4 * count;
			for (int i = first; i <= schemaLastIndex; i++)
			{
				total += elementSizes[i];
			}
			var extra = new byte[total];
			var pos = 4 * count;
			for (int i = first; i <= schemaLastIndex; i++)
			{
				BinaryUtil.WriteInt32(ref extra, 4 * (i - first), pos);
				pos += elementSizes[i];
			}
			return extra;
		}

		public static int DirectCopyAll(ArraySegment<byte> originalBytes, ref byte[] targetBytes, int targetOffset)
		{
			var count = originalBytes.Count;
			BinaryUtil.EnsureCapacity(ref targetBytes, targetOffset, count);
			Buffer.BlockCopy(originalBytes.Array, originalBytes.Offset, targetBytes, targetOffset, count);
			return count;
		}
	}

	/// <summary>
	/// A variable-size field (list, dictionary, array, string) kept as its stored bytes until first
	/// read. Once read, the value may be changed in place by the caller, so the owner is marked
	/// changed and the value is written through its formatter from then on.
	/// </summary>
	public sealed class CacheSegment<TTypeResolver, T>
		where TTypeResolver : ITypeResolver, new()
	{
		readonly DirtyTracker tracker;
		readonly ArraySegment<byte> originalBytes;
		T cached;
		bool isCached;

		public CacheSegment(DirtyTracker tracker, ArraySegment<byte> originalBytes)
		{
			this.tracker = tracker;
			this.originalBytes = originalBytes;
		}

		public T Value
		{
			get
			{
				if (!isCached)
				{
					if (originalBytes.Array != null)
					{
						var array = originalBytes.Array;
						int size;
						cached = Formatter<TTypeResolver, T>.Default.Deserialize(ref array, originalBytes.Offset, tracker, out size);
					}
					isCached = true;
					if (cached != null && !(cached is string))
					{
						tracker.Dirty();
					}
				}
				return cached;
			}
			set
			{
				tracker.Dirty();
				cached = value;
				isCached = true;
			}
		}

		public int Serialize(ref byte[] targetBytes, int offset)
		{
			if (!isCached && originalBytes.Array != null)
			{
				return ObjectSegmentHelper.DirectCopyAll(originalBytes, ref targetBytes, offset);
			}
			return Formatter<TTypeResolver, T>.Default.Serialize(ref targetBytes, offset, Value);
		}
	}
}
