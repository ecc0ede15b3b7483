/*
 * Registers ZeroFormatter serializers for the game's data types before the first scene loads, and
 * defines the formatter and lazy object wrapper for S_Vector2 and S_Vector3. Register installs
 * formatters and equality comparers for three enums, formatters for the SAData classes, and then
 * dictionary and list formatters for the container shapes in use. Each vector formatter writes a
 * header of total size, last member index and one offset per member, followed by the floats.
 * Reading the data back returns an object segment that reads and writes the floats directly in the
 * received byte array and tracks edits, so an unedited value can be re-serialized by copying its
 * bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;
using ZeroFormatter.Internal;

	
namespace ZeroFormatter
{
    public static class ZeroFormatterInitializer
    {
        /// <summary>
        /// Guards against a second run, so repeated calls keep the registrations made by the first
        /// call.
        /// </summary>
        static bool registered = false;

        /// <summary>
        /// Unity calls this at startup before the first scene loads, so the formatters already
        /// exist when scene code first serializes or deserializes.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Register()
        {
            if(registered) return;
            registered = true;
			
			// Formatter
			Formatters.Formatter<Formatters.DefaultResolver, SAObject.E_OBJECT>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAObject_E_OBJECTFormatter<Formatters.DefaultResolver>());
			// The enum types E_OBJECT, E_TARGET and Team each get a formatter plus an equality
			// comparer; the SAData classes below get formatters only.
			Comparers.ZeroFormatterEqualityComparer<SAObject.E_OBJECT>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAObject_E_OBJECTEqualityComparer());
			Formatters.Formatter<Formatters.DefaultResolver, SACSVSkill.E_TARGET>.Register(new global::ZeroFormatter.DynamicObjectSegments.SACSVSkill_E_TARGETFormatter<Formatters.DefaultResolver>());
			Comparers.ZeroFormatterEqualityComparer<SACSVSkill.E_TARGET>.Register(new global::ZeroFormatter.DynamicObjectSegments.SACSVSkill_E_TARGETEqualityComparer());
			Formatters.Formatter<Formatters.DefaultResolver, PunTeams.Team>.Register(new global::ZeroFormatter.DynamicObjectSegments.PunTeams_TeamFormatter<Formatters.DefaultResolver>());
			Comparers.ZeroFormatterEqualityComparer<PunTeams.Team>.Register(new global::ZeroFormatter.DynamicObjectSegments.PunTeams_TeamEqualityComparer());
			// Each SAData class is registered under DefaultResolver with its matching formatter
			// from the DynamicObjectSegments.SAData namespace; S_Vector2 and S_Vector3 use the
			// formatters defined further down.
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Vector2>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_Vector2Formatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Vector3>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_Vector3Formatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Quaternion>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_QuaternionFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Monster>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_MonsterFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Summon>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_SummonFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Bullet>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_BulletFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Buff>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_BuffFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_RandomItem>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_RandomItemFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Player>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_PlayerFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_ItemBox>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_ItemBoxFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Defence>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_DefenceFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Like>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_LikeFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_WeaponItem>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_WeaponItemFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Antenna>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_AntennaFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_HealItem>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_HealItemFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_BlackoutRoom>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_BlackoutRoomFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_DeathTime>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_DeathTimeFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Blackout>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_BlackoutFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Rocket>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_RocketFormatter<Formatters.DefaultResolver>());
			Formatters.Formatter<Formatters.DefaultResolver, SAData.S_Room>.Register(new global::ZeroFormatter.DynamicObjectSegments.SAData.S_RoomFormatter<Formatters.DefaultResolver>());

            // Container formatters for the dictionary and list shapes: the first maps Team to
            // S_Antenna, and most of the others key an SAData class by int.
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, PunTeams.Team, SAData.S_Antenna>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_BlackoutRoom>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Bullet>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Defence>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_HealItem>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_ItemBox>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Like>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Monster>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Player>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Rocket>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_Summon>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, SAData.S_WeaponItem>();
            // The value of this dictionary is itself an int-to-int map, and that map's formatter
            // is registered on the next line.
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, Dictionary<System.Int32, System.Int32>>();
            Formatters.Formatter.RegisterDictionary<Formatters.DefaultResolver, System.Int32, System.Int32>();
            // Lists of buffs, death times and random items use collection formatters keyed by
            // element type and list type.
            Formatters.Formatter.RegisterCollection<Formatters.DefaultResolver, SAData.S_Buff, List<SAData.S_Buff>>();
            Formatters.Formatter.RegisterCollection<Formatters.DefaultResolver, SAData.S_DeathTime, List<SAData.S_DeathTime>>();
            Formatters.Formatter.RegisterCollection<Formatters.DefaultResolver, SAData.S_RandomItem, List<SAData.S_RandomItem>>();
            
			

        }
    }
}

namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    /// <summary>
    /// Writes S_Vector2 as a variable-length object with member x at index 0 and member y at index
    /// 1.
    /// </summary>
    public class S_Vector2Formatter<TTypeResolver> : Formatters.Formatter<TTypeResolver, global::SAData.S_Vector2>
        where TTypeResolver : Formatters.ITypeResolver, new()
    {
        public S_Vector2Formatter()
        {
          
        }
			
        /// <summary>
        /// null reports a variable length, so callers take the size from the header instead of
        /// assuming a fixed one.
        /// </summary>
        public override int? GetLength()
        {
			return null;
        }

        public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_Vector2 value)
        {
            // A value that came from Deserialize is an object segment and serializes itself, which
            // lets it copy its original bytes.
            var segment = value as ZeroFormatter.Segments.IZeroFormatterSegment;
            if (segment != null)
            {
                return segment.Serialize(ref bytes, offset);
            }
				else if (value == null)
				{
                    // Null is written as a size of -1 and takes exactly 4 bytes; Deserialize turns
                    // it back into null.
                    BinaryUtil.WriteInt32(ref bytes, offset, -1);
                    return 4;
                }
            var startOffset = offset;
            // The header is 16 bytes: 4 for the total size, 4 for the last index and 4 for each
            // member offset, so 4 + 4 + 2 × 4 = 16; the floats follow it.
            offset += 16;

			// Each call writes one float at the current offset, records that offset under the
			// given index, and returns the byte length that advances the offset.
			offset += Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 0, value.x);
			offset += Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 1, value.y);

            // Writes the total size and last index 1 into the header and returns the byte count,
            // for example 16 + 4 + 4 = 24 for two floats.
            return Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 1);
        }

        public override global::SAData.S_Vector2 Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
        {
            // The first int is the total byte size, or -1 for null.
            byteSize = BinaryUtil.ReadInt32(ref bytes, offset);
				
			if (byteSize == -1)
			{
				byteSize = 4;
				return null;
			}

            // No copy is made: the segment keeps a view over the same byte array, so later changes
            // to that array show through the value's properties.
            return new global::ZeroFormatter.DynamicObjectSegments.SAData.S_Vector2ObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
        }
    }


    /// <summary>
    /// Lazily decoded S_Vector2: each property get and set goes through the helper against the
    /// wrapped bytes, and no field copies of x or y are kept.
    /// </summary>
    public class S_Vector2ObjectSegment<TTypeResolver> : global::SAData.S_Vector2, Segments.IZeroFormatterSegment
        where TTypeResolver : Formatters.ITypeResolver, new()
    {
        readonly ArraySegment<byte> __originalBytes;
        readonly DirtyTracker __tracker;
        /// <summary>
        /// Last member index stored in the data, read from the second header int; it is compared
        /// with this type's last index of 1.
        /// </summary>
        readonly int __binaryLastIndex;
        /// <summary>
        /// Extra storage built by CreateExtraFixedBytes from the stored last index, the type's last
        /// index and the element sizes; a non-null value forces a full rewrite in Serialize.
        /// </summary>
        readonly byte[] __extraFixedBytes;

        public S_Vector2ObjectSegment(DirtyTracker dirtyTracker, ArraySegment<byte> originalBytes)
        {
            var bytes = originalBytes.Array;
            this.__originalBytes = originalBytes;
            // Keeps its own child of the caller's tracker, so edits to this object are recorded
            // there and checked by CanDirectCopy and Serialize.
            __tracker = dirtyTracker = dirtyTracker.CreateChild();
            __binaryLastIndex = BinaryUtil.ReadInt32(ref bytes, originalBytes.Offset + 4);
            __extraFixedBytes = Segments.ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 1, __elementSizes);
        }

        public override System.Single x
        {
            get
            {
            // Reads member 0 through the helper on every access; nothing is cached in the object.
            return Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 0, this.__binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set
            {
                // Writes member 0 through the helper, which receives the tracker so that the edit
                // is recorded and the next Serialize rewrites the object.
                Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 0, this.__binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Single y
        {
            get
            {
            return Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 1, this.__binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set
            {
                Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 1, this.__binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        /// <summary>
        /// True while no edit has been tracked, meaning the original bytes still describe the
        /// value.
        /// </summary>
        public bool CanDirectCopy()
        {
            return !this.__tracker.IsDirty;
        }

        public ArraySegment<byte> GetBufferReference()
        {
            return this.__originalBytes;
        }


        public int Serialize(ref byte[] targetBytes, int offset)
        {
            // A full rewrite happens when extra fixed bytes exist or an edit was tracked;
            // otherwise the original bytes are copied as they are.
            if (this.__extraFixedBytes != null || this.__tracker.IsDirty)
            {
                var start = offset;

				// Same 16-byte header as in the formatter, followed by each float written through
				// the helper from the stored bytes, extra bytes and tracker.
				offset += 16;

				offset += Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, start, offset, 0, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
				offset += Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, start, offset, 1, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);

                return Segments.ObjectSegmentHelper.WriteSize(ref targetBytes, start, offset, 1);
            }
            else
            {
                // An unedited value is copied byte for byte from its original segment, size header
                // included.
                return Segments.ObjectSegmentHelper.DirectCopyAll(this.__originalBytes, ref targetBytes, offset);
            }
        }
 		

		/// <summary>
		/// Byte size for each member index, 4 per float, used when building the extra fixed bytes.
		/// </summary>
		static readonly int[] __elementSizes = new int[]{
			4, // System.Single
			4 // System.Single
		};

    }
}

namespace ZeroFormatter.DynamicObjectSegments.SAData
{
    /// <summary>
    /// Same layout as the S_Vector2 formatter, with a third member z at index 2.
    /// </summary>
    public class S_Vector3Formatter<TTypeResolver> : Formatters.Formatter<TTypeResolver, global::SAData.S_Vector3>
        where TTypeResolver : Formatters.ITypeResolver, new()
    {
        public S_Vector3Formatter()
        {
          
        }
			
        public override int? GetLength()
        {
			return null;
        }

        public override int Serialize(ref byte[] bytes, int offset, global::SAData.S_Vector3 value)
        {
            var segment = value as ZeroFormatter.Segments.IZeroFormatterSegment;
            if (segment != null)
            {
                return segment.Serialize(ref bytes, offset);
            }
				else if (value == null)
				{
                    BinaryUtil.WriteInt32(ref bytes, offset, -1);
                    return 4;
                }
            var startOffset = offset;
            // The header is 4 + 4 + 3 × 4 = 20 bytes, so with three floats the total comes to 32.
            offset += 20;

			offset += Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 0, value.x);
			offset += Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 1, value.y);
			offset += Segments.ObjectSegmentHelper.SerializeFromFormatter<TTypeResolver, System.Single>(ref bytes, startOffset, offset, 2, value.z);

            // Last index 2 matches the three members written above.
            return Segments.ObjectSegmentHelper.WriteSize(ref bytes, startOffset, offset, 2);
        }

        public override global::SAData.S_Vector3 Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
        {
            // The first int is the total byte size, or -1 for null, which is then counted as 4
            // bytes consumed.
            byteSize = BinaryUtil.ReadInt32(ref bytes, offset);
				
			if (byteSize == -1)
			{
				byteSize = 4;
				return null;
			}

            // Wraps the same byte array without copying, exactly as for S_Vector2.
            return new global::ZeroFormatter.DynamicObjectSegments.SAData.S_Vector3ObjectSegment<TTypeResolver>(tracker, new ArraySegment<byte>(bytes, offset, byteSize));
        }
    }


    /// <summary>
    /// Same lazy wrapper as S_Vector2ObjectSegment, with z added at index 2.
    /// </summary>
    public class S_Vector3ObjectSegment<TTypeResolver> : global::SAData.S_Vector3, Segments.IZeroFormatterSegment
        where TTypeResolver : Formatters.ITypeResolver, new()
    {
        readonly ArraySegment<byte> __originalBytes;
        readonly DirtyTracker __tracker;
        readonly int __binaryLastIndex;
        readonly byte[] __extraFixedBytes;

        public S_Vector3ObjectSegment(DirtyTracker dirtyTracker, ArraySegment<byte> originalBytes)
        {
            var bytes = originalBytes.Array;
            this.__originalBytes = originalBytes;
            __tracker = dirtyTracker = dirtyTracker.CreateChild();
            __binaryLastIndex = BinaryUtil.ReadInt32(ref bytes, originalBytes.Offset + 4);
            // Extra fixed bytes come from comparing the stored last index with this type's last
            // index of 2.
            __extraFixedBytes = Segments.ObjectSegmentHelper.CreateExtraFixedBytes(__binaryLastIndex, 2, __elementSizes);
        }

        public override System.Single x
        {
            get
            {
            // Each member getter reads its own index, 0 to 2, through the helper on every access.
            return Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 0, this.__binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set
            {
                Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 0, this.__binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Single y
        {
            get
            {
            return Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 1, this.__binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set
            {
                Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 1, this.__binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public override System.Single z
        {
            get
            {
            return Segments.ObjectSegmentHelper.GetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 2, this.__binaryLastIndex, this.__extraFixedBytes, __tracker);
            }
            set
            {
                Segments.ObjectSegmentHelper.SetFixedProperty<TTypeResolver, System.Single>(this.__originalBytes, 2, this.__binaryLastIndex, this.__extraFixedBytes, value, __tracker);
            }
        }
        public bool CanDirectCopy()
        {
            return !this.__tracker.IsDirty;
        }

        public ArraySegment<byte> GetBufferReference()
        {
            return this.__originalBytes;
        }


        public int Serialize(ref byte[] targetBytes, int offset)
        {
            // Rewrites when extra fixed bytes exist or after an edit; otherwise it copies the
            // stored bytes.
            if (this.__extraFixedBytes != null || this.__tracker.IsDirty)
            {
                var start = offset;

				// Same 20-byte header as in the formatter, followed by the three floats.
				offset += 20;

				offset += Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, start, offset, 0, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
				offset += Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, start, offset, 1, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);
				offset += Segments.ObjectSegmentHelper.SerializeFixedLength<TTypeResolver, System.Single>(ref targetBytes, start, offset, 2, this.__binaryLastIndex, this.__originalBytes, this.__extraFixedBytes, __tracker);

                return Segments.ObjectSegmentHelper.WriteSize(ref targetBytes, start, offset, 2);
            }
            else
            {
                return Segments.ObjectSegmentHelper.DirectCopyAll(this.__originalBytes, ref targetBytes, offset);
            }
        }
 		

		/// <summary>
		/// One 4-byte entry for each float member x, y and z.
		/// </summary>
		static readonly int[] __elementSizes = new int[]{
			4, // System.Single
			4, // System.Single
			4 // System.Single
		};

    }
}
