using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Valdera.Kernel.Core;
using System.Data.SqlClient;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// The implementation of the Microsoft SQL Server structural SQL dialects
    /// </summary>
    public abstract class PrinoraMicrosoftSqlDialect : PrinoraSqlDialect
    {
        private bool _isSource;

        /// <summary>
        /// Creates a Microsoft SQL Server dialect
        /// </summary>
        /// <param name="name">The vendor name</param>
        /// <param name="isSource">True if source</param>
        protected internal PrinoraMicrosoftSqlDialect(string name, bool isSource)
            : base(name)
        {
            _isSource = isSource;
        }

        /// <summary>
        /// Converts certain GUIDs read from the MSSQL database
        /// </summary>
        /// <param name="dbGuid">The guid as it appears as database artefact</param>
        /// <returns>The ordered guid (or not)</returns>
        public override Guid FromDbGuid(Guid dbGuid)
        {
            // The same byte order is applied when reading ids from SQL Server, so the Guid seen in
            // code matches the one that was written through ToDbGuid.
            byte[] byteArray = dbGuid.ToByteArray();
            // SwapBytesFromSql should undo SwapBytesToSql, so FromDbGuid(ToDbGuid(g)) returns g.
            SwapBytesFromSql(byteArray);
            return new Guid(byteArray);
        }
        /// <summary>
        /// Converts a System.Guid object when saving it to certain databases
        /// </summary>
        /// <param name="guid">The raw guid object</param>
        /// <returns>The ordered guid (or not)</returns>
        public override Guid ToDbGuid(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            SwapBytesToSql(bytes);
            return new Guid(bytes);
        }
		
        #region Misc

        protected internal override void FillStringParameter(IDbDataParameter parameter, VallaraString.Domain domain)
        {
            parameter.DbType = DbType.String;
            // Domains up to 4000, the largest fixed nvarchar length in SQL Server, declare their
            // size. Longer ones leave it unset, so the provider takes it from the value.
            if (domain.MaxLength <= 4000)
                parameter.Size = domain.MaxLength;
        }

        #endregion Misc

        #region DDL

        // -- Date & time handling
        /// <summary>
        /// Gets the name of the SQL type used for Date
        /// </summary>
        public override string DateTypeString
        {
            get { return "DATETIME"; }
        }
        public override string FormatDate(VallaraDate date)
        {
            // The cast to VallaraValue forces a null reference check rather than any overloaded
            // equality on VallaraDate.
            return (date == null) ? "NULL" : "'" + date.SqlFormat("") + "'";
        }
        /// <summary>
        /// Gets the name of the SQL type used for Timestamp
        /// </summary>
        public override string TimestampTypeString
        {
            get { return "DATETIME"; }
        }
        public override bool NeedsTimestampGmtConversion
        {
            get { return PrinoraSqlConfigContainer.PersistTimestampAsUTC; }
        }
        public override bool NeedsTimestampGmtFormatting
        {
            get { return PrinoraSqlConfigContainer.PersistTimestampAsUTC; }
        }
        internal override string TimestampFormat
        {
            // yyyyMMdd with no separators is read the same way under any SQL Server language or
            // DATEFORMAT setting. The .fff part is milliseconds, matching DATETIME precision.
            get{ return "yyyyMMdd HH:mm:ss.fff"; }
        }

        #endregion DDL

        // -- Connection management
        #region Admin

        internal override void ReleaseConnections(IEnumerable<VallaraSqlConnection> connections)
        {
            base.ReleaseConnections(connections);
            // Clears the client pools in addition to the base release, so pooled physical
            // connections are really closed. This affects every SqlClient pool in the process, not
            // only these connections.
            SqlConnection.ClearAllPools();
        }

        public override bool HandlesIndices
        {
            get { return true; }
        }

        #endregion Admin

        public override void PutBytes(byte[] val, IDbDataParameter parameter)
        {
            if (val == null)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = val;
        }

        /// <summary>
        /// Sets the lock timeout of the connection
        /// </summary>
        public override void InitConnection(VallaraSqlConnection cnx)
        {
            // Lock waits fail after 30000 ms (30 seconds) instead of waiting without limit, which
            // is the SQL Server default of -1.
            cnx.ExecuteSpecial("SET LOCK_TIMEOUT 30000");
        }
        /// <summary>
        /// Returns a boolean indicating whether this vendor supports a multiple-section dialect with target/source tables.
        /// Only used to select the proper extra field (TABLEID or CACHEID) for multiple-section dialects
        /// </summary>
        /// <returns>Returns true if there are two sections (TARGET, SOURCE) false otherwise</returns>
        public override bool HasExtraColumns()
        {
            return !_isSource;
        }


        #region SELECT

        /// <summary>
        /// This method is used to get the 'FROM' part in SQLSELECT
        /// </summary>
        /// <param name="useDistributedCache">If the target distributed cache should be used or not</param>
        /// <param name="subTablesNames"></param>
        /// <param name="withlock">Do we need to add the lock parameter</param>
        /// <returns></returns>
        internal override string GetSqlFromClause(bool useDistributedCache, string[] subTablesNames, bool withlock)
        {
            // No transactions when the distributed cache is involved
            if (useDistributedCache)
            {
                // When the distributed cache is used, the FROM clause always gets the NOLOCK hint,
                // whatever the caller passed.
                withlock = true;
            }
            
            StringBuilder sqlFromClause = new StringBuilder();
            bool firstTable = true;
            foreach (string tableName in subTablesNames)
            {
                if (!firstTable)
                {
                    // Tables are joined with commas, so any join conditions must come from the
                    // WHERE clause.
                    sqlFromClause.Append(", ");
                }
                else
                {
                    firstTable = false;
                }

                sqlFromClause.Append(BracketName(tableName));
                sqlFromClause.Append(" ");
                sqlFromClause.Append(GetTableAlias(tableName));
            }
            
            if (withlock)
                sqlFromClause.Append(" with(nolock)");

            return sqlFromClause.ToString();
        }

        #endregion SELECT

        protected internal override bool ForceNullableFlag(VallaraProperty property)
        {
            // Memo and byte-array columns are always created nullable, whatever the property
            // declares.
            if (property.RawDomain is VallaraMemo.Domain)
            {
                return true;
            } else if (property.RawDomain is VallaraByteArray.Domain)
            {
                return true;
            }
            return false;
        }

        #region DDL

        internal override void VerifyTable(VallaraCache cache, VallaraBaseObject.Factory factory, string tableName,
            PrinoraSqlDialect.TableSchema tableSchema, IList<VallaraProperty> columnsToCreate,
            IDictionary<ColumnSchema, PrinoraSqlSchemaUpgrader.ColumnFullDefinition> columnsToUpdate,
            IList<PrinoraSqlDialect.ColumnSchema> columnsToDelete,
            IList<PrinoraSqlSchemaUpgrader.ColumnFullDefinition> outOfDateNullable,
            IList<VallaraIndex> indicesToCreate, IList<IndexSchema> indicesToUpdate,
            IList<IndexSchema> indicesToDelete)
        {
            // SQL Server does not allow altering a field to not null if there's an index, at all, including a PK index
            // That is why, after verifying whether any column needs changing nullness constraints, we need to delete all indices referencing it
            foreach (PrinoraSqlSchemaUpgrader.ColumnFullDefinition item in outOfDateNullable)
            {
                // Entries that have no matching column or no property are skipped.
                if (item.Column == null || item.Property == null)
                {
                    continue;
                }

                // Only a change from nullable to NOT NULL counts. A column with unknown
                // nullability (HasValue false) is left alone.
                bool cond = item.Column.IsNullable.HasValue && item.Column.IsNullable.Value && !item.Property.SqlColumnIsNullable;
                if (cond)
                {
                    // Indices on the column go on the delete list and are scheduled for
                    // recreation, so the ALTER to NOT NULL can run between those two steps.
                    tableSchema.RecreateReferencingIndices(cache, factory, item.Column, indicesToDelete, indicesToCreate);
                }
            }
        }

        internal override void AddSqlCommandAddColumn(string tableName, VallaraProperty property, IList<string> sqlCommands)
        {
            string columnName = BracketName(property.ColumnName);

            string sqlAlterTableAddField = "ALTER TABLE " + BracketName(tableName) + " ADD " + columnName + " " +
                                           property.RawDomain.GetSqlTypeString(this);

            // Without an explicit NULL, the column's nullability would depend on the session's
            // ANSI_NULL_DFLT settings.
            if (ForceNullableFlag(property))
                sqlAlterTableAddField += " NULL";

            sqlCommands.Add(sqlAlterTableAddField);
        }

        internal override void AddSqlCommandChangeColumnType(string tableName, VallaraProperty property,
            PrinoraSqlDialect.ColumnSchema currentColumnSchema, IList<string> sqlCommands)
        {
            // Indices are dropped first because SQL Server refuses to alter a column that an index
            // references.
            DropReferencingIndices(tableName, currentColumnSchema, sqlCommands);

            base.AddSqlCommandChangeColumnType(tableName, property, currentColumnSchema, sqlCommands);
        }

        internal override void AddSqlCommandRemoveColumn(string tableName, ColumnSchema column, IList<string> sqlCommands)
        {
            DropReferencingIndices(tableName, column, sqlCommands);

            // A default constraint must be dropped before the column, or SQL Server rejects the
            // DROP COLUMN.
            if (column != null && column.HasDefaultValue)
                AddSqlCommandDeleteDefaultValue(tableName, null, column, sqlCommands);

            base.AddSqlCommandRemoveColumn(tableName, column, sqlCommands);
        }

        internal override void AddSqlCommandDropIndex(string tableName, PrinoraSqlDialect.IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            // Uses the old table.index form and leaves the names unbracketed, unlike the other
            // statements here.
            sqlCommands.Add("DROP INDEX " + tableName + "." + sqlIndex.Name);
        }

        internal override void AddSqlCommandSetColumnAsNullable(string tableName, VallaraProperty property,
            PrinoraSqlDialect.ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            string columnName;
            // The existing column name wins over the property's name when a column is present.
            if (existingColumn != null)
                columnName = existingColumn.Name;
            else
                columnName = property.ColumnName;

            // When property is null nothing is emitted, because the SQL type comes from the
            // property's domain.
            if (property != null)
            {
                sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(columnName) +
                                                           " " + property.RawDomain.GetSqlTypeString(this) + " NULL");
            }

        }

        internal override void AddSqlCommandSetColumnAsNotNullable(string tableName, VallaraProperty property,
            PrinoraSqlDialect.ColumnSchema existingColumn, IList<string> sqlCommands)
        {
            // Because changes in null constraints must be done on a column without any indices referencing it, drop those existing indices
            // Note that, in case a data migration does not want to drop existing once and recreate them later, it is better to deal with null constraints first
            DropReferencingIndices(tableName, existingColumn, sqlCommands);

            // Update any null field with the default values from the property
            AddSqlCommandUpdateNullValues(tableName, property, sqlCommands);

            // Alter the table afterwards, now that no field is null
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(property.ColumnName) +
                                           " " + property.RawDomain.GetSqlTypeString(this) + " NOT NULL");
        }

        #endregion DDL


        #region Security Management

        /// <summary>
        /// Escapes a value so it can be embedded in a SQL string literal
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling single quotes keeps the value inside the string literal: O'Brien becomes
            // O''Brien.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a name so it can be used as a bracketed SQL identifier
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            // A closing bracket inside the name is doubled, so a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        protected virtual bool DoesDbUserExist(VallaraSqlConnection adminCnx, string userName)
        {
            // Any returned row means the login exists. The row content is never read.
            using (VallaraSqlResultSet rs = adminCnx.ExecuteQuery("select name from sys.server_principals where name = '" + EscapeSqlLiteral(userName) + "'"))
            {
                if (rs.MoveNext())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the schema exists
        /// </summary>
        /// <param name="cnx">Connection to check against</param>
        /// <param name="schemaName">Name of the schema to check</param>
        /// <returns>True if the schema exist or if schemaName is null or if it is an empty string, False otherwise</returns>
        public override bool ExistSchema(VallaraSqlConnection cnx, string schemaName)
        {
            // Null or empty counts as existing, so callers skip creating a schema when no name is
            // given.
            bool result = true;

            if (!string.IsNullOrEmpty(schemaName))
            {
                string sqlCheckIfSchemaExists = string.Format("select * from [sys].[schemas] where name='{0}'", EscapeSqlLiteral(schemaName));

                using (VallaraSqlResultSet rs = cnx.ExecuteQuery(sqlCheckIfSchemaExists))
                {
                    result = rs.MoveNext();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all existing schemas names
        /// </summary>
        /// <param name="cnx">Connection to look against</param>
        /// <returns>All schema names</returns>
        public override ICollection<string> GetAllSchemaNames(VallaraSqlConnection cnx)
        {
            List<string> schemaNames = new List<string>();

            // Every schema in the database is listed, whoever owns it.
            using (VallaraSqlResultSet rs = cnx.ExecuteQuery("select name from sys.schemas"))
            {
                while (rs.MoveNext())
                {
                    schemaNames.Add(rs.GetString(0));
                }
            }

            return schemaNames;
        }

        /// <summary>
        /// Creates the schema
        /// </summary>
        /// <param name="cnx">Database connection</param>
        /// <param name="schemaName">Name of the schema</param>
        public override void CreateSchema(VallaraSqlConnection cnx, string schemaName)
        {
            // If the schema has a name, create it, so that tables may later align to it and defeat the MSSQL implicit scoping rule: user.tableName overrules dbo.tableName
            if (!string.IsNullOrEmpty(schemaName))
            {
                // Must run as its own batch, since CREATE SCHEMA has to be the only statement in
                // its batch.
                cnx.ExecuteNonQuery(string.Format("CREATE SCHEMA {0} AUTHORIZATION dbo", QuoteSqlIdentifier(schemaName)));
            }
        }

        #endregion Security Management

        /// <summary>
        /// Checks whether a table name is a system table
        /// </summary>
        /// <param name="tablename">The name of the table</param>
        /// <returns>True for the sysdiagrams table, false otherwise</returns>
        public override bool IsSystemTable(string tablename)
        {
            // Only sysdiagrams is treated as a system table, and the comparison ignores case.
            return String.Equals(tablename, "sysdiagrams", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the specific driver maintaining the connection and other facilities
        /// </summary>
        public override IPrinoraDriver Driver
        {
            get { return null; }
        }
    }
}
