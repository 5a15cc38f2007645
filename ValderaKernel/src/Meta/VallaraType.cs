using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta {
  
  ///  This class defines UBL type constants and provides associated helper functions.
  ///
  ///  Unless you are modifying (developing) UBL, you'll never get any need to define VallaraType
  ///  constants and there's no point to actually read further than this line.
  ///  Unless you are programming the compiler, it's of no use to you.
	public sealed class VallaraType {
    #region Constant Declaretions
		// Primitive (embedded) types
    public const byte Error			      = 0;		// Used as an error code when returned from a function
    /// <summary>
    /// The numeric values are distinct codes, not ordered by meaning. New codes must not reuse an
    /// existing value: StringUnicode took 24 after Guid's 23.
    /// </summary>
    public const byte Void			      = 1;
    public const byte CSharpObject		= 2;
		
    // INSTANCE TYPES
    public const byte VallaraObject		    = 3;		// Base for any class object
		public const byte Array			      = 4;
		public const byte Boolean		      = 5;
		public const byte Integer		      = 6;
		public const byte Real			      = 7;
		public const byte Decimal		      = 8;
		public const byte Character		    = 9;
		public const byte String		      = 10;
    /// <summary>
    /// Declared out of numeric order; its value follows Guid.
    /// </summary>
    public const byte StringUnicode   = 24;   // Char type used for unicode processing. In most db system, this is just SqlChar like ValdeRa.String, but Sql99 have a proper type for this kind of data
		public const byte Date			      = 11;

    /// <summary>
    ///  VallaraTimeSpan.
    /// </summary>
		public const byte Time			      = 12;
    /// <summary>
    /// VallaraDateTime.
    /// </summary>
		public const byte Timestamp		    = 13;
    public const byte Duration		    = 14;
		public const byte Money			      = 15;
		public const byte Collection	    = 16;

    /// <summary>
    /// Instance of VallaraValue subtypes implementations :
    /// VallaraScalarValue, VallaraVectorValue or VallaraOuterValue.
    /// </summary>
		public const byte Value			      = 17;
		public const byte XmlDocument	    = 18;
    public const byte Map			        = 19;
    public const byte Variant		      = 20;
    public const byte Memo		        = 21;
    public const byte ByteArray	      = 22;
    public const byte Guid            = 23;   // Used by Security Framework in the main cs/bl layers. Maps System.Guid to db
    #endregion  // Constant Declarations

    #region Static Methods
    public static bool IsTypeByte(Type type) {
      return (type == typeof(byte) || type == typeof(byte?));
    }

    public static bool IsTypeSByte(Type type) {
      return (type == typeof(sbyte) || type == typeof(sbyte?));
    }

    public static bool IsTypeShort(Type type) {
      return (type == typeof(short) || type == typeof(short?));
    }

    public static bool IsTypeInt(Type type) {
      return (type == typeof(int) || type == typeof(int?));
    }

    public static bool IsTypeLong(Type type) {
      return (type == typeof(long) || type == typeof(long?));
    }

    public static bool IsTypeDecimal(Type type) {
      return (type == typeof(decimal) || type == typeof(decimal?));
    }

    public static bool IsTypeDouble(Type type) {
      return (type == typeof(double) || type == typeof(double?));
    }

    public static bool IsTypeFloat(Type type) {
      return (type == typeof(float) || type == typeof(float?));
    }

    public static bool IsTypeGuid(Type type) {
      return (type == typeof(System.Guid) || type == typeof(System.Guid?));
    }

    /// <summary>
    /// Only Nullable forms count here; the plain value types are checked by IsIntegerNotNullable.
    /// </summary>
    public static bool IsIntegerNullable(Type type) {
			return (type == typeof(byte?)
				|| type == typeof(sbyte?)
				|| type == typeof(short?)
				|| type == typeof(int?)
				|| type == typeof(long?));
		}

    /// <summary>
    /// decimal? is counted as floating point, so it maps to VallaraType.Decimal alongside double? and
    /// float?.
    /// </summary>
    public static bool IsFloatingPointNullable(Type type) {
			return (type == typeof(double?) || type == typeof(float?) || type == typeof(decimal?));
		}

		public static bool IsNumericNullable(Type type) {
			return (IsIntegerNullable(type) || IsFloatingPointNullable(type));
		}

    public static bool IsIntegerNotNullable(Type type) {
			return (type == typeof(byte)
				|| type == typeof(sbyte)
				|| type == typeof(short)
				|| type == typeof(int)
				|| type == typeof(long));
		}
  	public static bool IsFloatingPointNotNullable(Type type) {
			return (type == typeof(double) || type == typeof(float) || type == typeof(decimal));
		}
		public static bool IsNumericNotNullable(Type type) {
			return (IsIntegerNotNullable(type) || IsFloatingPointNotNullable(type));
		}

		public static bool IsNumeric(Type type) {
			return (IsNumericNotNullable(type) || IsNumericNullable(type));
		}
    public static bool IsNullable(Type t) {
      // Every reference type counts as nullable, including string and arrays.
      if(!t.IsValueType)
        return true; // ref-type
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
        return true; // Nullable<T>
      return false; // value-type
    }
		public static bool IsNullableEnum (Type type) {
      // Only Nullable<T> passes both tests, since reference types are rejected as non-generic or
      // checked by their first generic argument. For example, int?[] is not generic, and
      // Nullable<DayOfWeek> yields true.
      if(IsNullable(type) && type.IsGenericType) {
        Type[] args = type.GetGenericArguments();
        if(args.Length>0)
		      return type.GetGenericArguments()[0].IsEnum;
      }
      return false;
		}

		public static bool IsNotNullableEnum(Type type) {
			return type.IsEnum;
		}

    public static bool IsEnum(Type type) {
			return (IsNotNullableEnum(type) || IsNullableEnum(type));
		}

    public static bool IsNotNullableBool(Type type) {
      return type == typeof(bool);
		}

    public static bool IsNullableBool(Type type) {
      return type == typeof(bool?);
		}

    public static bool IsBool(Type type) {
			return (IsNotNullableBool(type) || IsNullableBool(type));
		}

    public static Type GetNotNullableType(Type type)
    {
      // Returns the input unchanged unless it is Nullable<T>. For example, int? gives int, and
      // string gives string.
      if (!IsNullable(type) || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
        return type;
      return type.GetGenericArguments()[0];
    }

    /// <summary>
    /// Every integer width maps to Integer, and every floating or decimal type maps to Decimal.
    /// Only the non-nullable DateTime and bool are recognised, so DateTime? and bool? throw.
    /// </summary>
    public static byte GetVallaraTypeFromSystemType(Type type)
    {
      if (IsIntegerNotNullable(type) 
        || IsIntegerNullable(type))
        return VallaraType.Integer;
      if (IsFloatingPointNotNullable(type) 
        || IsFloatingPointNullable(type))
        return VallaraType.Decimal;
      if (IsTypeGuid(type))
        return VallaraType.Guid;
      if (type == typeof(string))
        return VallaraType.String;
      if (type == typeof(System.DateTime))
        return VallaraType.Timestamp;
      if (type == typeof(byte[]))
        return VallaraType.ByteArray;
      if (type == typeof(bool))
        return VallaraType.Boolean;
      // The message has no closing quote after the type name.
      throw new VallaraException("Could not determine the VallaraType of type '" + type.FullName);
    }
    #endregion
	}
}
