/*
 * Converts S_Bullet values to and from the ZeroFormatter object layout and supplies
 * S_BulletObjectSegment, the S_Bullet subclass that Deserialize returns over the raw bytes. The
 * formatter reserves a header of 24 offset slots, then writes the members at indices 0 to 23.
 * Deserialize reads only the leading size and hands the slice and the caller's DirtyTracker to the
 * segment. The segment decodes its six vector and quaternion members up front into fields, while
 * every other member is read and written through ObjectSegmentHelper on each access. Serializing a
 * segment again copies its original bytes unless it was marked dirty or holds extra fixed-length
 * storage; in that case it rebuilds the formatter's layout.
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
    public class S_BulletFormatter<TTypeResolver> : Formatter<TTypeResolver, global::SAData.S_Bullet>
        where TTypeResolver : ITypeResolver, new()
    {
        
        /// <summary>Formatter constructor.</summary>
        public S_BulletFormatter()
        {
        }
        
            /// <summary>Get maximum length of binary by schema, if can calculate.</summary>
            public override int? GetLength()
            {
                // Null means no size is promised before writing; Serialize's return value gives
                // the real count.
                return default(int?);
            }
            
            /// <summary>Serialize to binary.</summary>
            public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_Bullet value)
            {
                // A deserialized S_BulletObjectSegment lands here, since it is both an S_Bullet
                // and a segment. It serializes itself, which may copy its original bytes directly
                // instead of re-encoding each member.
                var segment = value as global::ZeroFormatter.Segments.IZeroFormatterSegment;
                if (segment != null) return segment.Serialize(ref bytes, offset);
                // Null also passes the as-cast as null and is encoded as the 4-byte -1 marker,
                // which Deserialize turns back into null.
                if (value == null)
                {
                    global::ZeroFormatter.Internal.BinaryUtil.WriteInt32(ref bytes, offset, -1);
                    return 4;
                }

                var startOffset = offset;
                // Reserves the header: 8 bytes for the size and last-index integers plus 4 bytes
                // per index 0..23, so 8 + 96 = 104 bytes precede pos.
                // S_BulletObjectSegment.Serialize uses the same constant when it rebuilds this
                // layout.
                offset += (8 + 4 * 24);

                // Members are written in index order. Each call places its value at offset, is
                // given startOffset and its index so the position can be filed in the header, and
                // returns the bytes used. These index numbers are the ones the segment's
                // constructor, accessors and __elementSizes refer to, so changing one here without
                // the others makes the two sides disagree about where a member lives.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 0, value.pos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Quaternion>(ref bytes, startOffset, offset, 1, value.rot);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 2, value.@index);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 3, value.bulletID);
                // Enum members go through whatever formatter the resolver supplies for their type;
                // __elementSizes gives index 4 a width of 4.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAObject.E_OBJECT>(ref bytes, startOffset, offset, 4, value.targetType);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 5, value.targetIndex);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 6, value.startPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 7, value.moveDir);
                // distance is the only float member and also takes 4 bytes at index 8.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 8, value.distance);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 9, value.targetPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 10, value.senderIndex);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAObject.E_OBJECT>(ref bytes, startOffset, offset, 11, value.sendType);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 12, value.layerMask);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 13, value.damage);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 14, value.summonDamage);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 15, value.heal);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 16, value.skillID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 17, value.charID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 18, value.costumeBuffID);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 19, value.seq);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SACSVSkill.E_TARGET>(ref bytes, startOffset, offset, 20, value.skillTargetType);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Int32>(ref bytes, startOffset, offset, 21, value.buffID);
                // senderTeam is the one member that __elementSizes lists as 1 byte wide, unlike
                // the 4-byte members around it.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::PunTeams.Team>(ref bytes, startOffset, offset, 22, value.senderTeam);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, global::SAData.S_Vector3>(ref bytes, startOffset, offset, 23, value.senderPos);
                // Writes the size and last index 23 into the header and returns the bytes written
                // from startOffset.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 23);
            }

            /// <summary>Deserialize from binary.</summary>
            public override global::SAData.S_Bullet Deserialize(ref byte[] bytes, int offset, global::ZeroFormatter.DirtyTracker tracker, out int byteSize)
            {
                // The first 4 bytes hold the whole record's size, header included, or -1 for null.
                byteSize = global::ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref bytes, offset);
                if (byteSize == -1)
                {
                    // The null marker occupies 4 bytes, so the caller still advances by 4.
                    byteSize = 4;
                    return null;
                }

                // Only the size is decoded here. The segment's constructor reads the last index
                // and the vector and quaternion members from the byteSize-long slice, which is a
                // view over the same array and not a copy.
                return new SAData.S_BulletObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
            }
    }
    
    /// <summary>Dynamic generated lazy deserialize object.</summary>
    public class S_BulletObjectSegment<TTypeResolver> : global::SAData.S_Bullet, global::ZeroFormatter.Segments.IZeroFormatterSegment
        where TTypeResolver : global::ZeroFormatter.Formatters.ITypeResolver, new()
    {
        /// <summary>
        /// Per-index byte widths for indices 0..23, passed to CreateExtraFixedBytes. Zero marks the
        /// six field-backed indices 0, 1, 6, 7, 9 and 23 (vectors and the quaternion), 4 marks the
        /// int, float and enum members, and index 22 (senderTeam) takes 1 byte.
        /// </summary>
        private static readonly int[] __elementSizes = new int[] { 0, 0, 4, 4, 4, 4, 0, 0, 4, 0, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 1, 0 };
        /// <summary>
        /// The slice this object was built over; the fixed-length accessors and the serializer read
        /// it, GetBufferReference exposes it, and a clean Serialize copies it whole.
        /// </summary>
        private readonly global::System.ArraySegment<byte> __originalBytes;
        /// <summary>
        /// Child of the tracker given to the constructor; setters of the field-backed members mark
        /// it dirty, and it is passed to every helper call.
        /// </summary>
        private readonly global::ZeroFormatter.DirtyTracker __tracker;
        /// <summary>
        /// Highest index present in the stored bytes, read from the header at offset 4; every
        /// fixed-length accessor and serializer call receives it alongside the index being
        /// accessed.
        /// </summary>
        private readonly int __binaryLastIndex;
        /// <summary>
        /// Result of CreateExtraFixedBytes. Whenever it is non-null, Serialize rebuilds the record
        /// instead of copying, and the fixed-length helpers receive it next to the original bytes.
        /// </summary>
        private readonly byte[] __extraFixedBytes;

        /// <summary>
        /// Vector and quaternion members are decoded once in the constructor and kept in these
        /// fields, so their getters do no decoding. Setters only replace the field and mark the
        /// tracker dirty, and Serialize writes these fields back out.
        /// </summary>
        private global::SAData.S_Vector3 _pos;
        private global::SAData.S_Quaternion _rot;
        private global::SAData.S_Vector3 _startPos;
        private global::SAData.S_Vector3 _moveDir;
        private global::SAData.S_Vector3 _targetPos;
        private global::SAData.S_Vector3 _senderPos;
        
        /// <summary>Dynamic generated lazy deserialize object constructor.</summary>
        public S_BulletObjectSegment(global::ZeroFormatter.DirtyTracker dirtyTracker, global::System.ArraySegment<byte> originalBytes)
        {
            // Local copy of the backing array because ReadInt32 takes the array by ref.
            var bytes = originalBytes.Array;
            __originalBytes = originalBytes;
            // Everything below works with the child tracker rather than the caller's; the
            // parameter is overwritten with it as well.
            this.__tracker = dirtyTracker = dirtyTracker.CreateChild();
            // The header holds the size at Offset and the last index at Offset + 4, matching the 8
            // bytes the formatter reserves before the offset slots.
            this.__binaryLastIndex = global::ZeroFormatter.Internal.BinaryUtil.ReadInt32(ref bytes, originalBytes.Offset + 4);

            // Built from the stored last index, this schema's last index 23 and the width table; a
            // non-null result later stops Serialize from copying the original bytes.
            this.__extraFixedBytes = global::ZeroFormatter.Segments.ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 23, __elementSizes);

            // Each call decodes the member at its index within this slice, given the stored last
            // index and the child tracker. The indices match those the formatter used when
            // writing.
            this._pos = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 0, __binaryLastIndex, __tracker);
            this._rot = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Quaternion>(originalBytes, 1, __binaryLastIndex, __tracker);
            this._startPos = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 6, __binaryLastIndex, __tracker);
            this._moveDir = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 7, __binaryLastIndex, __tracker);
            this._targetPos = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 9, __binaryLastIndex, __tracker);
            // senderPos sits at index 23, the final slot, so it is decoded last.
            this._senderPos = global::ZeroFormatter.Segments.ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 23, __binaryLastIndex, __tracker);
        }

        public override global::SAData.S_Vector3 pos 
        {
            get 
            {
                // Returns the value decoded in the constructor or the last one assigned.
                return this._pos;
            }
            set 
            { 
                // Marking dirty comes before the assignment. Once the tracker is dirty,
                // CanDirectCopy returns false and Serialize re-encodes every member instead of
                // copying the original bytes.
                this.__tracker.Dirty();
                this._pos = value;
            }
        }
        public override global::SAData.S_Quaternion rot 
        {
            get 
            {
                return this._rot;
            }
            set 
            { 
                // Same pattern as pos: the quaternion at index 1 is cached, and assigning it marks
                // the tracker dirty.
                this.__tracker.Dirty();
                this._rot = value;
            }
        }
        public override System.Int32 index 
        {
            get 
            {
                // Fixed-length members have no field: each get decodes index 2 through the helper
                // from the original slice, the last index and the extra buffer, so repeated reads
                // repeat the decoding.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 2, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                // The setter passes the same arguments as the getter plus the new value.
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 2, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 bulletID 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 3, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 3, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SAObject.E_OBJECT targetType 
        {
            get 
            {
                // E_OBJECT values take the same fixed-length path as the ints; __elementSizes
                // gives index 4 a width of 4.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, global::SAObject.E_OBJECT>(this.__originalBytes, 4, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, global::SAObject.E_OBJECT>(this.__originalBytes, 4, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 targetIndex 
        {
            get 
            {
                // targetIndex sits at index 5, between the enum at 4 and the field-backed startPos
                // at 6.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 5, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 5, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SAData.S_Vector3 startPos 
        {
            get 
            {
                return this._startPos;
            }
            set 
            { 
                this.__tracker.Dirty();
                this._startPos = value;
            }
        }
        public override global::SAData.S_Vector3 moveDir 
        {
            get 
            {
                return this._moveDir;
            }
            set 
            { 
                this.__tracker.Dirty();
                this._moveDir = value;
            }
        }
        public override System.Single distance 
        {
            get 
            {
                // The float at index 8 uses the same fixed-length helper with a width of 4.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 8, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 8, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SAData.S_Vector3 targetPos 
        {
            get 
            {
                return this._targetPos;
            }
            set 
            { 
                this.__tracker.Dirty();
                // Field-backed like pos, so assigning targetPos marks the tracker dirty.
                this._targetPos = value;
            }
        }
        public override System.Int32 senderIndex 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 10, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 10, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SAObject.E_OBJECT sendType 
        {
            get 
            {
                // sendType at index 11 is the second E_OBJECT member and follows the same path as
                // targetType.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, global::SAObject.E_OBJECT>(this.__originalBytes, 11, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, global::SAObject.E_OBJECT>(this.__originalBytes, 11, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 layerMask 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 12, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 12, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 damage 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 13, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 13, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 summonDamage 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 14, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 14, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 heal 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 15, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 15, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 skillID 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 16, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 16, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 charID 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 17, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 17, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 costumeBuffID 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 18, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 18, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 seq 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 19, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 19, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SACSVSkill.E_TARGET skillTargetType 
        {
            get 
            {
                // E_TARGET at index 20 is another 4-byte enum member on the fixed-length path.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, global::SACSVSkill.E_TARGET>(this.__originalBytes, 20, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, global::SACSVSkill.E_TARGET>(this.__originalBytes, 20, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Int32 buffID 
        {
            get 
            {
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 21, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 21, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::PunTeams.Team senderTeam 
        {
            get 
            {
                // senderTeam at index 22 is the one member with a 1-byte width, yet it uses the
                // same fixed-length helper as the rest.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, global::PunTeams.Team>(this.__originalBytes, 22, __binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set 
            { 
                global::ZeroFormatter.Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, global::PunTeams.Team>(this.__originalBytes, 22, __binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override global::SAData.S_Vector3 senderPos 
        {
            get 
            {
                return this._senderPos;
            }
            set 
            { 
                // As with the other field-backed members, the setter marks the tracker dirty so
                // Serialize writes the new vector rather than the stored bytes.
                this.__tracker.Dirty();
                this._senderPos = value;
            }
        }

        public bool CanDirectCopy()
        {
            // True only while no field-backed setter has marked the tracker dirty. It does not
            // consult __extraFixedBytes, which Serialize also checks before copying.
            return !this.__tracker.IsDirty;
        }

        public global::System.ArraySegment<byte> GetBufferReference()
        {
            // Returns the slice the object was built over; ArraySegment refers to the same array
            // rather than copying it.
            return this.__originalBytes;
        }

        /// <summary>
        /// Writes this object at offset in targetBytes and returns the bytes written, either by a
        /// full rebuild or by a straight copy of the original slice.
        /// </summary>
        public int Serialize(ref byte[] targetBytes, int offset)
        {
            // A rebuild is needed when extra fixed-length storage exists or a field-backed member
            // was set; otherwise the stored bytes already describe the object.
            if (this.__extraFixedBytes != null || __tracker.IsDirty)
            {
                var startOffset = offset;
                // Same 104-byte header as S_BulletFormatter.Serialize: 8 bytes plus 24 slots of 4.
                offset += (8 + 4 * 24);

                // Field-backed members are serialized from the cached fields, which hold any
                // values assigned since construction.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 0, this._pos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Quaternion>(ref targetBytes, startOffset, offset, 1, this._rot);
                // Fixed-length members are not held in fields, so each one is serialized by index
                // from the original slice and the extra buffer rather than from a field.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 2, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 3, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, global::SAObject.E_OBJECT>(ref targetBytes, startOffset, offset, 4, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 5, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 6, this._startPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 7, this._moveDir);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 8, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 9, this._targetPos);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 10, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, global::SAObject.E_OBJECT>(ref targetBytes, startOffset, offset, 11, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 12, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 13, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 14, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 15, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 16, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 17, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 18, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 19, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, global::SACSVSkill.E_TARGET>(ref targetBytes, startOffset, offset, 20, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 21, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, global::PunTeams.Team>(ref targetBytes, startOffset, offset, 22, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
                // senderPos at index 23 is the last member, matching the last index passed to
                // WriteSize.
                offset += global::ZeroFormatter.Segments.ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 23, this._senderPos);
                // Fills in the size and last index 23 and returns the total written, the same
                // ending as the formatter's Serialize.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.WriteSize(ref targetBytes, startOffset, offset, 23);
            }
            else
            {
                // Nothing was changed and no extra storage exists, so the original slice is copied
                // to offset in one step and its byte count is returned.
                return global::ZeroFormatter.Segments.ObjectSegmentHelper.DirectCopyAll(this.__originalBytes, ref targetBytes, offset);
            }
        }
    }
}
