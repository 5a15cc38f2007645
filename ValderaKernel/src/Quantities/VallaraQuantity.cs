/*
 * Holds a plain quantity whose only units are an empty unit and the unit "u", both with factor 1.
 * Arithmetic and conversion go to the base class's generic operations, which build their results
 * through the nested factory, so each public wrapper only casts the result back to
 * VallaraQuantity. The factory also supplies the unit list and can create blank instances through
 * the private constructor.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Quantities
{
	/// <summary>
	/// Pour toute propriété correspondant à une quantité sans spécification physique
	/// </summary>
	[Serializable]
	public sealed class VallaraQuantity : VallaraPhysicalValue
	{
		#region Cst

		/// <summary>
		/// Static field initializers run in text order, so this line must stay above Zero and
		/// DefaultDomain. Moved below them, it would pass null to Zero's base constructor and leave
		/// DefaultDomain null.
		/// </summary>
		public static readonly VallaraQuantityFactory DefaultFactory = new VallaraQuantityFactory("Quantity", typeof(VallaraQuantity));
		public static readonly VallaraBaseObject.Factory DefaultDomain = DefaultFactory;
        /// <summary>
        /// Building Zero also initializes UnitEnum, which registers both units in VallaraUnit's
        /// shared map under keys such as "VallaraQuantity/1". Registering the same key a second
        /// time throws.
        /// </summary>
        public static readonly VallaraQuantity Zero = new VallaraQuantity(UnitEnum.Unit, 0);

        #endregion

		#region Ctor

		public VallaraQuantity(VallaraUnit unit, decimal val, int formatPrecision)
            : base(DefaultFactory, unit, val, formatPrecision)
		{
		}

		public VallaraQuantity(VallaraUnit unit, decimal val)
            : base(DefaultFactory, unit, val)
		{
		}

		private VallaraQuantity(VallaraQuantity quantity) : base(DefaultFactory, quantity)
		{
		}

		/// <summary>
		/// Needed for serialization
		/// </summary>
		private VallaraQuantity() : base(DefaultFactory)
		{ 
			// val initialized with 0
		}

		#endregion

		#region Specific operations

		/// <summary>
		/// The cast holds because the generic operations build their results through this factory's
		/// Make, which only creates VallaraQuantity.
		/// </summary>
		public VallaraQuantity ConvertedTo(VallaraUnit unit)
		{
			return (VallaraQuantity) GenericConvertedTo(unit);
		}

		public VallaraQuantity Add(VallaraQuantity val)
		{
			return (VallaraQuantity) GenericAdd(val);
		}

		public VallaraQuantity Subtract(VallaraQuantity val)
		{
			return (VallaraQuantity) GenericSubtract(val);
		}


		public VallaraQuantity MultipliedBy(decimal dec)
		{
			return (VallaraQuantity) GenericMultipliedBy(dec);
		}

		public VallaraQuantity DividedBy(decimal dec)
		{
			return (VallaraQuantity) GenericDividedBy(dec);
		}

		#endregion

		#region Facto
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}
		
		#endregion

        #region VallaraQuantityFactory Class

        /// <summary>
        /// Links VallaraQuantity to its unit list and lets the base class create results of the
        /// concrete type.
        /// </summary>
        public class VallaraQuantityFactory : VallaraPhysicalValueFactory
        {
            #region Ctor

            public VallaraQuantityFactory(string name, Type type) : base(name, type) { }

            #endregion

            #region VallaraPhysicalValueFactory Membres

            public override VallaraUnit[] Units
            {
                get { return UnitEnum.Units; }
            }

			/// <summary>
			/// mainMng is not consulted. As a nested class, the factory can call the private
			/// parameterless constructor that outside code cannot reach.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraQuantity();
			}

			protected internal override VallaraPhysicalValue Make(VallaraUnit unit, decimal val, int formatPrecision)
            {
				return new VallaraQuantity(unit, val, formatPrecision);
            }

            #endregion
        }

        #endregion
		#region Enum

		public static class UnitEnum
		{
			/// <summary>
			/// Id 0, factor 1 and an empty symbol; unlike Unit, it is given no name delegates.
			/// </summary>
			public static readonly VallaraUnit Empty = new VallaraUnit(typeof(VallaraQuantity), 0, 1, "", null, null);
			public static readonly VallaraUnit Unit = new VallaraUnit(typeof(VallaraQuantity), 1, 1, 
				"u", 
				delegate() { return VallaraQuantitiesStringsBase.UnitUnit; }, 
				delegate() { return VallaraQuantitiesStringsBase.UnitUnits; });

			internal static readonly VallaraUnit[] Units = new VallaraUnit[]
			{
				Empty,
				Unit
			};
		}

    	#endregion
	}
}
