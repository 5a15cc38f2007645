using System;
using System.Data;
using System.Reflection;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Sql;


namespace Valdera.Kernel.Core {

	/// <summary>Base for Kernel and system defined enumerated values.   Instances of this class
	/// are singletons.
	/// </summary>
	[Serializable]
	public abstract class VallaraEnum : VallaraValue, ISerializable {

		private static readonly char[] _whiteChars = new char[] {' ', '\t', '\n', '\r', '\f'};


		/// <summary>The database value (if there is one) that this enum maps to.</summary>
		public readonly object SqlValue;

		/// <summary>Creates a new <code>VallaraEnum</code> instance.</summary>
		protected internal VallaraEnum (int i, object sqlValue, VallaraStringResourceDelegate resourceDelegate): this(i, sqlValue) {
			_resourceDelegate = resourceDelegate;
		}


		protected internal VallaraEnum (int i, object sqlValue) {
			I = i;
			// A string SqlValue is stored trimmed of the characters in _whiteChars. Any other
			// value, including null, is stored as given.
			string as0 = sqlValue as string;
			if ((object)as0 == null)
                SqlValue = sqlValue;
			else SqlValue = as0.Trim(_whiteChars);
		}


		protected internal VallaraEnum (int i) {
			I = i;
		}


		/// <summary>Returns the immediate label name for the given enum value.
		/// The name is subject to resource handling.
		/// </summary>
		public string Label {
			get {
				if (_resourceDelegate != null)
					return _resourceDelegate();
                else return ToString();
			}
		}


		/// <summary>Each language dependent instance of an enumerated variable may optionally
		/// carry with it a resource delegate.   The resource delegate returns the localized
		/// form of the enumeration's name.
		/// </summary>
		public VallaraStringResourceDelegate ResourceDelegate {
			get {
				return _resourceDelegate;
			}
		}

		/// <summary>An readonly integer that uniquely identifies this enum.   It is assigned
		/// at runtime.   Enums in different domains are guaranteed to have different
		/// integer values. 
		/// </summary>
		public readonly int I;

        /// <summary>Returns the enumeration's value qualified by the name of its domain.
        /// </summary>
        public string ToFullString()
        {
            Domain domain = (Domain)VallaraDomain.Lookup(GetType());
            if (domain == null)
                return GetType().FullName + "." + GetType().FullName + "_" + I;
            return domain.Name + '.' + domain.FormatValue(this);
        }


        /// <summary>Returns a string that notionally represents the enumerated constant
        /// value.   The string takes the form: ConstantClass.ConstantName.
        /// </summary>
        public string ToConstantString()
        {
            Domain domain = (Domain)VallaraDomain.Lookup(GetType());
            if (domain == null)
                return GetType().FullName + '.' + GetType().FullName + "_" + I;
            return domain.FormatConstant(this);
        }
		public override string ToString()
		{
			Domain domain = (Domain)VallaraDomain.Lookup(GetType());
			if (domain == null)
				return GetType().FullName + '_' + I;
			return domain.FormatValue(this);
		}


        private VallaraStringResourceDelegate _resourceDelegate;


		#region Deserialization

		/// <summary>
		/// Serialization writes the Serialized surrogate, holding the type name and the value's
		/// name, rather than this object. On the way back the surrogate resolves to the existing
		/// singleton, so reference identity is kept after a round trip.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public void GetObjectData (SerializationInfo info, StreamingContext context) {
			string value = GetType().FullName;
			VallaraDomain domain = VallaraDomain.Find(value);
			info.SetType(typeof(Serialized));
			info.AddValue("Type", value);
			info.AddValue("Value", domain.FormatValue(this));
		}


        /// <summary>Serialization surrogate that resolves to the singleton enum instance.
        /// </summary>
        [Serializable]

		public class Serialized : IObjectReference, ISerializable {

			/// <summary>
			/// The domain is found by type name and the name is parsed. The result is the same
			/// instance that is held in the static field.
			/// </summary>
			protected internal Serialized (SerializationInfo info, StreamingContext context) {
				string str = info.GetString("Type");
				string s = info.GetString("Value");
				VallaraDomain domain = VallaraDomain.Find(str);
				_enum=(VallaraEnum)domain.ParseValue(s);
			}

