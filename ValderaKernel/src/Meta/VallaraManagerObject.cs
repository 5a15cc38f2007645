/*
 * Abstract base for manager objects. It deletes instances with validation and transaction
 * handling, caches singleton instances behind validity checks, creates instances per layer and
 * wraps index and collection lookups. On the Bizlog layer, construction registers the manager with
 * the cache. RegisterProcess fills a process table that CacheInitialized sets read-only and then
 * notifies one process at a time. Delete and _deleteTransact call each other: without a scope in
 * use, Delete opens one through _deleteTransact, which calls Delete again inside it. ReleaseMemory
 * clears collection references cached in raw property values.
 */
using System;






using Valdera.Kernel.Collections;

using Valdera.Kernel.Core;

using Valdera.Kernel.Expressions;



namespace Valdera.Kernel.Meta

{
  [Serializable]

  public abstract class VallaraManagerObject : VallaraBaseObject, VallaraManager

  {

    #region Delete

    /// <summary>
    /// Reports failure as false instead of throwing. With a null errorContainer, validation errors
    /// cannot stop the delete, because the error count check is skipped.
    /// </summary>
    public bool Delete(VallaraBaseObject bizlogInstance, VallaraErrorContainer errorContainer)

    {

        AssertBizlogLayer();



        try

        {

            bizlogInstance.ValidateDelete(errorContainer);



            // Only Error severity blocks the delete; lower severities let it proceed.
            if (errorContainer != null && errorContainer.GetErrorCount(VallaraError.SeverityEnum.Error) > 0)

                return false;



            VallaraTransactionScope scope = bizlogInstance.Context.ScopeToUse;



            // When a scope is already in use the delete goes into it and nothing is committed
            // here.
            if (scope != null)

            {

                bizlogInstance.Delete();

            }

            else

            {

                // Trace without a scope: _deleteTransact opens a scope and calls Delete again, so
                // ValidateDelete runs twice; the inner pass then takes the branch above. If the
                // inner pass fails, its errors are thrown, caught by the catch below, logged and
                // returned as false.
                _deleteTransact(bizlogInstance);

            }



            return true;

        }

        catch (Exception x)

        {

            // Every exception, including those rethrown by _deleteTransact, is logged and copied
            // into the container when one is given.
            VallaraLog.Exception(x);

            if (errorContainer != null)

            {

                errorContainer.GlobalMessage = VallaraMetaStrings.ErrorEncounteredWhileDeletingObject(this);

                errorContainer.AddError(this, string.Empty, VallaraException.GetFullMessage(x));

            }



            return false;

        }

    }



    /// <summary>
    /// Re-enters Delete inside a new scope, so ScopeToUse is then non-null and the plain delete
    /// branch runs; errors of that pass are rethrown before the scope is committed.
    /// </summary>
    public void _deleteTransact(VallaraBaseObject bizlogInstance)

    {

        // Both throws leave the using block, so the scope is disposed whether or not Commit ran.
        using (VallaraTransactionScope scope = new VallaraTransactionScope(bizlogInstance.MainManager))

        {

            VallaraErrorContainer deleteErrors = new VallaraErrorContainer();

            if (!Delete(bizlogInstance, deleteErrors))

                throw deleteErrors.ToException();

            VallaraErrorContainer errors = new VallaraErrorContainer();

            // Commit reports into errors rather than throwing; IsAccepted decides whether the
            // commit outcome becomes an exception.
            scope.Commit(errors, false);

            if (!errors.IsAccepted(false))

                throw errors.ToException();

        }

    }

    #endregion



    #region Initialization

    /// <summary>
    /// Keyed by the process type's short name, so registering a second process with the same type
    /// name replaces the first.
    /// </summary>
    private VallaraHashtable    _processTable;           // of VallaraBizlogProcess



    /// <summary>
    /// Only managers whose main manager is a PrinoraBaseMainManager on the Bizlog layer are
    /// registered with its cache.
    /// </summary>
    protected internal VallaraManagerObject(VallaraBaseObject.Factory factory, VallaraMainManager mainMng)

        : base(factory, mainMng)

