using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql
{
	/// <summary>
	/// Base of the SQL dialects: the SQL text (types, literals, DDL, SELECT) and the value
	/// conversions of one database engine. The defaults here are ANSI SQL with the types and the
	/// TOP clause of the Microsoft engines (SQL Server, SQL CE, Access); each engine overrides
	/// what differs. Also called VallaraSqlDialect.
	/// </summary>
	public abstract class PrinoraSqlDialect : IPrinoraDialect
	{
		/// <summary>The NOT NULL column constraint.</summary>
		public const string SqlNotNull = "NOT NULL";

		private readonly string _name;

		protected internal PrinoraSqlDialect(string name)
		{
			_name = name;
		}

		/// <summary>Name of the dialect, shown in connection errors.</summary>
		public string Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return _name;
		}

		#region statics

		/// <summary>
		/// The setting CheckStringComparisonCompatibility (string comparison of the engine, see
		/// GetStringComparisonType); callers turn it off while they work on another engine's file.
		/// </summary>
		public static bool CheckStringComparisonCompatibility
		{
			get { return PrinoraSqlConfigContainer.CheckStringComparisonCompatibility; }
			set { PrinoraSqlConfigContainer.CheckStringComparisonCompatibility = value; }
		}

		/// <summary>The dialect of the cache database (setting Cache.DatabaseDialect).</summary>
		public static PrinoraSqlDialect Instance
		{
			get { return FindByName(VallaraCache.DatabaseDialect); }
		}

		/// <summary>The dialect of a dialect name as written in the settings (SqlServer, MySql ...).</summary>
		public static PrinoraSqlDialect FindByName(string dialectName)
		{
			return PrinoraCacheContainer.GetDefaultDialect(dialectName);
		}

		/// <summary>Opens an ODBC connection on a data source name (URL without driver prefix).</summary>
		public static IDbConnection CreateConnection(string dsn, string login, string password)
		{
			return VallaraOdbc.OpenConnection(dsn, login, password);
		}

		/// <summary>Reads a time of day stored as milliseconds (see TimeTypeString).</summary>
		public static VallaraTime GetTime(VallaraSqlResultSet rs, int colIndex)
		{
			return new VallaraTime(rs.GetInt(colIndex));
		}

		#endregion

		#region connection settings

		/// <summary>URL of the database, by default the cache's (Cache.DatabaseUrl).</summary>
		public virtual string Url
		{
			get { return VallaraCache.DatabaseUrl; }
		}

		public virtual string Login
		{
			get { return VallaraCache.DatabaseLogin; }
		}

		public virtual string Password
		{
			get { return VallaraCache.DatabasePassword; }
		}

		/// <summary>Schema of the tables, by default the cache's (Cache.DatabaseSchema).</summary>
		public virtual string SchemaName
		{
			get { return VallaraCache.DatabaseSchema; }
		}

		public virtual IPrinoraDriver Driver
		{
			get { return null; }
		}

		public virtual string DriverName
		{
			get { return Driver == null ? null : Driver.GetType().Name; }
		}

		/// <summary>False for drivers that store objects without SQL (the table is made by CreateTable).</summary>
		public bool HasSqlSupport
		{
			get { return Driver == null || Driver.HasSqlSupport; }
		}

		internal virtual string GetPrefixForUrl()
		{
			return null;
		}

		internal virtual string GetArgsForUrl()
		{
			return null;
		}

		/// <summary>URL of a database on a server, in the form VallaraSqlConnection opens.</summary>
		public virtual string GetUrl(string serverName, string databaseName)
		{
			string prefix = GetPrefixForUrl();
			string url = (prefix == null ? "" : prefix + ":") + "server=" + serverName + ";database=" + databaseName;
			string args = GetArgsForUrl();
			if (args != null)
				url += ";" + args;
			return url;
		}

		/// <summary>Reads the server and database names from a URL of the form key=value;...</summary>
		public virtual void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
		{
			if (string.IsNullOrEmpty(databaseUrl))
				return;
			foreach (string part in databaseUrl.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = part.Split(new char[] { '=' }, 2);
				if (pair.Length != 2)
					continue;
				string key = pair[0];
				int idx = key.IndexOf(':');
				if (idx >= 0)
					key = key.Substring(idx + 1);
				key = key.Trim();
				if (key.Equals("database", StringComparison.InvariantCultureIgnoreCase) || key.Equals("initial catalog", StringComparison.InvariantCultureIgnoreCase))
					connectionInfo.DbName = pair[1].Trim();
				else if (key.Equals("server", StringComparison.InvariantCultureIgnoreCase) || key.Equals("data source", StringComparison.InvariantCultureIgnoreCase))
					connectionInfo.DbServer = pair[1].Trim();
			}
		}

		public virtual ConnectionStringSettings BuildConnectionStringSettings(string name, PrinoraSqlConnectionInfo connectionInfo)
		{
			if (string.IsNullOrEmpty(connectionInfo.DbServer) || string.IsNullOrEmpty(connectionInfo.DbName))
				ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
			return new ConnectionStringSettings(name, "server=" + connectionInfo.DbServer + ";database=" + connectionInfo.DbName
				+ ";user id=" + connectionInfo.Login + ";password=" + connectionInfo.Password);
		}

		/// <summary>Run once on each new connection.</summary>
		public virtual void InitConnection(VallaraSqlConnection cnx)
		{
		}

		/// <summary>Runs a small query; returns the error, or null when the connection works.</summary>
		protected internal virtual Exception TestConnection(VallaraSqlConnection connection)
		{
			return TestConnection(connection, "SELECT 1");
		}

		protected internal Exception TestConnection(VallaraSqlConnection connection, string sql)
		{
			try
			{
				using (VallaraSqlResultSet rs = connection.ExecuteQuery(sql))
				{
					rs.MoveNext();
				}
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}

		/// <summary>
		/// Decides what to do with a failed statement: returns the exception to throw, or null with
		/// retryAtAnotherTime set to run the statement again.
		/// </summary>
		internal virtual Exception ProcessConnectionException(VallaraSqlConnection cnx, Exception e, string sql, int counter, out bool retryAtAnotherTime)
		{
			retryAtAnotherTime = false;
			return e;
		}

		/// <summary>How many times a statement is tried (setting SqlMaxRequestRetry).</summary>
		public int MaxRequestRetry
		{
			get { return PrinoraSqlConfigContainer.MaxRequestRetry; }
		}

		public virtual bool SupportsTimeoutSettings
		{
			get { return true; }
		}

		protected internal virtual bool CloseConnectionsOnRelease(VallaraSqlConnection connection)
		{
			return false;
		}

		internal virtual void ReleaseConnections(IEnumerable<VallaraSqlConnection> connections)
		{
			foreach (VallaraSqlConnection connection in connections)
				connection.Close();
		}

		/// <summary>True for single-file engines where all users share one connection.</summary>
		internal virtual bool UseSingletonConnection
		{
			get { return false; }
		}

		protected internal virtual bool UseDistributedCache
		{
			get { return false; }
		}

		protected internal virtual bool SupportEscalatedPrivileged
		{
			get { return false; }
		}

		/// <summary>Runs a "##SPECIAL" command, which the engine's driver must carry out itself.</summary>
		internal virtual void ExecuteSpecialCommand(VallaraSqlConnection connection, string specialCommand)
		{
			throw new VallaraException("The dialect " + Name + " has no special command: " + specialCommand);
		}

		#endregion

		#region database administration

		public virtual string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd)
		{
			return CreateDataBase(serverName, dbName, adminLogin, adminPwd, true);
		}

		/// <summary>Creates the database and returns its URL.</summary>
		public virtual string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
		{
			throw new VallaraException("Database creation is not supported by the dialect " + Name);
		}

		/// <summary>Creates a file database by copying an empty template file into a folder.</summary>
		protected static void CreateDataBaseByCopyingTemplateFile(string logEvent, string templateFullPath, string destinationFolder)
		{
			string destination = Path.Combine(destinationFolder, Path.GetFileName(templateFullPath));
			VallaraLog.Info(logEvent, "Creating the database '" + destination + "' from '" + templateFullPath + "'");
			if (!Directory.Exists(destinationFolder))
				Directory.CreateDirectory(destinationFolder);
			File.Copy(templateFullPath, destination, false);
		}

		public virtual ICollection<string> GetAllDbNames(string serverName, string adminLogin, string adminPwd)
		{
			return new List<string>();
		}

		public virtual long GetTotalSpace(VallaraSqlConnection connection, string dbName)
		{
			return 0;
		}

		public virtual long GetUsedSpace(VallaraSqlConnection cnx, string dbName, string schemaName)
		{
			return 0;
		}

		/// <summary>True when the schema exists; no schema name means the default one.</summary>
		public virtual bool ExistSchema(VallaraSqlConnection cnx, string schemaName)
		{
			return true;
		}

		public virtual void CreateSchema(VallaraSqlConnection cnx, string schemaName)
		{
		}

		public virtual ICollection<string> GetAllSchemaNames(VallaraSqlConnection cnx)
		{
			return new List<string>();
		}

		internal virtual void CreateSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			throw new VallaraException("Snapshots are not supported by the dialect " + Name);
		}

		internal virtual void RestoreSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			throw new VallaraException("Snapshots are not supported by the dialect " + Name);
		}

		internal virtual void DropSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			throw new VallaraException("Snapshots are not supported by the dialect " + Name);
		}

		/// <summary>Names of the tables of the database (information schema).</summary>
		public virtual string[] GetTableNames(VallaraSqlConnection cnx)
		{
			return GetTableNames(cnx, null);
		}

		public virtual string[] GetTableNames(VallaraSqlConnection cnx, string schemaName)
		{
			List<string> names = new List<string>();
			using (IDbCommand command = cnx.Connection.CreateCommand())
			{
				command.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE IN ('BASE TABLE', 'VIEW')";
				if (!string.IsNullOrEmpty(schemaName))
				{
					IDbDataParameter parameter = command.CreateParameter();
					parameter.ParameterName = GetParameterString(0, null, VallaraSqlConnection.ParameterUsageEnum.Define);
					parameter.Value = schemaName;
					command.Parameters.Add(parameter);
					command.CommandText += " AND TABLE_SCHEMA = " + parameter.ParameterName;
				}
				using (IDataReader reader = command.ExecuteReader())
				{
					string prefix = string.IsNullOrEmpty(schemaName) ? string.Empty : schemaName + ".";
					while (reader.Read())
						names.Add(prefix + reader.GetString(0));
				}
			}
			return names.ToArray();
		}

		public virtual bool IsSystemTable(string tablename)
		{
			return false;
		}

		/// <summary>Creates a table for drivers without SQL support (see HasSqlSupport).</summary>
		public virtual void CreateTable(VallaraSqlConnection cnx, string tableName)
		{
			throw new VallaraException("The dialect " + Name + " creates its tables with SQL");
		}

		/// <summary>Reads objects for drivers without SQL support.</summary>
		public virtual System.Collections.IEnumerable Query(VallaraSqlConnection cnx, VallaraBaseObject.Factory factory)
		{
			throw new VallaraException("The dialect " + Name + " reads its objects with SQL");
		}

		protected internal virtual int ReadFrameworkMetaVersionFromDb(VallaraCache cache, VallaraSqlConnection connection)
		{
			return 0;
		}

		protected internal virtual int ReadBizlogMetaVersionFromDb(VallaraCache cache, VallaraSqlConnection connection)
		{
			return 0;
		}

		public virtual void InitCustomDataColumnDescriptors(VallaraSqlConnection sqlConnection, VallaraCache cache)
		{
		}

		public virtual bool HasCustomDataColumns
		{
			get { return false; }
		}

		/// <summary>
		/// True when tables carry the extra columns of a target cache (TABLEID/CACHEID), so that
		/// columns are named after the properties' ColumnName.
		/// </summary>
		public virtual bool HasExtraColumns()
		{
			return false;
		}

		public virtual bool AllowsExternalTriggers
		{
			get { return false; }
		}

		internal virtual StringComparisonTypeEnum GetStringComparisonType()
		{
			return StringComparisonTypeEnum.NotSet;
		}

		#endregion

		#region names and SQL text

		/// <summary>Quotes a name: [name], each part of a schema.table name on its own.</summary>
		public virtual string BracketName(string name)
		{
			return "[" + name.Replace(".", "].[") + "]";
		}

		/// <summary>The name without the quoting of BracketName.</summary>
		public virtual string UnBracketName(string bracketName)
		{
			if (bracketName == null)
				return null;
			string quoted = BracketName("x");
			return bracketName.Replace(quoted.Substring(0, 1), "").Replace(quoted.Substring(quoted.Length - 1), "");
		}

		/// <summary>SQL name of a column or table from its model name.</summary>
		public virtual string GetSqlName(string name)
		{
			return name;
		}

		/// <summary>Table name with the schema of the dialect.</summary>
		public virtual string FullTableName(string name)
		{
			string schema = SchemaName;
			return string.IsNullOrEmpty(schema) ? BracketName(name) : BracketName(schema) + "." + BracketName(name);
		}

		/// <summary>Alias of a table in a FROM clause: its name without schema and brackets.</summary>
		protected string GetTableAlias(string tableName)
		{
			string alias = UnBracketName(tableName);
			int idx = alias.LastIndexOf('.');
			return idx >= 0 ? UnBracketName(alias.Substring(idx + 1)) : alias;
		}

		internal virtual string SingleLineCommentMark
		{
			get { return "-- "; }
		}

		/// <summary>Turns a text into SQL comment lines.</summary>
		public string ConvertToComment(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in (text ?? string.Empty).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
				sb.Append(SingleLineCommentMark).Append(line).Append(Environment.NewLine);
			return sb.ToString();
		}

		/// <summary>Separator between statements sent in one batch.</summary>
		public virtual string BatchSepator
		{
			get { return ";" + Environment.NewLine; }
		}

		/// <summary>Whether several statements can be sent in one command.</summary>
		public virtual bool BatchSupport
		{
			get { return false; }
		}

		/// <summary>Parameter placeholder of the given rank in a prepared statement.</summary>
		public virtual string GetParameterString(int offset, VallaraDomain domain, VallaraSqlConnection.ParameterUsageEnum usage)
		{
			return "@P" + offset;
		}

		public enum StringFunctionEnum
		{
			PatIndex,
			CharIndex,
			Length,
			Substring,
		}

		/// <summary>The SQL function name of a string function.</summary>
		public virtual string GetStringFunction(StringFunctionEnum func)
		{
			switch (func)
			{
				case StringFunctionEnum.PatIndex:
					return "PATINDEX";
				case StringFunctionEnum.CharIndex:
					return "CHARINDEX";
				case StringFunctionEnum.Length:
					return "LEN";
				default:
					return "SUBSTRING";
			}
		}

		/// <summary>How the engine compares strings (case, accents), for CheckStringComparisonCompatibility.</summary>
		public enum StringComparisonTypeEnum
		{
			NotSet,
			SqlServer,
			SqlServerCE,
			MySql,
			Oracle,
			Access,
		}

		#endregion

		#region SELECT

		/// <summary>The select list of a count, or null to count rows on the client.</summary>
		public virtual string CountString
		{
			get { return "COUNT(*)"; }
		}

		/// <summary>A faster count of a whole table, or null.</summary>
		internal virtual string GetOptimizedCount(VallaraBaseObject.Factory factory, string tableName)
		{
			return null;
		}

		public virtual bool SupportDbSort
		{
			get { return true; }
		}

		/// <summary>Whether GetSqlQueryString can skip the first rows (firstRow).</summary>
		protected internal virtual bool AllowPaging
		{
			get { return false; }
		}

		/// <summary>
		/// The clause limiting the rows of a SELECT: "TOP 10 " after SELECT (SQL Server, Access),
		/// or " LIMIT 10" at the end (PlaceLimitClauseAtTheEndOfQuery).
		/// </summary>
		protected internal virtual string GetSelectLimitClause(long limit)
		{
			return "TOP " + limit + " ";
		}

		/// <summary>True when the limit clause ends the query, false when it follows SELECT.</summary>
		protected internal virtual bool PlaceLimitClauseAtTheEndOfQuery
		{
			get { return false; }
		}

		internal virtual string GetSqlFromClause(bool useDistributedCache, string[] subTableNames)
		{
			return GetSqlFromClause(useDistributedCache, subTableNames, false);
		}

		/// <summary>FROM clause of several tables, each with its alias.</summary>
		internal virtual string GetSqlFromClause(bool useDistributedCache, string[] subTableNames, bool withlock)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string tableName in subTableNames)
			{
				if (sb.Length > 0)
					sb.Append(", ");
				sb.Append(BracketName(tableName)).Append(" ").Append(GetTableAlias(tableName));
			}
			return sb.ToString();
		}

		internal virtual string GetSqlFromClause(bool useDistributedCache, string tableName)
		{
			return GetSqlFromClause(useDistributedCache, tableName, false);
		}

		/// <summary>FROM clause of one (already bracketed) table.</summary>
		internal virtual string GetSqlFromClause(bool useDistributedCache, string tableName, bool withlock)
		{
			return tableName;
		}

		internal string GetSqlQueryString(string selectClause, string fromClause, string whereClause, string orderByClause)
		{
			return GetSqlQueryString(selectClause, fromClause, whereClause, orderByClause, 0, -1);
		}

		/// <summary>
		/// SELECT selectClause FROM fromClause [WHERE whereClause] [ORDER BY orderByClause], limited
		/// to maxRows rows (negative: no limit) after skipping firstRow rows.
		/// </summary>
		internal virtual string GetSqlQueryString(string selectClause, string fromClause, string whereClause, string orderByClause, long firstRow, long maxRows)
		{
			StringBuilder sb = new StringBuilder("SELECT ");
			bool limitAtEnd = PlaceLimitClauseAtTheEndOfQuery;
			if (maxRows >= 0 && firstRow <= 0 && !limitAtEnd)
				sb.Append(GetSelectLimitClause(maxRows));
			sb.Append(selectClause);
			sb.Append(" FROM ").Append(fromClause);
			if (!string.IsNullOrEmpty(whereClause))
				sb.Append(" WHERE ").Append(whereClause);
			if (!string.IsNullOrEmpty(orderByClause))
				sb.Append(" ORDER BY ").Append(orderByClause);
			if (firstRow > 0)
			{
				if (!limitAtEnd)
					throw new VallaraException("The dialect " + Name + " can't skip the first rows of a query");
				// LIMIT n OFFSET m, the form of MySQL/MariaDB (and of SQLite and PostgreSQL).
				sb.Append(GetSelectLimitClause(maxRows >= 0 ? maxRows : long.MaxValue));
				sb.Append(" OFFSET ").Append(firstRow);
			}
			else if (maxRows >= 0 && limitAtEnd)
				sb.Append(GetSelectLimitClause(maxRows));
			return sb.ToString();
		}

		/// <summary>Extra columns read by the schema query of a table (none by default).</summary>
		internal virtual string GetSqlSchemaColumnClause(string tableName)
		{
			return "*";
		}

		#endregion

		#region types

		public virtual string BooleanTypeString
		{
			get { return "SMALLINT"; }
		}

		public virtual string ByteTypeString
		{
			get { return "TINYINT"; }
		}

		public virtual string ShortTypeString
		{
			get { return "SMALLINT"; }
		}

		public virtual string IntegerTypeString
		{
			get { return "INTEGER"; }
		}

		public virtual string LongTypeString
		{
			get { return "BIGINT"; }
		}

		public virtual string GetRealTypeString(Type javaType)
		{
			return javaType == typeof(float) ? "REAL" : "DOUBLE PRECISION";
		}

		public virtual string GetDecimalTypeString(int precision, int scale)
		{
			return "DECIMAL(" + precision + "," + scale + ")";
		}

		public virtual string GetStringTypeString(int maxLength)
		{
			return "VARCHAR(" + maxLength + ")";
		}

		internal virtual string GetUnicodeStringTypeString(int maxLength)
		{
			return "NVARCHAR(" + maxLength + ")";
		}

		public virtual string MemoTypeString
		{
			get { return "TEXT"; }
		}

		public virtual string TextTypeString
		{
			get { return MemoTypeString; }
		}

		public virtual string XmlTypeString
		{
			get { return TextTypeString; }
		}

		public virtual string ByteArrayTypeString
		{
			get { return "IMAGE"; }
		}

		public virtual string DateTypeString
		{
			get { return "DATE"; }
		}

		public virtual string TimestampTypeString
		{
			get { return "TIMESTAMP"; }
		}

		/// <summary>A time of day is stored as its milliseconds.</summary>
		public virtual string TimeTypeString
		{
			get { return IntegerTypeString; }
		}

		public virtual string GuidTypeString
		{
			get { return "UNIQUEIDENTIFIER"; }
		}

		/// <summary>Whether byte, short and int properties each get their own integer type.</summary>
		protected bool SupportNewIntMapping
		{
			get { return true; }
		}

		public virtual bool SupportNullableAttribute
		{
			get { return true; }
		}

		#endregion

		#region literals

		public virtual bool IsNullValue(object val)
		{
			return val == null;
		}

		/// <summary>Value stored instead of null in an indexed string column.</summary>
		public virtual object IndexNullString
		{
			get { return ""; }
		}

		/// <summary>Value stored instead of null in an indexed date column (1900-01-01, valid in every engine).</summary>
		public virtual object IndexNullDate
		{
			get { return new VallaraDate(1900, 1, 1); }
		}

		public virtual string FormatString(string val)
		{
			return val == null ? "NULL" : "'" + val.Replace("'", "''") + "'";
		}

		public virtual string FormatBoolean(object val)
		{
			return val == null ? "NULL" : ((bool)val ? "1" : "0");
		}

		public virtual bool? ParseBoolean(string str)
		{
			if (string.IsNullOrEmpty(str))
				return null;
			str = str.Trim();
			if (str == "1" || str.Equals("true", StringComparison.InvariantCultureIgnoreCase))
				return true;
			if (str == "0" || str.Equals("false", StringComparison.InvariantCultureIgnoreCase))
				return false;
			return null;
		}

		public virtual string FormatBytes(byte[] bytes)
		{
			if (bytes == null)
				return "NULL";
			StringBuilder sb = new StringBuilder("0x");
			foreach (byte b in bytes)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}

		public virtual string FormatDate(VallaraDate date)
		{
			return (date == null) ? "NULL" : "'" + date.SqlFormat("-") + "'";
		}

		/// <summary>Format of timestamp literals (FormatTimestamp).</summary>
		internal virtual string TimestampFormat
		{
			get { return "yyyy-MM-dd HH:mm:ss"; }
		}

		public virtual string FormatTimestamp(VallaraTimestamp val)
		{
			return (val == null) ? "NULL" : "'" + val.Format(TimestampFormat, CultureInfo.InvariantCulture, NeedsTimestampGmtFormatting) + "'";
		}

		public virtual string FormatDuration(VallaraDuration duration)
		{
			return (duration == null) ? "NULL" : duration.Millis.ToString(CultureInfo.InvariantCulture);
		}

		public virtual string FormatGuid(object guid)
		{
			return guid == null ? "NULL" : "'" + ToDbGuid((Guid)guid) + "'";
		}

		public virtual string FormatXmlDocument(object document)
		{
			return document == null ? "NULL" : FormatString(((XmlDocument)document).OuterXml);
		}

		/// <summary>Whether timestamps are stored in UTC (true) or local time (false).</summary>
		public virtual bool NeedsTimestampGmtConversion
		{
			get { return true; }
		}

		public virtual bool NeedsTimestampGmtFormatting
		{
			get { return true; }
		}

		#endregion

		#region Guid

		/// <summary>Guid as written to the database (see FromDbGuid).</summary>
		public virtual Guid ToDbGuid(Guid guid)
		{
			return guid;
		}

		public virtual Guid FromDbGuid(Guid dbGuid)
		{
			return dbGuid;
		}

		/// <summary>Converts a value read from a Guid column to a Guid.</summary>
		internal virtual object ConvertGuidValue(object obj)
		{
			if (obj == null || obj is DBNull)
				return null;
			if (obj is Guid)
				return FromDbGuid((Guid)obj);
			if (obj is byte[])
				return FromDbGuid(new Guid((byte[])obj));
			return FromDbGuid(new Guid(obj.ToString()));
		}

		/// <summary>
		/// SQL Server orders the bytes of a uniqueidentifier from the last group; the kernel's
		/// sequential Guids (PrinoraGuidFactory) carry their time in the first group, so the groups
		/// are swapped to keep the stored ids in creation order.
		/// </summary>
		protected static void SwapBytesToSql(byte[] bytes)
		{
			_swapBytes(bytes);
		}

		protected static void SwapBytesFromSql(byte[] bytes)
		{
			_swapBytes(bytes);
		}

		// Exchanges bytes 0-5 (first groups) with bytes 10-15 (last group): its own inverse.
		private static void _swapBytes(byte[] bytes)
		{
			for (int i = 0; i < 6; i++)
			{
				byte b = bytes[i];
				bytes[i] = bytes[10 + i];
				bytes[10 + i] = b;
			}
		}

		public virtual Guid GetGuidValue(VallaraSqlResultSet rs, int colIndex)
		{
			return (Guid)ConvertGuidValue(rs.GetValue(colIndex));
		}

		public virtual void FillGuidParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.Guid;
		}

		public virtual void PutGuid(object guid, IDbDataParameter parameter)
		{
			if (guid == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = ToDbGuid((Guid)guid);
		}

		#endregion

		#region parameters

		public virtual void FillBooleanParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.Int16;
		}

		public virtual void PutBoolean(object val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = (short)((bool)val ? 1 : 0);
		}

		public virtual void FillBytesParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.Binary;
		}

		public virtual void PutBytes(byte[] val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = val;
		}

		protected internal virtual void FillStringParameter(IDbDataParameter parameter, VallaraString.Domain domain)
		{
			parameter.DbType = DbType.String;
			parameter.Size = domain.MaxLength;
		}

		public virtual void PutString(string val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = val;
		}

		public virtual void FillDateParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.DateTime;
		}

		public virtual void PutDate(VallaraDate val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = val.ToDateTime();
		}

		public virtual void PutTimestamp(VallaraTimestamp val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = val.ToDateTime(NeedsTimestampGmtConversion);
		}

		public virtual void FillTimeParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.Int32;
		}

		public virtual void PutTime(VallaraTime time, IDbDataParameter parameter)
		{
			if (time == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = time.Millis;
		}

		public virtual void FillDurationParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.Int64;
		}

		public virtual void PutDuration(VallaraDuration val, IDbDataParameter parameter)
		{
			if (val == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = val.Millis;
		}

		public virtual void FillXmlDocumentParameter(IDbDataParameter parameter)
		{
			parameter.DbType = DbType.String;
		}

		public virtual void PutXmlDocument(XmlDocument document, IDbDataParameter parameter)
		{
			if (document == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = document.OuterXml;
		}

		#endregion

		#region reading values

		/// <summary>Reads a boolean stored as a bit or as a number (BooleanTypeString), 0 being false.</summary>
		public virtual bool GetBooleanValue(VallaraSqlResultSet rs, int colIndex)
		{
			object val = rs.GetValue(colIndex);
			if (val is DBNull)
				return false;
			return val is bool ? (bool)val : Convert.ToInt64(val) != 0;
		}

		public virtual byte GetByte(VallaraSqlResultSet rs, int index)
		{
			return rs.GetByte(index);
		}

		[Obsolete("use GetByte instead")]
		public virtual sbyte GetSByte(VallaraSqlResultSet rs, int index)
		{
			return rs.GetSByte(index);
		}

		public virtual short GetShort(VallaraSqlResultSet rs, int index)
		{
			return rs.GetShort(index);
		}

		public virtual int GetInt(VallaraSqlResultSet rs, int index)
		{
			return rs.GetInt(index);
		}

		public virtual long GetLong(VallaraSqlResultSet rs, int index)
		{
			return rs.GetLong(index);
		}

		public virtual double GetDouble(VallaraSqlResultSet rs, int colIndex)
		{
			return rs.GetDouble(colIndex);
		}

		public virtual decimal GetDecimal(VallaraSqlResultSet rs, int colIndex)
		{
			return rs.GetDecimal(colIndex);
		}

		public virtual string GetString(VallaraSqlResultSet rs, int colIndex)
		{
			return rs.GetString(colIndex);
		}

		public virtual byte[] GetBytesValue(VallaraSqlResultSet rs, int colIndex)
		{
			return rs.IsNull(colIndex) ? null : rs.GetBytes(colIndex);
		}

		/// <summary>Reads a date; the DateTimeNull sentinel of a NULL column maps back to null.</summary>
		public virtual VallaraDate GetDate(VallaraSqlResultSet rs, int colIndex)
		{
			System.DateTime val = rs.GetDateTime(colIndex);
			return val == VallaraTimestamp.DateTimeNull ? null : new VallaraDate(val);
		}

		/// <summary>Reads a timestamp stored in UTC or in local time (NeedsTimestampGmtConversion);
		/// the DateTimeNull sentinel of a NULL column maps back to null.</summary>
		public virtual VallaraTimestamp GetTimestamp(VallaraSqlResultSet rs, int colIndex)
		{
			System.DateTime dt = rs.GetDateTime(colIndex);
			if (dt == VallaraTimestamp.DateTimeNull)
				return null;
			return NeedsTimestampGmtConversion ? new VallaraTimestamp(dt, null) : new VallaraTimestamp(dt);
		}

		public virtual VallaraDuration GetDuration(VallaraSqlResultSet rs, int colIndex)
		{
			return new VallaraDuration(rs.GetLong(colIndex), VallaraDuration.UnitEnum.Millisecond);
		}

		public virtual XmlDocument GetXmlDocument(VallaraSqlResultSet rs, int index)
		{
			return rs.GetXmlDocument(index);
		}

		#endregion

		#region DDL

		public virtual bool HandlesIndices
		{
			get { return false; }
		}

		internal virtual bool HandlesDefaultValues
		{
			get { return true; }
		}

		public virtual bool AllowsUniqueIndex()
		{
			return true;
		}

		/// <summary>Whether the type of an existing column can be changed.</summary>
		protected internal virtual bool SupportAlterColumn
		{
			get { return true; }
		}

		/// <summary>True when the column of the property is created nullable whatever the model says.</summary>
		protected internal virtual bool ForceNullableFlag(VallaraProperty property)
		{
			return false;
		}

		/// <summary>Whether an existing column fits the domain of its property.</summary>
		protected internal virtual bool VerifyColumnType(ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
		{
			Type dataType = dataColumn.DataType;
			Type propType = propDomain.Type;
			if (propDomain.IsNullable && propType.IsGenericType)
				propType = propType.GetGenericArguments()[0];
			if (dataType == propType)
				return true;
			if ((propType == typeof(VallaraDate) || propType == typeof(VallaraTimestamp)) && dataType == typeof(System.DateTime))
				return true;
			if ((propType == typeof(VallaraTime) || propType == typeof(VallaraDuration)) && (dataType == typeof(int) || dataType == typeof(long)))
				return true;
			if (propType == typeof(Guid) && dataType == typeof(string))
				return true;
			if (propType == typeof(XmlDocument) && dataType == typeof(string))
				return true;
			return false;
		}

		/// <summary>Adds to the upgrade lists what the engine needs beyond the common comparison.</summary>
		internal virtual void VerifyTable(VallaraCache cache, VallaraBaseObject.Factory factory, string tableName, TableSchema schema,
			IList<VallaraProperty> columnsToCreate, IDictionary<ColumnSchema, PrinoraSqlSchemaUpgrader.ColumnFullDefinition> columnsToUpdate,
			IList<ColumnSchema> columnsToDelete, IList<PrinoraSqlSchemaUpgrader.ColumnFullDefinition> outOfDateNullable,
			IList<VallaraIndex> indicesToCreate, IList<IndexSchema> indicesToUpdate, IList<IndexSchema> indicesToDelete)
		{
		}

		internal virtual void AddSqlCommandAddColumn(string tableName, VallaraProperty property, IList<string> sqlCommands)
		{
			string sql = "ALTER TABLE " + BracketName(tableName) + " ADD " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this);
			if (ForceNullableFlag(property))
				sql += " NULL";
			sqlCommands.Add(sql);
		}

		internal virtual void AddSqlCommandChangeColumnType(string tableName, VallaraProperty property, ColumnSchema currentColumnSchema, IList<string> sqlCommands)
		{
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this)
				+ (property.SqlColumnIsNullable || ForceNullableFlag(property) ? " NULL" : " " + SqlNotNull));
		}

		/// <summary>Brings a column whose type differs from its property to the property's type.</summary>
		internal void AddSqlCommandFixColumn(string tableName, VallaraProperty property, ColumnSchema column, IList<string> sqlCommands)
		{
			AddSqlCommandChangeColumnType(tableName, property, column, sqlCommands);
		}

		internal virtual void AddSqlCommandRemoveColumn(string tableName, ColumnSchema column, IList<string> sqlCommands)
		{
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " DROP COLUMN " + BracketName(column.Name));
		}

		internal virtual void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			string columnName = existingColumn != null ? existingColumn.Name : property.ColumnName;
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(columnName) + " " + property.RawDomain.GetSqlTypeString(this) + " NULL");
		}

		internal virtual void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(property.ColumnName) + " " + property.RawDomain.GetSqlTypeString(this) + " " + SqlNotNull);
		}

		/// <summary>Fills the null values of a column with the property's default (or index null) value.</summary>
		internal virtual void AddSqlCommandUpdateNullValues(string tableName, VallaraProperty property, IList<string> sqlCommands)
		{
			object val = property.DefaultValue;
			if (val == null)
				val = property.RawDomain.GetIndexNullValue(this);
			if (val == null)
				return;
			string column = BracketName(property.ColumnName);
			sqlCommands.Add("UPDATE " + BracketName(tableName) + " SET " + column + " = " + property.RawDomain.FormatSqlValue(this, val) + " WHERE " + column + " IS NULL");
		}

		internal virtual void AddSqlCommandDeleteDefaultValue(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			string columnName = existingColumn != null ? existingColumn.Name : property.ColumnName;
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(columnName) + " DROP DEFAULT");
		}

		internal virtual void AddSqlCommandCreatePrimaryKey(VallaraCache cache, string tableName, VallaraBaseObject.Factory factory, IList<string> sqlCommands)
		{
			VallaraIndex pk = factory.PrimaryKey;
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ADD CONSTRAINT " + BracketName(cache.GetIndexName(pk, HasExtraColumns()))
				+ " PRIMARY KEY (" + pk.GetPropertiesString(this) + ")");
		}

		internal virtual void AddSqlCommandUpdatePrimaryKey(VallaraCache cache, string tableName, VallaraBaseObject.Factory factory, IndexSchema existingPK, IList<string> sqlCommands)
		{
			if (existingPK != null && !existingPK.DroppedByTableUpdate)
				AddSqlCommandDropPrimaryKey(tableName, existingPK, sqlCommands);
			AddSqlCommandCreatePrimaryKey(cache, tableName, factory, sqlCommands);
		}

		internal virtual void AddSqlCommandDropPrimaryKey(string tableName, IndexSchema existingPK, IList<string> sqlCommands)
		{
			sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " DROP CONSTRAINT " + BracketName(existingPK.Name));
		}

		internal virtual void AddSqlCommandDropIndex(string tableName, IndexSchema sqlIndex, IList<string> sqlCommands)
		{
			sqlCommands.Add("DROP INDEX " + BracketName(sqlIndex.Name) + " ON " + BracketName(tableName));
		}

		/// <summary>Replaces an index: drop (unless already dropped by the table update), then create.</summary>
		internal virtual void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, VallaraIndex index, VallaraCache cache, IList<string> sqlCommands)
		{
			if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
				AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
			sqlCommands.Add(index.GetSqlCreateString(this, cache));
		}

		/// <summary>Drops the indices (primary key included) that use a column, once each.</summary>
		protected void DropReferencingIndices(string tableName, ColumnSchema column, IList<string> sqlCommands)
		{
			if (column == null || column.Table == null)
				return;
			TableSchema table = column.Table;
			if (table.PrimaryKey != null && !table.PrimaryKey.DroppedByTableUpdate && table.PrimaryKey.Columns.Contains(column))
			{
				AddSqlCommandDropPrimaryKey(tableName, table.PrimaryKey, sqlCommands);
				table.PrimaryKey.DroppedByTableUpdate = true;
			}
			foreach (IndexSchema index in table.Indices)
			{
				if (index.DroppedByTableUpdate || !index.Columns.Contains(column))
					continue;
				AddSqlCommandDropIndex(tableName, index, sqlCommands);
				index.DroppedByTableUpdate = true;
			}
		}

		#endregion

		#region schema

		/// <summary>Reads the tables, columns and indices of the connection's database.</summary>
		public DbSchema ReadDbSchema(VallaraSqlConnection cnx)
		{
			DbSchema schema = CreateEmptyDatabaseSchema();
			schema.InitFromDb(cnx, cnx.ConnectionInfo.SchemaName, null);
			return schema;
		}

		/// <summary>The schema reader of the engine (information schema by default).</summary>
		protected internal virtual DbSchema CreateEmptyDatabaseSchema()
		{
			return new DbSchema();
		}

		/// <summary>Tables of a database.</summary>
		public class DbSchema
		{
			private readonly List<TableSchema> _tables = new List<TableSchema>();
			private readonly Dictionary<string, TableSchema> _tableByName = new Dictionary<string, TableSchema>(StringComparer.InvariantCultureIgnoreCase);

			public IList<TableSchema> Tables
			{
				get { return _tables; }
			}

			/// <summary>The table of that name (case ignored), or null.</summary>
			public TableSchema this[string tableName]
			{
				get
				{
					TableSchema table;
					return tableName != null && _tableByName.TryGetValue(tableName, out table) ? table : null;
				}
			}

			protected internal void AddTable(TableSchema table)
			{
				_tables.Add(table);
				_tableByName[table.Name] = table;
			}

			/// <summary>
			/// Reads the schema through INFORMATION_SCHEMA; filter keeps the tables whose name
			/// contains it.
			/// </summary>
			internal virtual void InitFromDb(VallaraSqlConnection cnx, string schemaName, string filter)
			{
				PrinoraSqlDialect dialect = cnx.Dialect;
				List<ColumnSchema> undefined = new List<ColumnSchema>();
				using (IDbCommand command = cnx.Connection.CreateCommand())
				{
					command.CommandText = "SELECT TABLE_NAME, COLUMN_NAME, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE"
						+ " FROM INFORMATION_SCHEMA.COLUMNS";
					if (!string.IsNullOrEmpty(schemaName))
					{
						IDbDataParameter parameter = command.CreateParameter();
						parameter.ParameterName = dialect.GetParameterString(0, null, VallaraSqlConnection.ParameterUsageEnum.Define);
						parameter.Value = schemaName;
						command.Parameters.Add(parameter);
						command.CommandText += " WHERE TABLE_SCHEMA = " + parameter.ParameterName;
					}
					command.CommandText += " ORDER BY TABLE_NAME, ORDINAL_POSITION";
					using (IDataReader reader = command.ExecuteReader())
					{
						TableSchema table = null;
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							if (filter != null && !tableName.Contains(filter))
								continue;
							if (table == null || table.Name != tableName)
							{
								table = new TableSchema(tableName);
								AddTable(table);
							}
							ColumnSchema column = new ColumnSchema(reader.GetString(1));
							table.AddColumn(column);
							column.IsNullable = string.Equals(reader.GetString(2), "YES", StringComparison.InvariantCultureIgnoreCase);
							string type = reader.GetString(3).ToLowerInvariant();
							if (!reader.IsDBNull(4))
								column.MaxLength = (int)Math.Min(int.MaxValue, Convert.ToInt64(reader.GetValue(4)));
							if (!reader.IsDBNull(5))
								column.DecimalPrecision = Convert.ToInt32(reader.GetValue(5));
							if (!reader.IsDBNull(6))
								column.DecimalScale = Convert.ToInt32(reader.GetValue(6));
							column.DataType = _typeOfSqlType(type);
							if (column.DataType == null)
								undefined.Add(column);
						}
					}
				}
				foreach (ColumnSchema column in undefined)
					OldColumnDataTypeRetrieval(cnx, column);
			}

			private static Type _typeOfSqlType(string type)
			{
				switch (type)
				{
					case "char":
					case "varchar":
					case "nchar":
					case "nvarchar":
					case "text":
					case "ntext":
					case "character varying":
						return typeof(string);
					case "tinyint":
						return typeof(byte);
					case "smallint":
						return typeof(short);
					case "int":
					case "integer":
						return typeof(int);
					case "bigint":
						return typeof(long);
					case "decimal":
					case "numeric":
						return typeof(decimal);
					case "real":
					case "float":
					case "double":
					case "double precision":
						return typeof(double);
					case "date":
					case "datetime":
					case "timestamp":
						return typeof(System.DateTime);
					case "bit":
					case "boolean":
						return typeof(bool);
					case "binary":
					case "varbinary":
					case "blob":
					case "image":
						return typeof(byte[]);
					case "uniqueidentifier":
						return typeof(Guid);
					default:
						return null;
				}
			}

			/// <summary>
			/// Finds the type of a column the schema query could not tell, from the type the driver
			/// gives for an empty select of that column.
			/// </summary>
			protected internal void OldColumnDataTypeRetrieval(VallaraSqlConnection cnx, ColumnSchema column)
			{
				PrinoraSqlDialect dialect = cnx.Dialect;
				string sql = "SELECT " + dialect.BracketName(column.Name) + " FROM " + dialect.BracketName(column.Table.Name) + " WHERE 1 = 0";
				using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
				{
					column.DataType = rs.GetFieldType(0);
				}
			}
		}

		/// <summary>Columns, primary key and indices of a table.</summary>
		public class TableSchema
		{
			private readonly string _name;
			private readonly List<ColumnSchema> _columns = new List<ColumnSchema>();
			private readonly List<IndexSchema> _indices = new List<IndexSchema>();
			private IndexSchema _primaryKey;

			public TableSchema(string name)
			{
				_name = name;
			}

			public string Name
			{
				get { return _name; }
			}

			public IList<ColumnSchema> Columns
			{
				get { return _columns; }
			}

			public IList<IndexSchema> Indices
			{
				get { return _indices; }
			}

			public IndexSchema PrimaryKey
			{
				get { return _primaryKey; }
				set
				{
					_primaryKey = value;
					if (value != null)
						value.Table = this;
				}
			}

			/// <summary>The column of that name (case ignored), or null.</summary>
			public ColumnSchema this[string columnName]
			{
				get
				{
					foreach (ColumnSchema column in _columns)
						if (string.Equals(column.Name, columnName, StringComparison.InvariantCultureIgnoreCase))
							return column;
					return null;
				}
			}

			public void AddColumn(ColumnSchema column)
			{
				column.Table = this;
				_columns.Add(column);
			}

			public void AddIndex(IndexSchema index)
			{
				index.Table = this;
				_indices.Add(index);
			}

			/// <summary>The index of that name (case ignored), or null.</summary>
			public IndexSchema GetIndex(string indexName)
			{
				foreach (IndexSchema index in _indices)
					if (string.Equals(index.Name, indexName, StringComparison.InvariantCultureIgnoreCase))
						return index;
				return null;
			}

			/// <summary>
			/// Schedules the indices that use a column to be dropped and created again (around a
			/// change of the column): the index schemas go to indicesToDelete, the model's indices
			/// to indicesToCreate.
			/// </summary>
			internal void RecreateReferencingIndices(VallaraCache cache, VallaraBaseObject.Factory factory, ColumnSchema column,
				IList<IndexSchema> indicesToDelete, IList<VallaraIndex> indicesToCreate)
			{
				bool extraColumns = cache.ConnectionInfo.Dialect.HasExtraColumns();
				List<IndexSchema> all = new List<IndexSchema>(_indices);
				if (_primaryKey != null)
					all.Add(_primaryKey);
				foreach (IndexSchema sqlIndex in all)
				{
					if (!sqlIndex.Columns.Contains(column))
						continue;
					if (!indicesToDelete.Contains(sqlIndex))
						indicesToDelete.Add(sqlIndex);
					foreach (VallaraIndex index in factory.Indices)
					{
						bool same = sqlIndex == _primaryKey ? index.IsPrimaryKey
							: string.Equals(cache.GetIndexName(index, extraColumns), sqlIndex.Name, StringComparison.InvariantCultureIgnoreCase);
						if (same && !indicesToCreate.Contains(index))
							indicesToCreate.Add(index);
					}
				}
			}

			public override string ToString()
			{
				return _name;
			}
		}

		/// <summary>What the schema readers say of a column's kind; gives the column its Domain.</summary>
		public enum DomainKind
		{
			Boolean,
			Byte,
			Integer,
			Number,
			Decimal,
			Name,
			UrlPath,
			Memo,
			Xml,
			Identifier,
			Timestamp,
			Bytes,
		}

		/// <summary>A column of a table as read from the database.</summary>
		public class ColumnSchema
		{
			private readonly string _name;
			private DomainKind? _kind;
			private VallaraDomain _domain;

			public ColumnSchema(string name)
			{
				_name = name;
			}

			public string Name
			{
				get { return _name; }
			}

			public TableSchema Table { get; internal set; }

			public bool? IsNullable { get; set; }

			public Type DataType { get; set; }

			public int? MaxLength { get; set; }

			public int? DecimalPrecision { get; set; }

			public int? DecimalScale { get; set; }

			public virtual bool HasDefaultValue
			{
				get { return false; }
			}

			/// <summary>Set once the upgrade has dropped the column.</summary>
			public bool DroppedByTableUpdate { get; set; }

			/// <summary>Whether the column's nullability is the one the property needs.</summary>
			internal bool NullableFlagIsUpToDate(PrinoraSqlDialect dialect, VallaraProperty property)
			{
				if (!IsNullable.HasValue || !dialect.SupportNullableAttribute)
					return true;
				return IsNullable.Value == (property.SqlColumnIsNullable || dialect.ForceNullableFlag(property));
			}

			public void SetDomain(DomainKind kind)
			{
				_kind = kind;
				_domain = null;
			}

			/// <summary>Domain of a property mapped on this column.</summary>
			public VallaraDomain Domain
			{
				get
				{
					if (_domain == null)
						_domain = _makeDomain();
					return _domain;
				}
			}

			private VallaraDomain _makeDomain()
			{
				DomainKind kind;
				if (_kind.HasValue)
					kind = _kind.Value;
				else if (DataType == typeof(string))
					kind = DomainKind.Name;
				else if (DataType == typeof(System.DateTime))
					kind = DomainKind.Timestamp;
				else
					kind = DomainKind.Number;
				// A column of unknown nullability is taken as nullable.
				bool nullable = IsNullable ?? true;
				switch (kind)
				{
					case DomainKind.Memo:
						return VallaraMemo.Domain.Make(nullable);
					case DomainKind.Xml:
						return VallaraXmlDocument.DefaultDomain;
					case DomainKind.Timestamp:
						return VallaraTimestamp.DefaultDomain;
					case DomainKind.Name:
					case DomainKind.UrlPath:
						if (MaxLength.HasValue && MaxLength.Value > 0)
							return VallaraString.Domain.Make(MaxLength.Value, nullable);
						return VallaraMemo.Domain.Make(nullable);
					default:
						if (DataType == null)
							return null;
						if (DataType == typeof(byte) || DataType == typeof(short) || DataType == typeof(int) || DataType == typeof(long))
							return VallaraInteger.Domain.MakeDomain(DataType, long.MinValue, long.MaxValue, nullable);
						// Nullable domains of other value types are registered under "<type>?".
						VallaraDomain domain = nullable && DataType.IsValueType ? VallaraDomain.Lookup(DataType.FullName + "?") : null;
						return domain ?? VallaraDomain.ForType(DataType);
				}
			}

			public override string ToString()
			{
				return (Table == null ? "" : Table.Name + ".") + _name + " " + DataType;
			}
		}

		/// <summary>An index (or the primary key) of a table as read from the database.</summary>
		public class IndexSchema
		{
			private readonly string _name;
			private readonly bool _isUnique;
			private readonly List<ColumnSchema> _columns = new List<ColumnSchema>();

			public IndexSchema(string name, bool isUnique)
			{
				_name = name;
				_isUnique = isUnique;
			}

			public string Name
			{
				get { return _name; }
			}

			public bool IsUnique
			{
				get { return _isUnique; }
			}

			public TableSchema Table { get; internal set; }

			public IList<ColumnSchema> Columns
			{
				get { return _columns; }
			}

			/// <summary>Set once the upgrade has dropped the index, so it is not dropped twice.</summary>
			public bool DroppedByTableUpdate { get; set; }

			public bool IsPrimaryKey
			{
				get { return Table != null && Table.PrimaryKey == this; }
			}

			/// <summary>Whether the index has the columns (in order) and uniqueness of the model's index.</summary>
			internal bool MatchesIndex(PrinoraSqlDialect dialect, VallaraIndex index)
			{
				if (!index.IsPrimaryKey && dialect.AllowsUniqueIndex() && index.IsUnique != _isUnique)
					return false;
				StringBuilder sb = new StringBuilder();
				foreach (ColumnSchema column in _columns)
				{
					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(dialect.BracketName(column.Name));
				}
				return string.Equals(sb.ToString(), index.GetPropertiesString(dialect), StringComparison.InvariantCultureIgnoreCase);
			}

			public void AddColumn(ColumnSchema column)
			{
				_columns.Add(column);
			}

			public override string ToString()
			{
				return _name + (_isUnique ? " (unique)" : "");
			}
		}

		#endregion
	}
}
