/*
 * Holds three per-instance state contexts nested in VallaraBaseObject, each deriving from
 * AbstractContext. BizlogContextClass ties an instance to a cache. It tracks the transaction state
 * and tick, caches the primary key, allocates sequence values, moves edits between a clone and its
 * original, marks vital sub-objects as cascade-deleted, and brings values up to date from the
 * cache, the distributed version log or the database. MemoryContextClass keeps no key or cache
 * state. It compares, tests equality, hashes and prints purely from property values, and throws a
 * VallaraException for key, edit, mapping and property-access members. ProxyContextClass reaches
 * data through a PrinoraRelay. It parses a remote key into values and records which value offsets
 * are known in a bit set.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Security;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Xml;
using Valdera.Proxy.Main;

namespace Valdera.Kernel.Meta
{
    public abstract partial class VallaraBaseObject : VallaraKernelObject, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable, ISerializable, IComparable
    {
        public sealed partial class BizlogContextClass : AbstractContext
        {
            #region Fields
            /// <summary>
            /// Created once as a plain object, so only a reference comparison with this very
            /// instance can match it.
            /// </summary>
            internal static readonly object LoadOnDemandMarker = new object();

            #endregion

            #region Methods
            /// <summary>
            /// Re-links each relation-holding property of an instance that is already past
            /// creation. Single objects and collection elements all go through Instance.FixRelation
            /// with forwards set to true.
            /// </summary>
            private void _fixRelations(PrinoraContext context)
            {
                // An instance still in the Created state returns here, before any relation is
                // touched.
                if (TransactionState == StateEnum.Created)
                    return;

                foreach (VallaraProperty prop in Factory.Properties)
                {
                    // Only properties that carry an expression string are relation candidates;
                    // plain stored properties are skipped.
                    if (prop.ExpressionStr == null) 
                        continue;

                    // The value is read in its basic form. That yields the related object or
                    // collection actually held, which can be a single VallaraBaseObject, a
                    // VallaraCollection, or neither.
                    object val = ReadBasicValue(prop);

                    // A single related object gets one FixRelation call. A collection gets one
                    // call per element through _fixRelation. Any other value, null included, is
                    // ignored.
                    VallaraBaseObject obj = val as VallaraBaseObject;
                    if (obj != null)
                        Instance.FixRelation(context, prop, obj, true);
                    else
                    {
                        VallaraCollection col = val as VallaraCollection;
                        if (col != null)
                            _fixRelation(context, prop, col, true);
                    }
                }
            }

            /// <summary>
            /// Joins the factory name and the formatted primary key with a slash. For example,
            /// factory "Order" with a key formatted as "42" gives "Order/42".
            /// </summary>
            internal string DistributedKey
            {
                get { return Factory.Name + "/" + IdentityValue; }
            }

            /// <summary>
            /// Deletes every row that the collection property's index expression selects for this
            /// instance. It loads only the key and index columns of those rows, then deletes each
            /// one through a separate server context.
            /// </summary>
            internal override void BulkDeleteRelatedInstances(PrinoraContext context, VallaraProperty collectionProperty)
            {
                // The cache's main manager is set on the caller's context before the query is
                // built from it.
                context.SetMainManager(Cache.MainManager);

                VallaraPropertyExpression expression = collectionProperty.Expression;
                // The numbered messages tell which precondition failed: (1) means no expression,
                // (2) means the sub-expression is not an index expression.
                if (expression == null)
                    throw new VallaraException("Invalid call (1)");

                VallaraIndexExpression idxExpr = expression.SubExpression as VallaraIndexExpression;
                if (idxExpr == null)
                    throw new VallaraException("Invalid call (2)");

                VallaraIndex idx = idxExpr.Index;
                // The index arguments are evaluated against this instance, which yields the key
                // values that select the related rows.
                object[] values = idxExpr.EvalArguments(context, Instance);

                // Primary key properties come first, followed by index properties that are not in
                // the key, so no column appears twice. For example, key (Id) and index (OwnerId,
                // Id) give [Id, OwnerId].
                List<VallaraProperty> propsToQuery = new List<VallaraProperty>();
                propsToQuery.AddRange(idx.DeclaringClass.PrimaryKey.Properties);
                foreach (VallaraProperty prop in idx.Properties)
                {
                    if (!prop.BelongsToPrimaryKey)
                        propsToQuery.Add(prop);
                }

                VallaraCollection objects = idx.QueryCollectionWithPartialProperties(
                    context.QueryContext.SetMainFactory(idx.DeclaringClass).SetIndexToQuery(idx).SetValuesForIndex(values).SetPropertiesToQuery(propsToQuery.ToArray()).Context, false, false);

                // Deletion runs in its own context built from the instance's main manager, not in
                // the caller's context. That context is disposed even if a Delete throws.
                PrinoraContext serverContext = PrinoraContext.FromMainManager(Instance.MainManager);
                try
                {
                    foreach (VallaraBaseObject toDelete in objects)
                    {
                        toDelete.Delete(serverContext);
                    }
                }
                finally
                {
                    if (serverContext != null) serverContext.Dispose();
                }
            }

            /// <summary>
            /// Copies only the listed properties' raw slots from the source context. Each
            /// property's ValueOffset indexes both Values arrays, so both contexts must share one
            /// property layout. An empty array changes nothing.
            /// </summary>
            internal void PatchFromDbInstance(BizlogContextClass sourceContext, VallaraProperty[] propertiesToPatch)
            {
                foreach (VallaraProperty prop in propertiesToPatch)
                {
                    int offset = prop.ValueOffset;
                    Values[offset] = sourceContext.Values[offset];
                }
            }


            /// <summary>
            /// True when there is no cache, for manager factories and for sequence objects. In
            /// every other case the stored session id must equal the cache's current SessionId.
            /// </summary>
            internal bool BelongsToCurrentCacheSession
            {
                get
                {
                    if (Cache == null)
                        return true;

                    if (Factory.IsManager)
                        return true;

                    if (Instance is VallaraSequenceObject)
                        return true;

                    return _cacheSessionId == Cache.SessionId;
                }
            }
            
            /// <summary>
            /// Orders null before this instance (returns 1), and this instance as equal to itself.
            /// Markers decide the order themselves. Instances of different factories sort by
            /// factory name, and instances of one factory sort by primary key.
            /// </summary>
            internal override int CompareTo(object otherObject)
            {
                if (otherObject == null)
                    return 1;

                if ((object)otherObject == (object)Instance)
                    return 0;

                // The marker compares itself to this instance, and the sign is flipped to give
                // this-versus-marker. For example, a marker result of 1 becomes -1.
                if (otherObject is PrinoraMarker)
                    return -((PrinoraMarker)otherObject).CompareTo(Instance);

                // Any argument that is not null, this instance or a marker is assumed to be a
                // VallaraBaseObject; another type makes this cast throw.
                VallaraBaseObject otherInstance = (VallaraBaseObject)otherObject;

                Factory f1 = Factory;
                Factory f2 = otherInstance.GetFactory();
                // The order follows string comparison of the factory names. For example,
                // "Customer" against "Order" returns a negative number.
                if (f1 != f2)
                    return f1.Name.CompareTo(f2.Name);

                // A factory without a table has no key to compare, so -1 is returned without
                // looking at the other instance.
                if (!f1.HasTable)
                    return -1;
                
                VallaraIndex pk = f1.PrimaryKey;
                return pk.CompareObjects(Instance, otherInstance);
            }

            /// <summary>
            /// Registers the instance once as cascade-deleted, then recurses into its vital
            /// sub-objects.
            /// </summary>
            private void _markDeleted(PrinoraContext context, VallaraObjectBuilder builder)
            {
                if (DeletedByCascade)
                    return;

                // The flag is set before recursing. In a cycle A→B→A, the second visit to A
                // returns at the guard above, so the walk ends.
                DeletedByCascade = true;

                GetCacheMappingContext(builder).AddCascadeDeleted(context, Instance);
                MarkSubObjectsDeleted(context, builder);
            }

            /// <summary>
            /// Follows only vital relationships. Every element of a vital collection and the target
            /// of a vital reference are passed to _markDeleted. Properties of any other domain are
            /// left alone.
            /// </summary>
            internal void MarkSubObjectsDeleted(PrinoraContext context, VallaraObjectBuilder builder)
            {
                foreach (VallaraProperty prop in Factory.Properties)
                {
                    if (!prop.IsVitalRelationship)
                        continue;

                    if (prop.Domain is VallaraCollection.Domain)
                    {
                        VallaraCollection collection = Instance.CollectionPropertyValue(prop);
                        foreach (object obj in collection)
                        {
                            // Collection elements are cast directly, so an element that is not a
                            // VallaraBaseObject throws InvalidCastException.
                            VallaraBaseObject obj2 = (VallaraBaseObject)obj;
                            obj2.BizlogContext._markDeleted(context, builder);
                        }
                    }
                    else if (prop.Domain is Factory)
                    {
                        // An unset vital reference has nothing to cascade to and is skipped.
                        VallaraBaseObject obj = (VallaraBaseObject) Instance.GetPropertyValue(prop);
                        if (obj != null)
                            obj.BizlogContext._markDeleted(context, builder);
                    }
                }
            }

            /// <summary>
            /// Manager factories have no key values, so they get the shared empty array. Other
            /// factories have their key values read by the primary key index in the context's
            /// scope.
            /// </summary>
            internal object[] GetPrimaryKeyValues(PrinoraContext context)
            {
                if(Factory.IsManager)
                    return VallaraArray.Empty;
                
                return Factory.PrimaryKey.BizlogGetObjectKeyValues(context.Scope, Instance);
            }

            /// <summary>
            /// Opens a context from ScopeToUse just for this read and disposes it once the values
            /// are returned.
            /// </summary>
            internal object[] PrimaryKeyValues
            {
                get
                {
                    using (PrinoraContext context = PrinoraContext.FromScope(ScopeToUse))
                    {
                        return GetPrimaryKeyValues(context);
                    }
                }
            }

            /// <summary>
            /// Opens a context from the instance's main manager only for this read. The key itself
            /// stays cached in _primaryKeyValue.
            /// </summary>
            public object PrimaryKey
            {
                get
                {
                    using (PrinoraContext context = PrinoraContext.FromMainManager(Instance.MainManager))
                    {
                        return GetPrimaryKey(context);
                    }
                }
            }

            /// <summary>
            /// Computes the key only while _primaryKeyValue is null and reuses it after that. A
            /// null result from GetObjectKey is therefore recomputed on each call.
            /// </summary>
            internal object GetPrimaryKey(PrinoraContext context)
            {
                if (_primaryKeyValue == null)
                {
                    _primaryKeyValue = Factory.PrimaryKey.GetObjectKey(context, Instance);
                    // With GUID keys the key object is cast to Guid and mirrored into _instanceId,
                    // so that key must be a boxed Guid or the cast throws.
                    if (Factory.UseGuidAsPK)
                        Instance._instanceId = (Guid)_primaryKeyValue;
                }

                return _primaryKeyValue;
            }


            /// <summary>
            /// Recomputes the cached key after key properties change. When no context is given, a
            /// scope-based one is made if no key was cached yet, or a main-manager one otherwise.
            /// That context is disposed before returning.
            /// </summary>
            protected override void OnPrimaryKeyUpdated(PrinoraContext context)
            {
                base.OnPrimaryKeyUpdated(context);
                bool mustClose = false;
                if (context == null)
                {
                    mustClose = true;
                    if (_primaryKeyValue == null)
                    {
                        context = PrinoraContext.FromScope(null);

                    }
                    else
                        context = PrinoraContext.FromMainManager(Instance.MainManager);
                }

                // Clearing first is required, because GetPrimaryKey only computes while the field
                // is null; otherwise the old key would be returned again.
                _primaryKeyValue = null;
                GetPrimaryKey(context);

                _localKey = null;
                if (mustClose)
                    context.Dispose();
            }

            /// <summary>
            /// Mapping contexts for this kind of instance are always bound to the instance's own
            /// cache.
            /// </summary>
            internal override IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified)
            {
                return new VallaraCacheMappingContext(Cache, builder, trackModified);
            }

            /// <summary>
            /// Created and Inserted states count as new. So does the Cached state while no cache is
            /// attached. All other states are not new.
            /// </summary>
            internal override bool IsNew
            {
                get
                {
                    if (TransactionState == StateEnum.Created || TransactionState == StateEnum.Inserted)
                        return true;

                    if (TransactionState == StateEnum.Cached && _cache == null)
                        return true;

                    return false;
                }
            }

            internal override IVallaraIdentityManager IdentityManager
            {
                get { return Cache.IdentityManager; }
            }

            internal override VallaraObjectBuilder ObjectBuilder
            {
                get { return _builder; }
            }

            internal void SetObjectBuilder(VallaraObjectBuilder builder)
            {
                _builder = builder;
            }

            /// <summary>
            /// Fills sequence-backed properties from their named sequences and records each
            /// sequence used as modified in the cache's sequence manager. Factories without
            /// sequence support return at once.
            /// </summary>
            internal void SetSequences()
            {
                Factory factory = Factory;
                if (!factory.SupportsSequences)
                    return;

                VallaraSequenceManagerObject sm = Cache.SequenceManager;
                VallaraCore.Assert(sm != null);

                foreach (VallaraSequenceObject.SequenceContext sequenceContext in factory.SequenceContexts)
                {
                    // Sequence contexts without a name are skipped and allocate nothing.
                    if(string.IsNullOrEmpty(sequenceContext.Name))
                        continue;
                    VallaraProperty prop = factory.GetSequenceProperty(sequenceContext);

                    // A numeric sequence only fills a value still equal to its default. Key
                    // properties compare against GetDomainDefaultValueForPK; other properties use
                    // the raw domain default. Non-numeric sequences always allocate.
                    if (sequenceContext.IsNumeric)
                    {
                        object defaultAllowed;
                        if (prop.BelongsToPrimaryKey)
                            defaultAllowed = GetDomainDefaultValueForPK(prop.RawDomain);
                        else
                            defaultAllowed = prop.RawDomain.DefaultValue;

                        // A nonzero comparison means a value was already set, and that value is
                        // kept. For example, with a default of 0, a current value of 0 allocates,
                        // while a current value of 17 stays 17.
                        if (prop.RawDomain.CompareValues(Instance.GetPropertyValue(prop), defaultAllowed) != 0)
                        {
                            continue;
                        }
                    }

                    VallaraSequenceObject seq = ClassMap.GetSequence(sequenceContext.Name);
                    VallaraCore.Assert(seq != null);

                    // The allocated value is written through SetPropertyValue, the same path an
                    // ordinary property write takes.
                    object newValue = seq.AllocateValue(sequenceContext);
                    Instance.SetPropertyValue(prop, newValue);

                    sm.AddModifiedSequence(seq);
                }
            }

            /// <summary>
            /// Returns the instance itself when no builder is attached, or when it is a clone whose
            /// origin already has a builder. Otherwise it returns a builder-bound clone of a
            /// non-cached instance.
            /// </summary>
            internal override VallaraBaseObject EditLoad()
            {
                if (ObjectBuilder == null)
                    return Instance;

                if (ClonedFrom != null && (ClonedFrom.ObjectBuilder != null))
                    return Instance;

                VallaraCore.Assert(!IsCached);

                return Instance.Clone(ObjectBuilder, true);
            }

            /// <summary>
            /// Copies this edit clone's context back into its original. The original is added to
            /// the builder while still Created and updated otherwise, and this clone then adopts
            /// the original's state.
            /// </summary>
            internal override void EditSave()
            {
                VallaraCore.Assert(ObjectBuilder != null);
                VallaraCore.Assert(ClonedFrom != null);
                VallaraCore.Assert(!ClonedFrom.BizlogContext.IsCached);

                // The copy happens before Add or Update, so the builder receives the original
                // already holding the edited values.
                ClonedFrom.Context.CopyContext(this);

                if (ClonedFrom.BizlogContext.TransactionState == StateEnum.Created)
                    ObjectBuilder.Add(ClonedFrom);
                else
                    ObjectBuilder.Update(ClonedFrom);

                TransactionState = ClonedFrom.BizlogContext.TransactionState;
            }

            /// <summary>
            /// Builds the remote key from the primary key index and its properties.
            /// </summary>
            internal override VallaraRemoteKey RemoteKey
            {
                get { return GetRemoteKey(Factory.PrimaryKey, Factory.PrimaryKey.Properties); }
            }

            /// <summary>
            /// The transaction id is the builder's Id, or 0 when no builder is attached. The key
            /// also records the name of the index's unique form.
            /// </summary>
            internal override VallaraRemoteKey GetRemoteKey(VallaraIndex index, VallaraProperty[] properties)
            {
                int tid = 0;
                if (Instance.ObjectBuilder != null)
                    tid = Instance.ObjectBuilder.Id;
                
                return new VallaraRemoteKey(Factory.Name, FormatPropertyValues(properties), tid) { UniqueIndexName = index.MakeUnique().Name };
            }

            internal override string IdentityValue
            {
                get { return FormatPropertyValues(Factory.PrimaryKey.Properties); }
            }

            internal override string FormatPropertyValues(VallaraProperty[] properties)
            {
                return VallaraInterface.FormatPropertyValues(Instance, properties);
            }

            /// <summary>
            /// Walks the ClonedFrom chain to the first instance that is not a clone. That instance
            /// is returned if it is cached, and null otherwise.
            /// </summary>
            public VallaraBaseObject CurrentInCache
            {
                get
                {
                    if (ClonedFrom != null)
                        return ClonedFrom.BizlogContext.CurrentInCache;
                    
                    if (IsCached)
                        return Instance;
                    
                    return null;
                }
            }

            /// <summary>
            /// Both conditions are needed: a Cached state without an attached cache is not cached,
            /// and neither is an attached instance in another state.
            /// </summary>
            public bool IsCached
            {
                get { return _cache != null && TransactionState == StateEnum.Cached; }
            }

            /// <summary>
            /// Besides the values, only the transaction state and tick are taken over. The source
            /// must be a BizlogContextClass, or the cast throws.
            /// </summary>
            internal override void CopyContext(AbstractContext sourceContext)
            {
                CopyContextValues(sourceContext);
                BizlogContextClass c = (BizlogContextClass)sourceContext;
                _transactionState = c._transactionState;
                _transactionTick = c._transactionTick;
            }
            
            /// <summary>
            /// Calls FixRelation once per element in the collection's enumeration order. An empty
            /// collection makes no calls.
            /// </summary>
            private void _fixRelation(PrinoraContext context, VallaraProperty prop, VallaraCollection col, bool forwards)
            {
                foreach (VallaraBaseObject obj in col)
                    Instance.FixRelation(context, prop, obj, forwards);
            }

            #endregion
            #region Distributed Cache Methods

            /// <summary>
            /// Without a cached counterpart the instance becomes Forgotten. Otherwise the values
            /// are taken from the cached copy only when the ticks differ; equal ticks leave the
            /// values and the state unchanged.
            /// </summary>
            internal void RefreshFromCache()
            {
                VallaraBaseObject inCache = CurrentInCache;
                if(inCache == null)
                {
                    TransactionState = StateEnum.Forgotten;
                    return;
                }
                BizlogContextClass inCacheContext = inCache.BizlogContext;
                if(TransactionTick != inCacheContext.TransactionTick)
                {
                    Values = VallaraArray.Clone(inCacheContext.Values);
                    _transactionTick = inCacheContext.TransactionTick;
                }
            }

            /// <summary>
            /// Fills null stored values with defaults, skipping expression properties. The domain
            /// default comes first. If that is null, the raw domain default is used only for
            /// non-nullable raw domains or key properties. For example, a nullable non-key property
            /// whose domain default is null is written back as null.
            /// </summary>
            public void FixMissingPropertyValues()
            {
                foreach(VallaraProperty prop in Factory.Properties)
                {
                    if (ReadRawValue(prop) == null && prop.ExpressionStr == null)
                    {
                        object newRawValue = prop.Domain.DefaultValue;
                        if (newRawValue == null)
                            if(!prop.RawDomain.IsNullable || prop.BelongsToPrimaryKey) newRawValue = prop.RawDomain.DefaultValue;
                        WriteRawValue(prop, newRawValue);
                    }
                }
            }

            /// <summary>
            /// Replaces this cached copy's values with those of a non-cached instance, then clears
            /// computed properties. It pushes every domain parameter value to the cache and stamps
            /// the given tick.
            /// </summary>
            internal void UpdateFrom(VallaraBaseObject bizlogInstance, long tick)
            {
                VallaraCore.Assert(IsCached);

                BizlogContextClass scInstance = bizlogInstance.BizlogContext;
                VallaraCore.Assert(!scInstance.IsCached);

                Values = VallaraArray.Clone(scInstance.Values);
                // Computed values derive from the values just replaced, so they are reset here
                // instead of keeping results from the old data.
                ResetComputedProperties();
                if (Factory.DefinesAtLeastOneDomainParameter)
                {
                    foreach (VallaraProperty prop in Factory.Properties)
                    {
                        if (!string.IsNullOrEmpty(prop.DomainParameterName))
                            Cache.SetDomainParameterValue(prop.DomainParameterName, (int)ReadRawValue(prop));
                    }
                }

                _transactionTick = tick;
            }

            /// <summary>
            /// Brings a cached instance up to date with changes made elsewhere. It checks the
            /// distributed version log from its own tick up to the class map's tick. An entry for
            /// its key can mark it deleted, force a database reload or raise an error.
            /// </summary>
            internal void PatchFromDistributedCache()
            {
                if (IsNew)
                    return;

                if (CurrentInCache == null)
                {
                    return;
                }
                
                long currentCacheTick = Cache.GetClassMap(Factory).TransactionTick;

                long oldTick = TransactionTick;


                // An equal tick means nothing has changed since the last patch, so no log or
                // database access is needed.
                if(oldTick == currentCacheTick)
                    return;

                object[] keys;
                using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
                {
                    context.QueryContext.SetUseDistributedCache(Cache.UseDistributedCache);
                    keys = Factory.PrimaryKey.GetObjectKeyValues(context, Instance);
                }
                bool mustRefresh = false;


                long version;
                // The range starts one past the instance's current tick, so the tick already
                // applied is excluded. For example, an own tick of 10 and a cache tick of 14 read
                // 11 to 14.
                List<VallaraClassMap.DistributedVersionInfo> infos = _classMap.ReadDistributedInfos(TransactionTick + 1, currentCacheTick, out version);

                // Any version other than -1 forces a reload from the database without scanning the
                // entries.
                if(version != -1)
                {
                    mustRefresh = true;
                }
                else
                {
                    foreach (VallaraClassMap.DistributedVersionInfo versionInfo in infos)
                    {
                        // Once a reload is decided, further entries are no longer scanned.
                        if (mustRefresh) break;
                        // An entry whose items cannot be loaded gives no proof about this key, so
                        // a reload is forced instead.
                        if (!versionInfo.LoadItems())
                        {
                            mustRefresh = true;
                            break;
                        }
                        foreach (VallaraClassMap.DistributedVersionInfo.InfoItem item in versionInfo.Items)
                        {
                            // Items whose key differs from this instance's key values are skipped.
                            if (Factory.PrimaryKey.CompareKeys(item.GetKeysForIndex(Factory.PrimaryKey), keys) != 0)
                                continue;

                            switch (item.ModificationType)
                            {
                                case VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Deletion:
                                    // The ToTick set here is overwritten below with the current
                                    // cache tick. Later entries are still scanned after a
                                    // deletion.
                                    TransactionState = StateEnum.Deleted;
                                    TransactionTick = versionInfo.ToTick;
                                    break;
                                case VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Creation:
                                    // A creation with this instance's key means a second instance
                                    // with the same key exists, which is reported as an error
                                    // instead of being merged.
                                    throw new VallaraException("Another instance with the same PK has been created by another process (" + Factory.Name + ":" + PrimaryKey + ")");
                                case VallaraClassMap.DistributedVersionInfo.InfoItem.ModificationTypeEnum.Update:
                                    mustRefresh = true;
                                    break;
                            }
                            
                            // Within one entry, only the first item matching this key is applied.
                            break;
                        }
                    }
                }
                // The tick moves forward even when no reload follows, so the same range is not
                // read again on the next call.
                TransactionTick = currentCacheTick;
                if (!mustRefresh)
                {
                    return;
                }

                string queryStr;
                // The SQL text is built in a context of its own, limited to this factory and to a
                // where clause matching the key values.
                using (PrinoraContext context = PrinoraContext.FromMainManager(DefaultMainManager))
                {
                    PrinoraQueryContext ctx = context.QueryContext.SetMainFactory(Factory).SetUseDistributedCache(Cache.UseDistributedCache);
                    ctx = ctx.SetSqlWhereClause(VallaraIndex.GetSqlPositionPredicate(_classMap.Cache, Factory.PrimaryKey.Properties, Cache.ConnectionInfo.Dialect, keys, 1));

                    queryStr = ctx.MainFactory.SqlGetQueryString(ctx);
                }

                string info;
                using (VallaraSqlConnection conn = _classMap.Cache.AllocDbConnection())
                using (VallaraSqlResultSet ds = conn.ExecuteQuery(queryStr))
                {
                    // No row for the key means the row is gone, so the instance is marked Deleted
                    // instead of being reloaded.
                    if (!ds.MoveNext())
                    {
                        TransactionState = StateEnum.Deleted;
                        TransactionTick = currentCacheTick;
                        info = "The instance " + Factory.Name + ":" + PrimaryKey + " needed to be refreshed but was no longer defined in db (tick : " + oldTick + " -> " + currentCacheTick + ")";
                    }
                    else
                    {
                        // Reloads every property from the row and stamps the current cache tick.
                        InitFromSql(Cache.ConnectionInfo.Dialect, ds, Factory.Properties, currentCacheTick);
                        info = "The instance " + Factory.Name + ":" + PrimaryKey + " has been refreshed from db (tick : " + oldTick + " -> " + currentCacheTick + ")";
                    }
                }

                // Either outcome is logged under the distributed cache category, with the tick
                // moving from old to new.
                VallaraLog.Info(PrinoraCoreConfigContainer.DistributedCache, "InstancePatch", info);
            }

            #endregion
            #region Nested Classes

            /// <summary>
            /// Pairs a value with the scope it was captured in. The scope's tick is copied at
            /// construction, so later changes to that tick do not alter Tick. The scope must not be
            /// null.
            /// </summary>
            [Serializable]
            class ValueWrapper
            {
                public readonly object Value;
                public readonly VallaraTransactionScope Scope;
                public readonly long Tick;

                internal ValueWrapper(object val, VallaraTransactionScope scope)
                {
                    Value = val;
                    Scope = scope;
                    Tick = scope.Tick;
                }
            }
            
            /// <summary>
            /// Flag values combine by bitwise or; for example, 3 skips both historization and
            /// load-on-demand.
            /// </summary>
            [Flags]
            internal enum GetValueSkipOptionsEnum
            {
                None = 0,
                SkipHistorization = 1,
                SkipLoadOnDemand = 2
            }



            #endregion
        }

        /// <summary>
        /// A context that is never new, never deleted, and has no builder or main manager. Its
        /// identity is its list of property values.
        /// </summary>
        public sealed class MemoryContextClass : AbstractContext
        {
            public MemoryContextClass(VallaraBaseObject bizlogInstance)
                : base(bizlogInstance)
            {
            }

            internal override bool IsNew
            {
                get { return false; }
            }

            internal override bool IsDeleted
            {
                get { return false; }
            }

            internal override IVallaraIdentityManager IdentityManager
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override VallaraObjectBuilder ObjectBuilder
            {
                get { return null; }
            }

            internal override string IdentityValue
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override string FormatPropertyValues(VallaraProperty[] properties)
            {
                throw new VallaraException("NIY");
            }

            internal override VallaraRemoteKey RemoteKey
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override VallaraRemoteKey GetRemoteKey(VallaraIndex uniqueIndex, VallaraProperty[] properties)
            {
                throw new VallaraException("NIY");
            }

            internal override void EditSave()
            {
                throw new VallaraException("NIY");
            }

            internal override VallaraBaseObject EditLoad()
            {
                throw new VallaraException("NIY");
            }

            internal override string SerializationResolverId
            {
                get { throw new VallaraException("NIY");}
            }


            internal override VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errorContainer, bool acceptWarnings)
            {
                throw new VallaraException("NIY");
            }

            /// <summary>
            /// Compares property by property in factory order and returns the first difference.
            /// Arguments that are not VallaraBaseObject sort before this instance.
            /// </summary>
            internal override int CompareTo(object otherObject)
            {
                VallaraBaseObject obj = otherObject as VallaraBaseObject;
                // Null arguments also fail this cast and sort before this instance.
                if (obj == null)
                    return 1;

                VallaraProperty[] props = Instance.GetFactory().Properties;

                // The first property whose domain comparison is nonzero decides the order. Two
                // objects tie only when all properties compare equal, and with no properties they
                // always tie.
                for (int i = 0; i < props.Length; i++)
                {
                    object obj1 = props[i].GetInstanceValue(Instance);
                    object obj2 = props[i].GetInstanceValue(obj);
                    int result = props[i].Domain.CompareValues(obj1, obj2);
                    if (result != 0)
                        return result;
                }

                return 0;
            }

            /// <summary>
            /// Equal means every property of this instance's factory matches under
            /// VallaraCore.AreEqual. A null argument or a non-VallaraBaseObject is never equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                VallaraBaseObject objBase = obj as VallaraBaseObject;
                if (objBase == null)
                    return false;

                VallaraProperty[] props = Instance.GetFactory().Properties;

                for (int i = 0; i < props.Length; i++)
                {
                    object obj1 = props[i].GetInstanceValue(Instance);
                    object obj2 = props[i].GetInstanceValue(objBase);
                    if (!VallaraCore.AreEqual(obj1, obj2))
                        return false;
                }
                return true;
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty)
            {
                throw new VallaraException("NIY");
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
            {
                throw new VallaraException("NIY");
            }

            public override VallaraMainManager DefaultMainManager
            {
                get { return null; }
            }

            internal override void CopyContext(AbstractContext sourceContext)
            {
                throw new VallaraException("NIY");
            }

            internal override IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified)
            {
                throw new VallaraException("NIY");
            }

            /// <summary>
            /// Lists only non-null properties in factory order. For example, Name "A" and Size 3
            /// give "[Name=A, Size=3]"; with all values null the result is "[]".
            /// </summary>
            public override string ToString()
            {
                StringBuilder result = new StringBuilder("[");
                bool first = true;
                VallaraProperty[] props = Instance.GetFactory().Properties;
                for (int i = 0; i < props.Length; i++)
                {
                    object obj = props[i].GetInstanceValue(Instance);
                    if (obj != null)
                    {
                        if (first)
                            first = false;
                        else
                            result.Append(", ");

                        result.Append(props[i].Name + "=" + obj);
                    }
                }

                result.Append("]");
                return result.ToString();
            }

            /// <summary>
            /// Sums the hash codes of the non-null property values, so null values add nothing and
            /// the order of properties does not change the result.
            /// </summary>
            public override int GetHashCode()
            {
                VallaraProperty[] props = Instance.GetFactory().Properties;

                int result = 0;
                for (int i = 0; i < props.Length; i++)
                {
                    object obj = props[i].GetInstanceValue(Instance);
                    if (obj != null)
                        result += obj.GetHashCode();
                }
                return result;
            }

            internal override void CopyContextValues(AbstractContext sourceContext)
            {
                throw new VallaraException("NIY");
            }

            protected override void WritePropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
            {
                throw new VallaraException("NIY");
            }

            internal override object GetPropertyValue(PrinoraContext context, VallaraProperty property)
            {
                throw new VallaraException("NIY");
            }
        }

        [DebuggerDisplay("Context {DebugString}")]
        public sealed partial class ProxyContextClass : AbstractContext
        {
            /// <summary>
            /// The relay that serves this proxy's collections, queries, identity manager, cache id
            /// and main manager.
            /// </summary>
            private PrinoraRelay _relay;
            private VallaraRemoteKey _remoteKey;
            /// <summary>
            /// Marks the value offsets already known for this proxy; key values parsed from the
            /// remote key are added here.
            /// </summary>
            private VallaraBitSet _propertyBits;
            /// <summary>
            /// Stays at -1 until values are taken from a remote key, then holds the relay's current
            /// tick.
            /// </summary>
            private long _tick;
            private int _trackingHash;
            private VallaraProxyMappingContext _mappingContext;
            /// <summary>
            /// Set only through SetIsDeleted and never cleared.
            /// </summary>
            private bool _isDeleted;

            /// <summary>
            /// Allocates one value slot per factory property before anything is written, then
            /// stamps system timestamps and finally parses the remote key into those slots.
            /// </summary>
            internal ProxyContextClass(VallaraBaseObject proxyInstance, PrinoraRelay relay, VallaraRemoteKey remoteKey, VallaraObjectBuilder builder) : base(proxyInstance)
            {
                _relay = relay;
                _remoteKey = remoteKey;

                Values = new object[Factory.Properties.Length];

                _tick = -1;
                _propertyBits = VallaraBitSet.Empty;

                if (builder != null)
                    _mappingContext = (VallaraProxyMappingContext)builder.MappingContext;

                if (Factory.SupportsSystemTimestamps)
                {
                    VallaraTimestamp now = VallaraBaseObject.GetNowForSystemStamps();
                    WriteBasicValue(Factory.CreationStampProperty, now);
                    WriteBasicValue(Factory.ModificationStampProperty, now);
                }

                _extractValuesFromRemoteKey(relay, remoteKey);
            }

            internal override bool IsDeleted
            {
                get { return _isDeleted; }
            }

            internal void SetIsDeleted()
            {
                _isDeleted = true;
            }


            /// <summary>
            /// For manager instances, fetches all proxies of the collection's element type. Inside
            /// a scope each stacked scope patches the collection in pop order; without a scope the
            /// collection is made read-only. Other instances read the property value instead.
            /// </summary>
            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty)
            {
                if (Instance is VallaraManagerObject)
                {
                    VallaraCollection.Domain pd = (VallaraCollection.Domain)collectionProperty.Domain;
                    
                    VallaraCollection col = Relay.GetAllProxies((Factory) pd.ElementDomain);
                    
                    VallaraTransactionScope scope = context.Scope;
                    if (scope != null)
                    {
                        Stack<VallaraTransactionScope> scopes = GetScopesToUpdateFrom(-1, scope, (Factory)pd.ElementDomain);

                        while (scopes.Count > 0)
                        {
                            scope = scopes.Pop();
                            ((VallaraProxyMappingContext) scope.Builder.MappingContext).PatchCollection(col);
                        }
                    }
                    else
                    {
                        col = col.MakeReadOnly();
                    }

                    return col;
                }

                return (VallaraCollection)GetPropertyValue(context, collectionProperty);
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
            {
                // The filtered read goes straight to the relay and does not use the context.
                VallaraCollection.Domain pd = (VallaraCollection.Domain)collectionProperty.Domain;
                Factory factory = (Factory)pd.ElementDomain;
                return Relay.GetProxies(factory, suchThat, sortedBy, distinctOn);
            }

            internal override object GetPropertyValue(PrinoraContext context, VallaraProperty property)
            {
                return GetDirectPropertyValue(context, property);
            }

            internal object GetDirectPropertyValue(PrinoraContext context, VallaraProperty property)
            {
                return _getDirectPropertyValue(context, property, true);
            }

            /// <summary>
            /// Parses the key string into the values of the index it names, which is the primary
            /// key when no unique index name is given. It marks each parsed offset as known and
            /// stamps the relay's current tick. A null key leaves the tick at -1.
            /// </summary>
            private void _extractValuesFromRemoteKey(PrinoraRelay relay, VallaraRemoteKey remoteKey)
            {
                if (remoteKey == null)
                    return;

                VallaraIndex index;
                if (string.IsNullOrEmpty(remoteKey.UniqueIndexName))
                    index = Factory.PrimaryKey;
                else
                    index = Factory.GetIndexByName(remoteKey.UniqueIndexName);

                object[] values = VallaraInterface.ParseIdentity(remoteKey.Key, index.Properties);
                for (int i = 0; i < index.Properties.Length; i++)
                {
                    _setValue(index.Properties[i], values[i]);
                    // Each key property's offset is added to the bit set. For example, a single
                    // key property at offset 3 adds bit 3.
                    _propertyBits = _propertyBits.Union(new VallaraBitSet(index.Properties[i].ValueOffset));
                }

                _tick = relay.CurrentTick;
            }

            /// <summary>
            /// Proxies are ordered by remote key. Arguments that are not VallaraBaseObject sort after
            /// this instance.
            /// </summary>
            internal override int CompareTo(object otherObject)
            {
                VallaraBaseObject obj = otherObject as VallaraBaseObject;
                if (obj == null)
                    return -1;
                // The other instance must have a ProxyContext, since its remote key is read from
                // there.
                return RemoteKey.CompareTo(obj.ProxyContext.RemoteKey);
            }

            /// <summary>
            /// Submits only when both a scope and a builder are present; every other combination
            /// throws.
            /// </summary>
            internal override VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, 
                                                                   VallaraErrorContainer errorContainer,
                                                                   bool acceptWarnings)
            {
                if (ScopeToUse != null && builder != null)
                {
                    return builder.Submit(errorContainer, acceptWarnings);
                }

                throw new VallaraException("invalid call");
            }

            #region Public Properties

            public PrinoraRelay Relay
            {
                get { return _relay; }
            }
            
            public override VallaraMainManager DefaultMainManager
            {
                get { return Relay.VallaraMainManager; }
            }

            internal override string SerializationResolverId
            {
                get { return Relay.CacheId; }
            }

            internal override IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified)
            {
                return new VallaraProxyMappingContext(Relay, builder);
            }

            internal override VallaraObjectBuilder ObjectBuilder
            {
                get { return _mappingContext != null ? _mappingContext.Builder : null; }
            }

            /// <summary>
            /// Inside a scope, a missing or transient remote key means new. Otherwise a clone
            /// follows its origin, and a non-clone is new exactly while a mapping context is
            /// attached.
            /// </summary>
            internal override bool IsNew
            {
                get
                {
                    if (ScopeToUse != null)
                    {
                        if (_remoteKey == null || _remoteKey.IsTransient)
                            return true;
                    }

                    if (ClonedFrom == null)
                        return _mappingContext != null;

                    return ClonedFrom.IsNew;
                }
            }

            internal override IVallaraIdentityManager IdentityManager
            {
                get { return Relay.IdentityManager; }
            }

            #endregion
            #region Internal

            internal long Tick
            {
                get { return _tick; }
                set{_tick = value;}
            }

            internal VallaraBitSet PropertyBits
            {
                get { return _propertyBits; }
            }

            /// <summary>
            /// After this, ObjectBuilder returns null and, outside a scope, a non-clone proxy no
            /// longer counts as new.
            /// </summary>
            internal void ResetMappingContext()
            {
                _mappingContext = null;
            }

            internal VallaraProxyMappingContext MappingContext
            {
                get { return _mappingContext; }
            }

            #endregion

            /// <summary>
            /// Reads each identity property through the instance and discards the values, so only
            /// the effects of reading them remain.
            /// </summary>
            private void _refreshPrimaryKey()
            {
                VallaraProperty[] props = Factory.IdentityProperties;
                for (int i = 0; i < props.Length; i++)
                {
                    var prop = props[i];
                    Instance.GetPropertyValue(prop);
                }
            }


        }
    }

}
