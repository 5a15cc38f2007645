using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Sage.Shared.Core;

using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Security;
using System.Xml;

using Valdera.Proxy.Main;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Meta {
public abstract partial class VallaraBaseObject:VallaraKernelObject,
	VallaraTransactable, VallaraPropertyContainer, 
	VallaraBindable, VallaraClassInstance, VallaraScriptable {

/*--------------------------------------------------------------------------------------
 * Proxy layer
 *------------------------------------------------------------------------------------*/
#region Proxy layer
public sealed partial class ProxyContextClass: VallaraBaseObject.AbstractContext{
	#region Copying mechanism
	// Copies another context as-is
	internal void CopyFrom(VallaraProxyMappingContext mappingContext, VallaraBaseObject.ProxyContextClass sourceContext){
		// A context must not be copied onto the mapping context it already uses.
		VallaraCore.Assert(sourceContext.MappingContext != mappingContext);
		_mappingContext = mappingContext;
		// The source primary key is refreshed first so the copied values include a current key.
		sourceContext._refreshPrimaryKey(); // force primary key refresh
		ClonedFrom = sourceContext.Instance;
		_propertyBits = sourceContext.PropertyBits;
		_tick = sourceContext.Tick;
		// Only Values.Length entries are copied, so the source must hold at least as many values
		// as this context.
		Array.Copy(sourceContext.Values, 0, Values, 0, Values.Length);
	}
	#endregion

	#region Object identity
	internal int TrackingHash { get { return _trackingHash; } }

	// Returns the remote key
	// If null is passed for propertyToForce or valueToForce, the current value is used
	private VallaraRemoteKey _makeRemoteKey(VallaraProperty propertyToForce, object valueToForce, bool byPassTransient){
		VallaraProperty[] props = Factory.IdentityProperties;
		object[] oa = new object[props.Length];
		// Proxies outside any mapping context use context id 0 in their remote key.
		int contextId = MappingContext != null? MappingContext.Builder.Id:0;
		for(int i = 0; i < props.Length; i++){
			// Properties are matched by name, so a forced value replaces the current one for the
			// identity property with the same name.
			if(propertyToForce != null && props[i].Name == propertyToForce.Name){
				oa[i] = valueToForce;
			}
			else{
				oa[i] = props[i].GetInstanceValue(Instance);
			}
		}
		VallaraRemoteKey remoteKey = new VallaraRemoteKey(Factory.Name, Factory.FormatIdentity(oa), contextId);
		// A new object has no server identity yet, so its key is made transient unless the caller
		// asks to bypass that.
		if(!byPassTransient && IsNew) remoteKey = remoteKey.MakeTransient();
		return remoteKey;
	}
	
	internal VallaraRemoteKey MakeRemoteKey(){
		return MakeRemoteKey(true);
	}
	
	internal VallaraRemoteKey MakeRemoteKey(bool assignRemoteKey){
		VallaraRemoteKey remoteKey = _makeRemoteKey(null, null, false);
		if(assignRemoteKey) FixRemoteKey(remoteKey);
		return remoteKey;
	}
	
	internal void FixRemoteKey(VallaraRemoteKey remoteKey){
		_remoteKey = remoteKey;		
	}
	#endregion
	
	#region Editing
	internal override VallaraBaseObject EditLoad(){ 
		throw new VallaraException("EditLoad is not implement on proxy layer");
	}
	
	internal override void EditSave(){ throw new VallaraException("EditSave is not implement on proxy layer");}
	#endregion
	
	#region Comparison
	internal override VallaraRemoteKey RemoteKey { get { return _remoteKey; } }

	internal override VallaraRemoteKey GetRemoteKey(VallaraIndex uniqueIndex, VallaraProperty[] properties){ 
		throw new VallaraException("NIY");
	}

	internal override string IdentityValue { get { return RemoteKey.Key; } }
	#endregion
	
	#region Formatting
	internal override string FormatPropertyValues(VallaraProperty[] properties){
		throw new VallaraException("NIY");
	}
	#endregion

	#region Getting/Setting PropertyValues
	private void _refresh(VallaraBitSet propertyBits, VallaraProperty[] properties, bool forceRelation){
		// Remote changes are tracked before deciding whether to refresh, so local editing objects
		// see edits made on the server.
		Relay.TrackRemoteChanges(false); // propagate remote editing to local editing objects
		VallaraTransactionScope useScope = ScopeToUse;
		if(useScope != null){
			// Inside a scope, a proxy mapped to another builder's context is left alone, so its
			// transaction-local values are not overwritten.
			if(MappingContext != null && MappingContext.Builder != useScope.Builder)return;
			if(MappingContext != null && !MappingContext.NeedsRefresh(RemoteKey)) return; // don't refresh because we are in a different remote transaction
		}
		else{
			// Outside any scope, a proxy that belongs to a mapping context is never refreshed,
			// because its values belong to that context's transaction.
			if(MappingContext != null) return; // don't refresh because we are in a different scope
		}
		// Only properties whose bits are not all present already count as a real refresh; if
		// propertyBits is already a subset of PropertyBits the intersection equals it and no new
		// values are needed.
		bool realRefresh = !this.PropertyBits.Inter(propertyBits).Equals(propertyBits);
		if(Tick == -1 || realRefresh || Relay.NeedsRefresh(Instance, forceRelation)){ // getting new tick or values from server
			// A real or forced refresh passes -1 so the server returns values unconditionally;
			// otherwise the current tick is sent so the server can answer only if the object
			// changed since then.
			long tickToUse = realRefresh || forceRelation? -1:Tick;
			bool hashMatches = false;
			// When the remote key reports a matching hash for these properties, the round trip to
			// the server is skipped entirely.
			if(_remoteKey != null) _remoteKey.IncrementQueryCount(_relay, properties, ref hashMatches);
			if(!hashMatches){
				// The request covers the union of bits already held and the ones asked for, so
				// values fetched earlier are refreshed along with the new ones.
				Relay.RefreshProxy(Instance, PropertyBits.Union(propertyBits), tickToUse);
			}
		}
		else{
			Relay.TouchProxy(Instance, propertyBits);
		}
	}
	
	// Refreshes this instance, if needed, so that the specified properties become available.
	// Refreshing means getting from server all the properties that have no non-null value.
	private void _refresh(VallaraProperty property){
		// Locking on the instance keeps concurrent readers from issuing overlapping refreshes on
		// the same proxy.
		lock(Instance){
			// The bit set holds only this property's offset, so the refresh asks just for this
			// property; calculated properties force a relation refresh.
			VallaraBitSet bits = new VallaraBitSet(property.ValueOffset);
			_refresh(bits, new VallaraProperty[]{property}, !String.IsNullOrEmpty(property.ExpressionStr));
		}
	}
	
	internal void SetProxyData(VallaraRemoteData data, VallaraBitSet propertyBits){
		VallaraProperty[] properties = Factory.Properties;
		// A null data packet means the server no longer has the object, so the refresh cannot
		// continue.
		if(data == null) throw new VallaraException("cannot refresh proxy: deleted from server, key=" + RemoteKey);
		_trackingHash = data.TrackingHash;
		Object[] values = data.Values;
		if(values != null){
			// DeserializeHook is called with true before the values are applied and with false
			// after, bracketing the whole assignment loop.
			Instance.DeserializeHook(values, true);
			VallaraObjectBuilder builder = MappingContext != null? MappingContext.Builder:null;
			for(int i = 0; i < properties.Length; i++){
				VallaraProperty prop = properties[i];
				// Only properties requested in propertyBits are overwritten; other cached values
				// stay as they were.
				if(!propertyBits[prop.ValueOffset])continue;
				Object value = values[i];
				VallaraRemoteKey valueKey = value as VallaraRemoteKey;
				// Volatile properties are never taken from remote data.
				if(prop.IsVolatile){
					continue;
				}
				else if(valueKey != null){ 
					VallaraBaseObject proxyValue;
					// Get from proxy mapper in context for transient proxy, get from relay for persistent proxy
					if(valueKey.IsTransient) proxyValue = MappingContext != null? MappingContext.LookupProxy(valueKey): null;
					else proxyValue = Relay.GetProxy(valueKey);
					// An unknown key gets a fresh proxy bound to the same builder, so relations
					// always resolve to an object rather than a raw key.
					if(proxyValue == null){
						VallaraBaseObject.Factory factory = Relay.FindProxyFactory(valueKey.InterfaceName);
						proxyValue = factory.NewInstance(Relay.VallaraMainManager); // this should create a global transaction if needed.
						proxyValue.Init(Relay, valueKey, builder);
					}
					value = proxyValue;
				}
				// Use the domain to convert the value.
				// If the property has no expression value, we directly convert the value.
				if(String.IsNullOrEmpty(prop.ExpressionStr)){
					value = prop.Domain.FromRemote(null, value); 
				}
				else{
					VallaraRemoteCollection col = value as VallaraRemoteCollection;
					if(col != null 
							&& col.Values.Length > 0 && col.Values[0] is VallaraRemoteKey){
						// Each key in a remote collection of keys is linked back to its
						// collection, so later lookups can reach the whole list.
						foreach(VallaraRemoteKey relkey in col.Values){
							relkey.RemoteCollection = col;
						}
					}
				}
				_setValue(prop, value);
				if(prop.BelongsToPrimaryKey){
					if(Factory.UseGuidAsPK){
						// With GUID primary keys, the instance id follows the key value received
						// from the server.
						Instance._instanceId = (Guid)value;
					}
				}
			}
			Instance.DeserializeHook(values, false);
		}
		// The tick and the union of property bits are updated even when no values came back, so
		// later refreshes compare against the newest tick.
		_tick = data.Tick;
		_propertyBits = PropertyBits.Union(propertyBits);
		Relay.TrackTick(Tick);
	}
	
	private void _setValue(VallaraProperty property, object val){
		int index = property.ValueOffset;
		Values[index] = val;
	}
	
	protected override void WritePropertyValue(PrinoraContext context, VallaraProperty property, object val){
		Object oldValue = ReadBasicValue(property);
		Object newValue = property.Domain.ConvertValue(Instance, val);
		// If the value is the current value, nothing to do
		if(property.Domain.AreValuesEqual(newValue, oldValue)) return;
		// Perform several sanity checks here.
		// For performance reasons, these sanity checks are only performed when an instance is created remotely.
		// This poses a problem for locally created objects that are then sent to the server
		// via eg VallaraWorld::Update() : there is no guarantee that those objects were indeed valid
		// at the time of their creation or update.
		if(string.IsNullOrEmpty(property.ExpressionStr)){ // if it is a simple property
			// The read-only and primary-key checks apply only to simple properties of cloned
			// instances.
			if(ClonedFrom != null){
				if(property.IsReadOnly)
					throw new VallaraException("invalid attempt to modify readonly property " + property.Name);
				// primary key properties are copied
				if(property.BelongsToPrimaryKey)
					throw new VallaraException("invalid attempt to modify primary key property " + property.Name);
			}
		}

		VallaraTransactionScope useScope = ScopeToUse;
		VallaraProxyMappingContext useMappingContext = 
			useScope == null? null: (VallaraProxyMappingContext)useScope.Builder.MappingContext;
		// Relay only if the instance is not new and if this has not been done yet or never done.
		if(!IsNew && useMappingContext != null){
			// Before the first edit within a remote transaction, every property that is still null
			// is fetched, so the edit starts from a complete object.
			if(useMappingContext.NeedsRefresh(RemoteKey)){
				VallaraBitSet propertyBits = VallaraBitSet.Empty;
				bool propNeedsRelay = false;
				bool forceRelay = false;
				List<VallaraProperty> needsRelays = new List<VallaraProperty>();
				for(int i = 0; i < Factory.Properties.Length; i++){
					if(Values[i] == null){
						VallaraProperty prop = Factory.Properties[i];
						propertyBits = propertyBits.Union(i);
						needsRelays.Add(prop);
						propNeedsRelay = true;
						// A missing calculated property forces the relation refresh for the whole
						// batch.
						if(!String.IsNullOrEmpty(prop.ExpressionStr)) forceRelay = true;
					}
				}
				if(propNeedsRelay) _refresh(propertyBits, needsRelays.ToArray(), forceRelay);
			}
		}
		// The property is marked as present before the value is stored, so later reads do not
		// trigger a refresh for it.
		_propertyBits = PropertyBits.Union(property.ValueOffset);
		// Relations that depend on this key are updated before the key itself changes, using the
		// new value.
		if(property.BelongsToPrimaryKey) _fixVitalRelations(context, property, newValue);
		// Object property
		if(String.IsNullOrEmpty(property.ExpressionStr)){
			_setValue(property, newValue);
		}
		else{
			// Collection properties cannot be assigned directly; only single-object relations are
			// accepted here.
			if(property.Domain is VallaraCollection.Domain) throw new VallaraException("operation not supported: set on collection property");
			_updateObjectProperty(context, property, newValue);
			_setValue(property, newValue);
		}
		if(useMappingContext != null){
			useMappingContext.AddIfNew(RemoteKey, Factory);
		}
		// The update is registered with the primary-key flag, so a key change is recorded as such.
		if(MappingContext != null) MappingContext.AutoAddUpdate(Instance, property.BelongsToPrimaryKey);
	}

	private void _fixVitalRelations(PrinoraContext context, VallaraProperty keyProp, Object newKeyValue){
		foreach(VallaraProperty prop in keyProp.ReferencingProperties){
			// Only properties defined by an index expression can refer to this key through their
			// arguments.
			if(prop.Expression != null && prop.Expression.SubExpression is VallaraIndexExpression){
				VallaraIndexExpression ie = prop.IndexExpression;
				VallaraIndex index = ie.Index;
				for(int i = 0; i < index.Properties.Length; i++){
					VallaraExpression expr = ie.Args[i];
					VallaraProperty indexProp = index.Properties[i];
					VallaraPropertyExpression propExpr = expr as VallaraPropertyExpression;
					if(propExpr == null)continue;
					VallaraProperty targetProp = propExpr.Property;
					if(targetProp == keyProp){
						if(prop.Domain is VallaraBaseObject.Factory){
							// Single-object relations are rewritten only when the relationship is
							// vital; otherwise the related object keeps its old key.
							if(!prop.IsVitalRelationship)continue;
							VallaraBaseObject relObj = (VallaraBaseObject)Instance.GetPropertyValue(prop); // creates null objects
							relObj.SetPropertyValue(context, indexProp, newKeyValue); 
							_setValue(prop, relObj);
						}
						else if(prop.Domain is VallaraCollection.Domain){
							VallaraCollection relCol = (VallaraCollection)Instance.GetPropertyValue(prop);
							// The restricting value at position i is replaced only when the
							// collection's sort expression at i is the same index property.
							if(relCol.SortExpressions.Length > i && relCol.RestrictingValues.Length > i){
								VallaraPropertyExpression sExpr = relCol.SortExpressions[i] as VallaraPropertyExpression;
								if(sExpr != null){
									VallaraProperty sProp = sExpr.Property;
									if(sProp == indexProp)
										relCol.RestrictingValues[i] = newKeyValue;
								}   
							}
							// For vital collections, every member gets the new key value so the
							// members stay attached to this object.
							if(prop.IsVitalRelationship){
								foreach(Object o in relCol){
									VallaraBaseObject relObj = (VallaraBaseObject) o;
									relObj.SetPropertyValue(context, indexProp, newKeyValue);
								}
							}
						}
					}
				}
			}
		}
	}
	
	// Updates the specificied relation
	// (relation = VallaraBaseObject property, as opposed to collection property)
	// val argument must be an VallaraBaseObject instance
	private void _updateObjectProperty(PrinoraContext context, VallaraProperty prop, object val){
		VallaraBaseObject newInstance = val as VallaraBaseObject;
		if(newInstance == null) throw new VallaraException("bad value for UpdateObjectRelation: " + val);
		Instance.FixRelation(context, prop, newInstance, Instance.World.AutoCreateSubObjects && prop.IsVitalRelationship);
	}
	
	internal VallaraRemoteBuilderData GetRemoteBuilderData(VallaraRemoteBuilderData.ActionEnum action){
		// Don't check if property is required if action is delete.
		bool checkIfRequired = action != VallaraRemoteBuilderData.ActionEnum.Delete;
		object[] values = new object[Values.Length];
		using (PrinoraContext context = PrinoraContext.FromMainManager(Instance.MainManager)){
			for(int i = 0; i < Values.Length; i++){
				VallaraProperty prop = Factory.Properties[i];
				if(String.IsNullOrEmpty(prop.ExpressionStr)){
					object valueToCheck, value;
					bool propertyIsRequired = checkIfRequired && prop.IsMandatory;
					// Force call to GetInstanceValue on mandatory calculated properties to assert they have been set.
					if(prop.IsResult){
						if(propertyIsRequired){
							valueToCheck = prop.GetInstanceValue(context, Instance);
						} else valueToCheck = null;
						value = null;
					}
					else{
						value = _getDirectPropertyValue(context, prop, false);
						valueToCheck = value;
					}
					if(propertyIsRequired){
						if(valueToCheck == null) throw new VallaraException(
							Instance.World.ErrorMessageProvider.MandatoryPropertyIsNotSet(Instance, prop), Instance);
					}
					values[i] = prop.Domain.ToRemote(value);
				}
				else{
					values[i] = null;
				}
			}
		}
		return new VallaraRemoteBuilderData(action, RemoteKey, MappingContext.Builder.Id, values, Tick, PropertyBits);
	}
	#endregion

	#region Getting/setting CalculatedProperty values
	private object _queryIndexValueIfNeeded(PrinoraContext context, VallaraProperty property){
		// Only index-based calculated properties can be queried; anything else yields null.
		if(!(property.Expression.SubExpression is VallaraIndexExpression)) return null;
		// We proceed in two phases:
		// First we retrieve the index properties needed to get the index values.
		// (we must not invoke property.Expression.GetValue() to evaluate the index because it would fetch
		// from the server the collection always)
		// The pass them to the relay to invoke the relevant method to get the list.
		foreach(VallaraExpression expr in property.IndexExpression.Args){
			VallaraPropertyExpression ie = expr as VallaraPropertyExpression;
			if(ie == null){
				continue;
			}
			VallaraProperty prop = ie.Property;
			object val = _getDirectPropertyValue(context, prop, false);
			bool nonNull = true;
			if(val == null) nonNull = false;
			else if(prop.Domain is VallaraString.Domain){
				// An index argument still holding the string default counts as unset, like null.
				if(val == prop.Domain.DefaultValue) nonNull = false;
			}
			// Any unset index argument makes the lookup meaningless, so null is returned without a
			// server call.
			if(!nonNull){
				// Calling back the server to get the collection, eventually the collection will be null.
				return null;
			}
		}
		// Phase 2
		object r = property.Expression.GetValue(context, Instance); // will call getPropertyValue recursively!
		VallaraRemoteKey relKey = r as VallaraRemoteKey;
		if(relKey != null){
			r = Relay.GetProxy(relKey);
		}
		return r;
	}

	private void _computeSortExpressionsAndRestrictingValues(PrinoraContext context,
			VallaraIndexExpression indexExpression,
			out VallaraExpression[] sortExpressions,
			out object[] restrictingValues){
		sortExpressions = indexExpression.Index.Expressions;
		VallaraExpression[] argExprs = indexExpression.Args;
		List<object> l = new List<object>();
		for(int i = 0; i < sortExpressions.Length; i++){
			// Restricting values stop at the first missing argument, so they can be fewer than the
			// sort expressions.
			if(argExprs[i] == null){ 
				break;
			}
			object o;
			if(argExprs[i] is VallaraConstantExpression)  o = ((VallaraConstantExpression)argExprs[i]).GetValue(context, null);
			else o = GetDirectPropertyValue(context, ((VallaraPropertyExpression)argExprs[i]).Property);
			l.Add(o);
		}
		restrictingValues = l.ToArray();
	}
	
	// We maintain the rule that a reading always returns the same result.
	// When a reading requires a request to the server, the request is done only once.
	// To do that, we force the assignment of a value in the concerned property, even if the 
	// request fails, by Valdera.Kernel.Sql.NullObject, wich is a singleton marker that differs from any valid
	// value. So VallaraClassContext handler will handle Valdera.Kernel.Sql.NullObject markers as nulls.

	// If a value is already there, no relay is done.
	// Get value directly from this instance member.
	private object _getDirectPropertyValue(PrinoraContext context, VallaraProperty property, bool processRemoteCollections){
		VallaraTransactionScope scopeToUse = context.Scope;
		if(!IsNew) _refresh(property);
		object returnValue = ReadBasicValue(property);
		if(String.IsNullOrEmpty(property.ExpressionStr)){ // basic property
			// do nothing
		}
		else{ // calculated property
			bool needsIndexRefresh = false;
			if(scopeToUse != null){
				if(property.Domain is VallaraBaseObject.Factory){
					VallaraBaseObject o = returnValue as VallaraBaseObject;
					if(returnValue != null){
						VallaraIndexExpression ie = property.Expression.SubExpression 
							as VallaraIndexExpression;
						if(ie != null){
							// A cached related object that no longer matches the index arguments
							// in this scope must be looked up again.
							if(!ie.MatchesResult(context, Instance, o)){
								needsIndexRefresh = true;
							}
						}
					}
				}
			}
			// A new object has no server value, so a missing relation is always looked up through
			// its index.
			if(IsNew && returnValue == null){
				needsIndexRefresh = true;
			}
			if(!needsIndexRefresh){
				// Do not fetch from server new collections
				VallaraTransactionScope scope = ScopeToUse;
				// Without a needed index refresh, a scope evaluates the expression locally so
				// collections are not fetched again from the server.
				if(scope != null){
					object result;
					using(PrinoraContext _context = PrinoraContext.FromScope(scope))
					{
						result = property.EvaluateExpression(_context, Instance);
					}
					return result;
				}
			}
			if(needsIndexRefresh){
				returnValue = _queryIndexValueIfNeeded(context, property);
				if(returnValue == null){ 
					// A failed lookup is stored as the null marker so the same read never goes to
					// the server twice.
					returnValue = VallaraBaseObject._NULL_OBJECT; // make wouldn't work with null 
				}
				_setValue(property, returnValue);
			}
			if(returnValue == VallaraBaseObject._NULL_OBJECT) returnValue = null;
			if(property.Domain is VallaraCollection.Domain){
				VallaraRemoteCollection remoteCol = (VallaraRemoteCollection) returnValue;
				VallaraBaseObject.Factory elementFactory = (VallaraBaseObject.Factory)((VallaraCollection.Domain)property.Domain).ElementDomain;
				List<VallaraRemoteKey> relKeys = null;
				if(scopeToUse != null){
					VallaraIndexExpression ie = property.Expression.SubExpression 
						as VallaraIndexExpression;
					if(ie != null){
						VallaraExpression[] sortExpressions;
						object[] restrictingValues;
						_computeSortExpressionsAndRestrictingValues(context, property.IndexExpression, out sortExpressions, out restrictingValues);
						if(remoteCol == null){
							string[] sortStrings = new string[sortExpressions.Length];
							for(int i = 0; i < sortExpressions.Length; i++) sortStrings[i] = sortExpressions[i].Format(true);
							remoteCol = new VallaraRemoteCollection(((VallaraCollection.Domain)property.Domain).ElementDomain.Name, 
								property.IndexExpression.Index.Name, 
								new object[]{}, sortStrings, 0, restrictingValues);
						}
						// Update all the builders in the stack
						Stack<VallaraTransactionScope> scopesToUpdate = VallaraBaseObject.AbstractContext.GetScopesToUpdateFrom(-1, ScopeToUse, elementFactory);
						while(scopesToUpdate.Count > 0){
							scopeToUse = scopesToUpdate.Pop();
							VallaraProxyMappingContext mc = (VallaraProxyMappingContext)scopeToUse.Builder.MappingContext;
							if(relKeys == null) relKeys = new List<VallaraRemoteKey>();
							mc.PatchRemoteKeys(elementFactory, remoteCol, sortExpressions, relKeys);
						}
					}
				}
				// Patch in-memory builder if any
				if(ScopeToUse != null){
					VallaraBaseObject editCloneObject = (VallaraBaseObject)ScopeToUse.Builder.LookupEditClone(Instance);
					if(editCloneObject != null){
						((VallaraBaseObject.ProxyContextClass)editCloneObject.Context)._setValue(property, remoteCol);
					}
					else{
						// editCloneObject may be null in case of load() operation.
					}
				}
				if(!processRemoteCollections) return remoteCol;
				VallaraCollection col = Relay.GetProxies(remoteCol);
				// If the collection is patched, create a new collection
				// Take extra care not to call the accessor method, and thus,
				// not to trigger an additional remote query.
				if(relKeys != null && relKeys.Count > 0){
					VallaraRemoteCollection patchedCol = new VallaraRemoteCollection(
						remoteCol.DomainName, remoteCol.IndexName, 
						relKeys.ToArray(), remoteCol.SortStrings, 
						remoteCol.SortBits, remoteCol.RestrictingValues);
					VallaraCollection patchedRet = Relay.GetProxies(patchedCol);
					foreach(object e in patchedRet) col.Add(e);
				}
				// Freeze it if there is no scope at all
				if(scopeToUse == null){
					col = col.MakeReadOnly();
				}
				return col;
			}
		}
		return returnValue;
	}
	#endregion

	#region Initialisation from another instance
	// Copying can occur only if tick is the same in both proxies
	internal override void CopyContextValues(VallaraBaseObject.AbstractContext sourceContext){
		VallaraBaseObject.ProxyContextClass ctx = (VallaraBaseObject.ProxyContextClass)sourceContext;
		// The source length is used, so this context must hold at least as many values as the
		// source.
		Array.Copy(ctx.Values, 0, Values, 0, ctx.Values.Length);
		Instance.CopyVolatileFieldsFrom(ctx.Instance);
		_propertyBits = ctx._propertyBits;
		_remoteKey = ctx._remoteKey;
	}
	
	//** Not Implemented
	internal override void CopyContext(VallaraBaseObject.AbstractContext sourceContext){
		throw new VallaraException("Not implemented");
	}
	#endregion
	// Can be used to clear the internal content of a proxy :
	// eg when the remote object is deleted by someone else.
	internal void ClearInternalValues(){
		Values = new object[Values.Length];
		// A tick of -1 and empty bits make the next read fetch everything from the server again.
		_tick = -1;
		_propertyBits = VallaraBitSet.Empty;
		// The key values are restored from the remote key so the identity survives the reset.
		_extractValuesFromRemoteKey(Relay, RemoteKey);
	}
}
#endregion
/*--------------------------------------------------------------------------------------
 * Position enum
 *------------------------------------------------------------------------------------*/
[Serializable]
public class PositionEnum: VallaraEnum {
	public static readonly PositionEnum LessThan = new PositionEnum(3);
	public static readonly PositionEnum LessOrEqual = new PositionEnum(4);
	public static readonly PositionEnum Equal = new PositionEnum(1);
	public static readonly PositionEnum GreaterOrEqual = new PositionEnum(6);
	public static readonly PositionEnum GreaterThan = new PositionEnum(5);
	
	public static readonly VallaraEnum.Domain DefaultDomain = new Domain(typeof(PositionEnum), true/*assignDefault*/);

	private PositionEnum(int i):base(i){}

	public int Operator { get { return I; } }
}
/*--------------------------------------------------------------------------------------
 * Factory
 *------------------------------------------------------------------------------------*/
[Serializable]
public abstract partial class Factory: VallaraInterface {
	
	public const string InstanceIdPropertyName = "InstanceId";
	private const string JOIN_PREFIX = "T";
	VallaraIndex[] _indices = VallaraIndex.EmptyArray;
	internal int _extensionCount = 0;
	private VallaraProperty[] _allColumns;
	private bool _allowsDirectUpdate;
	bool _isPrecious = false; // instance cannot be deleted by EditDelete.
	bool _definesAtLeastOneDomainParameter = false;
	private VallaraClass.FlatModeEnum _flatFormat;
	private string _flatPrefix;
	private int _flatCount;
	private Valdera.Kernel.Collections.VallaraHashtable _propertiesByOriginalName;
	private string[] _originalTableNames;
	private string _originalTableJoin;
	private VallaraClass.TransferModeEnum _transferMode;
	private string _tableName;
	private bool _isRoot = false;
	private VallaraIndex _primaryKey;
	private VallaraIndex _secondaryKey;
	private bool _useGuidAsPK;
	private List<VallaraSequenceObject.SequenceContext> _sequenceContexts = new List<VallaraSequenceObject.SequenceContext>();
	private Dictionary<VallaraSequenceObject.SequenceContext, VallaraProperty> _sequencePropertyByContext = new Dictionary<VallaraSequenceObject.SequenceContext, VallaraProperty>();
	private VallaraProperty _modificationStampProperty;
	private VallaraProperty _creationStampProperty;
	private bool _supportsSystemTimestamps;
	private bool _isSqlView;
	private FactoryContext _context;
	private string _schemaName;
	private string _shortTableName;
	private bool? _fatWeightCommit = null;

	protected Factory(VallaraBaseWorld world, Type type, string name): base(world, type, name){ 
		// The table name must be set before any SQL method runs.
		TableName = name; // this needs to be set before any of the Sql methods is called.
		_originalTableNames = new string[]{name};
		_transferMode = VallaraClass.TransferModeEnum.None;
	}

	protected Factory(string name, Type type): base(null, type, name) { // root factory constructor
		TableName = name; // this needs to be set before any of the Sql methods is called.
		_originalTableNames = new string[]{name};
		_transferMode = VallaraClass.TransferModeEnum.None;
		// Root factories are registered by lower-case name, so lookups ignore case; a second
		// factory with the same name replaces the first.
		lock(_factories.SyncRoot){
			_factories[name.ToLower()] = this;
		}		
	}
 	public VallaraBaseObject.Factory.FactoryContext Context {
 		get { return _context; }
 		protected set { _context = value; }
 	}

	#region Constructing new instances
	public abstract VallaraBaseObject NewInstance(VallaraMainManager mainManager);
	
	// Used by cache and queryables
	internal VallaraBaseObject NewInstance(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, long transactionTick)
	{
		return NewInstance(cache, dialect, rs, Properties, transactionTick);
	}

	public VallaraBaseObject NewInstance(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs)
	{
		return NewInstance(cache, dialect, rs, Properties, cache.LastCommitTick);
	}

	// Used in abn executor
	internal VallaraBaseObject NewInstance(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, 
		VallaraProperty[] properties, long transactionTick)
	{
		VallaraBaseObject o = NewInstance(cache.MainManager);
		o.BizlogContext.InitFromSql(dialect, rs, properties, transactionTick);	
		return o;
	}

	// Used by LoadFromSqlResult and temp table entry reading
	// in VallaraClass.FlatModeEnum.BothValues mode
	internal VallaraBaseObject CreateNewFlatInstance(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int flatI)
	{
		VallaraBaseObject o = NewInstance(cache.MainManager);
		o.BizlogContext.InitFromFlatSql(dialect, rs, flatI);
		return o;
	}

	// Used by Builders for clones used for editing
	internal VallaraBaseObject CreateBizlogClone(VallaraObjectBuilder builder, VallaraBaseObject objToClone, bool forEdit)
	{
		objToClone.AssertBizlogLayer();
		VallaraCache cache = objToClone.BizlogContext.Cache;
		
		if(cache != null && cache.UseDistributedCache)
		{
			objToClone.BizlogContext.PatchFromDistributedCache();
			
			// An object deleted by another process, as seen in the distributed cache, cannot be
			// cloned for editing.
			if(objToClone.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Deleted)
			{
				throw new VallaraException("This instance has been deleted by another process and thus " +
					"can't be updated (" + objToClone.BizlogContext.Factory.Name + " : " 
					+ objToClone.BizlogContext.PrimaryKey + ")");
			}
		}
		long classTick = cache != null? cache.GetClassMap(this).TransactionTick: -1;
		long cloninTick = objToClone.BizlogContext.TransactionTick;
		VallaraBaseObject returnValue = null;
		if(cache == null){
			returnValue = (VallaraBaseObject)NewInstance();
			returnValue.BizlogContext.InitClone(builder, objToClone, forEdit);
		}
		else{
			returnValue = NewInstance(cache.MainManager);
			returnValue.BizlogContext.InitClone(builder, objToClone, forEdit);
		}
		// The clone keeps the source's instance id, so both stand for the same object.
		returnValue._instanceId = objToClone._instanceId;
		if(objToClone.GetFactory().SupportsSystemTimestamps)
		{
			BizlogContextClass src = objToClone.BizlogContext;
			BizlogContextClass dst = returnValue.BizlogContext;
			// System timestamps are copied directly, so the clone keeps the original creation and
			// modification stamps.
			dst.WriteBasicValue(CreationStampProperty, src.ReadBasicValue(CreationStampProperty));
			dst.WriteBasicValue(ModificationStampProperty, src.ReadBasicValue(ModificationStampProperty));
		}
		return returnValue;
	}

	public virtual VallaraClassInstance NewInstance(){ return NewInstance((VallaraMainManager)null); }
	
	// Called from VallaraWorld::LoadFromXmlElement()
	public VallaraBaseObject NewXmlInstance(System.Xml.XmlElement elt){
		VallaraBaseObject instance = NewInstance((VallaraMainManager)null);
		instance.Init((VallaraCache)null);
		instance.BizlogContext.InitFromXML(elt);
		return instance;
	}

	// Called from Api ExecuteTransaction in case of static property.
	public VallaraBaseObject NewInstance(VallaraProxyMappingContext mappingContext, VallaraBaseObject proxyInstanceToCopy) {
		proxyInstanceToCopy.AssertProxyLayer();
		VallaraBaseObject.ProxyContextClass proxyContext = (VallaraBaseObject.ProxyContextClass)proxyInstanceToCopy.Context;
		VallaraBaseObject instance = NewInstance(proxyContext.Relay.VallaraMainManager);
		instance.Init(proxyContext.Relay, proxyContext.RemoteKey, mappingContext.Builder);
		VallaraBaseObject.ProxyContextClass thisContext = (VallaraBaseObject.ProxyContextClass)instance.Context;
		// The proxy's values are copied only after Init binds the new instance to the mapping
		// context's builder.
		thisContext.CopyFrom(mappingContext, proxyContext);
		instance._instanceId = proxyInstanceToCopy._instanceId;
		return instance;
	}
	
	// Called from ApiInvoker methods.
	public VallaraBaseObject NewInstance(PrinoraRelay relay, VallaraRemoteKey remoteKey){
		VallaraTransactionScope scope = VallaraTransactionScope.GetScope(relay.VallaraMainManager);
		VallaraBaseObject returnValue = (VallaraBaseObject)NewInstance();
		// The new proxy joins the current scope's builder if one exists, otherwise it is bound to
		// no builder.
		returnValue.Init(relay, remoteKey, scope == null?null: scope.Builder);
		if(returnValue.GetFactory().IsRoot)((PrinoraBaseMainManager)returnValue).InitMainManager();
		return returnValue;
	}
	
	public VallaraBaseObject NewInstance(XmlDocument xmlDoc)
	{
		return (VallaraBaseObject)CreateFromXmlDocument(null, xmlDoc);
	}

	#endregion Constructing new instances

}
}
}
