/*
 * Holds the business-layer state of one VallaraBaseObject instance: its property values,
 * transaction state and tick, before-updates snapshot, cached index keys and owning cache. The SQL
 * loaders InitFromSql and InitFromFlatSql fill the values from a result row and mark the context
 * Cached. InternInstance then either registers the instance in the class map or hands back the
 * instance already held for the same key. Cloning copies values, state and index keys from another
 * context. Property reads and writes pass through access-control demands. Expression results are
 * stored as tick-stamped references, and changes to historized properties are written into history
 * objects through the ObjectBuilder.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

using Valdera.Kernel.DateTime;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Security;
using Valdera.Kernel.Xml;

namespace Valdera.Kernel.Meta
{
	public abstract partial class VallaraBaseObject
	{
		public sealed partial class BizlogContextClass : AbstractContext
		{
			/// <summary>
			/// Returns one slot per factory property, indexed by ValueOffset. A remote-assignable
			/// property gets its current value converted by its domain's ToRemote. A collection
			/// property that is not remote-assignable gets an empty remote collection of its
			/// element domain. Every other slot stays null.
			/// </summary>
			public object[] GetInitialData()
			{
				Factory factory = Factory;
				object[] data = new object[factory.Properties.Length];
				foreach (VallaraProperty prop in factory.Properties)
				{
					if (_isRemoteAssignable(prop))
					{
						object val = prop.GetInstanceValue(Instance);
						val = prop.Domain.ToRemote(val);
						data[prop.ValueOffset] = val;
					}
					else if (prop.Domain is VallaraCollection.Domain)
					{
						VallaraDomain elemDomain = ((VallaraCollection.Domain)prop.Domain).ElementDomain;
						data[prop.ValueOffset] = elemDomain.NewCollection().ToRemoteCollection();
					}
				}
				return data;
			}

			internal bool SupportsHistorization
			{
				get { return Factory.BizlogSupportsHistorization; }
			}

			/// <summary>
			/// Reads the given properties in order from the current row. i is the column cursor and
			/// advances by each property's SqlColumnCount. The context ends Cached and stamped with
			/// transactionTick.
			/// </summary>
			internal void InitFromSql(PrinoraSqlDialect dialect, VallaraSqlResultSet rs, VallaraProperty[] properties, long transactionTick)
			{
				int i = 0;
				Factory factory = Factory;
				foreach (VallaraProperty prop in properties)
				{
					object val;
					// Without extra columns, custom data is rebuilt from the table's column
					// descriptors. Each column becomes a name/text pair, and the set is serialized
					// to an XML string. If the cache has no descriptors for the table, the
					// property is skipped: nothing is written and the cursor does not move.
					if (prop.IsCustomData && !dialect.HasExtraColumns())
					{
						VallaraCustomData customData = new VallaraCustomData(null);
						VallaraArrayList columns = Cache.GetColumnDescriptors(Cache.GetTableName(factory, false));
						if (columns == null)
						{
							continue;
						}

						foreach (VallaraColumnDescriptor c in columns)
						{
							// Custom columns are located by name through GetOrdinal, not by the
							// cursor i, so their position does not depend on the properties read
							// before them.
							int index = rs.GetOrdinal(c.FieldName);
							Type columnType = rs.GetFieldType(index);

							// A null column, or a column of a type not matched below, is recorded
							// with a null text value.
							string valAsString = null;
							if (rs.IsNull(index))
								valAsString = null;
							else if (columnType == typeof(string))
							{
								valAsString = rs.GetString(index);
							}
							else if (columnType == typeof(int))
							{
								// These numeric and date conversions pass no format provider, so
								// the text follows the current thread culture.
								valAsString = rs.GetInt(index).ToString();
							}
							else if (columnType == typeof(decimal))
							{
								valAsString = rs.GetDecimal(index).ToString();
							}
							else if (columnType == typeof(float))
							{
								valAsString = rs.GetFloat(index).ToString();
							}
							else if (columnType == typeof(System.DateTime))
							{
								System.DateTime dt = rs.GetDateTime(index);
								// A date in the same year as VallaraTimestamp.LongAgo is treated as an
								// empty date and stored as null.
								if (dt.Year == VallaraTimestamp.LongAgo.GetDate(true).Year)
									valAsString = null;
								else
									valAsString = dt.ToShortDateString();
							}
							// Each descriptor adds exactly one column value, even when its text is
							// null.
							VallaraColumnValue columnValue = new VallaraColumnValue(customData);
							columnValue.FieldName = c.FieldName;
							columnValue.FieldValue = valAsString;
							customData.ColumnValues.Add(columnValue);
						}
						val = customData.ToXmlString();
					}
					else
					{
						// some properties only exist for BizAdmin purpose and are not loaded 
						if (SkipColumn(Cache, prop, dialect))
							continue;

						// A load-on-demand property only receives the marker object. Because the
						// cursor is not advanced for the marker, the row is expected to hold no
						// columns for that property.
						if (prop.ShouldBeLoadedOnDemand && dialect.HasExtraColumns())
							val = LoadOnDemandMarker;
						else
							val = prop.GetSqlValue(Cache, dialect, rs, i);
					}
					// The loaded value is published to the cache under the domain parameter name.
					// The cast unboxes it as int, so such a property must hold an int.
					if (!string.IsNullOrEmpty(prop.DomainParameterName))
						Cache.SetDomainParameterValue(prop.DomainParameterName, (int)val);
					WriteBasicValue(prop, val);
					// This is a reference comparison against the marker object, so only the marker
					// itself stops the cursor from advancing.
					if (!(LoadOnDemandMarker == val))
						i += prop.SqlColumnCount;
				}
				// The state is set only after every property has been written.
				TransactionState = StateEnum.Cached;
				TransactionTick = transactionTick;
			}

			/// <summary>
			/// Reads the flatI-th repeated block of a flattened row. Flat-index properties receive
			/// flatI itself rather than a column value.
			/// </summary>
			internal void InitFromFlatSql(PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int flatI)
			{
				int i = 0;
				Factory factory = Factory;
				foreach (VallaraProperty prop in factory.Properties)
				{
					// Skipped properties are left out of both the width sum and the read loop.
					if (SkipColumn(Cache, prop, dialect))
						continue;
					if (!prop.IsFlatIndex)
						i += prop.SqlColumnCount;
				}
				// The first loop summed the column width of the non-flat-index properties; each flat
				// row is that wide, so row flatI starts at (flatI - 1) * width. With a width of 3
				// and flatI = 2, reading starts at column 3.
				i = (flatI - 1) * i;
				foreach (VallaraProperty prop in factory.Properties)
				{
					if (SkipColumn(Cache, prop, dialect))
						continue;
					object val = null;
					// A flat-index property consumes no column. Its value is the block number,
					// boxed through VallaraInteger.Box.
					if (prop.IsFlatIndex)
						val = VallaraInteger.Box(flatI);
					else
					{
						// Any read failure is rethrown as a VallaraException carrying the
						// property's full name, which makes the failing column traceable.
						try
						{
							val = prop.Domain.GetSqlValue(Cache, dialect, rs, i);
							i += prop.SqlColumnCount;
						}
						catch (Exception e)
						{
							throw new VallaraException(e, "Cannot read property: " + prop.FullName);
						}
					}
					WriteBasicValue(prop, val);
				}
				// Unlike InitFromSql, this leaves TransactionTick unchanged.
				TransactionState = StateEnum.Cached;
			}

			/// <summary>
			/// Looks up the object already held in the class map for this primary key. With a null
			/// class map no lookup happens, and the code behaves as if no instance were found.
			/// </summary>
			internal VallaraBaseObject InternInstance(PrinoraContext context, VallaraClassMap classMap)
			{
				Debug.Assert((classMap == null && Cache == null) || Cache.GetClassMap(Factory) == classMap, "wrong class map");
				object[] primaryKey = GetPrimaryKeyValues(context);
				VallaraBaseObject uniqueInstance = classMap == null ? null : classMap.BizlogGetObjectAtKey(primaryKey);
				// A deleted instance evicts any interned object with the same key. It is added to
				// the class map through the overload without a context, and the caller receives
				// null.
				if (Instance.ECommerceIsDeleted)
				{
					if (uniqueInstance != null)
						classMap.TryRemoveObject(uniqueInstance);
					if (classMap != null)
						classMap.AddInstance(Instance);
					return null;
				}
				else
				{
					if (uniqueInstance != null)
					{
						// An interned object already exists, so it is returned and this context's
						// state is left untouched.
						return uniqueInstance;
					}
					else
					{
						// First load of this key: the instance is registered, OnSqlLoad runs, and
						// the instance is marked Cached before being returned.
						if (classMap != null)
							classMap.AddInstance(context, Instance);
						Instance.OnSqlLoad();
						TransactionState = StateEnum.Cached;
						return Instance; // instance retained
					}
				}
			}

			/// <summary>
			/// Demands create permission inside the gate's using scope before attaching the builder
			/// and writing defaults. The permission check therefore precedes any change to this
			/// context.
			/// </summary>
			internal void RegisterNewInstanceIntoBuilder(VallaraObjectBuilder builder)
			{
				Factory fact = Factory;

				using (VallaraAccessControlGate guard = VallaraAccessControlGate.GetAccessControlGate(fact))
				{
					if (fact is Factory)
						VallaraAccessControlGate.Demand(guard, fact.CreatePermission, Instance);
					else
						VallaraAccessControlGate.Demand(guard, null, Instance);//we don't have permissions on VallaraValue class yet !

					_builder = builder;
					foreach (VallaraProperty prop in Factory.Properties)
					{
						// Only null slots receive the property's default value, so values already
						// set are kept.
						if (ReadBasicValue(prop) == null)
							_writePropertyDefaultValue(prop);
					}
				}
			}

			/// <summary>
			/// Takes the property values of the edited clone's context. Transaction state, tick and
			/// before-updates are not changed here.
			/// </summary>
			internal void UpdateFromEditClone(BizlogContextClass bizlogContext)
			{
				Values = VallaraArray.Clone(bizlogContext.Values);
			}

			internal void InitClone(VallaraObjectBuilder builder, VallaraBaseObject objToClone, bool forEdit)
			{
				objToClone.AssertBizlogLayer();

				#region Check For Circularity

				BizlogContextClass objToCloneContext = objToClone.BizlogContext;
				// Walks the ClonedFrom chain starting at the source. Finding this instance in the
				// chain means the clone would become its own ancestor.
				for (VallaraBaseObject clonedFrom = objToClone; clonedFrom != null; clonedFrom = clonedFrom.Context.ClonedFrom)
				{
					if (clonedFrom == Instance)
						throw VallaraCore.InternalError("circularity in clone chain: " + objToClone);
				}

				#endregion

				_builder = builder;

				// Cached, Inserted and Updated sources all produce an UpToDate clone. Any other
				// state is copied as it is.
				_transactionTick = objToCloneContext.TransactionTick;
				if (objToCloneContext.TransactionState == StateEnum.Cached)
					TransactionState = StateEnum.UpToDate;
				else if (objToCloneContext.TransactionState == StateEnum.Inserted)
				{
					TransactionState = StateEnum.UpToDate;
				}
				else if (objToCloneContext.TransactionState == StateEnum.Updated)
				{
					TransactionState = StateEnum.UpToDate;
				}
				else
					TransactionState = objToCloneContext.TransactionState;

				if (forEdit)
				{
					// A cached source is snapshotted through a non-edit clone, and that snapshot
					// is flagged as before-updates. Otherwise the source's existing snapshot is
					// reused and its volatile fields are copied over.
					if (objToCloneContext.IsCached)
					{
						_beforeUpdates = objToClone.Clone(builder, false);
						_beforeUpdates.BizlogContext._isBeforeUpdates = true;
					}
					else
					{
						_beforeUpdates = objToCloneContext._beforeUpdates;
						Instance.CopyVolatileFieldsFrom(objToClone);
					}
				}

				_primaryKeyValue = objToCloneContext._primaryKeyValue;

				ClonedFrom = objToClone;
				// Copies Values.Length elements into the existing Values array, so the two arrays
				// share element references.
				Array.Copy(objToCloneContext.Values, 0, Values, 0, Values.Length); // same values

				// Each index entry is added with the same key-value array object as the source.
				foreach (KeyValuePair<VallaraIndex, Object[]> item in objToCloneContext.CachedIndexValues)
				{
					CachedIndexValues.Add(item.Key, item.Value);
				}

				// Runs after the values are copied, so computed properties are derived again from
				// the copied state.
				ResetComputedProperties();
			}

			internal bool DeletedByCascade
			{
				get { return _deletedByCascade; }
				set { _deletedByCascade = value; }
			}

			internal VallaraLockManager.Lock Lock
			{
				get { return _lock; }
				set { _lock = value; }
			}

			/// <summary>
			/// Computed once and then cached in _localKey. With GUID primary keys the key is
			/// GetPrimaryKey itself; otherwise a hash key is built from the factory and the primary
			/// key values. Later key changes do not refresh it.
			/// </summary>
			internal object GetLocalKey(PrinoraContext context)
			{
				if (_localKey == null)
				{
					if (Factory.UseGuidAsPK)
					{
						_localKey = GetPrimaryKey(context);
					}
					else
						_localKey = VallaraHashKey.BuildLocalKey(Factory, GetPrimaryKeyValues(context));
				}
				return _localKey;
			}

			#region Dirty

			internal void ResetDirty()
			{
				_isDirty = false;
			}

			internal void MarkDirty()
			{
				_isDirty = true;
			}

			internal bool IsDirty
			{
				get { return _isDirty; }
			}

			#endregion

			#region Bizlog Cache

			public VallaraBaseObject BeforeUpdates
			{
				get { return _beforeUpdates; }
			}

			internal bool IsBeforeUpdates
			{
				get { return _isBeforeUpdates; }
			}

			public StateEnum TransactionState
			{
				get { return _transactionState; }
				internal set { _transactionState = value; }
			}

			internal long TransactionTick
			{
				get { return _transactionTick; }
				set { _transactionTick = value; }
			}

			internal VallaraClassMap ClassMap
			{
				get { return _classMap; }
			}

			public VallaraCache Cache
			{
				get { return _cache; }
			}

			/// <summary>
			/// Without a cache there is no main manager, so null is returned.
			/// </summary>
			public override VallaraMainManager DefaultMainManager
			{
				get
				{
					if (_cache == null)
						return null;
					else
						return _cache.MainManager;
				}
			}

			/// <summary>
			/// The owning cache's Id identifies where this object resolves on deserialization; it
			/// is null without a cache.
			/// </summary>
			internal override string SerializationResolverId
			{
				get
				{
					if (Cache == null)
						return null;
					else
						return Cache.Id;
				}
			}

			#endregion

			/// <summary>
			/// Evaluates the property expression and caches the result unless the query targets the
			/// database or results may not be cached. sourceTick is normally this context's tick.
			/// For object-valued expression properties under a cache, it is computed by
			/// VallaraObjectReference.
			/// </summary>
			private object _readPropertyValueFromDatabase(PrinoraContext context, VallaraProperty prop)
			{
				// The raw slot is read before evaluation so that a first collection load can be
				// told apart from a reload.
				object cachedVal = ReadRawValue(prop);
				long sourceTick = TransactionTick;
				if (_cache != null && !String.IsNullOrEmpty(prop.ExpressionStr) && prop.Domain is VallaraBaseObject.Factory)
				{
					sourceTick = VallaraObjectReference.ComputeSourceTransactionTick(this, prop);
				}
				object val = prop.EvaluateExpression(context, Instance);
				VallaraBaseObject obj = val as VallaraBaseObject;
				long targetTick;
				// targetTick is the class map tick of the result's actual factory, or of the
				// declared domain when the result is null. It is 0 without a cache or for
				// non-object domains.
				if (prop.Domain is VallaraBaseObject.Factory)
				{
					VallaraBaseObject.Factory factory;
					if (obj != null)
						factory = obj.GetFactory();
					else
						factory = (VallaraBaseObject.Factory)prop.Domain;
					targetTick = Cache == null ? 0 : Cache.GetClassMap(factory).TransactionTick;
				}
				else
				{
					targetTick = 0;
				}

				if (context.QueryContext.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database)
				{
					// do not cache db requests
				}
				else
				{
					if (context.QueryContext.CanResultsBeCached)
						_writeExpressionValue(prop, val, sourceTick, targetTick);
				}

				// Only collection results update the load statistics: an empty slot counts as a
				// load, an occupied slot as a reload.
				if (val is VallaraCollection)
				{
					if (null == cachedVal)
						VallaraCache.IncrementCollectionDbLoadCount();
					else
						VallaraCache.IncrementCollectionDbReloadCount();
				}
				return val;
			}

			/// <summary>
			/// Converts a value into what the raw slot stores. A null object reference still
			/// carries the ticks and property. Any other null becomes _NULL_OBJECT, so a cached
			/// null differs from an unloaded slot. Collections and objects are wrapped in
			/// references, and all other values are stored directly.
			/// </summary>
			private void _writeExpressionValue(VallaraProperty prop, object val, long sourceTick, long targetTick)
			{
				VallaraCore.Assert(IsCached);
				object @ref;
				if (val == null)
				{
					if (prop.Domain is VallaraBaseObject.Factory)
					{
						VallaraBaseObject.Factory factory = (VallaraBaseObject.Factory)prop.Domain;
						@ref = new VallaraObjectReference(this, factory, null, sourceTick, targetTick, prop);
					}
					else
					{
						@ref = VallaraBaseObject._NULL_OBJECT;
					}
				}
				else
				{
					VallaraCollection collection = val as VallaraCollection;
					if (collection != null)
					{
						@ref = new VallaraCollectionReference(Instance, collection, sourceTick);
					}
					else
					{
						VallaraBaseObject obj = val as VallaraBaseObject;
						if (obj != null)
							@ref = new VallaraObjectReference(this, obj.GetFactory(), obj.BizlogContext, sourceTick, targetTick, prop);
						else
							@ref = val;
					}
				}
				WriteRawValue(prop, @ref);
			}

			/// <summary>
			/// Collects every history entry whose key index matches this object's primary key,
			/// sorted on the history min time property. Callers rely on this order when they take
			/// FirstElement or LastElement.
			/// </summary>
			private VallaraCollection _getAllHistorizedObjects(VallaraHistorizedObject.Factory historizedObjectsFactory)
			{
				return historizedObjectsFactory.HistorizedFactoryPkIdx.
					EvalCollection(Instance, PrimaryKeyValues).
					Sorted(historizedObjectsFactory.HistoryMinTimeProperty);
			}

			/// <summary>
			/// Returns the entries of the given factory that ended before the cache validity time.
			/// When a dead default entry started at or before that time, only entries starting
			/// after that dead entry's max time are kept. For example, with validity time T and a
			/// dead entry [t1, t2] where t1 &lt;= T, the result holds entries with max &lt; T and
			/// min &gt; t2.
			/// </summary>
			internal VallaraCollection GetHistorizedObjects(VallaraHistorizedObject.Factory historizedObjectsFactory)
			{
				// since in FO, we store all the tab created in business and history meta with default fact, which means table "MAIN_Article" also holds histo objects for table_hist "Article_Stock_hist"
				// as such, we will retrieve bizlog objects   even if we are in ante HV time or in the future,
				bool isHistorizedObjectsFactoryDefaultObjectFactory = historizedObjectsFactory == Factory.DefaultHistorizedObjectFactory;
				VallaraCollection historizedObjects = _getAllHistorizedObjects(historizedObjectsFactory);
				// When the given factory is the default one, the same collection is reused instead
				// of being queried twice.
				VallaraCollection defaultHistorizedObjects = isHistorizedObjectsFactoryDefaultObjectFactory ? historizedObjects : _getAllHistorizedObjects(Factory.DefaultHistorizedObjectFactory);
				VallaraCollection deadHistorizedObjects = defaultHistorizedObjects.SuchThat("HistoryIsAlive = false");
				IVallaraHistorizedObject historizedObjectThatExistedAtHVTime = (IVallaraHistorizedObject)deadHistorizedObjects.SuchThat("HistoryMinTime <= timestamp(\"" + Cache.HistoryValidityTime.ToCanonicalString() + "\")").LastElement;
				String whereClauseForMainAndHistoMixedUp = "(HistoryMaxTime < timestamp(\"" + Cache.HistoryValidityTime.ToCanonicalString() + "\"))";
				if (historizedObjectThatExistedAtHVTime != null)
					whereClauseForMainAndHistoMixedUp += " AND (HistoryMinTime > timestamp(\"" + historizedObjectThatExistedAtHVTime.HistoryMaxTime.ToCanonicalString() + "\"))";
				return historizedObjects.
					SuchThat(whereClauseForMainAndHistoMixedUp);
			}

			// this is used in front-end mode, where we don't keep the bizlog cache and validity period history
			internal VallaraCollection GetHistorizedObjects(VallaraHistorizedObject.Factory historizedObjectsFactory, VallaraTimestamp historyValidityTime)
			{
				return _getAllHistorizedObjects(historizedObjectsFactory).
					SuchThat("HistoryMinTime <= timestamp(\"" + historyValidityTime.ToCanonicalString() + "\") AND timestamp(\"" + historyValidityTime.ToCanonicalString() + "\") <= HistoryMaxTime");
			}

			/// <summary>
			/// Earliest entry covering the time, or null if none does.
			/// </summary>
			private VallaraHistorizedObject _getFirstHistorizedObject(VallaraHistorizedObject.Factory historizedObjectsFactory, VallaraTimestamp historyValidityTime)
			{
				return (VallaraHistorizedObject)GetHistorizedObjects(historizedObjectsFactory, historyValidityTime).FirstElement;
			}
			/// <summary>
			/// Latest entry of the factory that ended strictly before the given time, or null if
			/// there is none.
			/// </summary>
			private VallaraHistorizedObject _getLastHistory(VallaraHistorizedObject.Factory historizedObjectsFactory, VallaraTimestamp historyValidityTime)
			{
				VallaraCollection allHistorizedObjects = _getAllHistorizedObjects(historizedObjectsFactory);
				VallaraCollection lastHistoObjects = allHistorizedObjects.SuchThat("HistoryMaxTime < timestamp(\"" + historyValidityTime.ToCanonicalString() + "\")").Sorted(historizedObjectsFactory.HistoryMinTimeProperty);
				return (VallaraHistorizedObject)lastHistoObjects.LastElement;
			}
			/// <summary>
			/// Uses the cache validity time, so a cache is required.
			/// </summary>
			internal VallaraHistorizedObject GetCurrentHistory(VallaraHistorizedObject.Factory historizedObjectsFactory)
			{
				return _getFirstHistorizedObject(historizedObjectsFactory, Cache.HistoryValidityTime);
			}

			/// <summary>
			/// Null when the factory defines no default history factory.
			/// </summary>
			internal VallaraHistorizedObject GetCurrentDefaultHistory()
			{
				VallaraHistorizedObject.Factory defaultHistoFactory = Factory.DefaultHistorizedObjectFactory;
				if (defaultHistoFactory == null)
					return null;
				else
					return GetCurrentHistory(defaultHistoFactory);
			}

			/// <summary>
			/// Resolved by property name on every access, so the factory must declare a property
			/// named HistoryMaxTime.
			/// </summary>
			internal VallaraTimestamp HistoryMaxTime
			{
				get
				{
					VallaraProperty prop = Factory.GetPropertyByName("HistoryMaxTime");
					return Instance.TimestampPropertyValue(prop);
				}
				set
				{
					VallaraProperty prop = Factory.GetPropertyByName("HistoryMaxTime");
					Instance.SetTimestampPropertyValue(prop, value);
				}
			}

			internal VallaraTimestamp HistoryMinTime
			{
				get
				{
					VallaraProperty prop = Factory.GetPropertyByName("HistoryMinTime");
					return Instance.TimestampPropertyValue(prop);
				}
				set
				{
					VallaraProperty prop = Factory.GetPropertyByName("HistoryMinTime");
					Instance.SetTimestampPropertyValue(prop, value);
				}
			}

			/// <summary>
			/// Looks this key up in the cache, passing true as the last argument. The object found
			/// is returned only if its history ended before the cache validity time.
			/// </summary>
			internal VallaraBaseObject _lookupDeletedHistorizedObject(PrinoraContext context)
			{
				object[] primaryKeyValues = PrimaryKeyValues;
				VallaraBaseObject candidate = Cache.BizlogLookupObject(context, Factory, primaryKeyValues, true);
				if (candidate != null && candidate.HistoryMaxTime < Cache.HistoryValidityTime)
				{
					return candidate;
				}
				else
					return null;
			}

			/// <summary>
			/// True when there is no default history factory. Otherwise the first same-key entry
			/// whose interval contains the time, inclusive, decides through HistoryIsAlive. When no
			/// entry covers the time, the result is also true.
			/// </summary>
			internal bool IsDefinedInHistory(VallaraCache cache, VallaraTimestamp historyValidityTime)
			{
				VallaraHistorizedObject.Factory defaultHistoFactory = Factory.DefaultHistorizedObjectFactory;
				if (defaultHistoFactory == null)
					return true;
				else
				{
					VallaraCollection objectsWithTheSameKey = cache.BizlogLookupObjects(defaultHistoFactory.HistorizedFactoryPkIdx, PositionEnum.Equal, PrimaryKeyValues, -1);
					foreach (IVallaraHistorizedObject item in objectsWithTheSameKey)
					{
						if (historyValidityTime >= item.HistoryMinTime && historyValidityTime <= item.HistoryMaxTime)
							return item.HistoryIsAlive;
					}
					return true;
				}
			}

			/// <summary>
			/// This instance takes over the resurrected object's min time and becomes open-ended.
			/// For each history factory, an entry with the deleted object's values is added. Its
			/// start follows the last earlier entry by 1 ms, or equals the object's min time. With
			/// min 10:00, max 12:00, no earlier entry and validity 15:00, the entry is [10:00,
			/// 11:59:59.999]. The default factory also gets a hole entry, [12:00, 14:59:59.999].
			/// </summary>
			internal void _resurrectDeletedHistorizedObject(VallaraBaseObject objToResurrect)
			{
				Debug.Assert(Cache != null);
				// mandatory before tests are done, otherwise we can't tell if we are "IsDefinedAtValidityTime"
				HistoryMinTime = objToResurrect.HistoryMinTime;
				HistoryMaxTime = VallaraTimestamp.MaxValue;
				VallaraHistorizedObject.Factory defaultFactory = Factory.DefaultHistorizedObjectFactory;
				foreach (VallaraHistorizedObject.Factory currentFactory in Factory.HistorizedObjectFactories)
				{
					VallaraHistorizedObject actualCurrentHisto = _getLastHistory(currentFactory, Cache.HistoryValidityTime);
					VallaraHistorizedObject newEntry = currentFactory.CreateInstanceFromBizlogInstance(objToResurrect);
					// closed at the time we are deleting the object, which might be the past
					newEntry.HistoryMaxTime = objToResurrect.HistoryMaxTime.MinusMillis(1);
					if (actualCurrentHisto == null)
						newEntry.HistoryMinTime = objToResurrect.HistoryMinTime;
					else
						newEntry.HistoryMinTime = actualCurrentHisto.HistoryMaxTime.PlusMillis(1);
					ObjectBuilder.Add(newEntry);
					if (currentFactory == defaultFactory)
					{
						VallaraHistorizedObject hole = currentFactory.CreateInstanceForHole(Instance, newEntry.HistoryMaxTime.PlusMillis(1), Cache.HistoryValidityTime.MinusMillis(1));
						ObjectBuilder.Add(hole);
					}
				}
				// so that this object will be recached 
				TransactionState = StateEnum.Updated;
			}

			/// <summary>
			/// Called on every VallaraBaseObject when app runs back-office mode (Cache is not null)
			/// Historization takes place as soon as I modify a property that has an VallaraHistorizedObject.Factory assigned
			///  Note that I can live with the fact that several historized data may differ from a piece of business data
			/// </summary>
			/// <param name="context"></param>
			internal void _runHistorizationProcess(PrinoraContext context)
			{
				// don't take bizadmin.NewInstance into account
				if (Cache == null || IsNew)
					return;
				#region Initialization Required By the algorithm used to create and update histo
				// The validity time is read once, so every entry computed below uses the same
				// instant.
				VallaraTimestamp cacheHistoryValidityTime = Cache.HistoryValidityTime;
				// to avoid messing with the value when mainmanager gets switched:
				VallaraBaseObject currentInCache = CurrentInCache;
				// used to copy the HistoryMinTime of the Business instance when we create a duplicate
				VallaraTimestamp bizlogMinTime = currentInCache.HistoryMinTime;
				// For each histo factory bound to this factory , this will contain the properties that changed 
				Dictionary<VallaraHistorizedObject.Factory, List<VallaraProperty>> propertiesChangedPerHistoFactory =
					new Dictionary<VallaraHistorizedObject.Factory, List<VallaraProperty>>();
				// Groups, per history factory, the historized properties whose value without
				// historization differs from the cached instance. Unchanged and non-historized
				// properties produce no history work.
				foreach (VallaraProperty prop in Factory.Properties)
				{
					if (prop.HistorizedObjectFactory == null)
						continue;
					if (prop.Domain.AreValuesEqual(_getPropertyValue(context, prop, BizlogContextClass.GetValueSkipOptionsEnum.SkipHistorization),
						CurrentInCache.BizlogContext.GetPropertyValue(context, prop)))
						continue;
					// entries will contain the list of all the properties for a given HistorizedObjectFactory
					List<VallaraProperty> entries;
					if (propertiesChangedPerHistoFactory.ContainsKey(prop.HistorizedObjectFactory))
						entries = propertiesChangedPerHistoFactory[prop.HistorizedObjectFactory];
					else
					{
						entries = new List<VallaraProperty>();
						propertiesChangedPerHistoFactory[prop.HistorizedObjectFactory] = entries;
					}
					entries.Add(prop);
				}
				#endregion
				// Each factory is handled independently. Its entries are then classified as
				// covering the validity time, the next future entry, and the nearest past entry.
				foreach (VallaraHistorizedObject.Factory histoFactory in propertiesChangedPerHistoFactory.Keys)
				{
					// all histo objects bound to currentInCache
					List<VallaraProperty> properties = propertiesChangedPerHistoFactory[histoFactory];
					VallaraCollection existingHistoObjects = currentInCache.BizlogContext._getAllHistorizedObjects(histoFactory);
					// histo object valid AT THE TIME OF THE CHANGE, which means at cacheHistoryValidityTime
					VallaraHistorizedObject matching = (VallaraHistorizedObject)existingHistoObjects.SuchThat("HistoryMinTime <= timestamp(\"" + cacheHistoryValidityTime.ToCanonicalString() + "\") AND timestamp(\"" + cacheHistoryValidityTime.ToCanonicalString() + "\") <= HistoryMaxTime").LastElement;
					// the nearest histo object defined at a future point in time
					VallaraHistorizedObject nearestInAwFuture = (VallaraHistorizedObject)existingHistoObjects.SuchThat("HistoryMinTime > timestamp(\"" + cacheHistoryValidityTime.ToCanonicalString() + "\")").FirstElement;
					// the nearest histo object defined at a past point in time
					VallaraHistorizedObject nearestInAwPast;
					// With a covering entry, the past neighbour is the last entry ending before
					// that entry starts. Without one, it is the last entry starting at or before
					// the validity time.
					if (matching != null)
						nearestInAwPast = (VallaraHistorizedObject)existingHistoObjects.SuchThat("HistoryMaxTime < timestamp(\"" + matching.HistoryMinTime.ToCanonicalString() + "\")").LastElement;
					else
						nearestInAwPast = (VallaraHistorizedObject)existingHistoObjects.SuchThat("HistoryMinTime <= timestamp(\"" + cacheHistoryValidityTime.ToCanonicalString() + "\")").LastElement;
					// to be created based on currentInCache histo data
					VallaraHistorizedObject toCreate = null;
					// to be exported with the property values for histo factory (may be a new entity, or the matching we are timestamping now
					VallaraHistorizedObject toFill = null;
					// No entry covers the validity time. A new entry keeps the cached instance's
					// old values up to 1 ms before the validity time, or before the next future
					// entry. It starts 1 ms after the past neighbour, or at the cached min time.
					// For example, a past entry ending 09:00 and validity 12:00 give
					// [09:00:00.001, 11:59:59.999]. The new values go into no entry.
					if (matching == null)
					{
						// create a copy of the currentInCache histo of histoFactory bound property
						toCreate = histoFactory.CreateInstanceFromBizlogInstance(currentInCache);
						if (nearestInAwFuture == null)
							toCreate.HistoryMaxTime = cacheHistoryValidityTime.MinusMillis(1);
						else
							toCreate.HistoryMaxTime = nearestInAwFuture.HistoryMinTime.MinusMillis(1);
						toFill = null;
						if (nearestInAwPast == null)
						{
							toCreate.HistoryMinTime = bizlogMinTime;
						}
						else
						{
							toCreate.HistoryMinTime = nearestInAwPast.HistoryMaxTime.PlusMillis(1);
						}
						// An interval whose start is after its end would be empty, so nothing is
						// created.
						if (toCreate.HistoryMinTime > toCreate.HistoryMaxTime)
							toCreate = null;
					}
					else
					{
						// A zero-length entry, or one starting exactly at the validity time, is
						// edited in place through an edit clone. Otherwise it is split. With
						// matching [08:00, 18:00] and validity 12:00, matching becomes [08:00,
						// 11:59:59.999] and a new entry [12:00, 18:00] receives the new values.
						if (matching.HistoryMinTime == matching.HistoryMaxTime)
						{
							toFill = (VallaraHistorizedObject)matching.Clone(ObjectBuilder, true);
						}
						else if (cacheHistoryValidityTime == matching.HistoryMinTime)
						{
							// single ub: current validity time will be changed to this structure he covered
							toFill = (VallaraHistorizedObject)matching.Clone(ObjectBuilder, true);
						}
						else
						{
							// wild ub with holes: this needs a split
							toCreate = histoFactory.CreateInstanceFromBizlogInstance(matching);
							toCreate.HistoryMinTime = cacheHistoryValidityTime;
							toCreate.HistoryMaxTime = matching.HistoryMaxTime;
							VallaraBaseObject updatedMatching = matching.Clone(ObjectBuilder, true);
							updatedMatching.HistoryMaxTime = cacheHistoryValidityTime.MinusMillis(1);
							ObjectBuilder.Update(updatedMatching);
							toFill = toCreate;
						}
					}
					if (toCreate != null)
						ObjectBuilder.Add(toCreate);
					if (toFill != null)
					{
						foreach (VallaraProperty prop in properties)
						{
							// The history property is found by the same name as the business
							// property, so both factories must share property names.
							VallaraProperty histoProperty = prop.HistorizedObjectFactory.GetPropertyByName(prop.Name);
							toFill.SetPropertyValue(histoProperty, _getPropertyValue(context, prop, BizlogContextClass.GetValueSkipOptionsEnum.SkipHistorization));
						}
						// if the object was created in this transaction, I should rewrite the Insert of toFill
						if (!toFill.IsNew)
							ObjectBuilder.Update(toFill);
					}
					// The cached values are written back only when the validity time is not
					// exactly now and the reference end time is not before the validity time. The
					// reference end time comes from the created entry, then matching, then the
					// past neighbour, and otherwise MinValue.
					bool updateCacheNow = Cache.HistoryValidityTime != VallaraTimestamp.UtcNow;
					VallaraTimestamp refTime;
					if (toCreate != null)
						refTime = toCreate.HistoryMaxTime;
					else if (matching != null)
						refTime = matching.HistoryMaxTime;
					else if (nearestInAwPast != null)
						refTime = nearestInAwPast.HistoryMaxTime;
					else
						refTime = VallaraTimestamp.MinValue;
					// if the change is any future from the cache perspective, don't touch the cache object
					if (updateCacheNow && (refTime) < Cache.HistoryValidityTime)
						updateCacheNow = false;
					if (updateCacheNow)
					{
						// For the changed properties, this context's basic values are overwritten
						// with the values the cached instance holds.
						foreach (VallaraProperty prop in properties)
							WriteBasicValue(prop, currentInCache.BizlogContext._getPropertyValue(context, prop, BizlogContextClass.GetValueSkipOptionsEnum.SkipHistorization));
					}
				}
			}

			internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty)
			{
				// Reads the whole collection through the instance, without query options.
				return (VallaraCollection)Instance.GetPropertyValue(context, collectionProperty);
			}

			internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
			{
				// Passes -1 for both maximum rows and start index.
				return CollectionPropertyValue(context, collectionProperty, suchThat, distinctOn, sortedBy, -1, -1);
			}

			/// <summary>
			/// Accepts only a property expression that wraps an index expression; any other shape
			/// throws. The index arguments, filter, distinct, ordering and paging are set on the
			/// context's shared query context, and the query is run.
			/// </summary>
			internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty,
																	string suchThat, string distinctOn, string sortedBy, int maximumRows, int startRowIndex)
			{
				VallaraCollection.Domain collectionDomain = (VallaraCollection.Domain)collectionProperty.Domain;
				Factory factory = (Factory)collectionDomain.ElementDomain;
				VallaraExpression evalExpr = collectionProperty.Expression;
				VallaraPropertyExpression propertyExpression = evalExpr as VallaraPropertyExpression;
				if (propertyExpression == null)
					throw new VallaraException("unsupported expression type: " + evalExpr + " type=" + evalExpr.GetType().FullName);
				VallaraIndexExpression exprForQuery = propertyExpression.SubExpression as VallaraIndexExpression;
				if (exprForQuery == null)
					throw new VallaraException("unsupported expression type: " + evalExpr + " type=" + evalExpr.GetType().FullName);

				VallaraClassMap classMap = Cache.GetClassMap(exprForQuery.Index.DeclaringClass);

				// Note: on doit **TOUJOURS** évalué ces arguments, même si on est en vérification de la requêtee BizAdmin car la requête
				// partielle utilisée peut contenir des arguments qui sont calulés avec des expressions. Ex: parentInstance.CollectionProperty((this = parentInstance.Property + 1) _AND_ ...)
				object[] values = exprForQuery.EvalArguments(context, Instance);

				// Each call overwrites these settings on context.QueryContext before Query runs.
				context.QueryContext.
					SetMainManager(Instance.MainManager).
					SetRootInstance(Instance).
					SetMainFactory(factory).
					SetIndexToQuery(exprForQuery.Index). // may be null
					SetValuesForIndex(values).
					SetWhereExpression(suchThat).
					SetDistinctOnExpression(distinctOn).
					SetOrderByExpression(sortedBy).
					SetMaxResultCount(maximumRows).
					SetStartResultPos(startRowIndex);
				return context.QueryContext.Query();
			}


			internal override object GetPropertyValue(PrinoraContext context, VallaraProperty property)
			{
				// The main manager is set before any check, so an evaluation triggered by this
				// read uses this instance's manager.
				context.SetMainManager(Instance.MainManager);
				// An object from a former cache session is only logged at debug level, and the
				// read still proceeds.
				if (!BelongsToCurrentCacheSession)
				{
					string msg = "This object is obsolete (it belongs to a former cache session : " + _cacheSessionId + ", cache = '" + Cache.DisplayName + "') {" + Factory.Name;
					if (Instance.InstanceIdValue.HasValue)
						msg += ":" + Instance.InstanceIdValue.Value;
					msg += "}";
					VallaraLog.Debug(msg, PrinoraLogDomain.ForId("OBSOLETE_OBJECT"));
				}

				using (VallaraAccessControlGate guard = VallaraAccessControlGate.GetAccessControlGate(property))
				{
					// Checks run only when a gate exists. Interface domains, and collections of
					// interfaces, also require the interface's own read permission.
					if (guard != null)
					{
						VallaraAccessControlGate.Demand(guard, property.ReadPermission, Instance);
						if (property.RawDomain is VallaraInterface)
						{
							VallaraAccessControlGate.Demand(guard, ((VallaraInterface)property.RawDomain).ReadPermission, Instance);
						}
						if (property.RawDomain is VallaraCollection.Domain &&
							((VallaraCollection.Domain)property.RawDomain).ElementDomain is VallaraInterface)
						{
							VallaraAccessControlGate.Demand(guard, ((VallaraInterface)((VallaraCollection.Domain)property.RawDomain).ElementDomain).ReadPermission, Instance);
						}
					}

					object val = _getPropertyValue(context, property);

					// The instance's scope is applied when the context cannot return a scope of
					// its own. Within any scope, the value is passed through UnCloneValue.
					if (false == context.CanReturnScope)
						context.SetScope(ScopeToUse);

					if (context.Scope != null)
					{
						val = VallaraTransactionScope.UnCloneValue(val);
					}

					return val;
				}
			}

			/// <summary>
			/// Rejects writes to deleted objects, then demands write permission. The hooks run in
			/// order: BeforeSetPropertyValue, the before event, the base set, and the after event.
			/// If an earlier step throws, the later ones do not run.
			/// </summary>
			internal override void SetPropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
			{
				if (IsDeleted)
					throw VallaraCore.InternalError("Invalid attempt to modify property " + property.FullName + " on a deleted object.");

				using (VallaraAccessControlGate guard = VallaraAccessControlGate.GetAccessControlGate(property))
				{
					VallaraAccessControlGate.Demand(guard, property.WritePermission, Instance);
					Instance.BeforeSetPropertyValue(property, newValue);
					property.RaiseOnBeforeSetEvent(Instance, newValue);
					base.SetPropertyValue(context, property, newValue);
					property.RaiseOnAfterSetEvent(Instance);
				}
			}

			/// <summary>
			/// For each unique index on the property, the cached instance's key is compared with
			/// this instance's key. Equal keys drop the remembered entry. Differing keys record the
			/// cached key, replacing any earlier entry. Non-unique indexes, or the lack of a cached
			/// instance, leave CachedIndexValues unchanged.
			/// </summary>
			private void _checkIfIndexValueChanged(VallaraProperty prop, PrinoraContext context)
			{
				context.SetMainManager(Instance.MainManager);
				foreach (VallaraIndex index in prop.Indexes)
				{
					if (!index.IsUnique)
						continue;
					VallaraBaseObject oldBizlogInstance = CurrentInCache;
					if (oldBizlogInstance != null)
					{
						object[] oldKeyValues = index.GetObjectKeyValues(context, oldBizlogInstance);
						object[] keyValues = index.GetObjectKeyValues(context, Instance);
						if (0 == index.CompareKeys(oldKeyValues, keyValues))
						{
							CachedIndexValues.Remove(index);
						}
						else if (CachedIndexValues.ContainsKey(index))
							CachedIndexValues[index] = oldKeyValues;
						else
							CachedIndexValues.Add(index, oldKeyValues);
					}
				}
			}
		}
	}
}
