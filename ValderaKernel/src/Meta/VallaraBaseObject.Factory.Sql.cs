using System;
using System.Collections;
using System.Data;
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
	public abstract partial class VallaraBaseObject
	{
		public abstract partial class Factory
		{
			#region Keys and indices

			public VallaraIndex PrimaryKey
			{
				get { return _primaryKey; }
			}

			/// <summary>
			/// The primary key is the single Guid InstanceId property.
			/// </summary>
			public bool UseGuidAsPK
			{
				get { return _useGuidAsPK; }
				protected set { _useGuidAsPK = value; }
			}

			/// <summary>
			/// The indices declared by this class, primary key included, in declaration order.
			/// </summary>
			public VallaraIndex[] Indices
			{
				get { return _indices; }
			}

			/// <summary>
			/// Called by the VallaraIndex constructor.
			/// </summary>
			internal void AddIndex(VallaraIndex index)
			{
				VallaraIndex[] indices = new VallaraIndex[_indices.Length + 1];
				Array.Copy(_indices, indices, _indices.Length);
				indices[_indices.Length] = index;
				_indices = indices;
			}

			/// <summary>
			/// The index of that name (case ignored, as names also come back from the database), or null.
			/// </summary>
			public VallaraIndex GetIndexByName(string name)
			{
				foreach (VallaraIndex index in _indices)
				{
					if (string.Equals(index.Name, name, StringComparison.OrdinalIgnoreCase))
						return index;
				}
				return null;
			}

			/// <summary>
			/// Same as GetIndexByName, but an unknown name is an error.
			/// </summary>
			public VallaraIndex FindIndexByName(string name)
			{
				VallaraIndex index = GetIndexByName(name);
				if (index == null)
					throw new VallaraException("index " + name + " not found in class " + Name);
				return index;
			}

			#endregion

			#region Flat mode

			public bool IsFlatTable
			{
				get { return _flatCount > 0; }
			}

			public int FlatCount
			{
				get { return _flatCount; }
			}

			public VallaraClass.FlatModeEnum FlatFormat
			{
				get { return _flatFormat; }
			}

			public string FlatPrefix
			{
				get { return _flatPrefix; }
			}

			#endregion

			#region Commit

			/// <summary>
			/// True when a row holds large values (memo, XML or binary columns): such rows are
			/// written one statement at a time instead of in batches.
			/// </summary>
			public bool FatWeigthCommit
			{
				get
				{
					if (_fatWeightCommit == null)
					{
						bool fat = false;
						foreach (VallaraProperty p in TableColumns)
						{
							VallaraDomain dom = p.RawDomain;
							if (dom is VallaraMemo.Domain || dom is VallaraXmlDocument.Domain || dom.Type == typeof(byte[]))
							{
								fat = true;
								break;
							}
						}
						_fatWeightCommit = fat;
					}
					return _fatWeightCommit.Value;
				}
			}

			/// <summary>
			/// Builds an instance from one replication line: each enabled property as one "&lt;value&gt;"
			/// group, in the order of Properties (see RecoverFromSerialized).
			/// </summary>
			internal VallaraBaseObject DeserializeValues(VallaraCache cache, VallaraMainManager mainManager, string s)
			{
				VallaraBaseObject obj = NewInstance(mainManager ?? cache.MainManager);
				int off = 0;
				foreach (VallaraProperty prop in Properties)
				{
					if (!prop.IsEnabled) continue;
					if (off >= s.Length || s[off] != '<') throw new VallaraException("bad format: '<' expected: " + s.Substring(Math.Min(off, s.Length)));
					int offEnd = s.IndexOf('>', off + 1);
					if (offEnd <= off) throw new VallaraException("bad format: '>' expected: " + s.Substring(off));
					string str = s.Substring(off + 1, offEnd - (off + 1));
					obj.BizlogContext.WriteBasicValue(prop, prop.RawDomain.ParseValue(str));
					off = offEnd + 1;
				}
				return obj;
			}

			#endregion

			#region SQL names

			public string SqlGetTableName(PrinoraSqlConnectionInfo connectionInfo, bool bracketed)
			{
				string tableName = GetTableName(connectionInfo);
				return bracketed ? connectionInfo.Dialect.BracketName(tableName) : tableName;
			}

			/// <summary>
			/// Alias of this class's table in a FROM clause with several tables.
			/// </summary>
			public string GetSqlAlias(PrinoraSqlConnectionInfo connectionInfo)
			{
				return connectionInfo.Dialect.BracketName(connectionInfo.TablePrefix + _shortTableName);
			}

			string _sqlTableName(PrinoraSqlDialect dialect, VallaraCache cache)
			{
				// Without a cache (a plain copy of the table), the class's own table name.
				return dialect.BracketName(cache == null ? TableName : cache.GetTableName(this, dialect.HasExtraColumns()));
			}

			public string SqlGetFirstColumnName(PrinoraSqlDialect dialect, VallaraCache cache)
			{
				foreach (VallaraProperty p in Properties)
				{
					if (SkipColumn(cache, p, dialect)) continue;
					return p.GetFirstSqlColumnName(dialect);
				}
				throw new VallaraException("class " + Name + " has no column");
			}

			#endregion

			#region SQL conditions

			public string SqlCombineConditions(VallaraCache cache, string cond1, string cond2)
			{
				return PrinoraSqlBuilder._sqlCombineConditions(cond1, cond2);
			}

			/// <summary>
			/// Adds the conditions on the cache parameter properties.
			/// </summary>
			public string SqlCombineCacheConditions(VallaraCache cache, string sqlCondition)
			{
				return PrinoraSqlBuilder._sqlCombineConditions(PrinoraSqlBuilder._sqlGetCacheConditions(this, cache), sqlCondition);
			}

			/// <summary>
			/// For a class read from several original tables (unprefixed names), adds their join.
			/// </summary>
			public string SqlCombineOriginalTableJoin(string sqlCondition, bool prefixed)
			{
				if (prefixed || _originalTableNames.Length < 2 || string.IsNullOrEmpty(_originalTableJoin))
					return sqlCondition;
				return PrinoraSqlBuilder._sqlCombineConditions(sqlCondition, _originalTableJoin);
			}

			#endregion

			#region SQL select

			public string SqlGetQueryString(PrinoraQueryContext query)
			{
				return PrinoraSqlBuilder.SqlGetQueryString(query);
			}

			public string SqlGetQueryString(PrinoraQueryContext query, string fromClause, bool prefixByTable, string tableAlias)
			{
				return PrinoraSqlBuilder._sqlGetQueryString(query, fromClause, prefixByTable, tableAlias);
			}

			/// <summary>
			/// The query sorted on the primary key unless it has its own order.
			/// </summary>
			public string SqlGetSortedQueryString(PrinoraSqlDialect dialect, PrinoraQueryContext query)
			{
				if (string.IsNullOrEmpty(query.SqlOrderByClause) && PrimaryKey != null)
					query.SetSqlOrderByClause(PrimaryKey.GetSqlColumnNames(dialect, "ASC"));
				return SqlGetQueryString(query);
			}

			#endregion

			#region SQL insert, update, delete

			// Columns are visited in the order of Properties, as VallaraBaseObject.PutSqlValues binds
			// the parameters of the prepared commands.

			public string SqlGetInsertString(PrinoraContext context, PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance)
			{
				return _sqlInsert(context, dialect, bizlogInstance.BizlogContext.Cache, bizlogInstance, null);
			}

			public string SqlGetUpdateString(PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance)
			{
				return SqlGetUpdateString(dialect, bizlogInstance, null);
			}

			/// <summary>
			/// Null when none of the given properties is to be written.
			/// </summary>
			public string SqlGetUpdateString(PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance, BitArray props)
			{
				using (PrinoraContext context = PrinoraContext.FromMainManager(bizlogInstance.MainManager))
				{
					return _sqlUpdate(context.QueryContext, dialect, bizlogInstance.BizlogContext.Cache, bizlogInstance, props, null);
				}
			}

			public string SqlGetDeleteString(PrinoraSqlDialect dialect, VallaraBaseObject bizlogInstance)
			{
				using (PrinoraContext context = PrinoraContext.FromMainManager(bizlogInstance.MainManager))
				{
					return _sqlDelete(context.QueryContext, dialect, bizlogInstance.BizlogContext.Cache, bizlogInstance, null);
				}
			}

			internal void SqlPrepareInsert(PrinoraContext context, PrinoraSqlDialect dialect, VallaraCache cache, IDbCommand command)
			{
				command.CommandText = _sqlInsert(context, dialect, cache, null, command);
			}

			internal void SqlPrepareUpdate(PrinoraContext context, PrinoraSqlDialect dialect, VallaraCache cache, IDbCommand command, BitArray modifiedProps)
			{
				command.CommandText = _sqlUpdate(context.QueryContext, dialect, cache, null, modifiedProps, command);
			}

			internal void SqlPrepareDelete(PrinoraContext context, PrinoraSqlDialect dialect, VallaraCache cache, IDbCommand command)
			{
				command.CommandText = _sqlDelete(context.QueryContext, dialect, cache, null, command);
			}

			/// <summary>
			/// With an instance the values are written as literals; without one, as parameters
			/// defined in the command.
			/// </summary>
			string _sqlInsert(PrinoraContext context, PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject bizlogInstance, IDbCommand command)
			{
				StringBuilder columns = new StringBuilder();
				StringBuilder values = new StringBuilder();
				foreach (VallaraProperty p in Properties)
				{
					if (SkipColumn(cache, p, dialect)) continue;
					if (columns.Length > 0)
					{
						columns.Append(", ");
						values.Append(", ");
					}
					p.AppendSqlColumnName(dialect, null, false, columns);
					p.AppendSqlColumnValue(context, dialect, bizlogInstance, values);
					if (command != null) p.CreateSqlParameter(dialect, command);
				}
				return "INSERT INTO " + _sqlTableName(dialect, cache) + " (" + columns + ") VALUES (" + values + ")";
			}

			string _sqlUpdate(PrinoraQueryContext queryContext, PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject bizlogInstance, BitArray props, IDbCommand command)
			{
				StringBuilder set = new StringBuilder();
				foreach (VallaraProperty p in Properties)
				{
					if (props != null && !props[p.ValueOffset]) continue;
					if (SkipColumn(cache, p, dialect) || p.BelongsToPrimaryKey) continue;
					if (set.Length > 0) set.Append(", ");
					p.AppendSqlColumnAssignment(queryContext, dialect, bizlogInstance, ", ", set, false);
					if (command != null) p.CreateSqlParameter(dialect, command);
				}
				if (set.Length == 0)
					return null;
				return "UPDATE " + _sqlTableName(dialect, cache) + " SET " + set + " WHERE " + _sqlKeyCondition(queryContext, dialect, cache, bizlogInstance, true, command);
			}

			string _sqlDelete(PrinoraQueryContext queryContext, PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject bizlogInstance, IDbCommand command)
			{
				return "DELETE FROM " + _sqlTableName(dialect, cache) + " WHERE " + _sqlKeyCondition(queryContext, dialect, cache, bizlogInstance, PrimaryKey != null, command);
			}

			/// <summary>
			/// The row is found by its primary key columns, or by all the other columns when the
			/// class has no primary key.
			/// </summary>
			string _sqlKeyCondition(PrinoraQueryContext queryContext, PrinoraSqlDialect dialect, VallaraCache cache, VallaraBaseObject bizlogInstance, bool primary, IDbCommand command)
			{
				StringBuilder where = new StringBuilder();
				foreach (VallaraProperty p in Properties)
				{
					if (SkipColumn(cache, p, dialect) || p.BelongsToPrimaryKey != primary) continue;
					if (where.Length > 0) where.Append(" AND ");
					p.AppendSqlColumnAssignment(queryContext, dialect, bizlogInstance, " AND ", where, true);
					if (command != null) p.CreateSqlParameter(dialect, command);
				}
				return where.ToString();
			}

			#endregion

			#region SQL schema

			/// <summary>
			/// CREATE TABLE with every stored column and the primary key; the other indices are
			/// created apart (VallaraIndex.GetSqlCreateString).
			/// </summary>
			public string SqlGetCreateString(PrinoraSqlDialect dialect, VallaraCache cache)
			{
				StringBuilder sbuf = new StringBuilder();
				sbuf.Append("CREATE TABLE ");
				sbuf.Append(_sqlTableName(dialect, cache));
				sbuf.Append(" (");
				int count = 0;
				foreach (VallaraProperty p in Properties)
				{
					if (SkipColumn(cache, p, dialect)) continue;
					if (count++ > 0) sbuf.Append(", ");
					p.AppendSqlCreateString(dialect, cache, sbuf);
				}
				if (PrimaryKey != null)
				{
					sbuf.Append(", PRIMARY KEY (");
					sbuf.Append(PrimaryKey.GetPropertiesString(dialect));
					sbuf.Append(")");
				}
				sbuf.Append(")");
				return sbuf.ToString();
			}

			/// <summary>
			/// For each vital relationship, the rows of the sub-object table are deleted with their
			/// owner: the leading columns of the sub-object index hold the owner's primary key.
			/// </summary>
			internal void SqlCreateCascadeDeleteConstraints(VallaraCache cache, VallaraSqlConnection cnx, PrinoraSqlSchemaUpgrader.CommandsLauncherDelegate offLineCommandsLauncher)
			{
				PrinoraSqlDialect dialect = cnx.Dialect;
				foreach (VallaraProperty prop in Properties)
				{
					if (!prop.IsVitalRelationship) continue;
					VallaraIndex subIndex = ((VallaraIndexExpression)prop.Expression.SubExpression).Index;
					VallaraBaseObject.Factory sub = subIndex.DeclaringClass;
					if (!sub.HasTable || PrimaryKey == null || subIndex.Properties.Length < PrimaryKey.Properties.Length) continue;

					StringBuilder subColumns = new StringBuilder();
					for (int i = 0; i < PrimaryKey.Properties.Length; i++)
					{
						if (i > 0) subColumns.Append(", ");
						subIndex.Properties[i].AppendSqlColumnName(dialect, null, false, subColumns);
					}
					string subTable = cache.GetTableName(sub, dialect.HasExtraColumns());
					string sql = "ALTER TABLE " + dialect.BracketName(subTable)
						+ " ADD CONSTRAINT " + dialect.BracketName(cache.GetIndexName("FK_" + sub.TableName + "_" + prop.Name, dialect.HasExtraColumns()))
						+ " FOREIGN KEY (" + subColumns + ") REFERENCES " + _sqlTableName(dialect, cache)
						+ " (" + PrimaryKey.GetPropertiesString(dialect) + ") ON DELETE CASCADE";
					if (offLineCommandsLauncher == null)
						cnx.ExecuteNonQuery(sql);
					else
						offLineCommandsLauncher(new string[] { sql });
				}
			}

			#endregion
		}
	}
}
