/*
 * Adapts the SQL Server dialect to SQL Server Compact .sdf files. It maps domain types to column
 * type strings and checks existing columns against domains. It builds and parses "SqlCompact:"
 * data source URLs and creates database files through the SqlServerCE driver plug-in. The existing
 * schema is read from the INFORMATION_SCHEMA views in two passes: columns grouped by table, then
 * indexes grouped by table and index name, linked to the columns by a table/column key. A shared
 * instance is created on first use of Instance, and one password read from configuration serves
 * every instance.
 */
#region Using Clauses
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers;
#endregion

namespace Valdera.Kernel.Sql
{
  /// <remarks>Full syntax reference: http://www.microsoft.com/sql/ce/previous/sql-server-ce-features-previous.asp</remarks>
  public class VallaraSqlServerCompactDialect : VallaraSqlServerDialect
  {
    #region Cache

    /// <summary>
    /// Created on the first read of Instance and reused after that.
    /// </summary>
    private static VallaraSqlServerCompactDialect _instance;
    /// <summary>
    /// Static, so it is read from configuration once and Password returns it for every instance.
    /// </summary>
    private static string _password = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabasePassword, "CACHE_DB_PASSWORD");
    /// <summary>
    /// Fallback URL for the Url getter when the base URL is empty or has no usable DATABASE pair.
    /// </summary>
    private string _databaseURL;
    #endregion

    #region Constructors

    /// <summary>
    /// Passes a null database name, so unless a cache database URL is configured, the fallback path
    /// ends in "\.sdf".
    /// </summary>
    protected VallaraSqlServerCompactDialect(string name, bool isSource) : this(null, name, isSource) { }

    protected override StringComparisonTypeEnum GetStringComparisonType()
    {
      return StringComparisonTypeEnum.SqlServerCE;
    }