			[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
			public void GetObjectData (SerializationInfo info, StreamingContext context) {
				// Only VallaraEnum writes this surrogate's data. The surrogate itself is never meant
				// to be serialized.
				throw new VallaraException("invalid call to GetObjectData");
			}


			[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
			public Object GetRealObject (StreamingContext context) {
				return _enum;
			}


			private VallaraEnum _enum;
		}

		#endregion Deserialization


		/// <summary>Returns the <code>Domain</code> instance for the given enum type,
		/// creating it if necessary.   The boolean argument <code>stronglyTyped</code>
		/// must be true if the enumerations are held in static fields of the enum's
		/// own type.   If set to false, enum values will be carried as integers.
		/// </summary>
		internal static Domain MakeDomain (Type type, bool stronglyTyped, VallaraDomain sqlType, bool isNullable) {
			// The key includes nullability, so the nullable and non-nullable domains of a type are
			// separate instances.
			string key = VallaraDomain.MakeKey(type, isNullable, null);
			Domain domain = (Domain)VallaraDomain.Lookup(key);
			if (domain == null)
                domain=new Domain(type,stronglyTyped,sqlType,key,isNullable);
			return domain;
		}


		public static Domain MakeDomain (Type type) {
			// A CLR Enum type is treated as strongly typed. Any other type carries its values as
			// integers.
			return MakeDomain(type, typeof(Enum).IsAssignableFrom(type), null, false);
		}


		public VallaraEnum() : this(0) {}

        protected internal VallaraEnum(int i, VallaraStringResourceDelegate resourceDelegate) : this(i, null, resourceDelegate) { }

        protected internal VallaraEnum(int i, double sqlValue, VallaraStringResourceDelegate resourceDelegate) : this(i, VallaraDouble.Box(sqlValue), resourceDelegate) { }

        protected internal VallaraEnum(int i, int sqlValue, VallaraStringResourceDelegate resourceDelegate): this(i,VallaraInteger.Box(sqlValue),resourceDelegate) {}

        protected internal VallaraEnum(int i, double sqlValue): this(i,VallaraDouble.Box(sqlValue)) {}

        protected internal VallaraEnum(int i, int sqlValue): this(i,VallaraInteger.Box(sqlValue)) {}


		public override bool Equals(Object obj) {
			VallaraEnum e = obj as VallaraEnum;
			if (e==null)
				return false;
			else return e.I==I && VallaraCore.AreEqual(e.SqlValue,SqlValue);
		}


		public override int GetHashCode() {
			return I;
		}


		#region Domain


		/// <summary>Creates a new <code>VallaraEnum.Domain</code>.   If the class is not
		/// strongly typed (i.e., it does not have a member variable that
		/// carries the enumerated types) all enums will carry with them
		/// their integer value.
		/// </summary>
    [Serializable]
        public sealed class Domain : VallaraDomain
		{
			private readonly VallaraHashtable _intsToValues;
            private readonly VallaraHashtable _namesToValues = new VallaraHashtable();
            private readonly VallaraHashtable _valuesToNames = new VallaraHashtable();
			private readonly bool _stronglyTyped;
			private object _defValue;
			private int _min, _max;
			private readonly VallaraDomain _sqlType;
			private readonly VallaraHashtable _sqlValuesToValues;
			private readonly VallaraHashtable _valuesToSqlValues;


            private VallaraCollection _allValues;


			public Domain (Type type, bool stronglyTyped) : this(type, stronglyTyped, null) {}


			public Domain (Type type, bool stronglyTyped, VallaraDomain sqlType) : this(type,stronglyTyped,sqlType,type.FullName,false) {}

			internal Domain (Type type, bool stronglyTyped, VallaraDomain sqlType, string key, bool isNullable) : base(6, type,key,isNullable) {
				_stronglyTyped=stronglyTyped;
				_intsToValues= _stronglyTyped ? new VallaraHashtable() : null;
				_defValue=_stronglyTyped ? null : VallaraInteger.Box(0);
				_sqlType=sqlType;
				_sqlValuesToValues=sqlType==null ? null : new VallaraHashtable();
				_valuesToSqlValues=sqlType==null ? null : new VallaraHashtable();
				// _fillHash must run before the fallback below, because it can set _defValue. If
				// it sets nothing, the default becomes the value with the smallest I.
				_fillHash();
				if (_defValue==null)
					_defValue=_intsToValues[VallaraInteger.Box(_min)];
			}


		
			public override VallaraDomain MakeNullable () {
				return MakeDomain(Type,_stronglyTyped,_sqlType,true);
			}


            public Domain (Type type) : this(type, typeof(Enum).IsAssignableFrom(type)) {}


            public override String Name
            {
                get
                {
                    string fullName = Type.FullName;
                    // This is the last segment of the type name, with '$' replaced by '_'.
                    return fullName.Substring(fullName.LastIndexOf('.') + 1).Replace('$', '_');
                }
            }

			public override VallaraDomain SqlDomain {
				get {
					// Without a SQL type, values are stored as Int32.
					return _sqlType==null ? VallaraInteger.Int32Domain : _sqlType;
				}
			}


			private void _fillHash () {
				FieldInfo[] fields = Type.GetFields();
				_min=VallaraInteger.MaxValue;
				_max=VallaraInteger.MinValue;
				for (int i=0; i<fields.Length; ++i) {
					FieldInfo field=fields[i];
					// Only public static readonly or const fields count as values. Other members
					// of the type are ignored.
					if (field.IsPublic && field.IsStatic && (field.IsInitOnly || field.IsLiteral))
						if (!_stronglyTyped && field.FieldType.Equals(typeof(int))) {
							String name=field.Name;
							object val=VallaraReflect.EvalField(null,field);
							_namesToValues[name]=val;
							_valuesToNames[val]=name;
							int eval=VallaraInteger.Unbox(val);
							if (_min>eval) _min=eval;
							if (_max<eval) _max=eval;
						}
						else if (_stronglyTyped && field.FieldType.Equals(Type)) {
							String name=field.Name;
							object val=VallaraReflect.EvalField(null,field);
							_namesToValues[name]=val;
							_valuesToNames[val]=name;
							VallaraEnum e=val as VallaraEnum;
							int eval;
							if (e!=null)
                                eval=e.I;
							else {
								Enum enm=val as Enum;
								if (enm!=null)
									eval=Convert.ToInt32(enm);
								else throw new VallaraException("invalid value: "+val);
							}
							_intsToValues[VallaraInteger.Box(eval)]=val;
							if (_min>eval) _min=eval;
							if (_max<eval) _max=eval;
							if (eval==0) _defValue=val;
							if (_sqlType!=null) {
								// When a SQL type is given, every value must carry a SqlValue. The
								// code here also relies on the field holding a VallaraEnum.
								VallaraCore.Assert(e.SqlValue!=null);
								_sqlValuesToValues[e.SqlValue]=e;
								_valuesToSqlValues[e]=e.SqlValue;
								if (e.SqlValue is string) {
									String sqlValue=(string)e.SqlValue;
									// A second lookup key is added without trailing whitespace, so
									// a padded database value still finds its enum. For example,
									// "AB  " also maps under "AB".
									String tailTrimmed=VallaraString.TailTrim(sqlValue);
									if (tailTrimmed.Length < sqlValue.Length)
										_sqlValuesToValues[tailTrimmed]=e;
									if (tailTrimmed.Length==0)
										_defValue=e;
								}
								// A decimal zero SqlValue is used as the default only when nothing
								// else has claimed it.
								if (_defValue == null && e.SqlValue is Decimal && ((decimal)e.SqlValue == new Decimal(0)))
									_defValue = e;
							}
						}
				}
				_namesToValues.SetReadOnly();
				_valuesToNames.SetReadOnly();
				if (_intsToValues!=null)
					_intsToValues.SetReadOnly();
				if (_valuesToSqlValues!=null)
					_valuesToSqlValues.SetReadOnly();
				if (_sqlValuesToValues!=null)
					_sqlValuesToValues.SetReadOnly();
			}


		
			public override bool IgnoreXmlNull () {
				return true;
			}


			public override int CompareValues (object val1, object val2) {
				if (val1==val2)
					return 0;
				else if (val1==null)
					return -1;
				else if (val2==null)
					return 1;
				else {
					int i;
					if (_stronglyTyped) {
						VallaraEnum e1=val1 as VallaraEnum;
						if (e1!=null) {
							VallaraEnum e2=(VallaraEnum)val2;
							// With a SQL type, ordering follows the database values, not I.
							if (_sqlType!=null) {
								return _sqlType.CompareValues(e1.SqlValue,e2.SqlValue);
							}
							i=e1.I - e2.I;
						}
						else
							i=Convert.ToInt32((Enum)val1) - Convert.ToInt32((Enum)val2);
					}
					else i=VallaraInteger.Unbox(val1) - VallaraInteger.Unbox(val2);
					// The difference is reduced to -1, 0 or 1.
					return (i==0) ? 0 : (i<0) ? -1 : 1;
				}
			}


			public override String GetSqlTypeString (PrinoraSqlDialect dialect) {
				return _sqlType==null ? dialect.IntegerTypeString : _sqlType.GetSqlTypeString(dialect);
			}


			public override void FillDbParameter (PrinoraSqlDialect dialect, IDbDataParameter parameter) {
				if (_sqlType==null)
					parameter.DbType=DbType.Int32;
				else _sqlType.FillDbParameter(dialect,parameter);
			}


			internal override void PutSqlValue (PrinoraSqlDialect dialect, object val, IDbDataParameter parameter) {
				if (_sqlType==null)
					parameter.Value=val;
				else {
					// The database receives the enum's SqlValue, and null passes through as null.
					object v=val==null ? null : ((VallaraEnum)val).SqlValue;
					_sqlType.PutSqlValue(dialect,v,parameter);
				}
			}


			public VallaraEnum GetFromSqlValue (object val, VallaraEnum defValue) {
				object e=null;
				if (val!=null) {
					e=_sqlValuesToValues[val];
				}
				return e==null ? defValue : (VallaraEnum)e;
			}
  

			public VallaraEnum GetFromSqlValue (object val) {
				return GetFromSqlValue(val,null);
			}


			public override object GetSqlValue (VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex) {
				if (_sqlType==null) {
					if (_stronglyTyped)
						return _intsToValues[VallaraInteger.Box(rs.GetInt(colIndex))];
					else return VallaraInteger.Box(rs.GetInt(colIndex));
				}
				object obj=_sqlType.GetSqlValue(cache,dialect,rs,colIndex);
				if (obj==null)
					return null;
				// A stored value with no matching enum becomes a MissingEnum rather than an error.
				// It is logged once per distinct value.
				VallaraEnum enm=(VallaraEnum)_sqlValuesToValues[obj];
				if (enm==null)
                    enm=VallaraEnum.MissingEnum.Make(this,obj);
				return enm;
			}


			public override object DefaultValue {
				get {
					// A nullable domain always defaults to null.
					return IsNullable ? null : _defValue;
				}
			}


			public override bool NeedsSqlQuotes () {
				return (_sqlType!=null && _sqlType.NeedsSqlQuotes());
			}


			public override string FormatSqlValue (PrinoraSqlDialect dialect, object val) {
				VallaraEnum e=val as VallaraEnum;
				if (_sqlType==null) {
					if (val==null)
						return "NULL";
					else if (_stronglyTyped) {
						if (e!=null)
							return e.I.ToString();
						else return Convert.ToInt32((Enum)val).ToString();
					}
					else {
						return val.ToString();
					}
				}
				else return _sqlType.FormatSqlValue(dialect,val==null ? null : e.SqlValue);
			}


		
			public override string SoapFormat (object val) {
				return ((VallaraEnum)val).SqlValue.ToString();
			}


			public override object SoapParse (String str) {
				if (str==null)
					return DefaultValue;
				else return ConvertValue(str);
			}


			public override string FormatValue (Object val) {
				if (val==null) {
					// Null formats as null for a nullable domain and as an empty string otherwise.
					if (IsNullable)
						return null;
					else return "";
				}
				String s = _valuesToNames[val] as String;
				if (s==null) {
					MissingEnum me=val as MissingEnum;
					// A MissingEnum has no name, so it is shown as "MissingEnum_" followed by its
					// stored value.
					if (me != null)
						s="MissingEnum_" + me.SqlValue;
					else throw new VallaraException("bad enum value: " + val.GetType());
				}
				return s;
			}


			public override string FormatConstant (Object val) {
				string typeName = Type.FullName;
                typeName= typeName.Substring(typeName.LastIndexOf('.')+1);
				// A nested type's '+' separator becomes '.', so the result reads like source code.
				typeName=typeName.Replace('+','.');
                return typeName+'.'+FormatValue(val);
			}


			public override Object ParseValue (String s) {
                if (IsNullable && string.IsNullOrEmpty(s))
                    return null;
				// Input that starts with a digit is parsed as an integer. In a strongly typed
				// domain it is mapped to the enum instance with that I.
				if (char.IsDigit(s[0])) {
					object boxed=VallaraInteger.Box(VallaraInteger.Parse(s));
					return _stronglyTyped ? _intsToValues[boxed] : boxed;
				}
				else {
					Object val=_namesToValues[s];
					if (val!=null)
						return val;
					else if (_allValues != null) {
						foreach (VallaraEnum e in _allValues) {
							if (e.Label != null && s.Equals(e.Label.ToString()))
								return e;
						}
					}
					throw new VallaraException("bad enum value: "+s);
				}
			}


			public override Object ConvertValue (Object val) {
				if (val==null)
					return null;
				else if (val is VallaraEnum)
					return val;
				else if (val is Enum)
					return val;
				if (_sqlValuesToValues!=null) {
					object tmp=_sqlValuesToValues[val];
					if (tmp!=null)
						return tmp;
					// A value equal to the SQL type's default converts to null when no enum claims
					// it.
					if (VallaraCore.AreEqual(val,_sqlType.DefaultValue))
						return null;
				}
				if (VallaraInteger.IsBoxed(val))
					return _stronglyTyped ? _intsToValues[val] : val;
				else {
					string s=val as String;
					if (s!=null) {
						// An empty string converts to null and is not parsed.
						if (s.Length==0)
							return null;
						else return ParseValue(s);
					}
					else throw VallaraCore.InternalError("Cannot convert to enum: "+val);
				}
			}


			/// <summary>Return the enum from its integer <code>I</code> value.
			/// </summary>
			public VallaraEnum FromInt (int i) {
				VallaraCore.Assert(_stronglyTyped);
				object x=VallaraInteger.Box(i);
                return(VallaraEnum)_intsToValues[x];
            }


			/// <summary>Returns a collection of all possible values of this enum.
			/// The collection is kind of a <code>foreach</code> wrapper around
			/// all legal values.
			/// </summary>
			public VallaraCollection Values {
				get {
					VallaraCore.Assert(_stronglyTyped);
					if (_allValues == null) {
						VallaraCollection col = NewCollection();
						foreach (VallaraEnum e in _namesToValues.Values) {
                            col.Add(e);
						}
						_allValues = (VallaraCollection) col.SortedBy("I");
					}
					return _allValues;
				}
			}


			/// <summary>Return the corresponding <code>VallaraEnum</code> from a DBMS value.   In the
			/// normal course of business, you'll never see a <code>MissingEnum</code> leak
			/// out.   The DBMS should only deliver up existing ones.   But, if the
			/// databases get out of sync, missing enums will appear.
			/// </summary>
            public VallaraEnum LookupSqlValue(object val)
            {
                VallaraEnum v = (VallaraEnum)_sqlValuesToValues[val];
                // MissingEnum.Lookup returns null for a value that has never been read from the
                // database.
                return v != null ? v : MissingEnum.Lookup(val);
            }

			/// <summary>Returns an <code>VallaraCollection</code> of the values (as
			/// an <code>IEnumerable</code>) suitable for suppling data sources
			/// so that we can generate <code>DataList</code>'s, etc.   The
			/// collection is the same as that produced by <code>Values</code>.
			/// </summary>
			public VallaraCollection GetValuesDataSource () {
				return Values;
			}


			public override object ToSqlValue (object val) {
				VallaraEnum enm1=val as VallaraEnum;
				if (enm1!=null)
					return enm1.SqlValue;
				else return val;
			}


			public override object ConvertToComponentModelType (object val) {
				if (val is VallaraEnum)
					return val;
                else if (val == null)
                    return null;
				return ParseValue(val.ToString());
			}
		}
		#endregion Domain

		#region MissingEnum
		[Serializable]
		public sealed class MissingEnum: VallaraEnum {
			
			private static VallaraHashtable _enums=new VallaraHashtable();


			private MissingEnum (int i, object sqlValue) : base(i,sqlValue) {
			}


			public static VallaraEnum Make (Domain domain, Object val) {
				// The table is static and shared across threads, so each lookup and insert happens
				// under its lock.
				lock(_enums.SyncRoot) {
					VallaraEnum e = (VallaraEnum)_enums[val];
					if (e == null) {
						VallaraLog.Warning("MISSING_ENUM_VALUE", domain.Name + "." + val);
						e = new MissingEnum(_enums.Count, val);
						_enums[val] = e;
					}
					return e;
				}
			}


			public static VallaraEnum Lookup(Object val) {
				lock(_enums.SyncRoot) {
					return (val == null) ? null : (VallaraEnum)_enums[val];
				}
			}
		}
		#endregion MissingEnum
	}
}
