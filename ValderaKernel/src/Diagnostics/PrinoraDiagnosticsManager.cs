/*
 * Creates and queries persisted diagnostics objects: data points, data groups, charts and the
 * links between charts and groups. The nested Factory builds one child factory per object type,
 * each given this manager factory, and three collection properties that select every instance
 * through each type's primary-key index. Manager instances read these through _getFactory, so
 * query methods resolve collections from the properties and create methods hand the matching child
 * factory to CreateInstance.
 */
using System;
using System.Runtime.CompilerServices;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;


namespace Valdera.Kernel.Diagnostics
{
  /// <summary>
  /// Manager for diagnostics data, data groups, charts and their links; entry point for creating
  /// and querying them.
  /// </summary>
  [Serializable]
  public sealed class PrinoraDiagnosticsManager : VallaraManagerObject
  {
		#region Domain
		[Serializable]
		public class Factory: VallaraManagerObject.Factory
		{
			/// <summary>
			/// Child factories live on this Factory and are reused by every manager instance built
			/// from it; the link factory has no public accessor on the manager and is reached only
			/// through CreateDiagnosticChartToDataGroupLink.
			/// </summary>
			internal readonly PrinoraDiagnosticsDataObject.Factory                           PrinoraDiagnosticsDataObjectFactory;			
			internal readonly PrinoraDiagnosticsDataGroupObject.Factory                      PrinoraDiagnosticsDataGroupObjectFactory;			
			internal readonly PrinoraDiagnosticsChartObject.Factory                          PrinoraDiagnosticsChartObjectFactory;			
			internal readonly PrinoraDiagnosticsChartToDataGroupLinkObject.Factory           PrinoraDiagnosticsChartToDataGroupLinkObjectFactory;			
			/// <summary>
			/// Each of these selects all instances of one type; the link objects have no such
			/// collection here.
			/// </summary>
			public readonly VallaraProperty                                                  ColDiagnosticsDataGroupProperty;
			public readonly VallaraProperty                                                  ColDiagnosticsDataProperty;
			public readonly VallaraProperty                                                  ColDiagnosticsChartsProperty;

			public Factory(VallaraBaseWorld world)
				: base(world, typeof(PrinoraDiagnosticsManager), "DiagnosticManager")
			{	
                // The child factories are created here, receiving this manager factory, before the
                // collection properties that query them.
                PrinoraDiagnosticsDataObjectFactory = new PrinoraDiagnosticsDataObject.Factory(this);
            
                PrinoraDiagnosticsDataGroupObjectFactory = new PrinoraDiagnosticsDataGroupObject.Factory(this);
            
                PrinoraDiagnosticsChartObjectFactory = new PrinoraDiagnosticsChartObject.Factory(this);
            
                PrinoraDiagnosticsChartToDataGroupLinkObjectFactory = new PrinoraDiagnosticsChartToDataGroupLinkObject.Factory(this);
            

                // The trailing wildcard on the primary-key index selects every instance of the
                // class.
                ColDiagnosticsDataGroupProperty = new VallaraProperty(this,"DiagnosticsDataGroup", VallaraCollection.DefaultDomain, "PrinoraDiagnosticsDataGroup.IdxPrimaryKey(*)");
                ColDiagnosticsDataProperty = new VallaraProperty(this,"DiagnosticsData", VallaraCollection.DefaultDomain, "PrinoraDiagnosticsData.IdxPrimaryKey(*)");
                ColDiagnosticsChartsProperty = new VallaraProperty(this,"DiagnosticsCharts", VallaraCollection.DefaultDomain, "PrinoraDiagnosticsChart.IdxPrimaryKey(*)");

			}

			#region Creation
			/// <summary>
			/// Passing this Factory to the new manager is what lets _getFactory cast GetFactory()
			/// back to this type.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new PrinoraDiagnosticsManager(this, mainMng);
			}
			#endregion
		}
		#endregion

		#region Constructors
    private PrinoraDiagnosticsManager(Factory factory, VallaraMainManager mainMng)
			: base(factory, mainMng)
		{
		}
		#endregion

