/*
 * Maps Guids to and from text, storage and SQL for the metadata layer. Box keeps a fixed table of
 * boxed Guids, so repeated values can share one object. The nested Domain uses Box for the values
 * it produces whenever PrinoraCoreConfigContainer.BoxGuids is set, and leaves SQL typing, reading
 * and writing to the dialect. ToString26 and FromString26 convert between a Guid and a
 * 26-character base32 text. They share the alphabet and reverse table filled by the static
 * constructor, and both reorder bytes with _swapBytes.
 */
namespace Valdera.Kernel.Core
{
	using System;
	using System.Text;

	using Valdera.Kernel.Meta;
	using Valdera.Kernel.Sql;

	/// <summary>
	/// The VallaraGuid class provides static methods and properties for handling Guids in C#.
	/// It includes a domain object for managing Guids in databases, as well as methods for
	/// boxing, unboxing, parsing, and converting Guids to and from strings. The class also
	/// uses a custom Base32 encoding for converting Guids to a 26-character string representation.
	/// </summary>
	public static class VallaraGuid
	{
		#region Static private fields
		/// <summary>
		/// Table of boxed Guids indexed by hash. Each slot holds at most one box, and a Guid
		/// landing on an occupied slot simply replaces it, so memory stays bounded.
		/// </summary>
		private static readonly object[] _internedGuids = new object[PrinoraCoreConfigContainer.GuidsInternedCount];
		#endregion Static private fields

		#region Static constructor
		/// <summary>
		/// C# runs the field initializers, including the allocation of _base32inv, before this
		/// body, and the loop depends on that. The loop maps each alphabet character's code to its
		/// 5-bit value: for example, 'A' (65) maps to 10 and 'V' (86) maps to 31.
		/// </summary>
		static VallaraGuid()
		{
			_base32chars = "0123456789ABCDEFGHIJKLMNOPQRSTUV".ToCharArray();
			for (int i = 0; i < _base32chars.Length; i++)
				_base32inv[_base32chars[i]] = i;
		}
		#endregion Static constructor

		#region Static methods

		/// <summary>
		/// Returns the boxed version of the specified Guid value.
		/// </summary>
		public static Object Box(Guid val)
		{
			// The % operator gives a negative remainder for a negative hash code, so Math.Abs
			// keeps the index within 0..GuidsInternedCount-1.
			int i = Math.Abs(val.GetHashCode() % PrinoraCoreConfigContainer.GuidsInternedCount);
			Object ret = _internedGuids[i];
			// On a hit, the cached box is returned, so equal Guids passing through here share one
			// object. On a miss, the slot is overwritten with a new box.
			if (ret != null && ((Guid) ret) == val)
				return ret;
			ret = val;
			_internedGuids[i] = ret;
			return ret;
		}

		/// <summary>
		/// Returns a Guid that represents the specified boxed Guid value.
		/// </summary>
		public static Guid Unbox(Object val)
		{
			return (Guid) val;
		}

		#endregion Static methods

		#region Class Domain

		/// <summary>
		/// Describes Guid values for the metadata and SQL layers. Instances come from the two
		/// singletons below, because the constructor is internal.
		/// </summary>
		[Serializable]
		public sealed class Domain : VallaraGenericDomain<Guid>
		{
			#region constructor

			internal Domain(bool isNullable)
				: base(VallaraTypeCode.Guid, typeof(Guid),null, isNullable)
			{}

			#endregion constructor

			#region Properties and methods

			public override bool ShouldBeLoadedOnDemand
			{
				get { return false; }
			}

			public override bool IsPrimitiveType
			{
				get { return true; }
			}

			public override bool IgnoreXmlNull()
			{
				return true;
			}

			/// <summary>
			/// Produces the Guid's hyphenated text inside square brackets.
			/// </summary>
			public override string FormatConstant(Object val)
			{
				return '[' + FormatValue(val) + ']';
			}

			public override int CompareValues(object val1, object val2)
			{
				// Identical references, including two nulls, compare equal. Otherwise null sorts
				// before any Guid, and two Guids are ordered by Guid.CompareTo.
				if (val1 == val2)
					return 0;

				if (val1 == null)
					return -1;
				if (val2 == null)
					return 1;
				return ((Guid) val1).CompareTo((Guid) val2);
			}

			public override int StorageSize
			{
				get
				{
					return 16;
				}
			}

