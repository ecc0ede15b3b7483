/*
 * Writes and reads SAData.S_ItemBox in ZeroFormatter's object layout. The layout is a header
 * (total size, last index, one offset per member) followed by members at indexes 0 to 7. Serialize
 * either hands the work to a value that is already an object segment, or writes each member
 * through the type resolver. Deserialize does not decode members itself; it wraps the byte slice
 * in S_ItemBoxObjectSegment.
 */
namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;
    using global::ZeroFormatter;
    using global::ZeroFormatter.Formatters;
    using global::ZeroFormatter.Internal;
    using global::ZeroFormatter.Segments;

    public class S_ItemBoxFormatter<TTypeResolver> : global::ZeroFormatter.Formatters.Formatter<TTypeResolver, global::SAData.S_ItemBox>
          where TTypeResolver : global::ZeroFormatter.Formatters.ITypeResolver, new()
    {
        public S_ItemBoxFormatter()
        {
        }

        /// <summary>
        /// Returning null marks the type as variable length: the encoded size depends on member
        /// contents and on the null marker.
        /// </summary>
        public override global::System.Int32? GetLength()
        {
            return default(global::System.Int32?);
        }

        public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_ItemBox value)
        {
            // A value produced by Deserialize is an object segment, so its own Serialize decides
            // how its bytes are written.
            var segment = value as global::ZeroFormatter.Segments.IZeroFormatterSegment;
            if (segment != null)
            {
                return segment.Serialize(ref bytes, offset);
            }
            else if (value == null)
            {
                // Null is encoded as a lone Int32 of -1 in the size slot, which Deserialize checks
                // for.
                BinaryUtil.WriteInt32(ref bytes, offset, -1);
                return 4;
            }
            else
            {
                var startOffset = offset;
                // Reserves the header: 4 bytes size, 4 bytes last index and 8 offsets of 4 bytes
                // for indexes 0 to 7, so 4 + 4 + 32 = 40.
                offset += 40;
                // Members go in index order 0 to 7. Each call gets startOffset and its index for
                // the header entry, and returns the bytes it wrote.
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 0, value.pos);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Quaternion>(ref bytes, startOffset, offset, 1, value.rot);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 2, value.index);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 3, value.itemBoxID);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 4, value.itemID);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 5, value.hp);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 6, value.createItemBoxTimestamp);
                offset += ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 7, value.posIndex);
                // The last index passed here, 7, must match the highest member index written
                // above.
                return ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 7);
            }
        }

        public override global::SAData.S_ItemBox Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
        {
            // The first Int32 is either the object's total byte size or -1 for null.
            byteSize = BinaryUtil.ReadInt32(ref bytes, offset);
            if (byteSize != -1)
            {
                return new global::ZeroFormatter.DynamicObjectSegments.SAData.S_ItemBoxObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
            }
            else
            {
                // The null marker takes only its 4 bytes, so that is how far the caller must
                // advance.
                byteSize = 4;
                return null;
            }
        }
    }
}
