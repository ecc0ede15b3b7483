// Stand-in for ZeroFormatter (Formatter, resolver, registration): each T has one formatter per resolver, registered or built on first use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZeroFormatter.Formatters
{
	/// <summary>Chooses formatters for types the built-in rules do not cover.</summary>
	public interface ITypeResolver
	{
		bool IsUseBuiltinSerializer { get; }

		/// <summary>Returns a Formatter&lt;TTypeResolver, type&gt; or null.</summary>
		object ResolveFormatter(Type type);
	}

	/// <summary>The resolver the game uses: only the built-in rules and the registered formatters.</summary>
	public class DefaultResolver : ITypeResolver
	{
		public bool IsUseBuiltinSerializer
		{
			get { return true; }
		}

		public object ResolveFormatter(Type type)
		{
			return null;
		}
	}

	/// <summary>Untyped access, used where the element type is only known at run time.</summary>
	internal interface IBoxedFormatter
	{
		int? GetLength();
		int SerializeBoxed(ref byte[] bytes, int offset, object value);
		object DeserializeBoxed(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize);
	}

	/// <summary>
	/// Reads and writes one T. GetLength is the fixed byte size, or null when the size depends on
	/// the value. Serialize returns the bytes written; Deserialize reports the bytes read.
	/// </summary>
	public abstract class Formatter<TTypeResolver, T> : IBoxedFormatter
		where TTypeResolver : ITypeResolver, new()
	{
		static Formatter<TTypeResolver, T> defaultFormatter;

		public static Formatter<TTypeResolver, T> Default
		{
			get
			{
				var f = defaultFormatter;
				if (f == null)
				{
					f = FormatterFactory.Create<TTypeResolver, T>();
					defaultFormatter = f;
				}
				return f;
			}
		}

		public static void Register(Formatter<TTypeResolver, T> formatter)
		{
			defaultFormatter = formatter;
		}

		public abstract int? GetLength();

		public abstract int Serialize(ref byte[] bytes, int offset, T value);

		public abstract T Deserialize(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize);

		int IBoxedFormatter.SerializeBoxed(ref byte[] bytes, int offset, object value)
		{
			return Serialize(ref bytes, offset, value == null ? default(T) : (T)value);
		}

		object IBoxedFormatter.DeserializeBoxed(ref byte[] bytes, int offset, DirtyTracker tracker, out int byteSize)
		{
			return Deserialize(ref bytes, offset, tracker, out byteSize);
		}
	}

	/// <summary>Registration of the collection formatters the generated initializer asks for.</summary>
	public static class Formatter
	{
		public static void RegisterDictionary<TTypeResolver, TKey, TValue>()
			where TTypeResolver : ITypeResolver, new()
		{
			Formatter<TTypeResolver, Dictionary<TKey, TValue>>.Register(new DictionaryFormatter<TTypeResolver, TKey, TValue>());
			Formatter<TTypeResolver, IDictionary<TKey, TValue>>.Register(new InterfaceDictionaryFormatter<TTypeResolver, TKey, TValue>());
		}

		public static void RegisterCollection<TTypeResolver, TElement, TCollection>()
			where TTypeResolver : ITypeResolver, new()
			where TCollection : ICollection<TElement>, new()
		{
			Formatter<TTypeResolver, TCollection>.Register(new CollectionFormatter<TTypeResolver, TElement, TCollection>());
		}

		public static void RegisterList<TTypeResolver, TElement>()
			where TTypeResolver : ITypeResolver, new()
		{
			Formatter<TTypeResolver, List<TElement>>.Register(new CollectionFormatter<TTypeResolver, TElement, List<TElement>>());
			Formatter<TTypeResolver, IList<TElement>>.Register(new InterfaceListFormatter<TTypeResolver, TElement>());
		}

		public static void RegisterArray<TTypeResolver, TElement>()
			where TTypeResolver : ITypeResolver, new()
		{
			Formatter<TTypeResolver, TElement[]>.Register(new ArrayFormatter<TTypeResolver, TElement>());
		}
	}

	/// <summary>Builds the formatter for a type nobody registered.</summary>
	internal static class FormatterFactory
	{
		public static Formatter<TTypeResolver, T> Create<TTypeResolver, T>()
			where TTypeResolver : ITypeResolver, new()
		{
			var t = typeof(T);
			var resolved = new TTypeResolver().ResolveFormatter(t) as Formatter<TTypeResolver, T>;
			if (resolved != null) return resolved;

			object f = CreateBuiltin<TTypeResolver>(t);
			if (f == null)
			{
				throw new InvalidOperationException("ZeroFormatter: no formatter for type " + t.FullName);
			}
			return (Formatter<TTypeResolver, T>)f;
		}

		static object Make(Type open, params Type[] args)
		{
			return Activator.CreateInstance(open.MakeGenericType(args));
		}

		static object CreateBuiltin<TR>(Type t)
			where TR : ITypeResolver, new()
		{
			var r = typeof(TR);
			if (t == typeof(int)) return new Int32Formatter<TR>();
			if (t == typeof(short)) return new Int16Formatter<TR>();
			if (t == typeof(long)) return new Int64Formatter<TR>();
			if (t == typeof(byte)) return new ByteFormatter<TR>();
			if (t == typeof(sbyte)) return new SByteFormatter<TR>();
			if (t == typeof(ushort)) return new UInt16Formatter<TR>();
			if (t == typeof(uint)) return new UInt32Formatter<TR>();
			if (t == typeof(ulong)) return new UInt64Formatter<TR>();
			if (t == typeof(float)) return new SingleFormatter<TR>();
			if (t == typeof(double)) return new DoubleFormatter<TR>();
			if (t == typeof(bool)) return new BooleanFormatter<TR>();
			if (t == typeof(char)) return new CharFormatter<TR>();
			if (t == typeof(string)) return new StringFormatter<TR>();
			if (t == typeof(DateTime)) return new DateTimeFormatter<TR>();
			if (t == typeof(TimeSpan)) return new TimeSpanFormatter<TR>();
			if (t == typeof(byte[])) return new ByteArrayFormatter<TR>();
			if (t.IsEnum) return Make(typeof(EnumFormatter<,>), r, t);
			if (t.IsArray && t.GetArrayRank() == 1) return Make(typeof(ArrayFormatter<,>), r, t.GetElementType());
			if (t.IsGenericType)
			{
				var def = t.GetGenericTypeDefinition();
				var args = t.GetGenericArguments();
				if (def == typeof(Nullable<>)) return Make(typeof(NullableFormatter<,>), r, args[0]);
				if (def == typeof(List<>)) return Make(typeof(CollectionFormatter<,,>), r, args[0], t);
				if (def == typeof(HashSet<>)) return Make(typeof(CollectionFormatter<,,>), r, args[0], t);
				if (def == typeof(IList<>) || def == typeof(ICollection<>) || def == typeof(IEnumerable<>)
					|| def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>))
				{
					if (def == typeof(IList<>)) return Make(typeof(InterfaceListFormatter<,>), r, args[0]);
					return Activator.CreateInstance(typeof(AssignableListFormatter<,,>).MakeGenericType(r, args[0], t));
				}
				if (def == typeof(Dictionary<,>)) return Make(typeof(DictionaryFormatter<,,>), r, args[0], args[1]);
				if (def == typeof(IDictionary<,>)) return Make(typeof(InterfaceDictionaryFormatter<,,>), r, args[0], args[1]);
				if (def == typeof(KeyValuePair<,>)) return Make(typeof(KeyValuePairFormatter<,,>), r, args[0], args[1]);
			}
			if (t.GetCustomAttribute<ZeroFormattableAttribute>(true) != null && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
			{
				// This stub reads and writes ZeroFormattable classes by reflection. The library
				// instead builds the formatter as code emitted at run time, and the object it
				// deserializes is a lazy subclass, which is why the library requires virtual
				// properties.
				return Make(typeof(ReflectionObjectFormatter<,>), r, t);
			}
			return null;
		}

		/// <summary>The formatter of a type known only at run time.</summary>
		internal static IBoxedFormatter GetBoxed(Type resolver, Type t)
		{
			var prop = typeof(Formatter<,>).MakeGenericType(resolver, t).GetProperty("Default", BindingFlags.Public | BindingFlags.Static);
			return (IBoxedFormatter)prop.GetValue(null);
		}
	}
}

namespace ZeroFormatter.Comparers
{
	/// <summary>The key comparer that dictionaries read by ZeroFormatter use.</summary>
	public static class ZeroFormatterEqualityComparer<T>
	{
		static IEqualityComparer<T> comparer;

		public static IEqualityComparer<T> Default
		{
			get { return comparer ?? EqualityComparer<T>.Default; }
		}

		public static void Register(IEqualityComparer<T> equalityComparer)
		{
			comparer = equalityComparer;
		}
	}
}
