/*
 * Supplies the SQL Server dialect behind a shared instance. It provides column type names,
 * parameter sizing, TOP and ROW_NUMBER paging SQL, and FROM clauses with or without a nolock hint.
 * It also parses connection URLs and builds connection strings. It reads the live schema of
 * tables, columns, indexes and index columns from the system catalogs into nested schema classes,
 * so upgrade code can compare it against property domains through VerifyColumnType. CreateDataBase
 * wraps _createDataBase, which works on a master connection in this order: create the database,
 * poll CheckIsOnline, add the login, grant access, add the role, then retry a connection to the
 * new database. Snapshot, used-space and database-listing helpers each build plain SQL and run it
 * on the connection they are given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Xml;
using log4net;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Overrides the Microsoft SQL base dialect with SQL Server specifics. Callers normally reach
    /// it through Instance, while subclasses can supply their own name and creation options through
    /// DbOptions and DialectSupportCreateDbConnection.
    /// </summary>
    public class PrinoraSqlServerDialect : PrinoraMicrosoftSqlDialect
    {
        #region Fields

        /// <summary>
        /// Created on the first read of Instance and returned unchanged after that, so every caller
        /// of Instance shares the same dialect object.
        /// </summary>
        private static PrinoraSqlServerDialect _instance;
        #endregion

        /// <summary>
        /// Instance calls this with the name "SqlServer" and isSource false. Subclasses pass their
        /// own values straight through to the base dialect.
        /// </summary>
        protected internal PrinoraSqlServerDialect(string name, bool isSource) : base(name, isSource)
        {
        }

        public override bool BatchSupport
        {
            get { return true; }
        }

        /// <summary>
        /// Lazily builds the shared dialect the first time it is read. Later reads return the
        /// cached object from _instance.
        /// </summary>
        public static PrinoraSqlServerDialect Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PrinoraSqlServerDialect("SqlServer", false);
                return _instance;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can be placed between quotes in a SQL literal;
        /// for example a'b becomes a''b. A null value comes back as null, and other characters are
        /// left untouched.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the names of user tables and views, which are the sysobjects rows with xtype U
        /// or V. Without a schema name the query filters on the connection's default SCHEMA_NAME()
        /// and the names come back bare. With a schema name each name is prefixed, so schema dbo
        /// and table Orders give dbo.Orders.
        /// </summary>
        public override string[] GetTableNames(VallaraSqlConnection cnx, string schemaName)
        {
            VallaraArrayList aL = new VallaraArrayList();

            using (IDbCommand dbComm = cnx.Connection.CreateCommand())
            {
                string sql = null;

                if (string.IsNullOrEmpty(schemaName))
                {
                    sql = @"
SELECT sysobjects.name
	FROM 
		sysobjects with(nolock) inner join [sys].[schemas] 
		on sysobjects.uid = [sys].[schemas].schema_id 
	WHERE [sys].[schemas].name = SCHEMA_NAME() and (xtype='U' or xtype='V')";
                }
                else
                {
                    sql = @"
SELECT sysobjects.name
	FROM 
		sysobjects with(nolock) inner join [sys].[schemas] 
		on sysobjects.uid = [sys].[schemas].schema_id 
	WHERE [sys].[schemas].name = @schemaName and (xtype='U' or xtype='V')";
                    // The parameter is only created in this branch because only this query text
                    // contains the @schemaName placeholder.
                    IDbDataParameter schemaParameter = dbComm.CreateParameter();
                    schemaParameter.ParameterName = "@schemaName";
                    schemaParameter.Value = schemaName;
                    dbComm.Parameters.Add(schemaParameter);
                }

                dbComm.CommandText = sql;
                using (IDataReader dbReader = dbComm.ExecuteReader())
                {
                    // The prefix is computed once outside the loop and is empty when no schema was
                    // given, so the returned names match the schema-qualified form that InitFromDb
                    // uses for table names.
                    string prefix = string.IsNullOrEmpty(schemaName) ? string.Empty : schemaName + ".";
                    while (dbReader.Read())
                    {
                        string name = prefix + dbReader.GetString(0);
                        aL.Add(name);
                    }
                }
            }
            return VallaraString.Array(aL);
        }

        /// <summary>
        /// Starts from the index's own CREATE statement. When the live schema already has this
        /// index and it was not dropped as part of a table update, WITH DROP_EXISTING is appended
        /// so the statement replaces the existing index in a single step. When sqlIndex is null or
        /// was already dropped, the plain CREATE is queued.
        /// </summary>
        internal override void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, VallaraIndex index, VallaraCache cache, IList<string> sqlCommands)
        {
            string updString = index.GetSqlCreateString(this, cache);
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
                updString += " WITH DROP_EXISTING";
            sqlCommands.Add(updString);
        }

        #region Datatype section
        /// <summary>
        /// The CLR type argument is ignored; every real value maps to FLOAT(53).
        /// </summary>
        public override string GetRealTypeString(Type javaType)
        {
            return "FLOAT(53)";
        }

        /// <summary>
        /// A Size of -1 is the ADO.NET way of saying max length, which matches the VARBINARY(max)
        /// returned by ByteArrayTypeString.
        /// </summary>
        public override void FillBytesParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Binary;
            parameter.Size = -1;
        }

        public override string ByteArrayTypeString
        {
            get { return "VARBINARY(max)"; }
        }

        public override string XmlTypeString
        {
            get { return "XML"; }
        }

        /// <summary>
        /// The domain is ignored, so every string parameter is sent as an unbounded Unicode string,
        /// matching the NVARCHAR(max) text and memo types below.
        /// </summary>
        protected internal override void FillStringParameter(IDbDataParameter parameter, VallaraString.Domain domain)
        {
            parameter.DbType = DbType.String;
            parameter.Size = -1;
        }

        public override string TextTypeString
        {
            get { return "NVARCHAR(max)"; }
        }

        public override string MemoTypeString
        {
            get { return "NVARCHAR(max)"; }
        }

        /// <summary>
        /// Decides whether an existing column can keep holding the property; false means the caller
        /// should treat the column as needing a change. When the CLR types are equal, the column
        /// passes unless ExtFixColumns is on and a string length or a decimal precision or scale
        /// differs. When the types differ, only the listed pairs pass, such as a datetime column
        /// for date and timestamp properties or an int column for time and duration properties.
        /// </summary>
        protected internal override bool VerifyColumnType(ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
        {
            SqlServerColumnSchema sqlColumn = (SqlServerColumnSchema)dataColumn;
            Type dataType = dataColumn.DataType;
            Type propType = propDomain.Type;

            // Nullable properties are compared by their underlying type, so an int? domain is
            // checked against an int column.
            if (propDomain.IsNullable)
            {
                if (propType.IsGenericType)
                {
                    propType = propType.GetGenericArguments()[0];
                }
            }

            if (dataType == propType)
            {
                if (PrinoraCacheConfigContainer.ExtFixColumns)
                {
                    if (dataType == typeof(string) && propType == typeof(string))
                    {
                        // InitFromDb stores -1 for nvarchar(max) and xml columns and already
                        // halves nvarchar byte lengths into characters. An nvarchar(50) column
                        // therefore arrives as 50 and is compared directly with StorageSize, and
                        // any difference returns false.
                        if (dataColumn.MaxLength.HasValue && dataColumn.MaxLength.Value != -1)
                        {
                            if (dataColumn.MaxLength.Value != propDomain.StorageSize)
                                return false;
                        }
                        else
                        {
                            // A type id of 35 only produces a warning here, and the method still
                            // returns true, so such a column is not reported as needing a change
                            // by this branch.
                            if (sqlColumn.TypeId == 35)
                                // ntext type data can't be converted to nvarchar (max) :(
                            {
                                VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                                                "The column '" +
                                                dataColumn.Table.Name + "." + dataColumn.Name + " is declared as ntext but should be changed to nvarchar(max)");
                            }
                        }
                    }

                    // dans certains cas le changement de type provoque une exception lancer par l'instruction SQL "SET IDENTITY_INSERT [Table] OFF",
                    // par exemple si la table contient la liste des FK (NativeObject) ou que la taille de la colonne passe
                    // de 4000 a 8000.
                    // c'est pour cela que l'on test que le type ne change pas avant d'ajouter l'instruction

                    if (dataType == typeof(decimal) && propType == typeof(decimal))
                    {
                        // A precision or scale that the column does not report never causes a
                        // mismatch. For example, a decimal(18,2) column checked against a domain
                        // with scale 4 returns false, while one with no scale value only has its
                        // precision compared.
                        int? precision = dataColumn.DecimalPrecision;
                        int? scale = dataColumn.DecimalScale;
                        VallaraDecimal.Domain decimalDom = (VallaraDecimal.Domain)propDomain;

                        if ((scale.HasValue && scale.Value != decimalDom.Scale)
                            || (precision.HasValue && precision.Value != decimalDom.Precision))
                            return false;
                    }
                }

                // Reached when the types match and none of the ExtFixColumns checks failed, which
                // includes every equal-type case while ExtFixColumns is off.
                return true;
            }
            else if ((propType == typeof(VallaraDate) || propType == typeof(VallaraTimestamp))
                && dataType == typeof(System.DateTime))
                return true;
            else if (propType == typeof(VallaraTime) && dataType == typeof(int))
                return true;
            else if (propType == typeof(VallaraDuration) && dataType == typeof(int))
                return true;
            else if ((propType == typeof(short) || propType == typeof(sbyte)) && dataType == typeof(int))
                return true;
            else if (!SupportNewIntMapping && (propType == typeof(short) || propType == typeof(byte) || propType == typeof(sbyte))
                && dataType == typeof(int))
                return true;
            else if (propType == typeof(bool) && dataType == typeof(short))
                //!!! Attention on accepte une colonne number(1,0) comme boolean  ( ODBC )
                return true;
            else if (propType == typeof(float) && dataType == typeof(double))
                //!!! Attention on accepte un float(126) dans un float(64)  ( ODBC )
                return true;
            else if (propType == typeof(sbyte) && dataType == typeof(byte))
                return true;
            else if (propType == typeof(Guid) && dataType == typeof(string))
                //!!! on accepte une chaîne pour les guid ( Obsolete )
                return true;
            else if (propType == typeof(XmlDocument) && dataType == typeof(string))
                return true;
            else
                return false;
        }
        #endregion

        /// <summary>
        /// Gives the same prefix that _createDataBase and GetAllDbNames put in front of their URLs.
        /// ParseDatabaseUrl strips it off again before it reads the keys.
        /// </summary>
        internal override string GetPrefixForUrl()
        {
            return "SqlClient";
        }

        /// <summary>
        /// Fills DbServer and DbName from a semicolon-separated list of key=value pairs. Only the
        /// server and database keys are read, matched without regard to case, and other keys are
        /// ignored. Fields whose key is absent keep their earlier values.
        /// </summary>
        public override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
        {
            string url = databaseUrl;
            string[] cInfo = url.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string str in cInfo)
            {
                // Pieces that do not split into exactly two non-empty parts, such as a bare flag
                // or a key with an empty value, are skipped rather than rejected.
                string[] info = str.Split(new char[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                if (info.Length != 2)
                    continue;
                // Everything up to the first colon in the key is dropped, so SqlClient:server=host
                // yields the key server and the value host.
                int j = info[0].IndexOf(":");
                if (j >= 0)
                {
                    info[0] = info[0].Substring(j + 1);
                }
                if (info[0].Trim().Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    connectionInfo.DbName = info[1].Trim();
                else
                    if (info[0].Trim().Equals("server", StringComparison.InvariantCultureIgnoreCase))
                        connectionInfo.DbServer = info[1].Trim();
            }

            // A missing server or database only logs a warning. The caller still gets a
            // connectionInfo in which those fields may be empty.
            if (String.IsNullOrEmpty(connectionInfo.DbServer))
                VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the server name from dbUrl '" + databaseUrl + "' (SqlServer)");
            if (String.IsNullOrEmpty(connectionInfo.DbName))
                VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the database name from dbUrl '" + databaseUrl + "' (SqlServer)");
        }

        /// <summary>
        /// Parses the URL only when the server or the database name is still missing, then
        /// concatenates the server, password, login and database straight into the connection
        /// string without quoting. A value that contains a semicolon would therefore split the
        /// string.
        /// </summary>
        public override System.Configuration.ConnectionStringSettings BuildConnectionStringSettings(string name,
                                                                                                    PrinoraSqlConnectionInfo
                                                                                                        connectionInfo)
        {
            if (String.IsNullOrEmpty(connectionInfo.DbServer) || String.IsNullOrEmpty(connectionInfo.DbName))
            {
                ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
            }

            System.Configuration.ConnectionStringSettings connectionStringSettings =
                new System.Configuration.ConnectionStringSettings(name,
                                                                   "Data Source=" + connectionInfo.DbServer +
                                                                   ";Persist Security Info=True;Password=" +
                                                                   connectionInfo.Password +
                                                                   ";User ID=" + connectionInfo.Login +
                                                                   ";Initial Catalog=" + connectionInfo.DbName);

            // The provider is given as an assembly-qualified type name rather than an invariant
            // provider name. Any code that reads ProviderName has to resolve it as a type.
            connectionStringSettings.ProviderName =
                "System.Data.SqlClient.SqlConnection, System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            return connectionStringSettings;
        }

        /// <summary>
        /// Passes the cache configuration flag through to callers. A caller that hands this value
        /// to GetSqlFromClause suppresses the nolock hint whenever the flag is true.
        /// </summary>
        protected internal override bool UseDistributedCache
        {
            get { return PrinoraCacheConfigContainer.UseDistributedCache; }
        }

        protected internal override DbSchema CreateEmptyDatabaseSchema()
        {
            return new SqlServerDbSchema();
        }

        /// <summary>
        /// The trailing space lets the clause be placed directly before the select list; a limit of
        /// 10 gives "TOP 10 ".
        /// </summary>
        protected internal override string GetSelectLimitClause(long limit)
        {
            return "TOP " + limit + " ";
        }

        /// <summary>
        /// Uses a cheap query against sysobjects, which exists in every database, and leaves
        /// running it and turning any failure into the returned exception to the base overload.
        /// </summary>
        protected internal override Exception TestConnection(VallaraSqlConnection connection)
        {
            return TestConnection(connection, "SELECT TOP 10 * FROM sysobjects");
        }

        protected internal override bool AllowPaging
        {
            get { return true; }
        }

        #region GetSqlQueryString

        /// <summary>
        /// Usine à requête.
        /// 
        /// Ceci est une règle métier, on demande pas de supporter les nullités de début de query, de queryName, 
        /// de topologie de requête invraissemblable q.name left join q.children
        /// </summary>
        /// <param name="selectClause">Champs dans le select</param>
        /// <param name="fromClause">Clause from.</param>
        /// <param name="whereClause">Clause where ou OrderBy for all dialect but Mssql. peux être empties</param>
        /// <param name="orderByClause">Clause OrderBy requise en mssql</param>
        /// <param name="firstRow">Position de départ dans le curseur</param>
        /// <param name="maxRows">Nombre max de lignes</param>
        internal override string GetSqlQueryString(string selectClause, string fromClause, string whereClause,
                                                 string orderByClause, long firstRow, long maxRows)
        {
            // With no rows to skip there is nothing to page past, so the base dialect builds the
            // query.
            if (firstRow <= 0)
                return base.GetSqlQueryString(selectClause, fromClause, whereClause,orderByClause, firstRow, maxRows);
            // ROW_NUMBER() needs an OVER (ORDER BY ...) clause, so paging without an order cannot
            // be expressed and fails early.
            if (string.IsNullOrEmpty(orderByClause))
                throw new VallaraException("Clause OrderBy is mandatory to request sql with paging");

            StringBuilder buffer = new StringBuilder();
            // create an SQL statement like this...
            // SELECT Field1, Field2,... FieldN
            // FROM (    SELECT FieldList,
            //                  ROW_NUMBER() OVER (ORDER BY SortField ASC) as sortRow
            //           FROM TableName
            // WHERE sortRow 
            // BETWEEN 100 AND 150

            buffer.Append("SELECT ");
            // The outer select repeats the same select list and reads it from the derived table
            // aliased query. Traced example: select a, from T, where x=1, order a, firstRow 100,
            // maxRows 50 gives SELECT a FROM (SELECT a, ROW_NUMBER() OVER (ORDER BY a) as sortRow
            // FROM T WHERE x=1) as query WHERE (query.sortRow >= 101 and query.sortRow < 151)
            // ORDER BY a.
            buffer.Append(selectClause);
            buffer.Append(" FROM ");

            buffer.Append("(SELECT ");
            buffer.Append(selectClause);

            buffer.Append(", ROW_NUMBER() OVER (");
            buffer.Append("ORDER BY ");
            buffer.Append(orderByClause);
            buffer.Append(") as sortRow");

            buffer.Append(" FROM ");
            buffer.Append(fromClause);

            // The inner WHERE is added only when a condition is present, so an empty whereClause
            // simply numbers every row of the FROM clause.
            if (!String.IsNullOrEmpty(whereClause))
            {
                buffer.Append(" WHERE ");
                buffer.Append(whereClause);
            }

            buffer.Append(") as query");

            buffer.Append(" WHERE ");

            // Thanks to the subquery, this refers to the alias 'sortRow'
            // of the outer query
            buffer.Append("(query.sortRow >= " + (firstRow + 1));
            // ROW_NUMBER starts at 1, so skipping firstRow rows means starting at firstRow + 1. A
            // negative maxRows leaves out the upper bound and returns every row after the offset.
            if (maxRows >= 0)
                buffer.Append(" and query.sortRow < " + (firstRow + 1 + maxRows));
            buffer.Append(") ");

            // Order the outer query back into the correct order
            buffer.Append("ORDER BY ");
            // The outer query needs its own ORDER BY because the order produced inside the derived
            // table does not carry over to the outer result.
            buffer.Append(orderByClause);

            return buffer.ToString();
        }

        #endregion

        /// <summary>
        /// Chaine pour le 'FROM' de l'ojbect
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="withlock"></param>
        /// <returns></returns>
        internal override string GetSqlFromClause(bool useDistributedCache, string tableName, bool withlock)
        {
            // With the distributed cache on, the lock flag is forced true whatever the caller
            // passed, so those reads never carry the nolock hint.
            if (useDistributedCache)
            {
                withlock = true;
            }

            // The flag works in reverse of its name: true gives the bare table name, and false
            // adds the hint. For example, Orders with withlock false becomes "Orders
            // with(nolock)".
            return tableName + (withlock ? "" : " with(nolock)");
        }

        /// <summary>
        /// Looks the name up among server-level principals rather than database users. Any matching
        /// row counts as existing, and _createDbConnectionIfNeeded uses the result to skip
        /// sp_addlogin.
        /// </summary>
        protected override bool DoesDbUserExist(VallaraSqlConnection adminCnx, string userName)
        {
            using (VallaraSqlResultSet r = adminCnx.ExecuteQuery(
                "SELECT name FROM sys.server_principals where name = '" + EscapeLiteral(userName) + "'"))
            {
                if (r.MoveNext())
                    return true;
            }
            return false;
        }

        public override void InitConnection(VallaraSqlConnection cnx)
        {
            base.InitConnection(cnx);
            // SET TEXTSIZE caps how many bytes of large text values a SELECT returns on this
            // session. Raising it to Int32.MaxValue after the base setup keeps long text and ntext
            // values from being cut off at the server default.
            cnx.ExecuteSpecial("SET TEXTSIZE " + Int32.MaxValue);
        }

        //
        // Méthodes spécifiques à l'automatisation de changement de structure de base de données
        //

        #region Sql Upgrade

        internal override void AddSqlCommandDeleteDefaultValue(string tableName, VallaraProperty property,
                                                 ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // Drops the default by its constraint name, which InitFromDb captured from the
            // sysobjects rows of xtype D. The cast requires existingColumn to come from
            // SqlServerDbSchema, and a column read any other way throws InvalidCastException.
            SqlServerColumnSchema schemaColumn = (SqlServerColumnSchema)existingColumn;
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " DROP CONSTRAINT " +
                     BracketName(schemaColumn.NameOfDefaultConstraint));
        }

        /// <summary>
        /// Returns null for every factory and table name.
        /// </summary>
        internal override string GetOptimizedCount(VallaraBaseObject.Factory factory, string tableName)
        {
            return null;
        }
        #endregion

        #region schema
        /// <summary>
        /// Builds the live schema with four queries: objects, then columns, then indexes, then
        /// index columns. Each query reuses the same WHERE fragment and joins back to sysobjects as
        /// so, and each later pass depends on the tables registered in tableByTableId during the
        /// first pass.
        /// </summary>
        private sealed class SqlServerDbSchema : DbSchema
        {
            internal override void InitFromDb(VallaraSqlConnection cnx, string schemaName, string filter)
            {
                // Maps sysobjects ids to the table schemas kept in the first pass. Later passes
                // use it both to find a row's table and to drop rows belonging to tables that were
                // filtered out.
                Dictionary<int, SqlServerTableSchema> tableByTableId = new Dictionary<int, SqlServerTableSchema>();
                // Maps the object id of a default constraint to its name. Columns carry only that
                // id in syscolumns.cdefault, and this map is how the name needed by
                // AddSqlCommandDeleteDefaultValue is found.
                Dictionary<int, string> defaultValueByConstraintId = new Dictionary<int, string>();

                // la requête nous remonte les tables user, vue user et default constraint

                string sql = "SELECT so.xtype, so.name, so.id FROM sysobjects so";
                // Every later query appends this fragment after its FROM list, so each of them
                // must alias sysobjects as so and must not add its own WHERE before the fragment.
                string qlPart = " WHERE so.xtype IN ('U', 'V', 'D')";

                if (!string.IsNullOrEmpty(schemaName))
                {
                    string query = string.Format("select schema_id from [sys].[schemas] where name='{0}'", EscapeLiteral(schemaName));
                    // If no schema row matches, schemaId stays -1 and goes into the filter as it
                    // is, rather than raising an error.
                    int schemaId = -1;
                    using (VallaraSqlResultSet dbSchemas = cnx.ExecuteQuery(query))
                    {
                        if (dbSchemas.MoveNext())
                            schemaId = dbSchemas.GetInt(0);
                    }
                    qlPart += string.Format(" AND so.uid = {0}", schemaId);
                }
                else
                {
                    // The table prefix is applied only when no schema name is given. A prefix of
                    // APP becomes so.name LIKE ('APP%'), and the value passes through
                    // EscapeLiteral first.
                    if (!string.IsNullOrEmpty(cnx.ConnectionInfo.TablePrefix))
                    {
                        qlPart += " AND so.name LIKE ('" + EscapeLiteral(cnx.ConnectionInfo.TablePrefix) + "%')";
                    }
                }
                sql += qlPart;

                using (VallaraSqlResultSet r = cnx.ExecuteQuery(sql))
                {
                    while (r.MoveNext())
                    {
                        string xtype = r.GetString(0).Trim();
                        // Default constraint rows only fill the id-to-name map. The table and view
                        // rows become table schemas.
                        if (xtype == "D")
                        {
                            defaultValueByConstraintId[r.GetInt(2)] = r.GetString(1);
                        }
                        else
                        {
                            string tableName = r.GetString(1);
                            // The filter is a case-sensitive substring test on the bare name. A
                            // skipped table never enters tableByTableId, so its columns and
                            // indexes are dropped in the later passes.
                            if (filter != null && !tableName.Contains(filter))
                            {
                                continue;
                            }
                            // The schema prefix is added after the filter test, so the filter
                            // always matches against the bare table name. The resulting name has
                            // the same schema.name form that GetTableNames returns.
                            if (!string.IsNullOrEmpty(schemaName))
                                tableName = schemaName + "." + tableName;
                            SqlServerTableSchema t = new SqlServerTableSchema(r.GetInt(2), tableName);
                            AddTable(t);
                            tableByTableId[t.TableId] = t;
                        }
                    }
                }

                // Columns whose type id is not mapped are collected here and resolved one by one
                // after the column reader has been disposed.
                List<SqlServerColumnSchema> badColumns = new List<SqlServerColumnSchema>();

                SqlServerTableSchema tableSchema = null;
                using (VallaraSqlResultSet r = cnx.ExecuteQuery("SELECT sc.id, sc.name, sc.colid, sc.isnullable, sc.xtype, sc.length, sc.xprec, sc.xscale, sc.cdefault " +
                                                            "FROM syscolumns sc, sysobjects so " + qlPart + " AND so.id=sc.id ORDER BY sc.id"))
                {
                    while (r.MoveNext())
                    {
                        // on récupère la table de la colonne
                        int tableId = r.GetInt(0);
                        // The rows are ordered by sc.id, so all columns of one table arrive
                        // together and the last table found is reused until the id changes. A
                        // failed TryGetValue leaves tableSchema null, which forces a fresh lookup
                        // on the next row.
                        if (!((tableSchema != null) && (tableSchema.TableId == tableId)))
                        {
                            if (!(tableByTableId.TryGetValue(tableId, out tableSchema)))
                            {
                                // C'est une colonne sur une table qui n'a pas la bonne caractéristique
                                // - filtrage par le prefix
                                continue;
                            }
                        }

                        SqlServerColumnSchema column = new SqlServerColumnSchema(r.GetString(1), r.GetInt(2));
                        // A cdefault of 0 means the column has no default constraint. A nonzero id
                        // with no entry in the map only logs a warning, and the column then
                        // reports HasDefaultValue false.
                        int defaultConstraintId = r.GetInt(8);
                        if (defaultConstraintId != 0)
                        {
                            string defaultName;
                            if (defaultValueByConstraintId.TryGetValue(defaultConstraintId, out defaultName))
                            {
                                column.NameOfDefaultConstraint = defaultName;
                            }
                            else
                            {
                                VallaraLog.Warning("READ_DB_SCHEMA",
                                                "Could not retrieve default value for column '" + tableSchema.Name + "'.'" + column.Name +
                                                "', constraintId = " + defaultConstraintId);
                            }
                        }
                        column.IsNullable = r.GetInt(3) != 0;
                        // The column is attached to its table before its type is set, so the error
                        // path below can already read column.Table.Name.
                        tableSchema.AddColumn(column);

                        // The raw type id is stored on every column, including unmapped ones, and
                        // VerifyColumnType reads it back to recognise type 35. Note that smallint,
                        // int and bigint columns all get DomainKind.Byte in the branches below.
                        int typeId = r.GetInt(4);
                        column.TypeId = typeId;

                        if (typeId == 34)  //Binary
                        {
                            column.DataType = typeof(byte[]);
                            column.SetDomain(DomainKind.Bytes);
                        }
                        else
                            if (typeId == 35) //Text
                            {
                                column.DataType = typeof(string);
                                column.SetDomain(DomainKind.Memo);
                            }
                            else
                                if (typeId == 36)  //UniqueidentifierN
                                {
                                    column.DataType = typeof(Guid);
                                    column.SetDomain(DomainKind.Identifier);
                                }
                                else
                                    if (typeId == 48)  //Tinyint
                                    {
                                        column.DataType = typeof(byte);
                                        column.SetDomain(DomainKind.Byte);
                                    }
                                    else
                                        if (typeId == 52)  //Smallint
                                        {
                                            column.DataType = typeof(short);
                                            column.SetDomain(DomainKind.Byte);
                                        }
                                        else
                                            if (typeId == 56)  //Int
                                            {
                                                column.DataType = typeof(int);
                                                column.SetDomain(DomainKind.Byte);
                                            }
                                            else
                                                if (typeId == 61)  //Datetime
                                                {
                                                    column.DataType = typeof(System.DateTime);
                                                    column.SetDomain(DomainKind.Timestamp);
                                                }
                                                else
                                                    if (typeId == 62)  //Float
                                                    {
                                                        column.DataType = typeof(double);
                                                        // Float columns keep the xprec and xscale values the
                                                        // same way decimal and numeric columns do, so later
                                                        // comparisons can see them.
                                                        column.DecimalPrecision = r.GetInt(6);
                                                        column.DecimalScale = r.GetInt(7);
                                                        column.SetDomain(DomainKind.Number);
                                                    }
                                                    else
                                                        if (typeId == 104) //Bit
                                                        {
                                                            column.DataType = typeof(bool);
                                                            column.SetDomain(DomainKind.Boolean);
                                                        }
                                                        else
                                                            if ((typeId == 106) ||  //Decimal
                                                                (typeId == 108)) //Numeric
                                                            {
                                                                column.DataType = typeof(decimal);
                                                                column.DecimalPrecision = r.GetInt(6);
                                                                column.DecimalScale = r.GetInt(7);
                                                                column.SetDomain(DomainKind.Number);
                                                            }
                                                            else
                                                                if (typeId == 127) //Bigint
                                                                {
                                                                    column.DataType = typeof(long);
                                                                    column.SetDomain(DomainKind.Byte);
                                                                }
                                                                else
                                                                    if (typeId == 165) //VarBinary
                                                                    {
                                                                        column.DataType = typeof(byte[]);
                                                                        column.SetDomain(DomainKind.Bytes);
                                                                    }
                                                                    else
                                                                        if (typeId == 167) //VarChar
                                                                        {
                                                                            column.DataType = typeof(string);
                                                                            column.MaxLength = r.GetInt(5);
                                                                            column.SetDomain(DomainKind.Name);
                                                                        }
                                                                        else
                                                                            if (typeId == 175) //Char
                                                                            {
                                                                                column.DataType = typeof(string);
                                                                                column.MaxLength = r.GetInt(5);
                                                                                column.SetDomain(DomainKind.Name);
                                                                            }
                                                                            else
                                                                                if (typeId == 231)  //NVarChar
                                                                                {
                                                                                    column.DataType = typeof(string);
                                                                                    column.MaxLength = r.GetInt(5);
                                                                                    // An nvarchar(max) column arrives with length -1 and
                                                                                    // keeps that value. Any other length is a byte count
                                                                                    // that is halved into characters, so a reported 100
                                                                                    // is stored as 50, which is the value
                                                                                    // VerifyColumnType compares against StorageSize.
                                                                                    if ((column.MaxLength == -1))
                                                                                    {
                                                                                        column.SetDomain(DomainKind.Name);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        column.SetDomain(DomainKind.UrlPath);
                                                                                        // - la longueur char est la moitié de la longueur nvarchar
                                                                                        column.MaxLength /= 2;
                                                                                    }
                                                                                }
                                                                                else
                                                                                    if (typeId == 241) //XML
                                                                                    {
                                                                                        column.DataType = typeof(string);
                                                                                        // XML columns are recorded as strings of unbounded
                                                                                        // length using the same -1 marker as nvarchar(max).
                                                                                        column.MaxLength = -1;
                                                                                        column.SetDomain(DomainKind.Xml);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // An unmapped type is logged as an error but does
                                                                                        // not stop the scan. The column is kept in its table
                                                                                        // and queued for the slower lookup.
                                                                                        VallaraLog.Error("READ_DB_SCHEMA", "Type of column '" + column.Table.Name + "'.'" + column.Name +
                                                                                                         "' could not be resolved, will try long method");
                                                                                        badColumns.Add(column);
                                                                                    }
                    }
                }

                foreach (SqlServerColumnSchema column in badColumns)
                {
                    // Each deferred column is resolved on the same connection by
                    // OldColumnDataTypeRetrieval, which runs only after the column reader above
                    // has been closed.
                    OldColumnDataTypeRetrieval(cnx, column);
                }

                tableSchema = null;
                // Index ids repeat across tables, so indexes are keyed by object id and index id
                // together, for example "1234/2". The index-column pass rebuilds exactly this key
                // to find its index.
                Dictionary<string, SqlServerIndexSchema> indexById = new Dictionary<string, SqlServerIndexSchema>();

                using (VallaraSqlResultSet r = cnx.ExecuteQuery("SELECT si.object_id, si.index_id, si.name, si.is_unique, si.is_primary_key " +
                                                            "FROM sys.indexes si, sysobjects so " + qlPart + " AND so.id=si.object_id ORDER BY si.object_id"))
                {
                    while (r.MoveNext())
                    {
                        // on récupère l'index de la colonne
                        int tableId = r.GetInt(0);
                        if (!((tableSchema != null) && (tableSchema.TableId == tableId)))
                        {
                            if (!(tableByTableId.TryGetValue(tableId, out tableSchema)))
                            {
                                // C'est une colonne sur une table qui n'a pas la bonne caractéristique
                                // - filtrage par le prefix
                                continue;
                            }
                        }

                        string name = r.GetString(2);
                        short indexId = r.GetShort(1);
                        bool isUnique = r.GetBoolean(3);
                        bool isPrimaryKey = r.GetBoolean(4);

                        // Besides the nameless heap entries, the pass skips an index whose name
                        // equals the table name, names starting with _WA_, and index id 255, each
                        // as marked below. Skipped indexes never reach indexById, so their column
                        // rows are ignored later.
                        if (name == null) continue;

                        if (string.IsNullOrEmpty(name))  // heap
                        {
                            continue;
                        }
                        if (name.Equals(tableSchema.Name)) // clustered
                        {
                            continue;
                        }
                        if (name.StartsWith("_WA_"))  // statistics
                        {
                            continue;
                        }
                        if (indexId == 255)  // text or ntext
                        {
                            continue;
                        }

                        SqlServerIndexSchema index = new SqlServerIndexSchema(indexId, name, isUnique);
                        // A primary key is stored on the table rather than in its index list, but
                        // it is still registered in indexById so the next pass can attach its
                        // columns.
                        if (isPrimaryKey)
                            tableSchema.PrimaryKey = index;
                        else
                            tableSchema.AddIndex(index);
                        indexById[r.GetInt(0) + "/" + index.Id] = index;
                    }
                }

                SqlServerIndexSchema tableIndex = null;
                string currentId = null;
                // Ordering by key_ordinal makes columns get added to each index in key order.
                // Ordering by object and index keeps each index's rows together, which is what
                // lets currentId cache the last index found.
                using (VallaraSqlResultSet r = cnx.ExecuteQuery("SELECT sik.object_id, sik.index_id, sik.column_id " +
                                                            "FROM sys.index_columns sik, sysobjects so " + qlPart + " AND so.id=sik.object_id ORDER BY sik.object_id, sik.index_id, sik.key_ordinal"))
                {
                    while (r.MoveNext())
                    {
                        int tableId = r.GetInt(0);
                        int indexId = r.GetInt(1);
                        string id = tableId + "/" + indexId;
                        // When the lookup fails, currentId is left unchanged, so every remaining
                        // row of a skipped index repeats the lookup and is skipped again.
                        if (currentId == null || currentId != id)
                        {
                            if (!indexById.TryGetValue(id, out tableIndex))
                            {
                                continue;
                            }
                            currentId = id;
                        }
                        short columnId = r.GetShort(2);
                        // The column is found by its colid through the table's own indexer. If no
                        // column has that id, the indexer returns null and null is what gets
                        // added.
                        tableIndex.AddColumn(((SqlServerTableSchema)tableIndex.Table)[columnId]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the sysobjects id to the base table schema, which lets the column, index and
        /// index-column passes match their rows to this table.
        /// </summary>
        private sealed class SqlServerTableSchema : TableSchema
        {
            int _tableId;

            internal SqlServerTableSchema(int tableId, string name)
                : base(name)
            {
                _tableId = tableId;
            }

            internal int TableId
            {
                get { return _tableId; }
            }

            /// <summary>
            /// Hides the base indexer with one keyed by syscolumns colid. It scans the columns in a
            /// linear search and returns null when no column has that id.
            /// </summary>
            internal new ColumnSchema this[short columnId]
            {
                get
                {
                    foreach (SqlServerColumnSchema column in Columns)
                    {
                        if (column.Id == columnId) return column;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Holds the catalog data needed later: the column id used by index lookups, the default
        /// constraint name needed to drop a default, and the raw type id that VerifyColumnType
        /// checks.
        /// </summary>
        private sealed class SqlServerColumnSchema : ColumnSchema
        {
            int _id;
            string _nameOfDefaultConstraint;
            int _typeId;

            internal SqlServerColumnSchema(string name, int id)
                : base(name)
            {
                _id = id;
            }

            public int Id
            {
                get { return _id; }
            }

            public override bool HasDefaultValue
            {
                // A column counts as having a default only when InitFromDb found the constraint's
                // name, not merely when a constraint id was present.
                get { return !string.IsNullOrEmpty(_nameOfDefaultConstraint); }
            }

            public string NameOfDefaultConstraint
            {
                get { return _nameOfDefaultConstraint; }
                internal set { _nameOfDefaultConstraint = value; }
            }

            public int TypeId
            {
                get { return _typeId ; }
                internal set { _typeId = value; }
            }
            public override string ToString()
            {
                return base.ToString() + ", id = " + Id;
            }
        }

        /// <summary>
        /// Keeps the catalog index id so InitFromDb can build the object id and index id key that
        /// the index-column pass uses to find this index.
        /// </summary>
        private sealed class SqlServerIndexSchema : IndexSchema
        {
            short _id;

            internal SqlServerIndexSchema(short id, string name, bool isUnique) : base(name, isUnique) 
            {
                _id = id;
            }
            internal short Id
            {
                get { return _id; }
            }

            public override string ToString()
            {
                return base.ToString() + ", id = " + Id;
            }
        }
        #endregion

        /// <summary>
        /// Tries the creation with the supplied admin credentials first. On failure, and only when
        /// escalation is supported and an IPrinoraCacheEventService is registered, it asks that
        /// service for privileged credentials and tries exactly once more. If that retry also
        /// fails, the first exception is thrown, not the second one.
        /// </summary>
        public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            try
            {
                return _createDataBase(serverName, dbName, adminLogin, adminPwd, errorIfExists);
            }
            catch (Exception exc)
            {
                if (SupportEscalatedPrivileged)
                {
                    VallaraLog.Warning("CACHE", "Create Database failed, give one more try with escalated privileged");
                    IPrinoraCacheEventService cacheEvtService =
                          PrinoraServiceContainer.Instance.GetService<IPrinoraCacheEventService>();
                    if (cacheEvtService != null)
                    {
                        string user, password;
                        cacheEvtService.NeedPrivilegedDbCredentials(out user, out password);
                        try
                        {                        
                            return _createDataBase(serverName, dbName, user, password, errorIfExists);
                        }
                        catch (Exception) // ignore this new exception
                        {                            
                            throw exc;
                        }
                    }
                    throw exc;
                }
                throw exc;
            }
        }

        //
        // Overridable creation options
        //
        public virtual string DbOptions
        {
            // The value is appended after the collation clause of CREATE DATABASE. It is empty
            // here, and subclasses can override it to add more options.
            get { return ""; }
        }

        public virtual bool DialectSupportCreateDbConnection
        {
            // When false, _createDataBase skips the login, access-grant and role steps even if a
            // separate Login is configured.
            get { return true; }
        }
        #region Creation methods
        /// <summary>
        /// Pour la création on se connecte à la base "master" sur sql server, et on exécute du SQL. Ceci est fait car c'est la seule base qui vous est
        /// garantie. Ensuite on peut se connecter sur la base a créer
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="dbName"></param>
        /// <param name="adminLogin"></param>
        /// <param name="adminPwd"></param>
        /// <param name="errorIfExists"></param>
        /// <returns>L'Url de connection</returns>
        private string _createDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            // Works against master because it is the one database sure to exist on the server. The
            // order is: create or confirm the database, wait until it is ONLINE, optionally set up
            // the login and its rights, then keep opening connections to the new database until
            // one succeeds. Every failing step is wrapped in a VallaraException that has its own
            // message.
            string logEvt = "SqlServer_CreateDataBase";

            // construction des url
            VallaraLog.Info(logEvt, "CreateDataBase invoked (serverName = '" + serverName + "', dbName = '" + dbName + "', adminLogin = '" + adminLogin +"'");

            // Both URLs use the SqlClient:server=...; database=... form that ParseDatabaseUrl
            // reads, and the second one is what the method returns.
            string masterUrl = "SqlClient:server=" + serverName + "; database=master";
            string connectionUrl = "SqlClient:server=" + serverName + "; database=" + dbName;

            // The database name and DbOptions are put into the statement as they are, and the
            // collation is fixed here for every database this dialect creates.
            string createDb = "CREATE DATABASE " + dbName + " COLLATE Latin1_General_CI_AS " + DbOptions;

            // Pauses two seconds before any connection is opened.
            Thread.Sleep(2000);

            VallaraLog.Info(logEvt, "Creating the database '" + dbName + "'");
            // creation de la base de données

            int retryCount = 0;

            try
            {
                using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(
                    new PrinoraSqlConnectionInfo(this, masterUrl, adminLogin, adminPwd)))
                {
                    bool alreadyExists = false;
                    // The existence check runs only when errorIfExists is false. When it is true,
                    // CREATE DATABASE runs without a check and its failure on an existing name
                    // comes out wrapped as "Database creation failed".
                    if (!errorIfExists)
                    {
                        using (VallaraSqlResultSet r = adminCnx.ExecuteQuery("SELECT count(*) FROM sys.databases where name='" + EscapeLiteral(dbName) + "'"))
                        {
                            r.MoveNext();
                            alreadyExists = r.GetInt(0) > 0;
                        }
                    }
                    if (!alreadyExists)
                        adminCnx.ExecuteNonQuery(createDb);
           
                    // Checks the state about once a second. The throw happens after the 36th
                    // failed check, when retryCount reaches 36, and the catch below then wraps
                    // that exception once more.
                    while (!CheckIsOnline(adminCnx, dbName))
                    {
                        Thread.Sleep(1000);
                        retryCount++;

                        if (retryCount > 35)
                        {
                            throw new VallaraException("Database creation failed, status stait offline");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                VallaraLog.Exception(exc);
                throw new VallaraException(exc, "Database creation failed");
            }


            // Login is the dialect's own configured login. The steps are skipped when it is empty,
            // when it equals the admin login, or when the dialect turns login creation off. Each
            // of the three steps opens its own admin connection.
            if (!String.IsNullOrEmpty(Login) && (adminLogin != Login) && DialectSupportCreateDbConnection)
            {
                VallaraLog.Info(logEvt, "Creating the connection '" + Login + "'");

                //creation du login

                try
                {
                    using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(
                        new PrinoraSqlConnectionInfo(this, masterUrl, adminLogin, adminPwd)))
                    {
                        // Uses the master connection because logins are server-level, while the
                        // two grant steps below connect to the new database, where the user and
                        // its role belong.
                        _createDbConnectionIfNeeded(logEvt, adminCnx);
                    }
                }
                catch (Exception exc)
                {
                    VallaraLog.Exception(exc);
                    throw new VallaraException(exc, "Database creation failed - could not create the connection");
                }

                VallaraLog.Info(logEvt, "Defining user grants");

                // sp_grantdbaccess (user association)
                try
                {
                    using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(
                        new PrinoraSqlConnectionInfo(this, connectionUrl, adminLogin, adminPwd)))
                    {
                        // The cast requires the wrapped connection to be a SqlConnection. Any
                        // other provider fails here with InvalidCastException, which the catch
                        // wraps.
                        using (SqlCommand command = new SqlCommand("sp_grantdbaccess", (SqlConnection)adminCnx.Connection))
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameterCollection parameters = command.Parameters;
                    
                            SqlParameter loginName = parameters.Add("@loginame", SqlDbType.VarChar, 30);
                            loginName.Direction = ParameterDirection.Input;
                            loginName.Value = Login;
                    
                            command.ExecuteNonQuery();
                        }
                    }                    
                }
                catch (Exception exc)
                {
                    VallaraLog.Exception(exc);
                    throw new VallaraException(exc, "Database creation failed - 'sp_grantdbaccess' store procedure call");
                }

                // sp_addrolemember (user role)
                try
                {
                    using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(
                        new PrinoraSqlConnectionInfo(this, connectionUrl, adminLogin, adminPwd)))
                    {
                        using (SqlCommand command = new SqlCommand("sp_addrolemember", (SqlConnection)adminCnx.Connection))

                        {
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameterCollection parameters = command.Parameters;

                            SqlParameter roleName = parameters.Add("@rolename", SqlDbType.VarChar, 30);
                            roleName.Direction = ParameterDirection.Input;
                            // Makes the configured login a member of db_owner in the new database,
                            // which gives it full rights there.
                            roleName.Value = "db_owner";

                            SqlParameter userName = parameters.Add("@membername", SqlDbType.VarChar, 30);
                            userName.Direction = ParameterDirection.Input;
                            userName.Value = Login;

                            VallaraLog.Info(logEvt, "Defining user's role");
                            command.ExecuteNonQuery();
                        }
                    }                   
                }
                catch (Exception exc)
                {
                    VallaraLog.Exception(exc);
                    throw new VallaraException(exc, "Database creation failed - 'sp_addrolemember' store procedure call");
                }
            }


            // pour gérer le problème de la création de base longue, qui sonne
            // le temps que la base se remplisse.
            retryCount = 0;
            // The flag is set to true before each attempt and reset in the catch, so the loop ends
            // on the first connection that opens. The sixth failure, one second after the fifth,
            // throws with the last connection error as the inner exception.
            bool connectionSuccess = false;

            while (!connectionSuccess)
            {
                Exception ex = null;
                try
                {
                    connectionSuccess = true;

                    using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(
                        new PrinoraSqlConnectionInfo(this, connectionUrl, adminLogin, adminPwd)))
                    {                        
                    }
                }
                catch (Exception exc)
                {
                    ex = exc;
                    connectionSuccess = false;
                }

                if (!connectionSuccess)
                {
                    Thread.Sleep(1000);
                    retryCount++;

                    if (retryCount > 5)
                    {
                        throw new VallaraException(ex, "Database creation failed, status stait offline");
                    }
                }
            }

            VallaraLog.Info(logEvt, "Creation is over - connectionUrl = '" + connectionUrl + "'" );

            // The caller gets the new database's URL in SqlClient:server=...; database=... form,
            // built with the configured server name.
            return connectionUrl;

        }
        /// <summary>
        /// Skips creation when a server principal with the Login name already exists. Otherwise it
        /// calls sp_addlogin on the master connection with the dialect's Login and Password, and
        /// wraps any failure with the procedure name.
        /// </summary>
        private void _createDbConnectionIfNeeded(string logEvt, VallaraSqlConnection adminCnx)
        {
            if (DoesDbUserExist(adminCnx, Login))
            {
                VallaraLog.Info(logEvt, "Creation of the connection '" + Login + "' has been skipped - was already existing");
            }
            else
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("sp_addlogin", (SqlConnection)adminCnx.Connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        SqlParameterCollection parameters = command.Parameters;

                        SqlParameter loginName = parameters.Add("@loginame", SqlDbType.VarChar, 30);
                        loginName.Direction = ParameterDirection.Input;
                        loginName.Value = Login;

                        SqlParameter loginPwd = parameters.Add("@passwd", SqlDbType.VarChar, 30);
                        loginPwd.Direction = ParameterDirection.Input;
                        loginPwd.Value = Password;

                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exc)
                {
                    throw new VallaraException(exc, "Database creation failed - 'sp_addlogin' store procedure call");
                }
            }
        }
        #endregion


        #region SnapShot Methods

        /// <summary>
        /// Finds the current database's data file by scanning sysfiles for a file name that
        /// contains .mdf; when several match, the last row read wins. The snapshot's .ss file goes
        /// in that same folder, so a data file at C:\Data\Main.mdf and snapName snap1 give
        /// C:\Data\snap1.ss.
        /// </summary>
        internal override void CreateSnapShot(VallaraSqlConnection cnx, string snapName)
        {
            //
            // - recherche du fichier de la base courante
            //
            string logicalName = null;
            string MDF = null;
            using (
                VallaraSqlResultSet r =
                    cnx.ExecuteQuery(
                        "select name, fileName from sysfiles"))
            {
                while (r.MoveNext())
                {
                    string name = r.GetString(0);
                    string filename = r.GetString(1);
                    if (filename.IndexOf(".mdf") >= 0)
                    {
                        logicalName = name;
                        MDF = filename;
                    }
                }
            }
            // Without a matching file there is no logical name or folder to build the ON clause
            // from, so the method throws before running any SQL.
            if (logicalName == null || MDF == null)
                throw new VallaraException(
                    "Can't create snapshot, unable to identify mdf file");

            string folderPath = new System.IO.FileInfo(MDF).Directory.
                FullName;


            StringBuilder sb = new StringBuilder(500);
            sb.Append("CREATE DATABASE ");
            sb.Append(snapName);
            sb.Append(
                " ON ( NAME= " + logicalName + ",");
            sb.Append("FILENAME='" + folderPath + "\\" + snapName + ".ss')");
            // The source database name comes from the connection info, so the snapshot is always
            // taken of the database this connection is configured for.
            sb.Append(" AS SNAPSHOT OF " + cnx.ConnectionInfo.DbName);
            cnx.ExecuteSpecial(sb.ToString());
        }

        internal override void RestoreSnapShot(VallaraSqlConnection cnx,
                                               string snapName)
        {
            StringBuilder sb = new StringBuilder(500);
            // The connection moves to master before the restore, since the database being restored
            // cannot be the one this session is using. It moves back afterwards so the connection
            // keeps working on its own database.
            sb.Append("use master;");
            sb.Append("RESTORE DATABASE ");
            sb.Append(cnx.ConnectionInfo.DbName);
            sb.Append(" FROM DATABASE_SNAPSHOT='" + snapName +
                      "';");
            sb.Append("use " + cnx.ConnectionInfo.DbName + ";");
            cnx.ExecuteSpecial(sb.ToString());
        }
        internal override void DropSnapShot(VallaraSqlConnection cnx,
                                            string snapName)
        {
            StringBuilder sb = new StringBuilder(500);
            // The snapshot name goes into DROP DATABASE as it is, so it has to be the same name
            // that was given to CreateSnapShot.
            sb.Append("DROP DATABASE ");
            sb.Append(snapName);
            cnx.ExecuteSpecial(sb.ToString());
        }

        /// <summary>
        /// Returning true lets CreateDataBase ask the cache event service for privileged
        /// credentials and retry once after the first failure.
        /// </summary>
        protected internal override bool SupportEscalatedPrivileged
        {
            // sql server support escalated privileged to create db users
            get { return true; }
        }

        #endregion

        public override long GetTotalSpace(VallaraSqlConnection connection, string dbName)
        {
            // Returns 0 whatever connection and database name are passed in.
            return 0;
        }

        /// <summary>
        /// Pages are 8 KB, so the sum times 8.0 divided by 1024 gives megabytes; for example, 1280
        /// reserved pages give 10. The leading use statement switches the session to dbName, and
        /// the session stays on that database after the query. With a schema name, only the objects
        /// in that schema are counted.
        /// </summary>
        public override long GetUsedSpace(VallaraSqlConnection cnx, string dbName, string schemaName)
        {
            string sql = null;
            if (string.IsNullOrEmpty(schemaName))
            {
                sql = "use " + dbName + "\r\n";
                sql += "select sum(reserved_page_count) * 8.0 / 1024 from sys.dm_db_partition_stats";
            }
            else
            {
                sql = "use " + dbName + "\r\n";
                sql +=
                    @"select    
      sum(reserved_page_count) * 8.0 / 1024
from    
      (sys.dm_db_partition_stats inner join sys.objects
	    on (sys.dm_db_partition_stats.object_id = sys.objects.object_id))
	  inner join sys.schemas on (sys.objects.schema_id = sys.schemas.schema_id)
	  where sys.schemas.name='" + EscapeLiteral(schemaName) + "'";
            }
            long used = 0;
            using (VallaraSqlResultSet r = cnx.ExecuteQuery(sql))
            {
                // Only the first row is read, and used stays 0 when the query returns no rows.
                while (r.MoveNext())
                {
                    used = r.GetLong(0);
                    break;
                }
            }
            return used;
        }


        /// <summary>
        /// Opens its own master connection with the admin credentials and returns every name in
        /// sys.databases, system databases included. The connection is disposed before the list
        /// reaches the caller.
        /// </summary>
        public override ICollection<string> GetAllDbNames(string serverName, string adminLogin, string adminPwd)
        {
            string masterUrl = "SqlClient:server=" + serverName + "; database=master";
            using (VallaraSqlConnection adminCnx = new VallaraSqlConnection(new PrinoraSqlConnectionInfo(this, masterUrl, adminLogin, adminPwd)))
            {
                List<string> dbNames = new List<string>();
                using (VallaraSqlResultSet r = adminCnx.ExecuteQuery("select name FROM sys.databases"))
                {
                    while (r.MoveNext())
                    {
                        dbNames.Add(r.GetString(0));
                    }
                }
                return dbNames;
            }
        }

        /// <summary>
        /// Counts rows that match the name and are in the ONLINE state. A database that is missing
        /// or in any other state gives 0, so the method returns false, and _createDataBase keeps
        /// polling it until it returns true.
        /// </summary>
        public bool CheckIsOnline(VallaraSqlConnection cnx, string databaseName)
        {
            using (VallaraSqlResultSet r = cnx.ExecuteQuery("SELECT count(*) FROM sys.databases where name='" + EscapeLiteral(databaseName) + "' and state_desc = 'ONLINE'"))
            {
                r.MoveNext();
                return (r.GetInt(0) == 1);
            }
        }
    }
}
