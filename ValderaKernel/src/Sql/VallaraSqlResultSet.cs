using System;
using System.Data;
using Valdera.Kernel.Core;
using System.Xml;
using Valdera.Kernel.Xml;
using Valdera.Kernel.DateTime;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Result set of a SELECT query.
    /// This class abstracts the underlying database technology (ODBC, ADO, etc...)
    /// </summary>
    public sealed class VallaraSqlResultSet : VallaraObject, IDisposable
    {
        /// <summary>
        /// Creates a result set.
        /// </summary>
        /// <param name="reader">Underlying database result reader.</param>
        public VallaraSqlResultSet(IDataReader reader, string sql)
        {
            // The reader is owned by this result set from here on and is disposed by Close or
            // Dispose.
            _reader = reader;
            _sql = sql;
        }

        /// <summary>
        /// Close the result set.
        /// The result set must not be used anymore after close was called. 
        /// </summary>
        public void Close()
        {
            // Close can be called more than once. The reader is disposed only the first time, and
            // later calls do nothing because _reader is then null.
            if (_reader != null) _reader.Dispose();
            _reader = null;
        }

        /// <summary>
        /// Move to the next row in the result set if any.
        /// </summary>
        /// <returns>True if there is a row, false otherwise</returns>
        public bool MoveNext()
        {
            // Clears the cached row so that the next getter reloads values from the new row
            // instead of returning the previous one.
            _values = null;
            // Throws a NullReferenceException after Close, because _reader has been set to null.
            return _reader.Read();
        }

        /// <summary>
        /// Actual type of the specified field.
        /// Note that the actual type of a result set field may differ from the field type defined in 
        /// the object model.
        /// </summary>
        /// <param name="index">Field index</param>
        /// <returns>Type of the field</returns>
        public Type GetFieldType(int index)
        {
            return _reader.GetFieldType(index);
        }

        /// <summary>
        /// Init field values.
        /// </summary>
        private void _initValues()
        {
            // All fields of the current row are copied with one GetValues call and then reused by
            // every getter until MoveNext clears them. Reading a second field of the same row does
            // not go back to the reader.
            if (_values == null)
            {
                _values = new object[_reader.FieldCount];
                _reader.GetValues(_values);
            }
        }
        /// <summary>
        /// Get a value in the field based on its index.
        /// Returns DBNull if the field value is null. 
        /// </summary>
        /// <param name="index">Field index</param>
        /// <returns>Field value as an object</returns>
        private object _getValue(int index)
        {
            _initValues();
            // No bounds check here. An index outside 0..FieldCount-1 throws
            // IndexOutOfRangeException from the array.
            return _values[index];
        }

        /// <summary>
        /// Gets value of specified field in the result set.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set.</returns>
        public object GetValue(int index)
        {
            return _getValue(index);
        }

        /// <summary>
        /// Gets the values of all the fields in result set (as an array) 
        /// </summary>
        /// <returns></returns>
        public object[] GetValues()
        {
            // Returns the internal cache itself, not a copy. Writes into this array change what
            // later getters return for the same row.
            _initValues();
            return _values;
        }

        /// <summary>
        /// Checks whether the value of the specified field in the result set is null.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>True if the value of the specified field is null.</returns>
        public bool IsNull(int index)
        {
            return _getValue(index) is DBNull;
        }

        /// <summary>
        /// Gets value of specified field in the result set as a boolean.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an boolean.</returns>
        public bool GetBoolean(int index)
        {
            object v = _getValue(index);
            // SQL NULL reads as false, so a NULL column cannot be told apart from a stored false.
            // Call IsNull when that difference matters.
            return (v is DBNull) ? false : (bool)v;
        }

        /// <summary>
        /// Gets value of specified field in the result set as a xml document.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an xml document.</returns>
        public XmlDocument GetXmlDocument(int index)
        {
            object v = _getValue(index);
            // Any non-null value must already be a string. Other types throw InvalidCastException
            // before parsing starts.
            return (v is DBNull) ? null :
                                 VallaraXml.ParseXml((string)v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a string.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an string.</returns>
        public string GetString(int index)
        {
            object v = _getValue(index);
            return (v is DBNull) ? null :
                                 (string)(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a short.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an short.</returns>
        public short GetShort(int index)
        {
            object v = _getValue(index);
            // NULL becomes 0, as in all the numeric getters below.
            if (v is DBNull)
                return 0;
            if (v is short)
                return (short)v;
            // The decimal branch truncates toward zero: 12.9 becomes 12. It throws
            // OverflowException outside -32768..32767.
            if (v is decimal)
                return (short)(decimal)v;
            string sv = (v as string);
			// String values go through Convert.ToInt16, which parses with the current culture and
			// throws FormatException on text that is not a number.
			if (sv != null)
                return Convert.ToInt16(sv);
            return Convert.ToInt16(v);
        }


        /// <summary>
        /// Gets value of specified field in the result set as a byte.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an byte.</returns>
        public byte GetByte(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0;
            if (v is byte)
                return (byte)v;
            // These casts run in the default unchecked context, so out-of-range values wrap
            // around: a short of 300 becomes 44 (300 - 256).
            if (v is short)
                return (byte)(short)v;
            if (v is int)
                return (byte)(int)v;
            // The decimal to byte cast truncates and throws OverflowException for values outside
            // 0..255, unlike the integer casts above.
            if (v is decimal)
                return (byte)(decimal)v;
            // Convert.ToInt32 rounds fractional values to even, so 2.5 gives 2. The result is then
            // truncated to its low byte.
            return (byte)Convert.ToInt32(v);
        }
        /// <summary>
        /// Gets value of specified field in the result set as a byte[].
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as a byte[].</returns>
        public byte[] GetBytes(int index)
        {
            object v = _getValue(index);
            return (v is DBNull) ? null : (byte[])v;
        }

        /// <summary>
        /// Gets value of specified field in the result set as a sbyte.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an sbyte.</returns>
        [Obsolete("use GetByte instead")]
        public sbyte GetSByte(int index)
        {
            object v = _getValue(index);
            // Only a value boxed as sbyte unboxes here. A byte or short column throws
            // InvalidCastException.
            return (v is DBNull) ? (sbyte)0 : (sbyte)v;
        }

        /// <summary>
        /// Gets value of specified field in the result set as a Guid.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an Guid.</returns>
        public Guid GetGuid(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return Guid.Empty;
            // Some providers return uniqueidentifier as text. The Guid(string) constructor accepts
            // the standard formats and throws FormatException otherwise.
            if (v is string)
                return new Guid((string)v);
            // Returns the value exactly as the provider delivered it. Byte-order adjustment is
            // done by the dialect's FromDbGuid, not here.
            return (Guid)v;
        }

        /// <summary>
        /// Gets value of specified field in the result set as a int.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an int.</returns>
        public int GetInt(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0;
            if (v is int)
                return (int)v;
            // Truncates toward zero: 7.8 becomes 7. Throws OverflowException beyond the int range.
            if (v is decimal)
                return (int)(decimal)v;
            if (v is short)
                return (short)v;
            // Checked conversion: a long above int.MaxValue throws OverflowException instead of
            // wrapping.
            if (v is long)
                return Convert.ToInt32((long)v);
            // The fallback rounds to even for double and float: 3.5 gives 4 and 2.5 gives 2. This
            // differs from the truncating decimal branch.
            return Convert.ToInt32(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a long.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an long.</returns>
        public long GetLong(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0;
            if (v is long)
                return (long)v;
            // Truncates toward zero, like GetInt.
            if (v is decimal)
                return (long)(decimal)v;
            if (v is int)
                return (int)v;
            if (v is short)
                return (short)v;
            return Convert.ToInt64(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a float.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an float.</returns>
        public float GetFloat(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0;
            if (v is float)
                return (float)v;
            // Decimal to float keeps about seven significant digits: 123456789.12 becomes roughly
            // 123456792.
            if (v is decimal)
                return (float)(decimal)v;
            if (v is double)
                return Convert.ToSingle((double)v);
            return Convert.ToSingle(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a double.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an double.</returns>
        public double GetDouble(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0;
            if (v is double)
                return (double)v;
            if (v is decimal)
                return (double)(decimal)v;
            // Widening from float keeps float's rounding error, so 0.1f reads back as
            // 0.100000001490116.
            if (v is float)
                return (float)v;
            return Convert.ToDouble(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a decimal.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an decimal.</returns>
        public decimal GetDecimal(int index)
        {
            object v = _getValue(index);
            if (v is DBNull)
                return 0.0M;
            if (v is decimal)
                return (decimal)v;
            // Throws OverflowException for doubles beyond about 7.9e28, and for NaN and infinity.
            if (v is double)
                return (decimal)(double)v;
            if (v is float)
                return (decimal)(float)v;
            return Convert.ToDecimal(v);
        }

        /// <summary>
        /// Gets value of specified field in the result set as a DateTime.
        /// If the column is NULL, VallaraTimestamp.DateTimeNull will be returned.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as a DateTime.</returns>
        public System.DateTime GetDateTime(int index)
        {
            object v = _getValue(index);
            // NULL maps to the VallaraTimestamp.DateTimeNull sentinel rather than DateTime.MinValue.
            // Callers should compare against that sentinel.
            return (IsNull(index)) ? VallaraTimestamp.DateTimeNull : (System.DateTime)v;
        }

        /// <summary>
        /// Gets value of specified field in the result set as an text.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value of the specified field in the result set as an text.</returns>
        public string GetText(int index)
        {
            object v = _getValue(index);
            return (v is DBNull) ? null : (string)v;
        }

        /// <summary>
        /// Passes through to the reader. It is only valid while the result set is open.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            return _reader.GetSchemaTable();
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when no column has that name.
        /// </summary>
        public int GetOrdinal(string columnName)
        {
            return _reader.GetOrdinal(columnName);
        }

        /// <summary>
        /// Gets the SQL query that resulted in this result set. Useful for debugging reasons.
        /// </summary>
        public string SqlQuery
        {
            get
            {
                return _sql;
            }
        }

        #region IDisposable implementation
        /// <summary>
        /// Allows use in a using block. Disposing is the same as calling Close.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion IDisposable implementation

        public int FieldCount
        {
            get
            {
                return _reader.FieldCount;
            }
        }

        /// <summary>
        /// Exposes the data reader
        /// </summary>
        public IDataReader DataReader
        {
            get
            {
                return _reader;
            }
        }

        // The underlying database reader
        private IDataReader _reader;
        private string _sql;
        /// <summary>
        /// Cache of the current row's values. It is null until the first getter call after each
        /// MoveNext.
        /// </summary>
        private object[] _values;
    }
}
