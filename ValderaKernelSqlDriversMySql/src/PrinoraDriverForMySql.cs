using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers.MySql {
    /// <summary>
    /// MySQL / MariaDB driver plug-in (the "MySqlClient:" URLs of PrinoraMySqlDialect), on the
    /// MySqlConnector ADO.NET provider.
    /// </summary>
    [PrinoraDriver(typeof (IPrinoraDriverForMySql))]
    public class PrinoraDriverForMySql : IPrinoraDriverForMySql, IPrinoraDriver {
        /// <summary>
        /// The dialect stores a Guid as CHAR(36) text and reads it back as a string, so CHAR(36)
        /// columns are not turned into Guid values by the provider (GuidFormat=None).
        /// </summary>
        public IDbConnection CreateConnection(string connectionString) {
            var builder = new MySqlConnectionStringBuilder(connectionString);
            builder.GuidFormat = MySqlGuidFormat.None;
            return new MySqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// The tables and views of the connection's current database.
        /// </summary>
        public string[] GetTableNames(VallaraSqlConnection cnx) {
            var names = new List<string>();
            using (IDbCommand command = cnx.Connection.CreateCommand()) {
                command.CommandText = "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()";
                using (IDataReader reader = command.ExecuteReader()) {
                    while (reader.Read())
                        names.Add(reader.GetString(0));
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// True when a connection opens and the server answers a ping.
        /// </summary>
        public bool StandaloneServerIsAlive(string connectionString) {
            try {
                using (var connection = new MySqlConnection(connectionString)) {
                    connection.Open();
                    return connection.Ping();
                }
            } catch (MySqlException) {
                return false;
            }
        }

        public string PluginName {
            get {
                return "MySql";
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
