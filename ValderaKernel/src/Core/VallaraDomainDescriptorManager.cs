/*
 * Serves domain descriptors by id or by name and creates new ones, behaving differently depending
 * on the object's Layer. In the Bizlog layer, lookups use two per-instance dictionaries that are
 * rebuilt lazily from the DomainDescriptors collection whenever _cacheIsOutOfDate is set.
 * Creation, ReleaseMemory and ResetCache each set that flag. In other layers, lookups go to
 * GetInstanceFromPK or GetInstanceFromIndex, and creation goes to ProxyContext.Relay. The nested
 * Factory builds the manager and holds the descriptor factory and collection property that these
 * paths use.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Factory.NewInstance passes itself to the constructor, which is what lets the cast in
    /// _getFactory succeed.
    /// </summary>
    [Serializable]
    public sealed class VallaraDomainDescriptorManager : VallaraManagerObject, IVallaraDomainDescriptorManager
    {
        internal
        VallaraDomainDescriptorManager(VallaraDomainDescriptorManager.Factory factory, VallaraMainManager mainMng)
            : base(factory, mainMng)
        {
        }

        //:--------------------------------------------------------------------------------------------------
        private VallaraDomainDescriptorManager.Factory
            _getFactory() {
            // The cast holds only while this object is built by
            // VallaraDomainDescriptorManager.Factory, which is the only path NewInstance uses.
            return (VallaraDomainDescriptorManager.Factory) GetFactory();
        }
        //:------------------------------------------------------------------------------
        public override void ReleaseMemory()
        {
            base.ReleaseMemory();
            if (this.Layer == VallaraBaseObject.LayerEnum.Bizlog) {
                lock (_syncRoot) {
                    _descriptorsById.Clear();
                    _descriptorsByName.Clear();
                    // The flag is set after clearing so that the next lookup rebuilds the
                    // dictionaries instead of reporting every id and name as unknown.
                    _cacheIsOutOfDate = true;
                }
            }
        }
        //:------------------------------------------------------------------------------
        Dictionary<long, IVallaraDomainDescriptor>

            _descriptorsById = new Dictionary<long, IVallaraDomainDescriptor>();

        //:------------------------------------------------------------------------------
        Dictionary<string, IVallaraDomainDescriptor>

            _descriptorsByName = new Dictionary<string, IVallaraDomainDescriptor>();
        //:------------------------------------------------------------------------------
        bool
            _cacheIsOutOfDate = true;
        //:------------------------------------------------------------------------------
        void
            _initCache() {
            // _syncRoot is static, so one lock serializes cache work across every manager instance
            // even though each instance has its own dictionaries. The lock is taken again when
            // this is called from GetDomainDescriptor, which Monitor allows because its locks are
            // reentrant.
            lock (_syncRoot) {
                if (_cacheIsOutOfDate == false) return;

                _descriptorsById.Clear();
                _descriptorsByName.Clear();

                // Indexer assignment is used rather than Add, so a second descriptor with the same
                // Id or Name replaces the first instead of throwing. A null Name would throw
                // ArgumentNullException from the dictionary.
                foreach (IVallaraDomainDescriptor descr in this.GetAllDomainDescriptors()) {
                    _descriptorsById[descr.Id] = descr;
                    _descriptorsByName[descr.Name] = descr;
                }

                // The flag is cleared only after both dictionaries are filled. If the enumeration
                // throws, the flag stays set and the next lookup rebuilds again.
                _cacheIsOutOfDate = false;
            }
        }

        //:------------------------------------------------------------------------------
        internal void
            ResetCache() {
            // This only marks the cache stale. The dictionaries keep their old entries until the
            // next lookup calls _initCache and rebuilds them.
            if (this.Layer == VallaraBaseObject.LayerEnum.Bizlog) {
                lock (_syncRoot) {
                    _cacheIsOutOfDate = true;
                }
            }
        }
        //:------------------------------------------------------------------------------
        static object
            _syncRoot = new object();

        #region IVallaraDomainDescriptorManager implementation

        //:------------------------------------------------------------------------------
        public VallaraList<IVallaraDomainDescriptor>
            GetAllDomainDescriptors() {
            // The cast assumes CollectionPropertyValue returns a VallaraList for this property;
            // any other collection type throws InvalidCastException.
            VallaraList<IVallaraDomainDescriptor> rVal =
                (VallaraList<IVallaraDomainDescriptor>)this.CollectionPropertyValue(_getFactory().ColDomainDescriptorProperty);

            return rVal;
        }
        //:------------------------------------------------------------------------------
        public IVallaraDomainDescriptor
            GetDomainDescriptor(long domainId) {
            IVallaraDomainDescriptor rVal;

            if (this.Layer == VallaraBaseObject.LayerEnum.Bizlog) {
                lock (_syncRoot) {
                    _initCache();
                    // An unknown id gives null rather than an exception, so callers must check the
                    // result.
                    if (!_descriptorsById.TryGetValue(domainId, out rVal))
                        rVal = null;
                
                    return rVal;
                }
            }
            else {
                // Outside Bizlog there is no local cache. Each call asks GetInstanceFromPK,
                // passing the id as the single primary-key value.
                return (IVallaraDomainDescriptor) this.GetInstanceFromPK(_getFactory().DomainDescriptorFactory, new object[] { domainId });
            }
        }
        //:------------------------------------------------------------------------------
        public IVallaraDomainDescriptor
            GetDomainDescriptor(string domainName) {
            IVallaraDomainDescriptor rVal;

            if (this.Layer == VallaraBaseObject.LayerEnum.Bizlog) {
                lock (_syncRoot) {
                    _initCache();
                    // A null domainName throws ArgumentNullException from TryGetValue. Names are
                    // matched with the dictionary's default string comparison, which is ordinal
                    // and case-sensitive.
                    if (!_descriptorsByName.TryGetValue(domainName, out rVal))
                        rVal = null;
                
                    return rVal;
                }
            }
            else {
                return (IVallaraDomainDescriptor) this.GetInstanceFromIndex(_getFactory().DomainDescriptorFactory.ByNameIndex, new object[] { domainName });
            }
        }
        //:------------------------------------------------------------------------------
        public IVallaraDomainDescriptor
            CreateDomainDescriptor(VallaraObjectBuilder builder) {
            IVallaraDomainDescriptor result;

            if (this.Layer == VallaraBaseObject.LayerEnum.Bizlog) {
                VallaraBaseObject.BizlogContextClass context = this.BizlogContext;

                result=(IVallaraDomainDescriptor) _getFactory().DomainDescriptorFactory.NewInstance(this.VallaraMainManager);
                ((VallaraBaseObject)result).Init(context.Cache, builder);

                // A null builder is allowed. In that case the descriptor is initialized without
                // being added to any builder.
                if (builder !=null)
                    builder.Add(result);
            
                // Marks the lookup cache stale. The next GetDomainDescriptor then rebuilds from
                // the DomainDescriptors collection rather than serving dictionaries built before
                // this creation.
                this.ResetCache();
            }
            else {
                // In other layers creation is handed to ProxyContext.Relay, which receives the
                // world's descriptor factory rather than this manager's own Factory.
                result = (IVallaraDomainDescriptor) ProxyContext.Relay.CreateInstance(builder, this.World.DomainDescriptorManagerFactory.DomainDescriptorFactory);
            }
            return result;
        }

        #endregion
        #region Factory

        //:--------------------------------------------------------------------------------------------------
        [Serializable]
        public sealed new class
            Factory
            : VallaraManagerObject.Factory {

            //: constructors: ------------------------------------------------------------------------------------
            public
                Factory(VallaraBaseWorld world)
                : base(world, typeof(VallaraDomainDescriptorManager), "DomainDescriptorManager") {
                // Created once per Factory and shared by every manager it builds.
                // GetDomainDescriptor and CreateDomainDescriptor reach it through _getFactory.
                this.DomainDescriptorFactory =
                    new VallaraDomainDescriptorObject.Factory(world);

                // Declares the DomainDescriptors collection property on this factory.
                // GetAllDomainDescriptors reads its value, and that value is the source for the
                // Bizlog cache.
                this.ColDomainDescriptorProperty =
                    new VallaraProperty(
                        this,
                        "DomainDescriptors",
                        VallaraCollection.DefaultDomain,
                        "IVallaraDomainDescriptor.IdxPrimaryKey(*)");
            }

            //: instance creation: ------------------------------------------------------------------------------------
            public override VallaraBaseObject
                NewInstance(VallaraMainManager mainMng) {
                return new VallaraDomainDescriptorManager(this, mainMng);
            }

            internal readonly VallaraDomainDescriptorObject.Factory
                DomainDescriptorFactory;

            //: "exported" members: ------------------------------------------------------------------------------------
            internal readonly VallaraProperty
                ColDomainDescriptorProperty;
        }
        #endregion
    }
}
