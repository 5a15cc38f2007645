/*
 * Holds the settings for reaching one database through a dialect, and caches what is read from it.
 * The constructors store the URL, login, password, optional schema name and table prefix, then
 * build the list of schema names. The first call to GetDbSchema reads the schema through the
 * dialect and keeps it for later calls. Table names are loaded once into an upper-cased table that
 * is guarded by its SyncRoot, and ResetTableNames empties it so the next lookup reloads.
 * GetFactoryFromSql takes a pooled connection and turns one table's columns, primary key and
 * indices into a factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
	using DateTime = System.DateTime;
	[DebuggerDisplay("ConnectionInfo {Url}")]
	public sealed class PrinoraSqlConnectionInfo
	{
		#region private fields
		private readonly PrinoraSqlDialect _dialect;
		private string _dbServer;
		private string _dbName;
		private readonly string _dbUrl;
		private readonly string _dbLogin;
		private readonly string _dbPassword;
		private PrinoraSqlDialect.DbSchema _dbSchema;
		private readonly string _dbSchemaName;
		private readonly string _tablePrefix;
		private VallaraHashtable _tableNames = new VallaraHashtable();
		private string[] _allSchemaNames;
		#endregion

		#region constructor
		public PrinoraSqlConnectionInfo(
			PrinoraSqlDialect dialect,
			string dbUrl, string dbLogin, string dbPassword)
			: this(dialect, dbUrl, dbLogin, dbPassword, null)
		{
		}
		public PrinoraSqlConnectionInfo(
			PrinoraSqlDialect dialect,
			string dbUrl, string dbLogin, string dbPassword,
			string tablePrefix)
			: this(dialect, dbUrl, dbLogin, dbPassword, null, tablePrefix)
		{
		}
		public PrinoraSqlConnectionInfo(
			PrinoraSqlDialect dialect,
			string dbUrl, string dbLogin, string dbPassword, string schemaName,
			string tablePrefix)
		{
			_dialect = dialect;
			_dbUrl = dbUrl;
			_dbLogin = dbLogin;
			_dbPassword = dbPassword;
			// An empty schema name is stored as null, so checks elsewhere only need to test
			// SchemaName for null.
			_dbSchemaName = (schemaName == string.Empty) ? null : schemaName;
			_tablePrefix = tablePrefix;
			// Runs after the schema name is stored because it reads SchemaName; with null it
			// leaves AllSchemaNames holding just the configured schema, or an empty array.
			SetAllSchemaNames(null);
		}
		#endregion

		#region public props
		public string TablePrefix
		{
			get { return _tablePrefix; }
		}
		internal bool UseDistributedCache
		{
			get { return _dialect.UseDistributedCache; }
		}
		#endregion

		public VallaraBaseObject.StubFactory GetFactoryFromSql(string tableName)
		{
			return this.GetFactoryFromSql(tableName, null);
		}

		public VallaraBaseObject.StubFactory GetFactoryFromSql(string tableName, IDynamicFactoryCreationHandler creationHandler)
		{
			using (var cnx = AllocDbConnection())
			{
				PrinoraSqlDialect.DbSchema dbSchema = GetDbSchema(cnx);
				VallaraBaseObject.StubFactory result = new VallaraBaseObject.StubFactory(tableName);
				// Strips a leading "schema." and then the table prefix, both case-insensitively:
				// schema "APP", prefix "T_" and name "app.T_ORDER" give "ORDER". The schema lookup
				// below still uses the full tableName.
				string tableWithoutSchemaName = tableName;
				if (SchemaName != null)
					if (tableWithoutSchemaName.StartsWith(SchemaName + ".", StringComparison.CurrentCultureIgnoreCase))
						tableWithoutSchemaName = tableWithoutSchemaName.Substring(SchemaName.Length + 1);
				if (!string.IsNullOrEmpty(TablePrefix))
					if (tableWithoutSchemaName.StartsWith(TablePrefix, StringComparison.CurrentCultureIgnoreCase))
						tableWithoutSchemaName = tableWithoutSchemaName.Substring(TablePrefix.Length);
				result.TableName = tableWithoutSchemaName;

				PrinoraSqlDialect.TableSchema sqlTable = dbSchema[tableName];

				foreach (PrinoraSqlDialect.ColumnSchema sqlColumn in sqlTable.Columns)
				{
					// A handler may supply its own property for a column. When there is no handler
					// or it returns null, a plain property is built from the column's name and
					// domain; the factory is passed to the constructor, so the local is not kept.
					VallaraProperty prop = null;
					if (creationHandler != null)
						prop = creationHandler.CreateProperty(result, sqlColumn);
					if (prop == null)
						prop = new VallaraProperty(result, sqlColumn.Name, sqlColumn.Domain);
				}

				PrinoraSqlDialect.IndexSchema pkSchema = sqlTable.PrimaryKey;
				List<VallaraProperty> pkProps = new List<VallaraProperty>();

				// Primary-key properties are found by column name, which relies on the loop above
				// having created a property for each column of the table.
				foreach (PrinoraSqlDialect.ColumnSchema sqlColumn in pkSchema.Columns)
				{
					pkProps.Add(result.GetPropertyByName(sqlColumn.Name));
				}

				result.MakePrimaryKey(pkProps.ToArray());

				// Each index is rebuilt from its columns in schema order and keeps its uniqueness
				// flag; the factory is passed to the constructor.
				foreach (PrinoraSqlDialect.IndexSchema indexSchema in sqlTable.Indices)
				{
					List<VallaraProperty> props = new List<VallaraProperty>();
					foreach (PrinoraSqlDialect.ColumnSchema sqlColumn in indexSchema.Columns)
					{
						props.Add(result.GetPropertyByName(sqlColumn.Name));
					}
					VallaraIndex newIndex = new VallaraIndex(result, indexSchema.Name, props.ToArray(),
													 indexSchema.IsUnique, true);
				}

				return result;
			}
		}

		#region public properties
		public string DbServer
		{
			get { return _dbServer; }
			set { _dbServer = value; }
		}
		public string DbName
		{
			get { return _dbName; }
			internal set { _dbName = value; }
		}
		public PrinoraSqlDialect Dialect
		{
			get { return _dialect; }
		}
		public string Url
		{
			get { return _dbUrl; }
		}
		public string Login
		{
			get { return _dbLogin; }
		}
		public string Password
		{
			get { return _dbPassword; }
		}
		public string SchemaName
		{
			get { return _dbSchemaName; }
		}
		public string[] AllSchemaNames
		{
			get { return _allSchemaNames; }
		}
		#endregion
		/// <summary>
		/// A null list falls back to the configured schema alone. A given list is copied as is when
		/// no schema is set or the list already contains it; otherwise the configured schema is put
		/// first, so schema "APP" with {"A","B"} gives {"APP","A","B"}.
		/// </summary>
		internal void SetAllSchemaNames(ICollection<string> arr)
		{
			if (arr == null)
			{
				if (SchemaName == null)
					_allSchemaNames = new string[0];
				else
					_allSchemaNames = new[] { SchemaName };
			}
			else if (SchemaName == null || (arr.Contains(SchemaName)))
			{
				_allSchemaNames = new string[arr.Count];
				arr.CopyTo(_allSchemaNames, 0);
			}
			else
			{
				_allSchemaNames = new string[arr.Count+1];
				_allSchemaNames[0] = SchemaName;
				arr.CopyTo(_allSchemaNames, 1);
			}
		}
		#region public methods

		public PrinoraSqlDialect.DbSchema GetDbSchema(VallaraSqlConnection connection)
		{
			// The schema is read only once per instance; later calls return the cached copy
			// whatever connection they pass. The logged duration is the difference of two DateTime
			// values.
			if (_dbSchema == null)
			{
				System.DateTime start = System.DateTime.Now;
				VallaraLog.Debug("READ_DB_SCHEMA(2) : Start reading the schema from Db");
				_dbSchema = _dialect.ReadDbSchema(connection);
				VallaraLog.Debug("READ_DB_SCHEMA(2) : Reading done, duration = " + (System.DateTime.Now - start));
			}

			return _dbSchema;
		}

		/// <summary>
		/// Hands back the exception thrown by the test instead of letting it escape, and returns
		/// null on success; the connection is closed in both cases before it is disposed.
		/// </summary>
		public Exception TestConnection()
		{
			using (var cnx = new VallaraSqlConnection(this))
			{
				try
				{
					cnx.TestConnection();
				}
				catch (Exception ex)
				{
					return ex;
				}
				finally
				{
					cnx.Close();
				}
			}
			return null;
		}
		#endregion

		#region static
		public static PrinoraSqlConnectionInfo NewDefaultServerConnectionInfo()
		{
			var serverDialect = VallaraCache.DatabaseDialect;
			var dialect = PrinoraSqlDialect.FindByName(serverDialect);
			var dbUrl = VallaraCache.DatabaseUrl;
			var dbSchema = VallaraCache.DatabaseSchema;
			var dbLogin = VallaraCache.DatabaseLogin;
			var dbPwd = VallaraCache.DatabasePassword;

			// The table prefix is passed as an empty string, which GetFactoryFromSql treats like
			// no prefix because it tests with IsNullOrEmpty.
			PrinoraSqlConnectionInfo cnxInfo = new PrinoraSqlConnectionInfo(dialect, dbUrl, dbLogin, dbPwd, dbSchema, "");

			return cnxInfo;
		}
		#endregion

		public VallaraSqlConnection AllocDbConnection()
		{
			// The shared pool decides whether an existing connection is reused for these settings.
			return VallaraSqlConnectionPool.Instance.AllocDbConnection(this);
		}
		public string PoolKey
		{
			get
			{
				// Joins the dialect name, server, database name, login and password with slashes;
				// DbServer and DbName are settable, so the key can change after construction.
				return Dialect.Name + "/" + DbServer + "/" + DbName + "/" + Login + "/" + Password;
			}
		}

		#region nested types

		public interface IDynamicFactoryCreationHandler
		{
			VallaraProperty CreateProperty(VallaraBaseObject.Factory factory, PrinoraSqlDialect.ColumnSchema sqlColumn);
		}
		#endregion

		/// <summary>
		/// Loads only while the table is empty, so callers must hold SyncRoot. Keys are upper-cased
		/// names, and values are the names as the dialect returned them.
		/// </summary>
		private void _loadTableNames(VallaraSqlConnection cnx)
		{
			if (_tableNames.Count > 0)
				return;
			var tableNames = _dialect.GetTableNames(cnx);
			for (int i = 0; i < tableNames.Length; i++)
			{
				string tableName = tableNames[i];
				_tableNames[tableName.ToUpper()] = tableName;
			}
		}

		/// <summary>
		/// The lookup ignores case because both the stored keys and the requested name are
		/// upper-cased.
		/// </summary>
		public bool HasTable(VallaraSqlConnection cnx, string name)
		{
			lock (_tableNames.SyncRoot)
			{
				_loadTableNames(cnx);
				return _tableNames.Contains(name.ToUpper());
			}

		}

		/// <summary>
		/// Once the table is cleared, the next lookup through any method below reloads the names
		/// from the database.
		/// </summary>
		internal void ResetTableNames()
		{
			lock (_tableNames.SyncRoot)
			{
				_tableNames.Clear();
			}
		}

		internal void AddTableName(VallaraSqlConnection cnx, string name)
		{
			lock (_tableNames.SyncRoot)
			{
				_loadTableNames(cnx);
				string tName = name.ToUpper();
				// The value stored here is the upper-cased name, not the original spelling that a
				// load keeps.
				_tableNames[tName] = tName;
			}
		}

		internal void RemoveTableName(VallaraSqlConnection cnx, string name)
		{
			lock (_tableNames.SyncRoot)
			{
				_loadTableNames(cnx);
				_tableNames.Remove(name.ToUpper());
			}
		}

		/// <summary>
		/// Loads under the lock, then returns the values of a copy, so a caller enumerating them
		/// does not see later additions or removals.
		/// </summary>
		public IEnumerable GetTableNames(VallaraSqlConnection cnx)
		{
			lock (_tableNames.SyncRoot)
			{
				_loadTableNames(cnx);
			}
			VallaraHashtable clone = (VallaraHashtable)_tableNames.Clone();
			return clone.Values;
		}
	}
}
