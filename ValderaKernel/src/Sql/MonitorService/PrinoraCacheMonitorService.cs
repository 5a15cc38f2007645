/*
 * Keeps the named statistics for cache operations. The shared instance is taken from the service
 * container when the type is first used, the constructor registers eight fixed items, and
 * factories and indexes add items under their own names. Sections are closed against these names,
 * and the MonitorCacheRequests setting decides whether monitoring is enabled.
 */
using System;

using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;

using Valdera.Kernel.Meta.Marker;

namespace Valdera.Kernel.Sql.MonitorService
{
	/// <summary>
	/// Collects statistics on cache operations.
	/// </summary>
	public sealed class PrinoraCacheMonitorService : PrinoraAbstractMonitorService
	{
		/// <summary>
		/// Holds the shared instance set by the static constructor and returned by Instance.
		/// </summary>
		static PrinoraCacheMonitorService _instance = null;

		PrinoraStatisticsItem _patchCollection;
		PrinoraStatisticsItem _cacheInit;
		PrinoraStatisticsItem _sqlObjectLoad;
		PrinoraStatisticsItem _markerResolution;
		PrinoraStatisticsItem _resolveMarkers;
		PrinoraStatisticsItem _queryMarkers;
		PrinoraStatisticsItem _indexDbResolution;
		PrinoraStatisticsItem _indexResolution;
		
		/// <summary>
		/// Runs once, before first use of the type, and stores whatever the service container
		/// returns for this type.
		/// </summary>
		static PrinoraCacheMonitorService()
		{
			_instance = PrinoraServiceContainer.Instance.GetService<PrinoraCacheMonitorService>();
		}

		/// <summary>
		/// Registers each fixed item and keeps a field reference to it, so callers can reach the
		/// items through the typed properties.
		/// </summary>
		internal PrinoraCacheMonitorService() : base("Cache") 
		{
			RegisterStatisticsItem(this._patchCollection = new PrinoraStatisticsItem("Patch collection"));
			RegisterStatisticsItem(this._cacheInit = new PrinoraStatisticsItem("Cache Init"));
			RegisterStatisticsItem(this._sqlObjectLoad = new PrinoraStatisticsItem("SQL Object Load"));
			RegisterStatisticsItem(this._markerResolution = new PrinoraStatisticsItem("QueryMarkers Resolution"));
			RegisterStatisticsItem(this._indexDbResolution = new PrinoraStatisticsItem("Index Db Resolution"));
			RegisterStatisticsItem(this._indexResolution = new PrinoraStatisticsItem("Index Resolution"));
			RegisterStatisticsItem(this._resolveMarkers = new PrinoraStatisticsItem("ResolveMarkers"));
			RegisterStatisticsItem(this._queryMarkers = new PrinoraStatisticsItem("QueryMarkers"));
		}
		
		public PrinoraStatisticsItem PatchCollection{
			get { return _patchCollection; }
			private set { _patchCollection = value; }}
		
		public PrinoraStatisticsItem CacheInit{
			get { return _cacheInit; }
			private set { _cacheInit = value; }}
		
		public PrinoraStatisticsItem SqlObjectLoad{
			get { return _sqlObjectLoad; }
			private set { _sqlObjectLoad = value; }}
		
		public PrinoraStatisticsItem MarkerResolution{
			get { return _markerResolution; }
			private set { _markerResolution= value; }}
		
		public PrinoraStatisticsItem ResolveMarkers{
			get { return _resolveMarkers; }
			private set { _resolveMarkers = value; }}
		
		public PrinoraStatisticsItem QueryMarkers {
			get { return _queryMarkers; }
			private set { _queryMarkers = value; }}
		
		public PrinoraStatisticsItem IndexDbResolution {
			get { return _indexDbResolution; }
			private set { _indexDbResolution = value; }}
		
		public PrinoraStatisticsItem IndexResolution {
			get { return _indexResolution; }
			private set { _indexResolution = value; }}


		/// <summary>
		/// Registers an item under the factory's StatisticsItemName.
		/// </summary>
		internal void RegisterFactory(VallaraBaseObject.Factory factory)
		{
			RegisterStatisticsItem(new PrinoraStatisticsItem(factory.StatisticsItemName));
		}

		/// <summary>
		/// Registers two items per index, one under StatisticsItemName and one under
		/// StatisticsItemNameDb.
		/// </summary>
		internal void RegisterIndex(VallaraIndex index)
		{
			RegisterStatisticsItem(new PrinoraStatisticsItem(index.StatisticsItemName));
			RegisterStatisticsItem(new PrinoraStatisticsItem(index.StatisticsItemNameDb));
		}

		/// <summary>
		/// A null checkpoint returns at once without recording anything; otherwise the count is
		/// recorded under the class's StatisticsItemName.
		/// </summary>
		public void EndMonitorSection(PrinoraMonitorCk ck, VallaraClass cls, int count)
		{
			if (ck == null) return;
			EndMonitorSection(ck, cls.StatisticsItemName, count);
		}

		/// <summary>
		/// Records under the index's StatisticsItemName, not StatisticsItemNameDb, and returns at
		/// once on a null checkpoint.
		/// </summary>
		public void EndMonitorSection(PrinoraMonitorCk ck, VallaraIndex idx, int count)
		{
			if (ck == null) return;
			EndMonitorSection(ck, idx.StatisticsItemName, count);
		}

		/// <summary>
		/// Returns the instance stored by the static constructor.
		/// </summary>
		public static PrinoraCacheMonitorService Instance
		{
			get
			{
				return _instance;
			}
		}
		
		/// <summary>
		/// Reads the MonitorCacheRequests setting on every access, so a change to it applies from
		/// the next check onward.
		/// </summary>
		protected override bool IsEnabled
		{
			get
			{
				return PrinoraCacheConfigContainer.MonitorCacheRequests;
			}
		}
	}
}