    {

        _processTable = new VallaraHashtable();



        PrinoraBaseMainManager prinoraMainMng = mainMng as PrinoraBaseMainManager;

        if (prinoraMainMng != null && prinoraMainMng.Layer == LayerEnum.Bizlog)

            prinoraMainMng.Cache.RegisterManager(this);

    }

    #endregion



    #region GetSingleton

    /// <summary>
    /// Example: if the holder is null, the property is queried; a found instance with IsNew set is
    /// returned but not stored, so the next call queries again. Otherwise the holder takes the
    /// result, which may be null, and a null holder forces a query on every call.
    /// </summary>
    protected SingletonType GetSingleton<SingletonType>(ref SingletonType singletonHolder, VallaraProperty singletonProperty)

            where SingletonType : VallaraBaseObject

    {

        bool needsReevaluation = false;

        if (singletonHolder == null)

            needsReevaluation = true;

        else

            needsReevaluation = !_isInstanceStillValid(singletonHolder);



        if (needsReevaluation)

        {

            SingletonType instance = (SingletonType)GetSingletonPropertyValue(singletonProperty);

            if (instance != null && instance.IsNew)

                return instance;



            singletonHolder = instance;

        }



        return singletonHolder;

    }



    /// <summary>
    /// Bizlog instances must belong to the current cache session, pass the distributed cache tick
    /// check and not be Deleted or Forgotten; on other layers only the proxy's deleted flag counts.
    /// </summary>
    private bool _isInstanceStillValid(VallaraBaseObject instance)

    {

        if (instance == null)

            return false;





        if (Layer == LayerEnum.Bizlog)

        {

            if (!instance.BelongsToCurrentCacheSession)

                return false;



            if (instance.Cache.UseDistributedCache)

            {

                VallaraBaseObject.Factory factory = instance.GetFactory();

                VallaraClassMap classMap = instance.Cache.GetClassMap(factory);

                // The class map is patched first so that its tick is current before the
                // comparison. For example, a context tick of 5 against a class map tick of 7 marks
                // the instance stale.
                classMap.PatchFromDistributedCacheIfNeeded(false);



                if (instance.BizlogContext.TransactionTick < instance.BizlogContext.ClassMap.TransactionTick)

                    return false;

            }



            StateEnum state = instance.BizlogContext.TransactionState;

            if (state == StateEnum.Deleted || state == StateEnum.Forgotten)

                return false;

        }

        else

        {

            if (instance.ProxyContext.IsDeleted)

            {

                return false;

            }

        }



        return true;

    }

    #endregion



    #region RealeseMemory

    /// <summary>
    /// After the base release, every factory property is scanned, and only raw values that are
    /// VallaraCollectionReference are set to null; other values stay.
    /// </summary>
    public override void ReleaseMemory()

    {

        base.ReleaseMemory();



        // Release all cached collection and indirect collections (SingleElementCollectionRef)

        BizlogContextClass context = BizlogContext;

        VallaraProperty prop;

        VallaraProperty[] props = GetFactory().Properties;

        for (int i = 0; i < props.Length; i++)

        {

            prop = props[i];

            if (context.ReadRawValue(prop) is VallaraCollectionReference)

                context.WriteRawValue(prop, null);

        }

    }

    #endregion





    #region Implementation of VallaraManager

    public VallaraMainManager VallaraMainManager

    {

        get

        {

            return Context.DefaultMainManager;

        }

    }



    /// <summary>
    /// Ignored outside the Bizlog layer. CacheInitialized calls SetReadOnly on the table, so
    /// registrations belong before that point.
    /// </summary>
    public void RegisterProcess(IVallaraBizlogProcess bizlogProcess)

    {

        if (Layer != LayerEnum.Bizlog)

            return;



        _processTable[bizlogProcess.GetType().Name] = bizlogProcess;

    }

    #endregion



    #region CacheInitialized

    protected internal override void BeforeCacheInitialized()

    {

        base.BeforeCacheInitialized();

    }



    /// <summary>
    /// Order: freeze the table, run the base initialization, then call each registered process, so
    /// processes run after the manager itself is initialized.
    /// </summary>
    protected internal override void CacheInitialized()

