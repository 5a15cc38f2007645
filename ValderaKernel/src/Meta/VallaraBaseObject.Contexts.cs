/*
 * Part of the VallaraBaseObject partial class that copies key values between related instances,
 * keeps a process-wide registry of factories, and defines the per-instance context objects that
 * store property values. AbstractContext holds one value slot per property, indexed by the
 * property's ValueOffset. A shared sentinel object stands in for null in these slots, and a raw
 * null marks a slot that was reset. Writes enter through SetPropertyValue, which may redirect them
 * to a clone made for editing in the active transaction scope before the layer-specific
 * WritePropertyValue runs. AzureContextClass hands modified objects to the Azure driver, while
 * BizlogContextClass is tied to a cache and builds and applies remote data snapshots.
 * SuspendFixRelations and ResumeFixRelations toggle one flag, so they must be called strictly in
 * pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Valdera.Kernel.Meta
{
    using System.Linq;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Remoting;
    using Valdera.Kernel.Sql;
    using Valdera.Kernel.Sql.Drivers;
    /// <summary>
    /// Abstract class inherited by all the kernel classes
    /// </summary>
    public abstract partial class VallaraBaseObject : VallaraKernelObject, VallaraTransactable, VallaraPropertyContainer, VallaraBindable,
    VallaraClassInstance, VallaraScriptable, System.Runtime.Serialization.ISerializable, System.IComparable
    {
        #region Relations

        /// <summary>
        /// Walks the index expression of prop and pairs argument i with index.Properties[i] on the
        /// related instance. A property argument copies the value from this instance to the related
        /// one when forwards is true, and the other way when it is false. A constant argument
        /// always writes the constant into the related instance. Arguments of any other kind are
        /// skipped.
        /// </summary>
        protected internal void FixRelation(PrinoraContext context, VallaraProperty prop, VallaraBaseObject instance, bool forwards)
        {
            VallaraIndexExpression indexExpression = prop.IndexExpression;
            VallaraExpression[] args = indexExpression.Args;
            VallaraIndex index = indexExpression.Index;
            for (int i = 0; i < args.Length; i++)
            {
                VallaraProperty localProperty, remoteProperty;
                if (args[i] is VallaraPropertyExpression)
                {
                    localProperty = ((VallaraPropertyExpression)args[i]).Property;
                    remoteProperty = index.Properties[i];
                    // With GUID primary keys the copy is turned so that the key side is the
                    // source. The flip reassigns the forwards parameter itself, so it carries over
                    // to later arguments. Example: forwards is true and the remote property of
                    // argument 0 is in the key, so forwards becomes false; argument 1 then also
                    // copies backwards unless its local property is in the key.
                    if (GetFactory().UseGuidAsPK)
                    {
                        if (!forwards && localProperty.BelongsToPrimaryKey)
                            forwards = true;
                        else if (forwards && remoteProperty.BelongsToPrimaryKey)
                            forwards = false;
                    }
                    object value;
                    if (forwards)
                    {
                        value = GetPropertyValue(context, localProperty);
                        instance.SetPropertyValue(context, remoteProperty, value);
                    }
                    else
                    {
                        value = instance.GetPropertyValue(context, remoteProperty);
                        SetPropertyValue(context, localProperty, value);
                    }
                }
                else if (args[i] is VallaraConstantExpression)
                {
                    // Constants ignore the copy direction and only ever flow into the related
                    // instance.
                    object constantValue = ((VallaraConstantExpression)args[i]).ConstantValue;
                    remoteProperty = index.Properties[i];
                    instance.SetPropertyValue(context, remoteProperty, constantValue);
                }
            }
        }

        #endregion Relations

        #region Obsolete API

        /// <summary>
        /// These members are marked obsolete with the error flag set, so any compiled call fails
        /// the build. The throwing bodies are reached only through late binding or reflection.
        /// </summary>
        [Obsolete("Use SetPropertyValue instead", true)]
        public void SetObjectPropertyValue(VallaraProperty prop, object val)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetIndirectCollection instead", true)]
        protected internal VallaraCollection GetProxiesByIndirection(VallaraProperty property, bool reverse)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetIndirectCollection instead", true)]
        protected internal VallaraCollection GetProxiesByIndirection(VallaraProperty property)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetIndirectCollection instead", true)]
        protected internal VallaraCollection GetProxiesByIndirection(VallaraRemoteKey key, VallaraProperty property, bool reverse)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetIndirectCollection instead", true)]
        protected internal VallaraCollection GetProxiesByIndirection(VallaraRemoteKey key, VallaraProperty property)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetIndirectCollection instead", true)]
        protected internal VallaraCollection GetProxiesByIndirection(VallaraRemoteKey key, VallaraProperty property, string suchThat, string sortedBy, string distinctOn, bool interactive)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use SetPropertyValue instead.", true)]
        public void SetClientPropertyValue(VallaraProperty prop, object value)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use SetPropertyValue instead.", true)]
        public void UpdateObjectRelation(VallaraProperty prop, object val)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetPropertyValue instead.", true)]
        public object PropValue(VallaraProperty prop)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetPropertyValue instead.", true)]
        public VallaraBaseObject ObjectPropertyValue(VallaraProperty prop)
        {
            throw new VallaraException("Obsolete method");
        }

        [Obsolete("Use GetValue instead.", true)]
        public VallaraBaseObject ObjectValue(string expressionStr)
        {
            throw new VallaraException("Obsolete method");
        }

        #endregion Obsolete API

        #region Local factories

        /// <summary>
        /// Names are lower-cased both here and on registration, so lookup is case-insensitive.
        /// FindLocalFactory treats a null result as not found. Holding the table's SyncRoot keeps
        /// reads consistent with concurrent RegisterLocalDomain calls. A null name throws on
        /// ToLower.
        /// </summary>
        public static VallaraBaseObject.Factory LookupLocalFactory(string name)
        {
            lock (_factories.SyncRoot)
            {
                return (VallaraBaseObject.Factory)_factories[name.ToLower()];
            }
        }

        /// <summary>
        /// Same lookup as LookupLocalFactory, but a missing name raises a VallaraException that
        /// includes the requested name instead of returning null.
        /// </summary>
        public static VallaraBaseObject.Factory FindLocalFactory(string name)
        {
            VallaraBaseObject.Factory factory = LookupLocalFactory(name);
            if (factory == null)
                throw new VallaraException("Value factory not found: " + name);
            return factory;
        }

        /// <summary>
        /// Registers the factory under its own Name, lower-cased, taking the same lock as the
        /// lookups.
        /// </summary>
        public static void RegisterLocalDomain(VallaraBaseObject.Factory domain)
        {
            lock (_factories.SyncRoot)
            {
                _factories[domain.Name.ToLower()] = domain;
            }
        }

        /// <summary>
        /// Registers the factory under a caller-chosen name, independent of domain.Name, so one
        /// factory can be reached under several names.
        /// </summary>
        public static void RegisterLocalDomain(string name, VallaraBaseObject.Factory domain)
        {
            lock (_factories.SyncRoot)
            {
                _factories[name.ToLower()] = domain;
            }
        }

        #endregion Local factories

        #region Initialization

        /// <summary>
        /// Copies values from a bizlog-layer instance, which is asserted first, into this object.
        /// Properties are matched by name across the two factories, and properties the source
        /// factory lacks are left untouched. Values are stored with SetBuilderValue rather than
        /// through the normal SetPropertyValue path.
        /// </summary>
        public void InitFrom(VallaraBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            foreach (VallaraProperty prop in GetFactory().Properties)
            {
                VallaraProperty sourceProperty = bizlogInstance.GetFactory().GetPropertyByName(prop.Name);
                if (sourceProperty != null)
                {
                    object val = bizlogInstance.GetPropertyValue(sourceProperty);
                    prop.SetBuilderValue(this, val);
                }
            }
        }

        #endregion Initialization

        #region Stamps

        /// <summary>
        /// The default does nothing, so stamping only happens in subclasses that override it.
        /// </summary>
        public virtual void StampObject(VallaraTimestamp stamp)
        {
        }

        public virtual VallaraTimestamp CreationTimestamp
        {
            get { throw new VallaraException("NIY"); }
            set { throw new VallaraException("NIY"); }
        }

        public virtual VallaraTimestamp ModificationTimestamp
        {
            get { throw new VallaraException("NIY"); }
            set { throw new VallaraException("NIY"); }
        }

        public virtual short ReplicationState
        {
            get { throw new VallaraException("NIY"); }
            set { throw new VallaraException("NIY"); }
        }

        #endregion Stamps

        #region Context helpers

        /// <summary>
        /// Forwards to the context. The result is null when the context has no default main
        /// manager, or when no scope is registered for it.
        /// </summary>
        protected VallaraTransactionScope ScopeToUse
        {
            get { return Context.ScopeToUse; }
        }

        /// <summary>
        /// Delegates to the context, which asserts that relations were not already suspended.
        /// Nested suspends are therefore not allowed, and each call needs exactly one matching
        /// ResumeFixRelations.
        /// </summary>
        protected void SuspendFixRelations()
        {
            Context.SuspendFixRelations();
        }

        protected void ResumeFixRelations()
        {
            Context.ResumeFixRelations();
        }

        #endregion Context helpers

        #region Static data

        /// <summary>
        /// Sentinel that WriteBasicValue stores in place of null and ReadBasicValue maps back to
        /// null. It compares by reference only.
        /// </summary>
        protected static readonly object _NULL_OBJECT = new object();
        public static readonly short STATE_TRANSIENT = 1;
        public static readonly short STATE_REMOTE = 2;
        public static readonly short STATE_IMPORTED_NEW = 3;
        public static readonly short STATE_INSERTED = 4;
        public static readonly short STATE_EXTRACTED = 5;
        public static readonly short STATE_IMPORTED_MODIFIED = 6;
        public static readonly short STATE_PURGATORY = 7;
        public static readonly short STATE_HIDDEN = 8;
        /// <summary>
        /// Process-wide factory registry keyed by lower-cased name. Every access in this file locks
        /// its SyncRoot.
        /// </summary>
        private static VallaraHashtable _factories = new VallaraHashtable();
        public static readonly VallaraBaseObject.Factory AbstractFactory = new VallaraBaseObject.AnonymousFactory("KernelValue", typeof(VallaraBaseObject));

        #endregion Static data

        #region Abstract Context

        /// <summary>
        /// Base for the layer-specific contexts. It keeps the owning instance, the value slots
        /// indexed by property ValueOffset, the object this one was cloned from, and the
        /// fix-relations flag. The subclasses supply storage, key and persistence behavior.
        /// </summary>
        public abstract class AbstractContext
        {
            #region Properties
            // cache instance for top level object
            private VallaraBaseObject _instance;
            // values
            private object[] _values = null;
            // Cloned from
            private VallaraBaseObject _clonedFrom;
            /// <summary>
            /// A plain boolean, not a counter: it is set by SuspendFixRelations and cleared by
            /// ResumeFixRelations, each of which asserts the opposite state first.
            /// </summary>
            private bool _fixRelationsAreSuspended;
            #endregion Properties

            #region Constructor

            protected AbstractContext(VallaraBaseObject instance)
            {
                _instance = instance;
            }

            #endregion Constructor

            #region Internal Methods
            internal abstract VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty);
            internal abstract VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, String suchThat, String distinctOn, String sortedBy);
            // Only the bizlog and Azure layers page their collections; the others take the whole one.
            internal virtual VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, String suchThat, String distinctOn, String sortedBy, int maximumRows, int startRowIndex)
            {
                // Negative values mean no paging. Any non-negative row count or start index is
                // rejected here. Example: (-1, -1) falls through to the unpaged overload, while
                // (10, -1) throws.
                if (maximumRows >= 0 || startRowIndex >= 0)
                    throw new VallaraException("Paging is not supported on layer " + Instance.Layer);
                return CollectionPropertyValue(context, collectionProperty, suchThat, distinctOn, sortedBy);
            }

            internal virtual void InvalidateLoadOnDemandProperties()
            {
                // nothing to do by default
            }

            /// <summary>
            /// Decides whether the write goes to an edit clone or to this context. A new object is
            /// cloned only when it already belongs to a builder other than the scope's builder. An
            /// existing object is cloned whenever a scope is active. When cloned, the value lands
            /// in the clone's context returned by CloneForEdit, and this context's slots are not
            /// written here.
            /// </summary>
            internal virtual void SetPropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
            {
                VallaraTransactionScope scope = context.Scope;
                bool callCloneForEdit;
                if (IsNew)
                    callCloneForEdit = ObjectBuilder != null && scope != null && ObjectBuilder != scope.Builder;
                else
                    callCloneForEdit = scope != null;
                if (callCloneForEdit)
                {
                    VallaraBaseObject obj = (VallaraBaseObject)scope.Builder.MappingContext.CloneForEdit(context, Instance);
                    obj.Context.WritePropertyValue(context, property, newValue);
                }
                else
                {
                    WritePropertyValue(context, property, newValue);
                }
            }

            internal abstract object GetPropertyValue(PrinoraContext context, VallaraProperty property);
            /// <summary>
            /// Layer-specific store that SetPropertyValue reaches after the clone decision.
            /// </summary>
            protected abstract void WritePropertyValue(PrinoraContext context, VallaraProperty property, object newValue);

            internal abstract int CompareTo(Object otherObject);

            internal abstract VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errorContainer, bool acceptWarnings);

            public abstract VallaraMainManager DefaultMainManager { get; }
            // return primary key value that can be used with ShallowCopy deserialization methods
            internal abstract string SerializationResolverId { get; }
            internal abstract VallaraBaseObject EditLoad();
            internal abstract void EditSave();
            internal abstract VallaraRemoteKey RemoteKey { get; }
            internal abstract VallaraRemoteKey GetRemoteKey(VallaraIndex uniqueIndex, VallaraProperty[] properties);
            internal abstract string IdentityValue { get; }
            internal abstract string FormatPropertyValues(VallaraProperty[] properties);
            internal abstract VallaraObjectBuilder ObjectBuilder { get; }
            internal abstract bool IsDeleted { get; }
            internal abstract bool IsNew { get; }
            internal abstract IVallaraIdentityManager IdentityManager { get; }
            internal abstract IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified);
            internal abstract void CopyContext(AbstractContext sourceContext);
            internal abstract void CopyContextValues(AbstractContext sourceContext);
            #endregion Internal Methods

            #region Public Accessors

            /// <summary>
            /// Renders the factory name and, for factories with a table, the primary key values in
            /// parentheses, separated by commas. Example: a factory named Order with key values 5
            /// and 2 gives "Order(5,2)". A factory without a table gives just its name. A null key
            /// value appends nothing.
            /// </summary>
            public override string ToString()
            {
                VallaraBaseObject.Factory factory = this.Factory;
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.Append(factory.Name);
                if (factory.HasTable)
                {
                    VallaraIndex key = factory.PrimaryKey;
                    builder.Append('(');
                    Boolean appendComa = false;
                    foreach (VallaraProperty prop in key.Properties)
                    {
                        if (appendComa)
                            builder.Append(',');
                        builder.Append(GetPropertyValue(prop));
                        appendComa = true;
                    }

                    builder.Append(')');
                }

                return builder.ToString();
            }
            #endregion Public Accessors
            /// <summary>
            /// Loads the collection property through the context-aware getter and deletes it as a
            /// whole through VallaraCollection.Delete.
            /// </summary>
            internal virtual void BulkDeleteRelatedInstances(PrinoraContext context, VallaraProperty collectionProperty)
            {
                VallaraCollection collection = (VallaraCollection)(GetPropertyValue(context, collectionProperty));
                collection.Delete();
            }

            /// <summary>
            /// Handles collections of link entities. The element factory supplies the indirection
            /// property, with reverse choosing its direction, which points from each link item to
            /// the object at the far end. For each link item the far object is read before the item
            /// is deleted, and then both are deleted.
            /// </summary>
            internal virtual void BulkDeleteLinkEntities(PrinoraContext context, VallaraProperty collectionProperty, Boolean reverse)
            {
                // Do the real job
                VallaraCollection.Domain collectionDomain = (VallaraCollection.Domain)collectionProperty.Domain;
                IVallaraIndirectionFactory elementType = (IVallaraIndirectionFactory)(collectionDomain.ElementDomain);
                VallaraProperty indirectionProperty = elementType.GetIndirectionProperty(reverse);
                VallaraBaseObject.Factory indirectionType = (VallaraBaseObject.Factory)indirectionProperty.Domain;
                foreach (VallaraBaseObject item in Instance.CollectionPropertyValue(collectionProperty))
                {
                    // we need local instance of inderect object for cross context bulk delete to work
                    VallaraBaseObject indirectObject = (VallaraBaseObject)item.GetPropertyValue(indirectionProperty);
                    item.Delete();
                    indirectObject.Delete();
                }
            }

            #region Fix Relationship Support
            internal Boolean FixRelationsAreSuspended
            {
                get
                {
                    return (_fixRelationsAreSuspended);
                }
            }
            internal void SuspendFixRelations()
            {
                // Asserts the flag is clear, so a second suspend without a resume trips the
                // assertion.
                VallaraCore.Assert(!_fixRelationsAreSuspended);
                _fixRelationsAreSuspended = true;
            }
            internal void ResumeFixRelations()
            {
                VallaraCore.Assert(_fixRelationsAreSuspended);
                _fixRelationsAreSuspended = false;
            }
            #endregion Fix Relationship Support

            #region Internal Accessors

            // Cache instance for top level object
            protected VallaraBaseObject Instance
            {
                get
                {
                    return _instance;
                }
            }

            // Object this one has been cloned From (for EditSave())
            internal VallaraBaseObject ClonedFrom
            {
                get
                {
                    return _clonedFrom;
                }

                set
                {
                    _clonedFrom = value;
                }
            }

            // Values
            protected object[] Values
            {
                get
                {
                    return _values;
                }

                set
                {
                    _values = value;
                }
            }

            /// <summary>
            /// True when a transaction scope can be found for the default main manager.
            /// </summary>
            internal bool IsInTransaction
            {
                get
                {
                    return ScopeToUse != null;
                }
            }

            /// <summary>
            /// Finds the scope through the context's default main manager, and returns null when
            /// there is none.
            /// </summary>
            internal VallaraTransactionScope ScopeToUse
            {
                get
                {
                    VallaraMainManager mainManager = DefaultMainManager;
                    if (mainManager == null)
                        return null;
                    return VallaraTransactionScope.GetScope(mainManager);
                }
            }
            protected internal VallaraBaseObject.Factory Factory
            {
                get
                {
                    // Resolved through the instance on every access rather than cached in the
                    // context.
                    return Instance.GetFactory();
                }
            }
            #endregion Internal Accessors
            #region Internal workers

            // Virtual class get methods
            internal virtual object GetPropertyValue(VallaraProperty property)
            {
                // The default reads the stored slot with the null sentinel mapped to null.
                // Contexts that compute values override this.
                return ReadBasicValue(property);
            }

            internal object ReadRawValue(VallaraProperty property)
            {
                // Returns the slot exactly as stored, so the null sentinel and a reset (raw null)
                // slot stay distinguishable here.
                return _values[property.ValueOffset];
            }

            public void WriteRawValue(VallaraProperty property, object val)
            {
                // Passes a null PrinoraContext, so OnPrimaryKeyUpdated overrides must accept a
                // null context.
                WriteRawValue(null, property, val);
            }

            internal void WriteRawValue(PrinoraContext context, VallaraProperty property, object val)
            {
                // The offset must be below the length of the values array, or the store throws
                // IndexOutOfRangeException.
                int offset = property.ValueOffset;
                _values[offset] = val;
                // The hook runs after the store, so an override sees the new key value.
                if (property.BelongsToPrimaryKey)
                    OnPrimaryKeyUpdated(context);
            }

            internal void WriteBasicValue(VallaraProperty property, object val)
            {
                // Stores the sentinel for null, so ReadRawValue can tell an explicit null from a
                // reset slot.
                WriteRawValue(property, val != null ? val : VallaraBaseObject._NULL_OBJECT);
            }

            protected virtual void OnPrimaryKeyUpdated(PrinoraContext context)
            {
                // Nothing to do
            }

            /// <summary>
            /// Maps the sentinel back to null. A slot that was never written, or was reset to raw
            /// null, also reads as null.
            /// </summary>
            internal object ReadBasicValue(VallaraProperty property)
            {
                int offset = property.ValueOffset;
                Object val = _values[offset];
                if (val == _NULL_OBJECT)
                    val = null;
                return val;
            }


            /// <summary>
            /// Clears every computed property, meaning any property with a non-null ExpressionStr.
            /// It writes a raw null rather than the sentinel, so the slot reads as unset.
            /// </summary>
            internal void ResetComputedProperties()
            {
                VallaraBaseObject.Factory cf = Instance.GetFactory();
                foreach (VallaraProperty prop in cf.Properties)
                {
                    if (prop.ExpressionStr != null)
                        WriteRawValue(prop, null);
                }
            }


            /// <summary>
            /// Fills the slots from an XML element's attributes. Computed properties are skipped.
            /// For each other property the first non-empty value among the attributes named by
            /// Name, ColumnName and the lower-cased Name wins. Example: for property Amount with
            /// column AMT, an element with AMT="12" parses "12". A volatile property with no value
            /// keeps its current slot, and any other property with no value gets its domain
            /// default.
            /// </summary>
            internal void InitFromXML(XmlElement elt)
            {
                VallaraBaseObject.Factory cf = Factory;
                foreach (VallaraProperty prop in cf.Properties)
                {
                    // Do not persist Computed Properties
                    if (prop.ExpressionStr != null)
                        continue;
                    // XmlElement.GetAttribute returns an empty string for a missing attribute, so
                    // a missing attribute and an empty one are handled the same way.
                    String value = elt.GetAttribute(prop.Name);
                    if (string.IsNullOrEmpty(value))
                        value = elt.GetAttribute(prop.ColumnName);
                    if (string.IsNullOrEmpty(value))
                        value = elt.GetAttribute(prop.Name.ToLower());
                    if (prop.IsVolatile && String.IsNullOrEmpty(value))
                        continue;
                    object val;
                    if (string.IsNullOrEmpty(value))
                    {
                        val = prop.RawDomain.DefaultValue;
                    }
                    else
                    {
                        val = prop.RawDomain.ParseValue(value);
                    }

                    WriteBasicValue(prop, val);
                }
            }

            /// <summary>
            /// In order to select if we are a cached object or a DTO, we test specific conditions
            /// </summary>
            protected internal bool ConsiderInstanceAsADTO
            {
                // The instance counts as a DTO only when it has no object builder and is new. The
                // builder test runs first, so IsNew is not read when a builder exists.
                get
                {
                    if (ObjectBuilder != null)
                    {
                        return false;
                    }
                    if (!IsNew)
                    {
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// Walks from rootScope up through the parent scopes and collects each scope whose
            /// mapping context reports NeedsPatch for the tick and factory. The walk stops after
            /// the first isolated scope, which is itself still checked. Because a stack is
            /// returned, popping yields the outermost collected scope first. Example: chain C to B
            /// to A with C and A needing a patch and none isolated gives A then C; if B is
            /// isolated, A is never visited. A null rootScope gives an empty stack.
            /// </summary>
            internal static Stack<VallaraTransactionScope> GetScopesToUpdateFrom(long forTick, VallaraTransactionScope rootScope, VallaraBaseObject.Factory factory)
            {
                Stack<VallaraTransactionScope> mightNeedPatchScopes = new Stack<VallaraTransactionScope>();
                VallaraTransactionScope scope = rootScope;
                // if we were allocated in a scope, check if object must be patched
                if (scope != null)
                {
                    // look in current and parent scopes
                    for (; scope != null; scope = scope.ParentScope)
                    {
                        VallaraBaseMappingContext context = scope.Context.Builder.MappingContext;
                        if (context.NeedsPatch(forTick, factory))
                            mightNeedPatchScopes.Push(scope);
                        if (scope.IsIsolated)
                            break; // no need to look further
                    }
                }
                return mightNeedPatchScopes;
            }
            #endregion Internal workers
        }
        #endregion Abstract Context

        /// <summary>
        /// Context for the Azure layer. Writes register the instance in the scope builder's mapping
        /// context, and ProcessObjectBuilder hands modified objects to the Azure SQL driver. The
        /// object builder is created lazily for the Azure context's root main manager unless one is
        /// supplied through SetObjectBuilder.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Context {DebugString}")]
        public sealed class AzureContextClass : AbstractContext
        {
            private PrinoraAzureContext _azureContext = null;
            readonly VallaraSqlConnectionPool _pool = null;
            private VallaraObjectBuilder _builder = null;
            private object _primaryKeyValue = null;
            private StateEnum _transactionState = StateEnum.Created;

            public AzureContextClass(VallaraBaseObject bizlogInstance, PrinoraAzureContext azureMainContext)
                : base(bizlogInstance)
            {
                this._azureContext = azureMainContext;
                // Takes the shared connection pool instance rather than creating a pool of its
                // own.
                _pool = VallaraSqlConnectionPool.Instance;
                // Allocate values for concrete mode
                Values = new object[100];
            }

            public VallaraSqlConnectionPool Pool
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get { return _pool; }
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty)
            {
                // Reads the collection through the instance's context-aware getter.
                return (VallaraCollection)Instance.GetPropertyValue(context, collectionProperty);
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)
            {
                VallaraCollection col = (VallaraCollection)Instance.GetPropertyValue(context, collectionProperty);
                // Applies only the suchThat filter, returning the filtered collection produced by
                // SuchThat.
                col = col.SuchThat(suchThat);
                return col;
            }

            protected override void WritePropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
            {
                throw new VallaraException("NIY");
            }


            #region Implementation details

            internal override object GetPropertyValue(PrinoraContext context, VallaraProperty property)
            {
                try
                {
                    // The before-get event fires ahead of both computed and stored reads.
                    property.RaiseOnBeforeGetEvent(Instance);
                    // Computed properties are evaluated from their expression on every read and
                    // never come from a slot.
                    if (property.ExpressionStr != null)
                    {
                        return property.EvaluateExpression(Instance);
                    }
                    else
                    {
                        return ReadBasicValue(property);
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including one from an event handler, is rethrown wrapped with
                    // the property's full name.
                    throw new VallaraException(e, "error while reading " + property.FullName);
                }
            }
            internal override void CopyContextValues(AbstractContext sourceContext)
            {
                throw new VallaraException("NIY");
            }

            /// <summary>
            /// Skips the base clone-for-edit logic. It adds the instance to the scope builder's
            /// mapping context and then stores the value raw. Null is therefore kept as null rather
            /// than the sentinel, and key properties still trigger OnPrimaryKeyUpdated.
            /// context.Scope must not be null.
            /// </summary>
            internal override void SetPropertyValue(PrinoraContext context, VallaraProperty property, object newValue)
            {
                context.Scope.Builder.MappingContext.Add(Instance, null);
                WriteRawValue(context, property, newValue);
            }

            internal override int CompareTo(Object otherObject)
            {
                throw new VallaraException("NIY");
            }

            public Object[] ExtValues
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get { return Values; }
                [System.Diagnostics.DebuggerStepThrough()]
                set { Values = value; }
            }

            /// <summary>
            /// Persists every object listed as modified in the builder's mapping context through
            /// the Azure driver, passing this context along, and returns null.
            /// </summary>
            internal override VallaraTransactable ProcessObjectBuilder(VallaraObjectBuilder builder, VallaraErrorContainer errorContainer, bool acceptWarnings)
            {
                foreach (VallaraBaseObject obj in builder.MappingContext.ModifiedObjects)
                {
                    PrinoraSqlDriversManager.Instance.Azure.Persist(this, obj);
                }

                return null;
            }

            public override VallaraMainManager DefaultMainManager
            {
                // The Azure context's root object is cast to the main manager; this cast throws if
                // the root object is of another type.
                get { return (VallaraMainManager)_azureContext.RootObject; }
            }

            internal override string SerializationResolverId
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override VallaraBaseObject EditLoad()
            {
                throw new VallaraException("NIY"); ;
            }

            internal override void EditSave()
            {
                throw new VallaraException("NIY");
            }

            internal override VallaraRemoteKey RemoteKey
            {
                get { throw new VallaraException("NIY"); }
            }

            // return Remote key associated to given index
            internal override VallaraRemoteKey GetRemoteKey(VallaraIndex uniqueIndex, VallaraProperty[] properties)
            {
                throw new VallaraException("NIY");
            }

            internal override string IdentityValue
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override string FormatPropertyValues(VallaraProperty[] properties)
            {
                throw new VallaraException("NIY"); ;
            }

            internal override IVallaraIdentityManager IdentityManager
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override bool IsNew
            {
                get { throw new VallaraException("NIY"); }
            }

            internal override bool IsDeleted
            {
                get { return false; }
            }

            internal override VallaraObjectBuilder ObjectBuilder
            {
                // Created on first access for the Azure context's root main manager and reused
                // afterwards.
                get
                {
                    if (_builder == null)
                        _builder = new VallaraObjectBuilder((VallaraMainManager)_azureContext.RootObject);
                    return _builder;
                }
            }

            /// <summary>
            /// Replaces the cached builder. Passing null makes the next ObjectBuilder access create
            /// a fresh one.
            /// </summary>
            internal void SetObjectBuilder(VallaraObjectBuilder builder)
            {
                _builder = builder;
            }

            internal override void CopyContext(AbstractContext sourceContext)
            {
                throw new VallaraException("NIY");
            }

            // Creation of the mapping context
            internal override IVallaraMappingContext CreateMappingContext(VallaraObjectBuilder builder, bool trackModified)
            {
                // Builds a cache mapping context without a cache, passing null as the first
                // argument.
                return new VallaraCacheMappingContext(null, builder, trackModified);
            }
            #endregion

            #region Public API

            public PrinoraAzureContext AzureContext
            {
                get
                {
                    return _azureContext;
                }

                set
                {
                    _azureContext = value;
                }
            }

            public VallaraCollection GetCollection(VallaraIndex index)
            {
                // Delegates to the Azure driver, which receives this context together with the
                // index.
                return PrinoraSqlDriversManager.Instance.Azure.GetCollection(this, index);
            }

            internal object GetPrimaryKey(PrinoraContext context)
            {
                // The key is computed on the first call and reused afterwards. A null result is
                // recomputed on the next call.
                if (_primaryKeyValue == null)
                    _primaryKeyValue = Factory.PrimaryKey.GetObjectKey(context, Instance);
                return _primaryKeyValue;
            }

            internal object[] GetPrimaryKeyValues(PrinoraContext context)
            {
                // Manager factories contribute no key values, so an empty array is returned
                // instead of consulting the primary key.
                if (Factory.IsManager)
                    return VallaraArray.Empty;
                else
                    return Factory.PrimaryKey.BizlogGetObjectKeyValues(context.Scope, Instance);
            }

            public object PrimaryKey
            {
                get
                {
                    // Opens a context from the instance's main manager only for the duration of
                    // the lookup and disposes it afterwards.
                    using (PrinoraContext context = PrinoraContext.FromMainManager(Instance.MainManager))
                    {
                        return GetPrimaryKey(context);
                    }
                }
            }

            public StateEnum TransactionState
            {
                get { return _transactionState; }
                set { _transactionState = value; }
            }

            internal override VallaraCollection CollectionPropertyValue(PrinoraContext context, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy, int maximumRows, int startRowIndex)
            {
                throw new VallaraException("NIY");
            }

            #endregion
        }

        [System.Diagnostics.DebuggerDisplay("Context {DebugString}")]
        public sealed partial class BizlogContextClass : AbstractContext
        {
            const Int32 MaxLoadAttempts = 10;
            #region Properties
            long _transactionTick;
            long _cacheSessionId;

            VallaraCache _cache = null;
            VallaraClassMap _classMap = null;
            VallaraObjectBuilder _builder = null;
            VallaraBaseObject _beforeUpdates = null;
            bool _isBeforeUpdates = false;
            bool _isDirty = false;
            VallaraLockManager.Lock _lock = null;
            internal VallaraBaseObject ReplacedDeletedInstance = null;
            private bool _deletedByCascade;
            private StateEnum _transactionState = StateEnum.Created;
            internal Dictionary<VallaraIndex, object[]> CachedIndexValues = new Dictionary<VallaraIndex, object[]>();

            private object _primaryKeyValue = null;
            private object _localKey;
            #endregion

            #region Constructor
            /// <summary>
            /// The class map is fetched only for factories that have a table, and the cache session
            /// id is recorded. The values array is sized to the factory's property count, so every
            /// ValueOffset must fall below it. Table-less factories start in the Cached state
            /// instead of Created.
            /// </summary>
            internal BizlogContextClass(VallaraBaseObject bizlogInstance, VallaraCache cache)
                : base(bizlogInstance)
            {
                this._cache = cache;
                VallaraBaseObject.Factory factory = this.Factory;
                VallaraCore.Assert(factory != null);
                if (_cache != null)
                {
                    if (factory.HasTable)
                        _classMap = _cache.GetClassMap(factory);
                    else
                        _classMap = null;
                    _cacheSessionId = _cache.SessionId;
                }
                Values = new Object[factory.Properties.Length];
                if (!factory.HasTable)
                    _transactionState = StateEnum.Cached;

                // The first root-factory instance created for a cache that has no root object
                // becomes that cache's root. The instance must be a PrinoraBaseMainManager or the
                // cast throws.
                if (factory.IsRoot && (cache != null && !cache.HasRootObject))
                {
                    cache.RootObject = (PrinoraBaseMainManager)bizlogInstance;
                }

                // The creation and modification stamps receive the same value, so a freshly built
                // object has equal stamps.
                if (factory.SupportsSystemTimestamps)
                {
                    VallaraTimestamp stampValue = GetNowForSystemStamps();

                    WriteBasicValue(factory.CreationStampProperty, stampValue);
                    WriteBasicValue(factory.ModificationStampProperty, stampValue);
                }
            }

            #endregion

            #region Public API

            /// <summary>
            /// Builds a remote snapshot. Values are filled only when TransactionTick is later than
            /// tick; otherwise they stay null and only the key and time are sent. Example: with
            /// tick 40 and TransactionTick 42 the values are filled, but with tick 42 they are not.
            /// A null propertyBits selects every property; otherwise the bit at each property's
            /// ValueOffset decides.
            /// </summary>
            public VallaraRemoteData GetRemoteData(VallaraBitSet propertyBits, long tick)
            {
                long contextTime = TransactionTick;
                VallaraBaseObject.Factory factory = Factory;
                Object[] values = null;
                // Proceed only if have been modified since this tick
                if (contextTime > tick)
                {
                    values = new Object[factory.Properties.Length];
                    foreach (VallaraProperty prop in factory.Properties)
                    {
                        // Properties whose domain is a VallaraVariant.Domain are left out, as are
                        // volatile ones.
                        if ((prop.Domain as VallaraVariant.Domain) != null)
                        {
                            // Do not treat domains (ex, VallaraVariant on VallaraClass)
                        }
                        else
                        {
                            if (prop.IsVolatile)
                            {
                                continue;
                            }
                            else if (prop != null && (propertyBits == null || propertyBits[prop.ValueOffset]))
                            {
                                Object val;
                                // Raw-value variant domains are read through the instance getter,
                                // all others through GetInstanceValue. Each value is then
                                // converted with the domain's ToRemote.
                                if (prop.Domain is VallaraVariant.RawValueDomain)
                                    val = Instance.GetPropertyValue(prop);
                                else
                                    val = prop.GetInstanceValue(Instance);
                                val = prop.Domain.ToRemote(val);
                                values[prop.ValueOffset] = val;
                            }
                        }
                    }
                }
                // The hash comes from the primary key object of the instance.
                int hashKey = factory.PrimaryKey.GetObjectKey(Instance).GetHashCode();
                VallaraRemoteKey remoteKey = RemoteKey;
                // New objects send a transient form of their remote key.
                if (IsNew)
                {
                    remoteKey = remoteKey.MakeTransient();
                }

                return new VallaraRemoteData(factory.Name, remoteKey, values, contextTime, hashKey);
            }

            /// <summary>
            /// Get data that can be sent to some *foreign* entity who can't cope with the 
            /// object key's database and schema names.
            /// </summary>
            public VallaraRemoteData GetRemoteDatas(VallaraBitSet propertyBits, long tick)
            {
                // Same snapshot rules as GetRemoteData, but the remote key is sent unchanged even
                // for new objects, and the hash is always 0.
                long contextTime = TransactionTick;
                VallaraBaseObject.Factory factory = Factory;
                Object[] values = null;
                // Proceed only if have been modified since this tick
                if (contextTime > tick)
                {
                    values = new Object[factory.Properties.Length];
                    foreach (VallaraProperty prop in factory.Properties)
                    {
                        if ((prop.Domain as VallaraVariant.Domain) != null)
                        {
                            // Do not treat domains (ex, VallaraVariant on VallaraClass)
                        }
                        else
                        {
                            if (prop.IsVolatile)
                            {
                                continue;
                            }
                            else if (prop != null && (propertyBits == null || propertyBits[prop.ValueOffset]))
                            {
                                Object val;
                                if (prop.Domain is VallaraVariant.RawValueDomain)
                                    val = Instance.GetPropertyValue(prop);
                                else
                                    val = prop.GetInstanceValue(Instance);
                                val = prop.Domain.ToRemote(val);
                                values[prop.ValueOffset] = val;
                            }
                        }
                    }
                }
                return new VallaraRemoteData(factory.Name, RemoteKey, values, contextTime, 0);
            }

            /// <summary>
            /// Decides whether a value received from a remote peer may be written to a property.
            /// Read-only properties pass only when they belong to the primary key. Collections,
            /// interfaces and variant domains are rejected. Object references pass only when their
            /// factory StandsForValue. Anything else passes. Example: a read-only Id in the key
            /// passes, while a read-only Name does not.
            /// </summary>
            private static bool _isRemoteAssignable(VallaraProperty property)
            {
                if (property == null)
                    return false;
                else if (property.IsReadOnly && !property.BelongsToPrimaryKey)
                    return false;
                else if (property.Domain is VallaraCollection.Domain)
                    return false;
                else if (property.Domain is VallaraBaseObject.Factory)
                {
                    if (((VallaraBaseObject.Factory)property.Domain).StandsForValue)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (property.Domain is VallaraInterface)
                    return false;
                else if (property.Domain is VallaraVariant.Domain)
                    return false;
                else
                    return true;
            }

            /// <summary>
            /// Applies received values to the instance. The values array must have exactly one
            /// entry per property, and entry i pairs with props[i], while the bit test uses that
            /// property's ValueOffset. Computed properties are skipped. Each assignable property
            /// with its bit set is converted with FromRemote for the agent and written through
            /// SetInstanceValue.
            /// </summary>
            public void SetRemoteData(Valdera.Kernel.Remoting.PrinoraRemoteAgent agent, VallaraRemoteBuilderData data)
            {
                VallaraBaseObject.Factory factory = Factory;
                VallaraProperty[] props = factory.Properties;
                Object[] values = data.Values;
                VallaraBitSet bitSet = data.PropertyBits;
                if (props.Length != values.Length)
                    throw new VallaraException("length mismatch between properties and values");
                for (int i = 0; i < values.Length; i++)
                {
                    VallaraProperty prop = props[i];

                    //If is a Read Only Expression we don't assign and roll to the next prop.

                    if (!String.IsNullOrEmpty(prop.ExpressionStr))
                    {
                    }
                    else if (_isRemoteAssignable(prop) && bitSet[prop.ValueOffset])
                    {
                        object val = prop.Domain.FromRemote(agent, values[i]);
                        prop.SetInstanceValue(Instance, val);

                        // With GUID primary keys the key value is also copied into
                        // InstanceIdValue. The value must be a Guid, or the cast throws.
                        if (prop.BelongsToPrimaryKey && factory.UseGuidAsPK) // set VallaraBO.ID directly
                            Instance.InstanceIdValue = (Guid)val;
                    }
                }
            }
            #endregion
        }

    }
}
