/*
 * Defines a persisted diagnostics group record. Its nested Factory builds the property schema
 * once, and the instance accessors read and write values through that schema. The Factory declares
 * a mandatory read-only InstanceId as the only primary key field, a string Name, a Data collection
 * of data points and a collection of chart links. Both collections are defined by query strings
 * keyed on InstanceId. Every accessor reaches its property objects through _getFactory, so an
 * instance only works when this Factory created it through NewInstance.
 */
using System;





using Valdera.Kernel.Core;

using Valdera.Kernel.Expressions;

using Valdera.Kernel.Collections;

using Valdera.Kernel.Meta;





namespace Valdera.Kernel.Diagnostics

{
  [Serializable]

  public sealed class PrinoraDiagnosticsDataGroupObject : VallaraBaseObject

  {

		#region Domain

		[Serializable]

		public sealed class Factory: VallaraBaseObject.Factory, IPrinoraSystemFactory

		{

			/// <summary>
			/// Sole member of IdxPrimaryKey, and the value that both collection query strings pass
			/// as InstanceId.
			/// </summary>
			internal readonly VallaraProperty    InstanceIdProperty;

			internal readonly VallaraProperty    NameProperty;

			internal readonly VallaraProperty    DataProperty;

			internal readonly VallaraProperty    LinksToPrinoraChartProperty;



       /// <summary>
       /// Registers the class under the name "PrinoraDiagnosticsDataGroup", which
       /// PrinoraDiagnosticsDataObject's DataGroup query string uses, so renaming it breaks that
       /// lookup.
       /// </summary>
       internal Factory(PrinoraDiagnosticsManager.Factory managerFactory)

         : base(managerFactory.WorldObject, typeof(PrinoraDiagnosticsDataGroupObject), "PrinoraDiagnosticsDataGroup")

      {

        // InstanceIdPropertyName is inherited and is used for both name arguments.
        InstanceIdProperty = new VallaraProperty(this, InstanceIdPropertyName,InstanceIdPropertyName , VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory|VallaraProperty.Flags.ReadOnly);

        NameProperty = new VallaraProperty(this, "Name"   , VallaraString.Domain.Make(200, true));

        // Filled by querying the ByDataGroup index of PrinoraDiagnosticsData with this group's
        // InstanceId, so it mirrors the DataGroupId stored on each data point.
        DataProperty = new VallaraProperty(this, "Data" , VallaraCollection.DefaultDomain, "PrinoraDiagnosticsData.ByDataGroup(InstanceId)");

        // The link query passes this group's InstanceId followed by "*", so the chart list is tied
        // to the group's key in the same way as Data.
        LinksToPrinoraChartProperty = new VallaraProperty(this, "LinksToPrinoraChart" , VallaraCollection.DefaultDomain, "PrinoraDiagnosticsChartToDataGroupLink.ByDataGroup(InstanceId,*)", VallaraProperty.Flags.Vital);



        // primary key

        MakePrimaryKey("IdxPrimaryKey", new VallaraProperty[] { InstanceIdProperty});



      }



      #region Creation

			/// <summary>
			/// The constructor is private, so this is the only way an instance comes into being,
			/// and it binds the instance to this Factory.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)

			{

          return new PrinoraDiagnosticsDataGroupObject(this, mainMng);

			}



      /// <summary>
      /// Hides the base method to return a typed list; the cast succeeds only if the base call
      /// yields a VallaraList of this type, such as the one the override below builds.
      /// </summary>
      new public VallaraList<PrinoraDiagnosticsDataGroupObject> NewCollection()

      {

          return (VallaraList<PrinoraDiagnosticsDataGroupObject>)base.NewCollection();

      }



      /// <summary>
      /// Passes every argument through unchanged, so sorting, restriction and read-only behaviour
      /// come entirely from VallaraList.
      /// </summary>
      public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)

      {

          return new VallaraList<PrinoraDiagnosticsDataGroupObject>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);

      }



      #endregion

		}

		#endregion



		#region Constructors

    /// <summary>
    /// Callers outside the Factory cannot construct instances directly.
    /// </summary>
    private PrinoraDiagnosticsDataGroupObject(Factory factory, VallaraMainManager mainMng)

			: base(factory, mainMng)

		{

		}

	  #endregion



		#region Properties

		#region InstanceId

		public System.Guid InstanceId

		{

			get

			{

				return GuidPropertyValue(_getFactory().InstanceIdProperty);

			}

			set

			{

				SetGuidPropertyValue(_getFactory().InstanceIdProperty, value);

			}

		}

		#endregion



		#region Name

		public string Name

		{

			get

			{

				return StringPropertyValue(_getFactory().NameProperty);

			}

			set

			{

				SetStringPropertyValue(_getFactory().NameProperty, value);

			}

		}

		#endregion



		#region Data

		/// <summary>
		/// Getter only, and untyped, unlike DataGroup below; its contents come from the query
		/// attached to DataProperty.
		/// </summary>
		public VallaraCollection Data

		{

			get

			{

				return 

					CollectionPropertyValue(_getFactory().DataProperty);

			}

		}

		#endregion



		#region DataGroup

		/// <summary>
		/// Returns a typed list of chart objects, reached indirectly through
		/// LinksToPrinoraChartProperty rather than through Data.
		/// </summary>
		public VallaraList<PrinoraDiagnosticsChartObject> DataGroup

		{

			get

			{

				return (VallaraList<PrinoraDiagnosticsChartObject>)

					GetIndirectCollection(_getFactory().LinksToPrinoraChartProperty, false, null, null, null);

			}

		}

		#endregion

		#endregion



		#region Private

		/// <summary>
		/// The cast holds because NewInstance passes this Factory to the base constructor.
		/// </summary>
		private Factory _getFactory()

		{

			return (Factory)GetFactory();

		}

		#endregion  

  }
}
