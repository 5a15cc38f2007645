using System;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Base of the kernel's class instances (VallaraBaseObject, script objects): the factory
    /// (VallaraClass) they were made by, property values read by VallaraProperty, and an order
    /// between instances.
    /// </summary>
    [Serializable]
    public abstract class VallaraKernelObject : Valdera.Kernel.Core.VallaraObject, IComparable
    {
        private readonly VallaraClass _factory;

        protected VallaraKernelObject(VallaraClass factory)
        {
            _factory = factory;
        }

        public VallaraClass GetFactory()
        {
            return _factory;
        }

        internal abstract object GetPropertyValue(PrinoraContext context, VallaraProperty property);

        /// <summary>Reads the value in a context of its own.</summary>
        public object GetPropertyValue(VallaraProperty property)
        {
            using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
            {
                return GetPropertyValue(context, property);
            }
        }

        public abstract int CompareTo(object obj);
    }
}
