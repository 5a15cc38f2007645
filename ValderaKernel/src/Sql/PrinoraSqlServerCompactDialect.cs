/*
 * Adapts the shared SQL dialect to SQL Server Compact, which stores each database as a single .sdf
 * file. It maps domain types to SQL Server Compact column types, builds and parses file-based URLs
 * and connection strings, and creates the database file. It also reads an existing database's
 * tables, columns and indexes from INFORMATION_SCHEMA. URLs are built through a chain:
 * GetDataBaseDir picks the folder, GetDatasource adds the file name and escapes quotes, and GetUrl
 * adds the "SqlCompact" prefix. The schema read by SqlServerCompactSchema.InitFromDb is what
 * VerifyColumnType compares against the domains, column by column.
 */
using System.Data;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Dialect used for SQL Server Compact files; it overrides type names, URL handling, schema
    /// reading and database creation from the Microsoft SQL base.
    /// </summary>
    public class PrinoraSqlServerCompactDialect : PrinoraMicrosoftSqlDialect
    {
        /// <summary>
        /// Lazily created default dialect returned by Instance; it is built on first read and
        /// reused afterwards.
        /// </summary>
        private static PrinoraSqlServerCompactDialect _instance;
        /// <summary>
        /// Fallback URL, fixed at construction; the Url getter returns it whenever the base URL is
        /// empty or yields no usable entry.
        /// </summary>
        private string _databaseURL;

        /// <summary>
        /// Chains with a null database name, so the default file path is only used if the cache
        /// provides no URL; in string concatenation the null name counts as empty.
        /// </summary>
        protected PrinoraSqlServerCompactDialect(string name, bool isSource)
            : this(null, name, isSource)
        {
        }

        /// <summary>
        /// Tells the base layer to keep one connection for this dialect rather than opening
        /// several.
        /// </summary>
        internal override bool UseSingletonConnection
        {
            get { return true; }
        }

        internal override StringComparisonTypeEnum GetStringComparisonType()
        {
            return StringComparisonTypeEnum.SqlServerCE;
        }

        /// <summary>
        /// Fails fast with a VallaraException when the SqlServerCE driver plug-in is not loaded, so
        /// no dialect instance exists without a driver. The default URL comes from the cache first;
        /// only an empty one is replaced by a file path built from CommonFolder and dbName.
        /// </summary>
        protected PrinoraSqlServerCompactDialect(string dbName, string name, bool isSource)
            : base(name, isSource)
        {
            if (Drivers.PrinoraSqlDriversManager.Instance.SqlServerCE == null)
                throw new VallaraException("Could not initialize SqlServerCE plug-in");

            var defaultUrl = Meta.VallaraCache.DatabaseUrl;
            _databaseURL = defaultUrl;
            if (string.IsNullOrEmpty(_databaseURL))
                _databaseURL = "SqlCompact:Data Source='" + VallaraApplicationData.CommonFolder + "\\" + dbName + ".sdf'";
        }

        /// <summary>
        /// The first read creates the instance with the name "Default Sql Server Compact dialect"
        /// and isSource false; later reads return the same object.
        /// </summary>
        public static PrinoraSqlServerCompactDialect Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PrinoraSqlServerCompactDialect("Default Sql Server Compact dialect", false);
                return _instance;
            }
        }

        /// <summary>
        /// Lists user tables by reading table_name rows from INFORMATION_SCHEMA.TABLES, filtered to
        /// table_type 'TABLE'. When there are no such tables, the result is an empty array.
        /// </summary>
        public override string[] GetTableNames(VallaraSqlConnection cnx)
        {
            var names = new System.Collections.Generic.List<string>();
            // The command and the reader are both disposed by their using blocks before the array
            // is returned.
            using (IDbCommand command = cnx.Connection.CreateCommand())
            {
                command.CommandText = "select table_name from INFORMATION_SCHEMA.TABLES where table_type='TABLE'";
                using (IDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        string name = dataReader.GetString(0);
                        names.Add(name);
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Queues the SQL for rebuilding an index. The drop is only added when the index exists in
        /// the database and was not already dropped by a table update. The drop is queued ahead of
        /// the create, so the two run in that order.
        /// </summary>
        internal override void AddSqlCommandUpdateIndex(string tableName, PrinoraSqlDialect.IndexSchema sqlIndex, Meta.VallaraIndex index, Meta.VallaraCache cache, System.Collections.Generic.IList<string> sqlCommands)
        {
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
                AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
            sqlCommands.Add(index.GetSqlCreateString(this, cache));
        }

        /// <summary>
        /// Caps the declared length at 4000. For example, 5000 becomes NVARCHAR(4000), while 255
        /// stays NVARCHAR(255).
        /// </summary>
        public override string GetStringTypeString(int maxLength)
        {
            maxLength = System.Math.Min(4000, maxLength);

            return "NVARCHAR(" + maxLength + ")";
        }

        /// <summary>
        /// NVARCHAR is already a Unicode type, so the Unicode variant gives the same string as
        /// GetStringTypeString, including the 4000 cap.
        /// </summary>
        internal override string GetUnicodeStringTypeString(int maxLength)
        {
            return GetStringTypeString(maxLength);
        }

        public override string MemoTypeString
        {
            get { return "NTEXT"; }
        }

        /// <summary>
        /// Returns null, so null itself is the value this dialect uses for an index null.
        /// </summary>
        public override object IndexNullString
        {
            get { return null; }
        }

        public override string GetDecimalTypeString(int precision, int scale)
        {
            return "NUMERIC(" + precision + "," + scale + ")";
        }

        /// <summary>
        /// Ignores the type argument; every real type is declared as FLOAT.
        /// </summary>
        public override string GetRealTypeString(System.Type javaType)
        {
            return "FLOAT";
        }

        /// <summary>
        /// Marks byte parameters as binary with a size of 0 rather than a fixed length.
        /// </summary>
        public override void FillBytesParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Binary;
            parameter.Size = 0;
        }


        /// <summary>
        /// Returns true when a database column can store a domain's values. Nullable generic domain
        /// types are unwrapped first, so an int? domain is compared as int. Equal types are checked
        /// for size only when ExtFixColumns is set. Otherwise, a fixed list of differing type pairs
        /// is accepted, and every other pair gives false.
        /// </summary>
        protected internal override bool VerifyColumnType(ColumnSchema dataColumn, Meta.VallaraDomain propDomain, bool forceFix)
        {
            System.Type dataType = dataColumn.DataType;
            System.Type propType = propDomain.Type;
            if (propDomain.IsNullable)
            {
                if (propType.IsGenericType)
                {
                    // Takes the single generic argument, for example System.Int32 from
                    // Nullable<int>.
                    propType = propType.GetGenericArguments()[0];
                }
            }

            if (dataType == propType)
            {
                //les types sont égaux il faut voir au niveau de la taille
                if (Meta.PrinoraCacheConfigContainer.ExtFixColumns)
                {
                    int dataMax;
                    System.Nullable<int> datamax;

                    // String lengths are compared against the domain's StorageSize. Raw value
                    // domains are handled first because their length may have been capped at 4000.
                    if (dataType == typeof(string) && propType == typeof(string))
                    {
                        if (propDomain is Core.VallaraVariant.RawValueDomain)
                        {
                            //Il faut faire attention quand le domain a été raboté à cause du 4000 octets limite de Sql
                            dataMax = ((Core.VallaraVariant.RawValueDomain)propDomain).MaxLength;
                            datamax = dataColumn.MaxLength;
                            // Example: a raw domain with MaxLength 8000 and a column of length
                            // 4000 gives Min(8000, 4000) = 4000, which matches, so the column is
                            // accepted.
                            if (datamax == System.Math.Min(dataMax, 4000) && datamax != null)
                                return true; //on a bien rabotté à the 4000 limit
                        }

                        datamax = dataColumn.MaxLength;
                        //On compare la taille et on regarde si elle est == à -1
                        //daterMax ==-1 quand le nvarchar a 4.000 chars in MSSql2005
                        if ((datamax != propDomain.StorageSize || datamax == null) && datamax > 0)
                            return false;
                    }

                    //Verify that the scale and precision matches
                    if (dataType == typeof(decimal) && propType == typeof(decimal))
                    {
                        System.Nullable<int> decPrec = dataColumn.DecimalPrecision;
                        System.Nullable<int> decScal = dataColumn.DecimalScale;
                        // The cast throws when a decimal domain is not a VallaraDecimal.Domain. A
                        // scale or precision of null on the column counts as a match.
                        var qpDomain = ((Core.VallaraDecimal.Domain)propDomain);
                        if ((decScal != null && decScal.Value != qpDomain.Scale) ||
                            (decPrec != null && decPrec.Value != qpDomain.Precision))
                            return false;
                    }
                }

                return true;
            }
            else
            {
                //On regarde les cas particulier de type non identique

                //DATETIMe est inclut dans VallaraDate et VallaraTimestamp
                if (dataType == typeof(System.DateTime))
                {
                    if (propType == typeof(DateTime.VallaraDate))
                        return true;
                    else if (propType == typeof(DateTime.VallaraTimestamp))
                        return true;
                }
                else if (dataType == typeof(int))
                {
                    if (propType == typeof(DateTime.VallaraTime))
                        return true;
                    else if (propType == typeof(short))
                        return true;
                    else if (propType == typeof(sbyte))
                        return true;
                }
                else if (dataType == typeof(short))
                {
                    if (propType == typeof(bool))
                        return true;
                }
                else if (dataType == typeof(double))
                {
                    if (propType == typeof(float))
                        return true;
                }
                else if (dataType == typeof(byte))
                {
                    if (propType == typeof(sbyte))
                        return true;
                }
                else if (dataType == typeof(string))
                {
                    if (propType == typeof(System.Xml.XmlDocument))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the %%HOME_DIR%% token with the parent installation folder. A null or empty
        /// input gives null rather than an empty string.
        /// </summary>
        public static string PatchHomeDir(string dir)
        {
            if (string.IsNullOrEmpty(dir)) return null;
            return dir.Replace("%%HOME_DIR%%", VallaraApplicationData.ParentInstallationFolder);
        }

        /// <summary>
        /// A non-empty serverName is used as the directory itself. Otherwise the configured
        /// SqlCompactDatabaseDir is used, with its home token expanded.
        /// </summary>
        public static string GetDataBaseDir(string serverName)
        {
            string result;

            if (!string.IsNullOrEmpty(serverName))
                result = serverName;
            else
            {
                var dbDir = PrinoraSqlConfigContainer.SqlCompactDatabaseDir;
                result = PatchHomeDir(dbDir);
            }
            return result;
        }
        internal override string GetPrefixForUrl()
        {
            return "SqlCompact";
        }
        /// <summary>
        /// Adds the .sdf extension; for example, "Sales" becomes "Sales.sdf".
        /// </summary>
        public static string GetDataBaseFile(string dataBaseName)
        {
            return string.Format("{0}.sdf", dataBaseName);
        }

        /// <summary>
        /// Joins the directory and the file name with a backslash. When the result goes inside a
        /// quoted connection-string value, each single quote is doubled. Example: directory
        /// C:\O'Data with database Sales gives C:\O''Data\Sales.sdf.
        /// </summary>
        public static string GetDatasource(string serverName, string databaseName, bool forConnectionString)
        {
            var fileName = string.Format("{0}\\{1}", GetDataBaseDir(serverName), GetDataBaseFile(databaseName));

            if (forConnectionString)
                return fileName.Replace("'", "''");
            else
                return fileName;
        }

        /// <summary>
        /// Example: server C:\Data with database Sales gives
        /// SqlCompact:DataSource='C:\Data\Sales.sdf', with the path already quote-escaped.
        /// </summary>
        public override string GetUrl(string serverName, string databaseName)
        {
            return string.Format("{0}:DataSource='{1}'", GetPrefixForUrl(), GetDatasource(serverName, databaseName, true));
        }
        /// <summary>
        /// Scans the ';'-separated entries for a Data Source or DataSource key, compared without
        /// regard to case. Anything up to a ':' in the key is dropped, so "SqlCompact:Data Source"
        /// matches. Only the first match is written to DbName, trimmed of spaces. Entries that do
        /// not split into exactly two parts are skipped. If no entry matches, connectionInfo is
        /// left unchanged.
        /// </summary>
        public override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
        {
            var url = databaseUrl;
            string[] prms = url.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string param in prms)
            {
                var p = param.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (p.Length != 2)
                    continue;
                int idx = p[0].IndexOf(":");
                if (idx >= 0)
                {
                    p[0] = p[0].Substring(idx + 1);
                }
                // Both spellings are accepted because GetUrl writes "DataSource" while
                // CreateDataBase returns "Data Source".
                if (p[0].Trim().Equals("Data Source", System.StringComparison.InvariantCultureIgnoreCase)
                 || p[0].Trim().Equals("DataSource", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    connectionInfo.DbName = p[1].Trim();
                    return;
                }
            }
        }

        /// <summary>
        /// Fills DbName from the URL only when the server or the name is missing. It then builds a
        /// connection string holding only the data source and a quoted password, with the SQL
        /// Server Compact connection type as the provider name.
        /// </summary>
        public override System.Configuration.ConnectionStringSettings BuildConnectionStringSettings(string name, PrinoraSqlConnectionInfo connectionInfo)
        {
            if (string.IsNullOrEmpty(connectionInfo.DbServer) || string.IsNullOrEmpty(connectionInfo.DbName))
            {
                ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
            }
            var connectionStringSettings = new System.Configuration.ConnectionStringSettings(name, "Data Source=" + connectionInfo.DbName + ";Password='" + connectionInfo.Password + "'");
            connectionStringSettings.ProviderName =
                "System.Data.SqlServerCe.SqlCeConnection, System.Data.SqlServerCe, Version=3.5.1.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
            return connectionStringSettings;
        }
        /// <summary>
        /// Precedence: an empty base URL gives the constructor default; a URL that contains
        /// DATASOURCE or DATA SOURCE is kept as it is; otherwise a Database=&lt;name&gt; entry is
        /// turned into a file URL in the default directory. When none of these apply, the default
        /// is used.
        /// </summary>
        public override string Url
        {
            get
            {
                string url = base.Url;
                if (string.IsNullOrEmpty(url))
                    return _databaseURL;
                else if (url.ToUpper().Contains("DATASOURCE") || url.ToUpper().Contains("DATA SOURCE"))
                    return url;
                else
                {
                    // Example: SqlCompact:Database=Sales loses its prefix, becomes the entry
                    // Database=Sales, and resolves through GetUrl(null, "Sales") to a file in the
                    // configured database directory.
                    url = url.Replace("SqlCompact:", "");
                    string[] parameters = url.Split(';');
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        string param = parameters[i];
                        string[] p = param.Split('=');
                        if (p.Length == 2)
                        {
                            //case insensitive operation
                            if (p[0].ToUpper() == "DATABASE")
                                return GetUrl(null, p[1]);
                        }
                    }
                }
                return _databaseURL;
            }
        }

        /// <summary>
        /// Read from configuration each time rather than stored in the dialect.
        /// </summary>
        public override string Password
        {
            get { return PrinoraSqlConfigContainer.SqlCompactPassword; }
        }


        protected internal override DbSchema CreateEmptyDatabaseSchema()
        {
            return new SqlServerCompactSchema();
        }

        /// <summary>
        /// Tests the connection by querying the __sysobjects system table.
        /// </summary>
        protected internal override System.Exception TestConnection(VallaraSqlConnection connection)
        {
            return TestConnection(connection, "SELECT * FROM __sysobjects");
        }

        /// <summary>
        /// Example: a limit of 10 gives "TOP (10) ". The trailing space separates the clause from
        /// the select list that follows.
        /// </summary>
        protected internal override string GetSelectLimitClause(long limit)
        {
            return "TOP (" + limit + ") ";
        }

        /// <summary>
        /// Returns only the table name; the distributed-cache and lock flags add nothing for this
        /// dialect.
        /// </summary>
        internal override string GetSqlFromClause(bool useDistributedCache, string tableName, bool withlock)
        {
            return tableName;
        }

        #region DataBase Management

        public override void InitConnection(VallaraSqlConnection cnx)
        {
            base.InitConnection(cnx);
        }

        /// <summary>
        /// Returns false, so callers know this dialect does not apply timeout settings.
        /// </summary>
        public override bool SupportsTimeoutSettings
        {
            get { return false; }
        }
        /// <summary>
        /// Creates a new .sdf file and returns its URL. The unescaped path is used for the
        /// file-system checks, and the quote-escaped path is used in the connection string. An
        /// existing file either raises an error or is deleted first, depending on errorIfExists.
        /// </summary>
        public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            string datasource = GetDatasource(serverName, dbName, false);

            if (System.IO.File.Exists(datasource))
            {
                if (errorIfExists)
                    throw new VallaraException("Can't create db '" + datasource + "', the file already exists");
                else
                {
                    try
                    {
                        System.IO.File.Delete(datasource);
                    }
                    catch
                    {
                        throw new VallaraException("Can't create db '" + datasource + "', the file already exists and can't be deleted");
                    }
                }
            }

            string dbSource = GetDatasource(serverName, dbName, true);
            string connectionString = "Data Source='" + dbSource + "'; LCID=4105; Password=\"" + adminPwd + "\"";

            // The actual file creation is delegated to the driver plug-in that the constructor
            // required.
            Drivers.PrinoraSqlDriversManager.Instance.SqlServerCE.CreateDataBase(connectionString);

            // The returned URL uses the "Data Source" key after the prefix, which ParseDatabaseUrl
            // can read back into DbName.
            return "SqlCompact:Data Source=" + dbSource;
        }


        #endregion


        #region Sub classes

        /// <summary>
        /// Builds the in-memory schema of a SQL Server Compact database in two passes. The first
        /// pass reads columns, grouped by table. The second reads index columns and attaches them
        /// to the tables and columns found in the first pass.
        /// </summary>
        private sealed class SqlServerCompactSchema : DbSchema
        {
            /// <summary>
            /// Key used to find a column again while reading indexes; for example, table Orders
            /// with column Id gives "Orders/Id".
            /// </summary>
            private static string _getColumnKey(string tableName, string columnName)
            {
                return tableName + "/" + columnName;
            }

            internal override void InitFromDb(VallaraSqlConnection cnx, string schemaName, string filter)
            {
                string sqlRequest = "SELECT Table_Name, Column_Name, Is_Nullable, Data_Type, Character_Maximum_Length, Numeric_Precision, Numeric_Scale " +
                        "FROM information_schema.Columns ORDER BY Table_Name, Ordinal_Position";

                // The tables and columns dictionaries outlive the first query, so the index pass
                // can resolve names without reading again.
                TableSchema curTab = null;
                System.Collections.Generic.List<ColumnSchema> colsNeedChecking = new System.Collections.Generic.List<ColumnSchema>();
                System.Collections.Generic.Dictionary<string, TableSchema> tables = new System.Collections.Generic.Dictionary<string, TableSchema>();
                System.Collections.Generic.Dictionary<string, ColumnSchema> columns = new System.Collections.Generic.Dictionary<string, ColumnSchema>();
                using (VallaraSqlResultSet srs = cnx.ExecuteQuery(sqlRequest))
                {

                    while (srs.MoveNext())
                    {
                        string tableName = srs.GetString(0);
                        // Because the query is ordered by Table_Name, each table's rows are
                        // contiguous, so comparing with the previous table name is enough to
                        // detect a new table.
                        if (curTab == null || tableName != curTab.Name)
                        {
                            curTab = new TableSchema(tableName);
                            AddTable(curTab);
                            tables[tableName] = curTab;
                        }


                        string columnName = srs.GetString(1);
                        ColumnSchema col = new ColumnSchema(columnName);
                        columns[_getColumnKey(tableName, columnName)] = col;
                        curTab.AddColumn(col);

                        //IS_NULLABLE
                        col.IsNullable = string.Equals(srs.GetString(2), "YES", System.StringComparison.InvariantCultureIgnoreCase);

                        //DATA_TYPE  
                        string dataType = srs.GetString(3);
                        // Known SQL Server Compact type names are mapped to a .NET type and a
                        // domain kind. Length is read only for nvarchar, and precision and scale
                        // only for numeric and float.
                        if (dataType == "nvarchar")
                        {
                            col.DataType = typeof(string);
                            col.MaxLength = srs.GetInt(4);
                            col.SetDomain(DomainKind.Name);
                        }
                        else if (dataType == "tinyint")
                        {
                            col.DataType = typeof(byte);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if (dataType == "smallint")
                        {
                            col.DataType = typeof(short);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if (dataType == "int")
                        {
                            col.DataType = typeof(int);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if (dataType == "bigint")
                        {
                            col.DataType = typeof(long);
                            col.SetDomain(DomainKind.Integer);
                        }
                        else if (dataType == "ntext")
                        {
                            col.DataType = typeof(string);
                            col.SetDomain(DomainKind.Memo);
                        }
                        else if (dataType == "numeric")
                        {
                            col.DataType = typeof(decimal);
                            col.DecimalPrecision = srs.GetInt(5);
                            col.DecimalScale = srs.GetInt(6);
                            col.SetDomain(DomainKind.Decimal);
                        }
                        else if (dataType == "float")
                        {
                            col.DataType = typeof(double);
                            col.DecimalPrecision = srs.GetInt(5);
                            col.DecimalScale = srs.GetInt(6);
                            col.SetDomain(DomainKind.Decimal);
                        }
                        else if (dataType == "uniqueidentifier")
                        {
                            col.DataType = typeof(System.Guid);
                            col.SetDomain(DomainKind.Identifier);
                        }
                        else if (dataType == "datetime")
                        {
                            col.DataType = typeof(System.DateTime);
                            col.SetDomain(DomainKind.Timestamp);
                        }
                        else if (dataType == "image")
                        {
                            col.DataType = typeof(byte[]);
                            col.SetDomain(DomainKind.Bytes);
                        }
                        else
                        {
                            #region Il faut trouver le type par une requete

                            // Unknown types are logged and the column is queued; its type is
                            // resolved after the column reader has been disposed.
                            Core.VallaraLog.Error("READ_DB_SCHEMA", "Type of column '" + col.Table.Name + "'.'" + col.Name + "' could not be resolved, will try long method");

                            colsNeedChecking.Add(col);
                            #endregion
                        }
                    }
                }

                #region Verification that some column types were not identified

                foreach (var dataColumn in colsNeedChecking)
                {
                    OldColumnDataTypeRetrieval(cnx, dataColumn);
                }
                #endregion

                // This query returns one row per index column, ordered so that all columns of an
                // index arrive together and in their declared order.
                sqlRequest = "SELECT table_name, index_name, primary_key, [unique], column_name " +
                        "FROM information_schema.indexes " +
                        "ORDER BY table_name, index_name, ordinal_position";

                string curIndex = null;
                TableSchema tab = null;
                IndexSchema index = null;

                using (VallaraSqlResultSet srs = cnx.ExecuteQuery(sqlRequest))
                {

                    while (srs.MoveNext())
                    {
                        string tableName = srs.GetString(0);
                        string indexName = srs.GetString(1);
                        bool primKey = srs.GetInt(2) == 1;
                        bool unique = srs.GetInt(3) == 1;
                        string columnName = srs.GetString(4);

                        // Example: table Orders with index PK_Orders gives the key
                        // "Orders@PK_Orders". A new IndexSchema is created whenever this key
                        // changes.
                        string newIndex = tableName + "@" + indexName;
                        if (newIndex != curIndex)
                        {
                            if (tab == null || tab.Name != tableName)
                            {
                                // On an unknown table the row is skipped without updating
                                // curIndex. Each later row of the same index therefore repeats the
                                // lookup and logs again.
                                if (!tables.TryGetValue(tableName, out tab))
                                {
                                    Core.VallaraLog.Error("READ_DB_SCHEMA", "Table '" + tableName + "' is not defined, while reading index '" + indexName + "'");
                                    continue;
                                }
                            }
                            index = new IndexSchema(indexName, unique);
                            // A row flagged primary_key = 1 makes the index the table's primary
                            // key instead of adding it to the index list.
                            if (primKey)
                                tab.PrimaryKey = index;
                            else
                                tab.AddIndex(index);
                            curIndex = newIndex;
                        }

                        ColumnSchema column;
                        // A column missing from the first pass is logged and left out, so the
                        // index is kept with its remaining columns.
                        if (!columns.TryGetValue(_getColumnKey(tableName, columnName), out column))
                        {
                            Core.VallaraLog.Error("READ_DB_SCHEMA", "Column '" + tableName + "." + columnName + "' is not defined, while reading index '" + indexName + "'");
                            continue;
                        }
                        index.AddColumn(column);
                    }
                }

            }
        }
        #endregion
    }
}
