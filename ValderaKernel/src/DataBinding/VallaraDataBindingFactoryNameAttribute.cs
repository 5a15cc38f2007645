/*
 * Marks a class, at most once and not passed on to subclasses, with a factory name string that
 * FactoryName returns exactly as it was given.
 */
namespace Valdera.Kernel.DataBinding
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
    public sealed class VallaraDataBindingFactoryNameAttribute : Attribute
    {
        #region fields
        string _factoryName;
        #endregion

        public VallaraDataBindingFactoryNameAttribute(string factoryName)
        {
            _factoryName = factoryName;
        }

        public string FactoryName
        {
            get
            {
                return _factoryName;
            }
        }
    }
}