    {

        AssertBizlogLayer();



        _processTable.SetReadOnly();



        base.CacheInitialized();



        foreach (IVallaraBizlogProcess process in _processTable.Values)

            process.CacheInitialized();

    }

    #endregion



    #region GetXXX

    #region Creation

    protected VallaraBaseObject CreateInstance(VallaraBaseObject.Factory factory)

    {

        return CreateInstance(factory, null);

    }



    /// <summary>
    /// Bizlog builds the instance and initializes it in the cache with the builder. Proxy delegates
    /// to the relay. Azure builds with the Azure root object as main manager, without Init or the
    /// builder. Any other layer throws.
    /// </summary>
    protected VallaraBaseObject CreateInstance(VallaraBaseObject.Factory factory, VallaraObjectBuilder builder)

    {

        VallaraCore.Assert(factory != null);

        VallaraBaseObject instance;

        if (Layer == LayerEnum.Bizlog)

        {

            instance = factory.NewInstance(BizlogContext.Cache.MainManager);

            instance.Init(BizlogContext.Cache, builder);

            return instance;



        }

        else if (Layer == LayerEnum.Proxy)

        {

            return ProxyContext.Relay.CreateInstance(builder, factory);

        }

        else if (Layer == LayerEnum.Azure)

        {

            AzureContextClass azContext = (AzureContextClass)base.Context;

            instance = factory.NewInstance((VallaraMainManager)azContext.AzureContext.RootObject);

            return instance;

        }



        throw new VallaraException("Invalid layer");

    }

    #endregion



    /// <summary>
    /// The PrinoraContext is disposed when the call returns, while the returned collection is
    /// handed to the caller.
    /// </summary>
    protected VallaraCollection GetAllInstances(VallaraProperty collectionProperty)

    {

        using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager))

