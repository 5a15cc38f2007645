using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Dynamic ReadOnly attribute for user interface domain properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class DynamicReadOnlyAttribute : DynamicAttribute
    {
        #region Constructors

        /// <summary>
        /// Constructor for simple mode of dynamic attribute.
        /// </summary>
        public DynamicReadOnlyAttribute()
        {
        }

        /// <summary>
        /// Constructor for dynamic attribute.
        /// </summary>
        /// <param name="propertyNames">A list of properties that are checked at runtime
        /// to determine the semantics of this attribute.  Each property should be a
        /// bool.  For instance, the dynamic ReadOnly attribute might
        /// be defined as:
        /// 
        /// [DynamicReadOnly("MyReadOnly");
        /// 
        /// Otherwise the semantics of this attribute because of the actual attribute
        /// value are not modified.  This allows for additional semantics of 'dynamic'-ness
        /// depending on how the property is used.  If the property name begins with '!', it
        /// is negated (logical not).  If any of the specified properties evaluates to
        /// true, then the attribute is considered enabled.  Therefore they are ORed together.</param>
        public DynamicReadOnlyAttribute(params string[] propertyNames)
            : base(propertyNames)
        {
        }

        /// <summary>
        /// Constructor for dynamic attribute.
        /// </summary>
        /// <param name="isDynamic">Must be true to indicate that this is a dynamic
        /// attribute</param>
        public DynamicReadOnlyAttribute(bool isDynamic)
            : base(isDynamic)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns 'ReadOnly'
        /// </summary>
        protected override string AttributeName
        {
            // Forms the convention suffix, so the default controlling property is
            // '[propertyName]IsReadOnly'.
            get { return "ReadOnly"; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Makes a runtime call to the propertyOwner object's controlling properties (this may
        /// result in an exception if a property isn't there) and returns whether any of them is enabled.
        /// </summary>
        /// <param name="propertyName">The property name to check.</param>
        /// <param name="propertyOwner">The object instance that owns the property.</param>
        /// <returns><b>true</b> or <b>false</b></returns>
        public bool IsReadOnly(string propertyName, object propertyOwner)
        {
            // Throws when a controlling property is missing or is not a bool, instead of returning
            // false.
            return IsEnabled(propertyName, propertyOwner);
        }
        #endregion Methods
    }
}
