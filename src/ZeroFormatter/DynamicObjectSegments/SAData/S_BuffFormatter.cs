/*
 * Converts S_Buff values to and from the ZeroFormatter object layout. Serialize handles three
 * cases. A value that is already a segment serializes itself. A null value is written as a 4-byte
 * -1. Any other value gets a header reserved first, then its seven members id through endTimestamp
 * are written at indices 0 to 6 through ObjectSegmentHelper. Deserialize reads the leading size,
 * maps -1 back to null, and otherwise wraps that many bytes, together with the caller's
 * DirtyTracker, in S_BuffObjectSegment instead of copying members out.
 */
using System;
using System.Linq;
using ZeroFormatter.Formatters;
using ZeroFormatter.Internal;
using ZeroFormatter.Segments;
using System.Runtime.CompilerServices;
using ZeroFormatter;

#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CS0649 // Filed is never assigned is invoker helpers
#pragma warning disable CS0169 // no used members in IL2CPP environment.


namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    using global::System;
    using global::ZeroFormatter.Formatters;
    using global::ZeroFormatter.Internal;
    using global::ZeroFormatter.Segments;
    using global::SAData;

    /// <summary>Dynamic generated formatter.</summary>
    public class S_BuffFormatter<TTypeResolver> : Formatter<TTypeResolver, global::SAData.S_Buff>
        where TTypeResolver : ITypeResolver, new()
    {
        
        /// <summary>Formatter constructor.</summary>
        public S_BuffFormatter()
        {
        }
        
            /// <summary>Get maximum length of binary by schema, if can calculate.</summary>
            public override int? GetLength()
            {
                // Null means no length is reported up front; Serialize's return value gives the
                // real byte count instead.
                return default(int?);
            }
            
            /// <summary>Serialize to binary.</summary>
            public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_Buff value)
            {
                // A value that implements IZeroFormatterSegment writes itself, so its own buffer
                // and state decide the output rather than the member-by-member path below.
                var segment = value as global::ZeroFormatter.Segments.IZeroFormatterSegment;
                if (segment != null) return segment.Serialize(ref bytes, offset);
                // The as-cast above also yields null for a null value, so null reaches this branch
                // and is stored as the 4-byte marker -1 that Deserialize recognises.
                if (value == null)
                {
                    global::ZeroFormatter.Internal.BinaryUtil.WriteInt32(ref bytes, offset, -1);
                    return 4;
                }

                var startOffset = offset;
                // Skips the header: 8 bytes for the size and last-index integers plus one 4-byte
                // offset slot for each of the 7 indices, so 8 + 28 = 36 bytes come before the
                // first member.
                offset += (8 + 4 * 7);

                // Each call writes one member at offset and is given startOffset and the index so
                // its position can be filed in the header. It returns the bytes used, which moves
                // offset past the member. The index given to each member fixes its slot, so
                // reordering them changes the binary layout.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 0, value.id);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 1, value.itemID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 2, value.costumeID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 3, value.costumeLevel);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 4, value.buffValue);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 5, value.beginTimestamp);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 6, value.endTimestamp);
                // Fills in the header with the size and last index 6, and returns the bytes
                // written from startOffset as this method's result.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 6);
            }

            /// <summary>Deserialize from binary.</summary>
            public override global::SAData.S_Buff Deserialize(ref byte[] bytes, int offset, global::ZeroFormatter.DirtyTracker tracker, out int byteSize)
            {
                // The leading 4 bytes hold either the whole record's size, header included, or the
                // -1 null marker.
                byteSize = global::ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref bytes, offset);
                if (byteSize == -1)
                {
                    // The null marker itself occupies 4 bytes, so the caller still advances past
                    // it.
                    byteSize = 4;
                    return null;
                }

                // No members are decoded here; the object is built over the byteSize-long slice of
                // the same array and the caller's tracker, and byteSize tells the caller how far
                // to advance.
                return new SAData.S_BuffObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
            }
    }
}
