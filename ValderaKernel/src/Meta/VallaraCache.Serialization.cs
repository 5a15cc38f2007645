/*
 * Looks up single cached business objects by key: from an XML element whose name is the factory
 * and whose attributes are the primary key properties, from a remote key, or from a query context
 * the caller has already prepared. Each entry point fills a PrinoraContext with the index and the
 * parsed key values and passes it to _queryIndex. It returns an object only when exactly one
 * instance matches. Position-based lookups go straight to the index map of the index's declaring
 * class. The bulk delete empties a table, then invalidates the class maps of the factory and of
 * all its vital relationship factories under one new commit tick.
 */
using System;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;
using Valdera.Kernel.Xml;
using System.Xml;

namespace Valdera.Kernel.Meta
{
    public partial class VallaraCache : VallaraObject, IVallaraRemotingResolver, IVallaraDomainParameterValueManager, IPrinoraAppFabricLockable, IPrinoraAppFabricDistributable
    {
        #region Main manager handling

        /// <summary>
        /// Parses the key text as XML and delegates to the element overload. Any exception from
        /// parsing or from the lookup is rethrown wrapped, with the key text in its message. An
        /// unknown factory or a lookup without a single match returns null instead.
        /// </summary>
        public VallaraBaseObject BizlogLookupObject(string xmlKey)
        {
            try
            {
                XmlDocument doc = VallaraXml.ParseXml(xmlKey);
                return BizlogLookupObject(doc.DocumentElement);
            }
            catch (Exception exc)
            {
                throw new VallaraException(exc, "object lookup failed: key=" + xmlKey);
            }
        }

        /// <summary>
        /// The element name selects the factory, and each primary key property is read from the
        /// attribute of the same name. For example, an element named Order with attribute Id set to
        /// 42 asks factory Order for the instance whose Id parses from "42".
        /// </summary>
        public VallaraBaseObject BizlogLookupObject(XmlElement keyElt)
        {
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                // The distributed-cache flag is copied onto the query context before the null
                // checks, so it is set even when the method returns early.
                vallaraContext.QueryContext.SetUseDistributedCache(this.UseDistributedCache);

                // A null element or an unknown factory name gives null rather than an exception.
                if (keyElt == null) return null;
                String factoryName = keyElt.Name;

                VallaraBaseObject.Factory factory = _world.FindFactory(factoryName);
                if (factory == null) return null;

                VallaraIndex index = factory.PrimaryKey;
                VallaraProperty[] properties = index.Properties;
                // One slot per primary key property, filled in key order so the values line up
                // with index.Properties.
                Object[] valuesForIndex = new Object[properties.Length];

                int i = 0;
                foreach (VallaraProperty property in properties)
                {
                    string attr = null;
                    if (keyElt.HasAttribute(property.Name))
                    {
                        attr = keyElt.GetAttribute(property.Name);
                    }

                    // The property's domain converts the raw attribute string; a property with no
                    // attribute is parsed from null.
                    valuesForIndex[i++] = property.RawDomain.ParseValue(attr);
                }
                // unique is true, so a key the class map can answer is looked up in memory first,
                // before the index map is consulted.
                VallaraCollection col = _queryIndex(vallaraContext.QueryContext.SetIndexToQuery(index).SetValuesForIndex(valuesForIndex).Context, true);
                // Anything other than exactly one result, including an empty collection, gives
                // null.
                return (col.Count == 1) ? (VallaraBaseObject)col[0] : null;
            }
        }

        /// <summary>
        /// Fills the caller's context with this cache's main manager, the factory and its primary
        /// key plus the values, then runs a unique lookup.
        /// </summary>
        internal VallaraBaseObject BizlogLookupObject(PrinoraContext context, VallaraBaseObject.Factory factory, Object[] values, bool bypassHistoryManagement)
        {
            return BizlogLookupObject(context.QueryContext.SetMainManager(MainManager).SetMainFactory(factory).SetIndexToQuery(
                   factory.PrimaryKey).SetValuesForIndex(values).Context, true, bypassHistoryManagement);
        }
        internal VallaraBaseObject BizlogLookupObject(PrinoraContext context, bool unique)
        {
            return BizlogLookupObject(context, unique, false);
        }
        /// <summary>
        /// Common end point of the context overloads: sets the distributed-cache flag, then returns
        /// the single match or null.
        /// </summary>
        internal VallaraBaseObject BizlogLookupObject(PrinoraContext context, bool unique, bool bypassHistoryManagement)
        {
            context.QueryContext.SetUseDistributedCache(this.UseDistributedCache);
            VallaraCollection col = _queryIndex(context, unique, bypassHistoryManagement);
            return (col.Count == 1) ? (VallaraBaseObject)col[0] : null;
        }

        internal VallaraBaseObject BizlogLookupObject(PrinoraContext context, VallaraBaseObject.Factory factory, Object[] values)
        {
            return BizlogLookupObject(context, factory, values, false);
        }

