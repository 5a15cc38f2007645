/*
 * Supplies the Oracle-specific SQL text, type names, parameter handling and URL parsing that the
 * generic dialect base calls, plus database creation and schema reading. A lazily created shared
 * instance covers default use, and construction fails unless the driver manager holds an Oracle
 * driver. The type strings used when creating columns (NUMERIC(1,0), NUMBER(3), NUMBER(10), FLOAT,
 * DATE, VARCHAR2) are the same ones the nested OracleDbSchema maps back to CLR types when it reads
 * USER_TAB_COLUMNS. CreateDataBase opens a separate admin connection for each step and closes it
 * before the next step starts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

using Prinora = Valdera;

namespace Valdera.Kernel.Sql
{
    using DateTime = System.DateTime;
    /// <summary>Oracle dialect.
    /// <para>The meta type precision is lost because it is not known.</para></summary>  
    public class VallaraOracleDialect : PrinoraSqlDialect
    {
        #region FIELDS
        /// <summary>
        /// Set only through the protected constructor. HasExtraColumns returns its negation, so the
        /// shared instance, built with false, reports extra columns.
        /// </summary>
        private bool _isSource;
        #endregion

        #region OBJECT LIFECYCLE
        protected VallaraOracleDialect(string name, bool isSource) : base(name)
        {
            // The check runs before any field is set, so no dialect object exists without an
            // Oracle driver. Driver later reads this same manager entry.
            if (Sql.Drivers.PrinoraSqlDriversManager.Instance.Oracle == null)
                throw new VallaraException("Could not initialize Oracle plug-in");

            _isSource = isSource;
        }

        protected internal VallaraOracleDialect(string name) : this(name, false)
        {
        }
        #endregion

        #region SINGLETON
        private static VallaraOracleDialect _instance;
        /// <summary>
        /// Built on first access and reused afterwards. If the constructor throws because the
        /// driver is missing, _instance stays null and the next access tries again.
        /// </summary>
        public static VallaraOracleDialect Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VallaraOracleDialect("Default Oracle dialect");
                }
                return _instance;
            }
        }
        #endregion

        #region CONNECTION AND DATA BASE, INCLUDING CREATION
        internal override string GetPrefixForUrl()
        {
            return "OracleClient";
        }

        public override string GetUrl(string serverName, string databaseName)
        {
            // For server "ORCL" this yields "OracleClient:server=ORCL" whatever databaseName is.
            // ParseDatabaseUrl reads that server value back as DbName.
            return string.Format("{0}:server={1}", GetPrefixForUrl(), serverName);
        }

        protected internal override DbSchema CreateEmptyDatabaseSchema()
        {
            // The empty schema is filled later by OracleDbSchema.InitFromDb from the connected
            // user's dictionary views.
            return new OracleDbSchema();
        }

        public override string[] GetTableNames(VallaraSqlConnection cnx)
        {
            //schema = USER
            //connections are restricted to the user's default schema, and the two workspaces should have the same
            VallaraArrayList tableNames = new VallaraArrayList();
            // Uses the caller's open connection and does not close it; only the command and reader
            // are disposed here.
            using (IDbCommand cmd = cnx.Connection.CreateCommand())
            {
                cmd.CommandText = "select table_name from user_tables";
                using (IDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string tableName = dr.GetString(0);
                        tableNames.Add(tableName);
                    }
                }
            }
            return VallaraString.Array(tableNames); 
        }

        /// <summary>
        /// The result decides whether GetParameterString wraps a parameter in TRANSLATE. Overrides
        /// can widen what counts as a string domain.
        /// </summary>
        protected virtual bool IsStringDomain(VallaraDomain domain)
        {
            return (domain is VallaraString.Domain);
        }

        public override string GetParameterString(int offset, VallaraDomain domain, VallaraSqlConnection.ParameterUsageEnum usage)
        {
            // String parameters used to set or compare values are translated to the database character set.
            string parameterName = ":P" + offset;
            // Example: offset 3 with a string domain and Set or Compare usage gives "TRANSLATE(:P3
            // USING CHAR_CS)". Any other usage or domain gives plain ":P3".
            if (IsStringDomain(domain))
            {
                if (usage == VallaraSqlConnection.ParameterUsageEnum.Set
                ||  usage == VallaraSqlConnection.ParameterUsageEnum.Compare)
                {
                    return "TRANSLATE(" + parameterName + " USING CHAR_CS)";
                }
            }
            return parameterName;
        }
        #endregion

        #region TYPES
        /// <summary>
        /// Stored as a one-digit integer. OracleDbSchema maps precision 1 with scale 0 back to
        /// bool, and GetBooleanValue reads the column as an int.
        /// </summary>
        public override string BooleanTypeString { get { return "NUMERIC(1,0)"; } }

        public override string MemoTypeString { get { return "LONG"; } }

        public override bool GetBooleanValue(VallaraSqlResultSet rs, int colIndex)
        {
            int intBool = rs.GetInt(colIndex);
            // Any nonzero value counts as true, for example 1 or -1.
            return (intBool != 0);
        }

        /// <summary>General parse method for sql Boolean values.
        /// <para>Override as your connection client wishes.</para>
        /// (e.g. <code>if (str == "true") return true; ... if (str == "false") return false;</code>)</summary>
        public override bool? ParseBoolean(string str)
        {
            // Null and "" both return null through IsNullValue.
            if (IsNullValue(str))
                return null;
            else
            {
                // Only text of two or more characters is decided by its first character here: "10"
                // gives true and "01" gives false. Single-character text and other leading
                // characters go to base.ParseBoolean.
                if (str.Length > 1)
                {
                    if (str[0] == '1') return true;
                    if (str[0] == '0') return false;
                }
                return base.ParseBoolean(str);
            }
        }
        #endregion

        #region INTEGER ANS REAL VALUES
        /// <summary>
        /// Each precision matches the value OracleDbSchema checks when reading NUMBER columns with
        /// scale 0: 3 is byte, 5 is short, 10 is int and 20 is long.
        /// </summary>
        public override string ByteTypeString { get { return "NUMBER(3)"; } }
        public override string ShortTypeString { get { return "NUMBER(5)"; } }
        public override string IntegerTypeString { get { return "NUMBER(10)"; } }
        public override string LongTypeString { get { return "NUMBER(20)"; } }

        public override string GetRealTypeString(Type javaType)
        {
            // Every real type maps to FLOAT whatever type is passed in. The schema reader maps
            // FLOAT columns back to double.
            return "FLOAT";
        }
        #endregion

        #region DATE AND TIME
        /// <summary>
        /// Timestamps go into DATE columns. InitConnection sets the session date format down to
        /// whole seconds.
        /// </summary>
        public override string TimestampTypeString { get { return "DATE"; } }

        public override bool NeedsTimestampGmtConversion { get { return true; } }

        public override bool NeedsTimestampGmtFormatting { get { return true; } }
        #endregion

        #region STRINGS
        public override string GetStringTypeString(int maxLength)
        {
            // A length of 4000 still gives VARCHAR2(4000); 4001 and above give CLOB.
            if (maxLength > 4000) // 4s -1s = 3999 > space for last '\0' used when debug is on
                return "CLOB";
            else
                return "VARCHAR2(" + maxLength + ")";
        }

        public override bool IsNullValue(object val)
        {
            // The empty string counts as null here, the same as a real null. Equals compares
            // whatever object is passed, so only a string "" matches.
            return val == null || (val.Equals(""));
        }

        public override object IndexNullString
        {
            get
            {
                // A single space, not "", which IsNullValue would count as null.
                return " ";
            }
        }

        public override string GetStringFunction(StringFunctionEnum func)
        {
            // Only pattern index, length and substring are renamed for Oracle; every other
            // function name comes from the base class.
            if (func == StringFunctionEnum.PatIndex)
                return "INSTR";
            else if (func == StringFunctionEnum.Length)
                return "LENGTH";
            else if(func == StringFunctionEnum.Substring)
                return "SUBSTR";

            return base.GetStringFunction(func);
        }
        #endregion

        #region BINARY STRINGS
        public override string ByteArrayTypeString
        {
            get
            {
                // The same type GetStringTypeString uses for strings longer than 4000 characters.
                return "CLOB";
            }
        }

        public override byte[] GetBytesValue(VallaraSqlResultSet rs, int colIndex)
        {
            return rs.GetBytes(colIndex);
        }

        /// <summary>
        /// null becomes the literal NULL, an empty array becomes '', and anything else becomes hex
        /// text from VallaraByteArray.AsHex in quotes, which Oracle reads as a RAW value.
        /// </summary>
        public override string FormatBytes(byte[] bytes)
        {
            if (bytes == null)
                return "NULL";
            else if (bytes.Length == 0)
                return "''";
            else
                return "'" + VallaraByteArray.AsHex(bytes) + "'";
        }

        public override void FillBytesParameter(IDbDataParameter parameter)
        {
            // Only the DbType is set here; PutBytes supplies the value.
            parameter.DbType = DbType.Binary;
        }

        /// <summary>
        /// The parameter value is the raw array, which the Binary parameter takes as it is.
        /// </summary>
        public override void PutBytes(byte[] val, IDbDataParameter parameter)
        {
            // ADO.NET parameters need DBNull.Value, not null, to send SQL NULL.
            if (val == null)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = val;
        }
        #endregion

        #region GUID
        /// <summary>
        /// 36 characters hold the hyphenated text form of a Guid: 32 hex digits plus 4 hyphens.
        /// </summary>
        public override string GuidTypeString { get { return "CHAR(36)"; } }

        public override string FormatGuid(object guid)
        {
            // The Guid is written as quoted text through FormatString; a null Guid is passed on as
            // a null string.
            return FormatString(guid == null ? null : guid.ToString());
        }

        public override Guid GetGuidValue(VallaraSqlResultSet rs, int colIndex)
        {
            string str = GetString(rs, colIndex);
            // The stored text must be in a form the Guid constructor accepts, such as the
            // 36-character form written by PutGuid.
            return new Guid(str);
        }

        internal override object ConvertGuidValue(object obj)
        {
            return base.ConvertGuidValue(obj);
        }

        public override void PutGuid(object guid, IDbDataParameter parameter)
        {
            // Sent as text, matching the String parameter of size 36 that FillGuidParameter sets
            // up.
            PutString(guid == null ? null : guid.ToString(), parameter);
        }

        public override void FillGuidParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.String;
            parameter.Size = 36;
        }

        protected internal override bool VerifyColumnType(ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
        {
            return base.VerifyColumnType(dataColumn, propDomain, forceFix);
        }

        internal override void AddSqlCommandChangeColumnType(string tableName, VallaraProperty property, ColumnSchema currentColumnSchema, IList<string> sqlCommands)
        {
            // Produces ALTER TABLE "T" MODIFY "C" followed by the type text that the property's
            // domain renders for this dialect.
            string str = "ALTER TABLE " + BracketName(tableName) + " MODIFY " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this);
            sqlCommands.Add(str);
        }
        #endregion

        internal override void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            string str = "ALTER TABLE " + BracketName(tableName) + " MODIFY " + BracketName(property.ColumnName) + " NULL";
            sqlCommands.Add(str);
        }

        internal override void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // The null-value update commands are added first, so they come before the MODIFY ...
            // NOT NULL in the list.
            AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
            string str = "ALTER TABLE " + BracketName(tableName) + " MODIFY " + BracketName(property.ColumnName) + " NOT NULL";
            sqlCommands.Add(str);
        }

        /// <summary>
        /// Adds nothing to sqlCommands, so removing a default produces no statement for Oracle.
        /// </summary>
        internal override void AddSqlCommandDeleteDefaultValue(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            //default values are not objects in Oracle...
        }

        internal override void AddSqlCommandDropPrimaryKey(string tableName, IndexSchema existingPK, IList<string> sqlCommands)
        {
            // The statement names no constraint, so the name of existingPK is not needed.
            string str = "ALTER TABLE " + BracketName(tableName) + " DROP PRIMARY KEY";
            sqlCommands.Add(str);
        }

        internal override void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, VallaraIndex index, VallaraCache cache, IList<string> sqlCommands)
        {
            // An index already marked dropped, or absent, gets no DROP statement. The CREATE
            // statement is added in every case.
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
            {
                bool dropIndexIsNeeded = true;
                foreach (ColumnSchema sqlColumn in sqlIndex.Columns)
                {
                    // If any column of the index was dropped by the table update, no DROP INDEX is
                    // emitted for it.
                    if (sqlColumn.DroppedByTableUpdate)
                    {
                        dropIndexIsNeeded = false;
                        break;
                    }
                }
                if (dropIndexIsNeeded)
                {
                    sqlCommands.Add("DROP INDEX " + sqlIndex.Name);
                    // Marking the index keeps a later call for the same index from adding a second
                    // DROP INDEX.
                    sqlIndex.DroppedByTableUpdate = true;
                }
            }
            sqlCommands.Add(index.GetSqlCreateString(this, cache));
        }

        #region URL
        public override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
        {
            // Example: "OracleClient:server=ORCL" splits into one part, then into
            // "OracleClient:server" and "ORCL"; the text before ':' is cut off, the key matches
            // "server", and DbName becomes "ORCL".
            string work = databaseUrl;

            //cut "..;key=val;.."
            string[] parts = work.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                //cut "key=val"
                string[] keyAndVal = part.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                // Parts with an empty value ("server=") or with more than one '=' do not give
                // exactly two pieces and are skipped.
                if (keyAndVal.Length != 2) continue; //not an element of connectionInfo
                //trim "connectionInfo:key"
                int idx = keyAndVal[0].IndexOf(":");
                if (idx >= 0)
                {
                    keyAndVal[0] = keyAndVal[0].Substring(idx + 1);
                }
                if (keyAndVal[0].Trim().Equals("server", StringComparison.InvariantCultureIgnoreCase)
                || keyAndVal[0].Trim().Equals("data source", StringComparison.InvariantCultureIgnoreCase))
                {
                    connectionInfo.DbName = keyAndVal[1].Trim();
                    // The first server or data source key wins; any later parts are not read.
                    break;
                }
            }
            // A URL with neither key leaves DbName unchanged and only logs a warning; no exception
            // is thrown.
            if (string.IsNullOrEmpty(connectionInfo.DbName))
                VallaraLog.Warning("DATABASE_CONFIG",
                    "Could not extract the database name from dbUrl '" + databaseUrl + "' (Oracle)");
        }

        protected internal override Exception TestConnection(VallaraSqlConnection connection)
        {
            // The ROWNUM limit keeps the test query small however many tables the user owns.
            return TestConnection(connection, "SELECT TABLE_NAME FROM USER_TABLES WHERE ROWNUM <= 10");
        }

        internal override string SingleLineCommentMark { get { return "// "; } }

        public override string BracketName(string name)
        {
            // Names are double-quoted, which makes Oracle treat them as exact-case identifiers.
            return "\"" + name + "\"";
        }

        private static void _createTableSpace(VallaraSqlConnection adminCnx, string dataFolder, string tableSpace)
        {
            // The data file is placed in the given folder as <tableSpace>.DBF with an initial size
            // of 10M.
            string command =
                "CREATE TABLESPACE " + tableSpace + " DATAFILE '" + dataFolder + "\\" + tableSpace + ".DBF' SIZE 10M";
            adminCnx.ExecuteNonQuery(command);
        }

        /// <summary>Creates Database and return created connection url</summary>
        /// <param name="serverName"></param>
        /// <param name="dbName"></param>
        /// <param name="adminLogin"></param>
        /// <param name="adminPwd"></param>
        /// <param name="dataFolder">Folder in which the database data-folder is created.</param>
        public string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, string dataFolder)
        {
            const string methodName = "Oracle_CreateDataBase";
            VallaraLog.Info(methodName, "CreateDataBase invoked (server = '" + serverName + "', dbName = '" + dbName + "', adminLogin = '" + adminLogin + "', dataFolder = '" + dataFolder + "'");

            //creates database

            string adminUrl = "OracleClient:server=" + serverName;
            // Both URLs are identical and name only the server; dbName appears only in the folder
            // and tablespace names.
            string url = "OracleClient:server=" + serverName;

            // For dataFolder "D:\data" and dbName "SHOP" this gives "D:\data\SHOP", which holds
            // SHOP_DAT.DBF and SHOP_IDX.DBF.
            string completeDataFolder = dataFolder + @"\" + dbName;
            VallaraLog.Info(methodName, "Folder '" + completeDataFolder + "' will be used as data-folder");

            if (!System.IO.Directory.Exists(completeDataFolder))
            {
                System.IO.Directory.CreateDirectory(completeDataFolder);
                VallaraLog.Info(methodName, "Folder '" + completeDataFolder + "' has been created");
            }

            //dat
            VallaraLog.Info(methodName, "Creating '" + dbName + "_DAT' file");
            // Each step gets its own admin connection, closed in finally. A failure wraps the
            // cause in a VallaraException, which stops the later steps.
            VallaraSqlConnection adminCnx = new VallaraSqlConnection(new PrinoraSqlConnectionInfo(this, adminUrl, adminLogin, adminPwd));
            try
            {
                _createTableSpace(adminCnx, completeDataFolder, dbName + "_DAT");
            }
            catch (Exception x)
            {
                VallaraLog.Exception(x);
                throw new VallaraException(x, "Database creation failed - could not create DAT file.");
            }
            finally
            {
                adminCnx.Close();
            }
            //idx
            VallaraLog.Info(methodName, "Creating '" + dbName + "_IDX' file");
            // The IDX tablespace is created only after the DAT tablespace succeeded.
            adminCnx = new VallaraSqlConnection(new PrinoraSqlConnectionInfo(this, adminUrl, adminLogin, adminPwd));
            try
            {
                _createTableSpace(adminCnx, completeDataFolder, dbName + "_IDX");
            }
            catch (Exception x)
            {
                VallaraLog.Exception(x);
                throw new VallaraException(x, "Database creation failed - could not create IDX file.");
            }
            finally
            {
                adminCnx.Close();
            }

            //user
            if (String.IsNullOrEmpty(Login) || adminLogin == Login)
            {
                // With no Login, or with the admin login reused, the method stops after the
                // tablespaces and returns the URL without creating a user or granting rights.
                VallaraLog.Info(methodName, "Creation is over - user creation has been skipped (login = '" + Login + "'), connectionUrl = '" + url + "'");
                return url;
            }// skip user creation if there is no given user login
            else
                VallaraLog.Info(methodName, "Creating user '" + Login + "'");

            // The new user's default tablespace is the DAT tablespace created above, and its
            // temporary tablespace is TEMP.
            string createUserCommand =
                "create user " + Login + " identified by " + Password +
                " DEFAULT TABLESPACE " + dbName + "_DAT" + " TEMPORARY TABLESPACE TEMP";
            adminCnx = new VallaraSqlConnection(new PrinoraSqlConnectionInfo(this, adminUrl, adminLogin, adminPwd));

            try
            {
                adminCnx.ExecuteNonQuery(createUserCommand);
            }
            catch (Exception x)
            {
                VallaraLog.Exception(x);
                throw new VallaraException(x, "Database creation failed - could not create the user '" + Login + "'");
            }
            finally
            {
                adminCnx.Close();
            }

            //grants

            string[] grants =
                {
                    "alter session",
                    "create cluster",
                    "create database link",
                    "create sequence",
                    "create session",
                    "create synonym",
                    "create table",
                    "create view",
                    "create cluster",
                    "create indextype",
                    "create operator",
                    "create procedure",
                    "create sequence",
                    "create table",
                    "create trigger",
                    "create type",
                };
            VallaraLog.Info(methodName, "Defining user grants");
            adminCnx = new VallaraSqlConnection(new PrinoraSqlConnectionInfo(this, adminUrl, adminLogin, adminPwd));
            try
            {
                // Grants run one at a time on a single connection. A failure stops the loop, so
                // grants already issued stay in place.
                foreach (string grantName in grants)
                {
                    VallaraLog.Info(methodName, "Granting '" + grantName + "'");
                    adminCnx.ExecuteNonQuery("GRANT " + grantName + " TO " + Login);
                }
            }
            catch (Exception x)
            {
                VallaraLog.Exception(x);
                throw new VallaraException(x, "Database creation failed - could not grant accesses to the user '" + Login + "'");
            }
            finally
            {
                adminCnx.Close();
            }

            VallaraLog.Info(methodName, "Creation is over - connectionUrl = '" + url + "'");
            return url;
        }

        public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            // This signature always throws; callers must use the overload that takes a data
            // folder.
            throw new VallaraException("Not implemented : use extended CreateDataBase signature");
        }
        #endregion

        #region CONNECTION
        public override bool HandlesIndices
        {
            get { return true; }
        }

        public override void InitConnection(VallaraSqlConnection cnx)
        {
            // A fixed date format lets DATE values convert to and from text as 'YYYY-MM-DD
            // HH24:MI:SS'. A binary sort makes ORDER BY follow character codes.
            cnx.ExecuteSpecial(
                "alter session set nls_date_format = 'YYYY-MM-DD HH24:MI:SS'");
            //sort order
            cnx.ExecuteSpecial("alter session set nls_sort = binary");
            // SQL trace is switched on only when native SQL tracing is enabled in VallaraCache.
            if (PrinoraCacheConfigContainer.TraceNativeSql)
            {
                // Timed statistics are switched on together with the trace.
                cnx.ExecuteSpecial("alter session set timed_statistics = true");
                cnx.ExecuteSpecial("alter session set sql_trace = true");
            }
        }

        public override string DriverName
        {
            get
            {
                return "oracle.jdbc.driver.OracleDriver";
            }
        }
        #endregion

        public override bool HasExtraColumns()
        {
            // True for the shared instance and for any dialect built without isSource set.
            return !_isSource;
        }

        public override Sql.Drivers.Interface.IPrinoraDriver Driver
        {
            get
            {
                return Valdera.Kernel.Sql.Drivers.PrinoraSqlDriversManager.Instance.Oracle;
            }
        }
        #region SCHEMA
        /// <summary>
        /// Rebuilds the schema in four passes: tables, then columns, then indexes, then index
        /// columns. Each pass needs the objects created by the pass before it.
        /// </summary>
        private sealed class OracleDbSchema : DbSchema
        {
            internal override void InitFromDb(VallaraSqlConnection cnx, string schemaName, string filter)
            //filter => in sql-server, this is used for multi-schema in DB (see ws) 
            {
                //tables
                VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT TABLE_NAME FROM USER_TABLES");
                try
                {
                    while (rs.MoveNext())
                    {
                        // Each table from USER_TABLES is added first, so the column and index
                        // passes can look tables up by name.
                        TableSchema tableSchema = new TableSchema(rs.GetString(0));
                        AddTable(tableSchema);
                    }
                }
                finally
                {
                    if (rs != null) rs.Dispose();
                }

                //columns
                List<ColumnSchema> columnsWithoutDataType = new List<ColumnSchema>();
                TableSchema tableSchemaForCol = null;
                // Rows come ordered by table, so the current table is looked up again only when
                // the name changes. Oracle recycle-bin tables, named BIN$..., are left out.
                rs = cnx.ExecuteQuery(
                    "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, DATA_LENGTH, DATA_PRECISION, DATA_SCALE, NULLABLE " +
                    "FROM USER_TAB_COLUMNS " +
                    "WHERE TABLE_NAME NOT LIKE 'BIN$%' " +
                    "ORDER BY TABLE_NAME");
                try
                {
                    while (rs.MoveNext())
                    {
                        string tableName = rs.GetString(0);
                        if (tableSchemaForCol == null || tableSchemaForCol.Name != tableName)
                            tableSchemaForCol = this[tableName];

                        ColumnSchema col = new ColumnSchema(rs.GetString(1));
                        tableSchemaForCol.AddColumn(col);
                        // NULLABLE is 'Y' or 'N' in USER_TAB_COLUMNS.
                        col.IsNullable = rs.GetString(6) == "Y";
                        string dataType = rs.GetString(2);
                        if (dataType == "NUMBER")
                        //for int, long,..., its type is "NUMBER" but with length = 0
                        {
                            // len holds DATA_PRECISION and prec holds DATA_SCALE.
                            int len = rs.GetInt(4);
                            int prec = rs.GetInt(5);
                            // With scale 0, only precisions 1, 3, 5, 10 and 20 get a type,
                            // matching the type strings above; for example NUMBER(10) becomes int.
                            // Any other precision leaves DataType null.
                            if (prec == 0)
                            {
                                // (assume 'byte' for bool isn't included because there is noy way to know that) 
                                if (len == 1) col.DataType = typeof(bool);
                                else if (len == 3) col.DataType = typeof(byte);
                                else if (len == 5) col.DataType = typeof(short);
                                else if (len == 10) col.DataType = typeof(int);
                                else if (len == 20) col.DataType = typeof(long);
                            }
                            else
                            {
                                // Example: NUMBER(12,2) becomes decimal with precision 12 and
                                // scale 2.
                                col.DataType = typeof(decimal);
                                col.DecimalPrecision = len;
                                col.DecimalScale = prec;
                            }
                        }
                        else if (dataType == "CHAR" || dataType == "VARCHAR2")
                        {
                            col.DataType = typeof(string);
                            col.MaxLength = rs.GetInt(3);
                            // A 36-character column could hold a Guid written by this dialect, but
                            // it is still read as string.
                            if (col.MaxLength == 36)
                            {
                                // Cannot tell a GUID from a string..., unless the dialect does something special when writing the schema.
                            }
                        }
                        else if (dataType == "CLOB") col.DataType = typeof(string);
                        else if (dataType == "FLOAT")
                        {
                            col.DataType = typeof(double);
                            col.DecimalPrecision = rs.GetInt(4);
                            col.DecimalScale = rs.GetInt(5);
                        }
                        else if (dataType == "DATE") col.DataType = typeof(System.DateTime);
                        else if (dataType == "LONG") col.DataType = typeof(string);
                        else if (dataType == "BLOB") col.DataType = typeof(byte[]);

                        // Every type not matched above, including the NUMBER precisions that were
                        // not mapped, ends up on this list.
                        if (col.DataType == null)
                        {
                            VallaraLog.Error("READ_DB_SCHEMA",
                                "Type of column '" + col.Table.Name + "'.'" + col.Name + "' could not be resolved, will try long method");
                            columnsWithoutDataType.Add(col);
                        }
                    }
                }
                finally
                {
                    if (rs != null) rs.Dispose();
                }

                // The fallback lookups run only after the column result set has been disposed.
                foreach (ColumnSchema col in columnsWithoutDataType)
                    OldColumnDataTypeRetrieval(cnx, col);

                //indices
                tableSchemaForCol = null;
                Dictionary<string, IndexSchema> indices = new Dictionary<string, IndexSchema>();
                // Only NORMAL indexes are read, so indexes of other types get no IndexSchema.
                rs = cnx.ExecuteQuery("SELECT TABLE_NAME, INDEX_NAME, UNIQUENESS FROM USER_INDEXES WHERE INDEX_TYPE='NORMAL'");
                try
                {
                    while (rs.MoveNext())
                    {
                        string tableName = rs.GetString(0);
                        if (tableSchemaForCol == null || tableSchemaForCol.Name != tableName)
                            tableSchemaForCol = this[tableName];

                        string indexName = rs.GetString(1);
                        bool unique = String.Equals(rs.GetString(2), "UNIQUE", StringComparison.InvariantCultureIgnoreCase);
                        IndexSchema index = new IndexSchema(indexName, unique);

                        bool isPrimary = indexName.StartsWith("PK_", StringComparison.InvariantCultureIgnoreCase);
                        // The StartsWith here is culture-sensitive and case-sensitive. Names
                        // beginning with "PK_" become the table's primary key instead of an
                        // ordinary index.
                        if (indexName.StartsWith("PK_"))
                            tableSchemaForCol.PrimaryKey = index;
                        else
                            tableSchemaForCol.AddIndex(index);

                        // The "TABLE/INDEX" key lets the next pass find this index; for example
                        // "ORDERS/PK_ORDERS".
                        indices[tableName + "/" + indexName] = index;
                    }
                }
                finally
                {
                    if (rs != null) rs.Dispose();
                }

                //indexColumns
                IndexSchema indexForCol = null;
                string currentIndexInfo = null;
                // Ordered by COLUMN_POSITION so columns are added in index-definition order. Rows
                // of an index that the index pass left out are skipped.
                rs =
                    cnx.ExecuteQuery(
                        "SELECT TABLE_NAME, INDEX_NAME, COLUMN_NAME FROM USER_IND_COLUMNS WHERE TABLE_NAME NOT LIKE 'BIN$%' ORDER BY TABLE_NAME, INDEX_NAME, COLUMN_POSITION");
                try
                {
                    while (rs.MoveNext())
                    {
                        string tableName = rs.GetString(0);
                        string indexName = rs.GetString(1);
                        string thisIndexInfo = tableName + "/" + indexName;
                        // The dictionary is looked up only when the table/index pair changes,
                        // since rows of one index arrive together.
                        if (currentIndexInfo != thisIndexInfo)
                        {
                            indices.TryGetValue(thisIndexInfo, out indexForCol);
                            currentIndexInfo = thisIndexInfo;
                        }
                        if (indexForCol == null)
                            continue;

                        // The column is found by name in the index's table, using the columns
                        // added in the column pass.
                        ColumnSchema col = indexForCol.Table[rs.GetString(2)];
                        indexForCol.AddColumn(col);
                    }
                }
                finally
                {
                    if (rs != null) rs.Dispose();
                }
            }
        }
        #endregion
    }
}
