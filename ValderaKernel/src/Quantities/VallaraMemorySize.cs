/*
 * Defines a memory size quantity on top of VallaraPhysicalValue, with unit scales that are powers
 * of two, up to 2^40 for a terabyte. A nested factory supplies the base with the unit table, a
 * zero-valued instance and a Make hook, and every constructor passes DefaultFactory. The
 * arithmetic methods delegate to the base's generic operations and cast back. Parse runs through
 * the same factory, and ByteSize reads the base's NormalizedValue as a long.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Quantities
{
	[Serializable]
	public sealed class VallaraMemorySize : VallaraPhysicalValue
	{
		#region Factory

		public class VallaraMemorySizeFactory : VallaraPhysicalValueFactory
		{
		#pragma warning disable 108
			public VallaraMemorySizeFactory(String name, Type type): base(name, type) {}
		#pragma warning restore 108

			/// <summary>
			/// Returns the shared UnitEnum.Units array, which holds six units ending with Terabyte
			/// at index 5.
			/// </summary>
			public override VallaraUnit[] Units {
				get {
					return VallaraMemorySize.UnitEnum.Units;
				}
			}

			/// <summary>
			/// Produces a zero size through the private default constructor, and the manager
			/// argument is unused.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraMemorySize();
			}

			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision)
			{
				return new VallaraMemorySize(unit, val, formatPrecision);
			}
		}

		/// <summary>
		/// Declared ahead of DefaultDomain because static fields initialize in textual order, and
		/// DefaultDomain copies this reference.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraMemorySizeFactory("Memory Size", typeof(VallaraMemorySize));

		#endregion

		#region Statics

		public static readonly VallaraBaseObject.Factory DefaultDomain = DefaultFactory;

		/// <summary>
		/// Builds an instance the same way as the factory's Make override, but is reachable without
		/// the factory.
		/// </summary>
		internal static VallaraPhysicalValue Make (VallaraUnit unit, decimal val, int formatPrecision)
		{
			return new VallaraMemorySize(unit, val, formatPrecision);
		}

		/// <summary>
		/// The id is used directly as an array index, except Terabyte's id 6; any other id
		/// outside 0..5 throws IndexOutOfRangeException.
		/// </summary>
		public static VallaraUnit GetUnitById (int id)
		{
			// Checked before indexing, since 6 is past the end of the six-entry array. Id 5 also
			// yields Terabyte, because that unit sits at index 5.
			if (id == 6)
				return UnitEnum.Terabyte;
			return UnitEnum.Units[id];
		}

		#region Unit Enum

		public static class UnitEnum
		{
			/// <summary>
			/// The ids below are array positions, except Terabyte: it has id 6 but sits at index 5,
			/// and GetUnitById maps id 6 to it.
			/// </summary>
			public static readonly VallaraUnit Unknown = new VallaraUnit(
				typeof (VallaraMemorySize),
				0,
				1M,
				"?",
				() => VallaraQuantitiesStringsBase.UnitUnknown,
				() => VallaraQuantitiesStringsBase.UnitUnknown);
			public static readonly VallaraUnit Byte = new VallaraUnit(
				typeof (VallaraMemorySize),
				1,
				VallaraDecimal.One,
				"B",
				() => VallaraQuantitiesStringsBase.UnitByte,
				() => VallaraQuantitiesStringsBase.UnitBytes);
			/// <summary>
			/// Kilo, mega and giga take scales 2^10, 2^20 and 2^30 against Byte's One, so a
			/// kilobyte's scale is 1024 rather than 1000.
			/// </summary>
			public static readonly VallaraUnit Kilobyte = new VallaraUnit(
				typeof (VallaraMemorySize),
				2,
				VallaraDecimal.GetPowerOf2(10),
				"KB",
				() => VallaraQuantitiesStringsBase.UnitKilobyte,
				() => VallaraQuantitiesStringsBase.UnitKilobytes);
			public static readonly VallaraUnit Megabyte = new VallaraUnit(
				typeof (VallaraMemorySize),
				3,
				VallaraDecimal.GetPowerOf2(20),
				"MB",
				() => VallaraQuantitiesStringsBase.UnitMegabyte,
				() => VallaraQuantitiesStringsBase.UnitMegabytes);
			public static readonly VallaraUnit Gigabyte = new VallaraUnit(
				typeof (VallaraMemorySize),
				4,
				VallaraDecimal.GetPowerOf2(30),
				"GB",
				() => VallaraQuantitiesStringsBase.UnitGigabyte,
				() => VallaraQuantitiesStringsBase.UnitGigabytes);
			public static readonly VallaraUnit Terabyte = new VallaraUnit(
				typeof (VallaraMemorySize),
				6,
				VallaraDecimal.GetPowerOf2(40),
				"TB",
				() => VallaraQuantitiesStringsBase.UnitTerabyte,
				() => VallaraQuantitiesStringsBase.UnitTerabytes);

			/// <summary>
			/// *** Must be in the same order as the members in this enum ***
			/// </summary>
			internal static readonly VallaraUnit[] Units = {
				Unknown,
				Byte,
				Kilobyte,
				Megabyte,
				Gigabyte,
				Terabyte,
			};
		}

		#endregion Unit Enum

		#endregion Statics

		#region Constructors

		public VallaraMemorySize (VallaraUnit unit, decimal val, int formatPrecision) : base(DefaultFactory, unit, val, formatPrecision) {}
		public VallaraMemorySize (VallaraUnit unit, decimal val) : base(DefaultFactory, unit, val) {}

		#endregion Constructors

		#region Copy constructor

		VallaraMemorySize(VallaraMemorySize memorySize): base(DefaultFactory, memorySize) {}

		#endregion Copy constructor

		#region -- Default Constructor -------------------------------------------------------------

		/// <summary>
		/// Initializes an instance of the <see cref="VallaraMemorySize"/> class set to zero.
		/// </summary>
		VallaraMemorySize(): base(DefaultFactory) {}

		#endregion Default constructor

		#region Methods

		public VallaraMemorySize ConvertedTo (VallaraUnit unit)
		{
			// Each method delegates to the base generic operation and casts, and an object of
			// another type would throw InvalidCastException.
			return (VallaraMemorySize)GenericConvertedTo(unit);
		}

		public VallaraMemorySize Add (VallaraMemorySize val)
		{
			return (VallaraMemorySize)GenericAdd(val);
		}

		public VallaraMemorySize Subtract (VallaraMemorySize val)
		{
			return (VallaraMemorySize)GenericSubtract(val);
		}

		public VallaraMemorySize MultipliedBy (decimal dec)
		{
			return (VallaraMemorySize)GenericMultipliedBy(dec);
		}

		public VallaraMemorySize DividedBy (decimal dec)
		{
			return (VallaraMemorySize)GenericDividedBy(dec);
		}

		public static VallaraMemorySize Parse (String str)
		{
			// Casts DefaultFactory to its concrete type to call Parse on it, passes null as the
			// second argument, and casts the parsed object back.
			var factory = (VallaraMemorySizeFactory)DefaultFactory;
			return (VallaraMemorySize)factory.Parse(str, null);
		}

		public long ByteSize {
			get {
				// Decimal.ToInt64 truncates any fractional part toward zero and throws
				// OverflowException when the value is outside the range of long.
				return Decimal.ToInt64(NormalizedValue);
			}
		}

		/// <summary>
		/// The 'new' modifier hides the base member, so only calls made through a VallaraMemorySize
		/// reference reach this method.
		/// </summary>
		public new VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}

		#endregion Methods
	}
}
