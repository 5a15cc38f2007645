using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Valdera.Kernel;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;

using Valdera.Proxy.Main;


namespace Valdera.Kernel.Meta
{
    #region Valdera.Kernel.Meta.VallaraBaseObject class

    /// <summary>
    /// Root class for all Valdera.Kernel.classes.
    ///
    /// **Workspaces**
    ///
    /// In a Valdera application, a VallaraBaseObject can be :
    /// 1. A "Bizlog instance". Such an instance belongs to the current cache
    ///    session and is read or updated through functions such as {@link
    ///    #IntValue} or {@link #SetValue}.
    /// 2. An "Edit clone". Such an instance always refers to an object in
    ///    the main workspace and belongs to a secondary cache session. It
    ///    has to be obtained with function {@link #Clone} after having
    ///    locked a secondary cache with the {@link
    ///    VallaraCache.Workspace#ForEdit} function.
    /// 3. A "DTO" instance. The load / update of properties on a DTO is
    ///    specific. Please, look at the explanations about Dto in the
    ///    documentation of {@link VallaraClassInstance} interface.
    /// 4. A "value instance". Such an instance is not cached, and is
    ///    never persisted except if it is inserted in the main database.
    ///
    /// **Changes workspaces with transactions**
    ///
    /// When modifications are made in a secondary cache sessions, there are two cases :
    ///
    /// 1. The main workspace instance of such a modification is currently locked
    ///    by a transaction : the secondary cache is said to track a *Work* ;
    /// 2. The main workspace instance of such a modification isn't currently locked
    ///    by a transaction : the secondary cache is said to track a *Job*.
    ///
    /// </summary>
    [Serializable()]
    public abstract partial class VallaraBaseObject :
        VallaraKernelObject
        , VallaraTransactable
        , VallaraPropertyContainer
        , VallaraBindable
        , VallaraClassInstance
        , Valdera.Kernel.Core.VallaraScriptable
        , System.Runtime.Serialization.ISerializable
        , System.IComparable
    {
        private VallaraBaseObject.AbstractContext _context;
        private LayerEnum _layer;

        public static readonly VallaraDomain DefaultDomain;
        
        private bool _isReadOnly;
        private object[] _extensions;
        private object _bindingKey;
        private Guid? _instanceId;

        /// <summary>
        /// Should only be used by a factory
        /// </summary>
        protected VallaraBaseObject(Factory factory)
            : this(factory, (VallaraMainManager)null)
        {
        }

        private bool _relationsAreAllowed = true;

        /// <summary>
        /// This is the default constructor, called only by overrided implementation
        /// of the NewInstance method of the factory. Never call directly.
        /// </summary>
        protected VallaraBaseObject(
            Factory factory,
            VallaraMainManager mainMng
            )
            : base(factory)
        {
            // The layer is picked from the main manager. With no manager, value factories give a
            // memory instance and all others give a bizlog instance with no cache yet.
            if (mainMng != null)
            {
                PrinoraBaseMainManager bmm = (PrinoraBaseMainManager) mainMng;
                
                if (bmm.Layer == LayerEnum.Bizlog)
                {
                    _layer = LayerEnum.Bizlog;
                    _context = new BizlogContextClass(this, bmm.Cache);
                    Valdera.Kernel.Diagnostics.VallaraCachePerfMonitor.IncrementCreatedCacheObjects();
                }
                else if (bmm.Layer == LayerEnum.Proxy)
                {
                    _layer = LayerEnum.Proxy;

                    PrinoraBaseMainManager bmm2;
                    // A proxy must relay through the manager of the root factory type. If the
                    // supplied manager is not of that type, the matching one is requested from the
                    // service container, and the supplied manager is used when none is returned.
                    if (World.RootFactory.Type.IsAssignableFrom(bmm.GetType()))
                    {
                        bmm2 = bmm;
                    }
                    else
                    {
                        bmm2 = (PrinoraBaseMainManager)
                           PrinoraServiceContainer.Instance.
                           GetService<
                           Valdera.Kernel.Services.IPrinoraMainManagerProviderService>().
                           GetMainManager(World.RootFactory.Type, bmm);
                    }
                    
                    if (bmm2 == null) bmm2 = bmm;  // bad design, but for some time
                    
                    _context = new ProxyContextClass(this,
                                                     bmm2.ProxyContext.Relay,
                                                     null,
                                                     null);
                }
                else if (bmm.Layer == LayerEnum.Azure)
                {
                    // The Azure branch delegates to Init, which sets both the layer and the
                    // context; this branch leaves the layer unset until that call.
                    AzureContextClass asc = (AzureContextClass) bmm.Context;
                    this.Init(asc.AzureContext);
                }

            }
            else
            {
                if (GetFactory().StandsForValue)
                {
                    _layer = LayerEnum.Memory;
                    _context = new MemoryContextClass(this);
                }
                else
                {
                    _layer = LayerEnum.Bizlog;
                    _context = new BizlogContextClass(this, null);
                    Valdera.Kernel.Diagnostics.VallaraCachePerfMonitor.IncrementCreatedCacheObjects();
                }

            }
            // The extensions array is sized from the factory, so indices passed to GetExtension
            // and SetExtension range from 0 to _extensionCount - 1.
            if (factory._extensionCount == 0)
                _extensions = null;
            else
                _extensions = new object[factory._extensionCount];

        }

        protected VallaraBaseObject(Factory factory, VallaraCache cache)
            : base(factory)
        {
            _layer = LayerEnum.Bizlog;
            _context   = new BizlogContextClass(this, cache);
            Valdera.Kernel.Diagnostics.VallaraCachePerfMonitor.IncrementCreatedCacheObjects();
            // When the factory declares no extensions the array stays null, so GetExtension and
            // SetExtension must not be called on such an instance; otherwise one slot is reserved
            // per declared extension.
            if (factory._extensionCount == 0)
                _extensions = null;
            else
                _extensions = new object[factory._extensionCount];

        }


        /// <summary>
        /// Switches this instance to the Azure layer and gives it a fresh GUID primary key. Only
        /// the first property of the primary key receives the GUID, so this assumes a single-column
        /// key.
        /// </summary>
        public void Init(PrinoraAzureContext azureCtx)
        {
            _layer = LayerEnum.Azure;
            _context = new AzureContextClass(this, azureCtx);

            // write back the primary key, in principle that's sufficient
            try
            {
                if (GetFactory().PrimaryKey != null)
                {
                    VallaraProperty p = GetFactory().PrimaryKey.Properties[0];
                    ((AzureContextClass)_context).WriteBasicValue(p, PrinoraGuidFactory.NewGuid());
                }
            }
            catch (Exception)
            {
                // too bad
            }
        }


        internal virtual void Init(
            VallaraCache cache
            )
        {
            _layer = LayerEnum.Bizlog;
            _context = new BizlogContextClass(this, cache);
            Valdera.Kernel.Diagnostics.VallaraCachePerfMonitor.IncrementCreatedCacheObjects();


        }


        /// <summary>
        /// Creates a bizlog instance whose primary key is the supplied GUID. It is only valid for
        /// factories that use GUIDs as primary key, and the GUID must not already resolve to an
        /// instance through the main manager, otherwise an exception is thrown before anything is
        /// registered.
        /// </summary>
        public void Init(
            VallaraCache cache,
            Guid instanceId
            )
        {
            if (!GetFactory().UseGuidAsPK)
                throw new VallaraException("Invalid call : use this method only when using InstanceIds as PK");

            if (GetFactory().PrimaryKey.EvalObject(
                (VallaraBaseObject)cache.MainManager, instanceId) != null)
                 throw new VallaraException("This instanceId is already in use !!!");

            InitBizlogInstance(cache, null, null, instanceId);
        }


        public virtual void Init(VallaraCache cache, VallaraObjectBuilder builder)
        {
            InitBizlogInstance(cache, builder, null, null);
        }


        /// <summary>
        ///Initializes a self instance.
        ///
        ///If the current scope has no associated builder and if 'builder' is also
        ///null, a new builder is created.
        ///
        ///The supplied cache becomes  the instance's cache. This cache may belong to a
        ///secondary cache, in this case spacial rule may apply. Very important: the
        ///cache must not be null otherwise the validation of the instance fails and a
        ///system error occurs.
        /// </summary>
        public void InitBizlogInstance(VallaraCache cache,
                                       VallaraObjectBuilder builder,
                                       Factory.NewBizlogInstanceBeforeAddDelegate beforeAddDelegate,
                                       Guid? instanceId
                                       )
        {
            // The order of steps matters: the key is written first, then the instance is
            // registered in the builder, the optional delegate runs, the instance is added, and
            // only then are default values filled, because FillDefaultValues relies on the
            // registration being done.
            BizlogContextClass ctx = BizlogContext;

            // TRICKY: set instanceId property value before register transaction
            // writeBasicValue for no memory cache save
            if (GetFactory().UseGuidAsPK && instanceId != null)
            {
                VallaraProperty p = GetFactory().PrimaryKey.Properties[0];
                ctx.WriteBasicValue(p, instanceId.Value);
            }

            VallaraTransactionScope txnScope = VallaraTransactionScope.GetScope(this.MainManager);
            // Without an explicit builder the builder of the current scope is used; there must be
            // a scope and it must not be locked.
            if (builder == null)
            {
                if (txnScope == null)
                    throw VallaraCore.InternalError("Invalid attempt to create an instance outside a scope.");
                if (txnScope.IsLocked)
                    throw new VallaraException("The transaction scope is locked.");
                builder = txnScope.Builder;
            }

            ctx.RegisterNewInstanceIntoBuilder(builder);

            if (beforeAddDelegate != null)
                beforeAddDelegate(this);

            builder.Add(this);

            // Default values are only filled outside real transactions and outside remote scopes;
            // in those two cases the instance keeps whatever values it was given.
            bool fillBaseObject = true; // WARNING : fill default value has 
            // to be call after the instance registration has been done in the scope
            if (builder.IsRealTransaction)
                fillBaseObject = false;

            if (txnScope != null && txnScope.IsForRemoteOperations)
            {
                fillBaseObject = false; // WARNING : fill default value has a problem
                // with remote transaction !!!
            }

            if (fillBaseObject)
                FillDefaultValues();
        }

        /// <summary>
        /// A proxy of a non-manager factory needs either a builder or a remote key; with neither it
        /// cannot be located later, so creation is refused.
        /// </summary>
        internal void Init(PrinoraRelay relay, 
                           VallaraRemoteKey remoteKey,
                           VallaraObjectBuilder builder)
        {
            if (!GetFactory().IsManager &&
                builder == null && remoteKey == null)
                throw new VallaraException(
                    "Invalid attempt to create a proxy outside of builder: " + 
                    GetFactory().Name);
            _layer = LayerEnum.Proxy;
            _context = new ProxyContextClass(this, relay, remoteKey, builder);
        }

        protected virtual void ReleaseMemoryHook()
        {
            AssertBizlogLayer();
        }

        public virtual void ReleaseMemory()
        {
            ReleaseMemoryHook();
        }

        /// <summary>
        /// Returns true if the bizlog instance belongs to the current cache session.
        /// </summary>
        protected internal bool BelongsToCurrentCacheSession
        {
            get
            {
                AssertBizlogLayer();
                return BizlogContext.BelongsToCurrentCacheSession;
            }
        }

        /// <summary>
        /// Returns true if the bizlog instance has already been loaded into
        /// a cache session.
        /// </summary>
        public bool IsCached
        {
            get
            {
                AssertBizlogLayer();
                return BizlogContext.IsCached;
            }
        }

        /// <summary>
        /// Gets the cache where the bizlog instance stands for. Null if the
        /// bizlog instance is not yet cached.
        /// </summary>
        public virtual VallaraCache Cache
        {
            get
            {
                AssertBizlogLayer();
                return BizlogContext.Cache;
            }
        }

        /// <summary>
        /// Valdera.Kernel.kernel service. 
        ///
        /// Should only be used by generated code providing properties with visibility
        /// 'package'. No need to use it in other circumstances.
        /// </summary>
        protected internal void AssertBizlogLayer()
        {
            if (this._layer != LayerEnum.Bizlog)
                throw new VallaraException(
                    VallaraMetaStrings.InvalidBaseObjectLayer(this._layer)
                    );
        }

        /// <summary>
        /// Valdera.Kernel.kernel service. 
        ///
        /// Useful only for the implementation of the Valdera.Kernel.kernel.
        /// </summary>
        public BizlogContextClass BizlogContext
        {
            get
            {
                return (BizlogContextClass)this.Context;
            }
        }

        public virtual VallaraTimestamp HistoryMaxTime
        {
            get
            {
                AssertBizlogLayer();
                return BizlogContext.HistoryMaxTime;
            }
            set
            {
                AssertBizlogLayer();
                BizlogContext.HistoryMaxTime = value;
            }
        }

        public virtual VallaraTimestamp HistoryMinTime
        {
            get
            {
                AssertBizlogLayer();
                return BizlogContext.HistoryMinTime;
            }
            set
            {
                AssertBizlogLayer();
                BizlogContext.HistoryMinTime = value;
            }
        }

        /// <summary>
        /// Builds the INSERT text through a short-lived context bound to this instance's main
        /// manager; the context is disposed before returning.
        /// </summary>
        public string
        SqlGetInsertString(PrinoraSqlDialect dialect)
        {
            using (PrinoraContext ctx = PrinoraContext.FromMainManager(MainManager))
            {
                return GetFactory().SqlGetInsertString(ctx, dialect, this);
            }
        }

        internal int
        PutSqlValues(
                     PrinoraSqlDialect dialect,
                     IDbCommand preparedCommand, 
                     int index,
                     bool doPrimary, bool doNonPrimary)
        {
            using (PrinoraContext ctx = PrinoraContext.FromMainManager(MainManager))
            {
                return PutSqlValues(ctx, dialect, preparedCommand, index, doPrimary,
                                    doNonPrimary, null);
            }
        }

        internal int
        PutSqlValues(
                     PrinoraSqlDialect dialect,
                     IDbCommand preparedCommand, 
                     int index,
                     bool doPrimary, bool doNonPrimary,
                     BitArray props)
        {
            using (PrinoraContext ctx = PrinoraContext.FromMainManager(MainManager))
            {
                return PutSqlValues(ctx, dialect, preparedCommand, index, doPrimary,
                                    doNonPrimary, props);
            }
        }

        internal int
        PutSqlValues(
                     PrinoraContext context,
                     PrinoraSqlDialect dialect,
                     IDbCommand preparedCommand, 
                     int index,
                     bool doPrimary, bool doNonPrimary)
        {
            return PutSqlValues(context, dialect, preparedCommand, index, doPrimary,
                                doNonPrimary, null);
        }

        /// <summary>
        /// Binds property values to the prepared command starting at parameter position 'index' and
        /// returns the next free position. Properties are visited in factory order, so that order
        /// must match the parameter order of the command. For example, starting at 3 with four
        /// properties kept, parameters 3 to 6 are set and 7 is returned.
        /// </summary>
        internal int
        PutSqlValues(
                     PrinoraContext context,
                     PrinoraSqlDialect dialect,
                     IDbCommand preparedCommand, 
                     int index,
                     bool doPrimary, bool doNonPrimary,
                     BitArray props)
        {
            int retIdx = index;
            // A null mask means every property is a candidate; a supplied mask is indexed by
            // ValueOffset, so it must be at least as long as the highest offset used.
            if (props == null)
                props = new BitArray(GetFactory().Properties.Length, true);

            foreach (VallaraProperty p in GetFactory().Properties)
            {
                if (!props[p.ValueOffset])
                    continue;
                // A property is skipped when SkipColumn rules it out, when it is part of the
                // primary key and doPrimary is false, or when it is not and doNonPrimary is false.
                // With both flags false nothing is bound and 'index' is returned unchanged.
                if (SkipColumn(BizlogContext.Cache, p, dialect))
                    continue;

                if (!doPrimary && p.BelongsToPrimaryKey)
                    continue;

                if (!doNonPrimary && !p.BelongsToPrimaryKey)
                    continue;

                object val = this.GetPropertyValue(context, p);
                p.PutSqlValue(dialect, val, preparedCommand, retIdx);
                retIdx += 1;
            }
            return retIdx;
        }

        /// <summary>
        /// Evaluates the expression against this instance in the scope the context chooses. Inside
        /// a scope the result goes through UnCloneValue before being handed back to the caller.
        /// </summary>
        object _getExpressionValue(string expressionStr)
        {
            using (PrinoraContext ctx = PrinoraContext.FromScope(this.Context.ScopeToUse))
            {
                VallaraExpression exp =
                    GetFactory().ParseExpression(expressionStr);
                object val = exp.GetValue(ctx, this);
                if (ctx.Scope != null)
                    val = VallaraTransactionScope.UnCloneValue(val);
                return val;
            }
        }

        public object GetValue(string expressionStr)
        {
            return _getExpressionValue(expressionStr);
        }

        public int IntValue(string expressionStr)
        {
            return UnboxIntPropertyValue(_getExpressionValue(expressionStr));
        }

        public string StringValue(string expressionStr)
        {
            // Concatenating with "" turns a null expression value into an empty string instead of
            // null.
            return "" + _getExpressionValue(expressionStr);
        }

        public short ShortValue(string expressionStr)
        {
            // The int is cast without a range check; in the default unchecked context a value such
            // as 300 read as a byte becomes 44.
            return (short)this.IntValue(expressionStr);
        }

        public byte ByteValue(string expressionStr)
        {
            return (byte)this.IntValue(expressionStr);
        }

        public float FloatValue(string expressionStr)
        {
            return UnboxFloatPropertyValue(_getExpressionValue(expressionStr));
        }

        public virtual double DoubleValue(string expressionStr)
        {
            return UnboxDoublePropertyValue(_getExpressionValue(expressionStr));
        }

        public bool BooleanValue(string expressionStr)
        {
            return UnboxBooleanPropertyValue(_getExpressionValue(expressionStr));
        }

        /// <summary>
        /// These casts throw InvalidCastException when the expression yields another type; a null
        /// value passes through as null.
        /// </summary>
        public VallaraDate DateValue(string expressionStr)
        {
            return (VallaraDate)_getExpressionValue(expressionStr);
        }

        public VallaraTime TimeValue(string expressionStr)
        {
            return (VallaraTime)_getExpressionValue(expressionStr);
        }
        public VallaraTimestamp TimestampValue(string expressionStr)
        {
            return (VallaraTimestamp)_getExpressionValue(expressionStr);
        }

        public VallaraCollection CollectionValue(string expressionStr)
        {
            return (VallaraCollection)_getExpressionValue(expressionStr);
        }

        protected internal virtual void BeforeCacheInitialized()
        {
        }
        protected internal virtual void CacheInitialized()
        {
        }

        protected internal virtual void CacheActivated()
        {
        }


        /// <summary>
        /// Hook called before "loading" a bizlog instance from a source instance.
        /// By default it only checks that both instances belong to the same layer.
        /// </summary>
        protected internal virtual void
        CopyVolatileFieldsFrom(VallaraBaseObject sourceInstance)
        {
            // The copy is only meaningful between instances of the same layer; subclasses that
            // copy extra fields should keep this check by calling the base method.
            VallaraCore.Assert(this.Layer == sourceInstance.Layer);
            return;
        }

        /// <summary>
        /// Hook method for the initialization of fields of a new instance.
        /// This function is called after the registration of the instance in the
        /// current scope.
        /// WARNING if the function FillDefaultValues of a base class is overrided
        /// the programmer must not forget to call the base method !
        /// </summary>
        public virtual void FillDefaultValues()
        {
            AssertBizlogLayer(); 
            BizlogContextClass ctx = this.BizlogContext;
            // Historized instances start valid from the cache's history validity time with no
            // upper bound. Nothing is set when the instance has no cache yet.
            if (ctx.SupportsHistorization && ctx.Cache != null)
            {
                this.HistoryMinTime = ctx.Cache.HistoryValidityTime;
                this.HistoryMaxTime = VallaraTimestamp.MaxValue;
            }
        }

        /// <summary>
        /// Called by Compute vital sub object photo
        /// whena sub object is created
        /// </summary>
        protected virtual void FillSubObjectDefaultValues(VallaraBaseObject subBizlogInstance)
        {
            AssertBizlogLayer(); 
            
            // nothing to do by default
        }

        /// <summary>
        /// Additional tasks to be executed after the instance has been added
        /// in the workspace. Useful for building background tasks with
        /// {@link VallaraBatch}.
        /// </summary>
        public virtual void AfterAdd()
        {
        }

        /// <summary>
        /// Additional tasks to be executed after the instance has been committed
        /// and persisted, while workspace is still active and before the send of events.
        /// Useful for building new object instances or triggering long operation using the given scope.
        /// </summary>
        protected virtual void AfterCreate(VallaraTransactionScope scope)
        {
        }

        /// <summary>
        /// Hook method called during the process of instance deletion.
        /// Long lasting operations to check whether the instance can be deleted,
        /// and recursive checks on vital sub object must be implemented together
        /// with this function.
        /// This check does not apply in case of invalid instance.
        /// </summary>
        protected internal virtual void ValidateDelete(VallaraErrorContainer errorContainer)
        {
            AssertBizlogLayer(); 
        }

        /// <summary>
        /// Hook method called when an instance is loaded is loaded
        /// from the database, just before returning it to the application program
        /// This hook was introduced to allow a faster loading. With this hook it becomes
        /// unecessary to load an object and then run an update to set up a value
        /// specific to the application
        /// Just put the 'not-quite-fine' code that would be in a post-load routine here
        /// </summary>
        protected internal virtual void OnSqlLoad()
        {
        }

        /// <summary>
        /// Hook method for long lasting operations to be done on preparing an instance
        /// to commit. Functions .Add or .Fill should be called in this place. If
        /// something wrong is detected, an error can be registered into the errors
        /// container. This function should raise an exception for unexpected errors.
        ///
        /// Warn: The implementation of prepareForCommit (or some method called in that
        /// function) has to call the implementation of prepareForCommit of the base class
        /// </summary>
        protected internal virtual void PrepareForCommit(VallaraErrorContainer errorContainer)
        {
            // PrepareForCommit is only meaningful for an instance registered in a builder.
            VallaraCore.Assert(this.ObjectBuilder != null);

            AssertBizlogLayer(); 
        }

        /// <summary>
        /// Hook method to notify to the instance itself that it has been successfully
        /// "Created", "Updated", "Deleted" or "Forgotten" i. e. transaction state
        /// has no more the value "Created", "Updated", "Deleted" or "Forgotten"
        /// Typical usage of this function is to trigger or update some specific fields
        /// or internal structures or perform cache custom operations
        /// The current transaction has been terminated (commit OR rollback OR Out of scope)
        /// VERY IMPORTANT !!! AfterCommit is also called when an exception is thrown
        /// during a Transaction (in .Net, it is difficult to distinguish a normal
        /// exit from the "using" block. The workspace is restored as if no commit had
        /// been done)
        /// </summary>
        protected internal virtual void AfterCommit(StateEnum transactionState)
        {
        }

        /// <summary>
        /// Hook method to check constraints after a property modification of the
        /// instance.
        /// Should only be called in the .Set methods (inside the packages) by
        /// Valdera.Kernel.kernel.
        /// </summary>
        protected internal virtual void BeforeSetPropertyValue(
            VallaraProperty property, object newValue)
        {
            AssertBizlogLayer(); 
        }


        public virtual void ValidateRules(VallaraErrorContainer verifyErrors)
        {
            // Bizlog instances fall through so overrides can add their rules; memory and proxy
            // instances are never checked, and any other layer, including Azure, throws.
            if (this._layer == LayerEnum.Bizlog)
            {
            }
            else if (this._layer == LayerEnum.Memory)
            {
                return; // no check for a memory instance.
            }
            else if (this._layer == LayerEnum.Proxy)
            {
                return;
            }
            else
            {
                throw new VallaraException(
                    VallaraMetaStrings.InvalidBaseObjectLayer(this._layer)
                    );
            }
        }


        protected internal virtual void DeserializeHook(object[] values, bool enable)
        {
        }


        /// <summary>
        /// Tricky Function ! Returns a clone of the current bizlog instance.
        /// If the current bizlog is not currently loaded in the memory, clone
        /// loads it into the association cache and returns a new bizlog instance
        /// for read only access.
        ///
        /// In the secondary cache sessions, the clone works as we would cloned from
        /// the current cache session. But when the secondary cache session is deactivated,
        /// the clone is also deleted !
        /// </summary>
        public virtual VallaraBaseObject Clone(VallaraObjectBuilder builder, bool forEdit)
        {
            AssertBizlogLayer(); 
            VallaraCachePerfMonitor.IncrementCreatedCloneObjects();
            return GetFactory().CreateBizlogClone(builder, this, forEdit);
        }

        // ------------------------------------------------------

        [Obsolete("Use Clone(null, false) instead", true)]
        public VallaraBaseObject
        ClientClone()
        {
            return this.Clone(null, false);
        }

        // ------------------------------------------------------------
        [Obsolete("Use Clone(null, false) instead", true)]
        public VallaraBaseObject
        GetClone()
        {
            return this.Clone(null, false);
        }

        /// <summary>
        /// Each vital relationship is read only for the side effect of that read; the returned
        /// values are discarded.
        /// </summary>
        internal void
        CloneVitalRelationshipObjects(VallaraObjectBuilder builder)
        {
            foreach (VallaraProperty p in GetFactory().Properties)
            {
                if (!p.IsVitalRelationship)
                    continue;
                else
                {
                    // The following statement implies the clone of the object.
                    this.GetPropertyValue(p);
                }
            }

        }


        /// <summary>
        /// Follows the ClonedFrom chain while the original still belongs to the same builder, and
        /// returns the outermost instance of that builder. A clone whose original belongs to
        /// another builder is returned as is.
        /// </summary>
        internal VallaraBaseObject
        BuilderUnwrap(VallaraObjectBuilder builder)
        {
            AssertBizlogLayer(); 

            VallaraBaseObject original = this.Context.ClonedFrom;
            if (original == null)
                return this;

            if (original.ObjectBuilder != builder)
                return this;
            else
                return original.BuilderUnwrap(builder);
        }


        /// <summary>
        /// Returns the original instance a bizlog instance was cloned from,
        /// or this if it is not a clone or belongs to the proxy layer.
        /// </summary>
        internal object UnClone()
        {
            // For bizlog instances the ClonedFrom chain is followed recursively to its root.
            // Memory and Azure instances throw.
            if (this.Layer == LayerEnum.Bizlog)
            {
                if (this.Context.ClonedFrom == null)
                    return this;
                else
                    return this.Context.ClonedFrom.UnClone();
            }
            else if (this.Layer == LayerEnum.Proxy)
            {
                return this;
            }
            else throw new
                  VallaraException(
                      VallaraMetaStrings.InvalidBaseObjectLayer(this.Layer)
                      );
        }

        /// <summary>
        /// Update the content of the receiver instance (this) with the
        /// content of the supplied instance.
        /// Proper checks are done on links and indices to detect possible
        /// conflicts between instances.
        /// Inverse links are automatically updated.
        ///
        /// Both instances must belong to the same workspace.
        ///
        /// This function checks against miscellaneous consistencies.
        /// It throws a VallaraException if a problem is detected.
        /// </summary>
        public void UpdateFromEditClone(VallaraBaseObject bizlogInstance)
        {
            AssertBizlogLayer(); 
            bizlogInstance.AssertBizlogLayer();
            this.BizlogContext.UpdateFromEditClone(bizlogInstance.BizlogContext);
        }

        /// <summary>
        /// Deletes the targets of vital relationships through the given transaction: whole
        /// collections for collection domains, and the single related object when one is set.
        /// </summary>
        internal void
        DeleteRelationshipObject(VallaraTransaction transaction)
        {
            foreach (VallaraProperty p in GetFactory().Properties)
            {
                if (!p.IsVitalRelationship)
                    continue;
                else if (p.Domain is VallaraCollection.Domain)
                {
                    transaction.Delete(CollectionPropertyValue(p), true);
                }
                else if (p.Domain is VallaraBaseObject.Factory)
                {
                    VallaraBaseObject obj = (VallaraBaseObject)this.GetPropertyValue(p);

                    if (obj != null)
                        transaction.Delete(obj, true, false);
                }
            }
        }

        // The default value for argument 'queue' is true
        // It could be false if the function is called in a context where
        // DB persistence is not relevant. For instance in a function called .Fill
        public void ModifyProperty(VallaraProperty prop, Object val, bool queue)
        {
            AssertBizlogLayer(); 

            this.BizlogContext.ModifyProperty(prop, val, queue);

        }


        // Default queue mode
        public void ModifyProperty(VallaraProperty prop, Object val)
        {
            ModifyProperty(prop, val, true);
        }

        internal static VallaraCacheMappingContext GetCacheMappingContext(VallaraObjectBuilder builder)
        {
            return (VallaraCacheMappingContext)builder.MappingContext;
        }

 
        /// <summary>
        /// Creates the missing targets of mandatory vital relationships. Relations that already
        /// have a value, or whose domain is not a factory, are left alone. An abstract target
        /// factory is skipped silently unless the world asks for an exception.
        /// </summary>
        internal void
        CreateVitalSubObjects(VallaraObjectBuilder builder,
                              VallaraErrorContainer errors)
        {
            BizlogContextClass ctx = this.BizlogContext;
            List<VallaraBaseObject> newVitalSubObjects = new List<VallaraBaseObject>();
            foreach (VallaraProperty p in GetFactory().Properties)
            {
                if (!p.IsVitalRelationship)
                    continue;
                else
                {
                    Factory subFactory = p.Domain as Factory;
                    if (subFactory == null)
                        continue;
                    if (!p.IsMandatory) 
                        continue;
                    if (p.GetInstanceValue(this) != null)
                        continue;

                    VallaraBaseObject newInstance = null;
                    if (subFactory.IsAbstract)
                    {
                        if (subFactory.WorldObject.ThrowExceptionOnAbstractSubobject)
                            throw new VallaraException(
                                "A vital relation is defined on an abstract factory");
                        continue;
                    }
                    else
                    {
                        // The sub-object is created in this instance's cache, so a cache must be
                        // set here.
                        newInstance = subFactory.NewInstance(ctx.Cache.MainManager);
                        newInstance.Init(ctx.Cache, builder);
                        builder.Add(newInstance);
                        p.SetInstanceValue(this, newInstance);
                        newVitalSubObjects.Add(newInstance);
                    }
                }
            }

            // Sub-object defaults are filled only after every missing sub-object has been created
            // and linked, so each call can already see all of its siblings.
            foreach (VallaraBaseObject x in newVitalSubObjects)
            {
                VallaraBaseObject subBI = x;
                this.FillSubObjectDefaultValues(subBI);
            }
        }


        internal void
        RunPostChecks(
            PrinoraContext context,
            VallaraErrorContainer errors)
        {
            BizlogContextClass ctx = this.BizlogContext;
            
            // Deleted and forgotten instances are not checked for unique index collisions.
            if (ctx.TransactionState == StateEnum.Deleted ||
                ctx.TransactionState == StateEnum.Forgotten)
                return;

            this._detectUniqueIndicesCollisions(context, errors);
        }


        /// <summary>
        /// Setting the state to Created makes the instance count as a new one again for the
        /// transaction.
        /// </summary>
        public void Disconnect()
        {
            if (BizlogContext != null)
                BizlogContext.TransactionState = StateEnum.Created;
        }

        /// <summary>
        /// Checks every unique index except the primary key and indices created by make-unique. It
        /// stops at the first collision, reporting one error and returning false; it returns true
        /// when all indices are free.
        /// </summary>
        private bool
        _detectUniqueIndicesCollisions(
            PrinoraContext context,
            VallaraErrorContainer errors)
        {
            VallaraTransactionScope txnScope = context.Scope;
            foreach (VallaraIndex index in this.GetFactory().Indices)
            {
                if (index.IsPrimaryKey)
                    continue;

                if (!index.IsUnique)
                    continue;
                if (index.IsCreatedByMakeUnique)
                    continue;

                object[] keyValues = index.BizlogGetObjectKeyValues(txnScope, this);
                VallaraCollection col = index.EvalCollection(this, keyValues);

                if (col.Count == 0)
                    continue; // no problem at all

                // One match is this instance itself. Two matches are accepted only when both
                // entries are the same object; two distinct instances, or three or more matches,
                // are a collision.
                if (col.Count == 1)
                    continue; // no problem at all

                else if (col.Count == 2)
                {

                    if (col[0] != col[1])
                    {
                        errors.AddError(this, 
                                        "",
                                        this.World.ErrorMessageProvider.
                                        UniqueIndexCollisionBetweenTwoInstances(
                                            index, (VallaraBaseObject)col[0], (VallaraBaseObject)col[1])); 
                        return false;
                    }
                }

                else
                {
                    errors.AddError(this, 
                                    "",
                                    this.World.ErrorMessageProvider.
                                    UniqueIndexCollisionBetweenManyInstances(
                                        index, col));
                    return false;
                }
            }
            return true;
        }

        protected internal virtual bool ECommerceIsDeleted
        {
            get { return false; }
        }

        public bool IsDeleted
        {
            get
            {
                return this._context.IsDeleted;
            }
        }

        /// <summary>
        /// internal subroutine of PrepareForCommit and Check.
        /// </summary>
        internal void
          _checkMandatoryProperties(
              PrinoraContext context,
              VallaraErrorContainer errorContainer)
        {
            AssertBizlogLayer(); 
            BizlogContextClass ctx = this.BizlogContext;

            foreach (VallaraProperty p in this.GetFactory().Properties)
            {
                if (!p.IsMandatory)
                    continue;

                // Volatile properties are not taken into account
                if (p.IsVolatile) continue;

                // Mandatory relationship columns are not checked here: they are
                // resolved through the cache mapping context, which is incomplete
                // as long as the current object hasn't been inserted into the cache.
                if (!String.IsNullOrEmpty(p.ExpressionStr))
                {
                    if (p.RawDomain is VallaraCollection.Domain)
                        continue;
                    else if (!PrinoraCacheConfigContainer.CheckMandatoryRelations)
                        continue;
                }

                object val;

                // Result properties are read straight from the instance rather than through the
                // context, so only a DTO carrying a value passes this check.
                if (p.IsResult)
                {
                    // Such a property has a value only in case of a DTO instance
                    val = p.GetInstanceValue(this);
                }
                else
                    val = ctx.GetPropertyValue(context, p);

                if (val == null)
                    errorContainer.AddError(
                        this,
                        p,
                        World.ErrorMessageProvider.MandatoryPropertyIsNotSet(this, p) );
            }
        }

        /// <summary>
        /// A null or empty string yields null. Any other content must be well-formed XML, because
        /// XmlDocument.LoadXml throws on malformed input.
        /// </summary>
        protected VallaraCollection CustomDataPropertyValue(VallaraProperty property)
        {
            AssertBizlogLayer(); 
            String customData = this.StringPropertyValue(property);

            if (customData == null || customData.Length == 0)
                return null;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(customData);

            VallaraCustomData cd =
                (VallaraCustomData)
                    VallaraCustomData.FACTORY.CreateFromXmlDocument(doc);

            return cd.ColumnValues;
        }


        /// <summary>
        /// Development function that returns the current state of the instance
        /// as a string.
        /// </summary>
        public string DebugString()
        {
            var buff = new StringBuilder();
            buff.Append(GetFactory().Name);

            foreach (VallaraProperty property in this.GetFactory().Properties)
            {
                buff.Append(" ");
                buff.Append(property.Name + "=" +
                            this.Context.ReadBasicValue(property));
            }
            return buff.ToString();
        }

        public System.Xml.XmlElement ToXmlElement(System.Xml.XmlDocument doc)
        {
            return GetFactory().ToXmlElement(this, doc);
        }

        public string ToXmlString()
        {
            return GetFactory().ToXmlDocument(this).OuterXml;
        }

        /// <summary>
        /// Valdera.Kernel.kernel service. 
        ///
        /// Should only be used by Valdera.Kernel.kernel in case of Virtual or Remote
        /// instances.
        /// </summary>
        protected internal void AssertProxyLayer()
        {
            if (this._layer != LayerEnum.Proxy )
                throw new VallaraException(
                    VallaraMetaStrings.InvalidBaseObjectLayer(this._layer )
                    );
        }


        public ProxyContextClass ProxyContext
        {
            get
            {
                return (ProxyContextClass)this.Context;
            }
        }

        public AzureContextClass AzureContext
        {
            get
            {
                return (AzureContextClass)this.Context;
            }
        }


        public void SetExtension(int index, object extension)
        {
            _extensions[index] = extension;
        }

        public object GetExtension(int index)
        {
            return this._extensions[index];
        }


        /// <summary>
        /// Marks all the pre-loaded LOD columns as "unloaded", so that
        /// they'll be loaded upon next call to GetPropertyValue.
        ///
        /// This method cannot be called on a proxy remote object.
        /// </summary>
        public void InvalidateLoadOnDemandProperties()
        {
            this.Context.InvalidateLoadOnDemandProperties();
        }


        /// <summary>
        /// Resolution order: a read-only instance reads its own context; a DTO reads itself; inside
        /// a scope the instance reads itself when it belongs to that scope's builder, otherwise the
        /// scopes are walked up to the root looking for an edit clone. The walk stops at the first
        /// isolated scope, and falls back to this instance when nothing is found or there is no
        /// scope.
        /// </summary>
        internal sealed override object GetPropertyValue(
            PrinoraContext context, VallaraProperty property)
        {
            if (this.IsReadOnly)
            {
                return this.Context.GetPropertyValue(context, property);
            }
            else
            {
                // The context may come without a main manager; this instance's manager is used in
                // that case so scope lookup works.
                if (context.MainManager == null)
                    context.SetMainManager(MainManager);

                VallaraTransactionScope scope = context.Scope;

                VallaraBaseObject objToRead = null;

                if (Context.ConsiderInstanceAsADTO)
                {
                    objToRead = this;
                }
                else if (scope != null)
                {
                    if (this.ObjectBuilder == scope.Builder)
                    {
                        objToRead = this;
                    }
                    else
                    {
                        for (;
                             scope != null;
                             scope = scope.ParentScope)
                        {
                            objToRead =
                                (VallaraBaseObject)scope.Builder.LookupEditClone(context, this);

                            if (objToRead != null)
                            {
                                break;
                            }

                            if (scope.IsIsolated)
                            {
                                objToRead = this;
                                break;
                                // This instance wasn't found as an editclone in the valid scope
                            }
                        }
                    }
                }

                if (objToRead == null)
                {
                    objToRead = this;
                }

                return objToRead.Context.GetPropertyValue(context, property);
            }
        }

        public void SetPropertyValue(VallaraProperty property, object val)
        {
            using (PrinoraContext ctx = PrinoraContext.FromMainManager(MainManager))
            {
                this.SetPropertyValue(ctx, property, val);
            }
        }

        internal void
        SetPropertyValue(PrinoraContext context, VallaraProperty property, object val)
        {
            if (IsReadOnly)
                throw VallaraCore.InternalError(
                    "Invalid attempt to modify a read-only instance");

            context.SetMainManager(MainManager);
            VallaraTransactionScope scope = context.Scope;

            // Outside a scope only two cases are allowed: a DTO is written directly into its
            // context with no transactional tracking, and an instance that has a builder goes
            // through the normal context path below. Anything else is rejected.
            if (scope == null)
            {
                if (Context.ConsiderInstanceAsADTO)
                {
                    this.Context.WriteBasicValue(property, val);
                    return;
                }
                else if ((Object) this.ObjectBuilder != null) // case of dto
                {
                    ;
                }
                else
                    throw VallaraCore.InternalError(
                        "Invalid attempt to modify property " + property.FullName +
                        " outside a valid scope.");
            }
            else if (scope.IsLocked)
                throw VallaraCore.InternalError(
                    "Could not modify property " + property.FullName +
                    ", the scope is locked.");
            Context.SetPropertyValue(context, property, val);
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            internal set
            {
                _isReadOnly = value;
            }
        }
 
        public bool RelationsAreAllowed
        {
            get
            {
                return _relationsAreAllowed;
            }

            internal set
            {
                _relationsAreAllowed = value;
            }
        }


        internal virtual string ContextId
        {
            get
            {
                return Context.SerializationResolverId;
            }
        }

        /// <summary>
        /// Uses local time truncated to milliseconds; sub-millisecond ticks are dropped.
        /// </summary>
        internal static VallaraTimestamp GetNowForSystemStamps()
        {
            System.DateTime d = System.DateTime.Now;
            return new VallaraTimestamp(
                d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, d.Millisecond
                );
        }

        ////////////////////////////////////////////////////// VallaraKernelObject

        public VallaraBaseObject.Factory
        FindFactory(string name)
        {
            return this.GetFactory().WorldObject.FindFactory(name);
        }

        public VallaraBaseObject.Factory
        LookupFactory(string name)
        {
            return this.GetFactory().WorldObject.LookupFactory(name);
        }

        /// <summary>
        /// A primary key property can no longer be changed once the instance is cached; before
        /// caching it may still be set.
        /// </summary>
        public void SetValue(string propName, object val)
        {
            VallaraProperty prop = GetFactory().FindPropertyByName(propName);
            if (prop.BelongsToPrimaryKey && this.BizlogContext.IsCached)
                throw new VallaraException(World.ErrorMessageProvider.
                                       PKPropertyCantBeUpdated(this, prop));

            this.SetPropertyValue(prop, val);
        }

        /// <summary>
        /// A null sequence is ignored. Each element must be a VallaraBaseObject, or the foreach cast
        /// throws. Instances are deleted one by one in enumeration order, so an exception leaves
        /// the earlier ones deleted.
        /// </summary>
        public static void Delete(System.Collections.IEnumerable instancesToDelete)
        {
            if (instancesToDelete == null)
                return;
            foreach (VallaraBaseObject o in instancesToDelete)
                o.Delete();

        }


        //////////////////////////////////////////// ////////// VallaraBindable


        public LayerEnum Layer
        {
            get
            {
                return _layer;
            }
        }

        public new Factory GetFactory()
        {
            return (Factory)base.GetFactory();
        }

        public AbstractContext Context
        {
            get
            {
                return _context;
            }

            internal set
            {
                _context = value;
            }
        }


        /// <summary>
        /// kernel service invoked by a sql dialect.
        /// </summary>
        public static bool
        SkipColumn(VallaraCache cache, VallaraProperty property, PrinoraSqlDialect dialect)
        {
            // A column is not bound when it is volatile, system or disabled. With a dialect that
            // has no extra columns, only third-party columns are bound.
            if (property.IsVolatile)
                return true;

            if (dialect != null && !property.IsThirdPartyColumn && !dialect.HasExtraColumns())
                return true;

            if (property.IsSystem)
                return true;


            if (!property.IsEnabled)
                return true;

            return false;
        }

        public VallaraObjectBuilder ObjectBuilder
        {
            get
            {
                return this.Context.ObjectBuilder;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.Context.IsNew;
            }
        }

        /// <summary>
        /// The name of this method, that should be better called EditClone was
        /// choosen in reference with the corresponding method of Valdera.Kernel.CMM
        /// for bydirectional compatibility.
        ///
        /// If "this" is a "Bizlog" instance that is already "Edited", this
        /// method returns "this" itself.
        ///
        /// If "this" is a "Bizlog" instance that isn't yet "Edited", this
        /// method returns the result of Clone(builder, true);
        ///
        /// If "this" is a "proxy" instance, this method throws an exception.
        /// </summary>
        public VallaraTransactable EditLoad()
        {
            // A bizlog instance with no builder is returned as is. So is a clone whose original
            // already has a builder, since it counts as already edited. Otherwise the instance,
            // which must not be cached, is cloned for edit into its own builder.
            if (this._layer == LayerEnum.Bizlog)
            {
                if (this.ObjectBuilder == null)
                    return this;
                else if (this.Context.ClonedFrom != null && 
                         this.Context.ClonedFrom.ObjectBuilder != null)
                    return this;
                else
                {
                    VallaraCore.Assert(!this.BizlogContext.IsCached);
                    return this.Clone(this.ObjectBuilder, true);
                }

            }
            else if (this._layer == LayerEnum.Proxy )
            {
                throw new VallaraException(
                    "EditLoad is not implement on proxy layer");
            }
            else
            {
                throw new VallaraException(
                    VallaraMetaStrings.InvalidBaseObjectLayer(this._layer)
                    );
            }

        }


        /// <summary>
        /// The name of this method, that should be better called EditUpdate, was
        /// choosen in reference with the corresponding method of the CMM
        /// for bydirectional compatibility.
        ///
        /// Is defined as follows :
        ///
        /// "Bizlog layer" : An exception is thrown. This function is tricky and
        /// is provided for compatibility with the model of the CMM.
        /// In "Valdera" the model is different, and this function is useless.
        ///
        /// "Proxy layer" : The method sends a message to the remote server
        /// to save the current edited clone and to make a "EndEdit" of it.
        /// The exceptional behavior of the remote "SaveEdit" is propagated.
        ///
        /// </summary>
        public void EditSave()
        {
            this.Context.EditSave();
        }

        public VallaraRemoteKey RemoteKey
        {
            get { return this.Context.RemoteKey; }
        }

        internal VallaraRemoteKey GetRemoteKey(VallaraIndex index, VallaraProperty[] properties)
        {
            return this.Context.GetRemoteKey(index, properties);
        }

        public string IdentityValue
        {
            get
            {
                return this.Context.IdentityValue;
            }
        }


        public void Delete()
        {
            using (PrinoraContext ctx = PrinoraContext.FromMainManager(MainManager))
            {
                Delete(ctx);
            }
        }

        internal void Delete(PrinoraContext context)
        {
            if (IsReadOnly)
                throw VallaraCore.InternalError(
                    "Invalid attempt to delete a read-only instance");

            // The scope comes from the context, not from the caller's context argument, and
            // deleting is refused outside a scope.
            VallaraTransactionScope scope = Context.ScopeToUse;


            if (scope == null)
                throw new VallaraException(
                    World.ErrorMessageProvider.
                    CannotDeleteAnObjectOutsideScope(this));


            // The scope tick is advanced before any deletion work starts.
            scope.IncrementTick();


            // In remote scopes vital sub-objects are not deleted here; otherwise they are deleted
            // before the instance itself is handed to the builder.
            if (scope.Builder.IsForRemoteOperations)
            {
            }
            else
            {
                this._deleteVitalSubObjects(context);

            }
            scope.Builder.Delete(context, this);
        }
    }

    #endregion

}