			public override string GetSqlTypeString(PrinoraSqlDialect dialect)
			{
				return dialect.GuidTypeString;
			}

			public override object GetSqlValue(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs, int colIndex)
			{
				// The null check runs only for nullable domains. A non-nullable column is read
				// straight through the dialect.
				if (IsNullable && rs.IsNull(colIndex))
					return null;
				if (PrinoraCoreConfigContainer.BoxGuids)
					return Box(dialect.GetGuidValue(rs, colIndex));
				return dialect.GetGuidValue(rs, colIndex);
			}

			public override void FillDbParameter(PrinoraSqlDialect dialect, System.Data.IDbDataParameter parameter)
			{
				dialect.FillGuidParameter(parameter);
			}

			internal override void PutSqlValue(PrinoraSqlDialect dialect, Object val, System.Data.IDbDataParameter parameter)
			{
				// Null is sent as DBNull, and anything else is handed to the dialect to write.
				if (val == null)
					parameter.Value = System.DBNull.Value;
				else
					dialect.PutGuid(val, parameter);
			}

			public override object DefaultValue
			{
				get
				{
					// A nullable domain defaults to null. Otherwise the default is Guid.Empty,
					// boxed through the interning table when BoxGuids is set.
					if (IsNullable)
						return null;
					if (PrinoraCoreConfigContainer.BoxGuids)
						return Box(Guid.Empty);
					else
						return Guid.Empty;
				}
			}

			public override string FormatSqlValue(PrinoraSqlDialect dialect, object val)
			{
				if (IsNullable && val == null)
					return "NULL";
				return dialect.FormatGuid(val);
			}

			internal override object ConvertSqlValue(PrinoraSqlDialect dialect, Object obj)
			{
				// A missing SQL value falls back to DefaultValue, which is null or Guid.Empty
				// depending on IsNullable.
				if (obj == null)
					return DefaultValue;
				return dialect.ConvertGuidValue(obj);
			}

			public override string FormatValue(object val) 
			{
				// Null becomes null for a nullable domain and an empty string for a non-nullable
				// one.
				if (val == null)
				{
					if (IsNullable)
						return null;
					else
						return "";
				}
				else
					return ((Guid) val).ToString();
			}

			public override object ParseValue(string s)
			{
				// A null or empty string means null only in a nullable domain. Otherwise the text
				// reaches the Guid constructor, which throws for text that is not a Guid.
				if (IsNullable && (s == null || s.Length == 0))
					return null;
				if (PrinoraCoreConfigContainer.BoxGuids)
					return Box(new Guid(s));
				else
					return new Guid(s);
			}

			public override object ConvertValue(Object val)
			{
				if (val == null)
					return DefaultValue;
				// Strings are parsed into a Guid first. Any other non-null value must already be a
				// Guid for the cast below.
				if (val is string)
					val = new Guid((string) val);
				if (PrinoraCoreConfigContainer.BoxGuids)
					return Box((Guid) val);
				else
					return (Guid) val;
			}

			#endregion Properties and methods

			#region Serialization/deserialization

			/// <summary>
			/// Both DefaultDomain and NullableDomain report this same source string.
			/// </summary>
			public override string SourceString
			{
				get { return "VallaraGuid.DefaultDomain"; }
			}

			public override string SDataType
			{
				get
				{
					return "string";
				}
			}

			#endregion Serialization/deserialization
		}
			#endregion Class Domain

		#region Singletons

		public static readonly Domain DefaultDomain = new Domain(false);
		public static readonly Domain NullableDomain = new Domain(true);
		#endregion Singletons

		#region Private methods

		/// <summary>
		/// Any exception from the Guid constructor is wrapped in a VallaraException whose message
		/// includes the word that failed to parse.
		/// </summary>
		internal static Guid Parse(string str, VallaraParsePosition pos)
		{
			string word = VallaraString.ParseWord(str, pos, '-');
			try
			{
				return new Guid(word);
			}
			catch (Exception e)
			{
				throw new VallaraException(e, "Invalid guid value: " + word);
			}
		}

