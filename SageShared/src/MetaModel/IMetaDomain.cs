/*
 * Value domain contract: .NET type, maximum length, default value, equality, conversion, and SOAP
 * text formatting and parsing.
 */
using System;

namespace Sage.Shared.MetaModel
{
    public interface IMetaDomain : IMetaNamed
    {
        Type Type { get; }
        int MaxLength { get; }
        object DefaultValue { get; }
        bool AreValuesEqual(object val1, object val2);
        object ConvertValue(object val);
        string SoapFormat(object val);
        object SoapParse(string str);
    }
}
