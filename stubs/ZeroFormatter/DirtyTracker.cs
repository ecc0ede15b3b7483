// Stand-in for ZeroFormatter (DirtyTracker, ZeroFormatterSerializer): change tracking for lazy segments and the top-level entry points.
using System;
using ZeroFormatter.Formatters;
using ZeroFormatter.Internal;

namespace ZeroFormatter
{
	/// <summary>
	/// Records that a lazily read object was changed. A child's change marks every ancestor too,
	/// so an enclosing object knows it can no longer copy its original bytes.
	/// </summary>
	public class DirtyTracker
	{
		readonly DirtyTracker parent;

		public bool IsDirty { get; private set; }

		public DirtyTracker()
		{
		}

		DirtyTracker(DirtyTracker parent)
		{
			this.parent = parent;
		}

		public void Dirty()
		{
			var t = this;
			while (t != null)
			{
				t.IsDirty = true;
				t = t.parent;
			}
		}

		public DirtyTracker CreateChild()
		{
			return new DirtyTracker(this);
		}
	}

	/// <summary>Serializes through the formatters registered for DefaultResolver.</summary>
	public static class ZeroFormatterSerializer
	{
		public static byte[] Serialize<T>(T obj)
		{
			byte[] bytes = null;
			var size = Formatter<DefaultResolver, T>.Default.Serialize(ref bytes, 0, obj);
			return BinaryUtil.FastCloneWithResize(bytes, size);
		}

		public static int Serialize<T>(ref byte[] bytes, int offset, T obj)
		{
			return Formatter<DefaultResolver, T>.Default.Serialize(ref bytes, offset, obj);
		}

		public static T Deserialize<T>(byte[] bytes)
		{
			int size;
			return Formatter<DefaultResolver, T>.Default.Deserialize(ref bytes, 0, new DirtyTracker(), out size);
		}

		public static T Deserialize<T>(byte[] bytes, int offset)
		{
			int size;
			return Formatter<DefaultResolver, T>.Default.Deserialize(ref bytes, offset, new DirtyTracker(), out size);
		}

		/// <summary>A fresh copy made by serializing and reading back.</summary>
		public static T Convert<T>(T obj)
		{
			return Deserialize<T>(Serialize(obj));
		}
	}
}
