/*
 * Describes one bindable field by merging two sources. A VallaraProperty, when one is given,
 * answers the metadata questions; otherwise the component-model PropertyDescriptor or a fixed
 * default answers. The optional VallaraTransactable lets constraints, decimal scale, edit parsing
 * and variant numeric format depend on the bound object's current state. Read-only status and the
 * mandatory constraint are computed on first read and cached. Visibility, autopostback and the
 * enum data source are plain settable state.
 */
using System;
using System.Web.UI.Design;
using System.ComponentModel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.DataBinding
{
    /// <summary>
    /// VallaraDataBindingObject.GetFields creates one of these for each property of a binding
    /// object.
    /// </summary>
    public class VallaraDataSourceFieldSchema : IDataSourceFieldSchema
    {
        #region Attributes
        private VallaraProperty _vallaraProp;
        private PropertyDescriptor _baseDesc;
        private VallaraTransactable _transactable;
        /// <summary>
        /// Marks whether _isReadOnly holds a value, either copied from IsReadOnlyInCache or set by
        /// a caller.
        /// </summary>
        private bool _isReadOnlyInitialized = false;
        private bool _isReadOnly = false;
        /// <summary>
        /// Becomes true once the constraints have been searched for a mandatory element, so a
        /// search that found nothing is not repeated.
        /// </summary>
        private bool _checkMandatoryInConstraints = false;
        private VallaraValidateElement _mandatoryElement = null;
        private bool _isVisible = true;
        private bool _needAutoPostback = false;
        private VallaraEnumDataSource _enumDataSource = null;
        
        #endregion

        #region Constructor
        /// <summary>
        /// vallaraProp and transactable may be null. baseDesc is then the only source of type,
        /// name, display name and read-only state, so it must be non-null.
        /// </summary>
        public VallaraDataSourceFieldSchema(PropertyDescriptor baseDesc, VallaraProperty vallaraProp, VallaraTransactable transactable)
        {
            _vallaraProp = vallaraProp;
            _baseDesc = baseDesc;
            _transactable = transactable;
        }
        #endregion

        #region Basic Methods
        #region Methods
        public Type DataType
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.DataType;
                else
                    return _baseDesc.PropertyType;
            }
        }
        public string DisplayName
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.DisplayName;
                else
                    return _baseDesc.DisplayName;
            }
        }

        public bool Identity
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Identity;
                else
                    return false;
            }
        }

        public bool IsReadOnlyInCache
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.IsReadOnly;
                else
                    return _baseDesc.IsReadOnly;
            }
        }

        /// <summary>
        /// The first read copies IsReadOnlyInCache. A set overrides it for the life of this schema
        /// without changing the metadata.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (!_isReadOnlyInitialized)
                {
                    _isReadOnly = IsReadOnlyInCache;
                    _isReadOnlyInitialized = true;
                }
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                _isReadOnlyInitialized = true;
            }
        }


        public bool IsUnique
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.IsUnique;
                else
                    return false;
            }
        }

        /// <summary>
        /// Gives -1 when no Vallara property describes the field.
        /// </summary>
        public int Length
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Length;
                else
                    return -1;
            }
        }

        public string Name
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Name;
                else
                    return _baseDesc.Name;
            }
        }

        /// <summary>
        /// Without metadata a field counts as nullable.
        /// </summary>
        public bool Nullable
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Nullable;
                else
                    return true;
            }
        }

        public int Precision
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Precision;
                else
                    return 0;
            }
        }

        public bool PrimaryKey
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.PrimaryKey;
                else
                    return false;
            }
        }

        public int Scale
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.Scale;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Only a decimal domain with a bound object gives a scale, which the domain computes for
        /// that instance. Every other case gives -1.
        /// </summary>
        public int ScaleToUse
        {
            get
            {
                if (_vallaraProp != null && _transactable != null)
                {
                    VallaraDecimal.Domain d = _vallaraProp.Domain as VallaraDecimal.Domain;
                    if (d != null)
                        return d.GetScaleToUse(_transactable);
                }
                return -1;
            }
        }

        /// <summary>
        /// Built fresh on every read. With a bound object the instance adds its constraints,
        /// otherwise the declaring class does; without metadata the set is empty.
        /// </summary>
        public VallaraValidateConstraints Constraints
        {
            get
            {
                VallaraValidateConstraints constraints = new VallaraValidateConstraints();
                if (_vallaraProp != null)
                {
                    if (_transactable != null)
                    {
                        _transactable.AddPropertyConstraints(null, _vallaraProp.Expression, _vallaraProp.Name, constraints);
                    }
                    else
                    {
                        _vallaraProp.DeclaringClass.AddPropertyConstraints(null, null, _vallaraProp.Expression, _vallaraProp.Name, constraints);
                    }
                }
                return constraints;
            }
        }
        #endregion
        #region Edit methods
        /// <summary>
        /// Parses through the domain for this instance. Without metadata it falls back to
        /// Convert.ChangeType into DataType, so "12" becomes 12 for an int field.
        /// </summary>
        public object EditParse(string value)
        {
            if (_vallaraProp != null)
                return _vallaraProp.Domain.EditParse(_transactable, _vallaraProp.Name, value, null);
            else
                return System.Convert.ChangeType(value, DataType);
        }

        /// <summary>
        /// Formats through the domain. Without metadata Convert.ChangeType is used, which gives
        /// null for a null value.
        /// </summary>
        public string EditFormat(object value)
        {
            if (_vallaraProp != null)
                return _vallaraProp.Domain.EditFormat(value);
            else
                return (string)System.Convert.ChangeType(value, typeof(string));
        }
        #endregion
        #endregion

        #region DBMandatory methods
        public bool IsEnum
        {
            get
            {
                return (VallaraType.IsEnum(DataType));
            }
        }

        public bool IsDBMandatory
        {
            get
            {
                if (_vallaraProp != null)
                    return _vallaraProp.IsMandatory;
                else
                    return false;
            }
        }

        /// <summary>
        /// True only for string domains that are flagged as password.
        /// </summary>
        public bool IsPassWord
        {
            get
            {
                if (_vallaraProp != null && typeof(VallaraString.Domain).IsAssignableFrom(_vallaraProp.Domain.GetType()))
                    return (((VallaraString.Domain)_vallaraProp.Domain).IsPassword);
                else
                    return false;
            }
        }

        /// <summary>
        /// Without metadata the runtime type decides. A domain with a numeric edit format answers
        /// true. For a variant property, the answer comes from the domain of the variant the bound
        /// object currently holds, and is false when there is no such variant.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                if (_vallaraProp == null)
                {
                    return (VallaraType.IsNumeric(DataType));
                }
                else if (_vallaraProp.Domain.IsEditFormatNumeric)
                {
                    return true;
                }
                else if (_vallaraProp.DataType == typeof(VallaraVariant))
                {
                    if (_transactable != null && _vallaraProp.GetInstanceValue(_transactable) != null && ((VallaraVariant)(_vallaraProp.GetInstanceValue(_transactable))).DomainDescriptor != null)
                        return ((VallaraVariant)(_vallaraProp.GetInstanceValue(_transactable))).DomainDescriptor.DomainForRawValue.IsEditFormatNumeric;
                    else
                        return(false);
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// Returns the first Mandatory element of a freshly built Constraints set, or null.
        /// </summary>
        private VallaraValidateElement _initMandatoryElement()
        {
            foreach (VallaraValidateElement ele in Constraints)
            {
                if (ele.ValidationType == VallaraValidateElement.ValidationTypeEnum.Mandatory)
                {
                    return ele;
                }
            }
            return null;
        }

        public VallaraValidateElement MandatoryElement
        {
            get
            {
                // The search runs once, and the flag stops repeated scans when none was found.
                if (_mandatoryElement == null && _checkMandatoryInConstraints == false)
                {
                    _mandatoryElement = _initMandatoryElement();
                    _checkMandatoryInConstraints = true;
                }
                return _mandatoryElement;
            }
            set
            {
                // Replaces the cached element. Setting null before any read still lets the getter
                // search the constraints.
                _mandatoryElement = value;
            }
        }

        #endregion

        #region Visibility methods
            public bool IsVisible
            {
                get
                {
                    return (_isVisible);
                }
                set
                {
                    _isVisible = value;
                }
            }
        #endregion

        #region NeedAutoPostback methods
            public bool NeedAutoPostback
            {
                get
                {
                    return _needAutoPostback;
                }
                set
                {
                    _needAutoPostback = value;
                }
            }
        #endregion

        #region EnumDataSource
            /// <summary>
            /// This class only stores the value; callers set it.
            /// </summary>
            public VallaraEnumDataSource EnumDataSource
            {
                get
                {
                    return _enumDataSource;
                }
                set
                {
                    _enumDataSource = value;
                }
            }
        #endregion

        #region Domain
            /// <summary>
            /// Null without metadata, and FillBusinessObject then assigns the posted value without
            /// conversion.
            /// </summary>
            public VallaraDomain Domain
            {
                get
                {
                    if (_vallaraProp != null)
                        return _vallaraProp.Domain;
                    else
                        return null;
                }
            }
        #endregion
    }
}
