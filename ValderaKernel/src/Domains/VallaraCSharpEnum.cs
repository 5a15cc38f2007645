using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using Sage.Shared.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using System.Reflection;

namespace Valdera.Kernel.Domains
{

  //##################################################################
  //####                     Class VallaraCSharpEnum                  ####
  //##################################################################

  /// <summary>
  /// Provides access to enumeration domains globally defined for the application
  /// Well-known enumeration domains are documented here.
  /// </summary>
  public abstract class VallaraCSharpEnum:VallaraCSharpObject
  {
    public static Array GetValues(Type enumType)
    {
      enumType = VallaraType.GetNotNullableType(enumType);
      Domain d = Domain.LookupDomain(enumType);
      if (d != null) return d.OrderedMembers;
      return Enum.GetValues(enumType);
    } 
    
    public static Domain GetDomain(object entry)
    {
      Type type = VallaraType.GetNotNullableType(entry.GetType());
      Domain d = Domain.LookupDomain(type);
      if (d != null) return d;
      return null;
    }
    
    public static string GetLocalizedLabel(object enumMember)
    {
      return GetLocalizedLabel(enumMember, null);
    }
    
    public static string GetLocalizedLabel(object enumMember, CultureInfo cultureInfo)
    {
      Type type = VallaraType.GetNotNullableType(enumMember.GetType());
      Domain d = Domain.LookupDomain(type);
      if (d != null) return d.GetLocalizedLabel(enumMember, cultureInfo);
      return Enum.GetName(type, enumMember);
    }

    /// <summary>
    /// This is an abstract class and cannot be instantiated.
    /// </summary>
    protected VallaraCSharpEnum() { }

    //##################################################################
    //####                    Class Domain                          ####
    //##################################################################
    
    [Serializable]
    public class Domain:VallaraCSharpObject.Domain, VallaraDatasource, IEnumerable
    {
      private Hashtable _memberBySqlValue = null;
      private Hashtable _sqlValueByMember = null;
      private object[]  _orderedMembers = null;
      private VallaraDomain _underlyingDomain;
      private ResourceManager _resourceManager      = null;
      private bool _resourceManagerHasBeenSet       = false;
      private bool _resourceManagerHolderHasBeenSet = false;
      private Type _resourceManagerHolder           = null;
      private bool? _typeIsFlag                     = null;
      private Type _notNullableType                 = null;

      internal Domain (Type enumType, bool isNullable):base(enumType,isNullable)
      {
        _underlyingDomain = _getUnderlyingDomain();
      }
      public override VallaraDomain SqlDomain
      {
        get
        {
          return UnderlyingDomain.SqlDomain;
        }
      }
      
      public override bool IgnoreXmlNull()
      {
        return true;
      }
      
      public override void FillDbParameter(PrinoraSqlDialect dialect, IDbDataParameter parameter)
      {
        UnderlyingDomain.FillDbParameter(dialect,parameter);
      }
      
      public override byte TypeCode
      {
        get
        {
          return UnderlyingDomain.TypeCode;
        }
      }
      
      internal override void PutSqlValue (PrinoraSqlDialect dialect, object val, IDbDataParameter parameter)
      {
        UnderlyingDomain.PutSqlValue(dialect, val, parameter);
      }      

