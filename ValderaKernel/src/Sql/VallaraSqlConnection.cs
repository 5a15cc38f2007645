/*
 * Wraps one ADO.NET connection taken from a connection pool and runs SQL on it. It can hold an
 * optional transaction, which every command it builds joins. It turns business-object inserts,
 * updates, deletes and queries into statements, and reads result sets back into instances,
 * iterators or counts. Init parses a "driver:body" URL, builds a provider connection string and
 * opens the raw connection. The raw connection, the current transaction and the connection info
 * (the source of Dialect) are shared by nearly every member, so Init or the two-argument
 * constructor must run first. AutoCommit(false) or OpenSnapShotForReading opens a transaction that
 * Commit or Rollback clears, and Release, Discard or Dispose hand the wrapper back to its pool.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;
using Valdera.Kernel.Diagnostics.MonitorService;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Meta.Marker;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.Interface;
using Valdera.Kernel.Sql.MonitorService;
using OleDbConnection = System.Data.OleDb.OleDbConnection;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    ///   Connection wrapper with extended error handling
    /// </summary>
    public sealed class VallaraSqlConnection : VallaraObject, IDisposable
    {
        #region Instance members
        /// <summary>
        /// Pool that takes this wrapper back on Release, Discard and Dispose, and whose select,
        /// insert, update and delete counters are raised after successful statements.
        /// </summary>
        private readonly VallaraSqlConnectionPool _pool;
        /// <summary>
        /// Raw provider connection. It is set by Init or by the constructor that takes an
        /// IDbConnection, stays null when the pool constructor runs with initConnection false, and
        /// is set to null again by Close.
        /// </summary>
        private IDbConnection _connection = null;
        /// <summary>
        /// Read once, when the type is first used, from configuration with a default of false. It
        /// only gates the verbose "Connections" log lines and never changes behaviour.
        /// </summary>
        internal static readonly bool LogsEnabled = SctConfiguration.GetBooleanValue(
            VallaraConfigurationKeys.SqlConnectionsLogsEnabled, false);
        /// <summary>
        /// Assigned only by the Azure branch of Init; for every other driver type it stays null.
        /// </summary>
        private IPrinoraConnectionExtender _connectionExt;
        /// <summary>
        /// Current transaction, or null for auto-commit. The execute paths and CreateCommand attach
        /// it to each command so statements join it.
        /// </summary>
        private IDbTransaction _transaction = null;
        /// <summary>
        /// Source of Dialect, which most members dereference, so it must be non-null before
        /// anything is executed.
        /// </summary>
        private PrinoraSqlConnectionInfo _connectionInfo = null;
        /// <summary>
        /// Not changed inside this class; the pool reads and writes it through IsInUse and
        /// UseCounter.
        /// </summary>
        private int _useCounter = 0;
        /// <summary>
        /// Raised on every wrapped execution failure and by Discard; the pool can read it and reset
        /// it through ExecuteCountException's internal setter.
        /// </summary>
        private int _exceptionCount = 0;
        /// <summary>
        /// Refreshed before each execution; InactivityDuration measures from it, so a fresh wrapper
        /// counts as idle from its construction time.
        /// </summary>
        private VallaraTimestamp _lastUsageDate = new VallaraTimestamp();
        private int _usageCount;
        /// <summary>
        /// Shared by every instance; each constructor copies the current value into Id and then
        /// advances it, so ids run from 0 in creation order and appear in log lines.
        /// </summary>
        private static int _nextId = 0;
        internal int Id = 0;

        /// <summary>
        /// Base constructor for the chained ones. When initConnection is false, _connectionInfo
        /// stays null and Dialect cannot be read until ConnectionInfo is assigned.
        /// </summary>
        internal
            VallaraSqlConnection(VallaraSqlConnectionPool pool, PrinoraSqlConnectionInfo connectionInfo,
                             bool initConnection)
        {
            _pool = pool;
            if (initConnection) Init(connectionInfo);
            Id = _nextId++;
            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "ctor(1) #" + Id + ", init = " + initConnection);
        }

        /// <summary>
        ///   Create a new logger connection
        /// </summary>
        public VallaraSqlConnection(VallaraSqlConnectionPool pool, PrinoraSqlConnectionInfo connectionInfo) : this(
            pool, connectionInfo, true) { }

        /// <summary>
        /// Same as the base constructor, but uses the shared pool instance.
        /// </summary>
        internal VallaraSqlConnection(PrinoraSqlConnectionInfo connectionInfo, bool initConnection) : this(
            VallaraSqlConnectionPool.Instance, connectionInfo, initConnection) { }

        /// <summary>
        ///   Create a new logger connection
        /// </summary>
        public VallaraSqlConnection(PrinoraSqlConnectionInfo connectionInfo) : this(
            VallaraSqlConnectionPool.Instance, connectionInfo) { }

        /// <summary>
        ///   OBSOLETE ! please use new PrinoraSqlConnectionInfo(...)
        /// </summary>
        public VallaraSqlConnection(PrinoraSqlDialect dialect, string serverName,
                                string databaseName, string login, string password)
            : this(
                new PrinoraSqlConnectionInfo(dialect, dialect.GetUrl(serverName, databaseName), login,
                                         password, null)) { }

        /// <summary>
        ///   Create a new connection but do not use the underlying pool
        /// </summary>
        public VallaraSqlConnection(PrinoraSqlDialect dialect, IDbConnection connection)
        {
            // Bypasses Init: the given connection is used in whatever state it is in, and the
            // dialect's InitConnection and URL parsing never run. The placeholder connection info
            // has an empty URL, login and password.
            _pool = VallaraSqlConnectionPool.Instance;
            _connectionInfo = new PrinoraSqlConnectionInfo(dialect, "", "", "", null);
            _connection = connection;
            Id = _nextId++;
            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "ctor(2) #" + Id);
        }

        /// <summary>
        /// Replaces every occurrence of the dialect password with "&lt;Masked&gt;" so that
        /// connection strings copied into exception text do not expose it. When either the message
        /// or the password is null or empty, the message is returned as is.
        /// </summary>
        private string _maskPassword(string originalMessage)
        {
            return !string.IsNullOrEmpty(originalMessage) && !string.IsNullOrEmpty(Dialect.Password)
                       ? originalMessage.Replace(Dialect.Password, "<Masked>")
                       : originalMessage;
        }

        /// <summary>
        /// Prefixes the message with "[dialect name:masked connection string]", so _connection must
        /// still be set when this is called.
        /// </summary>
        private VallaraException _newSqlException(string message)
        {
            return new VallaraException("[" + Dialect.Name + ":" + _maskPassword(_connection.ConnectionString) + "] " + message);
        }

        /// <summary>
        /// Same prefix as the one-argument overload. A SqlException also adds its number; for
        /// example, error 1205 appends ", sql error = 1205". A null ex is passed straight to
        /// VallaraException, as the final throws in the execute loops do.
        /// </summary>
        private VallaraException _newSqlException(Exception ex, string message)
        {
            var msg = "[" + Dialect.Name + ":" + _maskPassword(_connection.ConnectionString) + "] " + message;
            var sqlException = ex as SqlException;
            if (sqlException != null)
            {
                msg +=  ", sql error = " + sqlException.Number;
            }
            return new VallaraException(ex, msg);
        }

        /// <summary>
        ///   Access the raw ADO.NET connection
        /// </summary>
        public IDbConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        ///   Access the Dialect used by this connection
        /// </summary>
        public PrinoraSqlDialect Dialect
        {
            // Dereferences _connectionInfo, which is why a wrapper built with initConnection false
            // cannot report its dialect before Init.
            get { return _connectionInfo.Dialect; }
        }

        /// <summary>
        ///   Access the main settings of the underlying driver
        /// </summary>
        public PrinoraSqlConnectionInfo ConnectionInfo
        {
            get { return _connectionInfo; }
            // Assigning goes through Init, which may close the raw connection and open a new one
            // when the pool key changes.
            set { Init(value); }
        }

        public IPrinoraConnectionExtender ConnectionExtender
        {
            get { return _connectionExt; }
        }

        internal bool IsInUse
        {
            // True while the pool-maintained counter is positive.
            get { return _useCounter > 0; }
        }

        internal int UseCounter
        {
            get { return _useCounter; }
            set { _useCounter = value; }
        }

        public int ExceptionCount
        {
            get { return _exceptionCount; }
            internal set { _exceptionCount = value; }
        }

        public int UsageCount
        {
            get { return _usageCount; }
        }

        /// <summary>
        /// Public bump of a counter that nothing in this class reads back.
        /// </summary>
        public void IncrementUsageCount()
        {
            _usageCount++;
        }

        /// <summary>
        ///   When true, indicates that no actual transaction is implied
        /// </summary>
        public bool AutoCommit
        {
            // Any current transaction is disposed first, without Commit or Rollback being called.
            // true then leaves no transaction. false opens a new one, with Snapshot isolation when
            // the dialect uses the distributed cache and the provider default otherwise.
            set
            {
                if (_transaction != null) _transaction.Dispose();
                if (value)
                    _transaction = null;
                else
                {
                    if (Dialect.UseDistributedCache)
                    {
                        _transaction = _connection.BeginTransaction(IsolationLevel.Snapshot);
                    }
                    else
                    {
                        _transaction = _connection.BeginTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// Starts a Snapshot transaction for consistent reads and overwrites _transaction. If
        /// BeginTransaction throws, the error is logged and not rethrown, _transaction keeps its
        /// previous value, and later reads run without a snapshot.
        /// </summary>
        internal void OpenSnapShotForReading()
        {
            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "OpenSnapShotForReading #" + Id);
            try
            {
                _transaction = _connection.BeginTransaction(IsolationLevel.Snapshot);
            }
            catch (Exception e)
            {
                // With verbose logging off, the failure is still logged under a shorter category
                // so it is never lost.
                if (LogsEnabled) VallaraLog.Error("Connections", "Connection", "OpenSnapShotForReading #" + Id + " failed : " + VallaraException.GetFullMessage(e));
                else VallaraLog.Error("Connection", "OpenSnapShotForReading #" + Id + " failed : " + VallaraException.GetFullMessage(e));
                VallaraLog.Exception(e);
            }
        }
        
        /// <summary>
        ///   Commit all modifications done since last commit/rollback
        /// </summary>
        public void Commit()
        {
            // Requires an open transaction; _transaction must not be null here. If Commit throws,
            // the transaction is not disposed or cleared and the perf section is left open.
            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlCommit");

            _transaction.Commit();
            _transaction.Dispose();
            _transaction = null;

            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlCommit");
        }

        /// <summary>
        ///   Cancel all modifications done since last commit/rollback
        /// </summary>
        public void Rollback()
        {
          // The public path always records the rollback in the perf monitor; Close also goes
          // through here.
          Rollback(true);
        }

        /// <summary>
        /// Does nothing when no transaction is open. A failing Rollback is swallowed (logged only
        /// when verbose), and the transaction is still disposed and cleared, so the wrapper always
        /// returns to auto-commit. Passing false skips the perf-monitor section.
        /// </summary>
        internal void Rollback(bool updateStatistics)
        {
            if (_transaction == null)
            {
                if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "Rollback #" + Id + " : no transaction");
                return;
            }
            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "Rollback #" + Id);

            if (updateStatistics) VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlRollback");

            try
            {
                _transaction.Rollback();
            }
            catch (Exception e)
            {
                if (LogsEnabled) VallaraLog.Error("Connections", "Connection", "Rollback #" + Id + " failed : " + e.Message);
            }
            _transaction.Dispose();
            _transaction = null;
            if (updateStatistics) VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlRollback");

            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "Rollback #" + Id + " done");
        }

        /// <summary>
        ///   Release this connection and give it back to its pool
        /// </summary>
        public void Release()
        {
            // Hands this wrapper back to its pool; the open transaction is not touched here.
            _pool.ReleaseDbConnection(this);
        }

        /// <summary>
        ///   Discard this connection from its pool
        /// </summary>
        public void Discard()
        {
            // The count is raised before the hand-back, so the pool sees a higher ExceptionCount
            // than after a plain Release.
            _exceptionCount++;
            _pool.ReleaseDbConnection(this);
        }

        private void _incrementSelectCount()
        {
            // _pool is assigned by every constructor but can be null when a caller passes null to
            // a public constructor; the counter helpers then do nothing.
            if (_pool != null) _pool.IncrementSelectCount();
        }

        private void _incrementInsertCount()
        {
            if (_pool != null) _pool.IncrementInsertCount();
        }

        private void _incrementUpdateCount()
        {
            if (_pool != null) _pool.IncrementUpdateCount();
        }

        private void _incrementDeleteCount()
        {
            if (_pool != null) _pool.IncrementDeleteCount();
        }

        internal VallaraSqlConnectionPool SqlConnectionPool
        {
            get { return _pool; }
        }

        /// <summary>
        /// Rolls back any pending transaction, then disposes the raw connection and sets it to
        /// null. Exceptions are logged rather than thrown. Any later execution would dereference
        /// the null connection.
        /// </summary>
        internal void Close()
        {
            if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "Close #" + Id);
            try
            {
                Rollback();
                if (_connection != null)
                {
                    if (LogsEnabled) VallaraLog.Info("Connections", "Connection", "Dispose #" + Id);
                    _connection.Dispose();
                    _connection = null;
                }
            }
            catch (Exception e)
            {
                VallaraLog.Exception(e);
            }
        }

        /// <summary>
        /// Explicit IDisposable goes back to the pool instead of closing, so a using block returns
        /// the connection for reuse.
        /// </summary>
        void IDisposable.Dispose()
        {
            _pool.ReleaseDbConnection(this);
        }


        /// <summary>
        /// Refreshes the usage date first. Text starting with "##SPECIAL" never reaches ADO.NET:
        /// the dialect runs it and it reports one row. Other text runs in a retry loop of at most
        /// Dialect.MaxRequestRetry attempts. Each attempt sets text, type, transaction and timeout
        /// again. On failure the dialect either returns an exception to throw or asks for another
        /// try. For example, with MaxRequestRetry 3 and the dialect asking for a retry every time,
        /// attempts 0, 1 and 2 run and then the final exception is thrown.
        /// </summary>
        private int _executeNonQuery(string sqlStr, CommandType commandType)
        {
            _updateLastUsageDate();
            if (sqlStr.StartsWith("##SPECIAL"))
            {
                try
                {
                    // Failures of the special command raise the exception count and are rethrown
                    // wrapped, with the command text in the message.
                    Dialect.ExecuteSpecialCommand(this, sqlStr);
                    // In this case, we consider that it went well and returns 1 -> ok.
                    return 1;
                }
                catch (Exception e)
                {
                    _exceptionCount++;
                    throw _newSqlException(e, "Special SQL Command failed: " + sqlStr);
                }
            }
            IDbCommand command = _connection.CreateCommand();
            try
            {
                var shouldTryAnotherTime = true;
                var counter = 0;
                // With MaxRequestRetry at 0 the loop body never runs and the method goes straight
                // to the final throw.
                while (shouldTryAnotherTime && counter < Dialect.MaxRequestRetry)
                {
                    try
                    {
                        command.CommandText = sqlStr;
                        command.CommandType = commandType;
                        command.Transaction = _transaction;
                        if (Dialect.SupportsTimeoutSettings) command.CommandTimeout = PrinoraCacheConfigContainer.SqlCommandTimeout;
                        return command.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        bool retryAtAnotherTime;
                        // The dialect receives the attempt number and can reconnect or wait; a
                        // null result with retryAtAnotherTime false ends the loop without
                        // rethrowing here.
                        var ex = Dialect.ProcessConnectionException(this, e, sqlStr, counter, out retryAtAnotherTime);
                        if (ex != null)
                        {
                            // Logged before wrapping, so the provider's own message is kept even
                            // though the thrown exception carries the dialect's replacement.
                            VallaraLog.Log(VallaraLog.SeverityEnum.Exception, "ExecuteQuery " + sqlStr, e.Message);
                            _exceptionCount++;
                            throw _newSqlException(ex, "SQL Query failed (" + counter + ") : " + sqlStr);
                        }
                        shouldTryAnotherTime = retryAtAnotherTime;
                        // Incremented only after a failed attempt; a successful attempt has
                        // already returned.
                        counter++;
                    }
                }
            }
            finally
            {
                // The finally disposes the command on every path, including the successful return.
                if (command != null) command.Dispose();
            }
            // Reached only when retries ran out or the dialect declined to retry without giving an
            // exception; no inner exception is attached.
            throw _newSqlException(null, "The request failed : " + sqlStr);
        }

        private int _executeNonQuery(string sqlStr)
        {
            return _executeNonQuery(sqlStr, CommandType.Text);
        }

        /// <summary>
        ///   Execute a special command, specific to Netfast
        /// </summary>
        public void ExecuteSpecial(string sqlStr)
        {
            // Same path as ExecuteNonQuery: a "##SPECIAL" prefix goes to the dialect, anything
            // else runs as plain text, and the row count is dropped.
            _executeNonQuery(sqlStr);
        }

        /// <summary>
        ///   Execute a stored procedure
        /// </summary>
        public void ExecuteStoredProcedure(string sqlStr)
        {
            // sqlStr is the procedure name, sent with CommandType.StoredProcedure. The internally
            // created command gets no parameters, so only parameterless procedures can be called
            // this way.
            _executeNonQuery(sqlStr, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Accepts exactly one affected row. Counts above one pass only when
        /// Dialect.AllowsExternalTriggers is true. For example, 0 throws; 3 passes with that flag
        /// and throws without it.
        /// </summary>
        private void _executeSingle(string sqlStr)
        {
            var count = _executeNonQuery(sqlStr);
            if (count != 1)
            {
                // count <= 1 here covers 0 and negative provider results, which always fail
                // whatever the dialect allows.
                if (count <= 1 || !Dialect.AllowsExternalTriggers) throw _newSqlException(VallaraSqlStrings.StatementUpdateCountError(sqlStr, count, 1));
            }
        }

        /// <summary>
        ///   Execute an SQL statement that should affect exactly one row and throw an exception otherwise
        /// </summary>
        public void ExecuteSingleRow(string sqlStr)
        {
            _executeSingle(sqlStr);
        }

        /// <summary>
        ///   Execute an SQL statement and return the number of modified rows
        /// </summary>
        public int ExecuteNonQuery(string sqlStr)
        {
            return _executeNonQuery(sqlStr);
        }

        /// <summary>
        ///   Execute the specified command.
        /// </summary>
        /// <param name = "command">The command.</param>
        /// <returns>The number of lines affected by this command.</returns>
        public int ExecuteNonQuery(IDbCommand command)
        {
            // Unlike the string overloads, this runs the caller's command once, with no retry and
            // with no transaction or timeout applied. Build it through CreateCommand for those to
            // be set.
            return _executeNonQuery(command);
        }

        private static string _formatCommand(IDbCommand command)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(command.CommandText);
            var list = command.Parameters;
            if (list != null && list.Count > 0)
            {
                stringBuilder.Append(", parameters=[");
                for (var i = 0; i < list.Count; i++)
                {
                    if (i > 0) stringBuilder.Append(", ");
                    var parameter = (IDataParameter)list[i];
                    stringBuilder.Append(parameter.ParameterName);
                    stringBuilder.Append("=");
                    stringBuilder.Append(parameter.Value);
                }
                stringBuilder.Append("]");
            }
            return stringBuilder.ToString();
        }

        private void _updateLastUsageDate()
        {
            // inactivity duration may relay on _lastUsageDate ...
            _lastUsageDate = new VallaraTimestamp();
        }


        /// <summary>
        /// Single attempt with no dialect processing; any failure raises the exception count and is
        /// rethrown with the formatted command.
        /// </summary>
        private int _executeNonQuery(IDbCommand command)
        {
            _updateLastUsageDate();
            try
            {
                return command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                _exceptionCount++;
                throw _newSqlException(e, "SQL command failed: " + _formatCommand(command));
            }
        }

        /// <summary>
        /// Same row-count rule as the string overload, but the error quotes the formatted command
        /// with its parameters.
        /// </summary>
        private void _executeSingle(IDbCommand command)
        {
            int count = _executeNonQuery(command);
            if (count != 1)
            {
                if (count <= 1 || !Dialect.AllowsExternalTriggers) 
                    throw _newSqlException(VallaraSqlStrings.StatementUpdateCountError(_formatCommand(command), count, 1));
            }
        }

        /// <summary>
        ///   Execute an SQL statement
        /// </summary>
        public VallaraSqlResultSet ExecuteQuery(string sqlStr)
        {
            // Same retry contract as _executeNonQuery, with the default command type. On success
            // the open reader is wrapped in a result set that the caller must dispose. The select
            // counter is raised only once a reader exists.
            _updateLastUsageDate();

            var shouldTryAnotherTime = true;
            using (var command = _connection.CreateCommand())
            {
                var counter = 0;
                while (shouldTryAnotherTime && counter < Dialect.MaxRequestRetry)
                {
                    try
                    {
                        command.CommandText = sqlStr;
                        command.Transaction = _transaction;
                        if (Dialect.SupportsTimeoutSettings) command.CommandTimeout = PrinoraCacheConfigContainer.SqlCommandTimeout;
                        IDataReader reader = command.ExecuteReader();
                        _incrementSelectCount();
                        return new VallaraSqlResultSet(reader, sqlStr);
                    }
                    catch (Exception e)
                    {
                        bool retryAtAnotherTime;
                        var ex = Dialect.ProcessConnectionException(this, e, sqlStr, counter, out retryAtAnotherTime);
                        if (ex != null)
                        {
                            VallaraLog.Log(VallaraLog.SeverityEnum.Exception, "ExecuteQuery " + sqlStr, e.Message);
                            _exceptionCount++;
                            // The message also carries the wrapper Id, so failures can be matched
                            // with the verbose connection log.
                            throw _newSqlException(ex, "SQL Query failed (" + counter + ") #" + Id + " : " + sqlStr);
                        }
                        shouldTryAnotherTime = retryAtAnotherTime;
                    }
                    // The counter advances after every pass, so MaxRequestRetry bounds the number
                    // of attempts exactly as in _executeNonQuery.
                    counter++;
                }
            }
            // Reached when attempts are exhausted or the dialect gave up without an exception.
            throw _newSqlException(null, "The request failed : " + sqlStr);
        }

        /// <summary>
        /// Insert the given instance.
        /// </summary>
        /// <param name="bizlogInstance">BizLog instance to insert</param>
        public void Insert(VallaraBaseObject bizlogInstance)
        {
            // A null prepared command makes the core Insert build a full INSERT statement from the
            // factory.
            Insert(bizlogInstance, null);
        }

        /// <summary>
        /// Insert the given instance.
        /// </summary>
        /// <param name="bizlogInstance">BizLog instance to insert</param>
        /// <param name="preparedCommand">SQL statement to use</param>
        public void Insert(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            // A context is built from the instance's main manager just for this insert and
            // disposed afterwards; the perf section brackets the core call.
            using (var context = PrinoraContext.FromMainManager(bizlogInstance.MainManager))
            {
                VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlInsert");
                Insert(context, bizlogInstance, preparedCommand);
                VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlInsert");
            }
        }
        
        /// <summary>
        /// For callers that already hold a context. It asserts the layer before timing starts, so a
        /// wrong-layer object fails outside the perf section.
        /// </summary>
        internal void Insert(PrinoraContext context, VallaraBaseObject bizlogInstance)
        {
            bizlogInstance.AssertBizlogLayer();
            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlInsert");

            Insert(context, bizlogInstance, null);

            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlInsert");
        }

        /// <summary>
        /// Updates the given instance.
        /// </summary>
        /// <param name="bizlogInstance">BizLog instance to update.</param>
        public void Update(VallaraBaseObject bizlogInstance)
        {
            // Passes neither a prepared command nor a property mask, so the factory alone decides
            // which columns the generated UPDATE contains.
            bizlogInstance.AssertBizlogLayer();

            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlUpdate");

            Update(bizlogInstance, null, null);

            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlUpdate");
        }

        /// <summary>
        /// Delete the given instance.
        /// </summary>
        /// <param name="bizlogInstance"><see cref="BizLog"/> instance to delete.</param>
        public void Delete(VallaraBaseObject bizlogInstance)
        {
            // Throws unless exactly one row is affected (or more rows where the dialect allows
            // triggers), because it goes through _executeSingle.
            bizlogInstance.AssertBizlogLayer();

            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDelete");
            Delete(bizlogInstance, null);

            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDelete");
        }

        /// <summary>
        /// Delete the given instance.
        /// </summary>
        /// <param name="bizlogInstance"><see cref="BizLog"/> instance to delete.</param>
        public bool TryDelete(VallaraBaseObject bizlogInstance)
        {
            // Returns true only when exactly one row was deleted; 0 or several rows return false
            // instead of throwing.
            bizlogInstance.AssertBizlogLayer();

            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDelete");
            bool returnValue = TryDelete(bizlogInstance, null);

            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDelete");
            return returnValue;
        }

        /// <summary>
        /// Create a command for this connection
        /// </summary>
        public IDbCommand CreateCommand()
        {
            // The command comes back with the dialect timeout and the current transaction already
            // set, ready for ExecuteNonQuery(IDbCommand) or for use as a prepared command.
            IDbCommand command = _connection.CreateCommand();
            if (Dialect.SupportsTimeoutSettings) command.CommandTimeout = PrinoraCacheConfigContainer.SqlCommandTimeout;
            if (_transaction != null) command.Transaction = _transaction;
            return command;
        }




        /// <summary>
        /// With a prepared command, the instance rewrites its parameter values from index 0 and the
        /// command is run; otherwise the factory generates the INSERT text. The insert counter and
        /// ResetDirty follow only after a one-row success, so a failed insert leaves the instance
        /// dirty.
        /// </summary>
        internal void Insert(PrinoraContext context, VallaraBaseObject bizlogInstance, IDbCommand preparedCommand)
        {

            bizlogInstance.AssertBizlogLayer();

            if (preparedCommand != null)
            {
                // Redefine and Reinit parameters
                bizlogInstance.PutSqlValues(context, Dialect, preparedCommand, 0, true, true);
                _executeSingle(preparedCommand);
            }
            else
            {
                string sqlStr = bizlogInstance.GetFactory().SqlGetInsertString(context, Dialect, bizlogInstance);
                _executeSingle(sqlStr);
            }

            _incrementInsertCount();
            bizlogInstance.BizlogContext.ResetDirty();
        }

        /// <summary>
        /// With a prepared command, the first PutSqlValues writes the values selected by props from
        /// index 0 and returns the next index. The second call then writes its own group starting
        /// there, so the order of the two calls must match the parameter order of the command.
        /// </summary>
        internal void Update(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand, BitArray props)
        {
            bizlogInstance.AssertBizlogLayer();

            if (preparedCommand != null)
            {
                // Redefine and Reinit parameters
                var index = bizlogInstance.PutSqlValues(Dialect, preparedCommand, 0, false, true, props);
                bizlogInstance.PutSqlValues(Dialect, preparedCommand, index, true, false, null);
                _executeSingle(preparedCommand);
            }
            else
            {
                // A null UPDATE string means the factory produced nothing to write; the statement
                // is skipped, but the counter and ResetDirty still run.
                var sqlStr = bizlogInstance.GetFactory().SqlGetUpdateString(Dialect, bizlogInstance, props);
                if (sqlStr != null) _executeSingle(sqlStr);
            }
            _incrementUpdateCount();
            bizlogInstance.BizlogContext.ResetDirty();
        }

        /// <summary>
        /// Throw an exception if the object does not exist in the db
        /// </summary>
        public void Delete(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            bizlogInstance.AssertBizlogLayer();

            if (preparedCommand != null)
            {
                // Holds whether the factory has a primary key; this value and its negation are
                // passed as the two selector flags, so exactly one of them is true.
                var indexOfPrimaryKey = bizlogInstance.GetFactory().PrimaryKey != null;
                // Redefined and Reinit parameters
                bizlogInstance.PutSqlValues(Dialect, preparedCommand, 0, indexOfPrimaryKey, !indexOfPrimaryKey);
                _executeSingle(preparedCommand);
            }
            else
            {
                var sqlStr = bizlogInstance.GetFactory().SqlGetDeleteString(Dialect, bizlogInstance);
                _executeSingle(sqlStr);
            }

            // Raised only after the single-row check passed; Delete never resets the dirty flags.
            _incrementDeleteCount();
        }

        /// <summary>
        /// Doesn't throw an exception if the object does not exist in the db
        /// </summary>
        public bool TryDelete(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand)
        {
            bizlogInstance.AssertBizlogLayer();

            int countOfRow;

            if (preparedCommand != null)
            {
                var indexOfPrimaryKey = bizlogInstance.GetFactory().PrimaryKey != null;
                // Redefined and Reinit parameters
                bizlogInstance.PutSqlValues(Dialect, preparedCommand, 0, indexOfPrimaryKey, !indexOfPrimaryKey);
                // Uses the raw row count rather than _executeSingle, so zero or several deleted
                // rows do not throw.
                countOfRow = _executeNonQuery(preparedCommand);
            }
            else
            {
                var sqlStr = bizlogInstance.GetFactory().SqlGetDeleteString(Dialect, bizlogInstance);
                countOfRow = _executeNonQuery(sqlStr);
            }

            // Raised even when nothing was deleted, so the pool counter records attempts rather
            // than deleted rows.
            _incrementDeleteCount();

            return countOfRow == 1; // success delete
        }

        /// <summary>
        /// Delete the whole table for the given factory
        /// </summary>
        public void DeleteAll(VallaraCache cache, VallaraBaseObject.Factory factory)
        {
            // Runs DELETE with no WHERE clause, so every row of the factory's table is removed;
            // the table name is prefixed when the dialect has extra columns. It goes through the
            // retry path and inherits the current transaction.
            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlDeleteAll");
            _executeNonQuery("DELETE FROM " + GetTableName(factory, Dialect.HasExtraColumns()));
            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlDeleteAll");
        }

        /// <summary>
        /// Do the actual SQL statement to query the db
        /// </summary>
        /// <param name="query">Query string</param>
        /// <returns>The statement object.</returns>
        public VallaraSqlResultSet GetQueryStatement(PrinoraQueryContext query)
        {
            // The main factory renders the SQL from the query context; the returned result set is
            // owned by the caller.
            var sqlStr = query.MainFactory.SqlGetQueryString(query);
            return ExecuteQuery(sqlStr);
        }

        /// <summary>
        /// Do the actual SQL statement to query the db
        /// </summary>
        /// <returns>The statement object.</returns>
        public VallaraSqlResultSet GetQueryStatement(VallaraCache cache, VallaraBaseObject.Factory factory, string sqlWhereClause)
        {
            using (var context = PrinoraContext.FromMainManager(cache.MainManager))
            {
                // Targets the database directly, with the given WHERE clause and the cache's
                // distributed-cache flag; the context is disposed once the reader is open.
                return GetQueryStatement(context.QueryContext.SetMainFactory(factory).SetSqlWhereClause(sqlWhereClause).
                                             SetUseDistributedCache(cache.UseDistributedCache).SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Database));
            }
        }

        /// <summary>
        /// Do a query on the db for the given BizObject factory.
        /// </summary>
        /// <returns>A <see cref="VallaraArrayList"/> collection of <see cref="VallaraBaseObject"/>.</returns>
        public VallaraArrayList QueryVector(VallaraCache cache, VallaraBaseObject.Factory factory, string sqlCondition)
        {
            // Materializes every row through factory.NewInstance and closes the result set before
            // returning, so the list is fully loaded.
            var v = new VallaraArrayList();
            using (var query = GetQueryStatement(cache, factory, sqlCondition))
            {
                while (query.MoveNext())
                {
                    v.Add(factory.NewInstance(cache, Dialect, query));
                }
            }

            return v;
        }




        internal void FillCollection(PrinoraQueryContext query, string sqlStr, VallaraCollection builder)
        {
            // Read once before the query, so every instance built in this fill gets the same
            // commit tick.
            var lastCommitTick = query.MainManager.Cache.LastCommitTick;
            using (var result = ExecuteQuery(sqlStr))
            {
                while (result.MoveNext())
                {
                    VallaraBaseObject instance;
                    // A null PropertiesToQuery loads complete instances; otherwise only the listed
                    // properties are read from the row.
                    if (query.PropertiesToQuery == null)
                        instance = query.MainFactory.NewInstance(query.MainManager.Cache, Dialect, result, lastCommitTick);
                    else
                        instance = query.MainFactory.NewInstance(query.MainManager.Cache, Dialect, result,
                                                               query.PropertiesToQuery, lastCommitTick);

                    // pour récupérer des données, pas de souci, pour les sauvegarder, c'est sans danger
                    if (!query.UseInstanceCache)
                    {
                        // Instances that bypass the instance cache are marked read-only, which
                        // keeps them from being saved.
                        instance.IsReadOnly = true;
                    }

                    // Copies the query's relation setting onto each instance before it joins the
                    // collection.
                    instance.RelationsAreAllowed = query.RelationsAreAllowed;
                    builder.Add(instance);
                }
            }
        }

        internal void FillCollection(PrinoraQueryContext query, VallaraCollection builder)
        {
            var sqlStr = query.MainFactory.SqlGetQueryString(query);
            // The main factory generates the SQL, then the shared filling loop runs it.
            FillCollection(query, sqlStr, builder);
        }

        /// <summary>
        /// Do a query on the db to fill the collection builder with the BizObjects that match the condition.
        /// </summary>
        /// <param name="cache">Cache to sue</param>
        /// <param name="builder">Collection to use for creation.</param>
        public void FillCollection(VallaraCache cache, VallaraCollection builder)
        {
            using (var context = PrinoraContext.FromMainManager(cache.MainManager))
            {
                context.QueryContext.SetUseDistributedCache(cache.UseDistributedCache);
                // The factory comes from the builder's ElementDomain; the cast throws if that
                // domain is not a VallaraBaseObject.Factory.
                FillCollection(context.QueryContext.SetMainFactory((VallaraBaseObject.Factory)builder.ElementDomain), builder);
            }
        }

        /// <summary>
        /// Each row becomes a marker through the marker builder. A failure while reading closes the
        /// perf section and is rethrown wrapped with the query text. The three monitor sections are
        /// closed only on success.
        /// </summary>
        internal void QueryMarkersFromDatabase(VallaraCache cache, string queryString, PrinoraMarkerBuilder markerBuilder,
                                              VallaraCollection builder)
        {
            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlQuery");
            var token = PrinoraSqlMonitorService.Instance.StartMonitorSection();
            using (var query = ExecuteQuery(queryString))
            {
                try
                {
                    var dialect = Dialect;
                    while (query.MoveNext())
                    {
                        var instance = markerBuilder.InitMarkerFromSql(cache, dialect, query);
                        builder.Add(instance);
                    }
                }
                catch (Exception e)
                {
                    VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
                    throw _newSqlException(e, "Query failed: " + queryString);
                }
            }
            PrinoraSqlMonitorService.Instance.EndMonitorSection(token, PrinoraSqlMonitorService.Instance.Get, 1);
            // builder.Count is the collection's total size, so elements already present before the
            // call are counted as loaded too.
            PrinoraCacheMonitorService.Instance.EndMonitorSection(token, PrinoraCacheMonitorService.Instance.SqlObjectLoad, builder.Count);
            PrinoraCacheMonitorService.Instance.EndMonitorSection(token, PrinoraCacheMonitorService.Instance.QueryMarkers, 1);
            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");

        }

        /// <summary>
        /// Do a query on the db to fill the collection builder with the BizObjects that match the condition.
        /// </summary>
        /// <param name="cache">Cache to sue</param>
        /// <param name="queryString">Query</param>
        /// <param name="builder">Collection to use for creation.</param>
        public void Query(VallaraCache cache, string queryString, VallaraCollection builder)
        {
            // Uses the builder's element factory and every one of its Properties.
            var factory = (VallaraBaseObject.Factory)builder.ElementDomain;
            Query(cache, queryString, builder, factory, factory.Properties);
        }

        /// <summary>
        /// Lets callers load only a subset of properties; every instance gets the cache's last
        /// commit tick read before the query.
        /// </summary>
        internal void Query(VallaraCache cache, string queryString, VallaraCollection builder,
                            VallaraBaseObject.Factory factory, VallaraProperty[] properties)
        {
            VallaraCachePerfMonitor.EnterProcess("Cache.SqlQueries.SqlQuery");

            var lastCommitTick = cache.LastCommitTick;
            var token = PrinoraSqlMonitorService.Instance.StartMonitorSection();
            using (var query = ExecuteQuery(queryString))
            {
                try
                {
                    while (query.MoveNext())
                    {
                        var instance = factory.NewInstance(cache, Dialect, query, properties, lastCommitTick);
                        builder.Add(instance);
                    }
                }
                catch (Exception e)
                {
                    // Closes the perf section before rethrowing, because the normal LeaveProcess
                    // below is skipped on this path.
                    VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
                    throw _newSqlException(e, "Query failed: " + queryString);
                }
            }
            PrinoraSqlMonitorService.Instance.EndMonitorSection(token, PrinoraSqlMonitorService.Instance.Get, 1);
            PrinoraCacheMonitorService.Instance.EndMonitorSection(token, PrinoraCacheMonitorService.Instance.ResolveMarkers, 1);
            PrinoraCacheMonitorService.Instance.EndMonitorSection(token, PrinoraCacheMonitorService.Instance.SqlObjectLoad, builder.Count);
            VallaraCachePerfMonitor.LeaveProcess("Cache.SqlQueries.SqlQuery");
        }




        /// <summary>
        /// Selects the whole table with no condition. The returned flat iterator takes over the
        /// open result set, which is not disposed here.
        /// </summary>
        private VallaraIterator _selectFlatTable(VallaraCache cache, VallaraBaseObject.Factory factory)
        {
            using (var context = PrinoraContext.FromMainManager(cache.MainManager))
            {
                context.QueryContext.SetUseDistributedCache(cache.UseDistributedCache);
                var sqlStr = factory.SqlGetQueryString(context.QueryContext.SetMainFactory(factory));
                VallaraSqlResultSet result = ExecuteQuery(sqlStr);
                return new VallaraSqlFlatIterator(Dialect, cache, factory, result);
            }
        }

        /// <summary>
        /// Do a query on the db to fill the collection builder sorted with the BizObjects that match the condition.
        /// </summary>
        /// <returns>BizObjects matching condition.</returns>
        public VallaraIterator SelectSorted(VallaraCache cache, VallaraBaseObject.Factory factory, string sqlCondition)
        {
            // Flat tables on dialects without extra columns take the flat path, which ignores
            // sqlCondition and does not sort.
            if (factory.IsFlatTable && !Dialect.HasExtraColumns())
                return _selectFlatTable(cache, factory);

            using (var context = PrinoraContext.FromMainManager(cache.MainManager))
            {
                // The factory renders a sorted query aimed at the database with the given
                // condition; the iterator owns the resulting reader.
                var sqlStr = factory.SqlGetSortedQueryString(Dialect,
                                                             context.QueryContext.SetMainFactory(factory).SetSqlWhereClause(sqlCondition).
                                                                 SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Database).
                                                                 SetUseDistributedCache(cache.UseDistributedCache));
                VallaraSqlResultSet result = ExecuteQuery(sqlStr);
                return new VallaraSqlIterator(Dialect, cache, factory, result);
            }
        }

        /// <summary>
        /// count all VallaraBizObject in cache and database who's factory is the same one as passed in argument
        /// </summary>
        public int SelectCount(VallaraCache cache, VallaraBaseObject.Factory factory, string sqlCondition)
        {
            // Abstract factories have no table of their own and are summed over their subclasses,
            // one query each. For example, two subclasses counting 3 and 5 return 8.
            if (factory.IsAbstract)
            {
                var count = 0;
                var subClasses = factory.GetAllSubclasses();
                foreach (VallaraBaseObject.Factory subClass in subClasses)
                {
                    count += SelectCount(cache, subClass, sqlCondition);
                }
                return count;
            }
            var tableName = GetTableName(factory, Dialect.HasExtraColumns());
            var firstColName = factory.SqlGetFirstColumnName(Dialect, cache);
            // The caller's condition is combined first with the cache's conditions and then with
            // the original-table join, in that order.
            sqlCondition = factory.SqlCombineCacheConditions(cache, sqlCondition);
            sqlCondition = factory.SqlCombineOriginalTableJoin(sqlCondition, Dialect.HasExtraColumns());

            return _selectCount(cache, factory, tableName, firstColName, sqlCondition);
        }

        /// <summary>
        /// When the dialect has a CountString, a condition-free count may use the dialect's
        /// optimized form; otherwise a SELECT of that count expression is run and the first column
        /// of the first row is read. Without a CountString, the first column is selected and the
        /// rows are counted on the client, so 1200 matches mean 1200 rows are read.
        /// </summary>
        private int _selectCount(VallaraCache cache, VallaraBaseObject.Factory factory, string tableName, string firstColName, string sqlCondition)
        {
            string sqlStr = null;
            var countString = Dialect.CountString;
            int returnValue;
            VallaraSqlResultSet result;
            if (countString != null)
            {
                if (string.IsNullOrEmpty(sqlCondition))
                {
                    //if no condition, try optimization
                    sqlStr = Dialect.GetOptimizedCount(factory, tableName);
                }
                if (sqlStr == null) //not optimized
                    sqlStr = Dialect.GetSqlQueryString(countString, Dialect.GetSqlFromClause(cache.UseDistributedCache, Dialect.BracketName(tableName)),
                                                       sqlCondition, null);

                result = ExecuteQuery(sqlStr);
                try
                {
                    // The count query is expected to return exactly one row; its first column is
                    // read as an int.
                    result.MoveNext();
                    returnValue = result.GetInt(0);
                }
                finally
                {
                    // The finally releases the reader even when reading the value throws.
                    if (result != null) result.Dispose();
                }
                return returnValue;
            }
            sqlStr = Dialect.GetSqlQueryString(Dialect.BracketName(firstColName), 
                Dialect.GetSqlFromClause(cache.UseDistributedCache, Dialect.BracketName(tableName)), sqlCondition, null);

            result = ExecuteQuery(sqlStr);
            try
            {
                returnValue = 0;
                while (result.MoveNext())
                    returnValue++;
            }
            finally
            {
                if (result != null) result.Dispose();
            }
            return returnValue;
        }

        internal string GetTableName(VallaraBaseObject.Factory factory, bool prefixed)
        {
            // Delegates to the factory, which uses this connection's info; prefixed asks for the
            // form used when the dialect has extra columns.
            return factory.GetTableName(ConnectionInfo, prefixed);
        }

        internal bool HasTable(VallaraCache cache, VallaraBaseObject.Factory factory, out string tableName)
        {
            tableName = GetTableName(factory, Dialect.HasExtraColumns());
            return HasTable(tableName);
        }

        /// <summary>
        /// Check if the specified table is in the database or not
        /// </summary>
        public bool HasTable(VallaraCache cache, VallaraBaseObject.Factory factory)
        {
            string tableName;
            return HasTable(cache, factory, out tableName);
        }

        /// <summary>
        /// Check if the specified table is in the database or not
        /// </summary>
        public bool HasTable(string name)
        {
            // The connection info answers and receives this wrapper so that it can query the
            // database itself.
            return ConnectionInfo.HasTable(this, name);
        }

        internal void ResetTableNames()
        {
            ConnectionInfo.ResetTableNames();
        }

        /// <summary>
        /// Drops everything up to the first dot: "dbo.Orders" gives "Orders", "a.b.c" gives "b.c",
        /// and a name with no dot comes back unchanged.
        /// </summary>
        internal string GetTableName(string fullTableName)
        {
            var tableName = fullTableName;
            var dotIndex = fullTableName.IndexOf('.');
            if (dotIndex >= 0) tableName = fullTableName.Substring(dotIndex + 1);
            return tableName;
        }

        /// <summary>
        /// Init with the given connection info
        /// </summary>
        internal void Init(PrinoraSqlConnectionInfo connectionInfo)
        {
            // Nothing to do when neither the old nor the new info exists. The same PoolKey only
            // swaps the info object and keeps the open connection. A different key closes the old
            // connection and opens a new one.
            if (_connectionInfo == null && connectionInfo == null) return;
            if (_connectionInfo != null)
            {
                if (connectionInfo.PoolKey == _connectionInfo.PoolKey)
                {
                    _connectionInfo = connectionInfo;
                    return;
                }
                VallaraCachePerfMonitor.IncrementNumberOfSqlConnectionsContextSwitchCount();
                if (_connection != null) _connection.Close();
            }

            string url = connectionInfo.Url;
            string login = connectionInfo.Login;
            string password = connectionInfo.Password;

            // Assigned before opening, so Dialect already reflects the new info during setup and
            // in any error message.
            _connectionInfo = connectionInfo;
            try
            {
                // The URL has the form "driver:rest". For example, "SqlClient:Data Source=srv"
                // gives driverType "SqlClient" and body "Data Source=srv", to which ";" and the
                // credentials are then appended.
                var body = VallaraString.Trim(url);

                var separatorIndex = body.IndexOf(':');
                if (separatorIndex >= 0)
                {
                    var driverType = body.Substring(0, separatorIndex);
                    body = body.Substring(separatorIndex + 1);

                    // jdbc:odbc:TEST_CSHARP
                    if (string.Compare(driverType, "jdbc", true) == 0)
                    {
                        // A jdbc URL must continue with "odbc:"; the text after those five
                        // characters is stored as DbName and handed to the dialect factory as the
                        // data source.
                        VallaraCore.Assert(body.StartsWith("odbc:", StringComparison.InvariantCultureIgnoreCase));
                        connectionInfo.DbName = body.Substring(5);
                        _connection = PrinoraSqlDialect.CreateConnection(body.Substring(5), login, password);
                        //password is  passed in constructor
                    }
                    else // general case 
                    {
                        // Guarantees a trailing separator so that the key=value pairs appended
                        // below parse correctly.
                        if (!body.EndsWith(";")) body += ";";

                        if (string.Compare(driverType, "OleDb", true) == 0)
                        {
                            body += "Provider=Microsoft.Jet.OLEDB.4.0;";
                            // explicitly use jet 4 because default value changes with os version
                            // (Vista uses 4.1, so we disable)
                            // cf. http://support.microsoft.com/kb/278664/en-us
                            body += "User ID=" + login + ";";
                            if (!string.IsNullOrEmpty(password))
                                body += "Jet OLEDB:Database Password=" + password + ";";
                        }
                        else
                        {
                            // An empty login, or the "<missing>" marker, switches SqlClient and
                            // OracleClient to integrated security; other drivers then get no
                            // credentials at all.
                            if (string.IsNullOrEmpty(login) || login == "<missing>") // <missing> sent by server dialog
                            {
                                if (string.Compare(driverType, "SqlClient", true) == 0)
                                    body += "Integrated Security=SSPI;";
                                else if (string.Compare(driverType, "OracleClient", true) == 0)
                                    body += "Integrated Security=yes;";
                            }
                            else
                            {
                                body += " user id=" + login + ";";
                                if (!string.IsNullOrEmpty(password))
                                    body += " password=" + password + ";";
                            }
                        }

                        // Each known driver type builds its connection and opens it immediately;
                        // SqlClient and OleDb come from the framework, the others from the drivers
                        // manager.
                        if (string.Compare(driverType, "SqlClient", true) == 0)
                        {
                            _connection = new SqlConnection(body);
                            _connection.Open();
                        }
                        else if (string.Compare(driverType, "SqlCompact", true) == 0)
                        {
                            // SqlCompact also appends the password in quoted form.
                            if (!string.IsNullOrEmpty(password)) body += " password='" + password + "';";
                            _connection = PrinoraSqlDriversManager.Instance.SqlServerCE.CreateConnection(body);
                            _connection.Open();
                        }

                        else if (string.Compare(driverType, "SQLite", true) == 0)
                        {
                            if (!string.IsNullOrEmpty(password)) body += " Password=" + password + ";";
                            // SQLite gets its password and then a fixed Version=3 setting.
                            body += "Version=3;";
                            _connection = PrinoraSqlDriversManager.Instance.SQLite.CreateConnection(body);
                            _connection.Open();
                        }

                        else if (string.Compare(driverType, "OracleClient", true) == 0)
                        {
                            _connection = PrinoraSqlDriversManager.Instance.Oracle.CreateConnection(body);
                            _connection.Open();
                        }

                        else if (string.Compare(driverType, "MySqlClient", true) == 0)
                        {
                            _connection = PrinoraSqlDriversManager.Instance.MySql.CreateConnection(body);
                            _connection.Open();
                        }

                        else if (string.Compare(driverType, "OleDb", true) == 0)
                        {
                            _connection = new OleDbConnection(body);
                            _connection.Open();
                        }
                        else if (string.Compare(driverType, "Azure", true) == 0)
                        {
                            // The Azure branch creates only a connection extender, which receives
                            // this wrapper; no raw connection is opened in this branch.
                            _connectionExt = PrinoraSqlDriversManager.Instance.Azure.CreateConnectionExtender(this);
                        }
                        else
                            throw new VallaraException("unknown driver: " + driverType);
                    }
                }
                else // main line driver
                {
                    // With no colon, the whole trimmed URL goes to the dialect's connection
                    // factory together with the login and password.
                    _connection = PrinoraSqlDialect.CreateConnection(body, login, password);
                }
                // setup dialect features
                if (connectionInfo.Dialect != null)
                    connectionInfo.Dialect.ParseDatabaseUrl(url, connectionInfo);
                // Runs after the dialect has parsed the URL, so dialect-specific setup sees the
                // updated connection info.
                Dialect.InitConnection(this);
            }
            catch (Exception e)
            {
                // A recognised failure is rethrown with only the translated message and no inner
                // exception. Anything else is wrapped with a generic message that shows "<masked>"
                // in place of the second argument.
                var message = TranslateConnectionError(e, url);
                if (message != null)
                {
                    throw new VallaraException(message);
                }
                throw new VallaraException(e, VallaraSqlStrings.DatabaseOdbcError(url, "<masked>"));
            }
        }

        internal VallaraDuration InactivityDuration
        {
            // Time since the last execution refresh, or since construction when nothing has run
            // yet.
            get { return new VallaraTimestamp() - _lastUsageDate; }
        }

        /// <summary>
        ///   Handle special sorts of standard exceptions
        /// </summary>
        public static string TranslateConnectionError(Exception e)
        {
            // Passes a null argument, which only the missing-data-source message uses.
            return TranslateConnectionError(e, null);
        }

        /// <summary>
        ///   OBSOLETE !
        /// </summary>
        public static string TranslateConnectionError(Exception e, string arg0)
        {
            // Searches the full message for fixed markers in order, and the first match wins. For
            // example, a message containing both "ERROR [HY000]" and "ERROR [08001]" takes the
            // HY000 branch. It returns null for an empty message or when no marker matches, and
            // logs the exception whenever the message is non-empty.
            var message = VallaraException.GetFullMessage(e);
            if (string.IsNullOrEmpty(message)) return null;
            VallaraLog.Exception(e);

            if (message.IndexOf("provider: TCP Provider") >= 0)
            {
                return VallaraSqlStringsBase.TCPProviderError;
            }
            else if (message.IndexOf("ERROR [HY000]") >= 0)
            {
                // Inside the HY000 branch, three specific texts are checked; any other HY000
                // message falls back to InvalidSouche.
                if (message.IndexOf("Record is locked", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return VallaraSqlStringsBase.RecordIsLockedError;
                }
                else if (message.IndexOf("Le compte analytique n'existe pas dans le plan affaire",
                                         StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return "Vérifiez que le code affaire de votre client en compte est bien référencé dans votre plan analytique.";
                }
                else if (message.IndexOf("Mauvaise longueur de page poubelle", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return VallaraSqlStringsBase.DatabaseCorruptedWithTrashMessage;
                }
                else return VallaraSqlStringsBase.InvalidSouche;
            }
            else if (message.IndexOf("[Simba ODBC Driver][CBase]Accès refusé") >= 0 || message.IndexOf("ERROR [42000]") >= 0)
            {
                return VallaraSqlStrings.DatabaseBusyError;
            }
            else if (message.IndexOf("ERROR [08001]") >= 0)
            {
                return VallaraSqlStringsBase.LoginPasswordIncorrect + ". " + VallaraSqlStringsBase.WarningNeedSamePasswordInAccountingAndLegerDb;
            }
            else if (message.IndexOf("ERROR [IM002]") >= 0)
            {
                // arg0 is inserted into the message; Init passes the URL here, and the
                // one-argument overload passes null.
                return VallaraSqlStrings.OdbcDatasourceMissing(arg0);
            }
            else if (message.IndexOf("ERROR [S1000]") >= 0)
            {
                // error reported by server while trying to connect to external db
                // with odbc driver not up to date
                return String.Format(VallaraSqlStringsBase.BackofficeDbVersionIncompatibleWithODBCVersion);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        ///   Test this connection
        /// </summary>
        public Exception TestConnection()
        {
            // The dialect performs the test and returns the failure as a value instead of
            // throwing, with null expected on success.
            return Dialect.TestConnection(this);
        }

        /// <summary>
        ///   Describes the ways to pass parameters to the connection
        /// </summary>
        [Serializable]
        public enum ParameterUsageEnum
        {
            /// <summary>
            ///   The parameter has just been defined and any default value must be reset
            /// </summary>
            Define = 1,
            /// <summary>
            ///   The parameter has just been set once and must not be reset anymore
            /// </summary>
            Set = 2,
            /// <summary>
            ///   The parameter has already be used once and must not be modified since keep unchanged
            /// </summary>
            Compare = 3,
        }
        #endregion
    }
}
