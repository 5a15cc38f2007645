// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace Sage.Common.Tools.Services
{
    /// <summary>
    /// Services registered by type. Every container of the process is looked up in turn: a service
    /// added to a named container (e.g. the kernel's "CacheContainer") is also found through
    /// Instance, and the other way round. A well-known service is built by its factory on the
    /// first request and kept.
    /// </summary>
    public class SctServiceContainer : ISctServiceContainer
    {
        private static readonly List<SctServiceContainer> _containers = new List<SctServiceContainer>();
        private static SctServiceContainer _instance;

        private readonly ServiceContainer _container = new ServiceContainer();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly List<Type> _types = new List<Type>();
        private readonly HashSet<Type> _building = new HashSet<Type>();
        private readonly string _name;

        public SctServiceContainer() : this("Default") { }

        public SctServiceContainer(string containerName)
        {
            _name = containerName;
            lock (_containers) _containers.Add(this);
        }

        /// <summary>The process-wide container, created on first use.</summary>
        public static SctServiceContainer Instance
        {
            get
            {
                lock (_containers)
                {
                    if (_instance == null) _instance = new SctServiceContainer();
                    return _instance;
                }
            }
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public object GetService(Type serviceType)
        {
            object result = _getOwnService(serviceType);
            if (result != null) return result;
            foreach (SctServiceContainer other in _otherContainers())
            {
                result = other._getOwnService(serviceType);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>A type can be added only once per container; a second add throws.</summary>
        public void AddService<T>(T service)
        {
            lock (_types)
            {
                _container.AddService(typeof(T), service);
                if (!_types.Contains(typeof(T))) _types.Add(typeof(T));
            }
        }

        public bool HasService<T>()
        {
            if (_hasOwnService(typeof(T))) return true;
            foreach (SctServiceContainer other in _otherContainers())
                if (other._hasOwnService(typeof(T))) return true;
            return false;
        }

        public void RegisterWellKnownService<T>(Func<T> factory)
        {
            lock (_types)
            {
                _factories[typeof(T)] = () => factory();
                if (!_types.Contains(typeof(T))) _types.Add(typeof(T));
            }
        }

        /// <summary>The types registered in every container, services added or well-known.</summary>
        public IEnumerable<Type> RegisteredTypes
        {
            get
            {
                List<Type> types = new List<Type>();
                lock (_containers)
                    foreach (SctServiceContainer c in _containers)
                        lock (c._types)
                            foreach (Type t in c._types)
                                if (!types.Contains(t)) types.Add(t);
                return types;
            }
        }

        private List<SctServiceContainer> _otherContainers()
        {
            lock (_containers)
            {
                List<SctServiceContainer> others = new List<SctServiceContainer>(_containers);
                others.Remove(this);
                return others;
            }
        }

        private bool _hasOwnService(Type type)
        {
            lock (_types) return _container.GetService(type) != null || _factories.ContainsKey(type);
        }

        /// <summary>
        /// A well-known service asked again while its factory runs (the factory reads the
        /// configuration, say) gives null, so the caller falls back on its default.
        /// </summary>
        private object _getOwnService(Type type)
        {
            Func<object> factory;
            lock (_types)
            {
                object service = _container.GetService(type);
                if (service != null) return service;
                if (!_factories.TryGetValue(type, out factory) || _building.Contains(type)) return null;
                _building.Add(type);
            }
            try
            {
                object created = factory();
                lock (_types)
                {
                    object service = _container.GetService(type);
                    if (service != null) return service;
                    if (created != null) _container.AddService(type, created);
                    return created;
                }
            }
            finally
            {
                lock (_types) _building.Remove(type);
            }
        }
    }
}
