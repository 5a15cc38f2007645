/*
 * Models volumes as a value plus a unit from a fixed metric table, covering cubic units from km³
 * to µm³ and liter units from hl to µl, with an Unknown entry at id 0. Units register globally as
 * UnitEnum initializes. Both the integer constructor and GetUnitById find a unit by its position
 * in UnitEnum.Units. The typed arithmetic and conversion wrappers forward to the base class's
 * generic operations and cast the result back to VallaraVolume.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Quantities
{
	/// <summary>
	/// Contenance
	/// </summary>
	[Serializable]
	public sealed class VallaraVolume : VallaraPhysicalValue
	{
		#region Cst

		/// <summary>
		/// The factory supplies the Volume unit list and creates VallaraVolume results for the generic
		/// operations.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraVolumeFactory("Volume", typeof(VallaraVolume));
		/// <summary>
		/// Static initializers run in text order, so this must follow DefaultFactory; placed
		/// earlier, it would copy null.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultDomain = DefaultFactory;

		#endregion

		#region Ctor

		public VallaraVolume(VallaraUnit unit, decimal val, int formatPrecision) : base(DefaultFactory, unit, val, formatPrecision)
		{
		}

		public VallaraVolume(VallaraUnit unit, decimal val)
            : base(DefaultFactory, unit, val)
		{
		}

		public VallaraVolume(VallaraUnit unit, double val) : base(DefaultFactory, unit, val)
		{
		}

		/// <summary>
		/// new VallaraVolume(9, 1.5) is 1.5 liters. An id outside 0 to 13 throws
		/// IndexOutOfRangeException while the base constructor's arguments are being evaluated.
		/// </summary>
		public VallaraVolume(int unitId, double val) : base(DefaultFactory, (UnitEnum.Units[unitId]), val)
		{
		}	

		private VallaraVolume(VallaraVolume volume) : base(DefaultFactory, volume)
		{
		}

		/// <summary>
		/// Needed for serialization
		/// </summary>
		private VallaraVolume() : base(DefaultFactory)
		{
			// val initialized with 0
		}

		#endregion

		#region Static methods

		public static VallaraUnit GetUnitById(int id)
		{
			// Uses the same positional lookup as the integer constructor, so GetUnitById(12)
			// returns Milliliter. A negative or too-large id throws IndexOutOfRangeException
			// rather than yielding Unknown.
			return UnitEnum.Units[id];
		}

		#endregion

		#region Specific operations

		/// <summary>
		/// The cast holds because every result is created through VallaraVolumeFactory.Make.
		/// </summary>
		public VallaraVolume ConvertedTo(VallaraUnit unit)
		{
			return (VallaraVolume)GenericConvertedTo(unit);
		}

		public VallaraVolume Add(VallaraVolume val)
		{
			return (VallaraVolume)GenericAdd(val);
		}

		public VallaraVolume Subtract(VallaraVolume val)
		{
			return (VallaraVolume)GenericSubtract(val);
		}

		public VallaraVolume MultipliedBy(decimal dec)
		{
			return (VallaraVolume)GenericMultipliedBy(dec);
		}

		public VallaraVolume DividedBy(decimal dec)
		{
			return (VallaraVolume)GenericDividedBy(dec);
		}

		#endregion

		#region Facto
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}

		#endregion

		#region VallaraVolumeFactory Class

		public class VallaraVolumeFactory : VallaraPhysicalValueFactory
		{
			#region Ctor

			public VallaraVolumeFactory(string name, Type type) : base(name, type) { }

			#endregion

			#region VallaraPhysicalValueFactory Membres

			/// <summary>
			/// Returns the shared array itself, not a copy, so writing into it would change what
			/// every id lookup returns.
			/// </summary>
			public override VallaraUnit[] Units
			{
				get { return UnitEnum.Units; }
			}

			/// <summary>
			/// mainMng is ignored. Being nested, the factory can call VallaraVolume's private
			/// parameterless constructor.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraVolume();
			}

			/// <summary>
			/// Must keep returning VallaraVolume, because the public wrappers cast what the generic
			/// operations produce to that type.
			/// </summary>
			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision)
			{
				return new VallaraVolume(unit, val, formatPrecision);
			}

			#endregion
		}

		#endregion

		#region Enum

		public static class UnitEnum
		{
			/// <summary>
			/// A placeholder with id 0, factor 1 and symbol "?"; both name delegates give the same
			/// UnitUnknown text.
			/// </summary>
			public static readonly VallaraUnit Unknown = new VallaraUnit(typeof(VallaraVolume), 0, 1, "?", 
				delegate() { return VallaraQuantitiesStringsBase.UnitUnknown; },
				delegate() { return VallaraQuantitiesStringsBase.UnitUnknown; });
			/// <summary>
			/// Factors are set against the cubic meter, which takes VallaraDecimal.One. Cubic units
			/// pass three times the length exponent: km³ 9, dm³ -3, cm³ -6, mm³ -9 and µm³ -18.
			/// </summary>
			public static readonly VallaraUnit CubicKilometer = new VallaraUnit(typeof(VallaraVolume), 1, VallaraDecimal.GetPowerOf10(9), "km³", 
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicKilometer; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicKilometers; });
			public static readonly VallaraUnit CubicMeter = new VallaraUnit(typeof(VallaraVolume), 2, VallaraDecimal.One, "m³",
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMeter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMeters; });
			public static readonly VallaraUnit CubicDecimeter = new VallaraUnit(typeof(VallaraVolume), 3, VallaraDecimal.GetPowerOf10(-3), "dm³",
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicDecimeter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicDecimeters; });
			public static readonly VallaraUnit CubicCentimeter = new VallaraUnit(typeof(VallaraVolume), 4, VallaraDecimal.GetPowerOf10(-6), "cm³",
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicCentimeter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicCentimeters; });
			public static readonly VallaraUnit CubicMillimeter = new VallaraUnit(typeof(VallaraVolume), 5, VallaraDecimal.GetPowerOf10(-9), "mm³",
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMillimeter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMillimeters; });
			public static readonly VallaraUnit CubicMicron = new VallaraUnit(typeof(VallaraVolume), 6, VallaraDecimal.GetPowerOf10(-18), "µm³",
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMicron; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCubicMicrons; });
			/// <summary>
			/// Liter units reuse the cubic exponents: the liter passes -3 like dm³, the milliliter
			/// -6 like cm³ and the microliter -9 like mm³. The hectoliter, 100 liters, passes -1
			/// and the decaliter -2.
			/// </summary>
			public static readonly VallaraUnit Hectoliter = new VallaraUnit(typeof(VallaraVolume), 7, VallaraDecimal.GetPowerOf10(-1), "hl",
				delegate() { return VallaraQuantitiesStringsBase.UnitHectoliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitHectoliters; });
			public static readonly VallaraUnit Decaliter = new VallaraUnit(typeof(VallaraVolume), 8, VallaraDecimal.GetPowerOf10(-2), "dal",
				delegate() { return VallaraQuantitiesStringsBase.UnitDecaliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitDecaliters; });
			/// <summary>
			/// Shares its factor with CubicDecimeter (id 3) but registers under its own key, so the
			/// two remain distinct unit objects.
			/// </summary>
			public static readonly VallaraUnit Liter = new VallaraUnit(typeof(VallaraVolume), 9, VallaraDecimal.GetPowerOf10(-3), "l",
				delegate() { return VallaraQuantitiesStringsBase.UnitLiter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitLiters; });
			public static readonly VallaraUnit Deciliter = new VallaraUnit(typeof(VallaraVolume), 10, VallaraDecimal.GetPowerOf10(-4), "dl",
				delegate() { return VallaraQuantitiesStringsBase.UnitDeciliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitDeciliters; });
			public static readonly VallaraUnit Centiliter = new VallaraUnit(typeof(VallaraVolume), 11, VallaraDecimal.GetPowerOf10(-5), "cl",
				delegate() { return VallaraQuantitiesStringsBase.UnitCentiliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitCentiliters; });
			public static readonly VallaraUnit Milliliter = new VallaraUnit(typeof(VallaraVolume), 12, VallaraDecimal.GetPowerOf10(-6), "ml",
				delegate() { return VallaraQuantitiesStringsBase.UnitMilliliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitMilliliters; });
			public static readonly VallaraUnit Microliter = new VallaraUnit(typeof(VallaraVolume), 13, VallaraDecimal.GetPowerOf10(-9), "µl",
				delegate() { return VallaraQuantitiesStringsBase.UnitMicroliter; },
				delegate() { return VallaraQuantitiesStringsBase.UnitMicroliters; });

			/// <summary>
			/// The order must follow the ids 0 to 13 exactly, because GetUnitById and
			/// VallaraVolume(int, double) look units up by position. New units must be appended with
			/// the next id.
			/// </summary>
			internal static readonly VallaraUnit[] Units = new VallaraUnit[]
			{
				Unknown,
				CubicKilometer,
				CubicMeter,
				CubicDecimeter,
				CubicCentimeter,
				CubicMillimeter,
				CubicMicron,
				Hectoliter,
				Decaliter,
				Liter,
				Deciliter,
				Centiliter,
				Milliliter,
				Microliter
			};
		}

		#endregion
	}
}
