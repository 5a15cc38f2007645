using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Quantities {

	/// <summary>
	/// Represents a physical value expressed in mass units (masa, peso).
	/// </summary>
	[System.Serializable]
	public sealed class VallaraWeight : VallaraPhysicalValue {

		#region Domain

		/// <summary>
		/// The factory for instances of <see cref="VallaraWeight" />.
		/// </summary>
		public static readonly Factory DefaultFactory = new VallaraWeightDomain("Weight", typeof(VallaraWeight));

		/// <summary>
		/// Set to <see cref="DefaultFactory" />.
		/// </summary>
		public static readonly Factory DefaultDomain = DefaultFactory;

		/// <summary>
		/// Factory class for <see cref="VallaraWeight" />.
		/// </summary>
		public class VallaraWeightDomain : VallaraPhysicalValueFactory {

			public VallaraWeightDomain(string name, System.Type type)
				: base(name, type) {
			}

			/// <summary>
			/// Returns the shared static array, so callers that change its elements also change
			/// what every VallaraWeight factory sees.
			/// </summary>
			public override VallaraUnit[] Units {
				get { return UnitEnum.Units; }
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) {
				return new VallaraWeight();
			}

			/// <summary>
			/// Called by the generic arithmetic and conversion in the base class, which is how
			/// ConvertedTo, Add and the other operations return a VallaraWeight and not just a base
			/// physical value.
			/// </summary>
			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision) {
				return new VallaraWeight(unit, val, formatPrecision);
			}

		}

		#endregion Domain

		/// <summary>
		/// Set of <see cref="VallaraUnit" /> static members.
		/// </summary>
		public static class UnitEnum {

			/// <summary>
			/// Unknown takes id 0 and a factor of 1, so it stays at index 0 of Units.
			/// </summary>
			public static readonly VallaraUnit Unknown = new VallaraUnit(typeof(VallaraWeight), 0, 1, "?",
			                                                     () => VallaraQuantitiesStringsBase.UnitUnknown,
			                                                     () => VallaraQuantitiesStringsBase.UnitUnknown);

			/// <summary>
			/// The third argument is the size of the unit in grams, so one ton is 10^6 g and one
			/// milligram is 10^-3 g.
			/// </summary>
			public static readonly VallaraUnit Ton = new VallaraUnit(typeof(VallaraWeight), 1, VallaraDecimal.GetPowerOf10(6), "T",
			                                                 () => VallaraQuantitiesStringsBase.UnitTon,
			                                                 () => VallaraQuantitiesStringsBase.UnitTons);	

			public static readonly VallaraUnit Quintal = new VallaraUnit(typeof(VallaraWeight), 2, VallaraDecimal.GetPowerOf10(5), "qt",
			                                                     () => VallaraQuantitiesStringsBase.UnitQuintal,
			                                                     () => VallaraQuantitiesStringsBase.UnitQuintals);	

			public static readonly VallaraUnit Kilogram = new VallaraUnit(typeof(VallaraWeight), 3, VallaraDecimal.GetPowerOf10(3), "kg",
			                                                      () => VallaraQuantitiesStringsBase.UnitKilogram,
			                                                      () => VallaraQuantitiesStringsBase.UnitKilograms);	

			/// <summary>
			/// Gram is the reference unit with a factor of 1; every other factor is relative to it.
			/// </summary>
			public static readonly VallaraUnit Gram = new VallaraUnit(typeof(VallaraWeight), 4, 1, "g",
			                                                  () => VallaraQuantitiesStringsBase.UnitGram,
			                                                  () => VallaraQuantitiesStringsBase.UnitGrams);	

			public static readonly VallaraUnit Decigram = new VallaraUnit(typeof(VallaraWeight), 5, VallaraDecimal.GetPowerOf10(-1), "dg",
			                                                      () => VallaraQuantitiesStringsBase.UnitDecigram,
			                                                      () => VallaraQuantitiesStringsBase.UnitDecigrams);	

			public static readonly VallaraUnit Centigram = new VallaraUnit(typeof(VallaraWeight), 6, VallaraDecimal.GetPowerOf10(-2), "cg",
			                                                      () => VallaraQuantitiesStringsBase.UnitCentigram,
			                                                      () => VallaraQuantitiesStringsBase.UnitCentigrams);	

			public static readonly VallaraUnit Milligram = new VallaraUnit(typeof(VallaraWeight), 7, VallaraDecimal.GetPowerOf10(-3), "mg",
			                                                       () => VallaraQuantitiesStringsBase.UnitMilligram,
			                                                       () => VallaraQuantitiesStringsBase.UnitMilligrams);	

			public static readonly VallaraUnit Microgram = new VallaraUnit(typeof(VallaraWeight), 8, VallaraDecimal.GetPowerOf10(-6), "µg",
			                                                       () => VallaraQuantitiesStringsBase.UnitMicrogram,
			                                                       () => VallaraQuantitiesStringsBase.UnitMicrograms);	

			/// <summary>
			/// Order must follow the ids given to each unit: entry n has id n, and GetUnitById
			/// relies on this.
			/// </summary>
			public static readonly VallaraUnit[] Units = new[] {
			                                               	Unknown, Ton, Quintal, Kilogram, Gram, Decigram, Centigram, Milligram, Microgram, 
			                                               };

		}

		/// <summary>
		/// Constructor with format precision.
		/// </summary>
		public VallaraWeight(VallaraUnit unit, decimal val, int formatPrecision)
			: base(DefaultFactory, unit, val, formatPrecision) {

		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public VallaraWeight()
			: base(DefaultFactory) {

		}

		/// <summary>
		/// Convenient constructor.
		/// </summary>
		public VallaraWeight(VallaraUnit unit, decimal val)
			: base(DefaultFactory, unit, val) {

		}

		/// <summary>
		/// Convenient constructor.
		/// </summary>
		public VallaraWeight(VallaraUnit unit, double val)
			: base(DefaultFactory, unit, val) {

		}

		/// <summary>
		/// Resolves the unit through GetUnitById, so unitId must be a valid index into
		/// UnitEnum.Units.
		/// </summary>
		public VallaraWeight(int unitId, double val)
			: this(GetUnitById(unitId), val) {
		}

		/// <summary>
		/// New instance with same properties as instance.
		/// </summary>
		private VallaraWeight(VallaraWeight weight)
			:
				base(DefaultFactory, weight) {
		}

		public static VallaraUnit GetUnitById(int id) {
			// The id is the unit's position in Units, which matches the id each unit is built
			// with, so reordering Units or adding a unit out of sequence breaks this lookup. An id
			// outside 0..8 throws IndexOutOfRangeException.
			return UnitEnum.Units[id];
		}

		/// <summary>
		/// Gets a new instance converted to supplied unit.
		/// </summary>
		public VallaraWeight ConvertedTo(VallaraUnit unit) {
			// The cast holds because the base class builds results through VallaraWeightDomain.Make.
			return (VallaraWeight) GenericConvertedTo(unit);
		}

		/// <summary>
		/// Calculates sum of instance and supplied value.
		/// </summary>
		public VallaraWeight Add(VallaraWeight val) {
			return (VallaraWeight) GenericAdd(val);
		}

		/// <summary>
		/// Calculates difference (subtraction) with supplied value.
		/// </summary>
		public VallaraWeight Subtract(VallaraWeight val) {
			return (VallaraWeight) GenericSubtract(val);
		}

		/// <summary>
		/// Multiplies by supplied decimal.
		/// </summary>
		public VallaraWeight MultipliedBy(decimal dec) {
			return (VallaraWeight) GenericMultipliedBy(dec);
		}

		/// <summary>
		/// Divides by supplied decimal.
		/// </summary>
		public VallaraWeight DividedBy(decimal dec) {
			return (VallaraWeight) GenericDividedBy(dec);
		}

		/// <summary>
		/// Gets the factory.
		/// </summary>
		public VallaraBaseObject.Factory GetFactory() {
			return DefaultFactory;
		}

	}

}
