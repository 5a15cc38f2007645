using System;
using System.Reflection;

namespace Sage.Shared.Core
{
    /// <summary>
    /// Base class for common features of dynamic attributes.  You can inherit from
    /// this class to implement the important methods of a dynamic attribute.
    /// </summary>
    public abstract class DynamicAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Null when a parameterless or bool constructor was used; IsEnabled then falls back to the
        /// '[propertyName]Is[AttributeName]' convention.
        /// </summary>
        private string[] _propertyNames;
        /// <summary>
        /// Set to true by the params constructor, so attributes given property names always report
        /// IsDynamic; the parameterless constructor chains through this(null) into that constructor
        /// as well.
        /// </summary>
        private bool _isDynamic;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor, for use when the semantics of the derived attribute care only
        /// about the name of the property it is placed on.
        /// </summary>
        protected DynamicAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor, for a completely dynamic attribute where the semantics of the
        /// property can only be determined by the owner instance.
        /// </summary>
        /// <param name="isDynamic">Must be true to indicate that this is a dynamic
        /// attribute</param>
        protected DynamicAttribute(bool isDynamic)
        {
            _isDynamic = isDynamic;
        }

        /// <summary>
        /// Constructor, for use when the semantics of this attribute are determined
        /// by various additional attributes or properties in the dynamic case.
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
        protected DynamicAttribute(params string[] propertyNames)
            : this(true)
        {
            // An empty array is handled the same as null by IsEnabled, so [DynamicReadOnly()] with
            // no names uses the naming convention.
            _propertyNames = propertyNames;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the optional array of property names specified in the constructor.
        /// </summary>
        protected string[] PropertyNames
        {
            get { return _propertyNames; }
        }

        /// <summary>
        /// Gets whether or not this attribute instance was declared as a
        /// dynamic attribute.
        /// </summary>
        public bool IsDynamic
        {
            get { return _isDynamic; }
        }

        /// <summary>
        /// Must return the name of the attribute (e.g. 'ReadOnly').
        /// </summary>
        protected abstract string AttributeName { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads, at runtime, the bool properties named in the constructor on the propertyOwner
        /// object (or the property '[propertyName]Is[AttributeName]' when no names were given)
        /// and returns true if any of them evaluates to true.
        /// </summary>
        /// <param name="propertyName">The property name to check.</param>
        /// <param name="propertyOwner">The object instance that owns the property.</param>
        /// <returns><b>true</b> or <b>false</b></returns>
        protected bool IsEnabled(string propertyName, object propertyOwner)
        {
            string[] list;
            if( PropertyNames == null || PropertyNames.Length == 0 )
            {
                // For example, property "Amount" with AttributeName "ReadOnly" reads a bool
                // property named "AmountIsReadOnly" on the owner.
                list = new string[] { propertyName + "Is" + AttributeName };
            }
            else
            {
                list = PropertyNames;
            }

            string name;
            foreach( string s in list )
            {
                bool flag;
                // A leading '!' is stripped and the value is inverted, so "!IsLocked" is enabled
                // when IsLocked is false.
                if( s.StartsWith("!") )
                {
                    flag = true;
                    name = s.Substring(1);
                }
                else
                {
                    flag = false;
                    name = s;
                }

                // propertyOwner must not be null; GetType is called on it for every name in the
                // list.
                Type type = propertyOwner.GetType();
                PropertyInfo prop = null;
                // Walking base types explicitly finds private properties declared on ancestors,
                // which GetProperty with NonPublic does not return from a derived type.
                while( prop == null && type != null )
                {
                    prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    type = type.BaseType;
                }

                if( prop == null )
                {
                    // A missing controlling property is a configuration error and is always raised
                    // rather than treated as false.
                    throw new Exception("Property '" + name + "' is missing on type '" + propertyOwner.GetType().FullName + "' to determine the '" + AttributeName + " status of property '" + propertyName + "'");
                }

                // The controlling property must be a bool; any other type makes this cast throw.
                bool isEnabled = (bool)prop.GetValue(propertyOwner, null);
                if( flag )
                {
                    isEnabled = ! isEnabled;
                }

                // Names are ORed with a short circuit: the first enabled name returns, so later
                // names are not read and a later missing property goes unreported.
                if( isEnabled )
                {
                    return true;
                }
            }

            // Reached only when every listed property evaluated to false after negation.
            return false;
        }

        #endregion Methods
    }
}
