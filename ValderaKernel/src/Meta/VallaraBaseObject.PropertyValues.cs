/*
 * Gives VallaraBaseObject typed read and write accessors over its generic GetPropertyValue and
 * SetPropertyValue, along with validation, editability, constraint gathering, equality, hashing,
 * serialization and collection access. Much of the behaviour depends on _layer. Bizlog and Memory
 * get full handling, Proxy and Azure only log a warning for Validate and AddPropertyConstraints,
 * and any other layer throws a VallaraException. Typed getters pass the raw stored object through
 * a helper such as VallaraInteger, VallaraDecimal or VallaraBoolean to convert and unbox it, and
 * setters box through the same helper family. Overloads that take no PrinoraContext open one from
 * MainManager in a using block and delegate to the overload that takes a context, so that context
 * lasts only for the one call.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Money;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.VFile;
using System.Xml;

namespace Valdera.Kernel.Meta
{
    public abstract partial class VallaraBaseObject :
        VallaraKernelObject,
        VallaraTransactable,
        VallaraPropertyContainer,
        VallaraBindable,
        VallaraClassInstance,
        VallaraScriptable,
        ISerializable,
        IComparable
    {
        #region Context
        /// <summary>
        /// Deletes the objects held by the factory's vital properties. Every member of a
        /// collection-valued property is deleted, and so is the single object of a factory-typed
        /// property. It returns at once when the factory reports no vital sub-objects, and it skips
        /// vital properties of any other domain type.
        /// </summary>
        private void _deleteVitalSubObjects(PrinoraContext context)
        {
            Factory factory = GetFactory();
            if (!factory.VitalSubObjects) return;
            foreach (VallaraProperty property in factory.VitalProperties)
            {
                if (property.Domain is VallaraCollection.Domain)
                {
                    // The collection is read through the given context, so the reads and the
                    // deletes share one context.
                    foreach (VallaraBaseObject subObject in Context.CollectionPropertyValue(context, property))
                    {
                        subObject.Delete(context);
                    }
                }
                else if (property.Domain is Factory)
                {
                    // A null reference means there is no sub-object, so nothing is deleted for
                    // this property.
                    VallaraBaseObject subObject = (VallaraBaseObject)GetPropertyValue(context, property);
                    if (subObject != null) subObject.Delete(context);
                }
            }
        }

        public VallaraBaseWorld World
        {
            // The world comes from this object's factory rather than from the object itself.
            get { return GetFactory().WorldObject; }
        }
        #endregion

        #region Binding
        /// <summary>
        /// The identity manager is the context's own; it is exposed here without a wrapper.
        /// </summary>
        public IVallaraIdentityManager IdentityManager => Context.IdentityManager;

        /// <summary>
        /// Returns the human-readable description of this instance
        /// </summary>
        public string FriendlyName
        {
            // This is the ToString text, which is produced by the context.
            get { return ToString(); }
        }

        /// <summary>
        /// Return the identifier of this object in the Binding scope
        /// </summary>
        public object BindingKey
        {
            get { return _bindingKey; }
            // The key is stored as given, with no check for null or uniqueness.
            set { _bindingKey = value; }
        }
        #endregion

        #region Comparison
        public override int CompareTo(object obj)
        {
            // Ordering is left entirely to the context object; the base object adds no comparison
            // logic of its own.
            return Context.CompareTo(obj);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validates this <code>VallaraBaseObject</code>
        /// </summary>
        public void Validate(VallaraEvaluationContext evalContext, VallaraErrorContainer errors)
        {
            // Validation runs fully only in the Bizlog and Memory layers. In Bizlog the order is:
            // conflicts, slave objects (pass false), per-property rules, object rules, slave
            // objects again (pass true), then the deletion or mandatory-property check. The Memory
            // layer runs only the property rules and ValidateRules. All findings go into the
            // caller's error container rather than being thrown.
            if (_layer == LayerEnum.Bizlog || _layer == LayerEnum.Memory)
            {
                PrinoraContext context = null;
                if (_layer == LayerEnum.Bizlog)
                {
                    // A PrinoraContext is created only for the Bizlog layer and disposed at the
                    // end of this branch.
                    context = PrinoraContext.FromMainManager(MainManager);
                    BizlogContext.CheckConflicts(context, errors);
                    // Slave objects are validated only when the world is not in scope mode. The
                    // call is made twice, once before the property rules with false and once after
                    // ValidateRules with true.
                    if (!World.UseScopeMode)
                        GetCacheMappingContext(ObjectBuilder).
                            ValidateSlaveObjects(this, evalContext, errors, false);
                }
                // In the Memory layer context is still null here, so each property's rules receive
                // a null context.
                foreach (var property in GetFactory().Properties)
                    property.ValidateRules(context, this, errors);
                ValidateRules(errors);
                if (_layer == LayerEnum.Bizlog)
                {
                    if (!World.UseScopeMode)
                        GetCacheMappingContext(ObjectBuilder).
                            ValidateSlaveObjects(this, evalContext, errors, true);

                    var bizlogContext = BizlogContext;
                    // A deleted object reports an error only when it was cloned from an object
                    // that is itself deleted. The message text comes from the world's error
                    // message provider.
                    if (bizlogContext.TransactionState == StateEnum.Deleted)
                    {
                        if (bizlogContext.ClonedFrom != null &&
                            bizlogContext.ClonedFrom.BizlogContext.TransactionState == StateEnum.Deleted)
                        {
                            errors.AddError(this, "", World.ErrorMessageProvider.
                                                          ObjectDeletedOnServer(this));
                        }
                    }
                    else
                    {
                        // Mandatory properties are checked for every transaction state except
                        // Deleted and Forgotten.
                        if (bizlogContext.TransactionState != StateEnum.Forgotten)
                            _checkMandatoryProperties(context, errors);
                    }
                }
                if (context != null) context.Dispose();
            }
            else if (_layer == LayerEnum.Proxy) VallaraLog.Warning("NIY", "Validate not implemented");
            else if (_layer == LayerEnum.Azure) VallaraLog.Warning("NIY", "Validate not implemented");
            else throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(_layer));
        }
        #endregion

        #region Editability
        /// <summary>
        /// Indicates if any property of this instance can be edited 
        /// </summary>
        public bool IsEditable
        {
            get
            {
                // Memory objects are always editable. Objects in any other layer are editable only
                // while an ObjectBuilder is present.
                if (Layer == LayerEnum.Memory) return true;
                else return ObjectBuilder != null;
            }
        }

        /// <summary>
        /// Indicates if the property named <code>propertyName</code> can be edited
        /// </summary>
        public bool IsPropertyEditable(string propertyName)
        {
            // The checks run in a fixed order and the first match decides. Memory gives true, a
            // non-editable object gives false, and a new object whose factory does not use a Guid
            // primary key gives true for every property, key parts included. After that an unknown
            // name gives true, a read-only property gives false, a primary-key part gives false,
            // and anything else gives true. For example, a key property is editable on such a new
            // object but not once it exists.
            if (Layer == LayerEnum.Memory) return true;
            else if (!IsEditable) return false;
            else
            {
                if (IsNew && !GetFactory().UseGuidAsPK)
                {
                    //Allow to edit all prop for a new SuperType instance
                    return true;
                }

                var property = GetFactory().GetPropertyByName(propertyName);
                // A name the factory does not know is reported as editable rather than rejected.
                if (property == null)
                {
                    return true;
                }
                else if (property.IsReadOnly) return false;
                else if (property.BelongsToPrimaryKey)
                {
                    return false;
                }
                else return true;
            }
        }
        #endregion

        #region Constraints
        /// <summary>
        /// Returns a <code>VallaraValidateConstraints</code> of this instance
        /// </summary>
        public VallaraValidateConstraints GetPropertyConstraints(PrinoraContext context)
        {
            // One constraints object collects the entries from every property's domain. The
            // context's expression context is passed, no expression is passed, and each property's
            // own name is used as the binding name.
            VallaraValidateConstraints constraints = new VallaraValidateConstraints();
            foreach (VallaraProperty property in GetFactory().Properties)
            {
                property.Domain.AddPropertyConstraints(context.ExpressionContext, this, null, property.Name, constraints);
            }
            return constraints;
        }


        /// <summary>
        /// Adds constraining into constraints object for evaluation of expression
        /// </summary>
        public void AddPropertyConstraints(VallaraEvaluationContext evalContext, VallaraExpression expression, string bindingName, VallaraValidateConstraints constraints)
        {
            if (_layer == LayerEnum.Bizlog || _layer == LayerEnum.Memory)
            {
                // The factory is frozen before its constraints are read. Factory constraints are
                // then added first and the expression's edit constraints after, all into the
                // caller's constraints object.
                Factory factory = GetFactory();

                // Charge les proprietes 
                factory.Freeze();
                
                if (factory != null)
                    factory.AddPropertyConstraints(evalContext, this, expression, bindingName, constraints);

                // Without an expression, only the factory's constraints are collected.
                if (expression != null) 
                    expression.AddEditConstraints(evalContext, this, bindingName, constraints);

            }
            else if (_layer == LayerEnum.Proxy) VallaraLog.Warning("NIY", "AddPropertyConstraints not implemented");
            else if (_layer == LayerEnum.Azure) VallaraLog.Warning("NIY", "AddPropertyConstraints not implemented");
            else throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(_layer));
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Objects whose factory stands for a value write nothing into the SerializationInfo. Every
        /// other object is serialized as a remote reference built from the context's resolver id
        /// and RemoteKey, not as its property data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Factory factory = GetFactory();
            if (factory.StandsForValue) return;
            VallaraRemoteReference.FillSerializationInfo(info, Context.SerializationResolverId, RemoteKey);
        }

        #endregion
        #region Comparison
        /**
        * ***** Comparison  *****
        */
        /// <summary>
        /// Determines whether the current Object is equal to Object given.
        /// </summary>
        /// <param name="obj">The Object given to compare with the current one.</param>
        /// <returns>
        /// 			<c>true</c> if given instance is equal to the current one, <em>false</em> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality depends on the layer. Bizlog defers to the base class, and Azure defers to
            // the context. Proxy requires the same factory, remote keys equal under
            // VallaraCore.AreEqual, and the same mapping context. Memory requires the same factory
            // and then passes the other object itself to the context's Equals.
            if (_layer == LayerEnum.Bizlog) return base.Equals(obj);
            else if (_layer == LayerEnum.Proxy)
            {
                var otherInstance = obj as VallaraBaseObject;
                // Objects that are not VallaraBaseObject, null included, are never equal to a
                // proxy.
                if (otherInstance == null) return false;
                else if (otherInstance.GetFactory() != GetFactory()) return false;
                else if (!VallaraCore.AreEqual(otherInstance.ProxyContext.RemoteKey, ProxyContext.RemoteKey)) return false;
                    // ReSharper disable once ConvertIfStatementToReturnStatement
                else if (ProxyContext.MappingContext != otherInstance.ProxyContext.MappingContext) return false;
                else return true;
            }
            else if (_layer == LayerEnum.Memory)
            {
                var otherInstance = obj as VallaraBaseObject;
                if (otherInstance == null) return false;
                else if (otherInstance.GetFactory() != GetFactory()) return false;
                else return _context.Equals(obj);
            }
            else if (_layer == LayerEnum.Azure)
            {
                return _context.Equals(obj);
            }
            else throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(_layer));
        }
        /// <summary>
        /// Serves as a hash function for this object type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash code follows the same layer split as Equals so that objects that are equal
            // hash alike. Proxy hashes the remote key, and Memory and Azure hash the context.
            if (_layer == LayerEnum.Bizlog) return base.GetHashCode();
            else if (_layer == LayerEnum.Proxy)
            {
                VallaraRemoteKey remoteKey = ProxyContext.RemoteKey;
                if (remoteKey == null)
                {
                    // A proxy with no remote key yet falls back to the base hash code.
                    return base.GetHashCode();
                }
                else return remoteKey.GetHashCode();
            }
            else if (_layer == LayerEnum.Memory)
            {
                return _context.GetHashCode();
            }
            else if (_layer == LayerEnum.Azure)
            {
                return _context.GetHashCode();
            }
            else throw new VallaraException(VallaraMetaStrings.InvalidBaseObjectLayer(_layer));
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Returns a string representation of this instance
        /// </summary>
        public override string ToString()
        {
            // The text is produced by the context, and FriendlyName returns this same string.
            return Context.ToString();
        }
        #endregion

        /// <summary>
        /// Every overload in this file that opens its own PrinoraContext builds it from this
        /// manager.
        /// </summary>
        public VallaraMainManager MainManager => ProtectedMainManager;

        /// <summary>
        /// Subclasses may override this to supply another manager; by default it is the context's
        /// DefaultMainManager.
        /// </summary>
        protected virtual VallaraMainManager ProtectedMainManager => Context.DefaultMainManager;

        #region Properties
        #region VFile
        /// <summary>
        /// Return the <code>PrinoraVFile</code> associated to this object
        /// </summary>
        protected internal PrinoraVFile VFilePropertyValue(VallaraProperty property,
                                                       VallaraProperty propFilePath, VallaraProperty propDateCreate)
        {
            // The VFile is created on first access and stored as the raw value, so later calls
            // return the same instance. This path reads and writes raw values through _context
            // instead of going through GetPropertyValue and SetPropertyValue.
            PrinoraVFile result = _context.ReadRawValue(property) as PrinoraVFile;
            if (result == null)
            {
                result = PrinoraVFile.Create(this, property, propFilePath, propDateCreate);
                _context.WriteRawValue(property, result);
            }
            return result;
        }
        #endregion
        #region Boolean
        // Because the C# unboxing cast is very loose, the values coming from the DB may not be boolean
        // We decided here to generate an exception in that case.
        protected static bool UnboxBooleanPropertyValue(object valAsObject)
        {
            return VallaraBoolean.Unbox(valAsObject);
        }

        protected internal bool? NullableBooleanPropertyValue(VallaraProperty prop)
        {
            // A stored null becomes a null bool? here, while BooleanPropertyValue hands the raw
            // value straight to VallaraBoolean.Unbox.
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return UnboxBooleanPropertyValue(val);
        }

        protected internal bool BooleanPropertyValue(VallaraProperty property) {
    return UnboxBooleanPropertyValue(GetPropertyValue(property));
        }

        protected internal void SetBooleanPropertyValue(VallaraProperty property, bool val)
        {
            // Booleans are stored in the form made by VallaraBoolean.Box, which is the counterpart
            // of the Unbox used by the getters.
            SetPropertyValue(property,VallaraBoolean.Box(val));
        }

        protected internal void SetBooleanPropertyValue(VallaraProperty prop, bool? val)
        {
            // A missing value is stored as null, not as false. The nullable setters for the other
            // types in this file follow the same pattern.
            if (val.HasValue) SetBooleanPropertyValue(prop, val.Value);
            else SetPropertyValue(prop, null);
        }
        #endregion

        #region Character
        protected internal char CharacterPropertyValue(VallaraProperty property)
        {
            // This is a plain unboxing cast, so the stored object must be a boxed char; a null or
            // any other type throws.
            return (char)GetPropertyValue(property);
        }

        protected internal void SetCharacterPropertyValue(VallaraProperty property, char character)
        {
            SetPropertyValue(property, character);
        }
        #endregion

        #region Bytes
        protected internal byte[] BytesPropertyValue(VallaraProperty property)
        {
            // This is a reference cast, so a stored null comes back as null and any other type
            // throws InvalidCastException.
            return (byte[])GetPropertyValue(property);
        }

        protected internal void SetBytesPropertyValue(VallaraProperty property, byte[] bytes)
        {
            SetPropertyValue(property, bytes);
        }
        #endregion
        #region String
        protected internal string StringPropertyValue(VallaraProperty property)
        {
            // This is a direct cast with no conversion; a stored null gives null.
            return (string)GetPropertyValue(property);
        }

        protected internal void SetStringPropertyValue(VallaraProperty property, string val)
        {
            SetPropertyValue(property, val);
        }
        #endregion
        #region Amount
        protected internal VallaraAmount AmountPropertyValue(VallaraProperty property)
        {
            // The amount wraps the decimal value together with this object, so it goes through the
            // same decimal conversion as DecimalPropertyValue.
            return new VallaraAmount(DecimalPropertyValue(property), this);
        }

        protected internal void SetAmountPropertyValue(VallaraProperty property,
            VallaraAmount amount)
        {
            // Only DecimalValue is stored, and it goes through SetDecimalPropertyValue, so the
            // domain's scale rounding applies to amounts too.
            SetDecimalPropertyValue(property, amount.DecimalValue);
        }
        #endregion
        #region Byte
        private static byte _unboxBytePropertyValue(object valAsObject)
        {
            // The byte and nullable-byte getters both route through this helper.
            return VallaraInteger.UnboxByte(valAsObject);
        }

        protected internal byte? NullableBytePropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return _unboxBytePropertyValue(val);
        }

        protected internal byte BytePropertyValue(VallaraProperty property)
        {
            return _unboxBytePropertyValue(GetPropertyValue(property));
        }

        protected internal void SetBytePropertyValue(VallaraProperty property, byte val)
        {
            // Bytes are stored boxed as int, which is why reads go through VallaraInteger.UnboxByte
            // rather than a direct cast.
            SetPropertyValue(property, VallaraInteger.BoxByteAsInt(val));
        }

        protected internal void SetBytePropertyValue(VallaraProperty prop, byte? val)
        {
            if (val.HasValue) SetBytePropertyValue(prop, val.Value);
            else SetPropertyValue(prop, null);
        }
        #endregion
        #region Long
        private static long _unboxLongPropertyValue(object valAsObject)
        {
            return VallaraInteger.UnboxLong(valAsObject);
        }

        protected internal long? NullableLongPropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return _unboxLongPropertyValue(val);
        }
        /// <summary>
        /// Returns the value of the Long attribute named <code>name</code>
        /// </summary>
        protected internal long LongPropertyValue(VallaraProperty property)
        {
            // Opens a context from MainManager, reads through the overload that takes a context,
            // and disposes the context once the value is returned.
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                return LongPropertyValue(context, property);
            }
        }

        internal long LongPropertyValue(PrinoraContext context, VallaraProperty property)
        {
            // Context-aware callers such as SetVariantPropertyValue use this overload to avoid
            // opening a second context.
            return _unboxLongPropertyValue(GetPropertyValue(context, property));
        }

        protected internal void SetLongPropertyValue(VallaraProperty property, long val)
        {
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                // Longs are stored in the form made by VallaraInteger.BoxLong, which UnboxLong
                // reverses.
                SetPropertyValue(context, property, VallaraInteger.BoxLong(val));
            }
        }
        protected internal void SetLongPropertyValue(PrinoraContext context, VallaraProperty property, long val)
        {
            SetPropertyValue(context, property, VallaraInteger.BoxLong(val));
        }

        protected internal void SetLongPropertyValue(VallaraProperty prop, long? val)
        {
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                // The nullable path also runs inside one context, and a null value stores null.
                SetLongPropertyValue(context, prop, val);
            }
        }

        internal void SetLongPropertyValue(PrinoraContext context, VallaraProperty prop, long? val)
        {
            // This context-aware overload is the one the variant setters use to write the domain
            // id.
            if (val.HasValue) SetLongPropertyValue(context, prop, val.Value);
            else SetPropertyValue(context, prop, null);
        }

        #endregion
        #region DateTime
        #region Timestamp
        public VallaraTimestamp TimestampPropertyValue(VallaraProperty property)
        {
            return (VallaraTimestamp)GetPropertyValue(property);
        }

        /// <summary>
        /// Stored as given, with no boxing or conversion.
        /// </summary>
        public void SetTimestampPropertyValue(VallaraProperty property, VallaraTimestamp val)
        {
            SetPropertyValue(property, val);
        }
        #endregion
        #region Time
        protected internal VallaraTime TimePropertyValue(VallaraProperty property)
        {
            return (VallaraTime)GetPropertyValue(property);
        }

        protected internal void SetTimePropertyValue(VallaraProperty property, VallaraTime val)
        {
            SetPropertyValue(property, val);
        }
        #endregion

        #region Date
        protected internal VallaraDate DatePropertyValue(VallaraProperty property)
        {
            return (VallaraDate)GetPropertyValue(property);
        }

        protected internal void SetDatePropertyValue(VallaraProperty property, VallaraDate val)
        {
            SetPropertyValue(property, val);
        }
        #endregion
        #region Duration
        protected internal VallaraDuration DurationPropertyValue(VallaraProperty property)
        {
            return (VallaraDuration)GetPropertyValue(property);
        }

        protected internal void SetDurationPropertyValue(VallaraProperty property, VallaraDuration val)
        {
            SetPropertyValue(property, val);
        }
        #endregion
        #endregion
        #region Int
        protected static int UnboxIntPropertyValue(object valAsObject)
        {
            // The value is first converted by VallaraInteger.TryConvert and then unboxed. When
            // conversion fails a VallaraException carrying the value's text is thrown rather than
            // an InvalidCastException.
            if (VallaraInteger.TryConvert(valAsObject, out object convertedVal))
            {
                return VallaraInteger.Unbox(convertedVal);
            }
            else throw new VallaraException("unable to unbox int property value:" + valAsObject);
        }

        protected internal int? NullableIntPropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return UnboxIntPropertyValue(val);
        }

        /// <summary>
        /// Returns the value of the Long attribute named <code>name</code>
        /// </summary>
        protected internal int IntPropertyValue(VallaraProperty property)
        {
            // Like LongPropertyValue, this opens and disposes a context around a single read.
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                return IntPropertyValue(context, property);
            }
        }

        internal int IntPropertyValue(PrinoraContext context, VallaraProperty property)
        {
            return UnboxIntPropertyValue(GetPropertyValue(context, property));
        }

        protected internal void SetIntPropertyValue(VallaraProperty property, int val)
        {
            // Ints are stored in the form made by VallaraInteger.Box.
            SetPropertyValue(property, VallaraInteger.Box(val));
        }

        protected internal void SetIntPropertyValue(VallaraProperty prop, int? val)
        {
            if (val.HasValue) SetIntPropertyValue(prop, val.Value);
            else
            {
                SetPropertyValue(prop, null);
            }
        }
        #endregion
        #region Short
        private static short _unboxShortPropertyValue(object valAsObject)
        {
            // The value is unboxed through the integer helper and then narrowed to short with an
            // explicit cast.
            return (short)VallaraInteger.Unbox(valAsObject);
        }

        protected internal short? NullableShortPropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return _unboxShortPropertyValue(val);
        }

        protected internal short ShortPropertyValue(VallaraProperty property)
        {
            return _unboxShortPropertyValue(GetPropertyValue(property));
        }

        protected internal void SetShortPropertyValue(VallaraProperty property, short val)
        {
            // Shorts are stored through VallaraInteger.Box, the same helper used for ints.
            SetPropertyValue(property, VallaraInteger.Box(val));
        }

        protected internal void SetShortPropertyValue(
            VallaraProperty prop, short? val)
        {
            if (val.HasValue) SetShortPropertyValue(prop, val.Value);
            else SetPropertyValue(prop, null);
        }
        #endregion
        #region Decimal
        private static decimal _unboxDecimalPropertyValue(object valAsObject)
        {
            // The value is converted first, so a stored value of another numeric type becomes a
            // decimal before unboxing.
            return VallaraDecimal.Unbox(VallaraDecimal.Convert(valAsObject));
        }

        public decimal? NullableDecimalPropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return _unboxDecimalPropertyValue(val);
        }

        public decimal DecimalPropertyValue(VallaraProperty property)
        {
            return _unboxDecimalPropertyValue(GetPropertyValue(property));
        }

        public void SetDecimalPropertyValue(VallaraProperty property, decimal val)
        {
            // The value passes through VallaraDecimal.Box and back to decimal before being stored.
            // When the property's raw domain is a decimal domain with a scale parameter, the value
            // is rounded to the number of places given by that domain parameter. decimal.Round
            // with no mode rounds half to even, so with a scale of 2, 12.345 becomes 12.34 and
            // 12.355 becomes 12.36.
            val = (decimal)VallaraDecimal.Box(val);
            // The check uses RawDomain, not Domain, to find the decimal domain and its scale
            // parameter.
            if (property.RawDomain is VallaraDecimal.Domain domain)
            {
                if (!string.IsNullOrEmpty(domain.ScaleParameterName))
                    val = decimal.Round(val, MainManager.DomainParameterValueManager.GetDomainParameterValue(domain.ScaleParameterName));
            }
            SetPropertyValue(property, val);
        }

        public void SetDecimalPropertyValue(VallaraProperty prop,
            decimal? val)
        {
            // A null is stored directly and skips the scale rounding.
            if (val.HasValue) SetDecimalPropertyValue(prop, val.Value);
            else SetPropertyValue(prop, null);
        }
        #endregion
        #region Double
        protected static double UnboxDoublePropertyValue(object valAsObject)
        {
            // Converts then unboxes, so stored values of other numeric types are accepted as
            // doubles.
            return VallaraDouble.Unbox(VallaraDouble.Convert(valAsObject));
        }

        protected internal double? NullableDoublePropertyValue(VallaraProperty prop)
        {
            var val = GetPropertyValue(prop);
            if (val == null) return null;
            else return UnboxDoublePropertyValue(val);
        }

        protected internal double DoublePropertyValue(VallaraProperty property)
        {
            return UnboxDoublePropertyValue(GetPropertyValue(property));
        }

        protected internal void SetDoublePropertyValue(VallaraProperty property,
            double val)
        {
            SetPropertyValue(property, VallaraDouble.Box(val));
        }

        protected internal void SetDoublePropertyValue(VallaraProperty prop,
            double? val)
        {
            if (val.HasValue) SetDoublePropertyValue(prop, val.Value);
            else SetPropertyValue(prop, null);
        }
        #endregion
        #region Float
        protected static float UnboxFloatPropertyValue(object valAsObject)
        {
            // The single-precision helper's result is cast to float after conversion.
            return (float)VallaraSingle.Unbox(VallaraSingle.Convert(valAsObject));
        }

        protected internal float FloatPropertyValue(VallaraProperty property)
        {
            return UnboxFloatPropertyValue(GetPropertyValue(property));
        }

        protected internal void SetFloatPropertyValue(VallaraProperty property,
            float val)
        {
            SetPropertyValue(property, VallaraSingle.Box(val));
        }

        protected internal float? NullableFloatPropertyValue(VallaraProperty property)
        {
            var val = GetPropertyValue(property);
            if (val == null) return null;
            else return UnboxFloatPropertyValue(val);
        }

        protected internal void SetFloatPropertyValue(VallaraProperty property, float? val)
        {
            if (val.HasValue) SetFloatPropertyValue(property, val.Value);
            else SetPropertyValue(property, null);
        }
        #endregion
        #region Guid

        /// <summary>
        /// Exposes the cached key that GuidPropertyValue fills for Guid-keyed factories.
        /// </summary>
        protected System.Guid? InstanceIdValue
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

        protected internal System.Guid? NullableGuidPropertyValue(VallaraProperty property)
        {
            // A plain cast to Guid?; a stored null gives null.
            return (System.Guid?)GetPropertyValue(property);
        }

        protected internal System.Guid GuidPropertyValue(VallaraProperty property)
        {
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                return GuidPropertyValue(context, property);
            }
        }

        internal System.Guid GuidPropertyValue(PrinoraContext context, VallaraProperty property)
        {
            // For a primary-key property on a factory that uses a Guid key, the value is read once
            // and cached in _instanceId, and later calls return the cache without reading the
            // property. The setters below do not touch _instanceId.
            if (property.BelongsToPrimaryKey && GetFactory().UseGuidAsPK)
            {
                if (!_instanceId.HasValue) _instanceId = (System.Guid)GetPropertyValue(context, property);
                return _instanceId.Value;
            }
            else if (PrinoraCoreConfigContainer.BoxGuids) return VallaraGuid.Unbox(GetPropertyValue(context, property));
            else return (System.Guid)GetPropertyValue(context, property);
        }

        protected internal void SetGuidPropertyValue(VallaraProperty property,
            System.Guid guid)
        {
            // The global BoxGuids setting chooses the stored form, and the getter follows the same
            // setting when it unboxes.
            if (PrinoraCoreConfigContainer.BoxGuids)
                SetPropertyValue(property, VallaraGuid.Box(guid));
            else
                SetPropertyValue(property, guid);
        }

        protected internal void SetGuidPropertyValue(VallaraProperty prop, System.Guid? guid)
        {
            if (guid.HasValue) SetGuidPropertyValue(prop, guid.Value);
            else SetPropertyValue(prop, null);
        }

        #region +

        protected internal object EnumPropertyValue(VallaraProperty property)
        {
            var val = GetPropertyValue(property);
            // A stored null is replaced by the domain's default rather than returned as null.
            if (val == null) return property.Domain.DefaultValue;
            // Enum values are returned as they are. Any other value is turned into its string form
            // and parsed by the property's domain.
            if (val is VallaraEnum || val.GetType().IsEnum)
                return val;
            else
                return property.Domain.ParseValue(val.ToString());
        }

        protected internal void SetEnumPropertyValue(VallaraProperty property, object val)
        {
            // The value is stored unchanged; conversion happens only when it is read.
            SetPropertyValue(property, val);
        }

        #endregion
        #endregion
        #region Variants
        #region Get

        /// <summary>
        /// A variant keeps its domain descriptor id in one property and its value as text in
        /// another. Without an id there is no variant, so null is returned.
        /// </summary>
        protected internal VallaraVariant VariantPropertyValue(long? domainDescriptorId, object value)
        {
            if (!domainDescriptorId.HasValue) return null;
            else return new VallaraVariant(MainManager, domainDescriptorId.Value, value);
        }

        #endregion
        #region Set
        protected internal void SetVariantPropertyValue(
            VallaraVariant variant, VallaraProperty domainProperty, VallaraProperty valueProperty)
        {
            // Both properties are written through one context. A null variant clears both the
            // domain id and the value.
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                if (variant == null)
                {
                    SetLongPropertyValue(context, domainProperty, null);
                    SetPropertyValue(context, valueProperty, null);
                }
                else
                {
                    // The descriptor object supplies its id through the same context, and that id
                    // both fills the domain property and selects the domain used to format the
                    // value.
                    long? domainDescriptorId = ((VallaraDomainDescriptorObject)variant.DomainDescriptor).GetId(context);
                    SetLongPropertyValue(context, domainProperty, domainDescriptorId);
                    SetVariantValuePropertyValue(context, domainDescriptorId, valueProperty, variant.Value);
                }
            }
        }

        protected internal object VariantValuePropertyValue(long? domainDescriptorId,
            VallaraProperty valueProperty)
        {
            if (!domainDescriptorId.HasValue) return null;
            else
            {
                // The value property always holds text, and text that VallaraVariant considers a
                // script is returned unparsed.
                string stringValue = StringPropertyValue(valueProperty);
                if (VallaraVariant.ConsiderAsScript(MainManager, stringValue)) return stringValue;
                else
                {
                    VallaraDomain domain =
                        MainManager.DomainDescriptorManager.GetDomainDescriptor(domainDescriptorId.Value)
                            .DomainForRawValue;
                    // A null text under a nullable domain reads as null. A null under a
                    // non-nullable domain goes on to ParseValue.
                    if (stringValue == null && domain.IsNullable) return null;

                    // might throw exception
                    try
                    {
                        return domain.ParseValue(stringValue);
                    }
                    catch
                    {
                        // Text the domain cannot parse yields the domain's DefaultValue instead of
                        // an exception.
                        return domain.DefaultValue;
                    }
                }
            }
        }

        protected internal void SetVariantValuePropertyValue(long? domainDescriptorId,
            VallaraProperty valueProperty, object value)
        {
            // Opens a context from MainManager for the duration of the write.
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                SetVariantValuePropertyValue(context, domainDescriptorId, valueProperty, value);
            }
        }

        internal void SetVariantValuePropertyValue(PrinoraContext context, long? domainDescriptorId,
            VallaraProperty valueProperty, object value)
        {
            string strVal;

            string strValue = value as string;
            // Script values are stored as their string directly, before the domain id is even
            // checked.
            if (VallaraVariant.ConsiderAsScript(MainManager, value))
                strVal = strValue;
            else
            {
                if (!domainDescriptorId.HasValue)
                {
                    // Without a domain id the stored text is cleared, because there is no domain
                    // to format with.
                    this.SetPropertyValue(context, valueProperty, null);
                    return;
                }
                VallaraDomain domain =
                    MainManager.DomainDescriptorManager.GetDomainDescriptor(domainDescriptorId.Value).
                        DomainForRawValue;
                if (domain.IsNullable && value == null) strVal = null;
                else
                {
                    // String input is parsed first, then the value is converted and formatted by
                    // the domain. The stored text is therefore the domain's formatted form, which
                    // VariantValuePropertyValue parses back.
                    if (strValue != null) value = domain.ParseValue(strValue);
                    strVal = domain.FormatValue(domain.ConvertValue(this, value));
                }
            }
            SetPropertyValue(context, valueProperty, strVal);
        }

        #endregion
        #region Domain
        protected internal long? VariantDomainPropertyValue(
            VallaraProperty domainProperty)
        {
            // The domain id is read as a nullable long from its own property.
            return NullableLongPropertyValue(domainProperty);
        }

        protected internal void SetVariantDomainPropertyValue(
            VallaraProperty domainProperty, long? domainDescriptorId,
            VallaraProperty valueProperty)
        {
            // After the domain id is set, a given value property is reset to the new domain's
            // default, or to null when the id is cleared, so no value from the previous domain
            // remains.
            SetLongPropertyValue(domainProperty, domainDescriptorId);
            if (valueProperty != null)
            {
                object defaultValue;
                if (domainDescriptorId.HasValue)
                {
                    VallaraDomain domain =
                        MainManager.DomainDescriptorManager.GetDomainDescriptor(domainDescriptorId.Value).
                            DomainForRawValue;
                    defaultValue = domain.DefaultValue;
                }
                else defaultValue = null;
                SetVariantValuePropertyValue(domainDescriptorId, valueProperty,
                    defaultValue);
            }
        }
        #endregion
        #endregion
        #region Collections
        #region RqlOp

        public VallaraCollection CollectionPropertyValue(PrinoraQueryContext queryContext, VallaraProperty collectionProperty)
        {
            // The query context's underlying PrinoraContext is used for the read.
            return Context.CollectionPropertyValue(queryContext.Context, collectionProperty);
        }

        public VallaraCollection CollectionPropertyValue(PrinoraQueryContext queryContext,
            VallaraProperty collectionProperty,
            string suchThat, string distinctOn, string sortedBy)
        {
            return Context.CollectionPropertyValue(queryContext.Context, collectionProperty, suchThat, distinctOn, sortedBy);
        }

        #endregion
        #region Local-Criteria
        /// <summary>
        /// Return the Collection of Object from the relation corresponding to the collection property passed in parameter
        /// </summary>
        public VallaraCollection CollectionPropertyValue(VallaraProperty collectionProperty)
        {
            // Opens a context from MainManager just for this read.
            using (var context = PrinoraContext.FromMainManager(MainManager))
            {
                return Context.CollectionPropertyValue(context, collectionProperty);
            }
        }

        #endregion
        #region Global-Criteria
        public VallaraCollection CollectionPropertyValue(
            VallaraProperty collectionProperty, string suchThat, string distinctOn,
            string sortedBy) {
            // The property must have a collection domain whose element domain is a Factory,
            // otherwise the casts throw. That element factory becomes the main factory of the
            // query before the suchThat, distinctOn and sortedBy criteria are applied.
            VallaraCollection.Domain domain = (VallaraCollection.Domain)collectionProperty.Domain;
            Factory elementFactory = (Factory)domain.ElementDomain;
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager)) {
                context.QueryContext.SetMainFactory(elementFactory);
                return Context.CollectionPropertyValue(context, collectionProperty,
            suchThat, distinctOn, sortedBy);
            }
        }
        #endregion

        #region Indirection
        protected internal VallaraCollection GetIndirectCollection(VallaraProperty prop,
            bool reverse, string suchThat, string distinctOn, string sortedBy, bool interactive)
        {
            // Passes -1 as the limit, which disables truncation.
            return GetIndirectCollection(prop, reverse, suchThat, distinctOn, sortedBy, -1);
        }

        protected internal VallaraCollection GetIndirectCollection(VallaraProperty prop,
                 bool reverse, string suchThat, string distinctOn, string sortedBy)
        {
            // Also passes -1, so every matching element is returned.
            return GetIndirectCollection(prop, reverse, suchThat, distinctOn, sortedBy, -1);
        }

        protected internal VallaraCollection GetIndirectCollection(VallaraProperty prop,
            bool reverse, string suchThat, string distinctOn, string sortedBy, int limit)
        {
            // The collection's elements are link objects from an indirection factory. Its
            // indirection property, chosen by reverse, points at the target objects, and the
            // result collection is created by that target's factory.
            VallaraCollection.Domain domain = (VallaraCollection.Domain)prop.Domain;
            IVallaraIndirectionFactory linkFactory = (IVallaraIndirectionFactory)domain.ElementDomain;
            VallaraProperty linkProperty = linkFactory.GetIndirectionProperty(reverse);
            Factory factory = (Factory)linkProperty.Domain;
            VallaraCollection list = factory.NewCollection();
            // Each link contributes the object it points to, in link order, before any filtering.
            foreach (VallaraBaseObject link in CollectionPropertyValue(prop))
            {
                VallaraBaseObject value = (VallaraBaseObject)link.GetPropertyValue(linkProperty);
                list.Add(value);
            }
            // Filtering, duplicate removal and sorting are applied in that order, each taking its
            // string criterion.
            VallaraCollection result = (VallaraCollection)list.SuchThat(suchThat).DistinctOn(distinctOn).SortedBy(sortedBy);
            // Truncation happens only for a positive limit that the result exceeds. For example,
            // with a limit of 10 and 25 results, the result is made writeable, cut with
            // TruncateAt(10) and frozen again; a limit of 0 or -1 returns all 25.
            if (limit > 0 && result.Count > limit)
            {
                result = result.MakeWriteable();
                result.TruncateAt(limit);
                result.Freeze();
            }
            return result;
        }
        #endregion
        #endregion
        #region XmlDocument
        protected internal XmlDocument XmlDocumentPropertyValue(VallaraProperty property)
        {
            // A reference cast, so a stored null gives null.
            return (XmlDocument)GetPropertyValue(property);
        }

        protected internal void SetXmlDocumentPropertyValue(VallaraProperty property,
            XmlDocument document)
        {
            SetPropertyValue(property, document);
        }
        #endregion
        #endregion
        #region Bulk operations
        /// <summary>
        /// Performs a bulk deletion of all the instances that are member of the collection
        /// specified by the <code>collectionProperty</code> argument.
        /// </summary>
        protected void BulkDeleteRelatedInstances(VallaraProperty collectionProperty)
        {
            // Deletes the related instances in bulk through the context, inside its own
            // PrinoraContext.
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                Context.BulkDeleteRelatedInstances(context, collectionProperty);
            }
        }

        /// <summary>
        /// Performs a bulk deletion of all the link instances that relate
        /// this instance to the collection specified by the <code>collectionProperty</code>
        /// argument.
        /// </summary>
        protected void BulkDeleteLinkEntities(VallaraProperty collectionProperty, bool reverse)
        {
            using (PrinoraContext context = PrinoraContext.FromMainManager(MainManager))
            {
                // Only the link entities are deleted, not the target instances; reverse selects
                // the direction of the link.
                Context.BulkDeleteLinkEntities(context, collectionProperty, reverse);
            }
        }

        #endregion
    }
}
