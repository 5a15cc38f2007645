/*
 * Supplies SQL Server Compact connections, database creation, repair and connectivity checks, and
 * turns a connection info's URL and password into a connection string. Each method works from the
 * connection string it is given and keeps no state between calls.
 */
using System.Data;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers.SqlServerCE {
    [PrinoraDriver(typeof (IPrinoraDriverForSqlServerCE))]
    public class PrinoraDriverForSqlServerCE : IPrinoraDriverForSqlServerCE, IPrinoraDriver {
        public IDbConnection CreateConnection(string connectionString) {
            return new System.Data.SqlServerCe.SqlCeConnection(connectionString);
        }

        public void CreateDataBase(string connectionString) {
            var engine = new System.Data.SqlServerCe.SqlCeEngine(connectionString);
            engine.CreateDatabase();
        }

        public void RepairDataBase(string connectionString) {
            using (var engine = new System.Data.SqlServerCe.SqlCeEngine(connectionString))
                engine.Repair(null, System.Data.SqlServerCe.RepairOption.RecoverAllPossibleRows);
        }

        /// <summary>
        /// Returns 0 when a connection opens and closes, or the native error code of a
        /// SqlCeException; any other exception propagates. The connection comes from the drivers
        /// manager's SqlServerCE entry, not from this instance.
        /// </summary>
        public int CheckConnection(string connectionString) {
            try {
                using (var connection = PrinoraSqlDriversManager.Instance.SqlServerCE.CreateConnection(connectionString)) {
                    connection.Open();
                    connection.Close();
                }

                return 0;
            } catch (System.Data.SqlServerCe.SqlCeException ex) {
                return ex.NativeError;
            }
        }

        /// <summary>
        /// The connection string of a "SqlCompact:Data Source=..." URL: the part after the driver
        /// prefix, with the password.
        /// </summary>
        public string GetConnectionString(PrinoraSqlConnectionInfo connectionInfo) {
            string body = connectionInfo.Url.Trim();
            int separatorIndex = body.IndexOf(':');
            // The prefix is removed only when it matches case-insensitively, so "Data
            // Source=C:\db.sdf" keeps its text because "Data Source=C" is not the prefix.
            if (separatorIndex >= 0 && body.Substring(0, separatorIndex).Equals("SqlCompact", System.StringComparison.InvariantCultureIgnoreCase))
                body = body.Substring(separatorIndex + 1);
            if (!body.EndsWith(";")) body += ";";
            // For URL "SqlCompact:Data Source=a.sdf" and password x, the result is "Data
            // Source=a.sdf; password='x';".
            if (!string.IsNullOrEmpty(connectionInfo.Password)) body += " password='" + connectionInfo.Password + "';";
            return body;
        }

        public string PluginName {
            get {
                return "SqlServerCE";
            }
        }

        public bool Initialize() {
            return true;
        }

        public bool HasSqlSupport {
            get { return true; }
        }
    }
}
