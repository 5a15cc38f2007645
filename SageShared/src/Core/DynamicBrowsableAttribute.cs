using System;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Dynamic Browsable attribute for user interface domain properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public class DynamicBrowsableAttribute : DynamicAttribute
    {
        #region Constructors

        /// <summary>
        /// Constructor for dynamic attribute.
        /// </summary>
        /// <param name="propertyNames">A list of properties that are checked at runtime
        /// to determine the semantics of this attribute.  Each property should be a
        /// bool.  For instance, the dynamic browse attribute might
        /// be defined as:
        /// 
        /// [DynamicBrowsable("MyBrowsable");
        /// 
        /// Otherwise the semantics of this attribute because of the actual attribute
        /// value are not modified.  This allows for additional semantics of 'dynamic'-ness
        /// depending on how the property is used.  If the property name begins with '!', it
        /// is negated (logical not).  If any of the specified properties evaluates to
        /// true, then the attribute is considered enabled.  Therefore they are ORed together.</param>
        public DynamicBrowsableAttribute(params string[] propertyNames)
            : base(propertyNames)
        {
        }

        /// <summary>
        /// Constructor for simple mode of dynamic attribute.
        /// </summary>
        public DynamicBrowsableAttribute()
        {
        }

        /// <summary>
        /// Constructor for dynamic attribute.
        /// </summary>
        /// <param name="isDynamic">Must be true to indicate that this is a dynamic
        /// attribute</param>
        public DynamicBrowsableAttribute(bool isDynamic)
            : base(isDynamic)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns 'Browsable'
        /// </summary>
        protected override string AttributeName
        {
            // Forms the convention suffix, so the default controlling property is
            // '[propertyName]IsBrowsable'.
            get { return "Browsable"; }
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
        public virtual bool IsBrowsable(string propertyName, object propertyOwner)
        {
            // Virtual so a subclass can replace the runtime lookup; the base version throws when a
            // controlling property is missing or is not a bool.
            return IsEnabled(propertyName, propertyOwner);
        }
        #endregion Methods
    }
}
