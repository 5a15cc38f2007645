/*
 * Describes a value domain by a DomainType and an options string of key=value pairs joined by '|',
 * and turns the pair into a VallaraDomain that formats and parses edited values.
 * OptionsDictionnary converts between that string and typed option values with fallbacks.
 * MakeDomainForRawValue maps a type plus options to a concrete domain, which is cached per
 * instance and in a static table keyed by type and options text. EditFormat and EditParse pass
 * script values through and delegate other values to that domain. Builder edits a new or cloned
 * descriptor and submits it to the main manager.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using static Valdera.Kernel.Domains.VallaraCSharpEnum;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Collections;
using Sage.Shared.Core;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Meta
{
	#region class VallaraDomainDescriptorObject
	/// <summary>
	/// Describes a typed value domain by a DomainType plus options text, and hands out a shared
	/// VallaraDomain built from them for editing and parsing.
	/// </summary>
	[Serializable]
	public sealed class VallaraDomainDescriptorObject : VallaraBaseObject, IVallaraDomainDescriptor, VallaraTransactable, VallaraPropertyContainer, VallaraBindable, VallaraClassInstance, VallaraScriptable
	{
        #region Sous-classes

        #region enum DomainTypeEnum
        /// <summary>
        /// Stored as Int32 through the DomainType property, which casts the enum to and from int,
        /// so members keep their implicit values 0 to 7 and reordering or inserting members changes
        /// what stored values mean. Each member carries a resource ID for its display label.
        /// </summary>
        [EnumSqlType(typeof(Int32), ResourceManagerHolder = typeof(VallaraCoreStrings))]
        public enum DomainTypeEnum
        {
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantInt16")]
            VariantInt16,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantInt32")]
            VariantInt32,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantInt64")]
            VariantInt64,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantDecimal")]
            VariantDecimal,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantString")]
            VariantString,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantBoolean")]
            VariantBoolean,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantDate")]
            VariantDate,
            [VallaraResourceID(typeof(VallaraCoreStrings), "DomainType.VariantEnumeration")]
            VariantEnumeration,
        }
        #endregion

        #region class OptionsDictionnary
        /// <summary>
        /// Each setter stores the value's ToString text, and each getter re-parses it on every
        /// read. When the key is absent or its text does not parse, the getter falls back to a
        /// fixed default, so an unparsable entry behaves like a missing one.
        /// </summary>
        public class OptionsDictionnary : Dictionary<string, string>
        {
            /// <summary>
            /// Matches the shape of Int32.TryParse, Int64.TryParse and Boolean.TryParse so _parse
            /// can take them directly.
            /// </summary>
            private delegate bool TryParseDelegate<T>(string strToParse, out T result);

            private const string KEY_IntegerMinValue = "MinValue";
            private const string KEY_IntegerMaxValue = "MaxValue";
            private const string KEY_DecimalPrecision = "Precision";
            private const string KEY_DecimalScaleParameter = "ScaleParameter";
            private const string KEY_DecimalScale = "Scale";
            private const string KEY_StringMaxLength = "MaxLength";
            private const string KEY_StringIsPassword = "IsPassword";
            private const string KEY_IsNullable = "IsNullable";
            private const string KEY_EnumTypeName = "EnumTypeName";

            /// <summary>
            /// Returns the parsed value only when the key exists and the delegate succeeds; for
            /// example, with "MaxLength=abc" Int32.TryParse fails and StringMaxLength returns 100.
            /// </summary>
            private static T _parse<T>(OptionsDictionnary optionsDictionnary, string key, T defaultValue, TryParseDelegate<T> tryParseDelegate)
            {
                if (optionsDictionnary.ContainsKey(key))
                {
                    T result;
                    if (tryParseDelegate(optionsDictionnary[key], out result))
                        return result;
                }
                return defaultValue;
            }

            /// <summary>
            /// Always succeeds, so string options come back exactly as stored.
            /// </summary>
            private static bool _stringParse(string val, out string result)
            {
                result = val;
                return true;
            }

            public long IntegerMinValue
            {
                set { this[KEY_IntegerMinValue] = value.ToString(); }
                // Defaults to Int64.MinValue when absent, leaving the low end open.
                get { return _parseLong(this, KEY_IntegerMinValue, Int64.MinValue); }
            }

            public long IntegerMaxValue
            {
                set { this[KEY_IntegerMaxValue] = value.ToString(); }
                // Defaults to Int64.MaxValue - 1, not Int64.MaxValue, when absent.
                get { return _parseLong(this, KEY_IntegerMaxValue, Int64.MaxValue - 1); }
            }

            public string ScaleParameterName
            {
                set { this[KEY_DecimalScaleParameter] = value; }
                get { return _parseString(this, KEY_DecimalScaleParameter, null); }
            }

            public int DecimalPrecision
            {
                set { this[KEY_DecimalPrecision] = value.ToString(); }
                // An empty options string gives precision 8 here and scale 2 below.
                get { return _parseInt(this, KEY_DecimalPrecision, 8); }
            }

            public int DecimalScale
            {
                set { this[KEY_DecimalScale] = value.ToString(); }
                get { return _parseInt(this, KEY_DecimalScale, 2); }
            }

            public int StringMaxLength
            {
                set { this[KEY_StringMaxLength] = value.ToString(); }
                get { return _parseInt(this, KEY_StringMaxLength, 100); }
            }

            public bool StringIsPassword
            {
                // bool.ToString writes "True" or "False", which Boolean.TryParse reads back
                // regardless of case.
                set { this[KEY_StringIsPassword] = value.ToString(); }
                get { return _parseBool(this, KEY_StringIsPassword, false); }
            }

            public bool IsNullable
            {
                set { this[KEY_IsNullable] = value.ToString(); }
                get { return _parseBool(this, KEY_IsNullable, false); }
            }

            public string EnumTypeName
            {
                set { this[KEY_EnumTypeName] = value.ToString(); }
                get { return _parseString(this, KEY_EnumTypeName, null); }
            }

            private static string _parseString(OptionsDictionnary options, string key, string defaultValue)
            {
                return _parse<string>(options, key, defaultValue, _stringParse);
            }

            private static int _parseInt(OptionsDictionnary options, string key, int defaultValue)
            {
                return _parse<int>(options, key, defaultValue, Int32.TryParse);
            }

            private static long _parseLong(OptionsDictionnary options, string key, long defaultValue)
            {
                return _parse<long>(options, key, defaultValue, Int64.TryParse);
            }

            private static bool _parseBool(OptionsDictionnary options, string key, bool defaultValue)
            {
                return _parse<bool>(options, key, defaultValue, Boolean.TryParse);
            }

            /// <summary>
            /// Splits on '|' and then on '='. A later duplicate key overwrites an earlier one, text
            /// after a second '=' in one pair is dropped, and a pair with no '=' throws
            /// IndexOutOfRangeException. Null or empty input gives an empty dictionary. Keys and
            /// values therefore cannot contain '|' or '='. Example: "MinValue=0|MaxValue=10" yields
            /// two entries, and IntegerMaxValue then reads 10.
            /// </summary>
            public static OptionsDictionnary Parse(string strOptions)
            {
                OptionsDictionnary result = new OptionsDictionnary();
                if (!String.IsNullOrEmpty(strOptions))
                    foreach (string strOption in strOptions.Split('|'))
                    {
                        string[] strKeyValue = strOption.Split('=');
                        result[strKeyValue[0]] = strKeyValue[1];
                    }
                return result;
            }

            public string AsString
            {
                get
                {
                    // Joins entries as key=value with '|' between them, in the dictionary's
                    // enumeration order; for example, MinValue 0 and MaxValue 10 become
                    // "MinValue=0|MaxValue=10". Entries with a null value, such as a
                    // ScaleParameterName set to null, are left out, so they read back as absent.
                    string result = "";
                    foreach (KeyValuePair<string, string> strKeyValue in this)
                        if (strKeyValue.Value != null)
                        {
                            if (result.Length > 0)
                                result += "|";
                            result += strKeyValue.Key + "=" + strKeyValue.Value;
                        }
                    return result;
                }
            }
        }
        #endregion

        #region class Builder
        /// <summary>
        /// Edits one descriptor through the object-builder mechanism: either a fresh instance
        /// registered with this builder or an edit clone of an existing one, which Submit later
        /// hands to the main manager.
        /// </summary>
        public sealed class Builder : VallaraObjectBuilder, VallaraScriptable
        {
            private VallaraMainManager _mainManager;
            private IVallaraDomainDescriptor _domainDescriptor;

            /// <summary>
            /// With a null descriptor, a new instance is made through the world's descriptor
            /// factory, initialized with the context cache and this builder, and added to the
            /// builder. Otherwise the builder works on a copy from CloneForEdit.
            /// </summary>
            public Builder(VallaraMainManager mainManager, IVallaraDomainDescriptor domainDescriptor)
                : this(mainManager)
            {
                if (domainDescriptor == null)
                {
                    VallaraBaseObject mainManagerObject = (VallaraBaseObject)mainManager;
                    _domainDescriptor = (IVallaraDomainDescriptor)mainManagerObject.World.DomainDescriptorManagerFactory.DomainDescriptorFactory.NewInstance(mainManager);
                    ((VallaraBaseObject)_domainDescriptor).Init(mainManagerObject.BizlogContext.Cache, this);
                    Add(_domainDescriptor);
                }
                else
                    _domainDescriptor = (IVallaraDomainDescriptor)CloneForEdit(domainDescriptor);

            }
            /// <summary>
            /// Only stores the manager; DomainDescriptor stays null until Update is called.
            /// </summary>
            public Builder(VallaraMainManager mainManager)
                : base(mainManager)
            {
                _mainManager = mainManager;
            }

            public IVallaraDomainDescriptor DomainDescriptor
            {
                get { return _domainDescriptor; }
            }

            /// <summary>
            /// Returns whatever ProcessObjectBuilder returns for this builder; problems are
            /// reported into errors.
            /// </summary>
            public VallaraTransactable Submit(VallaraErrorContainer errors)
            {
                return _mainManager.ProcessObjectBuilder(this, errors, true);
            }

            /// <summary>
            /// Runs the base update first, then replaces the edited descriptor with a new clone of
            /// the one passed in.
            /// </summary>
            public void Update(IVallaraDomainDescriptor domainDescriptor)
            {
                base.Update(domainDescriptor);
                _domainDescriptor = (IVallaraDomainDescriptor)CloneForEdit(domainDescriptor);
            }
        }
        #endregion

        #region class Factory
        [Serializable]
        public sealed class Factory : VallaraDomainDescriptorModel
        {
            internal Factory(VallaraBaseWorld world)
                : base(world) { }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
            {
                return new VallaraDomainDescriptorObject(this, mainMng);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Shared by all instances and keyed by type plus options text, so equal descriptors reuse
        /// one VallaraDomain. Entries are never removed.
        /// </summary>
        private static Dictionary<string, VallaraDomain> _rawDomainsByKey = new Dictionary<string, VallaraDomain>();
        /// <summary>
        /// Per-instance cache of the built domain; null means it is not built yet or was dropped by
        /// a DomainType or Options change.
        /// </summary>
        private VallaraDomain _domainForRawValue;

        internal VallaraDomainDescriptorObject(Factory factory, VallaraMainManager mainMng)
            : base(factory, mainMng) { }

		private Factory _getFactory()
		{
			return (Factory)GetFactory();
		}

        public long Id
        {
            // Opens a PrinoraContext from the main manager for this single read and disposes it
            // afterwards.
            get { using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager)) return GetId(prinoraContext); }
            set
            {
                // Changing Id or Name resets the manager's descriptor cache only when the manager
                // is a VallaraDomainDescriptorManager; otherwise the reset is skipped.
                SetLongPropertyValue(_getFactory().IdProperty, value);
                (MainManager.DomainDescriptorManager as VallaraDomainDescriptorManager)?.ResetCache();
            }
        }

        internal long GetId(PrinoraContext context)
        {
            return LongPropertyValue(context, _getFactory().IdProperty);
        }

        public DomainTypeEnum DomainType
        {
            get { using (PrinoraContext prinoraContext = PrinoraContext.FromMainManager(MainManager)) return GetDomainType(prinoraContext); }
            set
            {
                SetIntPropertyValue(_getFactory().DomainTypeProperty, (int)value);
                _domainForRawValue = null;
            }
        }

        internal DomainTypeEnum GetDomainType(PrinoraContext context)
        {
            return (DomainTypeEnum)IntPropertyValue(context, _getFactory().DomainTypeProperty);
        }

        public string Name
        {
            get { return StringPropertyValue(_getFactory().NameProperty); }
            set
            {
                SetStringPropertyValue(_getFactory().NameProperty, value);
                (MainManager.DomainDescriptorManager as VallaraDomainDescriptorManager)?.ResetCache();
            }
        }

        public string Options
        {
            get { return StringPropertyValue(_getFactory().OptionsProperty); }
            set { SetStringPropertyValue(_getFactory().OptionsProperty, value); _domainForRawValue = null; ; }
        }

        public OptionsDictionnary OptionsAsDictionnary
        {
            // Parses Options afresh on every read, so changes to the returned dictionary take
            // effect only when it is assigned back. That assignment goes through the Options
            // setter and clears the cached domain.
            get { return OptionsDictionnary.Parse(Options); }
            set { Options = value.AsString; }
        }

        /// <summary>
        /// Built lazily on first access. A later DomainType or Options change clears it, so it is
        /// rebuilt on the next access.
        /// </summary>
        public VallaraDomain DomainForRawValue
        {
            get
            {
                if (_domainForRawValue == null)
                    _domainForRawValue = _getDomainForRawValue();

                return _domainForRawValue;
            }
        }

        /// <summary>
        /// The manager's descriptor cache is reset after every commit, whatever the transaction
        /// state.
        /// </summary>
        protected internal override void AfterCommit(StateEnum transactionState)
        {
            base.AfterCommit(transactionState);

            (this.MainManager.DomainDescriptorManager as VallaraDomainDescriptorManager)?.ResetCache();
        }

        /// <summary>
        /// Reference equality only: two descriptors with the same type and options are not equal
        /// here.
        /// </summary>
        public bool Equals(IVallaraDomainDescriptor domainDescriptor)
        {
            return this == (object)domainDescriptor;
        }

        /// <summary>
        /// A value the main manager treats as script comes back as the same string, unformatted.
        /// Enumerations get their localized label; the cast relies on MakeDomainForRawValue
        /// building a VallaraCSharpEnum domain for VariantEnumeration. Other types use the cached
        /// domain's own EditFormat.
        /// </summary>
        public string EditFormat(object val)
        {
            if (VallaraVariant.ConsiderAsScript(MainManager, val))
                return (string)val;
            else if (DomainType == DomainTypeEnum.VariantEnumeration)
                return ((Domains.VallaraCSharpEnum.Domain)DomainForRawValue).GetLocalizedLabel(val);
            else
                return DomainForRawValue.EditFormat(val);
        }

        /// <summary>
        /// Script text is returned as the raw string, so no domain parsing runs for it.
        /// </summary>
        public object EditParse(VallaraPropertyContainer obj, string propertyName, string val, Core.VallaraErrorContainer errors)
        {
            if (VallaraVariant.ConsiderAsScript(MainManager, val))
                return val;

            return DomainForRawValue.EditParse(obj, propertyName, val, errors);
        }

        private string _getDomainKeyForRawValue()
        {
            // Reparses Options and writes it back with AsString, so the key uses that rebuilt text
            // rather than the stored string.
            return _buildDomainKey(DomainType, OptionsAsDictionnary);
        }

        /// <summary>
        /// The enum prints by member name, so VariantString with "MaxLength=50" gives the key
        /// "VariantString:MaxLength=50".
        /// </summary>
        private static string _buildDomainKey(DomainTypeEnum domainType, OptionsDictionnary options)
        {
            return domainType + ":" + options.AsString;
        }

        internal static VallaraDomain MakeDomainForRawValue(DomainTypeEnum domainType, string options)
        {
            return MakeDomainForRawValue(domainType, OptionsDictionnary.Parse(options));
        }

        /// <summary>
        /// Each type reads only the options it uses, and VariantDate ignores them all. Missing keys
        /// fall back to the OptionsDictionnary defaults, so VariantDecimal with empty options gets
        /// precision 8, scale 2, not nullable and no scale parameter. String domains always use
        /// CmpUpper with no character constraint.
        /// </summary>
        internal static VallaraDomain MakeDomainForRawValue(DomainTypeEnum domainType, OptionsDictionnary options)
        {
            switch (domainType)
            {
                case DomainTypeEnum.VariantBoolean: return options.IsNullable ? VallaraBoolean.NullableDomain : VallaraBoolean.DefaultDomain;
                case DomainTypeEnum.VariantDate: return VallaraDate.DefaultDomain;
                case DomainTypeEnum.VariantDecimal: return VallaraDecimal.Domain.Make(options.DecimalPrecision, options.DecimalScale, options.IsNullable, options.ScaleParameterName);
                case DomainTypeEnum.VariantInt16: return VallaraInteger.Domain.MakeDomain(typeof(Int16), options.IntegerMinValue, options.IntegerMaxValue, options.IsNullable);
                case DomainTypeEnum.VariantInt32: return VallaraInteger.Domain.MakeDomain(typeof(Int32), options.IntegerMinValue, options.IntegerMaxValue, options.IsNullable);
                case DomainTypeEnum.VariantInt64: return VallaraInteger.Domain.MakeDomain(typeof(Int64), options.IntegerMinValue, options.IntegerMaxValue, options.IsNullable);
                case DomainTypeEnum.VariantString: return VallaraString.Domain.Make(options.StringMaxLength, VallaraString.Domain.CmpEnum.CmpUpper, VallaraString.Domain.CharConstraintEnum.None, options.StringIsPassword, options.IsNullable);
                // EnumTypeName must resolve through VallaraReflect; what happens when it is missing
                // depends on GetType and MakeDomain.
                case DomainTypeEnum.VariantEnumeration: return Domains.VallaraCSharpEnum.Domain.MakeDomain(VallaraReflect.GetType(options.EnumTypeName), options.IsNullable);
                // Reached by an int value outside the declared members, for example a stored 8
                // cast to DomainTypeEnum.
                default: throw new VallaraException("Invalid domain type : " + domainType);
            }
        }

        /// <summary>
        /// Lookup, build and insert all happen under one lock on the shared table, so concurrent
        /// callers asking for the same key get the same domain object. The lock stays held while
        /// MakeDomainForRawValue runs, including the type lookup for enumerations.
        /// </summary>
        private VallaraDomain _getDomainForRawValue()
        {
            lock (_rawDomainsByKey)
            {
                string domainKey = _getDomainKeyForRawValue();
                if (_rawDomainsByKey.ContainsKey(domainKey))
                    return _rawDomainsByKey[domainKey];

                VallaraDomain result = MakeDomainForRawValue(DomainType, OptionsAsDictionnary);
                _rawDomainsByKey[domainKey] = result;
                return result;
            }
        }
	}
	#endregion
}