		#region Properties
		#region DiagnosticsDataObjectFactory
		/// <summary>
		/// These accessors return the child factories held by the shared Factory, so callers can
		/// reach them without touching the Factory type itself.
		/// </summary>
		public PrinoraDiagnosticsDataObject.Factory PrinoraDiagnosticsDataObjectFactory
		{
			get { 
				return _getFactory().PrinoraDiagnosticsDataObjectFactory; 
					
			}
		}
		#endregion
		#region DiagnosticsDataGroupObjectFactory
		public PrinoraDiagnosticsDataGroupObject.Factory PrinoraDiagnosticsDataGroupObjectFactory
		{
			get { 
				return _getFactory().PrinoraDiagnosticsDataGroupObjectFactory; 
					
			}
		}
		#endregion
		#region DiagnosticsChartObjectFactory
		public PrinoraDiagnosticsChartObject.Factory PrinoraDiagnosticsChartObjectFactory
		{
			get { 
				return _getFactory().PrinoraDiagnosticsChartObjectFactory; 
					
			}
		}
		#endregion
		#endregion


		#region Main Operations
        /// <summary>
        /// Charts and data come back as untyped collections; only the data-group queries cast to a
        /// typed list.
        /// </summary>
        public VallaraCollection GetAllDiagnosticsCharts()
		{

			return 
				CollectionPropertyValue(_getFactory().ColDiagnosticsChartsProperty)
				;
		}


        public VallaraCollection GetAllDiagnosticsData()
		{

			return 
				CollectionPropertyValue(_getFactory().ColDiagnosticsDataProperty)
				;
		}


        /// <summary>
        /// The cast matches the list type that the data group Factory's NewCollection override
        /// creates.
        /// </summary>
        public VallaraList<PrinoraDiagnosticsDataGroupObject> GetAllDiagnosticsDataGroup()
		{

			return 
				(VallaraList<PrinoraDiagnosticsDataGroupObject>)CollectionPropertyValue(_getFactory().ColDiagnosticsDataGroupProperty)
				;
		}

        /// <summary>
        /// suchThat, distinctOn and sortedBy are handed unchanged to GetAllInstances together with
        /// the all-groups property, so filtering, de-duplication and ordering all happen in that
        /// query.
        /// </summary>
        public VallaraList<PrinoraDiagnosticsDataGroupObject> GetDiagnosticsDataGroup(string suchThat, string distinctOn, string sortedBy)
		{

			return 
				(VallaraList<PrinoraDiagnosticsDataGroupObject>)GetAllInstances(_getFactory().ColDiagnosticsDataGroupProperty, suchThat,distinctOn,sortedBy)
				;
		}

        /// <summary>
        /// Name is quoted before being placed in the filter expression. UniqueElement is applied to
        /// the result, so a name match on more than one group is not simply resolved to the first.
        /// </summary>
        public PrinoraDiagnosticsDataGroupObject GetDiagnosticsDataGroup(string name)
		{

			return 
				(PrinoraDiagnosticsDataGroupObject)GetAllInstances(_getFactory().ColDiagnosticsDataGroupProperty,"Name=" + VallaraString.Quote(name), null,null).UniqueElement
				;
		}

        /// <summary>
        /// Each Create method passes the matching child factory to CreateInstance and casts the
        /// result to that factory's object type.
        /// </summary>
        public PrinoraDiagnosticsDataObject CreateDiagnosticData()
		{
			return 
				(PrinoraDiagnosticsDataObject)this.CreateInstance(_getFactory().PrinoraDiagnosticsDataObjectFactory)
				;
		}
		#endregion
        public PrinoraDiagnosticsDataGroupObject CreateDiagnosticDataGroup()
        {
            return
                (PrinoraDiagnosticsDataGroupObject)this.CreateInstance(_getFactory().PrinoraDiagnosticsDataGroupObjectFactory)
                ;
        }
        /// <summary>
        /// A link ties a chart to a data group; the group reaches its links through its
        /// LinksToPrinoraChart property, which looks them up by the group's InstanceId.
        /// </summary>
        public PrinoraDiagnosticsChartToDataGroupLinkObject CreateDiagnosticChartToDataGroupLink()
        {
            return
                (PrinoraDiagnosticsChartToDataGroupLinkObject)this.CreateInstance(_getFactory().PrinoraDiagnosticsChartToDataGroupLinkObjectFactory)
                ;
        }
        public PrinoraDiagnosticsChartObject CreateDiagnosticChart()
        {
            return
                (PrinoraDiagnosticsChartObject)this.CreateInstance(_getFactory().PrinoraDiagnosticsChartObjectFactory)
                ;
        }


		#region Private
		/// <summary>
		/// Used by every accessor and operation above; the cast holds for managers built by
		/// NewInstance, which always passes this Factory.
		/// </summary>
		private Factory _getFactory()
		{
			return (Factory)GetFactory();
		}
		#endregion  
  }
}
