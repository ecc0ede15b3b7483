/*
 * Gives lazy, buffer-backed views and hand-written formatters for three serialized record types,
 * each object laid out as a header followed by its members. The header holds a 4-byte total size,
 * a 4-byte last member index and one 4-byte offset per member. Each formatter's Deserialize reads
 * the size and wraps the bytes in an object segment without parsing members. The segment then
 * reads or writes each fixed-size member by index through ObjectSegmentHelper, recording writes in
 * a child DirtyTracker. On Serialize, a segment with no pending changes copies its original bytes
 * back out, while any other object is rebuilt member by member in index order.
 */
using System;
using System.Collections.Generic;

namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    /// <summary>
    /// Overrides every S_Buff property so that each one reads from or writes to the wrapped byte
    /// range instead of a field. Index 0 is id and index 6 is endTimestamp, and the wire format
    /// relies on that order.
    /// </summary>
    public class S_BuffObjectSegment<TTypeResolver> : global::SAData.S_Buff, ZeroFormatter.Segments.IZeroFormatterSegment
        where TTypeResolver : ZeroFormatter.Formatters.ITypeResolver, new()
    {
        /// <summary>
        /// The serialized bytes of this one object, with its size header at Offset. The array is
        /// shared with the caller's buffer.
        /// </summary>
        readonly System.ArraySegment<byte> __originalBytes;
        /// <summary>
        /// Child of the tracker passed in, so a write here marks this segment dirty and can also be
        /// seen by the owner of the parent tracker.
        /// </summary>
        readonly global::ZeroFormatter.DirtyTracker __tracker;
        /// <summary>
        /// Last member index actually stored in the bytes, read from the header. It can be lower
        /// than the 6 this class declares if the data holds fewer members.
        /// </summary>
        readonly int __binaryLastIndex;
        /// <summary>
        /// Built from the stored last index and the declared last index. When it is non-null,
        /// Serialize takes the rebuild path even if no property was set.
        /// </summary>
        readonly byte[] __extraFixedBytes;

        /// <summary>
        /// Byte width of each member by index: six ints and one float, all 4 bytes, so every member
        /// here is fixed-length.
        /// </summary>
        static readonly int[] __elementSizes = new [] { 4, 4, 4, 4, 4, 4, 4 };

        /// <summary>
        /// Expects originalBytes to start at this object's size header. The constructor reads only
        /// the header, and members are decoded later on access.
        /// </summary>
        public S_BuffObjectSegment(global::ZeroFormatter.DirtyTracker dirtyTracker, System.ArraySegment<byte> originalBytes)
        {
            var originArray = originalBytes.Array;
            this.__originalBytes = originalBytes;
            // The child tracker is stored, so the parent tracker is not used after this line.
            this.__tracker = dirtyTracker = dirtyTracker.CreateChild();

            // The header's second int, 4 bytes past the size field, is the stored last index. For
            // a full S_Buff it reads 6.
            this.__binaryLastIndex = global::ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref originArray, originalBytes.Offset + 4);
            this.__extraFixedBytes = global::ZeroFormatter.Segments.ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 6, __elementSizes);
        }

        public override int id
        {
            // Reads the 4 bytes for member 0 at the position given by its header offset, or reads
            // from __extraFixedBytes when the stored data ends before this index.
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 0, __binaryLastIndex, __extraFixedBytes, __tracker); }
            // Writes the new value for index 0 and notifies __tracker. After any set,
            // CanDirectCopy returns false.
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 0, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int itemID
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 1, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 1, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int costumeID
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 2, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 2, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int costumeLevel
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 3, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 3, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override float buffValue
        {
            // The only float member. It is still 4 bytes, so its width in __elementSizes matches
            // the int members.
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, float>(__originalBytes, 4, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, float>(__originalBytes, 4, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int beginTimestamp
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 5, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 5, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int endTimestamp
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 6, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 6, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        /// <summary>
        /// True until any property setter on this segment marks the tracker dirty. Callers can then
        /// reuse the original bytes as they are.
        /// </summary>
        public bool CanDirectCopy()
        {
            return !__tracker.IsDirty;
        }

        /// <summary>
        /// Returns the wrapped range itself, not a copy, so changes to the underlying array show
        /// through it.
        /// </summary>
        public System.ArraySegment<byte> GetBufferReference()
        {
            return __originalBytes;
        }

        /// <summary>
        /// Returns the number of bytes written at offset. The array is passed by ref so helper
        /// calls may replace it with a larger one.
        /// </summary>
        public int Serialize(ref byte[] targetBytes, int offset)
        {
            // Rebuilding is needed when a value changed, or when the stored data lacks some
            // members, because the output must carry all seven.
            if (__extraFixedBytes != null || __tracker.IsDirty)
            {
                var startOffset = offset;
        
                // Skips the header to reach the first member: 4 (size) + 4 (last index) + 7
                // members × 4 (offset table) = 36 bytes.
                offset += 36;
                // Each call writes one member at the current offset, records that position in the
                // header's offset table relative to startOffset, and returns its width. The index
                // order 0..6 must not change.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 0, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 1, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 2, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 3, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, float>(ref targetBytes, startOffset, offset, 4, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 5, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 6, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
        
                // Fills in the total size (offset − startOffset) and last index 6 in the header.
                // The result is this object's byte count.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref targetBytes, startOffset, offset, 6);
            }
            else
            {        
                // No changes and nothing missing, so the original bytes are copied out unchanged,
                // header included.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.DirectCopyAll(__originalBytes, ref targetBytes, offset);
            }
        }
    }
    /// <summary>
    /// Converts S_RandomItem to and from the object layout. Deserialize returns a lazy
    /// S_RandomItemObjectSegment, and Serialize accepts either such a segment or a plain instance.
    /// </summary>
    public class S_RandomItemFormatter<TTypeResolver> : ZeroFormatter.Formatters.Formatter<TTypeResolver, global::SAData.S_RandomItem>
        where TTypeResolver : ZeroFormatter.Formatters.ITypeResolver, new()
    {
        public S_RandomItemFormatter()
        {
        }

        /// <summary>
        /// Null means the encoded size varies per value, so callers must use the count returned by
        /// Serialize.
        /// </summary>
        public override int? GetLength()
        {
            return null;
        }

        public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_RandomItem value)
        {
            // A value that came from Deserialize is a segment. Letting it serialize itself keeps
            // the direct-copy path for unchanged data.
            var segment = value as global::ZeroFormatter.Segments.IZeroFormatterSegment;
            if (segment != null)
            {
                return segment.Serialize(ref bytes, offset);
            }
            else
            {
                // Null is encoded as a bare size field of -1, 4 bytes in all, which Deserialize
                // turns back into null.
                if (value == null)
                {
                    return global::ZeroFormatter.Internal.BinaryUtil.WriteInt32(ref bytes, offset, -1);
                }

                var startOffset = offset;
        
                // Header room for three members: 4 + 4 + 3 × 4 = 20 bytes.
                offset += 20;
                // Each member is written through the resolver's formatter for its type at indices
                // 0, 1 and 2, matching the indices S_RandomItemObjectSegment reads.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 0, value.buffID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 1, value.itemID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 2, value.timestamp);
        
                // The last index is 2 because there are three members. The return value is the
                // full byte count including the header.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 2);
            }
        }
        /// <summary>
        /// byteSize reports how many bytes this value takes from offset, so a caller reading a
        /// sequence can step past it.
        /// </summary>
        public override global::SAData.S_RandomItem Deserialize(ref byte[] bytes, int offset, global::ZeroFormatter.DirtyTracker tracker, out int byteSize)
        {
            byteSize = ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref bytes, offset);
            // Reads -1 as null. Only the 4-byte marker is consumed, so byteSize is reset from -1
            // to 4.
            if (byteSize == -1)
            {
                byteSize = 4;
                return null;
            }

            // The segment covers exactly byteSize bytes from offset and keeps a reference to the
            // caller's array. Later writes to that array change what the segment reads.
            return new global::ZeroFormatter.DynamicObjectSegments.SAData.S_RandomItemObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
        }
    }

    /// <summary>
    /// Lazy view of a serialized S_RandomItem, built the same way as S_BuffObjectSegment but with
    /// three int members: buffID, itemID and timestamp at indices 0 to 2.
    /// </summary>
    public class S_RandomItemObjectSegment<TTypeResolver> : global::SAData.S_RandomItem, ZeroFormatter.Segments.IZeroFormatterSegment
        where TTypeResolver : ZeroFormatter.Formatters.ITypeResolver, new()
    {
        readonly System.ArraySegment<byte> __originalBytes;
        readonly global::ZeroFormatter.DirtyTracker __tracker;
        readonly int __binaryLastIndex;
        readonly byte[] __extraFixedBytes;

        /// <summary>
        /// Three 4-byte members, so every property is read at a fixed width.
        /// </summary>
        static readonly int[] __elementSizes = new [] { 4, 4, 4 };

        public S_RandomItemObjectSegment(global::ZeroFormatter.DirtyTracker dirtyTracker, System.ArraySegment<byte> originalBytes)
        {
            var originArray = originalBytes.Array;
            this.__originalBytes = originalBytes;
            // Writes through the properties below mark only this child tracker directly.
            this.__tracker = dirtyTracker = dirtyTracker.CreateChild();

            // Stored last index from the header. For a complete record it is 2.
            this.__binaryLastIndex = global::ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref originArray, originalBytes.Offset + 4);
            // The declared last index 2 is compared with the stored one. A non-null result means
            // some members are missing from the data, and those are served from these bytes.
            this.__extraFixedBytes = global::ZeroFormatter.Segments.ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 2, __elementSizes);
        }

        public override int buffID
        {
            // The getter reads member 0, buffID, from the bytes or from __extraFixedBytes. Nothing
            // is cached on the object, so every read decodes again.
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 0, __binaryLastIndex, __extraFixedBytes, __tracker); }
            // The setter goes through the tracker, so afterwards Serialize rebuilds rather than
            // copying.
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 0, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int itemID
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 1, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 1, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        public override int timestamp
        {
            get { return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, int>(__originalBytes, 2, __binaryLastIndex, __extraFixedBytes, __tracker); }
            set { global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, int>(__originalBytes, 2, __binaryLastIndex, __extraFixedBytes, value, __tracker); }
        }

        /// <summary>
        /// Tells callers whether GetBufferReference can be emitted as is.
        /// </summary>
        public bool CanDirectCopy()
        {
            return !__tracker.IsDirty;
        }

        public System.ArraySegment<byte> GetBufferReference()
        {
            return __originalBytes;
        }

        /// <summary>
        /// Same rule as S_BuffObjectSegment: copy when unchanged and complete, otherwise rebuild
        /// all three members.
        /// </summary>
        public int Serialize(ref byte[] targetBytes, int offset)
        {
            if (__extraFixedBytes != null || __tracker.IsDirty)
            {
                var startOffset = offset;
        
                // 20 bytes of header: the size field, the last index and three offset slots.
                offset += 20;
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 0, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 1, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, int>(ref targetBytes, startOffset, offset, 2, __binaryLastIndex, __originalBytes, __extraFixedBytes, __tracker);
        
                // The last index is written as 2, so a rebuilt record always declares all three
                // members.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref targetBytes, startOffset, offset, 2);
            }
            else
            {        
                // Copies __originalBytes to targetBytes at offset and returns its length.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.DirectCopyAll(__originalBytes, ref targetBytes, offset);
            }
        }
    }
    /// <summary>
    /// Formatter for S_Player, a record with 29 members at indices 0 to 28. Some members are
    /// variable-length (lists and nested records), so every member is written through its own
    /// formatter.
    /// </summary>
    public class S_PlayerFormatter<TTypeResolver> : ZeroFormatter.Formatters.Formatter<TTypeResolver, global::SAData.S_Player>
        where TTypeResolver : ZeroFormatter.Formatters.ITypeResolver, new()
    {
        public S_PlayerFormatter()
        {
        }

        public override int? GetLength()
        {
            return null;
        }

        /// <summary>
        /// Returns bytes written. A null value takes 4 bytes, and anything else takes the header
        /// plus every member.
        /// </summary>
        public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_Player value)
        {
            var segment = value as global::ZeroFormatter.Segments.IZeroFormatterSegment;
            if (segment != null)
            {
                // A deserialized player keeps its own wire form, so it is copied or rebuilt by its
                // segment rather than re-encoded from properties here.
                return segment.Serialize(ref bytes, offset);
            }
            else
            {
                if (value == null)
                {
                    return global::ZeroFormatter.Internal.BinaryUtil.WriteInt32(ref bytes, offset, -1);
                }

                var startOffset = offset;
        
                // Header size for 29 members: 4 + 4 + 29 × 4 = 124 bytes.
                offset += 124;
                // The first two members are nested records handled by their own formatters. The
                // return value advances offset by however many bytes they took.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 0, value.pos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Quaternion>(ref bytes, startOffset, offset, 1, value.rot);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 2, value.hp);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 3, value.mp);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 4, value.mpUseTimestamp);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 5, value.sp);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, float>(ref bytes, startOffset, offset, 6, value.moveSpeed);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, float>(ref bytes, startOffset, offset, 7, value.rotateSpeed);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 8, value.respawnTimestamp);
                // The list of S_Buff goes through the resolver's list formatter, which in turn
                // uses a formatter for S_Buff. Its length depends on the item count.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, List<global::SAData.S_Buff>>(ref bytes, startOffset, offset, 9, value.listBuff);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 10, value.likePoint);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 11, value.repairItemID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 12, value.weaponID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 13, value.weaponLevel);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 14, value.weaponChangeID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 15, value.weaponChangeLevel);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 16, value.weaponChangeEndTime);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 17, value.weaponChangeSeed);
                // bool members go through the same helper, so their width comes from the bool
                // formatter and is not assumed to be 4.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, bool>(ref bytes, startOffset, offset, 18, value.enableWeaponChange);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 19, value.charSkillChargeTime);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 20, value.getWeaponChangeItemCount);
                // The list of S_RandomItem at index 21. Each item that is already an
                // S_RandomItemObjectSegment serializes itself through
                // S_RandomItemFormatter.Serialize.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, List<global::SAData.S_RandomItem>>(ref bytes, startOffset, offset, 21, value.listGetRandomItem);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 22, value.targetBeginPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 23, value.targetEndPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, float>(ref bytes, startOffset, offset, 24, value.targetTime);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, float>(ref bytes, startOffset, offset, 25, value.targetDuration);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, float>(ref bytes, startOffset, offset, 26, value.targetMaxHeight);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, int>(ref bytes, startOffset, offset, 27, value.targetPriority);
                // Index 28 is the last member. Any member added later must take index 29 and raise
                // both the header size and the WriteSize argument.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, bool>(ref bytes, startOffset, offset, 28, value.isTargetPos);
        
                // Writes the total size and last index 28 into the header.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 28);
            }
        }
        public override global::SAData.S_Player Deserialize(ref byte[] bytes, int offset, global::ZeroFormatter.DirtyTracker tracker, out int byteSize)
        {
            byteSize = ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref bytes, offset);
            if (byteSize == -1)
            {
                byteSize = 4;
                return null;
            }

            // Wraps the byte range in S_PlayerObjectSegment with the caller's tracker, so the
            // player's members are decoded only when read.
            return new global::ZeroFormatter.DynamicObjectSegments.SAData.S_PlayerObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
        }
    }
}
