/*
 * Defines a length quantity on top of VallaraPhysicalValue, carrying a unit and a decimal value. A
 * nested factory gives the shared base code three hooks: the unit table, a zero-valued instance,
 * and Make, which builds a VallaraLength from a unit, value and format precision. Every
 * constructor passes DefaultFactory to the base. The arithmetic methods delegate to the base's
 * generic operations and cast the result back to VallaraLength.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Quantities
{
	[Serializable]
	public sealed class VallaraLength : VallaraPhysicalValue
	{
		#region Factory

		/// <summary>
		/// Hands the base factory this type's unit table and a way to build instances, so shared
		/// parsing and arithmetic can return VallaraLength objects.
		/// </summary>
		public class VallaraLengthFactory : VallaraPhysicalValueFactory
		{
		#pragma warning disable 108
			public VallaraLengthFactory(String name, Type type): base(name, type) {}
		#pragma warning restore 108

			/// <summary>
			/// Returns the shared UnitEnum.Units array itself, not a copy, and its order is what
			/// makes each unit's position equal its id.
			/// </summary>
			public override VallaraUnit[] Units {
				get {
					return VallaraLength.UnitEnum.Units;
				}
			}

			/// <summary>
			/// Yields a zero length through the private default constructor, and the manager
			/// argument is not used.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraLength();
			}

			/// <summary>
			/// Builds a VallaraLength, so base code that creates values through this factory gets
			/// this type back.
			/// </summary>
			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision)
			{
				return new VallaraLength(unit, val, formatPrecision);
			}
		}

		/// <summary>
		/// Declared before DefaultDomain because static fields initialize in textual order, and
		/// DefaultDomain copies this reference when it initializes.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraLengthFactory("Length", typeof(VallaraLength));

		#endregion

		#region Statics

		public static readonly VallaraBaseObject.Factory DefaultDomain = DefaultFactory;

		#region Unit Enum

		public static class UnitEnum
		{
			/// <summary>
			/// Each unit takes this type, an id, a decimal scale, a symbol and deferred singular
			/// and plural name lookups. Unknown and Meter both have scale 1M, and the others are
			/// powers of ten against Meter, from 10^3 for Kilometer down to 10^-6 for Micron.
			/// </summary>
			public static readonly VallaraUnit Unknown = new VallaraUnit(
				typeof (VallaraLength),
				0,
				1M,
				"?",
				() => VallaraQuantitiesStringsBase.UnitUnknown,
				() => VallaraQuantitiesStringsBase.UnitUnknown);
			public static readonly VallaraUnit Kilometer = new VallaraUnit(
				typeof (VallaraLength),
				1,
				VallaraDecimal.GetPowerOf10(3),
				"km",
				() => VallaraQuantitiesStringsBase.UnitKilometer,
				() => VallaraQuantitiesStringsBase.UnitKilometers);
			public static readonly VallaraUnit Hectometer = new VallaraUnit(
				typeof (VallaraLength),
				2,
				VallaraDecimal.GetPowerOf10(2),
				"hm",
				() => VallaraQuantitiesStringsBase.UnitHectometer,
				() => VallaraQuantitiesStringsBase.UnitHectometers);
			public static readonly VallaraUnit Decameter = new VallaraUnit(
				typeof (VallaraLength),
				3,
				VallaraDecimal.GetPowerOf10(1),
				"dam",
				() => VallaraQuantitiesStringsBase.UnitDecameter,
				() => VallaraQuantitiesStringsBase.UnitDecameters);
			public static readonly VallaraUnit Meter = new VallaraUnit(
				typeof (VallaraLength),
				4,
				1M,
				"m",
				() => VallaraQuantitiesStringsBase.UnitMeter,
				() => VallaraQuantitiesStringsBase.UnitMeters);
			public static readonly VallaraUnit Decimeter = new VallaraUnit(
				typeof (VallaraLength),
				5,
				VallaraDecimal.GetPowerOf10(-1),
				"dm",
				() => VallaraQuantitiesStringsBase.UnitDecimeter,
				() => VallaraQuantitiesStringsBase.UnitDecimeters);
			public static readonly VallaraUnit Centimeter = new VallaraUnit(
				typeof (VallaraLength),
				6,
				VallaraDecimal.GetPowerOf10(-2),
				"cm",
				() => VallaraQuantitiesStringsBase.UnitCentimeter,
				() => VallaraQuantitiesStringsBase.UnitCentimeters);
			public static readonly VallaraUnit Millimeter = new VallaraUnit(
				typeof (VallaraLength),
				7,
				VallaraDecimal.GetPowerOf10(-3),
				"mm",
				() => VallaraQuantitiesStringsBase.UnitMillimeter,
				() => VallaraQuantitiesStringsBase.UnitMillimeters);
			public static readonly VallaraUnit Micron = new VallaraUnit(
				typeof (VallaraLength),
				8,
				VallaraDecimal.GetPowerOf10(-6),
				"µ",
				() => VallaraQuantitiesStringsBase.UnitMicron,
				() => VallaraQuantitiesStringsBase.UnitMicrons);

			/// <summary>
			/// *** Must be in the same order as the members in this enum ***
			/// </summary>
			internal static readonly VallaraUnit[] Units = {
				Unknown,
				Kilometer,
				Hectometer,
				Decameter,
				Meter,
				Decimeter,
				Centimeter,
				Millimeter,
				Micron
			};
		}

		#endregion Unit Enum

		#endregion Statics

		#region Constructors

		public VallaraLength(VallaraUnit unit, decimal val, int formatPrecision): base(DefaultFactory, unit, val, formatPrecision) {}
		public VallaraLength(VallaraUnit unit, decimal val): base(DefaultFactory, unit, val) {}
		public VallaraLength(VallaraUnit unit, double val): base(DefaultFactory, unit, val) {}

		/// <summary>
		/// Looks the unit up by array position, so it depends on each id equaling its index in
		/// UnitEnum.Units. For example, unitId 4 gives Meter, and an id outside 0..8 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public VallaraLength(int unitId, double val): base(DefaultFactory, UnitEnum.Units[unitId], val) {}

		#endregion Constructors

		#region Copy constructor

		VallaraLength(VallaraLength length): base(DefaultFactory, length) {}

		#endregion Copy constructor

		#region -- Default Constructor -------------------------------------------------------------

		/// <summary>
		/// Initializes an instance of the <see cref="VallaraLength"/> class set to zero.
		/// </summary>
		VallaraLength(): base(DefaultFactory) {}

		#endregion Default constructor

		#region Methods

		public VallaraLength ConvertedTo(VallaraUnit unit)
		{
			// These methods hand the work to the base generic method and cast the result, and the
			// cast throws InvalidCastException if the base returns anything that is not a
			// VallaraLength.
			return ((VallaraLength) GenericConvertedTo(unit));
		}

		public VallaraLength Add(VallaraLength val)
		{
			return ((VallaraLength) GenericAdd(val));
		}

		public VallaraLength Subtract(VallaraLength val)
		{
			return ((VallaraLength) GenericSubtract(val));
		}

		public VallaraLength MultipliedBy(decimal dec)
		{
			return ((VallaraLength) GenericMultipliedBy(dec));
		}

		public VallaraLength DividedBy(decimal dec)
		{
			return ((VallaraLength) GenericDividedBy(dec));
		}

		/// <summary>
		/// The 'new' modifier hides the base member rather than overriding it, so a call made
		/// through a base-typed reference does not reach this method.
		/// </summary>
		public new VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}

		#endregion Methods
	}
}
