/*
 * Implements the SQL dialect for Access databases. It maps CLR types to Access column types and
 * formats date and GUID literals. It also reads tables, columns and indexes through the OLE DB
 * schema collections, builds OLE DB connection strings from connection info, and emits
 * schema-upgrade commands. Making a column nullable is not plain SQL:
 * AddSqlCommandSetColumnAsNullable queues a marker string built on
 * SpecialCommandMakeNullableColumn, and ExecuteSpecialCommand later strips the marker and hands
 * the rest to the Access driver's DAO routine. Most callers share the lazily created Instance,
 * whose constructor requires the Access driver to be registered.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Text;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using static Valdera.Kernel.Core.VallaraConfiguration;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.Interface;
using Valdera.Kernel.Util;

namespace Valdera.Kernel.Sql
{
    /// <summary>Access dialect
    /// </summary>
    public class PrinoraAccessDialect : PrinoraSqlDialect
    {
        /// <summary>
        /// Marker prefix for queued commands that are not SQL. For field "Code" in table "Item",
        /// the queued string is "##SPECIAL_Nullable_Column_Code@Item", and ExecuteSpecialCommand
        /// passes "Code@Item" to the driver.
        /// </summary>
        private const string SpecialCommandMakeNullableColumn = "##SPECIAL_Nullable_Column_";
        /// <summary>Whether this is to a source.
        /// </summary>
        private bool _isSource;

        /// <summary>Default constructor
		/// </summary>
		/// <param name="name">Name of the dialect</param>
        /// <param name="isSource">Whether this source should apply. </param>
        protected internal PrinoraAccessDialect(string name, bool isSource) : base(name)
        {
            // Fails fast when the Access driver is missing, so every constructed instance can rely
            // on Driver and on the DAO call in ExecuteSpecialCommand.
            if (PrinoraSqlDriversManager.Instance.Access == null)
                throw new VallaraException("Could not initialize Access plug-in");
            // Read only by HasExtraColumns, which returns its negation.
            _isSource = isSource;
        }

        // Singleton part:
        private static PrinoraAccessDialect _instance;
        /// <summary> Gets the instance.
        /// </summary>
        /// <value> The instance.
        /// </value>
        public static PrinoraAccessDialect Instance
        {
            get {
                // Created on first use with isSource false, so the shared instance reports extra
                // columns. If the constructor throws, _instance stays null and the next access
                // tries again.
                if (_instance == null)
                    _instance = new PrinoraAccessDialect("Default Access dialect", false);
                return _instance;
            }
        }

        /// <summary>
        /// Get double value from data reader (double does not exist in Access - this enables to get the database value into a double C# wrapper.
        /// </summary>
        /// <param name="rs">data reader</param>
        /// <param name="colIndex">Name of the column</param>
        /// <returns>Double value</returns>
        public override double GetDouble(VallaraSqlResultSet rs, int colIndex)
        {
            // Delegates unchanged to the base dialect; kept as an override point for Access
            // doubles.
            return base.GetDouble(rs, colIndex);
        }

        // Remark : excludes internal tables, index tables and logs :
        // '~TMPCLP*' -> Copy-paste
        // 'MSys*' -> ?
        public override string[] GetTableNames(VallaraSqlConnection cnx)
        {
            VallaraArrayList strings = new VallaraArrayList();

            using (IDbCommand command = cnx.Connection.CreateCommand())
            {
                // Reads names from the Access system object catalogue; the Type and Flags filter
                // decides which rows are returned, and only the Name column is selected.
                const string cmd = "select Name from MSysObjects where Type=1 and Flags=0";
                command.CommandText = cmd;


                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 0 is the only selected column, so GetString(0) yields the table
                        // name.
                        string val = reader.GetString(0);
                        strings.Add(val);
                    }
                }
            }
            // Returns an empty array when the catalogue query yields no rows.
            return VallaraString.Array(strings);
        }

        public override void PutTimestamp(VallaraTimestamp val, IDbDataParameter parameter)
        {
            // A null timestamp is written as DBNull. Any other value loses its milliseconds and is
            // not shifted to UTC, because NeedsTimestampGmtConversion is false.
            if (val == null)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = val.ToDateTimeWithoutMillis(NeedsTimestampGmtConversion);
        }

        public override string GetStringTypeString(int maxLength)
        {
            // Lengths of 256 and above become MEMO columns. For example, 255 gives "VARCHAR(255)"
            // and 256 gives "MEMO".
            if (maxLength >= 256)
                return "MEMO";
            else
                return "VARCHAR(" + maxLength + ")";
        }
        public override string LongTypeString
        {
            // Long properties are stored in INTEGER columns, which is why VerifyColumnType accepts
            // an int column for a long property.
            get { return "INTEGER"; }
        }

        public override string GetDecimalTypeString(int precision, int scale)
        {
            // Precision and scale are ignored, so every decimal property is created as DOUBLE.
            // GetDecimal and VerifyColumnType therefore accept double columns for decimals.
            return "DOUBLE";
        }

        public override decimal GetDecimal(VallaraSqlResultSet rs, int colIndex)
        {
            // Double columns are converted with the decimal(double) constructor, which rounds to
            // 15 significant digits; for example, a stored 0.1 comes back as 0.1m. Columns of any
            // other type are read as decimal directly.
            if (rs.GetFieldType(colIndex) == typeof(double))
                return new decimal(rs.GetDouble(colIndex));
            else
                return rs.GetDecimal(colIndex);
        }

        public override string DateTypeString
        {
            // Date properties use the same TIMESTAMP column type as timestamps.
            get { return "TIMESTAMP"; }
        }
        public override VallaraDate GetDate(VallaraSqlResultSet rs, int colIndex)
        {
            System.DateTime val = rs.GetDateTime(colIndex);
            // The DateTimeNull sentinel maps back to a null VallaraDate.
            return val == VallaraTimestamp.DateTimeNull ? null : new VallaraDate(val);
            // No UTC conversion since DATE fields are not supposed to depend on timezone.
        }

        // Remark : must be ANSI YYYY/MM/DD (preferable)
        public override string FormatDate(VallaraDate date)
        {
            // A null date becomes the SQL keyword NULL. Any other date is wrapped in '#'
            // delimiters with '/' as the separator, which is the form of an Access date literal.
            if (date == null)
                return "NULL";
            else
                return "#" + date.SqlFormat("/") + "#";
        }

        public override bool NeedsTimestampGmtConversion
        {
            // Returning false makes PutTimestamp pass false to ToDateTimeWithoutMillis, so values
            // are sent as they are.
            get { return false; }
        }

        public override bool NeedsTimestampGmtFormatting
        {
            get
            {
                return false;
                //No timezone issue because ODBC client timezone
                //is applied to any data sent to database.
            }
        }

        /// <summary>
        /// A null GUID becomes NULL. Any other value must be a boxed Guid, or the cast throws; it
        /// goes through ToDbGuid and is written in upper case inside braces, as in "{0A1B...}".
        /// </summary>
        public override string FormatGuid(object guid)
        {
            if (guid == null)
                return "NULL";
            else
                return "{" + ToDbGuid((Guid)guid).ToString().ToUpper() + "}";
        }

        /* Access does not make the difference between "Memo of 1024" and "varchar of 1024." */
        private sealed class AccessColumnSchema : ColumnSchema
        {
            /// <summary>
            /// Built by AccessDbSchema.InitFromDb from the COLUMN_HASDEFAULT value of the OLE DB
            /// column row.
            /// </summary>
            private bool _hasDefaultValue;

            internal AccessColumnSchema(string name, bool hasDefaultValue) : base(name)
            {
                _hasDefaultValue = hasDefaultValue;
            }

            public override bool HasDefaultValue
            {
                get { return _hasDefaultValue; }
            }
        }

        protected internal override bool VerifyColumnType(ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
        {
            // The Access-specific rules below are only tried when the base check rejects the
            // column, so they can only widen what is accepted.
            if (base.VerifyColumnType(dataColumn, propDomain, forceFix))
                return true;

            Type dataClrType = dataColumn.DataType;
            Type wantedClrType = propDomain.Type;

            // If the property type is nullable, we need to retrieve the underlying type :
            if (propDomain.IsNullable)
            {
                // Unwraps Nullable<T>: for example, int? becomes int, so the comparisons below
                // work on the underlying type.
                if (wantedClrType.IsGenericType)
                {
                    wantedClrType = wantedClrType.GetGenericArguments()[0];
                }
            }

            // Matches LongTypeString: a long property stored as INTEGER reads back as an int
            // column and is accepted.
            if (wantedClrType == typeof(long) && dataClrType == typeof(int))
            {
                return true;
            }

            // A bool property matches only a short column; any other column type returns false at
            // once, without trying the later rules.
            if (wantedClrType == typeof(bool))
                return dataClrType == typeof(short);
            if (wantedClrType == typeof(short))
                return dataClrType == typeof(int); // (will be truncated)
            if (wantedClrType == typeof(sbyte))
                return dataClrType == typeof(int); // (will be truncated)

            // A decimal property accepts a decimal column and also a double column, because
            // GetDecimalTypeString creates every decimal as DOUBLE.
            if (wantedClrType == typeof(decimal))
            {
                if (dataClrType == typeof(decimal))
                    return true;
                if (dataClrType == typeof(double))
                    return true;
            }
            // Any pairing not listed above is reported as a mismatch.
            return false;
        }

        /// <summary>
        /// Uses the Access form DROP INDEX name ON table, with both names bracketed through
        /// BracketName.
        /// </summary>
        internal override void AddSqlCommandDropIndex(string tableName, IndexSchema sqlIndex, IList<string> sqlCommands)
        {
// ReSharper disable RedundantStringFormatCall
            sqlCommands.Add(string.Format("DROP INDEX {0} ON {1}", BracketName(sqlIndex.Name), BracketName(tableName)));
// ReSharper restore RedundantStringFormatCall
        }

        /// <summary>
        /// Splits the URL on ';' and each entry on '='. Empty parts are dropped, so "Data Source="
        /// and any value that itself contains '=' have a side count other than two and are skipped.
        /// </summary>
        public override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
        {
            // eg. databaseUrl="Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Database Password=<password>;Data Source=C:\.....\.....\.....\Database.mdb";
            string[] prms = databaseUrl.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string entry in prms)
            {
                // eg. "Data Source=C:\.....\.....\.....\Database.mdb";
                string[] sides = entry.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (sides.Length != 2)
                    continue;

                //eg. Left side of the expression cannot contain ':'
                int colonIndex = sides[0].IndexOf(":");
                // Removes a prefix up to the first colon, so "Jet OLEDB:Database Password" is
                // compared as "Database Password".
                if (!(colonIndex < 0))
                {
                    sides[0] = sides[0].Substring(colonIndex + 1);
                }

                // The match ignores case and spacing around the key. The first "Data Source" entry
                // sets DbName and ends the scan, so later duplicates are ignored.
                if (sides[0].Trim().Equals("Data Source", StringComparison.InvariantCultureIgnoreCase))
                {
                    connectionInfo.DbName = sides[1].Trim();
                    break;
                }
            }

            // Only logs a warning: DbName keeps its earlier value, possibly null, and no exception
            // is thrown.
            if (string.IsNullOrEmpty(connectionInfo.DbName))
                VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the database name from dbUrl '" + databaseUrl + "' (MsAccess)");
                
        }

        public override ConnectionStringSettings BuildConnectionStringSettings(string name, PrinoraSqlConnectionInfo connectionInfo)
        {
            // The URL is parsed only when the server name or the database name is missing. Parsing
            // can fill DbName, but it never sets DbServer.
            if (String.IsNullOrEmpty(connectionInfo.DbServer) || String.IsNullOrEmpty(connectionInfo.DbName))
            {
                ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
            }
            // Password and DbName are concatenated as they are; in C# a null value adds an empty
            // string, giving for example "Data Source=" with nothing after it.
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0" +
                ";Jet OLEDB:Database Password=" + connectionInfo.Password +
                ";Data Source=" + connectionInfo.DbName;

            // The provider name given to the settings is the assembly-qualified type name of
            // OleDbConnection.
            return new ConnectionStringSettings(name, connectionString, "System.Data.OleDb.OleDbConnection, System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        }

        protected internal override Exception TestConnection(VallaraSqlConnection connection)
        {
            // Tests the connection by reading the system catalogue, which only succeeds against an
            // Access database.
            return TestConnection(connection, "select top 10 * from MSysObjects");
        }

        internal override void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // using special command since DAO is required to perform this "specific Access" command
            string fieldName;
            // Prefers the column name found in the database and falls back to the property's
            // mapped column name.
            if (existingColumn != null)
                fieldName = existingColumn.Name;
            else
                fieldName = property.ColumnName;

            if (property != null)
            {
                // Queues a marker string instead of SQL. ExecuteSpecialCommand must receive it
                // later, because the change needs DAO rather than an ALTER statement.
                string specialCommand = SpecialCommandMakeNullableColumn +
                                        fieldName + "@" +
                                        tableName;
                sqlCommands.Add(specialCommand);
            }
        }

        internal override void ExecuteSpecialCommand(VallaraSqlConnection connection, string specialCommand)
        {
            // Commands without the nullable-column marker are ignored without any message.
            if (!specialCommand.StartsWith(SpecialCommandMakeNullableColumn))
                return;
            string entireCommandPrefix = SpecialCommandMakeNullableColumn;
            string dbName = null;

            // After the prefix is stripped, only "field@table" remains, which is the form the DAO
            // routine receives.
            specialCommand = specialCommand.Substring(entireCommandPrefix.Length);
            try
            {
                // The driver reports through dbName the database it worked on; dbName stays null
                // if the call throws before setting it.
                PrinoraSqlDriversManager.Instance.Access.ExecuteSpecialCommandViaDAO(connection.Connection, specialCommand, out dbName);
            }
            catch (Exception ex)
            {
                // Failures are logged under SCHEMA_UPGRADE and not rethrown, so the remaining
                // upgrade commands still run.
                VallaraLog.Error("SCHEMA_UPGRADE", ex.Message);
            }
            VallaraLog.Debug("SCHEMA_UPGRADE : special command '" + specialCommand + "' was successfully executed on database '" + dbName + "'");
        }

        internal override void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // The steps are queued in order: indices referencing the column are dropped first,
            // then the commands from AddSqlCommandUpdateNullValues are added. The NOT NULL ALTER
            // is queued last, because setting NOT NULL fails while rows still hold nulls.
            DropReferencingIndices(tableName, existingColumn, sqlCommands);
            AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
            // The column is redefined with the type that the property's raw domain generates for
            // this dialect, plus NOT NULL.
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this) + " NOT NULL");
        }

        public override bool HandlesIndices
        {
            // True because AccessDbSchema.InitFromDb reads indexes and primary keys from the
            // database.
            get { return true; }
        }

        protected internal override DbSchema CreateEmptyDatabaseSchema()
        {
            // Returns the Access-specific schema reader below.
            return new AccessDbSchema();
        }

        private sealed class AccessDbSchema : DbSchema
        {
            /// <summary>
            /// Runs three passes over the OLE DB schema collections in a fixed order. Tables are
            /// added first, columns attach only to tables already added, and index rows look up
            /// those columns by name.
            /// </summary>
            internal override void InitFromDb(VallaraSqlConnection cnx, string schemaName, string filter)
            {
                OleDbConnection cnx2 = (OleDbConnection)cnx.Connection;

                // ------------------------------------------
                // Tables
                // ------------------------------------------
                {
                    DataTable dt = cnx2.GetSchema("Tables");
                    foreach(DataRow row in dt.Rows)
                    {
                        // Skips rows whose TABLE_TYPE is anything other than "TABLE", such as
                        // views or system tables.
                        if((string)row["TABLE_TYPE"] != "TABLE")
                            continue;
                        AddTable(new TableSchema((string)row["TABLE_NAME"]));
                    }
                }

                // ------------------------------------------
                // Columns
                // ------------------------------------------
                TableSchema table = null;
                {
                    DataTable dt = cnx2.GetSchema("Columns");
                    foreach(DataRow row in dt.Rows)
                    {
                        string tName = (string)row["TABLE_NAME"];
                        // Keeps the last looked-up table and fetches it again only when TABLE_NAME
                        // changes. Columns of tables not added in the first pass are skipped.
                        if(table == null || table.Name != tName)
                        {
                            table = this[tName];
                            if(table == null)
                            {
                                continue;
                            }
                        }
                        // The default-value flag, the nullability and the column itself are set
                        // before the type mapping below, so the else branch can read col.Table and
                        // col.Name.
                        AccessColumnSchema col = new AccessColumnSchema((string)row["COLUMN_NAME"], (bool)row["COLUMN_HASDEFAULT"]);
                        col.IsNullable = (bool)row["IS_NULLABLE"];
                        table.AddColumn(col);

                        // Each branch maps the OLE DB type code named in its comment to a CLR type
                        // and a domain kind. Numeric branches also copy NUMERIC_PRECISION.
                        int dataType = (int)row["DATA_TYPE"];
                        if(dataType == 72) //GUID
                        {
                            col.DataType = typeof(Guid);
                            col.SetDomain(DomainKind.Identifier);
                        }
                        else if(dataType == 2) //SmallInt
                        {
                            col.DataType = typeof(short);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if(dataType == 3) //Integer
                        {
                            col.DataType = typeof(int);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if(dataType == 4) //float
                        {
                            col.DataType = typeof(float);
                            col.DecimalPrecision = (int)row["NUMERIC_PRECISION"];
                            col.SetDomain(DomainKind.Number);
                        }
                        else if(dataType == 5) //Double
                        {
                            col.DataType = typeof(double);
                            col.DecimalPrecision = (int)row["NUMERIC_PRECISION"];
                            col.SetDomain(DomainKind.Number);
                        }
                        else if(dataType == 7) //Date
                        {
                            col.DataType = typeof(System.DateTime);
                            col.SetDomain(DomainKind.Timestamp);
                        }
                        else if(dataType == 11) //Boolean
                        {
                            col.DataType = typeof(bool);
                            col.SetDomain(DomainKind.Boolean);
                        }
                        else if(dataType == 17) //UnsignedTinyInt
                        {
                            col.DataType = typeof(byte);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if(dataType == 128) //LongVarBinary
                        {
                            col.DataType = typeof(byte[]);
                            col.SetDomain(DomainKind.Bytes);
                        }
                        else if(dataType == 130) //WChar
                        {
                            col.DataType = typeof(string);
                            // The length arrives boxed as a long, so it is unboxed to long before
                            // narrowing; casting the boxed value straight to int would throw.
                            col.MaxLength = (int)(long)row["CHARACTER_MAXIMUM_LENGTH"];
                            col.SetDomain(DomainKind.Name);

                        }
                        else if(dataType == 131) //Decimal
                        {
                            col.DataType = typeof(decimal);
                            col.DecimalPrecision = (int)row["NUMERIC_PRECISION"];
                            // The scale arrives boxed as a short and is unboxed as such before
                            // being stored.
                            col.DecimalScale = (short)row["NUMERIC_SCALE"];
                            col.SetDomain(DomainKind.Number);
                        }
                        else
                        {
                            // WChar(130) == varchar(50) 
                            // Integer(3) == int
                            // LongVarChar(201) == memo

                            VallaraLog.Error("READ_DB_SCHEMA", string.Concat("Type of column '", col.Table.Name, "'.'", col.Name, "' could not be resolved (", dataType, "), will try long method"));

                            // try with the old method
                            OldColumnDataTypeRetrieval(cnx, col);
                        }
                    }
                }

                // ------------------------------------------
                // Indices
                // ------------------------------------------
                table = null;
                {
                    // The table cache was reset just above, so the first index row always triggers
                    // a lookup.
                    DataTable dt = cnx2.GetSchema("Indexes");
                    IndexSchema indexSchema = null;
                    foreach(DataRow row in dt.Rows)
                    {
                        string tName = (string)row["TABLE_NAME"];
                        if(table == null || table.Name != tName)
                        {
                            table = this[tName];
                            // Clears the current index on every table change, so an index name
                            // shared by two tables is never merged across them.
                            indexSchema = null;
                            if(table == null)
                            {
                                continue;
                            }
                        }

                        string iName = (string)row["INDEX_NAME"];
                        // A new IndexSchema starts when the index name changes. For an index on
                        // columns A and B, the row for A (ordinal 1) creates the index and the row
                        // for B reuses it.
                        if(indexSchema == null || indexSchema.Name != iName)
                        {
                            // NB : ordinal value can be considered as an integer for MS ACCESS.
                            long ordinal = (long)row["ORDINAL_POSITION"];
                            bool unique = (bool)row["UNIQUE"];
                            bool pk = (bool)row["PRIMARY_KEY"]; // WARNING MIGHT BE BOGGUS ON ACCESS

                            // 1 is returned for the first column of each index
                            // HOPE THIS IS TRUE ON OTHER DBS
                            if(ordinal == 1)
                            {
                                indexSchema = new IndexSchema(iName, unique);
                                // The primary-key index is stored in table.PrimaryKey and not in
                                // the index list. That is why the non-first-ordinal path fetches
                                // it from PrimaryKey.
                                if(pk)
                                    // Maybe multiple PK? not in microsoft's way at least
                                    table.PrimaryKey = indexSchema;
                                else
                                    table.AddIndex(indexSchema);
                            }
                            else
                            {
                                // This path is reached when rows of one index are not contiguous;
                                // the existing index is fetched by name, or the primary key is
                                // used.
                                if(pk)
                                    indexSchema = table.PrimaryKey;
                                else
                                    indexSchema = table.GetIndex(iName);
                            }

                        }
                        // Adds the column to the current index, looked up by name among the
                        // columns loaded in the column pass.
                        indexSchema.AddColumn(table[(string)row["COLUMN_NAME"]]);
                    }
                }
            }
        }

        public override string BracketName(string name)
        {
            // Wraps the name in square brackets; brackets inside the name are not escaped.
            return "[" + name + "]";
        }

        public override bool HasExtraColumns()
        {
            // The shared Instance is built with isSource false, so it returns true.
            return !_isSource;
        }

        public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            // The generic signature is rejected; callers must use the static overload below, which
            // takes a template file.
            throw new VallaraException("Not implemented : use extended CreateDataBase signature");
        }
        public static void CreateDataBase(string templateFullPath, string destinationFolder)
        {
            // Creates the database by copying the template file into the destination folder
            // through the shared helper, using this log key.
            CreateDataBaseByCopyingTemplateFile("Access_CreateDataBase", templateFullPath, destinationFolder);
        }

        public override IPrinoraDriver Driver
        {
            get
            {
                // Returns the same driver object whose presence the constructor checked.
                return PrinoraSqlDriversManager.Instance.Access;
            }
        }

        /// <summary>
        /// Does the database support a sorting defined by user in the DAO object, through a DAO command?
        /// </summary>
        /// <value></value>
        /// <returns>True if the database support a sorting defined by user (is not always sorted by the High Register plug in) in the DAO object, through a DAO command.</returns>
        public override bool SupportDbSort
        {
            get
            {
                // Always reports support for user-defined sorting.
                return true;
            }
        }
    }
}
