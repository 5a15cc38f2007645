/*
 * Wraps one concrete SQL dialect, chosen from a keyword, behind the PrinoraSqlDialect type. It
 * forwards every overridden member to that dialect except Url, Login and Password.
 * CreateDialectWrapper is the only way to build one: it runs the private constructor with the
 * dialect name, then its object initializer asks _createDialect for the inner dialect and stores
 * the login, password and URL. From then on the wrapper answers the credentials and URL itself.
 * Type names, literal formatting, parameter filling, result reading, schema upgrade commands,
 * snapshots and connection handling all go to _dialect. The wrapper keeps no other state, and
 * _dialect is not reassigned after creation.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Xml;

using Valdera.Kernel.Meta;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql
{
	/// <summary>
	/// Enveloppe l'objet PrinoraSqlDialect et lui délègue toutes les opérations.
	/// </summary>
	public class PrinoraDialectWrapper : PrinoraSqlDialect
	{
		/// <summary>
		/// Set once by CreateDialectWrapper's object initializer and never reassigned in this
		/// class. It is null only between the constructor chain and that assignment. Every forward
		/// below except GetStringComparisonType dereferences it without a check.
		/// </summary>
		private PrinoraSqlDialect	_dialect;

		#region construction / destruction

		// Constructor is private, use CreateDialectWrapper instead to create a dialect wrapper
		/// <summary>
		/// constructeur
		/// </summary>
		private PrinoraDialectWrapper(String name) : base(name)
		{
		}

		/// <summary>
		/// Maps a dialect keyword to a concrete dialect instance. Matching ignores case under the
		/// invariant culture, so "SqlServer", "SQLSERVER" and "sqlserver" all give the same result.
		/// A null dialectStr throws NullReferenceException on the first Equals call, and any
		/// unknown keyword throws VallaraException naming it.
		/// </summary>
		private static PrinoraSqlDialect _createDialect(String dialectStr, String dialectName)
		{
			PrinoraSqlDialect dialect;
			// "sqlserver" and "sqlserver2005" are two names for the same dialect: both build
			// PrinoraSqlServerDialect with the same arguments, so adding a SQL Server variant means
			// changing this condition or adding a new branch.
			if (dialectStr.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase) || dialectStr.Equals("sqlserver2005", StringComparison.InvariantCultureIgnoreCase))
			{
				dialect = new PrinoraSqlServerDialect(dialectName, false);
			}
			else if (dialectStr.Equals("mysql", StringComparison.InvariantCultureIgnoreCase))
			{
				dialect = new PrinoraMySqlDialect(dialectName);
			}
			else if (dialectStr.Equals("oracle", StringComparison.InvariantCultureIgnoreCase))
			{
				// Each of the first three branches builds a fresh instance per call, so two
				// wrappers created from "oracle" hold separate inner dialects.
				dialect = new VallaraOracleDialect(dialectName);
			}
			else if (dialectStr.Equals("azure", StringComparison.InvariantCultureIgnoreCase))
			{
				// Unlike the other branches, the Azure dialect comes from the shared
				// PrinoraSqlDriversManager instance, and dialectName is not passed to it. The inner
				// dialect's own name can therefore differ from the wrapper's name.
				dialect = (PrinoraSqlDialect)PrinoraSqlDriversManager.Instance.Azure.GetDialect();
			}
			else
			{
				// Example: dialectStr "postgres" misses every comparison and raises "Invalid
				// dialect : postgres". Because the base constructor has already run by then, the
				// half-built wrapper is simply dropped as the exception leaves
				// CreateDialectWrapper.
				throw new VallaraException(string.Format("Invalid dialect : {0}", dialectStr));
			}
			// Every path that reaches this return has assigned dialect in one of the branches
			// above; the only other path throws.
			return dialect;
		}

		/// <summary>
		/// Crée un dialect (Wrapper) à partir d'un dialect, d'un login et d'un mot de passe
		/// </summary>
		/// <param name="dialectStr">Le type de dialect (sqlserver, sqlserver2005, mysql, oracle ou azure).</param>
		/// <param name="dialectName">Nom du dialect</param>
		/// <param name="login">Login de connexion à la base de données</param>
		/// <param name="password">Mot de passe de connexion à la base de données</param>
		/// <param name="dbUrl">L'Url de la base de données (à laquelle on se connecte)</param>
		public static PrinoraDialectWrapper CreateDialectWrapper(
			String dialectStr, String dialectName, String login, String password, String dbUrl)
		{
			// on gére les différents dialects
			return new PrinoraDialectWrapper (dialectName)
				{
					_dialect = _createDialect(dialectStr, dialectName),
					_login = login,
					_password = password,
					_url = dbUrl
				};
		}

		#endregion

		#region méthodes de PrinoraSqlDialect

		/// <summary>
		/// Le vrai dialect
		/// </summary>
		public PrinoraSqlDialect InnerDialect
		{
			// Gives direct access to the concrete dialect, for callers that need dialect-specific
			// members beyond PrinoraSqlDialect.
			get { return _dialect; }
		}


		/// <exclude/>
		private String _url;

		/// <summary>
		/// L'Url de la base de données (à laquelle on se connecte)
		/// </summary>
		public override string Url
		{
			// Returns the dbUrl given to CreateDialectWrapper. The inner dialect's own Url is
			// never consulted, so the two can differ.
			get { return _url; }
		}

		/// <exclude/>
		private String _login;

		/// <summary>
		/// Login de connexion à la base de données
		/// </summary>
		public override string Login
		{
			// Returns the stored login, not anything from the inner dialect.
			get { return _login; }
		}

		/// <exclude/>
		private String _password;

		/// <summary>
		/// Mot de passe de connexion à la base de données
		/// </summary>
		public override string Password
		{
			// Returns the stored password as given. It is not passed into the inner dialect by the
			// wrapper.
			get { return _password; }
		}

		/// <summary>
		/// Create a database.
		/// </summary>
		/// <param name="serverName">The name of the database server</param>
		/// <param name="dbName">The name of the database being created</param>
		/// <param name="adminLogin">The login of an administrator</param>
		/// <param name="adminPwd">The administrator's password</param>
		public override String CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd)
		{
			// This four-argument overload forwards directly instead of calling the five-argument
			// one further down. How the two overloads relate is therefore decided by the inner
			// dialect alone.
			return _dialect.CreateDataBase(serverName, dbName, adminLogin, adminPwd);
		}

		/// <summary>
		/// Every member from here on only forwards to the inner dialect. This keeps the wrapper's
		/// behaviour identical to the dialect picked in CreateDialectWrapper, and any new abstract
		/// or virtual member of PrinoraSqlDialect needs a matching forward here, or the base
		/// implementation runs instead of the chosen dialect's.
		/// </summary>
		internal override object ConvertGuidValue(object obj)
		{
			return _dialect.ConvertGuidValue(obj);
		}

		/// <summary>
		/// Create a table
		/// </summary>
		/// <remarks>
		/// Unlike most other methods, this one does not return the SQL structures to create 
		/// but rather executes them.
		/// </remarks>
		/// <param name="cnx">An open SQL Connection</param>
		/// <param name="tableName">The name of the table to create</param>
		public override void CreateTable(VallaraSqlConnection cnx, string tableName)
		{
			// The wrapper adds no transaction, retry or error handling around the call. Exceptions
			// from the inner dialect reach the caller unchanged, here and in every other forward.
			_dialect.CreateTable(cnx, tableName);
		}

		/// <summary>
		/// The lists and the dictionary are passed as the same references. Whatever the inner
		/// dialect adds to or removes from them is what the caller sees afterwards; the wrapper
		/// neither copies nor inspects them.
		/// </summary>
		internal override void VerifyTable(
			VallaraCache cache,
			VallaraBaseObject.Factory factory,
			String tableName,
			TableSchema schema,
			IList<VallaraProperty> columnsToCreate,
			IDictionary<ColumnSchema, PrinoraSqlSchemaUpgrader.ColumnFullDefinition> columnsToUpdate,
			IList<ColumnSchema> columnsToDelete,
			IList<PrinoraSqlSchemaUpgrader.ColumnFullDefinition> outOfDateNullable,
			IList<VallaraIndex> indicesToCreate,
			IList<IndexSchema> indicesToUpdate,
			IList<IndexSchema> indicesToDelete)
		{
			_dialect.VerifyTable(cache, factory, tableName, schema, columnsToCreate, columnsToUpdate, columnsToDelete, outOfDateNullable, indicesToCreate, indicesToUpdate, indicesToDelete);
		}

		public override String UnBracketName(String bracketName)
		{
			return _dialect.UnBracketName(bracketName);
		}

		/// <summary>
		/// ToDbGuid and FromDbGuid both reach the same inner dialect, so the conversion to and from
		/// the stored form comes from one implementation.
		/// </summary>
		public override Guid ToDbGuid(Guid guid)
		{
			return _dialect.ToDbGuid(guid);
		}

		/// <summary>
		/// Appends to the caller's sqlCommands list; the wrapper itself executes nothing here.
		/// </summary>
		internal override void AddSqlCommandUpdateNullValues(string tableName, VallaraProperty property, IList<String> sqlCommands)
		{
			_dialect.AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);
		}

		/// <summary>
		/// The name and connectionInfo go to the inner dialect as given. The wrapper's stored
		/// login, password and URL are not merged into them.
		/// </summary>
		public override ConnectionStringSettings BuildConnectionStringSettings(string name, PrinoraSqlConnectionInfo connectionInfo)
		{
			return _dialect.BuildConnectionStringSettings(name, connectionInfo);
		}
		
		protected internal override bool CloseConnectionsOnRelease(VallaraSqlConnection connection)
		{
			return _dialect.CloseConnectionsOnRelease(connection);
		}
		
		/// <summary>
		/// CreateSnapShot, DropSnapShot and RestoreSnapShot all forward to the same inner dialect.
		/// A snapshot name created through this wrapper is therefore later dropped or restored by
		/// the same implementation.
		/// </summary>
		internal override void CreateSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			_dialect.CreateSnapShot(cnx, snapName);
		}
		
		internal override void DropSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			_dialect.DropSnapShot(cnx, snapName);
		}

		/// <summary>
		/// The specialCommand text is passed on without parsing or validation by the wrapper.
		/// </summary>
		internal override void ExecuteSpecialCommand(VallaraSqlConnection connection, string specialCommand)
		{
			_dialect.ExecuteSpecialCommand(connection, specialCommand);
		}
		
		/// <summary>
		/// Fill* members configure the caller's parameter object in place. Any type or size
		/// settings made by the inner dialect are visible on that instance after the call.
		/// </summary>
		public override void FillGuidParameter(System.Data.IDbDataParameter parameter)
		{
			_dialect.FillGuidParameter(parameter);
		}
		
		public override void FillTimeParameter(System.Data.IDbDataParameter parameter)
		{
			_dialect.FillTimeParameter(parameter);
		}
		
		protected internal override bool ForceNullableFlag(VallaraProperty property)
		{
			return _dialect.ForceNullableFlag(property);
		}
		
		public override string FormatDuration(VallaraDuration duration)
		{
			return _dialect.FormatDuration(duration);
		}
		
		/// <summary>
		/// Format* members return SQL literal text built by the inner dialect. The wrapper adds no
		/// quoting or escaping of its own.
		/// </summary>
		public override string FormatGuid(object guid)
		{
			return _dialect.FormatGuid(guid);
		}
		
		public override string FormatXmlDocument(object document)
		{
			return _dialect.FormatXmlDocument(document);
		}
		
		public override Guid FromDbGuid(Guid dbGuid)
		{
			return _dialect.FromDbGuid(dbGuid);
		}

		/// <summary>
		/// GetPrefixForUrl and GetArgsForUrl come from the inner dialect, while Url returns the
		/// stored dbUrl. Nothing here checks that they agree.
		/// </summary>
		internal override string GetArgsForUrl()
		{
			return _dialect.GetArgsForUrl();
		}
		
		public override VallaraDuration GetDuration(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetDuration(rs, colIndex);
		}
		
		/// <summary>
		/// Result readers pass colIndex through unchanged. Index base and bounds are whatever the
		/// inner dialect and the result set accept.
		/// </summary>
		public override Guid GetGuidValue(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetGuidValue(rs, colIndex);
		}

		internal override string GetOptimizedCount(VallaraBaseObject.Factory factory, string tableName)
		{
			return _dialect.GetOptimizedCount(factory, tableName);
		}
		
		internal override string GetPrefixForUrl()
		{
			return _dialect.GetPrefixForUrl();
		}

		/// <summary>
		/// The clause text here and the PlaceLimitClauseAtTheEndOfQuery flag further down are both
		/// answered by the same inner dialect.
		/// </summary>
		protected internal override string GetSelectLimitClause(long limit)
		{
			return _dialect.GetSelectLimitClause(limit);
		}

		/// <summary>
		/// Two GetSqlFromClause overloads take string arrays and two take a single table name. Each
		/// is forwarded separately so that none falls back to the base version.
		/// </summary>
		internal override string GetSqlFromClause(bool useDistributedCache, string[] subTableNames)
		{
			return _dialect.GetSqlFromClause(useDistributedCache, subTableNames);
		}

		internal override string GetSqlFromClause(bool useDistributedCache, string[] subTableNames, bool withlock)
		{
			return _dialect.GetSqlFromClause(useDistributedCache, subTableNames, withlock);
		}

		internal override string GetSqlQueryString(
			string selectClause, string fromClause, string whereClause, string orderByClause, long firstRow, long maxRows)
		{
			// firstRow and maxRows reach the inner dialect untouched. The paging SQL, and how
			// AllowPaging bears on it, is decided there.
			return _dialect.GetSqlQueryString(selectClause, fromClause, whereClause, orderByClause, firstRow, maxRows);
		}

		internal override StringComparisonTypeEnum GetStringComparisonType()
		{
			// This is the only member that guards against a null _dialect. It returns NotSet
			// instead of throwing when the field is still unset, which is the case before
			// CreateDialectWrapper's initializer has assigned it.
			if (_dialect == null)
			{
				return StringComparisonTypeEnum.NotSet;
			}
			return _dialect.GetStringComparisonType();
		}

		public override string GetUrl(string serverName, string databaseName)
		{
			return _dialect.GetUrl(serverName, databaseName);
		}

		public override bool IsSystemTable(string tablename)
		{
			return _dialect.IsSystemTable(tablename);
		}

		public override bool? ParseBoolean(string str)
		{
			// The result is a nullable bool, so a null from the inner dialect reaches the caller
			// as null.
			return _dialect.ParseBoolean(str);
		}

		protected internal override bool PlaceLimitClauseAtTheEndOfQuery
		{
			get { return _dialect.PlaceLimitClauseAtTheEndOfQuery; }
		}
		
		/// <summary>
		/// Put* members write the value into the caller's parameter through the inner dialect. The
		/// wrapper neither converts the value nor checks it for null.
		/// </summary>
		public override void PutDuration(VallaraDuration val, System.Data.IDbDataParameter parameter)
		{
			_dialect.PutDuration(val, parameter);
		}
		
		public override void PutGuid(Object guid, System.Data.IDbDataParameter parameter)
		{
			_dialect.PutGuid(guid, parameter);
		}
		
		public override void PutTime(VallaraTime time, System.Data.IDbDataParameter parameter)
		{
			_dialect.PutTime(time, parameter);
		}
		
		public override void PutTimestamp(VallaraTimestamp val, System.Data.IDbDataParameter parameter)
		{
			_dialect.PutTimestamp(val, parameter);
		}
		
		public override System.Collections.IEnumerable Query(VallaraSqlConnection cnx, VallaraBaseObject.Factory factory)
		{
			// Returns the inner dialect's enumerable as is. If that sequence is lazy, its work
			// runs when the caller enumerates it, not during this call.
			return _dialect.Query(cnx, factory);
		}
		
		protected internal override int ReadBizlogMetaVersionFromDb(VallaraCache cache, VallaraSqlConnection connection)
		{
			return _dialect.ReadBizlogMetaVersionFromDb(cache, connection);
		}
		
		protected internal override int ReadFrameworkMetaVersionFromDb(VallaraCache cache, VallaraSqlConnection connection)
		{
			return _dialect.ReadFrameworkMetaVersionFromDb(cache, connection);
		}

		/// <summary>
		/// The connection sequence is handed over without being enumerated here, so the inner
		/// dialect alone decides when and whether to walk it.
		/// </summary>
		internal override void ReleaseConnections(IEnumerable<VallaraSqlConnection> connections)
		{
			_dialect.ReleaseConnections(connections);
		}
		
		internal override void RestoreSnapShot(VallaraSqlConnection cnx, string snapName)
		{
			_dialect.RestoreSnapShot(cnx, snapName);
		}

		/// <summary>
		/// The result, an Exception or null, is returned rather than thrown, exactly as the inner
		/// dialect produced it.
		/// </summary>
		protected internal override Exception TestConnection(VallaraSqlConnection connection)
		{
			return _dialect.TestConnection(connection);
		}

		#endregion

		#region Méthodes de PrinoraSqlDialect
		
		/// <summary>
		/// The schema upgrade builders from here on append statements to the caller's sqlCommands
		/// list through the inner dialect. The caller keeps the list and executes it afterwards in
		/// the order appended.
		/// </summary>
		internal override void AddSqlCommandAddColumn(string tableName, VallaraProperty property, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandAddColumn(tableName, property, sqlCommands);
		}
		
		internal override void AddSqlCommandChangeColumnType(string tableName, VallaraProperty property, ColumnSchema currentColumnSchema, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandChangeColumnType(tableName, property, currentColumnSchema, sqlCommands);
		}
		
		protected internal override DbSchema CreateEmptyDatabaseSchema()
		{
			return _dialect.CreateEmptyDatabaseSchema();
		}
		
		internal override void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandSetColumnAsNullable(tableName, property, existingColumn, sqlCommands);
		}
		
		internal override void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandSetColumnAsNotNullable(tableName, property, existingColumn, sqlCommands);
		}
		
		internal override void AddSqlCommandDeleteDefaultValue(string tableName, VallaraProperty property, ColumnSchema existingColumn, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandDeleteDefaultValue(tableName, property, existingColumn, sqlCommands);
		}
		
		internal override void AddSqlCommandCreatePrimaryKey(VallaraCache cache, string tableName, VallaraBaseObject.Factory factory, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandCreatePrimaryKey(cache, tableName, factory, sqlCommands);
		}
		
		internal override void AddSqlCommandDropIndex(string tableName, IndexSchema sqlIndex, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
		}
		
		internal override void AddSqlCommandDropPrimaryKey(string tableName, IndexSchema existingPK, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandDropPrimaryKey(tableName, existingPK, sqlCommands);
		}
		
		internal override void AddSqlCommandRemoveColumn(string tableName, ColumnSchema column, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandRemoveColumn(tableName, column, sqlCommands);
		}
		
		internal override void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, VallaraIndex index, VallaraCache cache, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandUpdateIndex(tableName, sqlIndex, index, cache, sqlCommands);
		}
		
		internal override void AddSqlCommandUpdatePrimaryKey(VallaraCache cache, string tableName, VallaraBaseObject.Factory factory, IndexSchema existingPK, IList<string> sqlCommands)
		{
			_dialect.AddSqlCommandUpdatePrimaryKey(cache, tableName, factory, existingPK, sqlCommands);
		}
		
		public override bool AllowsExternalTriggers
		{
			get { return _dialect.AllowsExternalTriggers; }
		}
		
		public override bool AllowsUniqueIndex()
		{
			return _dialect.AllowsUniqueIndex();
		}
		
		/// <summary>
		/// Type name strings such as this one are read from the inner dialect on every access; the
		/// wrapper caches none of them.
		/// </summary>
		public override string BooleanTypeString
		{
			get { return _dialect.BooleanTypeString; }
		}
		
		public override string BracketName(string name)
		{
			return _dialect.BracketName(name);
		}
		
		public override string ByteArrayTypeString
		{
			get { return _dialect.ByteArrayTypeString; }
		}
		
		public override string ByteTypeString
		{
			get { return _dialect.ByteTypeString; }
		}
		
		public override string CountString
		{
			get { return _dialect.CountString; }
		}
		
		/// <summary>
		/// This five-argument overload is reached only when called directly; the four-argument
		/// forward above does not route through it.
		/// </summary>
		public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
		{
			return _dialect.CreateDataBase(serverName, dbName, adminLogin, adminPwd, errorIfExists);
		}
		
		public override string DateTypeString
		{
			get { return _dialect.DateTypeString; }
		}
		
		public override string DriverName
		{
			get { return _dialect.DriverName; }
		}
		
		public override void FillBooleanParameter(IDbDataParameter parameter)
		{
			_dialect.FillBooleanParameter(parameter);
		}
		
		public override void FillBytesParameter(IDbDataParameter parameter)
		{
			_dialect.FillBytesParameter(parameter);
		}
		
		public override void FillDateParameter(IDbDataParameter parameter)
		{
			_dialect.FillDateParameter(parameter);
		}
		
		protected internal override void FillStringParameter(IDbDataParameter parameter, VallaraString.Domain domain)
		{
			_dialect.FillStringParameter(parameter, domain);
		}

		public override string FormatBoolean(object val)
		{
			return _dialect.FormatBoolean(val);
		}
		
		public override string FormatBytes(byte[] bytes)
		{
			return _dialect.FormatBytes(bytes);
		}
		
		public override string FormatDate(VallaraDate date)
		{
			return _dialect.FormatDate(date);
		}

		public override string FormatString(string val)
		{
			return _dialect.FormatString(val);
		}

		public override string FormatTimestamp(VallaraTimestamp val)
		{
			return _dialect.FormatTimestamp(val);
		}
		
		public override string FullTableName(string name)
		{
			return _dialect.FullTableName(name);
		}
		
		public override bool GetBooleanValue(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetBooleanValue(rs, colIndex);
		}
		
		public override byte GetByte(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetByte(rs, index);
		}
		
		public override byte[] GetBytesValue(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetBytesValue(rs, colIndex);
		}
		
		public override VallaraDate GetDate(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetDate(rs, colIndex);
		}
		
		public override decimal GetDecimal(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetDecimal(rs, colIndex);
		}
		
		public override string GetDecimalTypeString(int precision, int scale)
		{
			return _dialect.GetDecimalTypeString(precision, scale);
		}
		
		public override double GetDouble(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetDouble(rs, colIndex);
		}
		
		public override int GetInt(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetInt(rs, index);
		}
		
		public override long GetLong(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetLong(rs, index);
		}
		
		public override string GetParameterString(int offset, VallaraDomain domain, VallaraSqlConnection.ParameterUsageEnum usage)
		{
			return _dialect.GetParameterString(offset, domain, usage);
		}
		
		public override string GetRealTypeString(Type javaType)
		{
			return _dialect.GetRealTypeString(javaType);
		}
		
		/// <summary>
		/// Still forwarded like every other member, so callers that use it despite the Obsolete
		/// marking get the inner dialect's value.
		/// </summary>
		[Obsolete("use GetByte instead")]
		public override sbyte GetSByte(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetSByte(rs, index);
		}
		
		public override short GetShort(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetShort(rs, index);
		}

		internal override string GetSqlFromClause(bool useDistributedCache, string tableName)
		{
			return _dialect.GetSqlFromClause(useDistributedCache,tableName);
		}
		
		internal override string GetSqlFromClause(bool useDistributedCache, string tableName, bool withlock)
		{
			return _dialect.GetSqlFromClause(useDistributedCache, tableName, withlock);
		}
		
		public override string GetSqlName(string name)
		{
			return _dialect.GetSqlName(name);
		}
			
		internal override string GetSqlSchemaColumnClause(string tableName)
		{
			return _dialect.GetSqlSchemaColumnClause(tableName);
		}

		public override string GetString(VallaraSqlResultSet rs, int colIndex)
		{
			return _dialect.GetString(rs, colIndex);
		}
		
		/// <summary>
		/// Returns the expression encoding the string function in 
		/// the native SQL dialect
		/// </summary>
		/// <param name="func"></param>
		/// <returns></returns>
		public override string GetStringFunction(PrinoraSqlDialect.StringFunctionEnum func)
		{
			return _dialect.GetStringFunction(func);
		}
		
		public override string GetStringTypeString(int maxLength)
		{
			return _dialect.GetStringTypeString(maxLength);
		}
		
		/// <summary>
		/// Both GetTableNames overloads go straight to the inner dialect. The schemaName variant is
		/// not routed through the one without it.
		/// </summary>
		public override string[] GetTableNames(VallaraSqlConnection cnx)
		{
			return _dialect.GetTableNames(cnx);
		}

		public override string[] GetTableNames(VallaraSqlConnection cnx, string schemaName)
		{
			return _dialect.GetTableNames(cnx, schemaName);
		}
		
		/// <summary>
		/// ExistSchema and CreateSchema are separate calls. A caller that checks first and then
		/// creates gets no locking from the wrapper between the two.
		/// </summary>
		public override bool ExistSchema(VallaraSqlConnection cnx, string schemaName)
		{
			return _dialect.ExistSchema(cnx, schemaName);
		}

		public override void CreateSchema(VallaraSqlConnection cnx, string schemaName)
		{
			_dialect.CreateSchema(cnx, schemaName);
		}

		/// <summary>
		/// Fills the caller's connectionInfo only. The wrapper's stored Url, Login and Password
		/// stay as set at creation, since nothing else assigns those fields.
		/// </summary>
		public override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
		{
			_dialect.ParseDatabaseUrl(databaseUrl, connectionInfo);
		}
		
		public override bool HandlesIndices
		{
			get { return _dialect.HandlesIndices; }
		}
		
		public override bool HasCustomDataColumns
		{
			get { return _dialect.HasCustomDataColumns; }
		}
		
		public override bool HasExtraColumns()
		{
			return _dialect.HasExtraColumns();
		}
		
		/// <summary>
		/// IndexNullDate and IndexNullString are object-typed values handed back from the inner
		/// dialect as is.
		/// </summary>
		public override object IndexNullDate
		{
			get { return _dialect.IndexNullDate; }
		}
		
		public override object IndexNullString
		{
			get { return _dialect.IndexNullString; }
		}
	
		/// <summary>
		/// Prepares cnx through the inner dialect. The wrapper keeps no reference to the connection
		/// afterwards.
		/// </summary>
		public override void InitConnection(VallaraSqlConnection cnx)
		{
			_dialect.InitConnection(cnx);
		}
		
		public override void InitCustomDataColumnDescriptors(VallaraSqlConnection sqlConnection, VallaraCache cache)
		{
			_dialect.InitCustomDataColumnDescriptors(sqlConnection, cache);
		}
		
		public override string IntegerTypeString
		{
			get { return _dialect.IntegerTypeString; }
		}
		
		public override bool IsNullValue(object val)
		{
			return _dialect.IsNullValue(val);
		}
		
		public override string LongTypeString
		{
			get { return _dialect.LongTypeString; }
		}
		
		public override string MemoTypeString
		{
			get { return _dialect.MemoTypeString; }
		}

		/// <summary>
		/// NeedsTimestampGmtConversion and NeedsTimestampGmtFormatting are separate properties of
		/// the inner dialect, so their values may differ.
		/// </summary>
		public override bool NeedsTimestampGmtConversion
		{
			get { return _dialect.NeedsTimestampGmtConversion; }
		}
		
		public override bool NeedsTimestampGmtFormatting
		{
			get { return _dialect.NeedsTimestampGmtFormatting; }
		}
		
		public override void PutBoolean(object val, IDbDataParameter parameter)
		{
			_dialect.PutBoolean(val, parameter);
		}
		
		public override void PutBytes(byte[] val, IDbDataParameter parameter)
		{
			_dialect.PutBytes(val, parameter);
		}
		
		public override void PutDate(VallaraDate val, IDbDataParameter parameter)
		{
			_dialect.PutDate(val, parameter);
		}
		
		public override void PutString(string val, IDbDataParameter parameter)
		{
			_dialect.PutString(val, parameter);
		}
		
		public override string ShortTypeString
		{
			get { return _dialect.ShortTypeString; }
		}
		
		public override bool SupportNullableAttribute
		{
			get { return _dialect.SupportNullableAttribute; }
		}
		
		public override bool SupportsTimeoutSettings
		{
			get { return _dialect.SupportsTimeoutSettings; }
		}
		
		public override string TextTypeString
		{
			get { return _dialect.TextTypeString; }
		}
		
		public override string TimestampTypeString
		{
			get { return _dialect.TimestampTypeString; }
		}
		
		/// <summary>
		/// Reports the inner dialect's text, not the name passed to the wrapper's constructor.
		/// </summary>
		public override string ToString()
		{
			return _dialect.ToString();
		}

		/// <summary>
		/// forceFix passes through unchanged; whether the column is altered or only checked is left
		/// to the inner dialect.
		/// </summary>
		protected internal override bool VerifyColumnType(ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
		{
			return _dialect.VerifyColumnType(dataColumn, propDomain, forceFix);
		}
		
		public override string XmlTypeString
		{
			get { return _dialect.XmlTypeString; }
		}
		
		public override void FillXmlDocumentParameter(IDbDataParameter parameter)
		{
			_dialect.FillXmlDocumentParameter(parameter);
		}
		
		public override XmlDocument GetXmlDocument(VallaraSqlResultSet rs, int index)
		{
			return _dialect.GetXmlDocument(rs, index);
		}
		
		public override void PutXmlDocument(XmlDocument document, IDbDataParameter parameter)
		{
			_dialect.PutXmlDocument(document, parameter);
		}

		#endregion

		#region Méthodes de PrinoraSqlDialectDescriptor

		/// <summary>
		/// Members from here on come from PrinoraSqlDialectDescriptor, and they too are forwarded
		/// unchanged to the inner dialect.
		/// </summary>
		public override IPrinoraDriver Driver
		{
			// For the azure keyword this is the driver of the dialect obtained from
			// PrinoraSqlDriversManager. For the other keywords it comes from the dialect built in
			// _createDialect.
			get { return _dialect.Driver; }
		}
		
		internal override string SingleLineCommentMark
		{
			get { return _dialect.SingleLineCommentMark; }
		}
			
		protected internal override bool SupportAlterColumn
		{
			get { return _dialect.SupportAlterColumn; }
		}
		
		public override bool SupportDbSort
		{
			get { return _dialect.SupportDbSort; }
		}
			
		protected internal override bool SupportEscalatedPrivileged
		{
			get { return _dialect.SupportEscalatedPrivileged; }
		}

		/// <summary>
		/// Read on each access from the inner dialect. The wrapper has no paging logic of its own
		/// alongside GetSqlQueryString.
		/// </summary>
		protected internal override bool AllowPaging
		{
			get { return _dialect.AllowPaging; }
		}

		public override string GuidTypeString
		{
			get { return _dialect.GuidTypeString; }
		}
		
		internal override bool HandlesDefaultValues
		{
			get { return _dialect.HandlesDefaultValues; }
		}
		
		/// <summary>
		/// The format string comes from the inner dialect, so timestamp text built with it follows
		/// that dialect's convention.
		/// </summary>
		internal override string TimestampFormat
		{
			get { return _dialect.TimestampFormat; }
		}
		#endregion
	}
}
