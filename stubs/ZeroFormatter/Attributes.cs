// Stand-in for ZeroFormatter (attributes): marks the types and properties the serializer handles.
using System;

namespace ZeroFormatter
{
	/// <summary>Marks a class whose [Index] virtual properties are serialized.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
	public class ZeroFormattableAttribute : Attribute
	{
	}

	/// <summary>Fixes a property's slot in the object's binary layout.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class IndexAttribute : Attribute
	{
		public int Index { get; private set; }

		public IndexAttribute(int index)
		{
			Index = index;
		}
	}

	/// <summary>Leaves a property out of the binary layout.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class IgnoreFormatAttribute : Attribute
	{
	}
}
