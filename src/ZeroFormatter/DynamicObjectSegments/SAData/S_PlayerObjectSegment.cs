/*
 * Exposes a serialized S_Player as an object whose properties read from and write into the
 * original byte slice, and writes it back out by copying that slice or by rebuilding it. The
 * constructor reads the header's last index, prepares extra fixed bytes, decodes the vector and
 * quaternion members, and wraps the two lists in CacheSegment objects. Numbers and booleans stay
 * in the bytes and go through ObjectSegmentHelper by member index on each get and set. Setters of
 * held members call Dirty on a child DirtyTracker, and fixed setters pass it to the helper.
 * Serialize uses IsDirty and the extra bytes to choose between a direct copy and a full rewrite of
 * indexes 0 to 28.
 */
namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;
    using global::ZeroFormatter;
    using global::ZeroFormatter.Internal;
    using global::ZeroFormatter.Segments;

    /// <summary>
    /// Derives from S_Player and overrides its serialized members, so code holding an S_Player can
    /// use this object in its place.
    /// </summary>
    public class S_PlayerObjectSegment<TTypeResolver> : global::SAData.S_Player, global::ZeroFormatter.Segments.IZeroFormatterSegment
          where TTypeResolver : global::ZeroFormatter.Formatters.ITypeResolver, new()
    {
        /// <summary>
        /// Byte width per member index 0 to 28: 4 for Int32 and Single, 1 for Boolean, and 0 for
        /// members that are not fixed size (the vectors, quaternion and lists at 0, 1, 9, 21, 22
        /// and 23). Entries must line up with the indexes used by the properties and by Serialize,
        /// so a type change at an index needs a matching width here.
        /// </summary>
        static readonly int[] __elementSizes = new int[] { 0, 0, 4, 4, 4, 4, 4, 4, 4, 0, 4, 4, 4, 4, 4, 4, 4, 4, 1, 4, 4, 0, 0, 0, 4, 4, 4, 4, 1 };
        /// <summary>
        /// This object's slice of the source buffer, starting at its size header. Fixed properties
        /// read from it by index, and the direct copy path writes it out as is.
        /// </summary>
        readonly System.ArraySegment<byte> __originalBytes;
        /// <summary>
        /// Held members live in fields after construction, so changes to them exist only here until
        /// Serialize writes them.
        /// </summary>
        global::SAData.S_Vector3 _pos;
        global::SAData.S_Quaternion _rot;
        /// <summary>
        /// Lists are kept as CacheSegment wrappers over the raw member slice instead of being
        /// decoded in the constructor.
        /// </summary>
        ZeroFormatter.Segments.CacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_Buff>> _listBuff;
        ZeroFormatter.Segments.CacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_RandomItem>> _listGetRandomItem;
        /// <summary>
        /// Target vectors at indexes 22 and 23 are held like _pos: decoded in the constructor and
        /// written back from these fields.
        /// </summary>
        global::SAData.S_Vector3 _targetBeginPos;
        global::SAData.S_Vector3 _targetEndPos;
        /// <summary>
        /// Child of the tracker passed in, shared by the setters, CanDirectCopy and Serialize.
        /// </summary>
        readonly DirtyTracker __tracker;
        /// <summary>
        /// Highest member index recorded in the source header. Each helper call that reads the
        /// original bytes takes it together with the index it wants.
        /// </summary>
        readonly int __binaryLastIndex;
        /// <summary>
        /// Built from the last index, the highest index 28 and the size table. A non-null value
        /// makes Serialize rebuild rather than copy.
        /// </summary>
        readonly byte[] __extraFixedBytes;

        public S_PlayerObjectSegment(DirtyTracker dirtyTracker, System.ArraySegment<byte> originalBytes)
        {
            var bytes = originalBytes.Array;
            this.__originalBytes = originalBytes;
            // The parameter is reassigned to the child too, so any later use in this constructor
            // sees the same tracker as the field.
            this.__tracker = dirtyTracker = dirtyTracker.CreateChild();
            // Offset + 4 skips the leading Int32 size and reads the last index that follows it.
            this.__binaryLastIndex = BinaryUtil.ReadInt32(ref bytes, originalBytes.Offset + 4);
            this.__extraFixedBytes = ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 28, __elementSizes);
            // Vector and quaternion members are decoded once here and then served from fields, so
            // their getters do not touch the bytes.
            this._pos = ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 0, this.__binaryLastIndex, this.__tracker);
            this._rot = ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Quaternion>(originalBytes, 1, this.__binaryLastIndex, this.__tracker);
            // Indexes 9 and 21 are handed over as raw slices; the list itself is reached through
            // the CacheSegment's Value.
            this._listBuff = new CacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_Buff>>(this.__tracker, ObjectSegmentHelper.GetSegment(originalBytes, 9, this.__binaryLastIndex, this.__tracker));
            // Index 21 is the second list; its width of 0 in __elementSizes matches this
            // variable-length handling.
            this._listGetRandomItem = new CacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_RandomItem>>(this.__tracker, ObjectSegmentHelper.GetSegment(originalBytes, 21, this.__binaryLastIndex, this.__tracker));
            this._targetBeginPos = ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 22, this.__binaryLastIndex, this.__tracker);
            this._targetEndPos = ObjectSegmentHelper.DeserializeSegment<TTypeResolver, global::SAData.S_Vector3>(originalBytes, 23, this.__binaryLastIndex, this.__tracker);
        }

        public override global::SAData.S_Vector3 pos
        {
            get
            {
                return this._pos;
            }

            set
            {
                // Dirty must be marked because the new value lives only in _pos. Without it,
                // Serialize would take the direct copy path and write the old bytes.
                __tracker.Dirty();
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
                __tracker.Dirty();
                this._rot = value;
            }
        }

        public override System.Int32 hp
        {
            get
            {
                // Fixed members are read from the bytes at their index on every get, with the
                // extra fixed bytes passed to the same helper; no field caches them.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 2, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                // The tracker is passed to the helper; unlike the held members, this setter does
                // not call Dirty itself.
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 2, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 mp
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 3, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 3, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 mpUseTimestamp
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 4, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 4, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 sp
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 5, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 5, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Single moveSpeed
        {
            get
            {
                // Single uses the same 4-byte width as Int32 in __elementSizes, so only the type
                // argument differs from the Int32 properties.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 6, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 6, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Single rotateSpeed
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 7, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 7, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 respawnTimestamp
        {
            get
            {
                // Index 8 is the last fixed member before the list at 9. Indexes are not grouped
                // by type, so each property carries its own index literal, and the getter and
                // setter must agree.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 8, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 8, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override global::System.Collections.Generic.List<global::SAData.S_Buff> listBuff
        {
            get
            {
                return this._listBuff.Value;
            }

            set
            {
                // Assignment goes to the CacheSegment, which was built with __tracker; this setter
                // does not call Dirty itself.
                this._listBuff.Value = value;
            }
        }

        public override System.Int32 likePoint
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 10, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 10, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 repairItemID
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 11, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 11, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponID
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 12, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 12, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponLevel
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 13, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 13, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponChangeID
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 14, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 14, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponChangeLevel
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 15, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 15, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponChangeEndTime
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 16, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 16, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 weaponChangeSeed
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 17, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 17, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Boolean enableWeaponChange
        {
            get
            {
                // Boolean members take one byte, matching the 1 at index 18 in __elementSizes.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Boolean>(this.__originalBytes, 18, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Boolean>(this.__originalBytes, 18, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 charSkillChargeTime
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 19, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 19, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 getWeaponChangeItemCount
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 20, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 20, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override global::System.Collections.Generic.List<global::SAData.S_RandomItem> listGetRandomItem
        {
            get
            {
                return this._listGetRandomItem.Value;
            }

            set
            {
                // Same pattern as listBuff, for the CacheSegment at index 21.
                this._listGetRandomItem.Value = value;
            }
        }

        public override global::SAData.S_Vector3 targetBeginPos
        {
            get
            {
                return this._targetBeginPos;
            }

            set
            {
                // As with pos, marking dirty first keeps the change from being lost to a direct
                // copy.
                __tracker.Dirty();
                this._targetBeginPos = value;
            }
        }

        public override global::SAData.S_Vector3 targetEndPos
        {
            get
            {
                return this._targetEndPos;
            }

            set
            {
                __tracker.Dirty();
                this._targetEndPos = value;
            }
        }

        public override System.Single targetTime
        {
            get
            {
                // Index 24 starts the fixed members that follow the target vectors at 22 and 23.
                // Serialization order runs by index, not by property kind.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 24, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 24, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Single targetDuration
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 25, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 25, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Single targetMaxHeight
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 26, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 26, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Int32 targetPriority
        {
            get
            {
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 27, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Int32>(this.__originalBytes, 27, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public override System.Boolean isTargetPos
        {
            get
            {
                // Index 28 is the highest member index; it must stay equal to the 28 passed to
                // CreateExtraFixedBytes and WriteSize.
                return ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Boolean>(this.__originalBytes, 28, this.__binaryLastIndex, this.__extraFixedBytes, this.__tracker);
            }

            set
            {
                ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Boolean>(this.__originalBytes, 28, this.__binaryLastIndex, this.__extraFixedBytes, value, this.__tracker);
            }
        }

        public bool CanDirectCopy()
        {
            // True only while no tracked change is recorded. It does not look at
            // __extraFixedBytes, which Serialize also checks.
            return !this.__tracker.IsDirty;
        }

        public System.ArraySegment<byte> GetBufferReference()
        {
            // Returns the slice itself, header included, so it refers to the same array rather
            // than a copy.
            return this.__originalBytes;
        }

        /// <summary>
        /// Returns the number of bytes written starting at offset.
        /// </summary>
        public int Serialize(ref byte[] targetBytes, int offset)
        {
            // A rewrite happens when extra fixed bytes exist or the tracker is dirty; otherwise
            // the else branch copies the original slice unchanged.
            if (this.__extraFixedBytes != null || this.__tracker.IsDirty)
            {
                var startOffset = offset;
                // Reserves the header for 29 members: 4 bytes size, 4 bytes last index and 29
                // offsets of 4 bytes, so 8 + 116 = 124.
                offset += 124;
                // Each call is given startOffset, the current offset and its index for the header
                // entry, and returns the bytes it wrote, which moves offset on. The calls must run
                // in index order 0 to 28.
                offset += ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 0, this._pos);
                offset += ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Quaternion>(ref targetBytes, startOffset, offset, 1, this._rot);
                // Fixed members are written from the original bytes or the extra fixed bytes
                // rather than from a field, which is why the source slice and last index are
                // passed.
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 2, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 3, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 4, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 5, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 6, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 7, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 8, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                // The CacheSegment is passed by ref, so the helper can replace the wrapper held in
                // the field.
                offset += ObjectSegmentHelper.SerializeCacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_Buff>>(ref targetBytes, startOffset, offset, 9, ref this._listBuff);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 10, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 11, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 12, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 13, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 14, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 15, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 16, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 17, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Boolean>(ref targetBytes, startOffset, offset, 18, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 19, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 20, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeCacheSegment<TTypeResolver, global::System.Collections.Generic.List<global::SAData.S_RandomItem>>(ref targetBytes, startOffset, offset, 21, ref this._listGetRandomItem);
                // The target vectors at 22 and 23 are written from their fields, between the list
                // at 21 and the fixed members from 24 on.
                offset += ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 22, this._targetBeginPos);
                offset += ObjectSegmentHelper.SerializeSegment<TTypeResolver, global::SAData.S_Vector3>(ref targetBytes, startOffset, offset, 23, this._targetEndPos);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 24, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 25, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, startOffset, offset, 26, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Int32>(ref targetBytes, startOffset, offset, 27, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                offset += ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Boolean>(ref targetBytes, startOffset, offset, 28, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, this.__tracker);
                // Closes the header with last index 28; its result is this method's byte count.
                return ObjectSegmentHelper.WriteSize(ref targetBytes, startOffset, offset, 28);
            }
            else
            {
                // Unchanged data is written by copying the original slice, header included.
                return ObjectSegmentHelper.DirectCopyAll(this.__originalBytes, ref targetBytes, offset);
            }
        }
    }
}
