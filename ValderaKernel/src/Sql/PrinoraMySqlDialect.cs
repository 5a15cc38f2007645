/*
 * Implements the MySQL flavour of the SQL dialect: column type names, backtick quoting, a LIMIT
 * clause appended at the end of queries, "?P" parameter placeholders, string and Guid conversions,
 * DDL for schema changes, reading of an existing schema, database creation with grants, and
 * parsing of connection URLs. Construction requires the driver manager's MySql driver, and it
 * starts a local standalone server when a standalone id is configured. The same standalone id
 * drives three things: the named-pipe arguments added to Url, the pipe name used by IsAlive, and
 * the server's startup arguments. Guids are stored and exchanged as 36-character strings. Binary
 * result columns are decoded as UTF-8 text when read through GetString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Core;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Ensemble des methodes utiles pour traiter les bases de données Sql Server - MySql
    /// </summary>
    public class PrinoraMySqlDialect : PrinoraSqlDialect
    {
        /// <summary>
        /// Backs the Instance property; it is created on first access and then reused.
        /// </summary>
        private static PrinoraMySqlDialect _instance;

        #region CTOR & Finalization
        internal protected PrinoraMySqlDialect(String name)
            : base(name)
        {
            // Fails fast when no MySql driver is registered, because Driver, GetTableNames and the
            // standalone liveness check all call through that driver.
            if (PrinoraSqlDriversManager.Instance.MySql == null)
                throw new VallaraException("Could not initialize MySql plug-in");

            // The server is started during construction, before any connection is made. Start
            // returns at once if a server on the configured pipe already answers, so building
            // another dialect does not launch a second process.
            if (StandaloneServer.ShouldBeStarted)
                StandaloneServer.Start();
        }

        #endregion CTOR & Finalization

        #region Overriden members
        internal protected override String GetSelectLimitClause(long limit)
        {
            // For a limit of 50 this yields " LIMIT 50". Because PlaceLimitClauseAtTheEndOfQuery
            // is true, the clause is appended after the whole query.
            return " LIMIT " + limit;
        }

        /// <summary>
        /// Tells the base dialect to append the clause from GetSelectLimitClause at the end of the
        /// query text.
        /// </summary>
        internal protected override bool PlaceLimitClauseAtTheEndOfQuery
        {
            get { return true; }
        }

        public override String TimestampTypeString
        {
            get { return "DATETIME"; }
        }

        public override String XmlTypeString
        {
            get
            {
                return "LONGTEXT";
            }
        }

        public override String TextTypeString
        {
            get
            {
                return "LONGTEXT";
            }
        }
        /// <summary>
        /// Hides the base Instance with a MySQL-specific one. If the constructor throws (no driver,
        /// or the server fails to start), _instance stays null and the next access tries again.
        /// </summary>
        public static new PrinoraMySqlDialect Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PrinoraMySqlDialect("Default MySql dialect");
                return _instance;
            }
        }

        internal override StringComparisonTypeEnum GetStringComparisonType()
        {
            return StringComparisonTypeEnum.MySql;
        }

        internal override String GetPrefixForUrl()
        {
            return "MySqlClient";
        }

        /// <summary>
        /// Returns the named-pipe options only when a standalone id is configured; otherwise it
        /// returns null and Url stays as the base builds it. With id "srv1" the result is " pipe
        /// name=srv1; Protocol=pipe".
        /// </summary>
        internal override String GetArgsForUrl()
        {
            String standAloneId = PrinoraSqlConfigContainer.MysqlStandaloneId;
            if (!String.IsNullOrEmpty(standAloneId))
                return " pipe name=" + standAloneId + "; Protocol=pipe";
            return null;
        }

        internal protected override Exception TestConnection(VallaraSqlConnection connection)
        {
            // The probe query reads at most ten rows from information_schema.columns. Any failure
            // comes back as the returned exception.
            return TestConnection(connection, "select table_name from information_schema.columns limit 10");
        }
        public override string Url
        {
            get
            {
                // GetArgsForUrl is called twice, but both calls read the same configuration, so
                // the check and the appended text agree. Example: base URL U becomes "U; pipe
                // name=srv1; Protocol=pipe".
                String url = base.Url;
                if (GetArgsForUrl() != null)
                    url += ";" + GetArgsForUrl();
                return url;
            }
        }

        internal protected override DbSchema CreateEmptyDatabaseSchema()
        {
            // Returns the nested MySqlDbSchema so that schema reads go through its InitFromDb,
            // which queries information_schema and SHOW INDEX.
            return new MySqlDbSchema();
        }
        public override String ByteTypeString
        {
            get { return "TINYINT UNSIGNED"; }
        }
        internal override void AddSqlCommandChangeColumnType(string tableName, VallaraProperty property, PrinoraSqlDialect.ColumnSchema currentColumnSchema, System.Collections.Generic.IList<string> sqlCommands)
        {
            // Redefines the column with a single MODIFY COLUMN built from the property's domain
            // type string; currentColumnSchema is not consulted.
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " MODIFY COLUMN " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this));
        }

        public override String GuidTypeString
        {
            get
            {
                // Length 36 matches Guid.ToString() in its default format: 32 hex digits plus 4
                // hyphens. FillGuidParameter uses the same size.
                return GetStringTypeString(36);
            }
        }

        public override String FormatGuid(object guid)
        {
            // A Guid literal goes through FormatString, so it gets the same quoting as any string.
            // A null Guid passes null down to the base formatter.
            return FormatString(guid == null ? null : guid.ToString());
        }

        /// <summary>
        /// Get a VallaraGuid from a result set
        /// </summary>
        /// <param name="rs">Valdera result set</param>
        /// <param name="colIndex">index of Valdera result set</param>
        /// <returns></returns>
        public override Guid GetGuidValue(VallaraSqlResultSet rs, int colIndex)
        {
            // Reading through this class's GetString means a Guid stored in a binary column is
            // decoded from UTF-8 first. new Guid throws on a null or malformed string, so a NULL
            // column value raises an exception instead of returning a default.
            string val = GetString(rs, colIndex);
            return new Guid(val);
        }

        internal override object ConvertGuidValue(object obj)
        {
            return base.ConvertGuidValue(obj);
        }

        public override void PutGuid(object guid, IDbDataParameter parameter)
        {
            // Sends the Guid as its string form, which matches the DbType.String and size 36 that
            // FillGuidParameter sets.
            PutString(guid == null ? null : guid.ToString(), parameter);
        }

        public override void FillGuidParameter(System.Data.IDbDataParameter parameter)
        {
            // Declares Guid parameters with the same 36-character string shape as the
            // GuidTypeString column.
            parameter.DbType = System.Data.DbType.String;
            parameter.Size = 36;
        }

        /// <summary>
        /// Get the Valdera parameter
        /// </summary>
        /// <param name="offset">offset</param>
        /// <param name="domain">domain of section</param>
        /// <param name="usage">type of usage</param>
        /// <returns></returns>
        public override String GetParameterString(int offset, VallaraDomain domain,
             VallaraSqlConnection.ParameterUsageEnum usage)
        {
            // Only the offset is used; domain and usage do not affect the placeholder. Offset 3
            // gives "?P3".
            return "?P" + offset;
        }

        /// <summary>
        /// Format the string content into an client-encoder string
        /// </summary>
        /// <param name="val">the string value</param>
        /// <returns></returns>
        public override String FormatString(string val)
        {
            // Backslashes are doubled before the base adds quoting, because MySQL reads a
            // backslash inside a string literal as an escape by default. Example: a\b becomes
            // a\\b. Null and empty values skip the replacement.
            if (!System.String.IsNullOrEmpty(val))
                val = val.Replace("\\", "\\\\");
            return base.FormatString(val);
        }
        /// <summary>
        /// Set the client string content into the parameter usable by command; the driver escapes
        /// parameter values itself, so backslashes are not doubled here (only in FormatString's
        /// literals).
        /// </summary>
        /// <param name="val">the string</param>
        /// <param name="parameter">the variable containing the parameter</param>
        public override void PutString(string val, IDbDataParameter parameter)
        {
            base.PutString(val, parameter);
        }
        /// <summary>
        /// Get the server string content from the result set
        /// </summary>
        /// <param name="rs">the result value</param>
        /// <param name="colIndex">the index of the expected value</param>
        /// <returns></returns>
        public override string GetString(VallaraSqlResultSet rs, int colIndex)
        {
            // Binary columns are decoded as UTF-8 text, and a null byte array gives null. Every
            // other field type is read by the base implementation.
            if (rs.GetFieldType(colIndex) == typeof(byte[]))
            {
                Byte[] octets = GetBytesValue(rs, colIndex);
                if (octets == null)
                    return null;
                return System.Text.Encoding.UTF8.GetString(octets);
            }

            return base.GetString(rs, colIndex);
        }
        public override string ByteArrayTypeString
        {
            get
            {
                return "LONGBLOB";
            }
        }

        internal override bool HandlesDefaultValues
        {
            get
            {
                return false;
            }
        }

        public override bool HandlesIndices
        {
            get
            {
                return true;
            }
        }

        public override bool NeedsTimestampGmtConversion
        {
            get
            {
                return false;
            }
        }

        public override bool NeedsTimestampGmtFormatting
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Wraps names in backticks, MySQL's identifier quote: Order becomes `Order`. Every
        /// generated DDL statement and SHOW INDEX use this form.
        /// </summary>
        public override String BracketName(String name)
        {
            return "`" + name + "`";
        }

        internal override void AddSqlCommandDropPrimaryKey(string tableName, PrinoraSqlDialect.IndexSchema existingPK, IList<string> sqlCommands)
        {
            // MySQL drops the primary key with a table-level clause, so the name in existingPK is
            // not needed.
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " DROP PRIMARY KEY");
        }

        internal override void AddSqlCommandDropIndex(string tableName, PrinoraSqlDialect.IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            // Drops the secondary index by its name, quoted the same way as the table.
            sqlCommands.Add("ALTER TABLE  " + BracketName(tableName) + " DROP INDEX " + BracketName(sqlIndex.Name));
        }

        internal override void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property, PrinoraSqlDialect.ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // Whatever AddSqlCommandUpdateNullValues adds is queued ahead of the ALTER, so it runs
            // first. The column is then redefined with its full type plus NULL, because MODIFY
            // restates the whole definition.
            AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " MODIFY " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this) + " NULL");
        }

        internal override void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property, PrinoraSqlDialect.ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // Same order as the nullable case: the base's null-value update is queued first, then
            // MODIFY restates the type with NOT NULL.
            AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " MODIFY " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this) + " NOT NULL");
        }


        internal override void AddSqlCommandDeleteDefaultValue(string tableName, VallaraProperty property, PrinoraSqlDialect.ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // Removes only the column's default, through the ALTER column form; the column's type
            // is left untouched.
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER " + BracketName(property.ColumnName) + " DROP DEFAULT;");
        }

        public override String[] GetTableNames(VallaraSqlConnection cnx)
        {
            // MySQL table listing is delegated entirely to the registered driver.
            return PrinoraSqlDriversManager.Instance.MySql.GetTableNames(cnx);
        }

        public override bool SupportsTimeoutSettings
        {
            get
            {
                return false;
            }
        }

        public override bool HasExtraColumns()
        {
            return true;
        }

        //http://dev.mysql.com/doc/refman/5.0/en/data-types.html
        protected internal override bool VerifyColumnType(PrinoraSqlDialect.ColumnSchema dataColumn, VallaraDomain propDomain,
            bool forceFix)
        {

            // Returns true when the .NET type read from the schema can hold the property's domain
            // type; false means the column does not match. forceFix does not affect the result.
            Type sqlColumnType = dataColumn.DataType;
            Type typePure = propDomain.Type;
            // For a nullable domain, a Nullable<T> is unwrapped to T, so int? is compared as int.
            // Non-generic types are kept as they are.
            if (propDomain.IsNullable)
            {
                if (typePure.IsGenericType)
                {
                    typePure = typePure.GetGenericArguments()[0];
                }
            }
            // On an exact type match, sizes are compared only when ExtFixColumns is enabled;
            // otherwise the match is accepted as is.
            if (sqlColumnType == typePure)
            {
                if (!PrinoraCacheConfigContainer.ExtFixColumns)
                    return true;
                //fix string and decimals, with Valdera.Kernel.Meta.VallaraCache.ExtFixColumns 
                //fix and alter columns if string length or decimal precision/scale do not match. 
                if (sqlColumnType == typeof(string) && typePure == typeof(string)
                    && (dataColumn.MaxLength != propDomain.StorageSize
                    && (dataColumn.MaxLength ?? 0) > 0))
                    return false;
                // Reaching this cast assumes that a decimal domain is a VallaraDecimal.Domain. A
                // mismatch in either scale or precision fails, but only for the values the schema
                // reported (non-null). Example: a DECIMAL(10,2) column against a domain of
                // precision 12 returns false.
                if (sqlColumnType == typeof(decimal) && typePure == typeof(decimal))
                {
                    int? prec = dataColumn.DecimalPrecision;
                    int? scale = dataColumn.DecimalScale;
                    VallaraDecimal.Domain decDom = (VallaraDecimal.Domain)propDomain;
                    if (scale != null && scale.Value != decDom.Scale
                        || prec != null && prec.Value != decDom.Precision)
                        return false;
                }
                return true;
            }

            // The remaining checks accept storage types that differ from the domain type. Dates
            // and timestamps are read as DateTime, since DATETIME is the timestamp type.
            if ((typePure == typeof(VallaraDate) || typePure == typeof(VallaraTimestamp))
                && sqlColumnType == typeof(System.DateTime))
                return true;

            // Time values and 16-bit or signed 8-bit integers are accepted in Int32 columns.
            if (typePure == typeof(VallaraTime) && sqlColumnType == typeof(Int32))
                return true;
            if ((typePure == typeof(short) || typePure == typeof(sbyte)) && sqlColumnType == typeof(Int32))
                return true;

            // Booleans are accepted in a column read as short, and float properties in a column
            // read as double.
            if (typePure == typeof(bool) && sqlColumnType == typeof(short))
                return true;
            if (typePure == typeof(float) && sqlColumnType == typeof(double))
                return true;
            // A signed byte property is accepted in a column read as byte, which is what "tinyint"
            // maps to in InitFromDb.
            if (typePure == typeof(sbyte) && sqlColumnType == typeof(byte))
                return true;
            //Special Guid/UISql cases
            if (typePure == typeof(Guid) && sqlColumnType == typeof(string))
                return true;

            // Any type pair not listed above counts as a mismatch.
            return false;
        }

        /// <summary>
        /// Fills the schema from the current database in two passes: first tables and columns from
        /// information_schema.Columns, then each table's indexes from SHOW INDEX.
        /// </summary>
        private sealed class MySqlDbSchema : DbSchema
        {
            internal override void InitFromDb(VallaraSqlConnection cnx, string schemaName, String filter)
            {
                // Rows are ordered by table and then by ordinal position. The grouping loop
                // depends on this: it starts a new TableSchema whenever the table name changes, so
                // unsorted rows would split a table into several entries. The selected column
                // positions are 0 table, 1 column, 2 nullability, 3 type, 4 character length, 5
                // precision, 6 scale.
                string sql = "SELECT Table_Name, Column_Name, Is_Nullable, Data_Type, Character_Maximum_Length, Numeric_Precision, Numeric_Scale"
                    + " FROM information_schema.Columns"
                    + " WHERE Table_Schema = \"" + cnx.ConnectionInfo.DbName + "\""
                    + " ORDER BY Table_Name, Ordinal_Position";

                // Holds the table that is being filled while rows for the same table name keep
                // arriving.
                TableSchema tbl = null;
                // Columns with an unmapped data_type are collected here and resolved one by one
                // after the result set has been disposed.
                List<PrinoraSqlDialect.ColumnSchema> undefinedTypeColumns = new List<ColumnSchema>();

                using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
                {
                    while (rs.MoveNext())
                    {
                        String tableName = rs.GetString(0);
                        if (tbl == null || tableName != tbl.Name)
                        {
                            tbl = new TableSchema(tableName);
                            this.AddTable(tbl);
                        }

                        ColumnSchema col = new ColumnSchema(rs.GetString(1));
                        tbl.AddColumn(col);

                        //Solution generale pour tous les connecteurs
                        col.IsNullable = string.Equals(rs.GetString(2), "YES", StringComparison.InvariantCultureIgnoreCase);

                        // Maps MySQL's data_type names. varchar also records its length, while
                        // decimal and double record precision and scale. Names not listed here,
                        // such as datetime, longtext or char, take the else branch.
                        string colType = rs.GetString(3);
                        if (colType == "varchar")
                        {
                            col.DataType = typeof(String);
                            col.MaxLength = rs.GetInt(4);
                        }
                        else if (colType == "date")
                        {
                            col.DataType = typeof(System.DateTime);
                        }
                        else if (colType == "tinyint") 
                        {
                            col.DataType = typeof(byte);
                        }
                        else if (colType == "smallint")
                        {
                            col.DataType = typeof(Int16);
                        }
                        else if (colType == "int")
                        {
                            col.DataType = typeof(Int32);
                        }
                        else if (colType == "bigint")
                        {
                            col.DataType = typeof(Int64);
                        }
                        else if (colType == "timestamp")
                        {
                            col.DataType = typeof(System.DateTime);
                        }
                        else if (colType == "longblob")
                        {
                            col.DataType = typeof(Byte[]);
                        }
                        else if (colType == "text")
                        {
                            col.DataType = typeof(String);
                        }
                        else if (colType == "decimal")
                        {
                            col.DataType = typeof(Decimal);
                            col.DecimalPrecision = rs.GetInt(5);
                            col.DecimalScale = rs.GetInt(6);
                        }
                        else if (colType == "double")
                        {
                            col.DataType = typeof(Double);
                            col.DecimalPrecision = rs.GetInt(5);
                            col.DecimalScale = rs.GetInt(6);
                        }
                        else
                        {
                            // Logs the unresolved column and defers it to the per-column lookup
                            // that runs after the query.
                            VallaraLog.Error("READ_DB_SCHEMA", "Type of column '" + col.Table.Name + "'.'" + col.Name + "' could not be resolved, will try long method");
                            undefinedTypeColumns.Add(col);
                        }
                    }
                }

                foreach (ColumnSchema column in undefinedTypeColumns)
                {
                    ColumnSchema col = column;
                    // Runs the base dialect's per-column type lookup on the same connection for
                    // each deferred column.
                    OldColumnDataTypeRetrieval(cnx, col);
                }

                foreach (TableSchema t in this.Tables)
                {
                    // SHOW INDEX returns one row per indexed column. Position 1 is Non_unique, 2
                    // is Key_name and 4 is Column_name. The rows for one index arrive together, in
                    // sequence order.
                    sql = "SHOW INDEX FROM " + cnx.Dialect.BracketName(t.Name);
                    using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
                    {
                        IndexSchema idx = null;

                        while (rs.MoveNext())
                        {
                            String indexName = rs.GetString(2);
                            // A new IndexSchema starts whenever the key name changes. The index is
                            // unique when Non_unique is 0.
                            if (idx == null || !idx.Name.Equals(indexName))
                            {
                                idx = new IndexSchema(indexName,
                                    rs.GetInt(1) == 0);
                                // MySQL always names the primary key index PRIMARY. That index is
                                // stored as the table's primary key instead of being added to its
                                // list of indexes.
                                bool isPK = idx.Name == "PRIMARY";
                                if (isPK)
                                    t.PrimaryKey = idx;
                                else
                                    t.AddIndex(idx);
                            }

                            // Looks up the column by name in the current table and appends it, so
                            // the index keeps its columns in sequence order.
                            ColumnSchema col = t[rs.GetString(4)];
                            idx.AddColumn(col);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Policies to start / stop a standaLone server
        /// </summary>
        public static class StandaloneServer
        {
            /// <summary>
            /// True if standalone mode is set
            /// </summary>
            public static bool ShouldBeStarted
            {
                get
                {
                    // The server is considered required exactly when a standalone id is
                    // configured; the id also names its pipe.
                    return !String.IsNullOrEmpty(PrinoraSqlConfigContainer.MysqlStandaloneId);
                }
            }
            /// <summary>
            /// Start the standalone server
            /// </summary>
            static internal void Start()
            {
                // Without an id there is no pipe name to start or probe, so Start throws. It
                // returns without launching anything when a server already answers on the pipe.
                if (String.IsNullOrEmpty(PrinoraSqlConfigContainer.MysqlStandaloneId))
                    throw new VallaraException("Missing parameter <Cache.MySql.StandaloneServer.Id>");

                if (IsAlive)
                    return;

                String baseDir = _getBaseDir();

                // {0} is the base dir, {1} the data dir, {2} the pipe name taken from the
                // standalone id, and {3} the InnoDB dir, used for data, log and archive files.
                // --skip-networking leaves the named pipe as the only way in, which is why
                // GetArgsForUrl and IsAlive connect over the pipe. latin1 here matches the charset
                // used by CreateDataBase.
                const String opmizedParameterTemplate = @"--no-defaults --basedir=""{0}"" --datadir=""{1}"" --enable-named-pipe --skip-networking --socket={2} --default-character-set=latin1 --default-collation=latin1_general_ci --innodb_data_home_dir=""{3}"" --innodb_log_group_home_dir=""{3}"" --innodb_log_arch_dir=""{3}"" --default-storage-engine=InnoDB --innodb-file-per-table --max_allowed_packet=1G";

                String parameters = String.Format(opmizedParameterTemplate,
                    baseDir, _getDataDir(), PrinoraSqlConfigContainer.MysqlStandaloneId,
                    _getInnoDBDir()
                    );


                // The server runs without a window or shell from the bin folder under the base
                // dir. The process object is not kept after Start returns.
                var myProcess = new VallaraProcess { ProvideLogs = false };
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.FileName = baseDir + @"\bin\mysqld-nt.exe";

                myProcess.StartInfo.Arguments = parameters;
                myProcess.Start();



                //The standalone server is supposed to run continously
                //We do not want to keep track of it here

                // Wait until the server is started.
                int wakeupWaitingLapse = 0;
                // Polls every 100 ms and gives up after 600 polls, about 60 seconds plus the time
                // each IsAlive connection attempt takes. A timeout throws, which makes the dialect
                // constructor fail too.
                while (!IsAlive)
                {
                    System.Threading.Thread.Sleep(100);
                    wakeupWaitingLapse++;
                    if (wakeupWaitingLapse == 600)
                    {
                        throw new VallaraException("The standalone server did not respond for the last 1 minute (timeout)");
                    }
                }

                VallaraLog.Info("MYSQL", "Standalone server started, id = '" + PrinoraSqlConfigContainer.MysqlStandaloneId + "', baseDir = '" + baseDir + "'");
            }

            /// <summary>
            /// Requires the id and does nothing if no server answers. Otherwise it asks mysqladmin
            /// to shut the server down over the same pipe, using the configured database login
            /// quoted for the command line. It does not wait for the shutdown to finish.
            /// </summary>
            static internal void Stop()
            {
                if (String.IsNullOrEmpty(PrinoraSqlConfigContainer.MysqlStandaloneId))
                    throw new VallaraException("Missing parameter <Cache.MySql.StandaloneServer.Id>");

                if (!IsAlive)
                    return;

                String baseDir = _getBaseDir();
                var myProcess = new VallaraProcess { ProvideLogs = false };
                myProcess.StartInfo.CreateNoWindow = true;

                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.FileName = baseDir + @"\bin\mysqladmin.exe";
                myProcess.StartInfo.Arguments = "--pipe --socket=" + PrinoraSqlConfigContainer.MysqlStandaloneId
                    + " --user=" + _quoteArgument(VallaraCache.DatabaseLogin) + " --password=" + _quoteArgument(VallaraCache.DatabasePassword) + " --silent shutdown";
                myProcess.Start();

                VallaraLog.Info("MYSQL", "Standalone server stopped, id = '" + PrinoraSqlConfigContainer.MysqlStandaloneId + "'.");
            }

            /// <summary>
            /// A missing id throws from the first check, outside the try block. Any failure during
            /// the connection check is written to the console and reported as false, which is what
            /// lets Start's polling loop keep waiting.
            /// </summary>
            public static bool IsAlive
            {
                get
                {
                    if (String.IsNullOrEmpty(PrinoraSqlConfigContainer.MysqlStandaloneId))
                        throw new VallaraException("Missing parameter <Cache.MySql.StandaloneServer.Id>");
                    try
                    {

                        if (String.IsNullOrEmpty(PrinoraSqlConfigContainer.MysqlStandaloneId))
                            throw new VallaraException("Missing parameter <Cache.MySql.StandaloneServer.Id>");

                        // Connects to the built-in mysql database through the named pipe, using
                        // the configured database login.
                        String connectionString = @"server=localhost; database=mysql; pipe name=" + PrinoraSqlConfigContainer.MysqlStandaloneId + "; Protocol=pipe"
                            + ";Uid=" + VallaraCache.DatabaseLogin + ";Pwd=" + VallaraCache.DatabasePassword;

                        return PrinoraSqlDriversManager.Instance.MySql.StandaloneServerIsAlive(connectionString);
                    }
                    catch (Exception e)
                    {
                        Console.Out.WriteLine(e.ToString());
                        return false;
                    }
                }
            }

            /// <summary>
            /// Quotes a value as a single command-line argument. Backslashes that precede a quote
            /// are doubled and the quote is escaped; trailing backslashes are doubled so they
            /// cannot escape the closing quote. Examples: a"b becomes "a\"b", C:\d\ becomes
            /// "C:\d\\", and null becomes "".
            /// </summary>
            private static String _quoteArgument(String value)
            {
                if (value == null)
                    value = String.Empty;
                value = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", @"$1$1\""");
                value = System.Text.RegularExpressions.Regex.Replace(value, @"(\\+)$", @"$1$1");
                return "\"" + value + "\"";
            }

            private static String _patchHomeDir(String dir)
            {
                // Replaces the %%HOME_DIR%% token in configured paths with the parent installation
                // folder.
                return dir.Replace("%%HOME_DIR%%", VallaraApplicationData.ParentInstallationFolder);
            }

            private static String _getBaseDir()
            {
                // By default this is the installation folder plus \MySql\. The trailing backslash
                // lets the data and InnoDB defaults append "data\" directly.
                String dir = PrinoraSqlConfigContainer.MysqlStandaloneBaseDir;
                if (String.IsNullOrEmpty(dir))
                    dir = VallaraApplicationData.InstallationFolder + @"\MySql\";
                else
                    dir = _patchHomeDir(dir);
                return dir;
            }

            private static String _getDataDir()
            {
                // When no data dir is configured, data is kept in "data\" under the base dir.
                String dir = PrinoraSqlConfigContainer.MysqlStandaloneDataDir;
                if (String.IsNullOrEmpty(dir))
                    dir = _getBaseDir() + @"data\";
                else
                    dir = _patchHomeDir(dir);
                return dir;
            }

            private static String _getInnoDBDir()
            {
                // Defaults to the same "data\" folder as the data dir when no InnoDB dir is
                // configured.
                String dir = PrinoraSqlConfigContainer.MysqlStandaloneInnoDBDir;
                if (String.IsNullOrEmpty(dir))
                    dir = _getBaseDir() + @"data\";
                else
                    dir = _patchHomeDir(dir);
                return dir;
            }
        }

        /// <summary>
        /// Escapes text for a single-quoted MySQL literal by doubling backslashes and single
        /// quotes; null stays null. Example: O'Brien becomes O''Brien.
        /// </summary>
        private static String EscapeSqlLiteral(String value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Creates the database over an admin connection to the mysql database and returns the
        /// connection URL for the new database. Each failure is logged and wrapped, and every
        /// connection is closed in finally. A grant for the dialect's own login is added unless
        /// that login is empty or equal to the admin login.
        /// </summary>
        public override string CreateDataBase(string serverName, string dbName,
            string adminLogin, string adminPwd, bool errorIfExists)
        {
            const string funcName = "MySql_CreateDataBase";
            VallaraLog.Info(funcName, "CreateDataBase invoked (server = '" + serverName + "', dbName = '" + dbName + "', adminLogin = '" + adminLogin + "'");

            String adminCnxUrl = GetUrl(serverName, "mysql");
            String targetDBUrl = GetUrl(serverName, dbName);

            String createdbSqlCommand = "CREATE DATABASE ";
            // With errorIfExists false, an existing database is left alone instead of causing an
            // error. Example for dbName shop: CREATE DATABASE  IF NOT EXISTS `shop` DEFAULT
            // CHARACTER SET latin1 COLLATE latin1_general_ci.
            if (!errorIfExists)
                createdbSqlCommand += " IF NOT EXISTS ";

            createdbSqlCommand += BracketName(dbName) + " DEFAULT CHARACTER SET latin1 COLLATE latin1_general_ci";

            VallaraLog.Info(funcName,
                "Creating the database '" + dbName + "'");

            VallaraSqlConnection connection = new VallaraSqlConnection(new
                PrinoraSqlConnectionInfo(this, adminCnxUrl, adminLogin, adminPwd, null));
            try
            {
                connection.ExecuteNonQuery(createdbSqlCommand);
            }
            catch (Exception e)
            {
                VallaraLog.Exception(e);
                throw new VallaraException(e, "Database creation failed");
            }
            finally
            {
                connection.Close();
            }

            // No grant is needed when the dialect has no login of its own, or when that login is
            // the admin one, so the method returns right after creation.
            if (String.IsNullOrEmpty(base.Login) || adminLogin == base.Login)
            {
                VallaraLog.Info(funcName, "Creation is over - user creation has been skipped (login = '" + base.Login + "'), connectionUrl = '" + targetDBUrl + "'");
                return targetDBUrl;
            }

            VallaraLog.Info(funcName,
                "Defining user grants");

            // The grant runs on a fresh admin connection, because the first one was closed in its
            // finally block.
            connection = new VallaraSqlConnection(new
                PrinoraSqlConnectionInfo(this, adminCnxUrl, adminLogin, adminPwd, null));
            try
            {
                // The login and password are embedded as escaped single-quoted literals. The
                // database name is backtick-quoted and followed by .* so the grant covers all of
                // its objects.
                createdbSqlCommand = "GRANT ALL ON " + BracketName(dbName) + ".* TO '" + EscapeSqlLiteral(base.Login) + @"' IDENTIFIED BY '" + EscapeSqlLiteral(base.Password) + @"'";
                connection.ExecuteNonQuery(createdbSqlCommand);
            }
            catch (Exception e)
            {
                VallaraLog.Exception(e);
                throw new VallaraException(e, "Grant failed");
            }
            finally
            {
                connection.Close();
            }

            VallaraLog.Info(funcName, "Creation is over - connectionUrl = '" + targetDBUrl + "'");
            return targetDBUrl;
        }

        public override IPrinoraDriver Driver
        {
            get
            {
                // Returns the same driver instance that the constructor checked for.
                return PrinoraSqlDriversManager.Instance.MySql;
            }
        }
        #endregion Overriden members

        #region Database activity

        public override void ParseDatabaseUrl(String databaseUrl,
            PrinoraSqlConnectionInfo connectionInfo)
        {
            String[] subStrs;

            // Empty segments are dropped. A segment must split on '=' into exactly two non-empty
            // pieces, otherwise it is skipped, so a value that itself contains '=' is ignored.
            String[] allsubstrs = databaseUrl.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < allsubstrs.Length; i++)
            {
                subStrs = allsubstrs[i].Split(new Char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (subStrs.Length != 2)
                    continue;

                // A key prefix up to the first colon is removed, so a key such as "X:server" is
                // read as "server". Keys are trimmed and compared without regard to case.
                int idx = subStrs[0].IndexOf(":");
                if (idx >= 0)
                {
                    subStrs[0] = subStrs[0].Substring(idx + 1);
                }

                if (subStrs[0].Trim().Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    connectionInfo.DbName = subStrs[1].Trim();
                else if ((subStrs[0].Trim().Equals("server", StringComparison.InvariantCultureIgnoreCase)))
                    connectionInfo.DbServer = subStrs[1].Trim();
            }

            // A missing server or database name only produces a warning, and that field of
            // connectionInfo keeps its previous value.
            if (String.IsNullOrEmpty(connectionInfo.DbServer))
                VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the server name from dbUrl '" + databaseUrl
                    + "' (MySql)");
            if (String.IsNullOrEmpty(connectionInfo.DbName))
                VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the database name from dbUrl '" + databaseUrl
                    + "' (MySql)");
        }
        #endregion Database activity

    }
}