      public override object GetSqlValue (VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
      {
        object inputVal = UnderlyingDomain.GetSqlValue(cache,dialect,rs,colIndex);
        _initIfNeeded();
        object result = null;
        if(this.EnumIsFlags && inputVal != null)
        {
          // Flags members are parsed from the value's text, not looked up in _memberBySqlValue, so
          // combined values such as 3 still map to a member set; only single members carry
          // per-member SQL values.
          return Enum.Parse(this._getNotNullableType(),inputVal+"");
        }
        else
        {
          if (inputVal != null)
          {
            //first, maybe, we know this sqlvalue
            result = _memberBySqlValue[inputVal];
            //if it's not the case, maybe this valeu must be converted into a correct sql type
            if (result == null) result = _memberBySqlValue[_underlyingDomain.ConvertToNativeType(inputVal)];
          }
          // For a nullable domain an unknown value becomes null; for a non-nullable one it is
          // logged and the raw value is turned into an enum instance, which may not be a declared
          // member.
          if (result == null && !IsNullable)
          {
            VallaraLog.Error("INVALID_ENUM_VALUE","The value '"+inputVal + "' can't be mapped to enum '" + Type +"'");
            result = _underlyingDomain.GetSqlValue(cache,dialect,rs,colIndex);

            //tant qu'on s'en sert pas, autant éviter d'avoir une exception
            try
            {
              // Enum.ToObject accepts any integral value, even one with no declared member; the
              // catch only covers non-integral raw values such as strings, which are then returned
              // as read.
              result = Enum.ToObject(Type,result);
            }
            catch{}
          }
          return result;
        }
      }
      
      private Type _getResourceManagerHolder()
      {
        // The flag is set before the attribute is read, so a missing attribute is cached as null
        // and the reflection is not repeated on later calls.
        if (!_resourceManagerHolderHasBeenSet)
        {
          _resourceManagerHolderHasBeenSet = true;
          EnumSqlTypeAttribute sqlTypeAttr = _getSqlTypeAttribute();
          if (sqlTypeAttr == null) return null;
          _resourceManagerHolder = sqlTypeAttr.ResourceManagerHolder;
        }
        return _resourceManagerHolder;
      }
      
      private ResourceManager _getResourceManager()
      {
        if (!_resourceManagerHasBeenSet)
        {
          // Same caching rule as the holder: a missing holder or a missing static ResourceManager
          // property leaves null cached for good.
          _resourceManagerHasBeenSet = true;
          Type rmHolder = _getResourceManagerHolder();
          if (rmHolder == null) return null;
          System.Reflection.PropertyInfo prop = rmHolder.GetProperty("ResourceManager");
          if (prop == null) return null;
          // ResourceManager is read as a static property, hence the null target.
          object value = prop.GetValue(null,null);
          _resourceManager = value as ResourceManager;
        }
        return _resourceManager;
      }
      
      public string GetLocalizedLabel(object enumMember)
      {
        return GetLocalizedLabel(enumMember,null);
      }
      
      public string GetLocalizedLabel(object enumMember,CultureInfo cultureInfo)
      {
        // A non-nullable domain given null falls through to ToString and throws.
        if (this.IsNullable && enumMember == null) return "";
        if (TypeIsNumeric && EnumIsFlags)
        {
          string returnLabel = "";
          // Each label is looked up per single bit, so a value of 5 on a flags enum with members 1
          // and 4 gives "Label1 | Label4".
          foreach (object disjointMember in _disjointNumericMember(enumMember))
          {
            //enumMember could be something else than a specified member of this enum type
            if (returnLabel.Length > 0)
              returnLabel += " | ";
            returnLabel += this.GetMemberLocalizedLabel(disjointMember.ToString(), cultureInfo);
          }
          return returnLabel;
        }
        else
          return GetMemberLocalizedLabel(enumMember.ToString(),cultureInfo);
      }
      
      internal object[] OrderedMembers 
      {
        get
        {
          // Members whose name is not found by reflection are skipped during init, so their slots
          // stay null and this array can hold nulls.
          _initIfNeeded();
          return _orderedMembers;
        }
      }
      
      public int GetMemberPosition(object member)
      {
        //we don't use _memberBySqlValue since calling GetSqlValue could cause a database access
        object[] orderedMembers = this.OrderedMembers;
        // Linear search over the ordered members; returns -1 when the member is absent, and the
        // index follows EnumMemberPositionAttribute when ordering is on.
        for (int i=0;i<orderedMembers.Length;i++)
          if (object.Equals(orderedMembers[i],member))
            return i;
        return -1;
      }
      
      public static int GetMemberPosition(Type enumType, object member)
      {
        Domain domain = LookupDomain(enumType);
        if(domain != null)
          return domain.GetMemberPosition(member);
        return -1;
      }

      public static int GetMemberPosition(Enum enumeration)
      {
        if(enumeration == null)
          return -1;
        return GetMemberPosition(enumeration.GetType(), enumeration);
      }

      private IEnumerable<object> _disjointNumericMember(object member)
      {
        List<object> results = new List<object>();

        //this is aggressive, because we test all types than could be cast to integer
        long memberLongValue = Convert.ToInt64(member);
        foreach (object flagsMember in Enum.GetValues(this._getNotNullableType()))
        {
          long flagsMemberLongValue = Convert.ToInt64(flagsMember);
          // The zero member only matches when the value itself is zero, because bitwise AND with
          // zero can never be non-zero.
          if(flagsMemberLongValue == 0 && flagsMemberLongValue == memberLongValue)
          {
            results.Add(flagsMember);
            continue;
          }
          if(flagsMemberLongValue != 0)
          {
            // Only powers of two pass: log2 of 4 is 2.0 and is kept, log2 of 3 is 1.58 and is
            // skipped, so composite members never show up next to their parts. Negative values
            // give NaN and are skipped too.
            double log2 = Math.Log(flagsMemberLongValue, 2);
            if( ((int)log2) != log2 )
            {
              continue; // not aggressive enough to take care of eliminate things like 1,2,16 ...
            }
          }
          if ((memberLongValue & flagsMemberLongValue) != 0)
            results.Add(flagsMember);
        }
        return results;
      }
      
      public bool EnumIsFlags
      {
        get
        {
          if (_typeIsFlag == null)
          {
            // The answer is cached in a nullable bool, so the reflection runs once per domain.
            object[] flagsAttrs = _getNotNullableType().GetCustomAttributes(typeof(FlagsAttribute),false);
            _typeIsFlag = (flagsAttrs.Length > 0);
          }
          return _typeIsFlag.Value;
        }
      }
      
      private static bool _typeIsNumeric(Type type)
      {
        // Only integral types count as numeric; char and string SQL types take the string branches
        // instead.
        return (type == typeof(byte) || type == typeof(sbyte) || type == typeof(short)
                || type == typeof(int) || type == typeof(long));
        //decimal, float and double are valid enums in the .net world,
        //but we assume decimal and floats are non sense as 'valdera Enum'
      }
      
      private bool TypeIsNumeric
      {
        get
        {
          return _typeIsNumeric(UnderlyingDomain.Type);
        }
      }
      
      public string GetMemberLocalizedLabel(string memberName, CultureInfo cultureInfo)
      {
        ResourceManager rm = _getResourceManager();
        string label = null;
        if (rm != null)
          label = rm.GetString(_getNotNullableType().Name.Replace("Sbt","") + memberName,cultureInfo);
        if (label == null)
        {
          Type rmHolder = _getResourceManagerHolder();
          if (rmHolder != null)
          {
            // The fallback looks for a static property named after the full type name, with "Sbt"
            // kept, plus the member name.
            System.Reflection.PropertyInfo prop = rmHolder.GetProperty(_getNotNullableType().Name+memberName);
            if (prop != null)
              label = prop.GetValue(null,null) as string;
          }
        }
        // An empty resource string is treated like a missing one, so the label is never empty for
        // a named member.
        if (string.IsNullOrEmpty(label))
          label = memberName;
        return label;
      }
      
      //---------------------------- Factories
      internal static VallaraCSharpEnum.Domain LookupDomain(Type enumType)
      {
        _testType(enumType);
        enumType = VallaraType.GetNotNullableType(enumType);
        VallaraCSharpEnum.Domain result = VallaraDomain.Lookup(enumType) as VallaraCSharpEnum.Domain;        
        // On a cache miss the domain is built as nullable here, whatever the type passed in.
        if (result == null) result = MakeDomain(enumType,true);
        return result;
      }
      
      private static void _testType(Type enumType)
      {
        if (!VallaraType.IsEnum(enumType))
          throw new VallaraException("The following type is not an enum : " + enumType.FullName);
      }
      
      private Type _getNotNullableType()
      {
        if (IsNullable)
        {
          if (this._notNullableType == null)
            this._notNullableType = VallaraType.GetNotNullableType(Type);
          return _notNullableType;
        }
        else return Type;
      }

      public static Domain MakeDomain(Type enumType, bool isNullable)
      {
        _testType(enumType);
        // Nullable and non-nullable domains for the same enum are cached under different names,
        // the nullable one with a "?" suffix.
        string enumTypeName = enumType.FullName + (isNullable?"?":"");
        VallaraCSharpEnum.Domain result = VallaraDomain.Lookup(enumTypeName) as VallaraCSharpEnum.Domain;
        if (result != null) return result;
        return new VallaraCSharpEnum.Domain(enumType,isNullable);
      }
      
      public static Domain MakeDomain(Type enumType)
      {
        return MakeDomain(enumType,VallaraType.IsNullableEnum(enumType));
      }
      
      
      //get the SqlType attribute in order to know the sql type of this type, and its string representation
      private EnumSqlTypeAttribute _getSqlTypeAttribute()
      {
        object[] sqlAttributes = _getNotNullableType().GetCustomAttributes(typeof(EnumSqlTypeAttribute),false);
        if (sqlAttributes.Length == 0) return null;
        return (EnumSqlTypeAttribute)sqlAttributes[0];
      }

      private VallaraDomain _getUnderlyingDomain()
      {
        _testType(this.Type);
        Type sqlType;
        int stringLength = 0;
  
        EnumSqlTypeAttribute sqlTypeAttr = _getSqlTypeAttribute();
        // Without an EnumSqlTypeAttribute the column is assumed to be an int.
        if(sqlTypeAttr == null)
          sqlType = typeof(int);
        else
        {
          sqlType = sqlTypeAttr.SqlType;
          stringLength = sqlTypeAttr.StringLength;
        }

        //C# enums subtype in sbyte,byte,int,short and long with int by default
        if (_typeIsNumeric(sqlType))
          return VallaraInteger.Domain.MakeDomain(sqlType,VallaraInteger.MinValue,VallaraInteger.MaxValue,IsNullable);
        else if (sqlType == typeof(string))
        {
          // A string column with no declared length defaults to 255.
          if (stringLength == 0)
            stringLength = 255;
          return VallaraString.Domain.Make(stringLength,IsNullable);
        }
        else if (sqlType == typeof(char))
        {
          return VallaraString.Domain.Make(1,IsNullable);
        }
        else
          throw new VallaraException("The following type is not valid for enums : " + sqlType.FullName);
      }

      /// <summary>
      /// Initializes lazily the underlying domain, SqlValues and Orderedmembers (using sbyte )
      /// </summary>
      private void _initIfNeeded()
      {
        //test if the enum has already been initialized
        if (_memberBySqlValue != null) return;
        
        _memberBySqlValue = new Hashtable();
        _sqlValueByMember = new Hashtable();
        Type enumType = _getNotNullableType();
        EnumOrderedMembersAttribute[] orderAttrs = (EnumOrderedMembersAttribute[])enumType.GetCustomAttributes(typeof(EnumOrderedMembersAttribute),false);
        // Ordering applies only when the attribute exists and its MembersAreOrdered flag is set.
        bool membersAreOrdered = (orderAttrs.Length>0 && orderAttrs[0].MembersAreOrdered);
        Array values = Enum.GetValues(enumType);
        _orderedMembers = new object[values.Length];
        for(int i=0;i<values.Length;i++)
        {
          object member = values.GetValue(i);
          // GetMember goes by name; a value with no single name, such as an undeclared flags
          // combination, returns nothing and is skipped.
          MemberInfo[] memberInfos = enumType.GetMember(member.ToString());
          if (memberInfos.Length == 0)
          {
            //An Xml Enum that is defined but has a unspecified value
            //maybe we got value but Type has no reference to this value in its known fields
            continue;
          }
          MemberInfo memberInfo = memberInfos[0];
          
          //1) mapping between member and sqlValue is defined by EnumMemberSqlValueAttribute attribute
          object memberSqlValue = null;
          object[] memberSqlAttributes = memberInfo.GetCustomAttributes(typeof(EnumMemberSqlValueAttribute),false);
          if (memberSqlAttributes.Length > 0)
          {
            //no need to cast memberSqlValue since these are all strings properties today
            EnumMemberSqlValueAttribute sqlAttr = (EnumMemberSqlValueAttribute)memberSqlAttributes[0];
            memberSqlValue = sqlAttr.SqlValue;
          }
          
          //2) the SqlValue is the enumMember casted to the underlying domain
          if (memberSqlValue == null)
          {
            //Dans le cas où le sqlValue de l'enum n'est pas défini en tant que String, il se passe un drame avec VallaraDomain.ParseValue ...
            //attention à ne pas utiliser ConvertValue de l'VallaraDomain qui présuppose que ce qu'on lui envoie est une string ...
            memberSqlValue = _underlyingDomain.ConvertValue(member);
          }
          // If two members share one SQL value, the later member wins in this map, while each
          // member still keeps its own reverse entry.
          _memberBySqlValue[memberSqlValue] = member;
          _sqlValueByMember[member] = memberSqlValue;
          
          //maybe the order of declaration is not the good order : override by EnumMemberPositionAttribute
          if (membersAreOrdered)
          {
            EnumMemberPositionAttribute[] memberPosAttrs = (EnumMemberPositionAttribute[])memberInfo.GetCustomAttributes(typeof(EnumMemberPositionAttribute),false);
            // With ordering on, every member must carry EnumMemberPositionAttribute with a
            // position inside 0..Count-1; a missing attribute or an out-of-range position throws,
            // and a duplicate position overwrites an earlier member.
            _orderedMembers[memberPosAttrs[0].Position] = member;
          }
          else
            _orderedMembers[i] = member;
        }
      }

      //map enum to the correct domain if enumeration != domain.type
      private System.Enum _mapEnumIfNeeded(Enum enumeration)
      {
        // Converts a member of another enum type by name, so the names must exist in this domain's
        // type or Enum.Parse throws.
        if (enumeration.GetType() != this._getNotNullableType())
          return (Enum)Enum.Parse(this._getNotNullableType(),enumeration.ToString());
        return enumeration;
      }

      /// <summary>
      /// Get the label associated to an enum using the domain linked to this type, 
      /// using the sqlValue to find the right enum
      /// </summary>
      /// <param name="enumType"></param>
      /// <param name="sqlValue"></param>
      /// <returns>The label, or null for an invalid sqlValue</returns>
      public static string GetEnumLabel(Type enumType, object sqlValue)
      {
        Domain domain = LookupDomain(enumType);
        if (domain != null)
        {
          return domain.GetLocalizedLabel(domain._getMemberFromSqlValue(sqlValue));
        }
        return null;
      }
      
      public static string GetEnumLabel(Enum enumeration)
      {
        if (enumeration == null)
          return "";
        Domain domain = LookupDomain(enumeration.GetType());
        if (domain != null)
        {
          return domain.GetLocalizedLabel(enumeration);
        }
        return null;
      }

      public static object GetMember(System.Type enumType, object sqlValue)
      {
        Domain domain = LookupDomain(enumType);
        if (domain != null)
        {
          return domain._getMemberFromSqlValue(sqlValue);
        }
        return null;
      }

      /// <summary>
      /// Returns the member whose sqlValue is given, or defaultValue
      /// if sqlValue is null or no member matches it
      /// </summary>
      /// <param name="enumType"></param>
      /// <param name="sqlValue"></param>
      /// <param name="defaultValue"></param>
      /// <returns></returns>
      public static object GetMember(System.Type enumType, object sqlValue, object defaultValue)
      {
        Domain domain = LookupDomain(enumType);
        if (domain != null)
        {
          return domain._getMemberFromSqlValue(sqlValue, defaultValue);
        }
        return null;       
      }

      public static object GetSqlValue(Enum enumeration)
      {
        Domain domain = LookupDomain(enumeration.GetType());
        if (domain != null)
        {
          return domain._getSqlValue(enumeration);
        }
        return null;
      }

      /// <summary>
      /// Returns the SqlValue of an object. If the object is null or not an enum,
      /// returns an empty string
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      public static string GetSqlValueFromObject(Object value)
      {
        if(value == null)
          return "";
        if(!value.GetType().IsEnum)
          return "";
        Domain domain = LookupDomain(value.GetType());
        if(domain == null)
          return "";
        object enumValue = domain._getSqlValue((Enum)value);
        if(enumValue == null)
          return "";
        return enumValue.ToString();
      }

      public static VallaraHashtable GetLocalizedLabels(Type enumType)
      {
        VallaraHashtable enumLabels = new VallaraHashtable();
        Domain enumDomain = LookupDomain(enumType);
        if (enumDomain != null)
        {
          foreach (Enum member in Enum.GetValues(VallaraType.GetNotNullableType(enumType)))
            enumLabels.Add(member, enumDomain.GetLocalizedLabel(member));
        }
        enumLabels.SetReadOnly();
        return enumLabels;
      }

      private object _getSqlValue(Enum enumeration)
      {
        _initIfNeeded();
        //for Flags enums, the enumeration object cast to the right type
        if(EnumIsFlags)
        {
          // A flags value is returned as its underlying integral, e.g. a combined 5 on an int enum
          // gives int 5, with no lookup of attribute SQL values.
          TypeCode typecode = Convert.GetTypeCode(enumeration);
          return System.Convert.ChangeType(enumeration,typecode);
        }
        object member = this._mapEnumIfNeeded(enumeration);
        object sqlValue = _sqlValueByMember[member];
        // A member missing from the map, such as one skipped during init, falls back to converting
        // its value.
        if (sqlValue == null)
        {
          sqlValue = this._underlyingDomain.ConvertValue(member);
        }
        return sqlValue;
      }


      
      /// <summary>
      /// Returns enum member associated to the sqlvalue
      /// or objectValue (enum casted into the correct sql domain) if 
      /// the sqlvalue is not found
      /// </summary>
      /// <returns></returns>
      private object _getMemberFromSqlValue(object sqlValue)
      {
        return _getMemberFromSqlValue(sqlValue, null);
      }

      private object _getMemberFromSqlValue(object sqlValue, object defaultVal)
      {
        // A null sqlValue always returns defaultVal, so the nullable check just below is never
        // reached with null.
        if(sqlValue == null)
          return defaultVal;
        if (this.IsNullable && sqlValue == null) return null;

        if(TypeIsNumeric)
        {
          string sqlValueAsStr = sqlValue as string;
          if(!String.IsNullOrEmpty(sqlValueAsStr))
          {
            //first char of sqlValue should be digit (for sbyte,byte,short,int and long)
            //but not for decimal,double,float and obviously datetime : 
            //can't override NeedsXmlQuotes() otherwise
            //to keep xml compatibility we don't test this for floaty types since they can miss quotes
            if (!Char.IsDigit(sqlValueAsStr, 0))
            {
              return null;
            }
          }
        }
        _initIfNeeded();
        object val;
        // If conversion to the column type fails, the raw value is used as the key as it stands.
        if(!_underlyingDomain.TryConvertValue(sqlValue, out val))
        {
          val = sqlValue;
        }
        object member = _memberBySqlValue[val];
        if (member == null)
        {
          //if this fails, an exception is thrown
          try
          {
            // Integral values with no mapped SQL value still become enum instances, possibly
            // undeclared ones; non-integral keys throw and are left null.
            member = Enum.ToObject(this._getNotNullableType(),val);
          }
          catch {}
        }
        if (member == null) member = defaultVal;
        return member;
      }
      
      protected internal override bool NeedsSqlEscape()
      {
        return UnderlyingDomain.NeedsSqlEscape();
      }
      
      public override bool NeedsSqlQuotes()
      {
        return UnderlyingDomain.NeedsSqlQuotes();
      }
      
      public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
      {
        Enum en = val as Enum;
        if (en != null)
          val = this._getSqlValue(en);
        return UnderlyingDomain.FormatSqlValue(dialect, val);
      }
      
      public override string SoapFormat(object val)
      {
        return UnderlyingDomain.SoapFormat(this._getSqlValue((Enum)val));
      }
      
      public override object SoapParse(string str)
      {
        // A null SOAP string maps to the default: null when nullable, otherwise the first declared
        // member.
        if (str == null)
          return DefaultValue;
        else
          return ConvertValue(UnderlyingDomain.SoapParse(str));
      }

      public override string FormatValue(object val)
      {
        Enum en = val as Enum;
        if (en != null)
          return UnderlyingDomain.FormatValue(_getSqlValue(en));
        else
          return UnderlyingDomain.FormatValue(val);
      }

      public override object ParseValue(string s)
      {
        // The order below matters: SQL value first, then member name, then localized label, then
        // the raw underlying parse. A string that is both a SQL value and a member name resolves
        // as the SQL value.
        if (IsNullable && string.IsNullOrEmpty(s))
          return null;

        // be careful about localized, integer and enum labels ...
        // it will work with DataGrid, but not in all cases
        object mod = null;
        
        // sqlvalue ?
        try
        {
          mod = this._getMemberFromSqlValue(s);
        }
        catch (Exception) { }
        if (mod != null) return mod;

        // member label (xml)
        try
        {
          mod = Enum.Parse(this._getNotNullableType(), s);
        }
        catch (Exception) { }
        if (mod != null) return mod;

        // label localized
        foreach (object member in Enum.GetValues(this._getNotNullableType()))
        {
          string label = GetLocalizedLabel(member);
          // The comparison is ordinal and case-sensitive, in the current culture's labels.
          if (label != null && s.Equals(label))
            return member;
        }

        // see above
        object obj = _underlyingDomain.ParseValue(s);
        //si obj n'est pas une valeur valide, résultat spécifique côté c# et côté .net !
        //du coup on retourne que l'objet souple si la valeur n'est pas acceptée
        try
        {          
          // The last resort returns an enum instance when the parsed value is integral, and
          // otherwise the underlying parsed value itself, so callers may get a non-enum back.
          obj = Enum.ToObject(this._getNotNullableType(), obj);
        }
        catch { }
        return obj;
      }

      public override object ConvertValue(Object val)
      {
        Enum valEnum = val as Enum;
        if(valEnum != null)
        {
          return this._mapEnumIfNeeded(valEnum);
        }
        else
        {
          String valStr = val as String;
          if(valStr != null)
          {
            return this.ParseValue(valStr);
          }
          else
            return _getMemberFromSqlValue(val);
        }
      }
      
      public override object ConvertToNativeType(object val)
      {
        // Null maps to the default value rather than null, which means the first member on
        // non-nullable domains.
        if (val == null) return this.DefaultValue;
        if (val is Enum) return val;
        //allocation for every call is not a problm since this statement is not reached when there is nothing
        //to change for the argument
        return ParseValue(val.ToString());
      }

      public VallaraDomain UnderlyingDomain
      {
        get
        {
          return _underlyingDomain;
        }
      }

      public override object DefaultValue
      {
        get
        {
          if (IsNullable) return null;
          //always return the first member of the enum
          return Enum.GetValues(this.Type).GetValue(0);
        }
      }
      
      public override string GetSqlTypeString(PrinoraSqlDialect dialect)
      {
        return UnderlyingDomain.GetSqlTypeString(dialect);
      }

      public override int CompareValues(object val1, object val2)
      {
        // Reference equality catches the case of both being null; boxed equal enums are different
        // references and go on to the SQL value comparison.
        if (val1 == val2)
        {
          return 0;
        }
        if (val1 == null)
        {
          return -1;
        }
        if (val2 == null)
        {
          return 1;
        }
        object enum1 = this.ConvertValue(val1);
        object enum2 = this.ConvertValue(val2);
        // Ordering follows the SQL values, not declaration order; both values must convert to
        // enums or the casts throw.
        return this.SqlDomain.CompareValues(GetSqlValue((Enum)enum1), GetSqlValue((Enum)enum2));
      }

      #region VallaraDatasource implementation

      // calls should be made on _getNotNullableType - because Enum says no for Nullable<T>
      public IEnumerator GetEnumerator()
      {
        return Enum.GetValues(_getNotNullableType()).GetEnumerator();
      }

      /// <summary>
      /// create an iterator over a page
      /// </summary>
      /// <param name="page"></param>
      /// <param name="length"></param>
      /// <param name="lastPageLength"></param>
      /// <returns></returns>
      public IEnumerator GetPageIterator(int page, int length, int lastPageLength)
      {
        // The page arguments are ignored; the whole member list is always returned.
        return Enum.GetValues(_getNotNullableType()).GetEnumerator();
      }

      /// <summary>
      /// Returns the arraylist of all enum member
      /// </summary>
      public VallaraArrayList LocalizedLabels
      {
        get
        {
          VallaraArrayList returnList = new VallaraArrayList();
          foreach (Enum member in Enum.GetValues(this._getNotNullableType()))
            returnList.Add(this.GetLocalizedLabel(member));
          return returnList;
        }
      }

      /// <summary>
      /// sorted ... - unsupported yet
      /// </summary>
      /// <param name="str"></param>
      /// <returns></returns>
      public VallaraDatasource SortedBy(string str)
      {
        return null;
      }

      /// <summary>
      /// Nombre de membres
      /// </summary>
      public int Count
      {
        get
        {
          // Reads names on _getNotNullableType, like the other members.
          return Enum.GetNames(_getNotNullableType()).Length;
        }
      }

      /// <summary>
      /// Returns this
      /// </summary>
      public VallaraDomain ElementDomain
      {
        get
        {
          return this;
        }
      }

      public int MatchObject(VallaraExpression exp, VallaraEvaluationContext evalContext,
        string val, bool ignoreCase)
      {
        return 0;
      }

      #endregion
      
      public override object ConvertToComponentModelType(object val)
      {
        if (val is VallaraEnum) return val;
        if (val is string) return val;
        if (val == null) return null;
        // Any other value is turned into a member through ParseValue and shown as its localized
        // label.
        return GetLocalizedLabel(ParseValue(val.ToString()));
      }

    }
  }
  
  /// <summary>
  /// Abstract class to be used as element type in VallaraDomains that wish to provide generic YES/Ignore/NO behaviours.
  /// </summary>
  [Serializable]
  public abstract class VallaraTriState : VallaraEnum
  {
    /// <summary>
    /// No enum value
    /// </summary>
    public const int No = -1;
    /// <summary>
    /// Ignore Enum value (that means that the corresponding value should not appear in the UI)
    /// </summary>
    public const int Ignore = 0;
    /// <summary>
    /// Yes Enum value
    /// </summary>
    public const int Yes = 1;
    /// <summary>
    /// Provides access to the default VallaraDomain of VallaraTriState objects (an Enum base Domain)
    /// </summary>
    public static readonly VallaraDomain DefaultDomain = new VallaraEnum.Domain(typeof(VallaraTriState));

    /// <summary>
    /// No VallaraTriState-derived instances should be created using this constructor.
    /// </summary>
    protected VallaraTriState() { }
  }
}
