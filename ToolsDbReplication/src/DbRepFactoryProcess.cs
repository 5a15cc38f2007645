/*
 * Copies one table, described by a factory, from a source connection into a target connection
 * where that table must not exist yet. Execute creates the table in the target, selects the
 * non-skipped columns from the source, and pushes every row through a prepared INSERT built by
 * _prepareCommand. A transformation handler may rewrite each value on the way. Positions are
 * shared: the i-th property is the i-th selected column and the i-th insert parameter.
 * EnterReplication fires first, ErrorReplication fires on failure before the exception is
 * rethrown, and LeaveReplication fires last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Tools.DbReplication {

	public class DbRepFactoryProcess {
		
		private PrinoraSqlConnectionInfo _sourceCnxInfo;
		private PrinoraSqlConnectionInfo _targetCnxInfo;
		private VallaraBaseObject.Factory _factory;
		private IDbRepValueTransformationHandler _valueTransformationHandler;

		public delegate void EnterReplicationHandler(VallaraBaseObject.Factory factory);
		public event EnterReplicationHandler EnterReplication;
		public delegate void LeaveReplicationHandler(VallaraBaseObject.Factory factory, int replicatedRowsCount, double durationInMillis);
		public event LeaveReplicationHandler LeaveReplication;
		public delegate void ErrorReplicationHandler(VallaraBaseObject.Factory factory, string errorMessage);
		public event ErrorReplicationHandler ErrorReplication;

		public DbRepFactoryProcess(PrinoraSqlConnectionInfo sourceCnxInfo, PrinoraSqlConnectionInfo targetCnxInfo, VallaraBaseObject.Factory factory) {
			_sourceCnxInfo = sourceCnxInfo;
			_targetCnxInfo = targetCnxInfo;
			_factory = factory;
		}

		/// <summary>
		/// Builds the factory from the source table's SQL definition. A failure there happens
		/// before the object exists, so no event is raised for it.
		/// </summary>
		public DbRepFactoryProcess(PrinoraSqlConnectionInfo sourceCnxInfo, PrinoraSqlConnectionInfo targetCnxInfo, string tableName, PrinoraSqlConnectionInfo.IDynamicFactoryCreationHandler creationHandler) : this(sourceCnxInfo, targetCnxInfo, sourceCnxInfo.GetFactoryFromSql(tableName, creationHandler)) {
		}

		public IDbRepValueTransformationHandler ValueTransformationHandler {
			get { return _valueTransformationHandler; }
			set { _valueTransformationHandler = value; }
		}

		public PrinoraSqlConnectionInfo SourceCnxInfo {
			get { return _sourceCnxInfo; }
		}

		public PrinoraSqlConnectionInfo TargetCnxInfo {
			get { return _targetCnxInfo; }
		}

		public VallaraBaseObject.Factory Factory {
			get { return _factory; }
		}

		/// <summary>
		/// For properties A and B this produces INSERT INTO &lt;T&gt; (&lt;A&gt;, &lt;B&gt;) VALUES
		/// (&lt;p0&gt;, &lt;p1&gt;), with names and placeholders formatted by the target dialect.
		/// The SQL text uses the Set form of each index and the parameter name uses the Define
		/// form. Parameters are added in property order, so index i can be filled later by
		/// PutSqlValue.
		/// </summary>
		private void _prepareCommand(IDbCommand prepareStatemement, VallaraProperty[] properties) {
			PrinoraSqlDialect dialect = TargetCnxInfo.Dialect;
			StringBuilder s = new StringBuilder();
			s.Append("INSERT INTO ");
			s.Append(dialect.BracketName(Factory.TableName));
			List<string> colNames = new List<string>();
			List<string> valNames = new List<string>();
			for(int i = 0; i < properties.Length; i++) {
				colNames.Add(dialect.BracketName(properties[i].ColumnName));
				valNames.Add(dialect.GetParameterString(i, properties[i].RawDomain.SqlDomain, VallaraSqlConnection.ParameterUsageEnum.Set));
				IDbDataParameter param = prepareStatemement.CreateParameter();
				param.ParameterName = dialect.GetParameterString(i, properties[i].RawDomain.SqlDomain, VallaraSqlConnection.ParameterUsageEnum.Define);
				param.SourceColumn = properties[i].ColumnName;
				properties[i].RawDomain.FillDbParameter(dialect, param);
				prepareStatemement.Parameters.Add(param);
			}
			s.Append(" (");
			s.Append(string.Join(", ", colNames.ToArray()));
			s.Append(") VALUES (");
			s.Append(string.Join(", ", valNames.ToArray()));
			s.Append(")");
			prepareStatemement.CommandText = s.ToString();
			// The command is prepared once and reused for every row of the copy.
			prepareStatemement.Prepare();
		}

		public void Execute() {
			int replicatedRowsCount = 0;
			// The count goes up only after an insert succeeds, so if the fourth row fails,
			// LeaveReplication reports 3.
			DateTime start = DateTime.Now;
			if (EnterReplication != null) EnterReplication(this.Factory);
			try {
				// Nothing here drops a table created before a later step failed, so a second
				// attempt stops at this existence check until that table is removed.
				using (VallaraSqlConnection targetCnx = TargetCnxInfo.AllocDbConnection()) {
					// Vérifier que la table n'existe pas déjà...
					if (TargetCnxInfo.HasTable(targetCnx, _factory.TableName)) {
						throw new VallaraException("The table '" + _factory.TableName + "' already exists");
					}
					// Créer la nouvelle table
					PrinoraSqlSchemaUpgrader.CreateTable(targetCnx, null, _factory);
				}
				// Recherche de propriétés à traiter (skip system cols...)
				List<VallaraProperty> properties = new List<VallaraProperty>();
				foreach (VallaraProperty property in Factory.Properties) {
					// Skipping is decided with the source dialect; a skipped column is neither
					// selected nor inserted.
					if (!VallaraBaseObject.SkipColumn(null, property, SourceCnxInfo.Dialect)) properties.Add(property); 
				}
				VallaraProperty[] propertyArray = properties.ToArray();
				// Préparation de la requete de recopie...
				string query = "SELECT ";
				for(int i = 0; i < propertyArray.Length; i++) {
					if (i > 0) query = query + ",";
					query = query + SourceCnxInfo.Dialect.BracketName(propertyArray[i].ColumnName);
				}
				query = query + " FROM " + SourceCnxInfo.Dialect.BracketName(Factory.TableName);
				// Exécuter les requetes de recopie...
				using (VallaraSqlConnection sourceCnx = SourceCnxInfo.AllocDbConnection()) {
					VallaraSqlResultSet results = sourceCnx.ExecuteQuery(query);
					// The target connection and insert command are set up only when the source has
					// at least one row; an empty source still leaves the created, empty table.
					if (results.MoveNext()) {
						using (VallaraSqlConnection targetCnx = TargetCnxInfo.AllocDbConnection()) {
							IDbCommand prepareStatemement = targetCnx.CreateCommand();
							_prepareCommand(prepareStatemement, propertyArray);
							// boucle d'insertion des données sources dans la cible...
							do {
								for (int i = 0; i < propertyArray.Length; i++) {
									// Values are read by position i, which relies on the SELECT
									// listing columns in the same order as propertyArray.
									object val = propertyArray[i].RawDomain.GetSqlValue(null, SourceCnxInfo.Dialect, results, i);
									// The handler gets val by reference, and whatever it leaves
									// there is the value that gets bound and inserted.
									if (_valueTransformationHandler != null) _valueTransformationHandler.TransformValue(Factory, propertyArray[i], ref val);
									propertyArray[i].PutSqlValue(targetCnx.Dialect, val, prepareStatemement, i);
								}
								targetCnx.ExecuteNonQuery(prepareStatemement);
								replicatedRowsCount++;
							}
							while (results.MoveNext());
						}
					}
					// Closed whether or not the table had rows, so the connection goes back to the
					// pool without an open reader.
					results.Close();
				}
			} catch(Exception e) {
				// The error event only reports; the exception is rethrown, so DbRepDatabaseProcess
				// still catches and logs it for this table.
				if (ErrorReplication != null) ErrorReplication(this.Factory, VallaraException.GetFullMessage(e));
				throw;
			}
			finally {
				// This block runs on success and on failure alike, after any error event, and
				// reports the rows inserted so far with the time measured from DateTime.Now.
				if (LeaveReplication != null) {
					DateTime end = DateTime.Now;
					LeaveReplication(this.Factory, replicatedRowsCount, (end - start).TotalMilliseconds);
				}
			}
		}
	}
}
