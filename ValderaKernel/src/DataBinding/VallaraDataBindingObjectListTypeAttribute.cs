/*
 * Holds the collection type that a data binding manager uses for its objects. It may appear once
 * per class and is not inherited by subclasses; the class only stores the type passed to its
 * constructor.
 */
using System;

namespace Valdera.Kernel.DataBinding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class VallaraDataBindingObjectListTypeAttribute : Attribute
    {
        private System.Type _dataBindingObjectListType;

        public VallaraDataBindingObjectListTypeAttribute(System.Type dataBindingObjectListType)
        {
            _dataBindingObjectListType = dataBindingObjectListType;
        }

        /// <summary>
        /// Type de collection utilisé par le VallaraDataBindingManager courant
        /// </summary>
        public System.Type DataBindingObjectListType
        {
            get
            {
                return _dataBindingObjectListType;
            }
        }
    }
}
