/*
 * Defines a single diagnostics data point record, with a nested Factory that declares its schema
 * and instance properties that read and write through it. Each point has its own InstanceId
 * primary key and a mandatory read-only DataGroupId naming its group. It also has an Int64 Index
 * tied to the "Ecriture" sequence, plus a label, tooltip, timestamp and double Value. The
 * ByDataGroup index over DataGroupId is what the group record's Data query uses. The DataGroup
 * property goes the other way, looking the group up by its IdxPrimaryKey.
 */
using System;





using Valdera.Kernel.Core;

using Valdera.Kernel.DateTime;

using Valdera.Kernel.Expressions;

using Valdera.Kernel.Meta;





namespace Valdera.Kernel.Diagnostics

{
  [Serializable]

  public sealed class PrinoraDiagnosticsDataObject : VallaraBaseObject

  {

		#region Domain

		[Serializable]

		public sealed class Factory: VallaraBaseObject.Factory, IPrinoraSystemFactory

		{

			internal readonly VallaraProperty    InstanceIdProperty;

			/// <summary>
			/// Holds the owning group's InstanceId; it uses the same Guid domain, so ByDataGroup
			/// lookups with a group's key match it.
			/// </summary>
			internal readonly VallaraProperty    DataGroupIdProperty;

			internal readonly VallaraProperty    IndexProperty;

			internal readonly VallaraProperty    TimeStampProperty;

			internal readonly VallaraProperty    LabelProperty;

			internal readonly VallaraProperty    TooltipProperty;

			internal readonly VallaraProperty    ValueProperty;

			/// <summary>
			/// Read-only reference to the owning group, defined by a query on DataGroupId rather
			/// than by its own key field.
			/// </summary>
			internal readonly VallaraProperty    DataGroupProperty;

			/// <summary>
			/// Queried by name as "ByDataGroup" from the group record's Data property, so renaming
			/// it breaks that query string.
			/// </summary>
			internal readonly VallaraIndex       IndexByDataGroup;



      /// <summary>
      /// Registers the class as "PrinoraDiagnosticsData", the prefix the group record's Data query
      /// string uses.
      /// </summary>
      internal Factory(PrinoraDiagnosticsManager.Factory managerFactory)

         : base(managerFactory.WorldObject, typeof(PrinoraDiagnosticsDataObject), "PrinoraDiagnosticsData")

      {

        InstanceIdProperty = new VallaraProperty(this,InstanceIdPropertyName, InstanceIdPropertyName,VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory|VallaraProperty.Flags.ReadOnly);

        DataGroupIdProperty = new VallaraProperty(this, "DataGroupId", "DataGroupId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory|VallaraProperty.Flags.ReadOnly);

        // Mandatory and EditMandatory, and tied below to the "Ecriture" sequence by AddSequence.
        IndexProperty = new VallaraProperty(this, "Index" , VallaraInteger.Int64Domain,  VallaraProperty.Flags.Mandatory|VallaraProperty.Flags.EditMandatory);

        LabelProperty = new VallaraProperty(this, "Label"   , VallaraString.Domain.Make(30,true));

        TooltipProperty = new VallaraProperty(this, "Tooltip"   , VallaraString.Domain.Make(100,true));

        TimeStampProperty = new VallaraProperty(this, "TimeStamp",VallaraTimestamp.DefaultDomain);

        ValueProperty = new VallaraProperty(this, "Value"   , VallaraDouble.DefaultDomain);

        // The group type is named by a full type name string, so moving or renaming that class
        // breaks this property.
        DataGroupProperty = new VallaraProperty(this, "DataGroup" , new VallaraDomainThunk("Valdera.Kernel.Diagnostics.PrinoraDiagnosticsDataGroupObject"),"PrinoraDiagnosticsDataGroup.IdxPrimaryKey(DataGroupId)" , VallaraProperty.Flags.ReadOnly);



        // primary key

        MakePrimaryKey("IdxPrimaryKey", new VallaraProperty[] { InstanceIdProperty});

        // Takes only DataGroupId, with false as its last argument; many points share one group
        // key.
        IndexByDataGroup = new VallaraIndex(this, "ByDataGroup", new VallaraProperty[] {  DataGroupIdProperty  }, false);

        AddSequence("Ecriture", IndexProperty);

      }



      #region Creation

			/// <summary>
			/// The constructor is private, so points are only created here, bound to this Factory.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)

			{

          return new PrinoraDiagnosticsDataObject(this, mainMng);

			}

      #endregion

		}

		#endregion



		#region Constructors

    private PrinoraDiagnosticsDataObject(Factory factory, VallaraMainManager mainMng)

			: base(factory, mainMng)

		{

		}

	  #endregion



		#region Properties

		#region Value

		public double Value

		{

			get

			{

				return DoublePropertyValue(_getFactory().ValueProperty);

			}

			set

			{

				SetDoublePropertyValue(_getFactory().ValueProperty, value);

			}

		}

		#endregion



		#region TimeStamp

		public VallaraTimestamp TimeStamp

		{

			get

			{

				return TimestampPropertyValue(_getFactory().TimeStampProperty);

			}

			set

			{

				SetTimestampPropertyValue(_getFactory().TimeStampProperty, value);

			}

		}

		#endregion



		#region Label

		public string Label

		{

			get

			{

				return StringPropertyValue(_getFactory().LabelProperty);

			}

			set

			{

				SetStringPropertyValue(_getFactory().LabelProperty, value);

			}

		}

		#endregion



		#region Tooltip

		public string Tooltip

		{

			get

			{

				return StringPropertyValue(_getFactory().TooltipProperty);

			}

			set

			{

				SetStringPropertyValue(_getFactory().TooltipProperty, value);

			}

		}

		#endregion



		#region DataGroupId

		/// <summary>
		/// Typed Guid? and read through NullableGuidPropertyValue, unlike the group's plain Guid
		/// InstanceId, so callers must handle null.
		/// </summary>
		public System.Nullable<Guid> DataGroupId

		{

			get

			{

				return NullableGuidPropertyValue(_getFactory().DataGroupIdProperty);

			}

			set

			{

				SetGuidPropertyValue(_getFactory().DataGroupIdProperty, value);

			}

		}

		#endregion



		#region DataGroup

		/// <summary>
		/// Casts the raw property value to the group type; it yields whatever the query on
		/// DataGroupId resolves.
		/// </summary>
		public PrinoraDiagnosticsDataGroupObject DataGroup

		{

			get

			{

				return (PrinoraDiagnosticsDataGroupObject)

					GetPropertyValue(_getFactory().DataGroupProperty);

			}

			set

			{

				SetPropertyValue(_getFactory().DataGroupProperty, value);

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
