// Stand-in for ZeroFormatter (BinaryUtil): little-endian reads and writes into a growable byte array.
using System;
using System.Buffers.Binary;
using System.Text;

namespace ZeroFormatter.Internal
{
	/// <summary>
	/// Every Write grows the array (through ref) when the value does not fit, and returns the
	/// number of bytes written.
	/// </summary>
	public static class BinaryUtil
	{
		static readonly Encoding Utf8 = new UTF8Encoding(false);

		/// <summary>
		/// When the array is null, this stub allocates at least 256 bytes, while ZeroFormatter
		/// allocates exactly offset + appendLength; growing an existing array works as in the
		/// library, to at least 256 bytes or twice the old length.
		/// </summary>
		public static void EnsureCapacity(ref byte[] bytes, int offset, int appendLength)
		{
			var newLength = offset + appendLength;
			if (bytes == null)
			{
				bytes = new byte[Math.Max(newLength, 256)];
				return;
			}
			var current = bytes.Length;
			if (newLength > current)
			{
				var num = newLength;
				if (num < 256) num = 256;
				if (num < current * 2) num = current * 2;
				FastResize(ref bytes, num);
			}
		}

		public static void FastResize(ref byte[] array, int newSize)
		{
			if (newSize < 0) throw new ArgumentOutOfRangeException("newSize");
			var old = array;
			if (old == null)
			{
				array = new byte[newSize];
				return;
			}
			if (old.Length != newSize)
			{
				var dst = new byte[newSize];
				Buffer.BlockCopy(old, 0, dst, 0, old.Length > newSize ? newSize : old.Length);
				array = dst;
			}
		}

		public static byte[] FastCloneWithResize(byte[] src, int newSize)
		{
			if (newSize < 0) throw new ArgumentOutOfRangeException("newSize");
			var dst = new byte[newSize];
			if (src != null)
			{
				Buffer.BlockCopy(src, 0, dst, 0, src.Length > newSize ? newSize : src.Length);
			}
			return dst;
		}

		public static int WriteBoolean(ref byte[] bytes, int offset, bool value)
		{
			EnsureCapacity(ref bytes, offset, 1);
			bytes[offset] = (byte)(value ? 1 : 0);
			return 1;
		}

		/// <summary>
		/// Reads here go through spans in fixed little-endian order, so an offset past the end
		/// throws ArgumentOutOfRangeException; ZeroFormatter reads through unchecked pointers in
		/// the machine's own byte order.
		/// </summary>
		public static bool ReadBoolean(ref byte[] bytes, int offset)
		{
			return bytes[offset] != 0;
		}

		public static int WriteByte(ref byte[] bytes, int offset, byte value)
		{
			EnsureCapacity(ref bytes, offset, 1);
			bytes[offset] = value;
			return 1;
		}

		public static byte ReadByte(ref byte[] bytes, int offset)
		{
			return bytes[offset];
		}

		public static int WriteSByte(ref byte[] bytes, int offset, sbyte value)
		{
			EnsureCapacity(ref bytes, offset, 1);
			bytes[offset] = (byte)value;
			return 1;
		}

		public static sbyte ReadSByte(ref byte[] bytes, int offset)
		{
			return (sbyte)bytes[offset];
		}

		public static int WriteInt16(ref byte[] bytes, int offset, short value)
		{
			EnsureCapacity(ref bytes, offset, 2);
			BinaryPrimitives.WriteInt16LittleEndian(bytes.AsSpan(offset, 2), value);
			return 2;
		}

		public static short ReadInt16(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(offset, 2));
		}

		public static int WriteUInt16(ref byte[] bytes, int offset, ushort value)
		{
			EnsureCapacity(ref bytes, offset, 2);
			BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(offset, 2), value);
			return 2;
		}

		public static ushort ReadUInt16(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(offset, 2));
		}

		public static int WriteChar(ref byte[] bytes, int offset, char value)
		{
			return WriteUInt16(ref bytes, offset, value);
		}

		public static char ReadChar(ref byte[] bytes, int offset)
		{
			return (char)ReadUInt16(ref bytes, offset);
		}

		public static int WriteInt32(ref byte[] bytes, int offset, int value)
		{
			EnsureCapacity(ref bytes, offset, 4);
			BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(offset, 4), value);
			return 4;
		}

		/// <summary>Writes without growing; the caller knows the space is there.</summary>
		public static void WriteInt32Unsafe(ref byte[] bytes, int offset, int value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(offset, 4), value);
		}

		public static int ReadInt32(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(offset, 4));
		}

		public static int WriteUInt32(ref byte[] bytes, int offset, uint value)
		{
			EnsureCapacity(ref bytes, offset, 4);
			BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(offset, 4), value);
			return 4;
		}

		public static uint ReadUInt32(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan(offset, 4));
		}

		public static int WriteInt64(ref byte[] bytes, int offset, long value)
		{
			EnsureCapacity(ref bytes, offset, 8);
			BinaryPrimitives.WriteInt64LittleEndian(bytes.AsSpan(offset, 8), value);
			return 8;
		}

		public static long ReadInt64(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadInt64LittleEndian(bytes.AsSpan(offset, 8));
		}

		public static int WriteUInt64(ref byte[] bytes, int offset, ulong value)
		{
			EnsureCapacity(ref bytes, offset, 8);
			BinaryPrimitives.WriteUInt64LittleEndian(bytes.AsSpan(offset, 8), value);
			return 8;
		}

		public static ulong ReadUInt64(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadUInt64LittleEndian(bytes.AsSpan(offset, 8));
		}

		public static int WriteSingle(ref byte[] bytes, int offset, float value)
		{
			EnsureCapacity(ref bytes, offset, 4);
			BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(offset, 4), value);
			return 4;
		}

		public static float ReadSingle(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(offset, 4));
		}

		public static int WriteDouble(ref byte[] bytes, int offset, double value)
		{
			EnsureCapacity(ref bytes, offset, 8);
			BinaryPrimitives.WriteDoubleLittleEndian(bytes.AsSpan(offset, 8), value);
			return 8;
		}

		public static double ReadDouble(ref byte[] bytes, int offset)
		{
			return BinaryPrimitives.ReadDoubleLittleEndian(bytes.AsSpan(offset, 8));
		}

		/// <summary>Writes the UTF-8 bytes only (no length) and returns their count.</summary>
		public static int WriteString(ref byte[] bytes, int offset, string value)
		{
			// This reserves room for the exact UTF-8 byte count, where ZeroFormatter reserves the
			// encoding's maximum for the string's length, so the array grows less here.
			var count = Utf8.GetByteCount(value);
			EnsureCapacity(ref bytes, offset, count);
			return Utf8.GetBytes(value, 0, value.Length, bytes, offset);
		}

		public static string ReadString(ref byte[] bytes, int offset, int count)
		{
			return Utf8.GetString(bytes, offset, count);
		}
	}
}
