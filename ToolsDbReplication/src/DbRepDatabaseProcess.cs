/*
 * Copies a whole source database into a target one, one table at a time, by running a
 * DbRepFactoryProcess for each table and forwarding its events to this object's listeners. One
 * Execute overload takes the table list from the source schema and builds each table's metadata
 * from SQL. The other walks a world with its module and imported worlds, and uses their factories.
 * Each table's result goes into the supplied error container, and a failure on one table does not
 * stop the rest. The value transformation handler and the event forwards are handed to each
 * per-table process before it runs.
 */
using System;
using System.Collections.Generic;

using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Meta;

namespace Tools.DbReplication {
	public class DbRepDatabaseProcess {
		
		private PrinoraSqlConnectionInfo _sourceCnxInfo;
		private PrinoraSqlConnectionInfo _targetCnxInfo;
		/// <summary>
		/// Used only by the table-name overload of Execute, where it is passed on when a factory is
		/// built from a source table's SQL definition.
		/// </summary>
		private PrinoraSqlConnectionInfo.IDynamicFactoryCreationHandler _dynamicCreationHandler;
		private IDbRepValueTransformationHandler _valueTransformationHandler;

		public event DbRepFactoryProcess.EnterReplicationHandler EnterReplication;
		public event DbRepFactoryProcess.LeaveReplicationHandler LeaveReplication;
		public event DbRepFactoryProcess.ErrorReplicationHandler ErrorReplication;

		public DbRepDatabaseProcess(PrinoraSqlConnectionInfo sourceCnxInfo, PrinoraSqlConnectionInfo targetCnxInfo) {
			_sourceCnxInfo = sourceCnxInfo;
			_targetCnxInfo = targetCnxInfo;
		}

		public IDbRepValueTransformationHandler ValueTransformationHandler {
			get { return _valueTransformationHandler; }
			set { _valueTransformationHandler = value; }
		}

		public PrinoraSqlConnectionInfo.IDynamicFactoryCreationHandler DynamicCreationHandler {
			get { return _dynamicCreationHandler; }
			set { _dynamicCreationHandler = value; }
		}

		/// <summary>
		/// Table names are read on a connection that is released before any table is copied, so no
		/// source connection stays open for the whole run.
		/// </summary>
		public void Execute(VallaraErrorContainer errorContainer) {
			string[] tablenames = null;
			using(VallaraSqlConnection cnx = _sourceCnxInfo.AllocDbConnection()) {
				tablenames = _sourceCnxInfo.Dialect.GetTableNames(cnx);
			}
			foreach(string tablename in tablenames) {
				// The check uses the target dialect, because the table would be created in the
				// target.
				if (_targetCnxInfo.Dialect.IsSystemTable(tablename)) {
					errorContainer.AddWarning("The table '" + tablename + "' was skipped as it matches a system table in the target db");
					continue; // Ne pas reproduire la table...
				} else {
					// The try also covers building the factory from the source SQL, so a table
					// whose definition cannot be read is logged as an error and the loop moves on.
					try {
						DbRepFactoryProcess rep = new DbRepFactoryProcess(_sourceCnxInfo, _targetCnxInfo, tablename, _dynamicCreationHandler);
						rep.ValueTransformationHandler = this.ValueTransformationHandler;
						_setEventsRedirections(rep);
						rep.Execute();
						errorContainer.AddInformation("The table '" + tablename + "' was processed successfully");
					} catch (Exception e) {
						errorContainer.AddError("Error while processing table '" + tablename + "' : " + VallaraException.GetFullMessage(e));
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other overload, this one adds no information entry for a factory that
		/// succeeds; only failures are recorded.
		/// </summary>
		public void Execute(VallaraErrorContainer errorContainer, VallaraBaseWorld worldToReplicate) {
			List<VallaraBaseWorld> worlds = new List<VallaraBaseWorld>();
			_fillWorldsList(worldToReplicate, worlds);
			// Several factories can share one table name, and only the first met in world order is
			// replicated; for example, two classes on table T give one copy of T.
			List<string> tableAlreadyCreated = new List<string>();
			foreach(VallaraBaseWorld world in worlds) {
				foreach (VallaraBaseObject.Factory factory in world.Classes) {
					try {
						if (!factory.HasTable) continue;
						if (tableAlreadyCreated.Contains(factory.TableName)) continue;
						// The name is recorded before replication, so a later factory with the
						// same table name does not retry a table that failed.
						tableAlreadyCreated.Add(factory.TableName);
						DbRepFactoryProcess rep = new DbRepFactoryProcess(_sourceCnxInfo, _targetCnxInfo, factory);
						rep.ValueTransformationHandler = this.ValueTransformationHandler;
						_setEventsRedirections(rep);
						rep.Execute();
					} catch (Exception e) {
						errorContainer.AddError("Error while processing factory '" + factory.Name + "' : " + VallaraException.GetFullMessage(e));
					}
				}
			}
		}

		private void _factoryEventRedirection_EnterReplication(VallaraBaseObject.Factory factory) {
			EnterReplication(factory);
		}

		private void _factoryEventRedirection_LeaveReplication(VallaraBaseObject.Factory factory, int replicatedRowsCount, double durationInMillis) {
			LeaveReplication(factory, replicatedRowsCount, durationInMillis);
		}

		private void _factoryEventRedirection_ErrorReplication(VallaraBaseObject.Factory factory, string errorMessage) {
			ErrorReplication(factory, errorMessage);
		}

		/// <summary>
		/// Each forward is wired only if this object's event has a subscriber when the per-table
		/// process is set up; listeners are checked once per process, not per event.
		/// </summary>
		private void _setEventsRedirections(DbRepFactoryProcess factoryProcess) {
			if (EnterReplication != null) factoryProcess.EnterReplication += new DbRepFactoryProcess.EnterReplicationHandler(_factoryEventRedirection_EnterReplication);
			if (LeaveReplication != null) factoryProcess.LeaveReplication += new DbRepFactoryProcess.LeaveReplicationHandler(_factoryEventRedirection_LeaveReplication);
			if (ErrorReplication != null) factoryProcess.ErrorReplication += new DbRepFactoryProcess.ErrorReplicationHandler(_factoryEventRedirection_ErrorReplication);
		}

		private void _fillWorldsList(VallaraBaseWorld rootWorld, List<VallaraBaseWorld> worlds) {
			// The Contains check stops the recursion on worlds reached twice, cycles included. The
			// list ends up depth-first, with the root first and modules before imports.
			if (worlds.Contains(rootWorld)) return;
			worlds.Add(rootWorld);
			foreach(VallaraBaseWorld moduleWorld in rootWorld.ModuleWorlds) _fillWorldsList(moduleWorld, worlds);
			foreach(VallaraBaseWorld importWorld in rootWorld.ImportedWorlds) _fillWorldsList(importWorld, worlds);
		}
	}
}
