/*
 * Opens the database file named in an IDbConnection's connection string through DAO and sets the
 * Required flag of one table field to false. The special command names the field and table,
 * separated by '@'. The connection string is split into key/value pairs to recover the file path
 * and the database password. The database is closed in a finally block once the flag is set. The
 * remaining members return a fixed plugin name, SQL support and a successful initialization.
 */
using System;
using System.Data;
using DAO360;
using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers.Access
{
    /// <summary>
    /// Driver SQL pour la base Microsoft Access.
    /// </summary>
    [PrinoraDriverAttribute( typeof( IPrinoraDriverForAccess ) )]
	public class PrinoraDriverForAccess : IPrinoraDriverForAccess
	{
        /// <summary>
        /// Exécute une commande spéciale via DAO.
        /// </summary>
        /// <param name="connection">Connexion en cours</param>
        /// <param name="specialCommand">Commande spéciale demandée</param>
        /// <param name="dbFullPath">Chemin de la base</param>
        public void ExecuteSpecialCommandViaDAO( IDbConnection connection, string specialCommand, out string dbFullPath )
        {
            // The expected form is "field@table": index 0 is the field name and index 1 the table
            // name, so "Code@Clients" targets field Code of table Clients.
            string[] arrayOfParams = specialCommand.Split( '@' );
            string login, password;

            this._parseConnectionString( connection.ConnectionString, out dbFullPath, out login, out password );

            // The path stays null when no "data source" entry with exactly one '=' was found.
            if ( string.IsNullOrEmpty( dbFullPath ) )
            {
                throw new Exception( "Could not execute special command '" + specialCommand + "', the db's path could not be parsed." );
            }

            DBEngineClass    dbEngine    = new DBEngineClass();
            // The database is opened without the exclusive option and not read-only, since the
            // field definition is changed.
            DAO360.Database  dataBase    = dbEngine.OpenDatabase( dbFullPath, null, false, ";PWD=" + password );
            DAO360.TableDef  tableDef    = null;
            DAO360.Field     field       = null;

            // The try starts only after a successful open, so a failed open leaves nothing to
            // close.
            try
            {
                tableDef = dataBase.TableDefs[ arrayOfParams[ 1 ] ];
                field    = tableDef.Fields[ arrayOfParams[ 0 ] ];
                field.Required = false;
            }
            finally
            {
                // This runs even when the table or field lookup throws, so the method never leaves
                // the file open.
                dataBase.Close();
            }
        } // end: ExecuteSpecialCommandViaDAO

        #region Private methods

        /// <summary>
        /// Parse la chaine de connection d'un objet IDbConnection.
        /// </summary>
        /// <param name="connectionString">Chaine de connection</param>
        /// <param name="dbFullPath">Chemin de la base</param>
        /// <param name="login">Identifiant</param>
        /// <param name="password">Mot de passe</param>
        private void _parseConnectionString( string connectionString, out string dbFullPath, out string login, out string password )
        {
            dbFullPath = null;
            login      = null;
            password   = null;

            // RemoveEmptyEntries drops the blanks left by doubled or trailing semicolons.
            string[] arrayOfWords = connectionString.Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );

            foreach ( string word in arrayOfWords )
            {
                // "Data Source=C:\db.mdb" gives ["Data Source", "C:\db.mdb"], while a value
                // containing '=' gives more than two parts and is skipped.
                string[] temp = word.Split( '=' );

                if ( temp.Length == 2 )
                {
                    // Keys are compared without case but are not trimmed. If a key appears twice,
                    // the later entry wins.
                    if ( string.Equals( temp[ 0 ], "data source", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        dbFullPath = temp[ 1 ];
                    }
                    else if ( string.Equals( temp[ 0 ], "user id", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        login = temp[ 1 ];
                    }
                    else if ( string.Equals( temp[ 0 ], "Jet OLEDB:Database Password", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        password = temp[ 1 ];
                    }
                }
            }
        } // end: _parseConnectionString

        #endregion

        #region ISctPlugin Members

        /// <summary>
        /// <see cref="Sage.Common.Tools.Plugins.ISctPlugin.PluginName"/>
        /// </summary>
        public string PluginName
        {
            get
            {
                // This constant is the plugin name the driver reports.
                return "DriverForAccess";
            }
        }

        /// <summary>
        /// <see cref="Valdera.Kernel.Sql.Drivers.Interface.IPrinoraDriver"/>
        /// </summary>
        public bool HasSqlSupport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// <see cref="Sage.Common.Tools.Plugins.ISctPlugin.Initialize"/>
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        #endregion
    }
}