		/// <summary>
		/// Reverses the first four bytes and swaps each of the next two pairs. This turns the
		/// little-endian first three fields from Guid.ToByteArray into the order in which their hex
		/// digits appear in Guid.ToString. Applying the swap twice restores the input, which
		/// FromString26 relies on.
		/// </summary>
		private static byte[] _swapBytes(byte[] inBytes)
		{
			byte[] outBytes = new byte[] {inBytes[3], inBytes[2], inBytes[1], inBytes[0],
			                             	inBytes[5], inBytes[4], inBytes[7], inBytes[6],
			                             	inBytes[8], inBytes[9], inBytes[10], inBytes[11],
			                             	inBytes[12], inBytes[13], inBytes[14], inBytes[15]};
			return outBytes;
		}
		#endregion Private methods

		#region Methods for representing guids in base32

		/// <summary>
		/// Converts the specified guid to its 26 chars string equivalent (uses a non standard base32 encoding), where capital letters and small letters are not distinguished.
		/// </summary>
		public static string ToString26(Guid guid)
		{
			// Encodes bytes 0 to 14 as three 40-bit chunks of eight 5-bit digits each (24
			// characters), then the last byte as two digits, for 26 in all. Guid.Empty gives 26
			// zeros.
			StringBuilder buf = new StringBuilder();
			byte[] guidbytes = _swapBytes(guid.ToByteArray());
			long chunk;

			for (int i = 0; i < 15; i += 5)
			{
				chunk = ((long) guidbytes[i] << 32) + ((long) guidbytes[i + 1] << 24) + ((long) guidbytes[i + 2] << 16) + ((long) guidbytes[i + 3] << 8) + guidbytes[i + 4];
				buf.Append(_base32chars[(chunk >> 35) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 30) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 25) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 20) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 15) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 10) & 0x1FL]);
				buf.Append(_base32chars[(chunk >> 5) & 0x1FL]);
				buf.Append(_base32chars[(chunk) & 0x1FL]);
			}

			// Only 8 bits remain, so the first digit takes the top 3 bits and can only be 0 to 7.
			// For example, a final byte of 0xFF gives '7' then 'V'.
			chunk = guidbytes[15];
			buf.Append(_base32chars[(chunk >> 5) & 0x1FL]);
			buf.Append(_base32chars[(chunk) & 0x1FL]);

			return buf.ToString();
		}

		/// <summary>
		/// Creates a new Guid from its 26 chars representation (base32 encoded, where capital letters and small letters are not distinguished).
		/// </summary>
		public static Guid FromString26(string str26)
		{
			// Upper-casing first lets lowercase input decode the same as uppercase, since the
			// reverse table only maps 0-9 and A-V.
			VallaraCore.Assert(str26.Length == 26);

			byte[] guidbytes = new byte[16];
			int guidindex = 0;
			long chunk;
			char[] chars = str26.ToUpperInvariant().ToCharArray();
			// Each group of eight characters rebuilds a 40-bit chunk and splits it back into five
			// bytes, mirroring ToString26.
			for (int i = 0; i < 24; i += 8)
			{
				chunk = ((long) _base32inv[chars[i]] << 35) + ((long) _base32inv[chars[i + 1]] << 30) + ((long) _base32inv[chars[i + 2]] << 25) + ((long) _base32inv[chars[i + 3]] << 20) +
				        ((long) _base32inv[chars[i + 4]] << 15) + ((long) _base32inv[chars[i + 5]] << 10) + ((long) _base32inv[chars[i + 6]] << 5) + _base32inv[chars[i + 7]];

				guidbytes[guidindex] = (byte) (chunk >> 32);
				guidbytes[guidindex + 1] = (byte) (chunk >> 24);
				guidbytes[guidindex + 2] = (byte) (chunk >> 16);
				guidbytes[guidindex + 3] = (byte) (chunk >> 8);
				guidbytes[guidindex + 4] = (byte) chunk;
				guidindex += 5;
			}
			// The last two digits rebuild byte 15, and the cast to byte drops anything above 8
			// bits.
			chunk = ((long) _base32inv[chars[24]] << 5) + _base32inv[chars[25]];
			guidbytes[15] = (byte) chunk;

			// The bytes are in display order here, so they are swapped back before the Guid
			// constructor reads them.
			return new Guid(_swapBytes(guidbytes));
		}

		#endregion Methods for representing guids in base32

		#region Static fields

		private static char[] _base32chars;
		/// <summary>
		/// The 87 entries cover character codes up to 'V' (86), the highest character in the
		/// alphabet.
		/// </summary>
		private static int[] _base32inv = new int[87];

		#endregion
	}
}