            return GetAllInstances(prinoraContext.QueryContext, collectionProperty);

    }



    protected VallaraCollection GetAllInstances(PrinoraQueryContext queryContext, VallaraProperty collectionProperty)

    {

        return Context.CollectionPropertyValue(queryContext.Context, collectionProperty);

    }



    /// <summary>
    /// Narrows the query to the collection's element factory before applying suchThat, distinctOn
    /// and sortedBy. The casts require a collection domain whose element domain is a factory.
    /// </summary>
    protected VallaraCollection GetAllInstances(VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)

    {

        using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager))

        {

            VallaraCollection.Domain collectionDomain = (VallaraCollection.Domain)collectionProperty.Domain;

            VallaraBaseObject.Factory elementDomain = (VallaraBaseObject.Factory)collectionDomain.ElementDomain;

            return Context.CollectionPropertyValue(prinoraContext.QueryContext.SetMainFactory(elementDomain).Context, collectionProperty, suchThat, distinctOn, sortedBy);

        }

    }



    protected VallaraCollection GetAllInstances(PrinoraQueryContext queryContext, VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy)

    {

        VallaraCollection.Domain collectionDomain = (VallaraCollection.Domain)collectionProperty.Domain;

        VallaraBaseObject.Factory elementDomain = (VallaraBaseObject.Factory)collectionDomain.ElementDomain;

        return Context.CollectionPropertyValue(queryContext.SetMainFactory(elementDomain).Context, collectionProperty, suchThat, distinctOn, sortedBy);

    }



    /// <summary>
    /// Same as the overload above, with maximumRows and startRowIndex passed through for paging.
    /// </summary>
    protected VallaraCollection GetAllInstances(VallaraProperty collectionProperty, string suchThat, string distinctOn, string sortedBy, int maximumRows, int startRowIndex)

    {

        using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager))

        {

            VallaraCollection.Domain collectionDomain = (VallaraCollection.Domain)collectionProperty.Domain;

            VallaraBaseObject.Factory elementDomain = (VallaraBaseObject.Factory)collectionDomain.ElementDomain;

            return Context.CollectionPropertyValue(prinoraContext.QueryContext.SetMainFactory(elementDomain).Context, collectionProperty, suchThat, distinctOn, sortedBy, maximumRows, startRowIndex);

        }

    }



    /// <summary>
    /// Values follow the primary key's property order; for PrinoraDiagnosticsDataGroup that is a
    /// single Guid InstanceId.
    /// </summary>
    protected VallaraBaseObject GetInstanceFromPK(VallaraBaseObject.Factory factory, params object[] pkValues)

    {

        VallaraCore.Assert(factory != null);

        return GetInstanceFromIndex(factory.PrimaryKey, pkValues);

    }



    /// <summary>
    /// Asserts a unique index and at least one value, then evaluates with MainManager as the root
    /// object.
    /// </summary>
    protected VallaraBaseObject GetInstanceFromIndex(VallaraIndex uniqueIndex, object[] indexValues)

    {

        VallaraCore.Assert(uniqueIndex != null && uniqueIndex.IsUnique);

        VallaraCore.Assert(indexValues != null && indexValues.Length > 0);

        return uniqueIndex.EvalObject((VallaraBaseObject)MainManager, indexValues);

    }



    /// <summary>
    /// True when the index yields any first match for the values.
    /// </summary>
    protected bool InstanceExists(VallaraIndex index, object[] values)

    {

        return !(index.GetFirstThat((VallaraBaseObject)MainManager, values) == null);

    }



    /// <summary>
    /// Builds a query context rooted at MainManager with the index and values; the overload below
    /// asserts that the index is not unique.
    /// </summary>
    protected VallaraCollection GetInstancesFromIndex(VallaraIndex nonUniqueIndex, object[] indexValues)

    {

        using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager))

            return GetInstancesFromIndex(prinoraContext.QueryContext.SetRootInstance((VallaraBaseObject)MainManager).SetIndexToQuery(nonUniqueIndex).SetValuesForIndex(indexValues));

    }



    protected VallaraCollection GetInstancesFromIndex(PrinoraQueryContext queryContext)

    {

        VallaraCore.Assert(queryContext.IndexToQuery != null && !queryContext.IndexToQuery.IsUnique);

        VallaraCore.Assert(queryContext.ValuesForIndex != null && queryContext.ValuesForIndex.Length > 0);

        return queryContext.IndexToQuery.EvalCollection(queryContext.Context);

    }



    /// <summary>
    /// Passing an empty values array evaluates the whole index, so results come in the index's
    /// order.
    /// </summary>
    protected VallaraCollection GetAllInstancesSortedByIndex(VallaraIndex index)

    {

        VallaraCore.Assert(index != null);

        return index.EvalCollection((VallaraBaseObject)MainManager, VallaraArray.Empty);

    }



    protected VallaraCollection GetAllInstancesSortedByIndex(PrinoraQueryContext queryContext)

    {

        VallaraCore.Assert(queryContext.IndexToQuery != null);

        return queryContext.IndexToQuery.EvalCollection(queryContext.SetRootInstance((VallaraBaseObject)MainManager).SetValuesForIndex(VallaraArray.Empty).Context);

    }



    /// <summary>
    /// Returns null for a null or empty collection. When more than one element exists it logs a
    /// warning but still returns the first element.
    /// </summary>
    protected VallaraBaseObject GetSingletonPropertyValue(VallaraProperty prop)

    {

        VallaraCollection items = CollectionPropertyValue(prop);

        if (items == null || items.IsEmpty)

        {

            return null;

        }

        else if (items.Count > 1)

            VallaraLog.Warning("SINGLETON_VIOLATION", prop.Name + ": singleton is not unique");



        return (VallaraBaseObject)items.FirstElement;

    }



    #endregion



    #region Overrides

    /// <summary>
    /// Uses the factory name, so every instance of one manager class prints the same text.
    /// </summary>
    public override string ToString()

    {

        return GetFactory().Name;

    }

    #endregion



    #region Factory

    [Serializable] 

    public new abstract class Factory: VallaraBaseObject.Factory

    {

        /// <summary>
        /// SetIsManager marks every factory of this kind as a manager factory at construction.
        /// </summary>
        public Factory(VallaraBaseWorld  world, Type  classType, string  name)

          : base(world, classType, name)

        {

          SetIsManager();

        }

    }

    #endregion

  }
}