    protected VallaraSqlServerCompactDialect(string dbName, string name, bool isSource)
      : base(name, isSource)
    {
      // Stops construction when the driver manager has no SqlServerCE driver. CreateDataBase calls
      // that driver.
      if (PrinoraSqlDriversManager.Instance.SqlServerCE == null)
        throw new VallaraException("Could not initialize SqlServcerCE plug-in");
      // A configured cache database URL takes precedence over the path built under the common
      // application data folder.
      _databaseURL = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.CacheDatabaseUrl, null);
      if (string.IsNullOrEmpty(_databaseURL))
        _databaseURL = "SqlCompact:Data Source='" + VallaraApplicationData.CommonFolder + "\\" + dbName + ".sdf'";
    }



    #endregion Constructors

    public static VallaraSqlServerCompactDialect Instance
    {
      get
      {
        if (_instance == null)
          _instance = new VallaraSqlServerCompactDialect("Default Sql Server Compact dialect", false);
        return _instance;
      }
    }

    /// <summary>
    /// Returns only rows whose table_type is 'TABLE', in the order the reader yields them.
    /// </summary>
    public override string[] GetTableNames(VallaraSqlConnection cnx)
    {
      List<string> names = new List<string>();
      using (IDbCommand cmd = cnx.Connection.CreateCommand())
      {
        cmd.CommandText = "select table_name from INFORMATION_SCHEMA.TABLES where table_type='TABLE'";
        using (IDataReader r = cmd.ExecuteReader())
        {
          while (r.Read())
          {
            string name = r.GetString(0);
            names.Add(name);
          }
        }
      }
      return names.ToArray();
    }

    /// <summary>
    /// Indexes are never altered in place. An existing index is dropped, unless the table update
    /// already dropped it, and then the create statement is always added.
    /// </summary>
    internal override void AddSqlCommandUpdateIndex(string tableName, VallaraSqlDialect.IndexSchema sqlIndex, VallaraIndex index, VallaraCache cache, IList<String> sqlCommands)
    {
      if (sqlIndex != null && ! sqlIndex.DroppedByTableUpdate)
        AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
      sqlCommands.Add(index.GetSqlCreateString(this, cache));
    }

    public override string GetStringTypeString(int maxLength)
    {
      // For example, 8000 gives NVARCHAR(4000) and 255 gives NVARCHAR(255).
      maxLength = Math.Min(4000, maxLength); // 4000 is max for SqlCE
      return "NVARCHAR(" + maxLength + ")";
    }

    public override string MemoTypeString
    {
      get { return "NTEXT"; }
    }

    public override string GetDecimalTypeString(int precision, int scale)
    {
      return "NUMERIC(" + precision + "," + scale + ")";
    }

    /// <summary>
    /// Ignores its argument and maps every real type to FLOAT.
    /// </summary>
    public override string GetRealTypeString(Type javaType)
    {
      return "FLOAT";
    }

    public override void FillBytesParameter(IDbDataParameter parameter)
    {
      parameter.DbType = DbType.Binary;
      parameter.Size = 0; // mandatory for SqlServerCE that does not manage 'image'
    }

    /// <summary>
    /// Returns true when the stored column can hold the domain. A nullable generic such as int? is
    /// first reduced to int. An exact type match passes unless ExtFixColumns is on; then string
    /// lengths and decimal precision and scale must also match. The other accepted pairs are
    /// storage widenings: dates and timestamps as DateTime, VallaraTime, short and sbyte as int,
    /// bool as short, float as double, and sbyte as byte.
    /// </summary>
    protected internal override bool VerifyColumnType(VallaraSqlDialect.ColumnSchema dataColumn, VallaraDomain propDomain, bool forceFix)
    {
      Type dataType = dataColumn.DataType;
      Type propType = propDomain.Type;
      if (propDomain.IsNullable)
      {
        if (propType.IsGenericType)
        {
          propType = propType.GetGenericArguments()[0];
        }
      }
      if (dataType == propType)
      {
        if (VallaraCache.ExtFixColumns)
        {
          if (dataType == typeof(string) && propType == typeof(string))
          {
            // The RawValueDomain is accepted at 4000, the cap applied by GetStringTypeString. Any
            // column whose MaxLength is zero or less skips the length comparison.
            if (propDomain == VallaraVariant.RawValueDomain && dataColumn.MaxLength == 4000)
            {
              return true;
            }
            else if (dataColumn.MaxLength != propDomain.StorageSize && dataColumn.MaxLength > 0)
              return false;
          }
          if (dataType == typeof(decimal) && propType == typeof(decimal))
          {
            bool ok = true;
            int? precision = dataColumn.DecimalPrecision;
            int? scale = dataColumn.DecimalScale;
            // Assumes every decimal-typed domain here is a VallaraDecimal.Domain; any other domain
            // makes this cast throw.
            VallaraDecimal.Domain propVallaraDecimalDomain = (VallaraDecimal.Domain)(object)propDomain;
            // A null precision or scale is not compared. For example, a NUMERIC(18,2) column
            // against a domain with scale 4 returns false.
            if ((scale != null && scale.Value != propVallaraDecimalDomain.Scale)
              || (precision != null && precision.Value != propVallaraDecimalDomain.Precision))
              ok = false;
            if (!ok)
              return false;
          }
        }
        return true;
      }
      else if ((propType == typeof(VallaraDate) || propType == typeof(VallaraTimestamp)) && dataType == typeof(System.DateTime)) return true;
      else if (propType == typeof(VallaraTime) && dataType == typeof(int)) return true;
      else if ((propType == typeof(short) || propType == typeof(sbyte)) && dataType == typeof(int)) return true;
      else if ((propType == typeof(bool)) && dataType == typeof(short)) return true;
      else if ((propType == typeof(float)) && dataType == typeof(double)) return true;
      else if ((propType == typeof(sbyte)) && dataType == typeof(byte)) return true;
      else
        return false;
    }

    /// <summary>
    /// Returns null for null or empty input; otherwise replaces the %%HOME_DIR%% token with the
    /// parent installation folder.
    /// </summary>
    public static string PatchHomeDir(string dir)
    {
      if (string.IsNullOrEmpty(dir))
        return null;
      return dir.Replace("%%HOME_DIR%%", VallaraApplicationData.ParentInstallationFolder);
    }

    /// <summary>
    /// A non-empty server name is used as the directory as it stands. Otherwise the configured
    /// directory is used, which can be null; GetDatasource then yields "\name.sdf".
    /// </summary>
    public static string GetDataBaseDir(string serverName)
    {
      if (!string.IsNullOrEmpty(serverName)) return serverName;
      // dataBaseDir defined in parameter xxx.yyy.SqlServerCompactDataBasesDir
      string dataBaseDir = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.CacheSqlServerCompactDataBasesDir, null);
      return PatchHomeDir(dataBaseDir);
    }

    protected override string GetPrefixForUrl()
    {
      return "SqlCompact";
    }

    public static string GetDataBaseFile(string dataBaseName)
    {
      return dataBaseName + ".sdf";
    }

    /// <summary>
    /// For example, ("C:\data", "cache") gives "C:\data\cache.sdf".
    /// </summary>
    public static string GetDatasource(string serverName, string databaseName)
    {
      return GetDataBaseDir(serverName) + "\\" + GetDataBaseFile(databaseName);
    }

    /// <summary>
    /// With the example above, this gives "SqlCompact:DataSource='C:\data\cache.sdf'".
    /// </summary>
    public override string GetUrl(string serverName, string databaseName)
    {
      return GetPrefixForUrl() + ":DataSource='" + GetDatasource(serverName, databaseName) + "'";
    }

    /// <summary>
    /// Splits the URL on ';' and each part on '='. A part that does not split into exactly two
    /// pieces is skipped, so a value that contains '=' is ignored. The first Data Source pair wins.
    /// Only whitespace is trimmed, so quotes around the value stay in DbName. "SqlCompact:Data
    /// Source=C:\db\a.sdf" gives DbName "C:\db\a.sdf".
    /// </summary>
    protected internal override void ParseDatabaseUrl(string databaseUrl, PrinoraSqlConnectionInfo connectionInfo)
    {
      // ex : "Data Source=.\SQLEXPRESS;AttachDBFilename=|DataDirectory|\MyDB.mdf;Integrated Security=True;User Instance='True'";
      string[] pairs = databaseUrl.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string p in pairs)
      {
        string[] keyValuePair = p.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
        if (keyValuePair.Length != 2)
          continue;
        // skip optional COLNx: at start of link
        int headerIndex = keyValuePair[0].IndexOf(":");
        if (headerIndex >= 0)
        {
          keyValuePair[0] = keyValuePair[0].Substring(headerIndex + 1);
        }

        if (keyValuePair[0].Trim().Equals("Data Source", StringComparison.InvariantCultureIgnoreCase)
         || keyValuePair[0].Trim().Equals("DataSource", StringComparison.InvariantCultureIgnoreCase))
        {
          connectionInfo.DbName = keyValuePair[1].Trim();
          break;
        }
      }
      // The warning depends only on DbName being empty, whether or not this parse set it.
      if (string.IsNullOrEmpty(connectionInfo.DbName))
        VallaraLog.Warning("DATABASE_CONFIG", "Could not extract the database name from dbUrl '" + databaseUrl + "' (SqlCompact)");
      return;
    }

    /// <summary>
    /// The URL is parsed only when the server or the name is missing. DbName then holds the file
    /// path used as Data Source, and the password is wrapped in single quotes.
    /// </summary>
    public override System.Configuration.ConnectionStringSettings BuildConnectionStringSettings(string name, PrinoraSqlConnectionInfo connectionInfo)
    {
      if (string.IsNullOrEmpty(connectionInfo.DbServer) || string.IsNullOrEmpty(connectionInfo.DbName))
      {
        ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
      }
      System.Configuration.ConnectionStringSettings css = new System.Configuration.ConnectionStringSettings(name, "Data Source=" + connectionInfo.DbName + ";Password='" + connectionInfo.Password + "'");
      css.ProviderName = "System.Data.SqlServerCe.SqlCeConnection, System.Data.SqlServerCe, Version=3.5.1.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
      return css;
    }
    /// <summary>
    /// An empty base URL falls back to _databaseURL. A URL already containing a data source key is
    /// returned as is. Otherwise the prefix is removed and a DATABASE pair, matched
    /// case-insensitively, is rebuilt through GetUrl with the configured directory:
    /// "SqlCompact:Database=cache" becomes "SqlCompact:DataSource='&lt;dir&gt;\cache.sdf'". Spaces
    /// around the key prevent a match.
    /// </summary>
    public override string Url
    {
      get
      {
        string url = base.Url;
        if (string.IsNullOrEmpty(url))
          return _databaseURL;
        // "DataSource" without a space is how GetUrl writes it, "Data Source" with a space how
        // CreateDataBase and the constructor do; such a URL is returned unchanged.
        if (url.ToUpper().Contains("DATASOURCE") || url.ToUpper().Contains("DATA SOURCE")) // can already be a valid URL
          return url;
        url = url.Replace("SqlCompact:", "");
        string[] pairs = url.Split(';');
        foreach (string p in pairs)
        {
          string[] keyValuePair = p.Split('=');
          if (keyValuePair.Length == 2)
          {
            switch (keyValuePair[0].ToUpper())
            {
              case "DATABASE":
                return GetUrl(null, keyValuePair[1]);
            }
          }
        }
        return _databaseURL;
      }
    }




    public override string Password
    {
      get
      {
        return _password;
      }
    }

    protected internal override VallaraSqlDialect.DbSchema CreateEmptyDatabaseSchema()
    {
      return new SqlServerCompactSchema();
    }

    // differ because of different query syntax
    protected internal override Exception TestConnection(VallaraSqlConnection connection)
    {
      // Checks the connection by querying __sysobjects through the base helper and returns
      // whatever exception that helper reports.
      return TestConnection(connection, "SELECT * FROM __sysobjects");
    }

    protected internal override string GetSelectLimitClause(long limit)
    {
      // For example, 10 gives "TOP (10) ". The trailing space lets the select list follow
      // directly.
      return "TOP (" + limit + ") ";
    }

    internal override string GetSqlFromClause(string tableName, bool withlock)
    {
      // The withlock flag is ignored and no lock hint is ever added.
      return "FROM " + tableName;
    }

    public override void InitConnection(VallaraSqlConnection cnx)
    {
      base.InitConnection(cnx);
    }

    public override bool SupportsTimeoutSettings
    {
      get { return false; }
    }

    /// <summary>
    /// If the .sdf file exists, this throws when errorIfExists is set. Otherwise it deletes the
    /// file and wraps a failed delete in its own exception. The driver then creates the file.
    /// </summary>
    public override string CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
    {
      string datasource = GetDatasource(serverName, dbName);
      if (File.Exists(datasource))
      {
        if (errorIfExists)
          throw new VallaraException("Can't create db '" + datasource + "', the file already exists");
        try
        {
          File.Delete(datasource);
        }
        catch
        {
          throw new VallaraException("Can't create db '" + datasource + "', the file already exists and can't be deleted");
        }
      }

      string cString = "Data Source='" + datasource + "'; LCID=4105; Password=\"" + adminPwd + "\"";

      PrinoraSqlDriversManager.Instance.SqlServerCE.CreateDataBase(cString);

      // The returned "Data Source=" form is one that the Url getter returns unchanged and
      // ParseDatabaseUrl recognises.
      return "SqlCompact:Data Source=" + datasource;
    }

    #region internal type DbSchema

    private sealed class SqlServerCompactSchema : VallaraSqlDialect.DbSchema
    {

      /// <summary>
      /// For example, ("Orders", "Id") gives "Orders/Id".
      /// </summary>
      private static string _getColumnKey(string tableName, string columnName)
      {
        return tableName + "/" + columnName;
      }

      /// <summary>
      /// The column query is ordered by table, so a new TableSchema is started each time the table
      /// name changes. The index query is ordered the same way, which keeps each index's rows
      /// together.
      /// </summary>
      internal override void InitFromDb(VallaraSqlConnection cnx, string filter)
      {
        string dbName = cnx.Connection.Database;

        // Get the columns from the database
        string sql = "SELECT Table_Name, Column_Name, Is_Nullable, Data_Type, Character_Maximum_Length, Numeric_Precision, Numeric_Scale FROM information_schema.Columns ORDER BY Table_Name, Ordinal_Position";
 
        VallaraSqlDialect.TableSchema table = null;

        // Columns with an unmapped data type are resolved one by one after the first reader has
        // been disposed.
        List<VallaraSqlDialect.ColumnSchema> weirdColumns = new List<VallaraSqlDialect.ColumnSchema>();

        Dictionary<string, VallaraSqlDialect.TableSchema> tableByName = new Dictionary<string, VallaraSqlDialect.TableSchema>();
        // Despite its name, this holds every column read, keyed by table/column, so the index pass
        // can attach columns to indexes.
        Dictionary<string, VallaraSqlDialect.ColumnSchema> weirdColumnByKey = new Dictionary<string, VallaraSqlDialect.ColumnSchema>();
   
        using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
        {
          while (rs.MoveNext())
          {
            string tableName = rs.GetString(0);
            if (table == null || tableName != table.Name)
            {
              table = new VallaraSqlDialect.TableSchema(tableName);
              AddTable(table);
              tableByName[tableName] = table;
            }

            string columnName = rs.GetString(1);
            VallaraSqlDialect.ColumnSchema column = new VallaraSqlDialect.ColumnSchema(columnName);
            weirdColumnByKey[_getColumnKey(tableName, columnName)] = column;
            table.AddColumn(column);

            column.IsNullable = String.Equals(rs.GetString(2), "YES", StringComparison.InvariantCultureIgnoreCase); // Nullable == 'yes'
            string dataType = rs.GetString(3);
            if (dataType == "nvarchar")
            {
              column.DataType = typeof(string);
              // Only nvarchar sets MaxLength; ntext columns leave it unset.
              column.MaxLength = rs.GetInt(4);
            }
            else if (dataType == "tinyint") column.DataType = typeof(byte);
            else if (dataType == "smallint") column.DataType = typeof(short);
            else if (dataType == "int") column.DataType = typeof(int);
            else if (dataType == "bigint") column.DataType = typeof(Int64);
            else if (dataType == "ntext") column.DataType = typeof(string);
            else if (dataType == "numeric")
            {
              column.DataType = typeof(decimal);
              column.DecimalPrecision = rs.GetInt(5);
              column.DecimalScale = rs.GetInt(6);
            }
            else if (dataType == "float")
            {
              column.DataType = typeof(double);
              column.DecimalPrecision = rs.GetInt(5);
              column.DecimalScale = rs.GetInt(6);
            }
            else if (dataType == "uniqueidentifier") column.DataType = typeof(Guid);
            else if (dataType == "datetime") column.DataType = typeof(System.DateTime);
            else if (dataType == "image")
            {
              column.DataType = typeof(byte[]);
            }
            else
            {
              VallaraLog.Error("READ_DB_SCHEMA", "Type of column '" + column.Table.Name + "'.'" + column.Name + "' could not be resolved, will try long method");
              weirdColumns.Add(column);
            }
          }
        }

        // Read columns for which the data type could not be resolved directly
        foreach (VallaraSqlDialect.ColumnSchema column in weirdColumns)
        {
          OldColumnDataTypeRetrieval(cnx, column);
        }

        // Get indexes from the database
        sql = "SELECT table_name, index_name, primary_key, [unique], column_name FROM information_schema.indexes ORDER BY table_name, index_name, ordinal_position";
        string lastIndexId = null;
        table = null;
        VallaraSqlDialect.IndexSchema currentIndex = null;
        using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sql))
        {
          while (rs.MoveNext())
          {
            string tableName = rs.GetString(0);
            string indexName = rs.GetString(1);
            // The primary_key and unique columns are read as ints and are true only when equal to
            // 1.
            bool primaryKey = rs.GetInt(2) == 1;
            bool unique = rs.GetInt(3) == 1;
            string columnName = rs.GetString(4);

            string indexId = tableName + "@" + indexName;
            if (indexId != lastIndexId)
            {
              if (table == null || table.Name != tableName)
              {
                // Rows for an unknown table are logged and skipped. lastIndexId is not updated, so
                // every further row of that index is logged again.
                if (! tableByName.TryGetValue(tableName, out table))
                {
                  VallaraLog.Error("READ_DB_SCHEMA", "Table '" + tableName + "' is not defined, while reading index '" + indexName + "'");
                  continue;
                }
              }

              currentIndex = new VallaraSqlDialect.IndexSchema(indexName, unique);
              // The primary key index goes to PrimaryKey and is not added to the table's index
              // list.
              if (primaryKey)
                table.PrimaryKey = currentIndex;
              else
                table.AddIndex(currentIndex);
              lastIndexId = indexId;
            }
            VallaraSqlDialect.ColumnSchema column;
            // An unknown column is logged, and the index is kept without it.
            if (!weirdColumnByKey.TryGetValue(_getColumnKey(tableName, columnName), out column))
            {
              VallaraLog.Error("READ_DB_SCHEMA", "Column '" + tableName + "." + columnName + "' is not defined, while reading index '" + indexName + "'");
            }
            else
              currentIndex.AddColumn(column);
          }
        }

      }
    }

    #endregion
  }
}
