/*
 * Stores one chart-to-data-group link as an entity holding the two ids, ChartId and DataGroupId.
 * The Factory defines three Guid columns and two read-only reference properties, LinkToChart and
 * LinkToDataGroup, which resolve each id through the target type's IdxPrimaryKey. It then indexes
 * the links by (DataGroupId, ChartId), makes (ChartId, DataGroupId) the secondary key and makes
 * InstanceId the primary key. As an extended indirection factory, it tells a caller which
 * reference property to follow from a link: the data group going forward, the chart in reverse.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
	[Serializable]
	public sealed class PrinoraDiagnosticsChartToDataGroupLinkObject : VallaraBaseObject
	{
		// ***********************************************************************************
		private PrinoraDiagnosticsChartToDataGroupLinkObject (Factory factory, VallaraMainManager mainMng) : base (factory, mainMng)
		{
		}

		public Guid ChartId
		{
			get
			{
				return this.GuidPropertyValue (_getFactory ().ChartIdProperty);
			}
			set
			{
				SetGuidPropertyValue (_getFactory ().ChartIdProperty, value);
			}
		}

		public Guid DataGroupId
		{
			get
			{
				return this.GuidPropertyValue (_getFactory ().DataGroupIdProperty);
			}
			set
			{
				SetGuidPropertyValue (_getFactory ().DataGroupIdProperty, value);
			}
		}

		public PrinoraDiagnosticsChartObject LinkToChart
		{
			get
			{
				// There is no setter. To point the link at another chart, change ChartId, and this
				// property resolves again through PrinoraDiagnosticsChart.IdxPrimaryKey.
				return (PrinoraDiagnosticsChartObject)this.GetPropertyValue (_getFactory ().LinkToChartProperty);
			}
		}

		public PrinoraDiagnosticsDataGroupObject LinkToDataGroup
		{
			get
			{
				// This property resolves from DataGroupId in the same way as LinkToChart resolves
				// from ChartId, here through the data group's IdxPrimaryKey.
				return (PrinoraDiagnosticsDataGroupObject)this.GetPropertyValue (_getFactory ().LinkToDataGroupProperty);
			}
		}

		private Factory _getFactory ()
		{
			return (Factory)GetFactory ();
		}

		// ***********************************************************************************
		[Serializable]
		public sealed class Factory : VallaraBaseObject.Factory, IVallaraExtendedIndirectionFactory
		{
			internal readonly VallaraProperty InstanceIdProperty, ChartIdProperty, DataGroupIdProperty,
			                              LinkToChartProperty, LinkToDataGroupProperty;
			/// <summary>
			/// ByDataGroupIndex is kept as a field, while the secondary and primary keys are
			/// registered only through MakeSecondaryKey and MakePrimaryKey.
			/// </summary>
			internal readonly VallaraIndex ByDataGroupIndex;

			// *******************************************************************************
			internal Factory (PrinoraDiagnosticsManager.Factory managerFactory) : base (managerFactory.WorldObject, typeof (PrinoraDiagnosticsChartToDataGroupLinkObject), "PrinoraDiagnosticsChartToDataGroupLink")
			{
				this.InstanceIdProperty = new VallaraProperty (this, InstanceIdPropertyName, InstanceIdPropertyName, VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly);
				// ChartId and DataGroupId are Mandatory but not ReadOnly, which lets AddDataGroup
				// on the chart set them after the link has been created.
				this.ChartIdProperty = new VallaraProperty (this, "ChartId", "ChartId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);
				this.DataGroupIdProperty = new VallaraProperty (this, "DataGroupId", "DataGroupId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);
				// The lazy domain thunk names its type by a full string, so renaming the type or
				// namespace breaks it only when it is resolved.
				this.LinkToChartProperty = new VallaraProperty (this, "LinkToChart", new VallaraDomainThunk ("Valdera.Kernel.Diagnostics.PrinoraDiagnosticsChartObject"),
					"PrinoraDiagnosticsChart.IdxPrimaryKey(ChartId)", VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly);
				this.LinkToDataGroupProperty = new VallaraProperty (this, "LinkToDataGroup", new VallaraDomainThunk ("Valdera.Kernel.Diagnostics.PrinoraDiagnosticsDataGroupObject"),
					"PrinoraDiagnosticsDataGroup.IdxPrimaryKey(DataGroupId)", VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly);
				// This index is ordered DataGroupId first, so links can be looked up by data group
				// as well as by chart.
				ByDataGroupIndex = new VallaraIndex (this, "ByDataGroup", new VallaraProperty[] { DataGroupIdProperty, ChartIdProperty }, true, true, "", true);

				// The secondary key (ChartId, DataGroupId) is what the chart's LinksToPrinoraDataGroup
				// expression selects on.
				MakeSecondaryKey (new VallaraProperty[] { ChartIdProperty, DataGroupIdProperty }, true);
				MakePrimaryKey ("IdxPrimaryKey", new VallaraProperty[] { InstanceIdProperty });
			}

			// ***************************************************************************
			public override VallaraBaseObject NewInstance (VallaraMainManager mainMng)
			{
				return new PrinoraDiagnosticsChartToDataGroupLinkObject (this, mainMng);
			}

			public VallaraProperty[] GetIndirectionPKProperties (bool reverse)
			{
				// Always throws, so callers may only use GetIndirectionProperty.
				throw new NotSupportedException ();
			}

			public VallaraProperty GetIndirectionProperty (bool reverse)
			{
				// Forward goes to the data group and reverse goes to the chart.
				return reverse ? LinkToChartProperty : LinkToDataGroupProperty;
			}
		}


	}
}
