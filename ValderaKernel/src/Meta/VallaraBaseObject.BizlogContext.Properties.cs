/*
 * Reads, writes and conflict-checks the property values of a business object's context. Writes are
 * converted, skipped when unchanged, and for key properties repair vital relations and the
 * builder's clone set; expression properties are routed to relation fixing. Reads may redirect to
 * a history record, evaluate relations with per-scope ValueWrapper caching, or fetch
 * load-on-demand columns by SQL. At commit, CheckConflicts compares the instance with
 * CurrentInCache and copies server-side values back through WritePropertyValue, and
 * GetModifiedPropertiesIndices uses a similar comparison to pick columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Sage.Common.Tools.Configuration;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
	public abstract partial class VallaraBaseObject : VallaraKernelObject, VallaraTransactable
	{
		#region BizLog Context

        public sealed partial class BizlogContextClass : AbstractContext
		{
			#region Property

			/// <summary>
			/// Stored properties (no expression) are compared with the current raw value and left
			/// alone when equal, so a no-op write changes no tick, tracking or clone state.
			/// Expression properties are treated as relations; collection relations are rejected.
			/// Any failure inside is rewrapped with the property-update-failed message.
			/// </summary>
			protected override void WritePropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
			{
				try {
					// Conversion happens before the equality check, so inputs that convert to the
					// same stored form count as unchanged.
					object val = property.RawDomain.ConvertValue(Instance, newValue);
					if (val is String) {
						// Strings pass through VallaraString.TailTrim before comparison and
						// storage.
						val = VallaraString.TailTrim((string)val);
					} else {
						VallaraDate date = val as VallaraDate;
						if (date != null) {
							// A date whose DecimalInt is zero is rejected rather than stored.
							if (date.DecimalInt == 0) throw new VallaraException("invalid date for property value: zero");
						}
					}
					if (property.ExpressionStr == null) {
						object old = ReadBasicValue(property);
						bool change = !VallaraCore.AreEqual(old, val);

                        if (!change) {
							return;
						}

					    // Bumping the scope tick when a relation-used property changes makes
					    // ValueWrapper entries stored under the old tick fail the tick match in
					    // _getPropertyValue, so those relations are evaluated again.
					    if (context.Scope != null && property.UsedByRelation) {
							context.Scope.IncrementTick();
                        }

						// Auto-tracking happens for up-to-date objects, and always for key
						// properties.
						bool track = TransactionState == StateEnum.UpToDate || property.BelongsToPrimaryKey;

						if (property.BelongsToPrimaryKey) {
                            // A key cannot change while this object is an edited clone, that is
                            // when both ClonedFrom and BeforeUpdates are set.
                            if (ClonedFrom != null && BeforeUpdates != null) throw new VallaraException(Instance.World.ErrorMessageProvider.PKPropertyCantBeUpdatedInEditMode(Instance, property));
							// Objects reached through vital relations get their index properties
							// rewritten to the new key before this object's own value changes.
							if(!FixRelationsAreSuspended)_fixVitalRelations(context, property, val);
							// The instance leaves the builder's clone set before the key is
							// written and is added back after the write.
							if (ObjectBuilder != null) GetCacheMappingContext(ObjectBuilder).RemoveFromClones(context, Instance);
							
							track = true;
							if(Factory.UseGuidAsPK) {
								// With GUID keys the instance id mirrors the key; the cast throws
								// if val is not a Guid, and the catch rewraps that.
								Instance.InstanceIdValue = (Guid)val;
							}

						}
						// Properties bound to a domain parameter push their new value into the
						// cache; the cast requires an int value.
						if (!string.IsNullOrEmpty(property.DomainParameterName)) Cache.SetDomainParameterValue(property.DomainParameterName, (int)val);
						WriteBasicValue(property, val);
						
						// Index parts check whether the index value changed and mark the factory
						// modified; this dereferences context.Scope, so a scope is required here.
						if (property.IsIndexPart) {
							_checkIfIndexValueChanged(property, context);
							context.Scope.Builder.MappingContext.MarkFactoryAsModified(Factory);
						}

						if (ObjectBuilder != null) {
							if (track) GetCacheMappingContext(ObjectBuilder).AutoTrackUpdate(Instance, property.BelongsToPrimaryKey);
							if (property.BelongsToPrimaryKey) GetCacheMappingContext(ObjectBuilder).AddToClones(context, Instance);
							// Updated objects also record, per factory, which property changed.
							if (TransactionState == StateEnum.Updated) GetCacheMappingContext(ObjectBuilder).TrackModifiedProperty(this.Factory, property);
						}
					}
					else {
						if (property.Domain is VallaraCollection.Domain) {
							throw new VallaraException("operation not supported: set on collection property");
						}
						else {
							_updateObjectProperty(context, property, val);
						}
					}
				}
				catch (Exception e) {
					throw new VallaraException(e, Instance.World.ErrorMessageProvider.PropertyUpdateFailed(Instance, property));
				}
			}

			/// <summary>
			/// Walks the relation's index expression, pairing argument i with index property i;
			/// where argument i reads keyProp, the related object's index property i is set to
			/// keyValue. The instance itself is skipped, and objects without a builder are left
			/// unchanged. Example: args (Id, Code) over index (ParentId, ParentCode), with Id
			/// changing to 7, sets obj.ParentId to 7.
			/// </summary>
			void _fixVitalRelation(PrinoraContext context, VallaraProperty prop, VallaraBaseObject obj, VallaraProperty keyProp, object keyValue)
			{
				if(obj==this.Instance)return;
				VallaraIndexExpression ixExpr = prop.IndexExpression;
				VallaraExpression[] exprs = ixExpr.Args;
				VallaraIndex index = ixExpr.Index;
				for (int i = 0; i < exprs.Length; i++) {
					if (exprs[i] is VallaraPropertyExpression) {
						VallaraProperty argProp = ((VallaraPropertyExpression)exprs[i]).Property;
						VallaraProperty indexProp = index.Properties[i];
						if (argProp == keyProp) {
							if (obj.ObjectBuilder != null) obj.BizlogContext.SetPropertyValue(context, indexProp, keyValue);
						}
					}
				}
			}

			/// <summary>
			/// Does nothing for Created objects. For each vital expression property, evaluates the
			/// relation and repairs the single target or each element of a collection target.
			/// </summary>
			void _fixVitalRelations(PrinoraContext context, VallaraProperty keyProp, object newKeyValue)
			{
				if (TransactionState == StateEnum.Created) return;
				foreach (VallaraProperty prop in Factory.Properties) {
					if (prop.ExpressionStr != null && prop.IsVitalRelationship) {
						object exprVal = GetPropertyValue(context, prop);
						VallaraBaseObject obj;
						VallaraCollection coll;
						if ((obj = exprVal as VallaraBaseObject) != null) {
							_fixVitalRelation(context, prop, obj, keyProp, newKeyValue);
						}
						else if ((coll = exprVal as VallaraCollection) != null) {
							foreach (VallaraBaseObject target in coll) _fixVitalRelation(context, prop, target, keyProp, newKeyValue);
						}
					}
				}
			}

			/// <summary>
			/// Attaches the value through Instance.FixRelation; the vital flag is passed only when
			/// the world auto-creates sub-objects, otherwise false.
			/// </summary>
			void _updateObjectProperty(PrinoraContext context, VallaraProperty prop, object val)
			{
				VallaraBaseObject asObj = val as VallaraBaseObject;
				if (val == null) throw new VallaraException("bad value for _updateObjectProperty: " + val);
				if (Instance.World.AutoCreateSubObjects) Instance.FixRelation(context, prop, asObj, prop.IsVitalRelationship); else Instance.FixRelation(context, prop, asObj, false);
			}
			#endregion

			/// <summary>
			/// Forgotten objects count as deleted along with Deleted ones.
			/// </summary>
			internal override bool IsDeleted { get { return TransactionState == StateEnum.Deleted || TransactionState == StateEnum.Forgotten; } }


			#region Get property value

			/// <summary>
			/// Without a cache the stored value is returned as is; otherwise the value is resolved
			/// through _getPropertyValueFromCache inside a temporary context disposed afterwards,
			/// and _NULL_OBJECT is turned into null for callers.
			/// </summary>
			internal override object GetPropertyValue(VallaraProperty property)
			{
				if (Cache == null) return ReadBasicValue(property);
				PrinoraContext context = PrinoraContext.FromScope(ScopeToUse).SetMainManager(Cache.MainManager);
				try {
					object val = _getPropertyValueFromCache(context, property);
					if (val == _NULL_OBJECT) val = null;
					return val;
				} finally {
					if (context != null) context.Dispose();
				}
			}

			/// <summary>
			/// Resolves the raw slot. Collection references are checked against the element class
			/// map's transaction tick; live collections count as a cache hit, missing or detached
			/// ones yield null. Object references yield null when invalid, _NULL_OBJECT when the
			/// target context is gone, otherwise the target instance. Any other value is returned
			/// as stored.
			/// </summary>
			private object _getPropertyValueFromCache(PrinoraContext context, VallaraProperty prop)
			{
				object val = ReadRawValue(prop);
				VallaraCollectionReference collReference = val as VallaraCollectionReference;
				if (collReference != null) {
					VallaraCollection.Domain cDomain = (VallaraCollection.Domain)prop.Domain;
                    Factory factory = cDomain.ElementDomain as Factory;
					if (factory != null) {
						VallaraClassMap map = Cache.GetClassMap(factory);
						// For example, with the class map at tick 12 and the reference recorded at
						// tick 10, the expression is evaluated again and written back with this
						// context's TransactionTick.
						if (map.TransactionTick != collReference.EltTransactionTick) {
							object evaled = prop.EvaluateExpression(context, Instance);
							_writeExpressionValue(prop, evaled, TransactionTick, 0);
							return evaled;
						}
					}
					VallaraCollection coll = collReference.GetCollection(true);
					if (coll == null) return null;
					else if (coll.IsDetached) {
						return null;
					}
					VallaraCache.IncrementCollectionCacheHitCount();
					return coll;
				}
				VallaraObjectReference reference = val as VallaraObjectReference;
				if (reference == null) {
					return val;
				}
				else if (!reference.IsValid) return null;
				VallaraBaseObject.BizlogContextClass context2 = reference.TargetContext;
				// _NULL_OBJECT lets callers tell a reference with no target context apart from an
				// empty slot; callers map it back to null.
				if (context2 == null) return _NULL_OBJECT;
				else return context2.Instance;
			}
			
			private object _getPropertyValue(PrinoraContext context, VallaraProperty property) { return _getPropertyValue(context, property, GetValueSkipOptionsEnum.None); }
			/// <summary>
			/// History redirection comes first, then expression (relation) properties, then stored
			/// properties with decimal conversion and load-on-demand. Any exception is rewrapped
			/// with the property's full name.
			/// </summary>
			private object _getPropertyValue(PrinoraContext context, VallaraProperty property, GetValueSkipOptionsEnum skipOptions)
			{
                try {
					property.RaiseOnBeforeGetEvent(Instance);
					
				// Historized non-key properties are read from the history record valid at the
				// cache's HistoryValidityTime, unless that time equals the current UTC time or the
				// caller skips historization.
				if (property.IsHistorized && !property.BelongsToPrimaryKey &&  (skipOptions & GetValueSkipOptionsEnum.SkipHistorization) == 0
					&& Cache != null && Cache.HistoryValidityTime != VallaraTimestamp.UtcNow ) {
						bool mustReadCurrentValue = false;
						VallaraHistorizedObject historizedObject = GetCurrentHistory(property.HistorizedObjectFactory);
						// With no history record, the current value is read if HistoryMinTime is
						// not after the validity time; otherwise the domain default is returned.
						if (historizedObject == null) {
							if (HistoryMinTime <= Cache.HistoryValidityTime) {
								mustReadCurrentValue = true;
							}
							else
                            {
								return property.Domain.DefaultValue;
							}
						}
						if (!mustReadCurrentValue) 	
                            return historizedObject.GetPropertyValue(context, property.HistorizedObjectFactory.GetPropertyByName(property.Name));
					}
					if (property.ExpressionStr != null) {
						if (!Instance.RelationsAreAllowed) throw VallaraCore.InternalError("Invalid attempt to navigate through a relation on a read-only instance");
						// Cached objects with a scope always evaluate the expression; without a
						// scope the cache is tried first and the database second.
						if (IsCached) {
							if (context.Scope != null) {
								return property.EvaluateExpression(context, Instance);
							}
							else {
								// An attempt returns a non-null, non-wrapper cache value, or the
								// database value when results are not cacheable or the query
								// targets the database; otherwise it retries, failing after
								// MaxLoadAttempts.
								for (int i = 0; i < MaxLoadAttempts; i++) {
									object val1;
									if (context.QueryContext.CanResultsBeCached) {
										val1 = _getPropertyValueFromCache(context, property);
										object val0;
										if (val1 != null && !((val0 = val1) is ValueWrapper)) {
											if (val0 == _NULL_OBJECT) return null;
											return val0;
										}
									}
									else {
										val1 = null;
									}
									object val = _readPropertyValueFromDatabase(context, property);
									if (!context.QueryContext.CanResultsBeCached) {
										return val;
									}
									if (context.QueryContext.QueryTarget == PrinoraQueryContext.QueryTargetEnum.Database) return val;
								}
								throw new VallaraException("property load failed on: " + property.FullName);
							}
						}
						else {
							// Uncached objects keep relation results in the slot wrapped in a
							// ValueWrapper tied to a scope.
							if (!context.CanReturnScope) context.SetScope(this.ScopeToUse);
							VallaraTransactionScope transScope = context.Scope;
							object val = ReadBasicValue(property);
							if (transScope != null) {
								ValueWrapper wrapper;
								if ((wrapper = val as ValueWrapper) != null) {
									// A wrapper is reused unchanged only when it was stored for
									// this scope at its current tick.
									if (wrapper.Scope == transScope && wrapper.Tick == transScope.Tick) return wrapper.Value;
									VallaraBaseObject refObject;
									// A stale wrapped object is still accepted if the scope sees
									// it neither Forgotten nor Deleted and it still satisfies the
									// relation's index expression; otherwise the expression is
									// evaluated and rewrapped.
									if ((refObject = wrapper.Value as VallaraBaseObject) != null) {
										StateEnum state = transScope.GetTransactionState(context, refObject);
										if (state != StateEnum.Forgotten && state != StateEnum.Deleted) {
											VallaraIndexExpression ixExpr = (property.Expression.SubExpression as VallaraIndexExpression);
											if (ixExpr != null && ixExpr.MatchesResult(context, Instance, refObject)) return refObject;
										}
									}
								}
								val = property.EvaluateExpression(context, Instance);
								WriteBasicValue(property, new ValueWrapper(val, transScope));
								return val;
							}
							else {
								// Without a scope, an empty or wrapper slot is evaluated again,
								// and the result is stored back only when there is no builder.
								if (val == null || val is ValueWrapper) {
									val = property.EvaluateExpression(context, Instance);
									if (ObjectBuilder == null && transScope == null) {
										WriteBasicValue(property, val);
									}
								}
								return val;
							}
						}
					}
					else {
						object val = ReadBasicValue(property);
						// Decimals with a scale parameter go through the domain's ConvertValue on
						// every read.
						if (property.RawDomain is VallaraDecimal.Domain) {
							VallaraDecimal.Domain domain = (VallaraDecimal.Domain)property.RawDomain;
							if (!string.IsNullOrEmpty(domain.ScaleParameterName)) {
								val = domain.ConvertValue(Instance, val);
							}
						}
						// The LoadOnDemandMarker placeholder triggers a database read unless the
						// caller skips loading; a domain that is not load-on-demand yet holds the
						// marker is an error.
						if (val == LoadOnDemandMarker && (skipOptions & GetValueSkipOptionsEnum.SkipLoadOnDemand)==0) {
							if (property.Domain.ShouldBeLoadedOnDemand) val = ReadLoadOnDemandPropertyValueFromDataBase(context, property);
							else throw new VallaraException("Invalid LoadOnDemand domain : " + property.Domain.DisplayName);
							if (!context.CanReturnScope) context.SetScope(this.ScopeToUse);
							VallaraTransactionScope transScope = context.Scope;
							// The loaded value is stored when there is a builder or no scope, and
							// copied up the ClonedFrom chain while each ancestor still holds the
							// marker, so those ancestors need no query of their own.
							if (ObjectBuilder != null || transScope == null) {
								WriteBasicValue(property, val);
								for (VallaraBaseObject parent = ClonedFrom; parent != null; parent=parent.Context.ClonedFrom)
                                {
									if (parent.Context.ReadRawValue(property) != LoadOnDemandMarker) {
										break;
									}
									parent.Context.WriteBasicValue(property, val);
								}
							}
						}
						return val;
					}
				}
				catch (Exception e) {
					throw new VallaraException(e, "error while reading " + property.FullName);
				}
			}
			/// <summary>
			/// Demands write permission, converts and stores the value with no change tracking, and
			/// when queue is set adds a cached object to the connection pool's dirty list once,
			/// guarded by _isDirty.
			/// </summary>
			internal void ModifyProperty(VallaraProperty prop, object val, bool queue)
			{
				using (VallaraAccessControlGate gate = VallaraAccessControlGate.GetAccessControlGate(prop)) {
					VallaraAccessControlGate.Demand(gate, prop.WritePermission, Instance);
					VallaraCore.Assert(Factory.AllowsDirectUpdate);
					val = prop.Domain.ConvertValue(Instance, val);
					WriteBasicValue(prop, val);
					if (queue && IsCached && !_isDirty) {
						_isDirty = true;
						Cache.ConnectionPool.AddDirtyObject(Instance);
					}
				}
			}

			/// <summary>
			/// Expression properties get nothing; cache parameters take precedence; key properties
			/// get a placeholder from GetDomainDefaultValueForPK; others use the property default,
			/// then the domain default.
			/// </summary>
			private void _writePropertyDefaultValue(VallaraProperty property)
			{
				if (property.ExpressionStr != null) return;
				object defVal;
				if (property.CacheParameter != null) defVal = Cache.GetParameterValue(property.CacheParameter);
				else {
					if (property.BelongsToPrimaryKey) {
						defVal = GetDomainDefaultValueForPK(property.RawDomain);
						// With GUID keys the generated guid also becomes the instance id and the
						// stored key value.
						if(Factory.UseGuidAsPK) {
							Instance._instanceId = (Guid)defVal;
							_primaryKeyValue = defVal;
						}
					}
					else {
						defVal = property.DefaultValue;
						if (defVal == null) defVal = property.RawDomain.GetDefaultValue(Instance);
					}
				}
				WriteBasicValue(property, defVal);
			}
			#endregion

			#region Cache helpers
			/// <summary>
			/// Placeholder key for new objects: byte keys get 255, long and other integer keys get
			/// -1, GUID keys a fresh guid (boxed when configured), any other domain its default
			/// value.
			/// </summary>
			internal static object GetDomainDefaultValueForPK(VallaraDomain domain)
			{
				VallaraInteger.Domain intDomain = domain as VallaraInteger.Domain;
				if (intDomain != null) {
					if (VallaraType.IsTypeByte(intDomain.Type)) return VallaraInteger.BoxByteAsInt(Byte.MaxValue);
					else if (VallaraType.IsTypeLong(intDomain.Type)) return VallaraInteger.BoxLong(-1);
					else return VallaraInteger.Box(-1);
				}
				else {
					VallaraGuid.Domain guidDomain = domain as VallaraGuid.Domain;
					if (guidDomain != null) {
						if (PrinoraCoreConfigContainer.BoxGuids) return VallaraGuid.Box(PrinoraGuidFactory.NewGuid());
						else return PrinoraGuidFactory.NewGuid();
					}
					else return domain.DefaultValue;
				}
			}
			/// <summary>
			/// Resets every load-on-demand slot to the marker so the next read queries the database
			/// again.
			/// </summary>
			internal override void  InvalidateLoadOnDemandProperties()
			{
				foreach (VallaraProperty property in Factory.Properties) {
					if (!property.ShouldBeLoadedOnDemand) continue;
					WriteRawValue(property, LoadOnDemandMarker);
				}
			}

			/// <summary>
			/// Selects the single column by the primary key predicate plus the cache's history
			/// range string; no row gives the domain default, otherwise column 0 is converted by
			/// the domain. Connection and result set are disposed on exit.
			/// </summary>
			internal object ReadLoadOnDemandPropertyValueFromDataBase(PrinoraContext context, VallaraProperty loadOnDemandProperty) 
			{
				using (VallaraSqlConnection connection = Cache.AllocDbConnection()) {
					string predicate = Factory.PrimaryKey.GetSqlPredicate(connection.Dialect, GetPrimaryKeyValues(context));
					predicate += Cache.GetSqlHistoryRangeString(); 
					string sql = "SELECT " + loadOnDemandProperty.ColumnName + " FROM " + Cache.GetTableName(Factory, true) + " WHERE " + predicate;
					using (VallaraSqlResultSet result = connection.ExecuteQuery(sql)) {
						if (!result.MoveNext()) return loadOnDemandProperty.Domain.DefaultValue;
						else return loadOnDemandProperty.Domain.GetSqlValue(Cache, connection.Dialect, result, 0);
					}
				}
			}

			/// <summary>
			/// Sets one bit per property offset where this instance differs from the cached copy.
			/// All bits are set when there is no cached copy, the cached copy is this instance, or
			/// the object is flagged dirty; expression properties and skipped columns stay false.
			/// </summary>
			internal BitArray GetModifiedPropertiesIndices(VallaraTransactionScope scope, PrinoraSqlDialect dialect)
			{
				using (PrinoraContext context = PrinoraContext.FromScope(scope)) {
					VallaraBaseObject inCache = CurrentInCache;
					if (inCache == null || inCache == this.Instance || _isDirty) {
						return new BitArray(Factory.Properties.Length, true);
					}
					BitArray result = new BitArray(Factory.Properties.Length, false);
					foreach (VallaraProperty property in Factory.Properties) {
						if (property.ExpressionStr != null) continue;
						if (SkipColumn(Cache, property, dialect)) continue;
						// Load-on-demand values are first read without loading, so an unloaded
						// column costs no query; if only the cached side is loaded, this side is
						// loaded to compare real values, and two markers count as equal.
						GetValueSkipOptionsEnum skip = property.ShouldBeLoadedOnDemand ?
						GetValueSkipOptionsEnum.SkipLoadOnDemand : GetValueSkipOptionsEnum.None;
						object currentValue = _getPropertyValue(context, property, skip);
						skip = property.ShouldBeLoadedOnDemand && currentValue == LoadOnDemandMarker ?
						GetValueSkipOptionsEnum.SkipLoadOnDemand : GetValueSkipOptionsEnum.None;
						object cachedValue = inCache.BizlogContext._getPropertyValue(context, property, skip);
						if (property.ShouldBeLoadedOnDemand && currentValue == LoadOnDemandMarker
							&& cachedValue != LoadOnDemandMarker) {
							currentValue = _getPropertyValue(context, property, GetValueSkipOptionsEnum.None);
						}
						bool isEqual;
						if (currentValue == LoadOnDemandMarker && cachedValue == LoadOnDemandMarker) isEqual = true;
						else isEqual = property.RawDomain.AreValuesEqual(currentValue, cachedValue);
						// Bits are indexed by ValueOffset, not by position in Factory.Properties.
						result.Set(property.ValueOffset, !isEqual);
					}
					return result;
				}
			}
			#endregion

			/// <summary>
			/// Copies the value array, volatile fields, key and index cache from another context of
			/// the same class; the index arrays themselves are shared, not duplicated.
			/// </summary>
			internal override void CopyContextValues(AbstractContext sourceContext)
			{
				BizlogContextClass source = (BizlogContextClass)sourceContext;
				Array.Copy(source.Values, 0, this.Values, 0, source.Values.Length);
				Instance.CopyVolatileFieldsFrom(source.Instance);
				this._primaryKeyValue = source._primaryKeyValue;
				this.CachedIndexValues.Clear();
				foreach (KeyValuePair<VallaraIndex, object[]> pair in source.CachedIndexValues) {
					this.CachedIndexValues.Add(pair.Key, pair.Value);
				}
			}

			/// <summary>
			/// Returns false only when hard errors were added during this call. New hard errors set
			/// the global error message; when there were no earlier hard errors, any other new
			/// entries set the warning message.
			/// </summary>
			internal bool CheckConflicts(PrinoraContext context, VallaraErrorContainer errors)
			{
				int initErrorCount = errors.ErrorCount;
				int initHardErrorCount = errors.GetErrorCount(VallaraError.SeverityEnum.Error);
				VallaraBaseObject inCache = CurrentInCache;
				if (inCache == null) {
					// An Updated object missing from the cache is taken as deleted on the server
					// unless some object in its ClonedFrom chain is new or replaced a deleted
					// instance; then it becomes Forgotten and is detached from its clone source.
					if (TransactionState == StateEnum.Updated) {
						VallaraBaseObject original = Instance;
						while (original != null) {
							if (original.BizlogContext.ReplacedDeletedInstance != null) break;
							if (original.IsNew) break;
							original = original.Context.ClonedFrom;
						}
						if (original == null) {
							errors.AddError(Instance, "", Instance.World.ErrorMessageProvider.ObjectDeletedOnServer(Instance));
							TransactionState = StateEnum.Forgotten;
							ClonedFrom = null;
							_beforeUpdates = null;
						}
					}
					else {
						// New objects without GUID keys get relations fixed and are checked for
						// key clashes.
						if (!Factory.UseGuidAsPK) {
							_fixRelations(context);
							_checkPrimaryKeyCollision(context, errors);
						}
					}
				}
				else {
					_checkUpdateCollision(context, errors);
				}
				int finalErrorCount = errors.ErrorCount;
				int finalHardErrorCount = errors.GetErrorCount(VallaraError.SeverityEnum.Error);
                

				if (finalHardErrorCount > initHardErrorCount) errors.GlobalMessage = Instance.World.ErrorMessageProvider.CacheConflictsError.DetailedMessage;
				else if (initHardErrorCount == 0 && finalErrorCount > initErrorCount) errors.GlobalMessage = Instance.World.ErrorMessageProvider.CacheConflictsWarning.DetailedMessage;
				return (finalHardErrorCount == initHardErrorCount);
			}

			/// <summary>
			/// A clash is dropped when its key is pending deletion in this builder or its history
			/// ended before the validity time, and not reported when ECommerceIsDeleted is set or
			/// it is cascade-deleted. Otherwise, or when the builder holds a clashing key, one
			/// error per key property plus one object-level error is added.
			/// </summary>
			private void _checkPrimaryKeyCollision(PrinoraContext context, VallaraErrorContainer errors)
			{
				VallaraBaseObject.Factory factory = Factory;
				object[] keys = PrimaryKeyValues;
				if (context.Scope.TolerantRetry || context.Scope.TolerantSkip) return;		// No checks if committing same transaction twice or if on support transaction
				VallaraBaseObject clash = Cache.BizlogLookupObject(context, factory, keys);
				if (clash != null) {
					VallaraBaseObject deleted = (VallaraBaseObject)GetCacheMappingContext(ObjectBuilder).LookupDeletedObject(factory, clash.BizlogContext.PrimaryKey);
					if (deleted != null && deleted.BizlogContext.TransactionState == StateEnum.Deleted) clash = null;
					if (SupportsHistorization 
						&& clash != null && clash.BizlogContext.HistoryMaxTime < Cache.HistoryValidityTime) {
						clash = null;
						VallaraLog.Info("Historization", "Object '" + Instance.ToString() + "' has been resurrected.");
					}
				}
				if (clash != null && clash.ECommerceIsDeleted) {
					// Project object : import the new object (erasing the deleted on) instead of reporting an error
				}
				else {
					if (clash == null || !GetCacheMappingContext(ObjectBuilder).IsCascadeDeleted(clash.BizlogContext.PrimaryKey)) {
						if (clash!=null || GetCacheMappingContext(ObjectBuilder).HasKeyClash(Instance)) {
							foreach (VallaraProperty prop in factory.PrimaryKey.Properties) {
								errors.AddError(Instance, prop, Instance.World.ErrorMessageProvider.PrimaryKeyCollision(Instance, clash, prop));
							}
							errors.AddError(Instance, "", Instance.World.ErrorMessageProvider.PrimaryKeyCollision(Instance, clash));
						}
					}
				}
			}

			/// <summary>
			/// Runs the update check while holding Cache.MemorySyncRoot through PrinoraLocker.
			/// </summary>
			private void _checkUpdateCollision(PrinoraContext context, VallaraErrorContainer errors)
			{
				using (new PrinoraLocker(Cache.MemorySyncRoot, false)) {
					_syncCheckUpdateCollision(context, errors);
				}
			}

			/// <summary>
			/// Returns at once when the tick matches the cached copy. A server deletion makes this
			/// object Forgotten; otherwise each stored, non-system property is compared three ways:
			/// current value, cached value and BeforeUpdates snapshot.
			/// </summary>
			private void _syncCheckUpdateCollision(PrinoraContext context, VallaraErrorContainer errors)
			{
				VallaraBaseObject inCache = CurrentInCache;
				if (TransactionTick == inCache.BizlogContext.TransactionTick) return;
				if (inCache.BizlogContext.TransactionState == StateEnum.Deleted) {
					errors.AddError(Instance, "", Instance.World.ErrorMessageProvider.ObjectDeletedOnServer(Instance));
					TransactionState = StateEnum.Forgotten;
					ClonedFrom = null;
					_beforeUpdates = null;
				}
				else {
					int infoCount = 0;
					int warningCount = 0;
					int errCount = 0;
					foreach (VallaraProperty prop in Factory.Properties) {
						if (prop.ExpressionStr != null || prop.IsSystem) continue;
						if (prop.SkipCheckCollisions) continue;
						object currentValue = Instance.GetPropertyValue(context, prop);
						object cachedValue;
						PrinoraContext fromScope = PrinoraContext.FromScope(null);
						try {
							cachedValue = inCache.BizlogContext.GetPropertyValue(fromScope, prop);
						} finally {
							if (fromScope != null) fromScope.Dispose();
						}
						if (prop.RawDomain.AreValuesEqual(currentValue, cachedValue)) continue;
						if (this.BeforeUpdates != null) {
							object snapshotValue = BeforeUpdates.GetPropertyValue(context, prop);
							// Cache equals snapshot: only this side changed, so the local value is
							// kept with an information entry.
							if (prop.RawDomain.AreValuesEqual(cachedValue, snapshotValue)) {
								errors.AddInformation(Instance, prop, VallaraMetaStringsBase.PropertyModifiedOnlyLocally);
								infoCount++;
							}
							else if (prop.RawDomain.AreValuesEqual(currentValue, snapshotValue)) {
								errors.AddWarning(Instance, prop, VallaraMetaStringsBase.PropertyModifiedOnlyInCache);
								warningCount++;
								WritePropertyValue(context, prop, cachedValue);
							}
							else {
								errors.AddError(Instance, prop, Instance.World.ErrorMessageProvider.PropertyModifiedOnBothSides(Instance, prop));
								errCount++;
								WritePropertyValue(context, prop, cachedValue);
							}
						}
						else {
							errors.AddWarning(Instance, prop, VallaraMetaStringsBase.PropertyModified);
							warningCount++;
							WritePropertyValue(context, prop, cachedValue);
						}
					}
					// Any entry resets computed properties and adds one object-level entry at the
					// highest severity seen; e.g. two warnings and one information give Warning. A
					// configuration flag adds debug lines for each copy.
					if (infoCount + warningCount + errCount > 0) {
						ResetComputedProperties();
						VallaraError.SeverityEnum severity;
						if (errCount > 0) severity = VallaraError.SeverityEnum.Error;
						else if (warningCount > 0) severity = VallaraError.SeverityEnum.Warning;
						else severity = VallaraError.SeverityEnum.Information;
						errors.Add(new VallaraError(severity, Instance, "", Instance.World.ErrorMessageProvider.ObjectModifiedOnServer(Instance).Message));
						if (SctConfiguration.GetBooleanValue("Debug.Conflicts.LogAllProperties", false)) {
							PrinoraContext fromScope = PrinoraContext.FromScope(null);
							try {
								errors.Add(new VallaraError(severity, Instance, "", "DEBUG.Instance : " + _buildDebugLine(context, Instance)));
								errors.Add(new VallaraError(severity, Instance, "", "DEBUG.CurrentInCache : " + _buildDebugLine(fromScope, inCache)));
								if (BeforeUpdates != null) errors.Add(new VallaraError(severity, Instance, "", "DEBUG.BeforeUpdates : " + _buildDebugLine(context, BeforeUpdates)));
							} finally {
								if (fromScope != null) fromScope.Dispose();
							}
						}
					}
				}
				// Adopting the cached tick makes a later check against the same cached version
				// return early.
				if (inCache != null) {
					_transactionTick = inCache.BizlogContext.TransactionTick;
				}
			}

			/// <summary>
			/// Values longer than 50 characters are cut to 50 so a debug entry stays bounded.
			/// </summary>
			private string _buildDebugLine(PrinoraContext context, VallaraBaseObject instance)
			{
				string line = "tick=" + instance.BizlogContext.TransactionTick + ", state=" + instance.BizlogContext.TransactionState;
				foreach (VallaraProperty property in Factory.Properties) {
					if (property.ExpressionStr != null || property.IsSystem) continue;
					if (property.SkipCheckCollisions) continue;
					object value = instance.BizlogContext.GetPropertyValue(context, property);
					string strValue = "" + value;
					if (strValue.Length > 50) strValue = strValue.Substring(0, 50);
					line += "," + property.Name + "=" + strValue;
				}
				return line;
			}

			/// <summary>
			/// Copies the source scope's tolerant flags into the transaction. After a commit the
			/// builder's mapping context is cleaned up and the cache's last access date updated. A
			/// lock-manager Conflict naming an object is reported into errorContainer and returns
			/// null; other failures are rethrown.
			/// </summary>
			internal override VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errorContainer, bool acceptWarnings)
			{
                try {
					VallaraTransaction transaction = new VallaraTransaction(builder, Instance, errorContainer, acceptWarnings);
					if(builder.SourceScope != null) {
						if (builder.SourceScope.TolerantRetry) transaction.TolerantRetry = true;
						if (builder.SourceScope.TolerantSkip) transaction.TolerantSkip = true;
					}
					VallaraBaseObject committed = (VallaraBaseObject)transaction.ExecuteWithResult();
					if (committed != null) {
						GetCacheMappingContext(builder).CleanupAfterTransaction();
						_cache.UpdateLastAccessDate();
					}
					return committed;
				}
				catch (Exception e) {
					VallaraException sce = e.GetBaseException() as VallaraException;
					if (sce != null && sce.ExtraData is VallaraLockManager.ErrorInfo) {
						VallaraLockManager.ErrorInfo info = (VallaraLockManager.ErrorInfo)sce.ExtraData;
						if (info.Code == VallaraLockManager.ErrorCode.Conflict && info.ConflictingObject != null) {
							errorContainer.AddError(info.ConflictingObject, "", sce.Message);
							errorContainer.GlobalMessage = VallaraMetaStringsBase.CannotValidatePrefix + VallaraException.GetFullMessage(e);
							return null;
						}
					}
					throw;
				}
			}

            /// <summary>
            /// Requires an uncached context; afterwards it is the Cached copy at the given tick,
            /// with no builder or clone source and computed values cleared.
            /// </summary>
            internal void PrepareForCache(long tick)
            {
                VallaraCore.Assert(!IsCached);
                ResetComputedProperties();
                _transactionState = StateEnum.Cached;
                _builder = null;
                ClonedFrom = null;
                _transactionTick = tick;
            }
		}

		#endregion
	}
}
