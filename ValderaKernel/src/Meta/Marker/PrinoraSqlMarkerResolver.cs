/*
 * Builds a sorted, frozen collection of markers by running one SQL marker query per request info,
 * and later turns those markers into loaded objects on demand. GetMarkers creates the resolver,
 * runs the marker queries, merges the results when there are several request infos, freezes the
 * collection and stores it in _builder. ResolveMarker then finds a marker in that collection.
 * Under a lock on the resolver, it queries a page of rows positioned at the marker's values and
 * writes the objects back into _builder.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;

namespace Valdera.Kernel.Meta.Marker
{
	/// <summary>
	/// Serves as the marker resolver of the collection it builds, and exposes its properties and
	/// declaring factory to marker code.
	/// </summary>
	internal class PrinoraSqlMarkerResolver : IPrinoraMarkerResolver, IPrinoraPropertyContainer
	{
		/// <summary>
		/// Starts at -1, meaning the value has not been read yet. _getQueryPageSize fills it from
		/// the class map's row count on first use and keeps that value afterwards.
		/// </summary>
		int _requestCount = -1;

		#region Fields
		PrinoraQueryContext _queryContext;
		PrinoraSqlDialect _dialect;
		VallaraCache _cache;
		VallaraClassMap _classMap;
		VallaraProperty[] _properties;
		string[] _propertyNames;
		VallaraCollection _builder;
		VallaraExpression[] _sortExpressions;
		int _sortBits;
		List<PrinoraSqlBuilder.SqlRequestInfos> _requestInfos;
		#endregion
	
		#region .ct
		PrinoraSqlMarkerResolver(PrinoraQueryContext query,
			List<PrinoraSqlBuilder.SqlRequestInfos> requestInfos,
			VallaraProperty[] properties,
			VallaraExpression[] sortExpressions,
			int sortBits)
		{
			// All later work goes through this clone. Paging is reset on it, and every per-request
			// context is created from its Context.
			_queryContext = query.Clone();
			
			_requestInfos =  requestInfos;
			_cache = _queryContext.MainManager.Cache;
			_dialect = _cache.ConnectionInfo.Dialect;
			_properties = properties;
			_sortExpressions = sortExpressions;
			_sortBits = sortBits;
			
			_classMap = _cache.GetClassMap(_queryContext.MainFactory);
			
			// The names follow the order of _properties, so index i refers to the same property in
			// both arrays.
			_propertyNames = new string[_properties.Length];
			for (int i = 0; i < _properties.Length; i++)
				_propertyNames[i] = _properties[i].Name;
		}
		#endregion

		#region Internal methods
		internal static VallaraCollection GetMarkers(
			PrinoraQueryContext query,
			bool addIfNewCollection,
			VallaraProperty[] properties,
			VallaraExpression[] sortExpressions,
			int sortBits,
			List<PrinoraSqlBuilder.SqlRequestInfos> requestInfos)
		{
			PrinoraSqlMarkerResolver resolver = new PrinoraSqlMarkerResolver(
				query, requestInfos, properties, sortExpressions, sortBits);
			
			VallaraCollection builder = null;
			
			// A single request's collection is used as it is. With several requests, each
			// request's markers go into one new collection, and addIfNewCollection chooses between
			// skipping items already present and appending everything.
			if (requestInfos.Count == 1) builder = _getCollection(requestInfos[0], resolver);
			else
			{
				builder = query.MainFactory.NewCollection();
		
				// The index info is set before the merge so that added items follow this index and
				// sort order. The call after the merge sets it again, this time with
				// ValuesForIndex.
				builder.SetIndexInfo(query.IndexToQuery, sortExpressions, sortBits, null);
		
				for (int i = 0; i < requestInfos.Count; i++)
				{
					VallaraCollection coll = _getCollection(requestInfos[i], resolver);
					if (addIfNewCollection) builder.AddIfNewFromCollection(coll.GetRawEnumerable());
					else builder.AddEnumeration(coll.GetRawCollectionIterator());
				}
			}
			
			builder.SetIndexInfo(query.IndexToQuery, sortExpressions, sortBits, query.ValuesForIndex);
			
			// The resolver is attached before Freeze, but _builder is assigned only afterwards. As
			// a result, ResolveMarker works on the same frozen collection that is returned.
			builder.MarkerResolver = resolver;
			builder = builder.Freeze();
			// Paging is cleared on the resolver's own context, which the later resolution queries
			// are built from.
			resolver._queryContext.ResetPaging();
			resolver._builder = builder;
			
			return builder;
		}
		
		/// <summary>
		/// Runs one marker query. A fresh context takes the request's where clause, order-by clause
		/// and factory, PrinoraMarkerBuilder supplies the properties to select, and the rows are
		/// read as markers into a new collection tied to the resolver.
		/// </summary>
		static VallaraCollection _getCollection(PrinoraSqlBuilder.SqlRequestInfos requestInfos,
			PrinoraSqlMarkerResolver resolver)
		{
			using (PrinoraContext ctx = PrinoraContext.FromSourceContext(resolver._queryContext.Context))
			{
				PrinoraQueryContext queryCtx	= ctx.QueryContext;
				VallaraCollection collection	= queryCtx.MainFactory.NewCollection();
				
				
				queryCtx.SetSqlWhereClause(requestInfos.SqlWhereClause);
				queryCtx.SetSqlOrderByClause(requestInfos.SqlOrderByClause);
				queryCtx.SetMainFactory(requestInfos.Factory);
				
				
				PrinoraMarkerBuilder markerBuilder = new PrinoraMarkerBuilder(resolver, queryCtx.MainFactory);
				queryCtx.SetPropertiesToQuery(markerBuilder.PropertiesToQueryForMarkers);
	
				string sql = queryCtx.MainFactory.SqlGetQueryString(queryCtx,
					requestInfos.SqlFromClause, false, requestInfos.SqlTableAlias);
				
				collection.MarkerResolver = resolver;
				
				using (VallaraSqlConnection con = resolver._cache.AllocDbConnection())
				{
					con.QueryMarkersFromDatabase(resolver._cache, sql, markerBuilder, collection);
				}
				
				return collection;
			}
		}
		#endregion

		#region IPrinoraMarkerResolver Members
		/// <summary>
		/// Returns null when the marker is not in _builder. Without tryToAllResolve, items already
		/// resolved at that position are returned with no query. Otherwise rows are fetched by SQL
		/// for each request info and merged.
		/// </summary>
		public VallaraBaseObject[] ResolveMarker(
			object owner, PrinoraMarker marker, bool tryToAllResolve)
		{
			VallaraCollection builder = null;
			// The lock keeps concurrent resolutions from reading and rewriting _builder at the
			// same time.
			lock(this)
			{
				int index = _builder.LookupSorted(marker);
				if (index < 0) return null;
				
				if (!tryToAllResolve)
				{
					// count the already resolved items before
					// the next marker
					int n = 0;
					while (index + n < _builder.Count && !(_builder.GetRawValueAt(index + n) is PrinoraMarker)) n++;
					// n stays 0 while a marker still sits at index, and that case falls through to
					// the SQL query.
					if (n > 0) return _extract(index, n);
				}
				
				if (_requestInfos.Count == 1)
				{
					builder = _resolveMarker(index, marker, _requestInfos[0], tryToAllResolve);
				}
				else
				{
					builder = _queryContext.MainFactory.NewCollection();
					builder.SetIndexInfo(_queryContext.IndexToQuery, _sortExpressions, _sortBits, null);
					
					for (int i = 0; i < _requestInfos.Count; i++)
					{
						VallaraCollection b = _resolveMarker(index, marker, _requestInfos[i], tryToAllResolve);
						builder.AddEnumeration(b.GetEnumerator());
					}
				}
				
				VallaraBaseObject[] result = new VallaraBaseObject[builder.Count];
				builder.CopyTo(result);
				
				// When the owner is _builder itself, the write-back is skipped; any other owner
				// causes the main collection to be updated.
				if (!object.ReferenceEquals(owner, _builder))
				{
					// item owner is not main tmp collection,
					// so, we update main collection items
					_builder.ResolveMarkers(index, result);
				}
				
				return result;
			}
		}
		
		/// <summary>
		/// Page size is a percentage of the class's row count, clamped to the configured limits.
		/// For example, 2000 rows with a ratio of 10 give 200, which is then raised to the minimum
		/// or cut to the maximum if it falls outside them.
		/// </summary>
		int _getQueryPageSize()
		{
			if (_requestCount == -1) _requestCount = _classMap.RowCount;
			double ratio = PrinoraCacheConfigContainer.QueryRatioPageSize/ 100.0d ;
			return Math.Min(
				Math.Max(
					(Convert.ToInt32(_requestCount * ratio)),
					PrinoraCacheConfigContainer.QueryMinPageSize)
				, PrinoraCacheConfigContainer.QueryMaxPageSize);
		}

		private VallaraCollection _resolveMarker(
			int index,
			PrinoraMarker marker,
			PrinoraSqlBuilder.SqlRequestInfos rInfos,
			bool tryToAllResolve)
		{
			using (PrinoraContext ctx = PrinoraContext.FromSourceContext(_queryContext.Context))
			{
				PrinoraQueryContext queryCtx	= ctx.QueryContext;
				
				queryCtx.SetMainFactory(rInfos.Factory);
				queryCtx.SetSqlOrderByClause(rInfos.SqlOrderByClause);
				queryCtx.SetSqlWhereClause(rInfos.SqlWhereClause);
				
				int pageSize;

				// Only consecutive markers from index are counted, up to the page size. Since
				// ResolveMarker gets here only when a marker sits at index, n is at least 1. With
				// tryToAllResolve, the limit is the size of the whole collection.
				if (!tryToAllResolve)
				{
					pageSize = _getQueryPageSize();
					
					int n = 0;
					while (index + n < _builder.Count && n < pageSize)
					{
						if (_builder.GetRawValueAt(index + n) is PrinoraMarker) n++;
						else break;
					}
					queryCtx.SetMaxResultCount(n);
				} else queryCtx.SetMaxResultCount(_builder.Count);
				
				// Holds one value per sort property: 6 when that property's bit in _sortBits is
				// clear, 4 when it is set. For two properties, _sortBits 2 gives {6, 4}.
				int[] bits = new int[_properties.Length];
				for (int i = 0; i < bits.Length; i++)
					bits[i] = ((_sortBits & (1 << i)) == 0) ? 6 : 4;

				// Builds a predicate positioned at the marker's values, which is then combined
				// with the request's own where clause when that clause is present.
				string where =  VallaraIndex.GetSqlPositionPredicate(_cache, _properties,
					_dialect, marker.Values, bits, rInfos.SqlTableAlias);
				
				
				if (!string.IsNullOrEmpty(queryCtx.SqlWhereClause))
				{
					where = queryCtx.MainFactory.SqlCombineConditions(_cache, queryCtx.SqlWhereClause, where);
				}

				queryCtx.SetSqlWhereClause(where);
				
				VallaraCollection builder = queryCtx.MainFactory.NewCollection();
				using (VallaraSqlConnection con = _cache.AllocDbConnection())
				{
					string sql = queryCtx.MainFactory.SqlGetQueryString(queryCtx,
						rInfos.SqlFromClause, false, rInfos.SqlTableAlias);
				
					con.FillCollection(queryCtx, sql, builder);
				}
				
				// Objects are interned only when the instance cache is on and no property subset
				// was requested, under the class map's DbSyncRoot lock.
				if (queryCtx.UseInstanceCache && queryCtx.PropertiesToQuery == null)
				{
					VallaraClassMap map = _cache.GetClassMap(queryCtx.MainFactory);
					using (new PrinoraLocker(map.DbSyncRoot, false)) map.Intern(builder);
				}
				
				return builder;
			}
		}
		
		/// <summary>
		/// Takes n items starting at pos from _builder through ExtractRange and returns them as an
		/// array.
		/// </summary>
		VallaraBaseObject[] _extract(int pos, int n)
		{
			VallaraBaseObject[] result = new VallaraBaseObject[n];
			VallaraCollection coll = _builder.ExtractRange(pos, n);
			coll.CopyTo(result);
			return result;
		}

		public VallaraClassMap ClassMap
		{
			get
			{
				return _classMap;
			}
		}

		public string[] PropertyNames
		{
			get
			{
				return _propertyNames;
			}
		}

		#endregion

		#region IPrinoraPropertyContainer Membres

		public VallaraProperty[] Properties
		{
			get
			{
				return _properties;
			}
		}

		/// <summary>
		/// Returns the main factory of the resolver's cloned query context.
		/// </summary>
		public VallaraBaseObject.Factory DeclaringClass
		{
			get
			{
				return _queryContext.MainFactory;
			}
		}

		#endregion
	}
}
