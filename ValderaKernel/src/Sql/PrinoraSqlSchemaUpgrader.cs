/*
 * Brings a database table into line with a factory's model of properties and indices. A missing
 * table is created; for an existing one, the cached database schema is compared with the model,
 * and the columns and indices to add, alter, remove or re-flag are collected. Dialect-specific SQL
 * is then built and flushed in phases: each phase goes either to the offline or the online
 * launcher, or is run directly when that launcher is null. Whether a mismatch is fixed or only
 * logged depends on configuration flags, on forceFix and, for some steps, on the property being a
 * system one. The cache marks each factory as configured, so each factory is handled at most once
 * per cache.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Information;

namespace Valdera.Kernel.Sql
{
  /// <summary>
  /// Static entry points for creating, dropping and verifying tables; all SQL is built by
  /// connection.Dialect, and all fix/verify switches are read from PrinoraCacheConfigContainer at
  /// call time.
  /// </summary>
  public static class PrinoraSqlSchemaUpgrader
  {
    #region Private methods

    /// <summary>
    /// Pairs a model property with the database column it was compared against. The column is null
    /// for columns added during the current run (missing or pre-created ones), because the cached
    /// schema has no entry for them.
    /// </summary>
    internal class ColumnFullDefinition
    {
      #region Private properties
      private VallaraProperty _property = null;
      private PrinoraSqlDialect.ColumnSchema _column = null;
      #endregion

      #region Protected constructors
      internal ColumnFullDefinition(VallaraProperty property, PrinoraSqlDialect.ColumnSchema column)
      {
        _property = property;
        _column = column;
      }
      #endregion

      #region Protected properties
      internal VallaraProperty Property
      {
        get
        {
          return _property;
        }
      }
      internal PrinoraSqlDialect.ColumnSchema Column
      {
        get
        {
          return _column;
        }
      }
      #endregion
    }

    /// <summary>
    /// Runs the verification with no launchers, so every phase's commands are executed directly on
    /// the connection.
    /// </summary>
    private static void _verifyTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory,
                                     bool forceFix, List<VallaraProperty> preCreatedColumns)
    {
      _verifyTable(connection, cache, factory, forceFix, preCreatedColumns, null, null);
    }

    /// <summary>
    /// Compares one table with its factory and migrates it. When forceFix is true, every detected
    /// mismatch is fixed regardless of the configuration flags. preCreatedColumns are properties
    /// whose columns were already added (see CreateMissingColumns) but are absent from the cached
    /// schema. They are not added again, but their nullable flag is still applied and they count as
    /// migration work.
    /// </summary>
    private static void _verifyTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory,
                                     bool forceFix, List<VallaraProperty> preCreatedColumns,
                                     CommandsLauncherDelegate offLineCommandsLauncher,
                                     CommandsLauncherDelegate onLineCommandsLauncher)
    {
      // Views are not migrated; their schema is left as it is.
      if (factory.IsSqlView)
      {
        return;
      }

      // The schema comes from the cache's snapshot, not a fresh read. Commands run here do not
      // refresh it, which is why dropped indices are flagged with DroppedByTableUpdate further
      // down.
      string tableName = connection.GetTableName(factory, connection.Dialect.HasExtraColumns());
      PrinoraSqlDialect.TableSchema tableSchema = cache.GetDbSchema(connection)[tableName];

      List<PrinoraSqlDialect.ColumnSchema> columnsToRemove = new List<PrinoraSqlDialect.ColumnSchema>();
      Dictionary<PrinoraSqlDialect.ColumnSchema, ColumnFullDefinition> columnsToUpdate = new Dictionary<PrinoraSqlDialect.ColumnSchema, ColumnFullDefinition>();
      List<ColumnFullDefinition> columnsApprovedAsNullable = new List<ColumnFullDefinition>();
      List<ColumnFullDefinition> columnsMarkedAsNotNullable = new List<ColumnFullDefinition>();
      List<VallaraProperty> missingColumns = new List<VallaraProperty>();
      List<PrinoraSqlDialect.IndexSchema> indicesToDelete = new List<PrinoraSqlDialect.IndexSchema>();
      List<PrinoraSqlDialect.IndexSchema> indicesToUpdate = new List<PrinoraSqlDialect.IndexSchema>();
      List<VallaraIndex> indicesToCreate = new List<VallaraIndex>();

      // Information factories ask with cache and connection; other factories ask with the stored
      // information of their world object. With no cache or no information manager the flag stays
      // false.
      bool hasUserDefinedPatch = false;
      if (factory is VallaraInformationObject.Factory)
        hasUserDefinedPatch = ((VallaraInformationObject.Factory)factory).DefinesUserDefinedSchemaPatch(cache, connection);
      else if (cache != null && cache.InformationManager != null)
        hasUserDefinedPatch = factory.DefinesUserDefinedSchemaPatch(cache.InformationManager.GetInformation(factory.WorldObject));

      // Holds every column matched by an enabled stored property in the first loop, including
      // those queued for a type change. The second loop treats any column not in this list as a
      // leftover.
      List<PrinoraSqlDialect.ColumnSchema> properlyConfiguredColumns = new List<PrinoraSqlDialect.ColumnSchema>();

      foreach (VallaraProperty prop in factory.Properties)
      {
        VallaraProperty property = prop;

        // Disabled and volatile properties are not checked here. Any column they still have is
        // found by the second loop and queued for removal there.
        if (!property.IsEnabled)
          continue;
        if (property.IsVolatile)
          continue;
        if (property.IsMulticolumn)
          continue;

        PrinoraSqlDialect.ColumnSchema column = tableSchema[property.ColumnName];

        #region Column does not exist in DB => must be created
        // Absent columns are queued for creation unless the caller says they were already created
        // earlier in this migration.
        if (column == null)
        {
          if (preCreatedColumns == null || !preCreatedColumns.Contains(property))
            missingColumns.Add(property);
          continue;
        }
        #endregion

        #region Column type does NOT match Domain definition
        // Type mismatches are only looked for when the dialect can alter columns. A retyped column
        // is also queued for the nullable pass so its flag is reapplied after the change. Indices
        // that use it are queued to be dropped and rebuilt.
        if (connection.Dialect.SupportAlterColumn
            && !connection.Dialect.VerifyColumnType(column, property.RawDomain.SqlDomain, forceFix))
        {
          columnsToUpdate[column] = new ColumnFullDefinition(property, column);
          columnsApprovedAsNullable.Add(columnsToUpdate[column]);

          if (connection.Dialect.HandlesIndices)
            tableSchema.RecreateReferencingIndices(cache, factory, column, indicesToDelete, indicesToCreate);
        }
        #endregion

        properlyConfiguredColumns.Add(column);

        #region Flags warning
        // A database-side default value is queued for deletion unless the world runs in compatible
        // table-fix mode.
        if (connection.Dialect.HandlesDefaultValues && column.HasDefaultValue && !cache.World.CompatibleTableFix)
        {
          columnsMarkedAsNotNullable.Add(new ColumnFullDefinition(property, column));
        }

        // In compatible mode, a nullable mismatch is only acted on for primary-key columns. When
        // the dialect forces the flag, the column is left alone; continue just skips the queueing
        // below. A column already queued for a type change can be queued again here.
        if (!column.NullableFlagIsUpToDate(connection.Dialect, property)
            && (!cache.World.CompatibleTableFix || property.BelongsToPrimaryKey))
        { // the Nullable status does not match property's definition
          if (connection.Dialect.ForceNullableFlag(property))
            continue;
          columnsApprovedAsNullable.Add(new ColumnFullDefinition(property, column));

          if (connection.Dialect.HandlesIndices)
            tableSchema.RecreateReferencingIndices(cache, factory, column, indicesToDelete, indicesToCreate);
        }
        #endregion
      }

      #region Columns that exist in DB and not anymore in domain definition
      // Second pass over the actual database columns. Columns with no enabled, non-volatile
      // property are removed. A column whose property is still enabled and stored, but which the
      // first loop did not match, is only type-checked. Unlike the first loop, this check does not
      // depend on SupportAlterColumn, and the ContainsKey guard keeps its indices from being
      // queued twice.
      foreach (PrinoraSqlDialect.ColumnSchema col in tableSchema.Columns)
      {
        PrinoraSqlDialect.ColumnSchema column = col;
        if (properlyConfiguredColumns.Contains(column))
          continue;
        VallaraProperty property = factory.GetPropertyByColumnName(column.Name);
        if (property == null || !property.IsEnabled || property.IsVolatile)
          columnsToRemove.Add(column); // the column is not in the object anymore
        else
        { // column type has changed
          if (!connection.Dialect.VerifyColumnType(column, property.RawDomain.SqlDomain, forceFix))
          {
            if (!columnsToUpdate.ContainsKey(column))
            {
              columnsToUpdate[column] = new ColumnFullDefinition(property, column);
              if (connection.Dialect.HandlesIndices)
                tableSchema.RecreateReferencingIndices(cache, factory, column, indicesToDelete, indicesToCreate);
            }
          }
        }
      }
      #endregion

      #region Wrongly configured indices
      // Each SQL index in the model is matched by name, and the primary key through
      // tableSchema.PrimaryKey. No match means create; a mismatch means update, unless a column
      // change has already queued that index for deletion (it will be rebuilt instead); a match is
      // kept.
      if (connection.Dialect.HandlesIndices)
      {
        List<PrinoraSqlDialect.IndexSchema> properlyConfiguredIndices = new List<PrinoraSqlDialect.IndexSchema>();

        // Enabled indices + primary key
        foreach (VallaraIndex index in factory.Indices)
        {
          VallaraIndex vallaraIndex = index;
          if (!vallaraIndex.IsSqlIndex)
            continue;

          PrinoraSqlDialect.IndexSchema sqlIndex;
          if (vallaraIndex.IsPrimaryKey)
            sqlIndex = tableSchema.PrimaryKey;
          else
          {
            string indexName = cache.GetIndexName(vallaraIndex, connection.Dialect.HasExtraColumns());
            sqlIndex = tableSchema.GetIndex(indexName);
          }
          if (sqlIndex == null)
            indicesToCreate.Add(vallaraIndex);
          else if (!sqlIndex.MatchesIndex(connection.Dialect, vallaraIndex))
          {
            if (!indicesToDelete.Contains(sqlIndex))
              indicesToUpdate.Add(sqlIndex);
          }
          else
            properlyConfiguredIndices.Add(sqlIndex);
        }

        // Disabled indices (wrongly configured ones)
        List<PrinoraSqlDialect.IndexSchema> allSqlIndices = new List<PrinoraSqlDialect.IndexSchema>();
        // The primary key is appended so that an unexpected or unmatched PK is also found among
        // the leftovers.
        allSqlIndices.AddRange(tableSchema.Indices);
        if (tableSchema.PrimaryKey != null)
          allSqlIndices.Add(tableSchema.PrimaryKey);
        foreach (PrinoraSqlDialect.IndexSchema index in allSqlIndices)
        {
          PrinoraSqlDialect.IndexSchema sqlIndex = index;
          if (properlyConfiguredIndices.Contains(sqlIndex))
            continue;
          // Indices already dropped by an earlier verification against the same cached schema are
          // skipped, so no second DROP is emitted.
          if (sqlIndex.DroppedByTableUpdate)
            continue;
          if (!indicesToUpdate.Contains(sqlIndex))
          {
            if (!indicesToDelete.Contains(sqlIndex))
              indicesToDelete.Add(sqlIndex);
          }
        }
      }
      #endregion

      // The dialect sees every list before the counts below are taken. Whatever the lists hold
      // once it returns decides whether migration runs.
      connection.Dialect.VerifyTable(cache, factory, tableName, tableSchema, missingColumns,
                                     columnsToUpdate, columnsToRemove,
                                     columnsApprovedAsNullable,
                                     indicesToCreate, indicesToUpdate, indicesToDelete);

      #region Schema migration
      // Every queued item counts as one unit. For example, one missing column plus one index to
      // create gives 2, so migration starts. Pre-created columns are counted so that their
      // nullable flags still get set on an otherwise matching table.
      int nbMigrationCommands = columnsToRemove.Count + columnsToUpdate.Count + missingColumns.Count
                                + columnsApprovedAsNullable.Count + columnsMarkedAsNotNullable.Count
                                + indicesToUpdate.Count
                                + indicesToDelete.Count + indicesToCreate.Count;

      if (preCreatedColumns != null)
        nbMigrationCommands += preCreatedColumns.Count;

      // Nothing queued and no user patch means the table is left untouched and only reported as
      // up-to-date.
      if (nbMigrationCommands == 0 && !hasUserDefinedPatch)
      {
        VallaraLog.Info(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                    "The table '" + tableName + "' is up-to-date");
        return;
      }
      VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                    ">>>>> Start of migration of table '" + tableName + "'");

      // One buffer is reused by all phases. Each flush clears it, so a later phase never resends
      // earlier commands.
      List<string> sqlCommands = new List<string>();
      bool atLeastOneColumnIsMissing;

      // Columns that may not be added only set the flag. The exception is raised at the very end,
      // after every other phase has run.
      _getSqlCommandsToCreateMissingColumns(connection, tableName, forceFix, missingColumns, sqlCommands,
                                            out atLeastOneColumnIsMissing);

      if (connection.Dialect.HandlesIndices)
      {
        #region Remove obsolete indices
        foreach (PrinoraSqlDialect.IndexSchema index in indicesToDelete)
        {
          PrinoraSqlDialect.IndexSchema sqlIndex = index;

          // Drops happen only with FixIndices or forceFix; otherwise the index is only reported.
          // DroppedByTableUpdate records the drop on the cached schema object.
          if (PrinoraCacheConfigContainer.FixIndices || forceFix)
          {
            if (sqlIndex.IsPrimaryKey)
            {
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                "The PK '" + sqlIndex.Name + "' of the table '" + tableName + "' has been deleted.");
              connection.Dialect.AddSqlCommandDropPrimaryKey(tableName, sqlIndex, sqlCommands);
            }
            else
            {
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                "The Index '" + sqlIndex.Name + "' of the table '" + tableName + "' has been deleted.");
              connection.Dialect.AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
            }
            sqlIndex.DroppedByTableUpdate = true;
          }
          else
          {
            if (sqlIndex.IsPrimaryKey)
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH",
                "The PK '" + sqlIndex.Name + "' of the table '" + tableName + "' should be deleted.");
            else
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH",
                "The Index '" + sqlIndex.Name + "' of the table '" + tableName + "' should be deleted.");
          }
        }
        #endregion
      }

      #region Update DB default values setting
      // Default values are removed with FixAllColumns, forceFix, or for system properties.
      foreach (ColumnFullDefinition def in columnsMarkedAsNotNullable)
      {
        VallaraProperty property = def.Property;
        if (PrinoraCacheConfigContainer.FixAllColumns || forceFix || property.IsSystem)
        {
          connection.Dialect.AddSqlCommandDeleteDefaultValue(tableName, property, def.Column, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
            "Default value of the column '" + tableName + "." + property.ColumnName + "' has been deleted.");
        }
        else
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH",
            "Default value of the column '" + tableName + "." + property.ColumnName + "' should be deleted.");
      }
      #endregion

      #region Update DB columns types
      // Type changes need FixAllColumns or forceFix; being a system property is not enough here.
      foreach (ColumnFullDefinition def in columnsToUpdate.Values)
      {
        PrinoraSqlDialect.ColumnSchema column = def.Column;
        if (PrinoraCacheConfigContainer.FixAllColumns || forceFix)
        {
          connection.Dialect.AddSqlCommandFixColumn(tableName, def.Property, column, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "column " + tableName + "." + column.Name + " has been updated.");
        }
        else
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "column " + tableName + "." + column.Name + " must be updated!");
      }
      #endregion

      #region Update DB default not-nullable columns
      // Not-nullable columns are set first, in the offline phase, when the dialect does not force
      // the flag. Those handled are removed afterwards from columnsApprovedAsNullable so the later
      // nullable pass does not emit them again. The removal is deferred because a List cannot be
      // changed while it is being enumerated.
      List<ColumnFullDefinition> columnsToBeSetAsNotNullable = new List<ColumnFullDefinition>();
      foreach (ColumnFullDefinition def in columnsApprovedAsNullable)
      {
        VallaraProperty property = def.Property;
        if (property.SqlColumnIsNullable)
          continue;
        if (connection.Dialect.ForceNullableFlag(property))
          continue;
        if (PrinoraCacheConfigContainer.FixAllColumns || forceFix || property.IsSystem)
        {
          connection.Dialect.AddSqlCommandSetColumnAsNotNullable(tableName, property, def.Column, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "Column '" + tableName + "." + property.ColumnName + "' has been marked as not nullable.");
          columnsToBeSetAsNotNullable.Add(def);
        }
        else
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "Column '" + tableName + "." + property.ColumnName + "' should have been marked as not nullable.");
      }
      foreach (ColumnFullDefinition def in columnsToBeSetAsNotNullable)
      {
        columnsApprovedAsNullable.Remove(def);
      }
      #endregion

      #region Execute and log sql commands
      // First flush: missing columns, index drops, default removals, type fixes and not-nullable
      // settings go to the offline launcher or run directly.
      if (sqlCommands.Count > 0)
      {
        if (offLineCommandsLauncher == null)
          _executeAndLogSqlCommands(connection, sqlCommands);
        else
          offLineCommandsLauncher(sqlCommands);
        sqlCommands.Clear();
      }
      #endregion

      #region Run user-defined migration patch
      // The user patch needs live execution, so it is rejected when an offline launcher is set.
      // Its commands run directly, even when an online launcher exists.
      if (hasUserDefinedPatch)
      {
        if (offLineCommandsLauncher != null)
          throw new VallaraException("OffLine scripts cannot be used with user-defined migration patch (" + tableName + ")");
        VallaraLog.Info(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "Invoking user-defined migration patch");
        // Information factories receive null information; other factories receive their world
        // object's stored information.
        if (factory is VallaraInformationObject.Factory)
          factory.UserDefinedSchemaPatch(null, connection, cache, tableName, sqlCommands);
        else
          factory.UserDefinedSchemaPatch(cache.InformationManager.GetInformation(factory.WorldObject), connection, cache, tableName, sqlCommands);
        if (sqlCommands.Count > 0)
        {
          _executeAndLogSqlCommands(connection, sqlCommands);
          sqlCommands.Clear();
        }
      }
      #endregion

      #region Remove obsolete columns
      // Column removal is only done with FixAllColumns or forceFix, and runs after the user patch
      // in the online phase.
      foreach (PrinoraSqlDialect.ColumnSchema column in columnsToRemove)
      {
        if (PrinoraCacheConfigContainer.FixAllColumns || forceFix)
        {
          connection.Dialect.AddSqlCommandRemoveColumn(tableName, column, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "column " + tableName + "." + column.Name + " has been deleted.");
        }
        else
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "column " + tableName + "." + column.Name + " must be deleted!");
      }
      #endregion

      #region Execute and log sql commands
      // Second flush: column removals go to the online launcher or run directly.
      if (sqlCommands.Count > 0)
      {
        if (onLineCommandsLauncher == null)
          _executeAndLogSqlCommands(connection, sqlCommands);
        else
          onLineCommandsLauncher(sqlCommands);
        sqlCommands.Clear();
      }
      #endregion

      #region Add missing nullable columns
      // Columns added in this run have no schema entry, so they enter the nullable pass with a
      // null column, which sets their nullable flag after creation.
      foreach (VallaraProperty missingColumn in missingColumns)
      {
        VallaraProperty property = missingColumn;
        columnsApprovedAsNullable.Add(new ColumnFullDefinition(property, null));
      }

      if (preCreatedColumns != null)
      {
        foreach (VallaraProperty preCreatedColumn in preCreatedColumns)
        {
          VallaraProperty property = preCreatedColumn;
          columnsApprovedAsNullable.Add(new ColumnFullDefinition(property, null));
        }
      }
      #endregion

      #region Update DB nullable columns types
      // Applies whichever flag the property defines, nullable or not. It is fixed with
      // FixAllColumns, forceFix or for system properties; otherwise it is only reported.
      foreach (ColumnFullDefinition def in columnsApprovedAsNullable)
      {
        VallaraProperty property = def.Property;

        if (connection.Dialect.ForceNullableFlag(property))
          continue;

        if (PrinoraCacheConfigContainer.FixAllColumns || forceFix || property.IsSystem)
        {
          if (property.SqlColumnIsNullable)
            connection.Dialect.AddSqlCommandSetColumnAsNullable(tableName, property, def.Column, sqlCommands);
          else
            connection.Dialect.AddSqlCommandSetColumnAsNotNullable(tableName, property, def.Column, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "Nullable status of column '" + tableName + "." + property.ColumnName + "' has been updated.");
        }
        else
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "Nullable status of column '" + tableName + "." + property.ColumnName + "' is out-of-date.");
      }
      #endregion

      #region Execute and log sql commands
      // Third flush: nullable flags go to the offline launcher or run directly.
      if (sqlCommands.Count > 0)
      {
        if (offLineCommandsLauncher == null)
          _executeAndLogSqlCommands(connection, sqlCommands);
        else
          offLineCommandsLauncher(sqlCommands);
        sqlCommands.Clear();
      }
      #endregion

      #region Update DB indices types
      // Index creation comes last, after all column changes, so new indices see the final column
      // definitions. Null entries in the list are skipped.
      if (connection.Dialect.HandlesIndices)
      {
        foreach (VallaraIndex index in indicesToCreate)
        {
          VallaraIndex vallaraIndex = index;
          if (vallaraIndex == null)
            continue;

          if (PrinoraCacheConfigContainer.FixIndices || forceFix)
          {
            if (vallaraIndex.IsPrimaryKey)
            {
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", "The PK of the table '" + tableName + "' has been created.");
              connection.Dialect.AddSqlCommandCreatePrimaryKey(cache, tableName, factory, sqlCommands);
            }
            else
            {
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                "The index '" + tableName + "." + vallaraIndex.Name + "' has been created.");
              sqlCommands.Add(vallaraIndex.GetSqlCreateString(connection.Dialect, cache));
            }
          }
          else
          {
            if (vallaraIndex.IsPrimaryKey)
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "The PK of the table '" + tableName + "' must be created.");
            else
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "The index '" + tableName + "." + vallaraIndex.Name + "' must be created.");
          }
        }

        // A primary key is updated through the dialect. For other indices the model index is
        // looked up by name first. If that fails, a name equal to "SK_" plus the table name,
        // compared case-insensitively, maps to the secondary key. Last, the table prefix is
        // stripped: with prefix "T_", "T_IDX_A" is looked up as "IDX_A". The index may still be
        // null when passed on.
        foreach (PrinoraSqlDialect.IndexSchema sqlIndex in indicesToUpdate)
        {
          if (PrinoraCacheConfigContainer.FixIndices || forceFix)
          {
            if (sqlIndex.IsPrimaryKey)
            {
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX", 
                "The PK of the table '" + tableName + "' has been updated.");
              connection.Dialect.AddSqlCommandUpdatePrimaryKey(cache, tableName, factory, sqlIndex, sqlCommands);
            }
            else
            {
              VallaraIndex index;
              if (sqlIndex.IsPrimaryKey)
                index = factory.PrimaryKey;
              else
              {
                index = factory.GetIndexByName(sqlIndex.Name);
                if (index == null
                    && string.Equals(sqlIndex.Name, "SK_" + connection.GetTableName(tableName),
                      StringComparison.InvariantCultureIgnoreCase))
                {
                  index = factory.SecondaryKey;
                }
                if (index == null
                    && !string.IsNullOrEmpty(cache.TablePrefix))
                {
                  if (sqlIndex.Name.StartsWith(cache.TablePrefix))
                    index = factory.GetIndexByName(sqlIndex.Name.Substring(cache.TablePrefix.Length));
                }
              }

              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                "The index '" + tableName + "." + sqlIndex.Name + "' has been updated.");
              connection.Dialect.AddSqlCommandUpdateIndex(tableName, sqlIndex, index, cache, sqlCommands);
            }
          }
          else
          {
            if (sqlIndex.IsPrimaryKey)
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "The PK of the table '" + tableName + "' is out-of-date.");
            else
              VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "The index '" + tableName + "." + sqlIndex.Name + "' is out-of-date.");
          }
        }
      }
      #endregion

      #region Execute and log sql commands
      // Fourth flush: index creations and updates go to the online launcher or run directly.
      if (sqlCommands.Count > 0)
      {
        if (onLineCommandsLauncher == null)
          _executeAndLogSqlCommands(connection, sqlCommands);
        else
          onLineCommandsLauncher(sqlCommands);
        sqlCommands.Clear();
      }
      #endregion

      #region Execute and log remaining sql commands
      if (sqlCommands.Count > 0)
      {
        if (offLineCommandsLauncher == null)
          _executeAndLogSqlCommands(connection, sqlCommands);
        else
          offLineCommandsLauncher(sqlCommands);
        sqlCommands.Clear();
      }
      #endregion

      VallaraLog.Info(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                  "<<<<< End of migration of table '" + tableName + "'");
      // Raised only after all other fixes have been applied, so the table is partly migrated when
      // this exception is thrown.
      if (atLeastOneColumnIsMissing)
        throw new VallaraException("The table '" + tableName + "' is incomplete : at least one column is missing");
      #endregion Schema migration
    }

    /// <summary>
    /// With SQL support, the CREATE TABLE statement is sent first, then one statement per
    /// non-primary SQL index, each through the launcher or executed directly. Dialects without SQL
    /// support create the table themselves. In both cases the name is then registered on the
    /// connection info.
    /// </summary>
    internal static void CreateTable(VallaraSqlConnection connection, VallaraCache cache,
                                     VallaraBaseObject.Factory factory, CommandsLauncherDelegate offLineCommandsLauncher)
    {
      string tableName = connection.GetTableName(factory, connection.Dialect.HasExtraColumns());

      if (connection.ConnectionInfo.Dialect.HasSqlSupport)
      {
        string sql = factory.SqlGetCreateString(connection.Dialect, cache);
        if (offLineCommandsLauncher == null)
          connection.ExecuteNonQuery(sql);
        else
          offLineCommandsLauncher(new string[] { sql });

        foreach (VallaraIndex index in factory.Indices)
        {
          VallaraIndex vallaraIndex = index;
          if (vallaraIndex.IsPrimaryKey)
            continue;
          if (!vallaraIndex.IsSqlIndex)
            continue;
          sql = vallaraIndex.GetSqlCreateString(connection.Dialect, cache);
          if (offLineCommandsLauncher == null)
            connection.ExecuteNonQuery(sql);
          else
            offLineCommandsLauncher(new string[] { sql });
        }
      }
      else
        connection.ConnectionInfo.Dialect.CreateTable(connection, tableName);

      connection.ConnectionInfo.AddTableName(connection, tableName);
    }

    public static void DropTable(VallaraSqlConnection connection,
      VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      string tableName = connection.GetTableName(factory, connection.Dialect.HasExtraColumns());
      DropTable(connection, tableName);
    }

    /// <summary>
    /// The name is placed in the statement as given, so it must already be the physical table name.
    /// It is unregistered from the connection info only after the DROP succeeds.
    /// </summary>
    public static void DropTable(VallaraSqlConnection connection, string tableName)
    {
      connection.ExecuteNonQuery("DROP TABLE " + tableName);
      connection.ConnectionInfo.RemoveTableName(connection, tableName);
    }

    /// <summary>
    /// Checks existence through the connection before dropping, so a missing table is not an error
    /// here.
    /// </summary>
    public static void DropTableIfExists(VallaraSqlConnection connection,
                                         VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      if (connection.HasTable(cache, factory))
        DropTable(connection, cache, factory);
    }

    /// <summary>
    /// Creates the table when absent, running commands directly; an existing table is not verified.
    /// </summary>
    internal static void EnsureTableExists(VallaraSqlConnection connection,
                                           VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      if (!connection.HasTable(cache, factory))
        CreateTable(connection, cache, factory);
    }

    /// <summary>
    /// Recurses into module worlds, then imported worlds, before this world's own domains.
    /// processedWorlds stops revisits, so shared or cyclic world references are handled once.
    /// </summary>
    internal static void CreateTables(VallaraBaseWorld world, VallaraSqlConnection cnx, VallaraCache cache,
                                      CommandsLauncherDelegate offLineCommandsLauncher,
                                      List<VallaraBaseWorld> processedWorlds)
    {
      if (processedWorlds.Contains(world))
        return;
      processedWorlds.Add(world);

      foreach (VallaraBaseWorld module in world.ModuleWorlds)
        CreateTables(module, cnx, cache, offLineCommandsLauncher, processedWorlds);
      foreach (VallaraBaseWorld importedWorld in world.ImportedWorlds)
        CreateTables(importedWorld, cnx, cache, offLineCommandsLauncher, processedWorlds);

      List<VallaraBaseObject.Factory> newlyCreatedTables = new List<VallaraBaseObject.Factory>();

      foreach (VallaraDomain domain in world.Domains)
      {
        VallaraBaseObject.Factory factory = domain as VallaraBaseObject.Factory;
        if (factory == null || !factory.HasTable)
          continue;
        string tableName;
        // A missing view cannot be created here, and a missing table is only created when
        // configuration allows it; both cases throw.
        if (!cnx.HasTable(cache, factory, out tableName))
        {
          if (factory.IsSqlView)
          {
            throw new VallaraException("The view '" + tableName + "' does not exist and should be created manually.");
          }

          if (!PrinoraCacheConfigContainer.CreateMissingTables)
            throw new VallaraException(
                              "The table '" + tableName + "' does not exist but the running configuration does not allow to create it.");
          CreateTable(cnx, cache, factory, offLineCommandsLauncher);
          newlyCreatedTables.Add(factory);
        }
      }

      // Cascade-delete constraints are added only for tables created in this call, after every
      // missing table of this world exists.
      if (cache.UsesSqlCascadeDelete)
      {
        #region CASCADE_DELETE on new tables
        foreach (VallaraBaseObject.Factory table in newlyCreatedTables)
          table.SqlCreateCascadeDeleteConstraints(cache, cnx, offLineCommandsLauncher);
        #endregion
      }
    }

    #region Create table
    /// <summary>
    /// Creates the table and its indices, running every statement directly on the connection.
    /// </summary>
    public static void CreateTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      CreateTable(connection, cache, factory, null);
    }
    #endregion

    #endregion Private methods

    #region Internal methods

    /// <summary>
    /// Full configuration with verification allowed, no pre-created columns and direct execution.
    /// </summary>
    internal static bool ConfigureTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      return ConfigureTable(connection, cache, factory, false, null, null, null);
    }

    /// <summary>
    /// Returns true only when the table had to be created; already-configured factories and
    /// verified tables return false. Verification is forced, in this order, by: the system-table
    /// fix flag, the system-table verify flag, VerifyTables (unless the caller asks to skip it), or
    /// a newer meta-model version than the stored one. It runs only with a cache, and forceFix is
    /// true only for system factories with FixSystemTables set.
    /// </summary>
    internal static bool ConfigureTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory,
                                     bool skipSchemaVerification, List<VallaraProperty> preCreatedColumns,
                                     CommandsLauncherDelegate offLineCommandsLauncher,
                                     CommandsLauncherDelegate onLineCommandsLauncher)
    {
      if (cache != null)
      {
        // Marking happens before any database work, so a failure below still leaves the factory
        // marked for this cache.
        if (cache.HasAlreadyBeenConfigured(factory))
          return false;
        cache.MarkAsConfigured(factory);
      }

      if (!connection.HasTable(cache, factory))
      {
        CreateTable(connection, cache, factory, offLineCommandsLauncher);
        return true;
      }

      bool verificationIsForced;
      #region Auto-activation of SchemaVerification if system schema has been updated
      if (_shouldForceFix(factory))
      {
        verificationIsForced = true;
      }
      else if (_shouldForceVerify(factory))
      {
        verificationIsForced = true;
      }
      else if (PrinoraCacheConfigContainer.VerifyTables)
      {
        if (skipSchemaVerification)
          verificationIsForced = false;
        else
          verificationIsForced = true;
      }
      else
      {
        verificationIsForced = false;
        if (cache != null && cache.InformationManager != null)
        {
          if (factory is VallaraInformationObject.Factory)
          {
            // don't do anything
          }
          else
          {
            // Example: meta model 5 in code and 4 in stored information forces verification; equal
            // or lower versions do not.
            int currentMetaModel = factory.WorldObject.BizlogMetaModelVersion;
            IVallaraInformation information = cache.InformationManager.GetInformation(factory.WorldObject);
            if (information != null)
            {
              int lastBuildMetaModel = information.BizlogMetaModelVersion;
              if ((currentMetaModel > lastBuildMetaModel))
              {
                verificationIsForced = true;
                VallaraLog.Info("CACHE_CONFIGURATION",
                            "Bizlog version of schema is out-of-date : verification of factory '" + factory.Name
                            + "' has been forced (meta=" + currentMetaModel
                            + ", schema=" + lastBuildMetaModel + ")");
              }
            }
            else
            {
              VallaraLog.Info("CACHE_CONFIGURATION", "cache.InformationManager.Information = NULL");
            }
          }
        }
      }
      #endregion

      if (verificationIsForced && cache != null)
        _verifyTable(connection, cache, factory, _shouldForceFix(factory),
                   preCreatedColumns, offLineCommandsLauncher, onLineCommandsLauncher);

      return false;
    }

    /// <summary>
    /// Creates or verifies the table with direct execution.
    /// </summary>
    public static void AutoConfigureTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory)
    {
      AutoConfigureTable(connection, cache, factory, null, null);
    }

    /// <summary>
    /// Unlike ConfigureTable, an existing table is always verified with forceFix true, so every
    /// mismatch is fixed regardless of configuration flags. The cache must not be null here.
    /// </summary>
    internal static void AutoConfigureTable(VallaraSqlConnection connection, VallaraCache cache, VallaraBaseObject.Factory factory,
                                            CommandsLauncherDelegate offLineCommandsLauncher,
                                            CommandsLauncherDelegate onLineCommandsLauncher)
    {
      if (cache.HasAlreadyBeenConfigured(factory))
        return;
      cache.MarkAsConfigured(factory);

      if (!connection.HasTable(cache, factory))
      {
        CreateTable(connection, cache, factory, offLineCommandsLauncher);
      }
      else
      {
        _verifyTable(connection, cache, factory, true, null, offLineCommandsLauncher, onLineCommandsLauncher);
      }
    }

    /// <summary>
    /// Uses the same property filter as the first loop of _verifyTable. It returns an empty list
    /// without any SQL when nothing is missing. If any column may not be added, it throws before
    /// executing any command. The returned list matches the preCreatedColumns parameter of
    /// ConfigureTable.
    /// </summary>
    internal static List<VallaraProperty> CreateMissingColumns(VallaraSqlConnection connection, VallaraCache cache,
                                                           VallaraBaseObject.Factory factory, CommandsLauncherDelegate commandsLauncher)
    {
      string tableName = connection.GetTableName(factory, connection.Dialect.HasExtraColumns());
      PrinoraSqlDialect.TableSchema tableSchema = cache.GetDbSchema(connection)[tableName];

      List<VallaraProperty> missingColumns = new List<VallaraProperty>();
      foreach (VallaraProperty property in factory.Properties)
      {
        if (!property.IsEnabled)
          continue;
        if (property.IsVolatile)
          continue;
        if (property.IsMulticolumn)
          continue;

        PrinoraSqlDialect.ColumnSchema column = tableSchema[property.ColumnName];

        if (column == null)
          missingColumns.Add(property);
      }
      if (missingColumns.Count == 0)
        return missingColumns;

      List<string> sqlCommands = new List<string>();

      VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                     ">>>>> Start of migration of table '" + tableName + "', creating missing columns");

      bool atLeastOneColumnIsMissing;
      _getSqlCommandsToCreateMissingColumns(connection, tableName,
                                            _shouldForceFix(factory), missingColumns, sqlCommands, out atLeastOneColumnIsMissing);
      if (atLeastOneColumnIsMissing)
        throw new VallaraException("The table '" + tableName + "' is incomplete : at least one column is missing");

      if (commandsLauncher == null)
        _executeAndLogSqlCommands(connection, sqlCommands);
      else
        commandsLauncher(sqlCommands);
      VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                     "<<<<< End of migration of table '" + tableName + "', missing columns have been created");

      return missingColumns;
    }

    /// <summary>
    /// Adds one ADD COLUMN command per permitted property. Permission comes from FixMissingColumns,
    /// FixAllColumns, forceFix or the property being a system one. Others are only reported and set
    /// the out flag; this method never throws itself.
    /// </summary>
    private static void _getSqlCommandsToCreateMissingColumns(VallaraSqlConnection connection, string tableName,
                                                              bool forceFix,
                                                              List<VallaraProperty> missingColumns,
                                                              List<string> sqlCommands,
                                                              out bool atLeastOneColumnIsMissing)
    {
      atLeastOneColumnIsMissing = false;
      foreach (VallaraProperty prop in missingColumns)
      {
        VallaraProperty property = prop;
        if (PrinoraCacheConfigContainer.FixMissingColumns || PrinoraCacheConfigContainer.FixAllColumns
            || forceFix || property.IsSystem)
        {
          connection.Dialect.AddSqlCommandAddColumn(tableName, property, sqlCommands);
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_FIX",
                         "column " + tableName + "." + property.ColumnName + " has been created.");
        }
        else
        {
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "TABLE_MISMATCH", "column " + tableName + "." +
                                                                              property.ColumnName +
                                                                              " must be added.");
          atLeastOneColumnIsMissing = true;
        }
      }
    }

    /// <summary>
    /// Only system factories can be force-fixed, and only when FixSystemTables is set.
    /// </summary>
    private static bool _shouldForceFix(VallaraBaseObject.Factory factory)
    {
      if (factory is IPrinoraSystemFactory)
      {
        return PrinoraCacheConfigContainer.FixSystemTables;
      }
      return false;
    }

    /// <summary>
    /// Only system factories can be force-verified, and only when VerifySystemTables is set.
    /// </summary>
    private static bool _shouldForceVerify(VallaraBaseObject.Factory factory)
    {
      if (factory is IPrinoraSystemFactory)
      {
        return PrinoraCacheConfigContainer.VerifySystemTables;
      }
      return false;
    }

    /// <summary>
    /// Runs the commands one by one in order, logging each unless hidden. The first failure is
    /// wrapped and thrown; commands already run stay applied, and the rest are skipped.
    /// </summary>
    private static void _executeAndLogSqlCommands(VallaraSqlConnection connection, IEnumerable<string> sqlCommands)
    {
      foreach (string sql in sqlCommands)
      {
        if (!PrinoraSqlConfigContainer.HideMigrationCommands)
          VallaraLog.Warning(VallaraLog.LogDomains.DataBaseUpgrade, "SCHEMA_UPGRADE", sql);
        try
        {
          connection.ExecuteNonQuery(sql);
        }
        catch (Exception ex)
        {
          throw new VallaraException(ex, "Table fix failed");
        }
      }
    }

    #endregion Internal methods

    /// <summary>
    /// Receives a batch of SQL statements in place of direct execution. In _verifyTable the offline
    /// and online launchers receive different phases.
    /// </summary>
    internal delegate void CommandsLauncherDelegate(IEnumerable<string> sqlCommands);
  }
}
