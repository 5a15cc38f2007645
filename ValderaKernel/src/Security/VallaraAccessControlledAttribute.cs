/*
 * Marks a class, interface, method, property or field as access-controlled; the parameterless form
 * is active, and passing false marks it inactive.
 */
using System;

namespace Valdera.Kernel.Security
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface)]
    public sealed class VallaraAccessControlledAttribute : Attribute
    {
        private bool _isActive;

        public VallaraAccessControlledAttribute() : this(true)
        { }

        public VallaraAccessControlledAttribute(bool isActive)
        {
            _isActive = isActive;
        }

        public bool IsActive
        {
            get { return _isActive; }
        }
    }
}
