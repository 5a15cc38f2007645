/*
 * Gives a value type the IConvertible and IFormattable behaviour of a framework value. A subclass
 * supplies that value's IConvertible and IFormattable forms, plus its TypeCode. Every conversion
 * method and both ToString overloads forward to those objects, asking for them again on each call.
 * The conversions are virtual, so a subclass can replace a single one while the rest still
 * forward.
 */
using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A value that converts and formats like the framework value it stands for
    /// (GetConvertible, GetFormattable): every IConvertible call is handed on to it.
    /// </summary>
    [Serializable]
    public abstract class VallaraConvertibleValue : VallaraValue, IConvertible, IFormattable
    {
        /// <summary>
        /// Called on every conversion, so it can reflect the value's current state.
        /// </summary>
        protected internal abstract IConvertible GetConvertible();

        protected internal abstract IFormattable GetFormattable();

        public abstract TypeCode GetTypeCode();

        /// <summary>
        /// Formatting with a format string goes through the IFormattable object and is not virtual.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return GetFormattable().ToString(format, formatProvider);
        }

        /// <summary>
        /// Each conversion forwards the provider unchanged, so the target object's own conversion
        /// rules and exceptions apply.
        /// </summary>
        public virtual bool ToBoolean(IFormatProvider provider) { return GetConvertible().ToBoolean(provider); }
        public virtual char ToChar(IFormatProvider provider) { return GetConvertible().ToChar(provider); }
        public virtual sbyte ToSByte(IFormatProvider provider) { return GetConvertible().ToSByte(provider); }
        public virtual byte ToByte(IFormatProvider provider) { return GetConvertible().ToByte(provider); }
        public virtual short ToInt16(IFormatProvider provider) { return GetConvertible().ToInt16(provider); }
        public virtual ushort ToUInt16(IFormatProvider provider) { return GetConvertible().ToUInt16(provider); }
        public virtual int ToInt32(IFormatProvider provider) { return GetConvertible().ToInt32(provider); }
        public virtual uint ToUInt32(IFormatProvider provider) { return GetConvertible().ToUInt32(provider); }
        public virtual long ToInt64(IFormatProvider provider) { return GetConvertible().ToInt64(provider); }
        public virtual ulong ToUInt64(IFormatProvider provider) { return GetConvertible().ToUInt64(provider); }
        public virtual float ToSingle(IFormatProvider provider) { return GetConvertible().ToSingle(provider); }
        public virtual double ToDouble(IFormatProvider provider) { return GetConvertible().ToDouble(provider); }
        public virtual decimal ToDecimal(IFormatProvider provider) { return GetConvertible().ToDecimal(provider); }
        public virtual System.DateTime ToDateTime(IFormatProvider provider) { return GetConvertible().ToDateTime(provider); }
        /// <summary>
        /// This overload goes through the IConvertible object, while ToString(format, provider)
        /// goes through the IFormattable one.
        /// </summary>
        public virtual string ToString(IFormatProvider provider) { return GetConvertible().ToString(provider); }
        /// <summary>
        /// The requested type and the provider are passed on as they are.
        /// </summary>
        public virtual object ToType(Type conversionType, IFormatProvider provider) { return GetConvertible().ToType(conversionType, provider); }
    }
}
