/*
 * Names the data binding manager type to pair with a binding-object class.
 * GetDataBindingManagerTypeFromDboType reads it, and because it is not inherited, each subclass
 * must carry its own copy.
 */
using System;

namespace Valdera.Kernel.DataBinding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class VallaraDataBindingManagerTypeAttribute : Attribute
    {
        private System.Type _dataBindingManagerType;

        public VallaraDataBindingManagerTypeAttribute(System.Type dataBindingManagerType)
        {
            _dataBindingManagerType = dataBindingManagerType;
        }

        /// <summary>
        /// Type de VallaraDataBindingManager associé
        /// </summary>
        public System.Type DataBindingManagerType
        {
            get
            {
                return _dataBindingManagerType;
            }
        }
    }
}
