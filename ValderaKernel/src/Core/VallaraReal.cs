/*
 * Supplies helpers and a domain base for floating-point properties: converting localized number
 * text into invariant form, counting decimal places, and describing how single and double values
 * are typed and passed to SQL, formatted for editing, parsed back and range-checked. EditParse
 * runs Canonicalize before ParseValue. EditFormat, AddPropertyConstraints and ValidateRules choose
 * single or double behaviour by comparing the domain instance with SingleDomain or
 * VallaraDouble.DefaultDomain.
 */
using System;
using System.Data;
using Valdera.Kernel;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Core
{
  [VallaraScriptable]
  public abstract class VallaraReal : VallaraStatic
  {
    /// <summary>
    /// Shared non-nullable and nullable single-precision domains. The identity of SingleDomain is
    /// what EditFormat and the range checks test against.
    /// </summary>
    public static readonly Domain SingleDomain = new VallaraSingle.Domain(null, false);
    public static readonly Domain SingleNullableDomain = new VallaraSingle.Domain(null, true);

    /// <summary>
    /// Drops every thousands separator and space and turns the decimal separator into '.'; for
    /// example, with "." for thousands and "," for decimals, "1.234,5" becomes "1234.5". An empty
    /// separator setting becomes '\0', so it matches only NUL characters.
    /// </summary>
    public static string Canonicalize(string s)
    {
      string tse = VallaraCoreStringsBase.ThousandsSeparator;
      string dse = VallaraCoreStringsBase.DecimalSeparator;
      char ts = tse.Length > 0 ? tse[0] : '\0';
      char ds = dse.Length > 0 ? dse[0] : '\0';
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for (int i = 0; i < s.Length; ++i)
      {
        char c = s[i];
        if(c == ts || c == ' ')
          continue;
        if (c == ds)
          c = '.';
        sb.Append(c);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns the first i from 0 to 99 at which val times 10^i lies within 1e-12 (scaled back by
    /// the multiplier) of its rounded whole value. For 0.25: i=0 and i=1 leave remainders, and at
    /// i=2, 25 rounds to itself, so the result is 2.
    /// </summary>
    public static int GetDecimalPrecision(double val)
    {
      int mult = 1;
      for (int i = 0; i < 100; i++)
      {
        double val2 = val * mult;
        double rval = (long)Math.Round(val2);
        if (Math.Abs(val2 - rval) / mult < 1e-12)
          return i;
        mult *= 10;
      }
      return 100;
    }

    [Serializable]
    public abstract new class Domain : VallaraDomain
    {
      protected internal Domain(System.Type type, string key, bool isNullable)
        : base(VallaraTypeCode.Single, type, key, isNullable)
      {
      }

      public override bool IsPrimitiveType
      {
        get
        {
          return true;
        }
      }

      public override bool IgnoreXmlNull()
      {
        return true;
      }

      protected internal override string ArgsFormat()
      {
        Type t = Type;
        // Double needs no argument text, and any other type is written as its full name in
        // parentheses.
        if (t == typeof(double))
          return "";
        return "(" + t.FullName + ")";
      }

      public override string GetSqlTypeString(PrinoraSqlDialect dialect)
      {
        return dialect.GetRealTypeString(Type);
      }

      public override bool NeedsSqlQuotes()
      {
        return false;
      }

      internal override void PutSqlValue(PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
      {
        // Null becomes DBNull only for nullable domains; in every other case the value is assigned
        // as given.
        if (val == null && this.IsNullable)
          parameter.Value = DBNull.Value;
        else parameter.Value = val;
      }

      public override bool IsEditFormatNumeric
      {
        get
        {
          return true;
        }
      }

      public override string EditFormat(object val)
      {
        if (val == null)
          return "";
        string str;
        // SingleDomain formats through VallaraSingle and every other domain through VallaraDouble,
        // both with 6 digits.
        if (this == SingleDomain)
          str = VallaraSingle.Format(VallaraSingle.Unbox(val), 6);
        else
          str = VallaraDouble.Format(VallaraDouble.Unbox(val), 6, null);
        // Trims trailing zeros and then one trailing non-digit, such as the decimal separator:
        // "12.500000" becomes "12.5" and "3.000000" becomes "3".
        int length = str.Length;
        while (str[length - 1] == '0')
          --length;
        if (!Char.IsDigit(str[length - 1]))
          --length;
        return str.Substring(0, length);
      }

      public override object EditParse(VallaraPropertyContainer obj, string propertyName, string val, VallaraErrorContainer errors)
      {
        // Empty input gives DefaultValue and records no error.
        if (val.Length == 0)
          return DefaultValue;
        try
        {
          val = Canonicalize(val);
          return ParseValue(val);
        }
        catch (Exception ex)
        {
          // A failed parse is recorded in errors instead of being thrown, and the default value is
          // returned.
          AddParseError(obj, propertyName, val, ex, errors);
          return DefaultValue;
        }
      }

      public override void AddPropertyConstraints(VallaraEvaluationContext evalContext, object obj, VallaraExpression expression, String bindingName, VallaraValidateConstraints constraints)
      {
        base.AddPropertyConstraints(evalContext, obj, expression, bindingName, constraints);
        string invalidNumberFormat = null;
        string invalidNumberParameters = null;
        string min = null;
        string max = null;
        invalidNumberFormat = VallaraCoreStringsBase.InvalidNumberFormat;
        // Limits are set only for SingleDomain or the default double domain. Any other domain
        // leaves min and max null, so the message ends in ": ;".
        if (this == SingleDomain)
        {
          min = Single.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
          max = Single.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        else if (this == VallaraDouble.DefaultDomain)
        {
          min = Double.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
          max = Double.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        invalidNumberParameters = VallaraCoreStringsBase.InvalidNumberFormat + ": " + min + ";" + max;
        constraints.AddTypeValidation(bindingName, VallaraValidateElement.FieldTypeEnum.Decimal, invalidNumberFormat);
        constraints.AddRangeValidation(bindingName, VallaraValidateElement.FieldTypeEnum.Decimal, min, max, invalidNumberParameters);
      }

      internal override void ValidateRules(VallaraBaseObject instance, string fieldName, VallaraProperty.ValueGetterDelegate valueGetter, VallaraErrorContainer errors)
      {
        base.ValidateRules(instance, fieldName, valueGetter, errors);

        object val = valueGetter();
        if (val == null)
          return;

        object min = null;
        object max = null;
        if (this == SingleDomain)
        {
          min = Single.MinValue;
          max = Single.MaxValue;
        }
        else if (this == VallaraDouble.DefaultDomain)
        {
          min = Double.MinValue;
          max = Double.MaxValue;
        }
        // A value outside the selected limits adds an error whose message lists both limits.
        if (CompareValues(val, min) < 0 || CompareValues(val, max) > 0)
        {
          errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, instance, fieldName, VallaraCoreStringsBase.InvalidNumberFormat + ": " + min + ";" + max));
        }
      }
    }
  }
}
