/*
 * Wraps one value together with the domain descriptor that governs it. Construction converts the
 * input through the descriptor's raw-value domain, unless the input is a script string (text
 * starting with '=' while the main manager allows scripts), which is kept verbatim. Typed
 * accessors first call CheckDomainType and then unbox Value, while AsRawValue and AsEditFormat
 * render the value as text. Equality uses the domain's CompareValues, and ordering compares raw
 * text. The nested Domain pairs a value property with a domain property of a class, and
 * RawValueDomain builds cached nullable string domains keyed by maximum length.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;


namespace Valdera.Kernel.Core
{
	[System.Diagnostics.DebuggerDisplay("{Value} ({DomainDescriptor})")]
	public class VallaraVariant : IFormattable, IComparable 
	{
		public static VallaraDomain DomainDescriptorDomain = VallaraInteger.NullableInt64Domain;

        private IVallaraDomainDescriptor _domainDescriptor;
        /// <summary>
        /// Holds either the converted value or, for a script, the original string. Like the
        /// descriptor, it is assigned only in the constructor, so a variant never changes after it
        /// is built; the New... methods return new variants instead.
        /// </summary>
        private object _value;

	    /// <summary>
	    /// Takes the default value of the descriptor's raw-value domain and still sends it through
	    /// the converting constructor below, so that default is converted like any other input.
	    /// </summary>
	    public VallaraVariant(IVallaraDomainDescriptor domainDescriptor)
            : this(domainDescriptor, domainDescriptor.DomainForRawValue.DefaultValue)
		{
		}


        /// <summary>
        /// Script strings are stored verbatim. Any other value goes through the domain conversion,
        /// and a failure is rethrown as VallaraException naming the value and the descriptor, with the
        /// cause kept as the inner exception.
        /// </summary>
        public VallaraVariant(IVallaraDomainDescriptor domainDescriptor, object value)
        {
            // This is set before the script test because _considerAsScript reads the descriptor to
            // reach the main manager.
            _domainDescriptor = domainDescriptor;
            if (_considerAsScript(value))
            {
                _value = value;
            }
            else
            {
                try
                {
                    // The descriptor must also be a VallaraTransactable. This cast is inside the try,
                    // so a failed cast is wrapped like a conversion error.
                    _value = domainDescriptor.DomainForRawValue.ConvertValue(domainDescriptor, value);
                }
                catch (Exception e)
                {
                    // A null value shows as empty text in this message, because string
                    // concatenation turns null into an empty string.
                    throw new VallaraException(e, "The value '" + value + "' is not compatible with the domain '"
                                              + domainDescriptor + "' : " + VallaraException.GetMessage(e));
                }
            }
        }



	    /// <summary>
	    /// Resolves the descriptor from its id through the manager's descriptor manager, then
	    /// converts the value as the two-argument constructor does.
	    /// </summary>
	    public VallaraVariant(VallaraMainManager mainManager, long domainDescriptorId, object value)
            : this(mainManager.DomainDescriptorManager.GetDomainDescriptor(domainDescriptorId), value)
		{
		}


        /// <summary>
        /// Parses user-entered text with this variant's descriptor, passing null for its first two
        /// arguments and collecting problems in errors. The result becomes a new variant with the
        /// same descriptor and this one is left unchanged. A parsed result that the domain cannot
        /// convert throws VallaraException from the constructor.
        /// </summary>
        public VallaraVariant NewVariantFromEditValue(string value, VallaraErrorContainer errors)
        {
            object val = DomainDescriptor.EditParse(null, null, value, errors);
            return new VallaraVariant(DomainDescriptor, val);
        }


        /// <summary>
        /// Builds a new variant that shares this descriptor; the value is converted exactly as in
        /// the constructor.
        /// </summary>
        public VallaraVariant NewVariantFromValue(object value)
        {
            return new VallaraVariant(DomainDescriptor, value);
        }


        /// <summary>
        /// Two variants match only when both descriptors are null or the two are equal. If either
        /// value is a script, the raw strings are compared, because a script holds no domain value.
        /// Otherwise the raw-value domain's CompareValues must return 0.
        /// </summary>
        public bool Equals(VallaraVariant variant)
        {
            if (variant == null)
                return false;
            if (DomainDescriptor == null)
            {
                if (variant.DomainDescriptor != null)
                    return false;
            }
            else
            {
                if (!DomainDescriptor.Equals(variant.DomainDescriptor))
                    return false;
            }
            if (_considerAsScript(variant.Value) || _considerAsScript(Value))
                return AsRawValue.Equals(variant.AsRawValue);
            else
                return DomainDescriptor.DomainForRawValue.CompareValues(_value, variant._value) == 0;
        }

        public IVallaraDomainDescriptor DomainDescriptor
        {
            get { return _domainDescriptor; }
        }


        public object Value
        {
            get { return _value; }
        }


        /// <summary>
        /// Gives the same text as AsRawValue, so a script variant prints its script string.
        /// </summary>
        public override string ToString()
        {
            return AsRawValue;
        }

		
		/// <summary>
		/// Ignores both arguments and always returns the descriptor's edit format of Value.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
	    	return AsEditFormat;
		}




        /// <summary>
        /// Throws when the descriptor's domain type differs from the expected one. The nullability
        /// test fires only when nullable is true and the descriptor's options say the domain is not
        /// nullable. Both false and null skip that test, so the non-nullable accessors rely on
        /// their own null check of Value.
        /// </summary>
        protected void CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum expectedDomainType, bool? nullable)
        {
            VallaraDomainDescriptorObject.DomainTypeEnum actualType = DomainDescriptor.DomainType;
            if (expectedDomainType != actualType)
                throw new VallaraException(VallaraCoreStrings.VariantsDomainTypeMismatch(actualType, expectedDomainType));
            if (nullable != null && (nullable == true && !DomainDescriptor.OptionsAsDictionnary.IsNullable))
                throw new VallaraException(VallaraCoreStringsBase.VariantsDomainIsNotNullable);
        }



	    public short AsInt16
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt16, false); 
                if (Value == null) throw new VallaraException(VallaraCoreStrings.VariantsUseNullableProperty("AsNullableInt16"));
                // Convert.ToInt16 accepts any convertible boxed number, whereas the other
                // accessors use unboxing casts that need the exact boxed type.
                return Convert.ToInt16(Value);
            }
        }


	    public short? AsNullableInt16
        {

            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt16, true);
                return (Value == null) ? null : Convert.ToInt16(Value);
            }

        }


        public int AsInt32
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt32, false);
                if (Value == null) throw new VallaraException(VallaraCoreStrings.VariantsUseNullableProperty("AsNullableInt32"));
                // This is an unboxing cast, so Value must hold exactly a boxed int; any other
                // boxed type throws InvalidCastException.
                return (int) Value;
            }
        }


	    public int? AsNullableInt32
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt32, true);
                return (Value == null) ? null : (int?) Value;
            }
        }


	    public long AsInt64
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt64, false);
                if (Value == null) throw new VallaraException(VallaraCoreStrings.VariantsUseNullableProperty("AsNullableInt64"));
                return (long) Value;
            }
        }


	    public long? AsNullableInt64
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantInt64, true);
                return (Value == null) ? null : (long?) Value;
            }
        }


	    public decimal AsDecimal
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantDecimal, false);
                if (Value == null) throw new VallaraException(VallaraCoreStrings.VariantsUseNullableProperty("AsNullableDecimal"));
                return (decimal) Value;
            }
        }


	    public decimal? AsNullableDecimal
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantDecimal, true);
                return (Value == null) ? null : (decimal?) Value;
            }
        }


	    public string AsString
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantString, false);
                // There is no null check here, so a null value comes back as null instead of
                // throwing.
                return (string) Value;
            }
        }


	    public bool AsBoolean
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantBoolean, false); 
                if (Value == null) throw new VallaraException(VallaraCoreStrings.VariantsUseNullableProperty("AsNullableBoolean"));
                return (bool) Value;
            }
        }


	    public bool? AsNullableBoolean
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantBoolean, true);
                return (Value == null) ? null : (bool?) Value;
            }
        }


	    public T AsEnum<T>() where T : struct
        {
            CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantEnumeration, false);
            VallaraCore.Assert(typeof (T).IsEnum);
            // Requires T's full name to equal the enum type name stored in the descriptor's
            // options, so an enum with the same values but a different type is refused.
            VallaraCore.Assert(typeof (T).FullName == DomainDescriptor.OptionsAsDictionnary.EnumTypeName);
            return (T) Value;
        }


	    public T? AsNullableEnum<T>() where T : struct
        {
            CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantEnumeration, true);
            VallaraCore.Assert(typeof (T).IsEnum);
            return (T?) Value;
        }


	    public System.DateTime? AsDate
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantDate, null);
                // Passes null so nullability is not checked. The value must be a VallaraDate.
                return DateTime.VallaraDate.ToNullableDateTime((DateTime.VallaraDate) Value);
            }
        }

		
		public string AsEditFormat
		{
			get { return DomainDescriptor.EditFormat(Value); }
		}


        /// <summary>
        /// Script strings are returned as they are. Every other value is formatted by the raw-value
        /// domain, the same domain that converted it in the constructor.
        /// </summary>
        public string AsRawValue
        {
            get 
            {
                if (_considerAsScript(_value))
                    return (string) _value;
                else
                    return DomainDescriptor.DomainForRawValue.FormatValue(_value);
            }
        }


        public int ScaleForDecimalValue
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantDecimal, false);
                VallaraDecimal.Domain domain = (VallaraDecimal.Domain)DomainDescriptor.DomainForRawValue;
                // The cast above is expected to hold after the decimal type check. The scale is
                // read through the domain-parameter manager, reached from the descriptor's
                // identity manager, while precision below is read directly from the domain.
                return domain.GetScaleParameterValue(DomainDescriptor.IdentityManager.VallaraMainManager.DomainParameterValueManager);
                }
        }


        public int PrecisionForDecimalValue
        {
            get
            {
                CheckDomainType(VallaraDomainDescriptorObject.DomainTypeEnum.VariantDecimal, false);
                VallaraDecimal.Domain domain = (VallaraDecimal.Domain) DomainDescriptor.DomainForRawValue;
                return domain.Precision;
            }
        }


	    /// <summary>
	    /// Returns true only when a manager is given, it allows scripts for variants, and the value
	    /// is a non-empty string whose first character is '='. For example "=Total*2" counts as a
	    /// script, while "Total=2" and "" do not.
	    /// </summary>
	    public static bool ConsiderAsScript(VallaraMainManager manager, object value)
        {
            if (manager == null || !manager.ScriptsAllowedForVariants)
                return false;
            string sValue = value as string;
            return sValue != null && (sValue.Length >= 1 && sValue[0] == '=');
        }


        /// <summary>
        /// Without a descriptor there is no manager to ask, so no value counts as a script.
        /// </summary>
        private bool _considerAsScript(object value)
        {
            if (_domainDescriptor == null)
                return false;
            return ConsiderAsScript(_domainDescriptor.IdentityManager.VallaraMainManager, value);
        }


        /// <summary>
        /// Throws InvalidCastException when obj is not a VallaraVariant.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((VallaraVariant) obj);
        }


        /// <summary>
        /// Null sorts first. A null argument, or a null Value on the other side, makes this variant
        /// greater, and two null values are equal. Otherwise the result is the string comparison of
        /// the two AsRawValue texts; descriptors are not compared.
        /// </summary>
        public int CompareTo(VallaraVariant variant)
        {
            object thisValue = Value;
            if (variant == null)
                return 1;
            object otherValue = variant.Value;
            if (thisValue != null && otherValue == null)
                return 1;
            if (thisValue == null && otherValue != null)
                return -1;
            if (thisValue == null && otherValue == null)
                return 0;
            return AsRawValue.CompareTo(variant.AsRawValue);
        }


        /// <summary>
        /// Handles a null first argument: two nulls are equal, and a lone null first sorts lower. A
        /// null second argument reaches CompareTo, which returns 1.
        /// </summary>
        public static int Compare(VallaraVariant first, VallaraVariant second)
        {
            if (first == null && second == null)
                return 0;
            if (first == null && second != null)
                return -1;
            return first.CompareTo(second);
        }

        /// <summary>
        /// Pairs a value property and a domain property of a class, with one domain object per
        /// combination of class and property names.
        /// </summary>
        public class Domain : VallaraDomain
        {
            private VallaraProperty _valueProperty;
            private VallaraProperty _domainProperty;

            private Domain(VallaraClass type, VallaraProperty valueProperty, VallaraProperty domainProperty, string key)
                : base(VallaraTypeCode.Variant, typeof (VallaraVariant), key, true)
            {
                _valueProperty = valueProperty;
                _domainProperty = domainProperty;
            }

            public static VallaraVariant.Domain Make(VallaraClass type, VallaraProperty valueProperty, VallaraProperty domainProperty)
            {
                // The extra key text joins the class name and both property names with '/'; for
                // example class Order with properties Amount and AmountDomain gives
                // Order/Amount/AmountDomain. Lookup returns a domain already registered under this
                // key, otherwise a new one is built with it.
                string key = MakeKey(typeof (VallaraVariant), true, type.Name + "/" + valueProperty.Name + "/" + domainProperty.Name);
                VallaraVariant.Domain result = (VallaraVariant.Domain) Lookup(key);
                if (result == null)
                    result = new VallaraVariant.Domain(type, valueProperty, domainProperty, key);
                return result;
            }



            public VallaraProperty ValueProperty
            {
                get { return _valueProperty; }
            }


            public VallaraProperty DomainProperty
            {
                get { return _domainProperty; }
            }


            public override string GetSqlTypeString(PrinoraSqlDialect dialect)
            {
                throw new Exception("The method or operation is not implemented.");
            }


            public override object GetSqlValue(
                VallaraCache cache,
                PrinoraSqlDialect dialect,
                VallaraSqlResultSet rs,
                int colIndex
                )
            {
                throw new Exception("The method or operation is not implemented.");
            }


            public override object ParseValue(string val)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            /// <summary>
            /// Reference-equal values, including two nulls, are equal, and a lone null sorts first.
            /// Otherwise both must be VallaraVariant, and VallaraVariant.CompareTo decides.
            /// </summary>
            public override int CompareValues(object val1, object val2)
            {
                if (val1 == val2)
                    return 0;
                if (val1 == null)
                    return -1;
                if (val2 == null)
                    return 1;
                return ((VallaraVariant) val1).CompareTo((VallaraVariant) val2);
            }

            public override object ConvertValue(object val)
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }


        /// <summary>
        /// A nullable string domain with raw comparison, no character constraint and no password
        /// handling; instances differ only by maximum length.
        /// </summary>
        public class RawValueDomain : VallaraString.Domain
        {
            private const CmpEnum _cmp = CmpEnum.CmpRaw;
            private const CharConstraintEnum _charConstraint = CharConstraintEnum.None;
            private const bool _isPassword = false;
            private const bool _isNullable = true;

            private RawValueDomain(string key, int maxLength)
                : base(key, maxLength, _cmp, _charConstraint, _isPassword, _isNullable)
            {
            }

            protected internal static string MakeExtraKey(int maxLength)
            {
                // For example, a maximum length of 255 gives VariantValue255.
                return "VariantValue" + maxLength;
            }

            /// <summary>
            /// Reuses the domain registered under the key for this length if there is one,
            /// otherwise builds a new one.
            /// </summary>
            public static RawValueDomain Make(int maxLength)
            {
                string extraKey = MakeExtraKey(maxLength);
                string key = VallaraDomain.MakeKey(typeof (string), _isNullable, extraKey);
                VallaraDomain result = Lookup(key);
                if (result == null)
                    result = new RawValueDomain(key, maxLength);
                return (RawValueDomain) result;
            }
        }
	}
}
