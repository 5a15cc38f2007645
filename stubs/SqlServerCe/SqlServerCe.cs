// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe.dll): the classes and members that
// the SQL CE driver (Valdera.Kernel.Sql.Drivers.SqlServerCE) calls. The engine is native Windows code
// (sqlce*35.dll); like the real assembly on a machine without it, opening a connection or using the engine fails.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeNative
    {
        internal static Exception NotAvailable()
        {
            return new PlatformNotSupportedException("SQL Server Compact (sqlceme35.dll) is not available on this platform.");
        }
    }

    /// <summary>Connection to a SQL Server Compact database file.</summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;

        public SqlCeConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public override string Database
        {
            get { return string.Empty; }
        }

        public override string DataSource
        {
            get { return new DbConnectionStringBuilder { ConnectionString = _connectionString }.TryGetValue("Data Source", out object v) ? (string)v : null; }
        }

        public override string ServerVersion
        {
            get { return "3.5"; }
        }

        public override ConnectionState State
        {
            // Fixed at Closed here, while the real connection reports its actual state; since Open
            // always throws in this stub, no connection here is ever open anyway.
            get { return ConnectionState.Closed; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new InvalidOperationException("SQL Server Compact has one database per file.");
        }

        public override void Open()
        {
            throw SqlCeNative.NotAvailable();
        }

        public override void Close()
        {
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new InvalidOperationException("The connection is not open.");
        }

        /// <summary>
        /// Throws here, while the real connection returns a new command even before it is opened;
        /// only executing it needs the engine.
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            throw SqlCeNative.NotAvailable();
        }
    }

    public enum RepairOption
    {
        DeleteCorruptedRows = 0,
        RecoverCorruptedRows = 1,
        RecoverAllOrFail = 2,
        RecoverAllPossibleRows = 3,
    }

    /// <summary>Creates and repairs database files.</summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _localConnectionString;

        public SqlCeEngine(string connectionString)
        {
            _localConnectionString = connectionString;
        }

        public string LocalConnectionString
        {
            get { return _localConnectionString; }
        }

        public void CreateDatabase()
        {
            throw SqlCeNative.NotAvailable();
        }

        public void Repair(string connectionString, RepairOption options)
        {
            throw SqlCeNative.NotAvailable();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Error reported by the engine, with its native error code.</summary>
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        private readonly int _nativeError;

        public SqlCeException(string message, int nativeError) : base(message)
        {
            _nativeError = nativeError;
        }

        public int NativeError
        {
            get { return _nativeError; }
        }
    }
}