        /// <summary>
        /// Resolves a remote key. The interface name gives the factory; with no index name the
        /// primary key is used, otherwise the named index, which must exist.
        /// </summary>
        public VallaraBaseObject BizlogLookupObject(VallaraRemoteKey key)
        {
            using (PrinoraContext vallaraContext = PrinoraContext.FromMainManager(MainManager))
            {
                VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)_world.FindDomainByRemoteName(key.InterfaceName);
                PrinoraDateTimeStack dateTimeStack = new PrinoraDateTimeStack();
                VallaraIndex index;
                if (String.IsNullOrEmpty(key.UniqueIndexName))
                {
                    index = factory.PrimaryKey;
                }
                else
                {
                    index = factory.GetIndexByName(key.UniqueIndexName);
                    // An unknown index name throws, and the message names both the interface and
                    // the index.
                    if (index == null)
                        throw new VallaraException(
                            "Could not resolve index " + key.InterfaceName + "."
                            + key.UniqueIndexName);
                }
                // The key text is split into typed values that match the chosen index's
                // properties.
                object[] valuesForIndex = VallaraInterface.ParseIdentity(key.Key, index.Properties);
                dateTimeStack.AddStep();

                // unique is false here, so _queryIndex skips the in-memory class-map shortcut and
                // always queries the index map.
                return BizlogLookupObject(vallaraContext.QueryContext.SetMainFactory(factory).SetIndexToQuery(index).SetValuesForIndex(valuesForIndex).Context, false);
            }
        }

        /// <summary>
        /// Resolver entry point; the constructor registers this cache as the remoting resolver
        /// under its Id.
        /// </summary>
        public object Resolve(VallaraRemoteKey key)
        {
            return BizlogLookupObject(key);
        }
        #endregion

        #region Deleted objects 

        /// <summary>
        /// Delegates to the factory's class map, which GetClassMap creates if it does not exist
        /// yet.
        /// </summary>
        public VallaraBaseObject GetDeletedObject(VallaraBaseObject.Factory factory, object key)
        {
            VallaraClassMap classMap = GetClassMap(factory);
            return classMap.BizlogGetDeletedObj(key);
        }

        #endregion

        #region Vital relationship deletion

        internal bool UsesSqlCascadeDelete
        {
            get { return _world.UsesSqlCascadeDelete; }
        }

        #endregion

        #region Index maps

        /// <summary>
        /// Index maps are held by the class map of the index's declaring class, fetched or created
        /// through GetClassMap.
        /// </summary>
        private VallaraIndexMap _getIndexMap(VallaraIndex index)
        {
            VallaraClassMap classMap = GetClassMap(index.DeclaringClass);
            return classMap.GetIndexMap(index);
        }

        #endregion

        #region ##BizlogLookupObject
        /// <summary>
        /// Lookup an object instance from a specified unique index and field values<br/>
        /// </summary>
        /// <param name="index">the index (may be composite) to use while looking up the object instance</param>
        /// <param name="position">when using ranged index instance (result will be the only exact matched value if value found, else it will take the closest greater value)</param>
        /// <param name="values">list of values for this index</param>
        /// <returns>the instance od Bizlog Object matching lookup criteria, or <c>null</c> if no object matches</returns>
        public VallaraBaseObject BizlogLookupObject(VallaraIndex index, VallaraBaseObject.PositionEnum position, object[] values)
        {
            return BizlogLookupObject(index, position, values, false);
        }
        
        /// <summary>
        /// position Equal asks for an exact match; disablePredictiveFeature goes unchanged to the
        /// index map.
        /// </summary>
        internal VallaraBaseObject BizlogLookupObject(VallaraIndex index, VallaraBaseObject.PositionEnum position, object[] values, bool disablePredictiveFeature)
        {
            VallaraIndexMap indexMap = _getIndexMap(index);
            return indexMap.BizlogLookupObject(position, values, disablePredictiveFeature);
        }
        #endregion
        #region ##BizlogLookupObjects

        /// <summary>
        /// max and position go unchanged to the index map of the index's declaring class.
        /// </summary>
        public VallaraCollection BizlogLookupObjects(VallaraIndex index, VallaraBaseObject.PositionEnum position, object[] values, int max)
        {
            VallaraIndexMap indexMap = _getIndexMap(index);
            return indexMap.BizlogLookupObjects(position, values, max);
        }
        #endregion
        #region ##Deprecated methods

        /// <summary>
        /// This method deletes all the instances in the database AND the cache (the physical connection is closed, then reopened).
        /// </summary>
        public void DeleteAllInstances(VallaraBaseObject.Factory factory)
        {
            // The class map's DbSyncRoot is held for the whole sequence, so the table delete, the
            // tick allocation and the invalidation run as one guarded step for this class.
            VallaraClassMap classMap = GetClassMap(factory);
            using (new PrinoraLocker(classMap.DbSyncRoot))
            {
                // With prefixed true, GetTableName gives the physical table name including the
                // table prefix.
                ClearTable(GetTableName(factory, true));

                // One new commit tick is taken here and shared by every class map invalidated
                // below.
                long sessionId = NextCommitTick();
                classMap.InvalidateAll(sessionId);
                _deleteAllVitalRelationshipInstances(factory, sessionId);

                // Cached query results are dropped because they may still list the deleted
                // instances.
                _resetCachedResults();
            }
        }

        internal void ClearTable(String tableName)
        {
            // AutoCommit makes the DELETE take effect immediately; the pooled connection is
            // disposed when the block ends.
            using( VallaraSqlConnection cnx = AllocDbConnection() )
			{
                cnx.AutoCommit = true;
				cnx.ExecuteNonQuery( "DELETE FROM " + tableName );
			}
        }


        /// <summary>
        /// Depth-first: invalidates this factory's class map, then recurses into every factory in
        /// VitalRelationshipFactories, all under the same tick.
        /// </summary>
        private void _deleteAllVitalRelationshipInstances(VallaraBaseObject.Factory factory, long tick)
        {
            VallaraClassMap classMap = GetClassMap(factory);
            classMap.InvalidateAll(tick);
            foreach (VallaraBaseObject.Factory subFactory in factory.VitalRelationshipFactories)
            {
                this._deleteAllVitalRelationshipInstances(subFactory, tick);
            }
        }

        #endregion
    }
}
