/*
 * Models areas as a value plus a unit from a fixed table of metric surface units, from km² down to
 * µm², with an Unknown entry at id 0. Each unit is a VallaraUnit that registers itself globally
 * when UnitEnum is first initialized. Its position in UnitEnum.Units is what the integer-id
 * constructor uses to find it. The typed arithmetic and conversion wrappers call the base class's
 * generic operations, which create results through VallaraSurfaceFactory.Make, and then cast the
 * result back to VallaraSurface.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Quantities
{
	/// <summary>
	/// Surface
	/// </summary>
	[Serializable]
	public sealed class VallaraSurface : VallaraPhysicalValue
	{
		#region Cst

		/// <summary>
		/// Must stay above DefaultDomain, because static initializers run in text order and
		/// DefaultDomain copies this reference.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraSurfaceFactory("Surface", typeof(VallaraSurface));
		public static readonly VallaraBaseObject.Factory DefaultDomain = DefaultFactory;

		#endregion

		#region Ctor

		/// <summary>
		/// Make calls this overload, so results of the generic operations carry whatever
		/// formatPrecision the base passes to Make.
		/// </summary>
		public VallaraSurface(VallaraUnit unit, decimal val, int formatPrecision)
			: base(DefaultFactory, unit, val, formatPrecision)
		{
		}

		public VallaraSurface(VallaraUnit unit, decimal val)
            : base(DefaultFactory, unit, val)
		{
		}

		public VallaraSurface(VallaraUnit unit, double val) : base(DefaultFactory, unit, val)
		{
		}

		/// <summary>
		/// unitId indexes UnitEnum.Units directly, so new VallaraSurface(4, 2.5) is 2.5 m². An id
		/// outside 0 to 8 throws IndexOutOfRangeException while the base constructor's arguments
		/// are being evaluated.
		/// </summary>
		public VallaraSurface(int unitId, double val) : base(DefaultFactory, (UnitEnum.Units[unitId]), val)
		{
		}

		private VallaraSurface(VallaraSurface surface) : base(DefaultFactory, surface)
		{
		}

		/// <summary>
		/// Needed for serialization
		/// </summary>
		private VallaraSurface() : base(DefaultFactory)
		{
			// val initialized with 0
		}

		#endregion

		#region Specific operations

		/// <summary>
		/// The cast holds because the factory's Make only creates VallaraSurface.
		/// </summary>
		public VallaraSurface ConvertedTo(VallaraUnit unit)
		{
			return (VallaraSurface)GenericConvertedTo(unit);
		}

		public VallaraSurface Add(VallaraSurface val)
		{
			return (VallaraSurface)GenericAdd(val);
		}

		public VallaraSurface Subtract(VallaraSurface val)
		{
			return (VallaraSurface)GenericSubtract(val);
		}

		public VallaraSurface MultipliedBy(decimal dec)
		{
			return (VallaraSurface)GenericMultipliedBy(dec);
		}

		public VallaraSurface DividedBy(decimal dec)
		{
			return (VallaraSurface)GenericDividedBy(dec);
		}
 
		#endregion

		#region Facto
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}
		#endregion

		#region VallaraSurfaceFactory Class

		/// <summary>
		/// Ties VallaraSurface to its unit table and builds results of the concrete type for the
		/// generic operations.
		/// </summary>
		public class VallaraSurfaceFactory : VallaraPhysicalValueFactory
		{
			#region Ctor

			public VallaraSurfaceFactory(string name, Type type) : base (name, type) {}

			#endregion

			#region VallaraPhysicalValueFactory Membres

			/// <summary>
			/// Hands out the shared UnitEnum.Units array itself, not a copy, so a caller that
			/// writes into it changes id lookups for every surface.
			/// </summary>
			public override VallaraUnit[] Units
			{
				get { return UnitEnum.Units; }
			}

			/// <summary>
			/// mainMng is ignored. Being nested, the factory may call the private parameterless
			/// constructor, which nothing outside VallaraSurface can.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraSurface();
			}
			
			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision)
			{
				return new VallaraSurface(unit, val, formatPrecision);
			}

			#endregion
		}


		#endregion

		#region Enum

		public static class UnitEnum
		{
			/// <summary>
			/// A placeholder with id 0 and factor 1; its singular and plural names both come from
			/// the same UnitUnknown text.
			/// </summary>
			public static readonly VallaraUnit Unknown = new VallaraUnit(typeof(VallaraSurface), 0, 1, "?", 
				delegate() { return VallaraQuantitiesStringsBase.UnitUnknown; },
				delegate() { return VallaraQuantitiesStringsBase.UnitUnknown; });
			/// <summary>
			/// Factors are set against the square meter, which has 1. Each exponent passed is twice
			/// that of the matching length (km 3 gives 6, dm -1 gives -2, cm -4, mm -6, µm -6 gives
			/// -12). The hectare and the are take 4 and 2, being 10,000 and 100 square meters.
			/// </summary>
			public static readonly VallaraUnit SquareKilometer = new VallaraUnit(typeof(VallaraSurface), 1, VallaraDecimal.GetPowerOf10(6),
				"km²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareKilometer; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareKilometers; });
			public static readonly VallaraUnit Hectare = new VallaraUnit(typeof(VallaraSurface), 2, VallaraDecimal.GetPowerOf10(4),
				"ha", 
				delegate() { return VallaraQuantitiesStringsBase.UnitHectare; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitHectares; });
			public static readonly VallaraUnit Are = new VallaraUnit(typeof(VallaraSurface), 3, VallaraDecimal.GetPowerOf10(2),
				"a", 
				delegate() { return VallaraQuantitiesStringsBase.UnitAre; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitAres; });
			public static readonly VallaraUnit SquareMeter = new VallaraUnit(typeof(VallaraSurface), 4, 1, 
				"m²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMeter; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMeters; });
			public static readonly VallaraUnit SquareDecimeter = new VallaraUnit(typeof(VallaraSurface), 5, VallaraDecimal.GetPowerOf10(-2),
				"dm²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareDecimeter; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareDecimeters; });
			public static readonly VallaraUnit SquareCentimeter = new VallaraUnit(typeof(VallaraSurface), 6, VallaraDecimal.GetPowerOf10(-4),
				"cm²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareCentimeter; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareCentimeters; });
			public static readonly VallaraUnit SquareMillimeter = new VallaraUnit(typeof(VallaraSurface), 7, VallaraDecimal.GetPowerOf10(-6),
				"mm²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMillimeter; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMillimeters; });
			public static readonly VallaraUnit SquareMicron = new VallaraUnit(typeof(VallaraSurface), 8, VallaraDecimal.GetPowerOf10(-12),
				"µm²", 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMicron; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitSquareMicrons; });

			/// <summary>
			/// The order must match the ids 0 to 8, because VallaraSurface(int, double) looks units up
			/// by index. Inserting or reordering an entry silently changes which unit an id
			/// selects.
			/// </summary>
			internal static readonly VallaraUnit[] Units = new VallaraUnit[]
			{
				Unknown,
				SquareKilometer,
				Hectare,
				Are,
				SquareMeter,
				SquareDecimeter,
				SquareCentimeter,
				SquareMillimeter,
				SquareMicron
			};
		}
		#endregion
	}
}
