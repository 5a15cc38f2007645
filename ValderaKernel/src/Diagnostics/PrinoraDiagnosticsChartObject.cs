/*
 * Stores a diagnostics chart as an entity whose values live in property descriptors built by the
 * nested Factory, not in fields of the object. The Factory constructor creates the InstanceId,
 * Name and link-collection descriptors and makes InstanceId the primary key. Each accessor gets
 * the factory through _getFactory and reads or writes through the base class's typed property
 * methods. Data groups are never held directly: DataGroup reads them through link entities, and
 * AddDataGroup asks the diagnostic manager for a new link and fills in both ids.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Diagnostics
{
	[Serializable]
	public sealed class PrinoraDiagnosticsChartObject : VallaraBaseObject
	{
		// ***********************************************************************************
		private PrinoraDiagnosticsChartObject (Factory factory, VallaraMainManager mainMng) : base (factory, mainMng)
		{
		}

		public Guid InstanceId
		{
			get
			{
				// InstanceId is declared Mandatory and ReadOnly in the Factory and is the only
				// column of the primary key.
				return this.GuidPropertyValue (_getFactory ().InstanceIdProperty);
			}
			set
			{
				SetGuidPropertyValue (_getFactory ().InstanceIdProperty, value);
			}
		}

		public string Name
		{
			get
			{
				return this.StringPropertyValue (_getFactory ().NameProperty);
			}
			set
			{
				SetStringPropertyValue (_getFactory ().NameProperty, value);
			}
		}

		public VallaraList<PrinoraDiagnosticsDataGroupObject> DataGroup
		{
			get
			{
				// Goes through the link entities, matched by the chart's InstanceId on the link's
				// secondary key.
				return (VallaraList<PrinoraDiagnosticsDataGroupObject>)GetIndirectCollection (_getFactory ().LinksToPrinoraDataGroupProperty, false, null, null, null);
			}
		}

		public PrinoraDiagnosticsChartToDataGroupLinkObject AddDataGroup (PrinoraDiagnosticsDataGroupObject dataGroup)
		{
			// Creates only a link object with both ids set; the chart and data group themselves
			// stay as they are.
			var link = ((PrinoraBaseMainManager)MainManager).Cache.DiagnosticManager.CreateDiagnosticChartToDataGroupLink ();
			// Guid is a value type, so the link gets a copy of each id at this moment and holds no
			// reference to the chart or the data group.
			link.ChartId = InstanceId;
			// A null dataGroup throws here, after the link has been created and its ChartId set.
			link.DataGroupId = dataGroup.InstanceId;
			return link;
		}

		private Factory _getFactory ()
		{
			return (Factory)GetFactory ();
		}

		// ***********************************************************************************
		[Serializable]
		public sealed class Factory : VallaraBaseObject.Factory, IPrinoraSystemFactory
		{
			internal readonly VallaraProperty InstanceIdProperty, NameProperty, LinksToPrinoraDataGroupProperty;

			// *******************************************************************************
			internal Factory (PrinoraDiagnosticsManager.Factory managerFactory) : base (managerFactory.WorldObject, typeof (PrinoraDiagnosticsChartObject), "PrinoraDiagnosticsChart")
			{
				this.InstanceIdProperty = new VallaraProperty (this, InstanceIdPropertyName, InstanceIdPropertyName, VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory | VallaraProperty.Flags.ReadOnly);
				// Unlike InstanceId, Name gets no flags, so it is not Mandatory.
				this.NameProperty = new VallaraProperty (this, "Name", VallaraString.Domain.Make (200, true));
				// The key expression "(InstanceId,*)" matches links whose first secondary-key
				// column, ChartId, equals this chart's InstanceId.
				this.LinksToPrinoraDataGroupProperty =
					new VallaraProperty (this, "LinksToPrinoraDataGroup", VallaraCollection.DefaultDomain,
					"PrinoraDiagnosticsChartToDataGroupLink.IdxSecondaryKey(InstanceId,*)", VallaraProperty.Flags.Vital);

				// The primary key is the InstanceId alone, and LinkToChart on the link resolves
				// through it.
				MakePrimaryKey ("IdxPrimaryKey", new VallaraProperty[] { InstanceIdProperty });
			}

			// ***************************************************************************
			public override VallaraBaseObject NewInstance (VallaraMainManager mainMng)
			{
				return new PrinoraDiagnosticsChartObject (this, mainMng);
			}

			public VallaraList<PrinoraDiagnosticsChartObject> NewCollection ()
			{
				// The cast holds only if base.NewCollection builds its result through the override
				// below, which returns the typed list.
				return (VallaraList<PrinoraDiagnosticsChartObject>)base.NewCollection ();
			}

			public override VallaraCollection NewCollection (object[] contents, VallaraExpression[] sortExpressions, int sortBits,
				object[] restrictingValues, bool readOnly)
			{
				// Passes every argument through unchanged; only the element type is fixed here.
				return new VallaraList<PrinoraDiagnosticsChartObject> (this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
			}

		}


	}
}
