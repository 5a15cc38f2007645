/*
 * Tags a property, at most once and inherited by overriding properties, with a Type that
 * ObjectType returns as given.
 */
namespace Valdera.Kernel.DataBinding
{
    using System;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class VallaraDataBindingLinkAttribute : Attribute
    {
        private Type _objectType;
        public VallaraDataBindingLinkAttribute(Type objectType)

        {
            _objectType = objectType;
        }

        public Type ObjectType
        {
            get{return _objectType;}
        }
    }
}
