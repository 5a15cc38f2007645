/*
 * Loads the SQL driver plug-ins once, on first use of Instance, and gives out one driver per
 * database kind through read-only properties. Instance builds the manager and calls _initialize.
 * _initialize picks the plug-in folder, either the configured one or this assembly's folder, trims
 * it at "assembly\" and passes it to _load. _load asks SctPluginsHelper for the IPrinoraDriver
 * plug-ins marked with PrinoraDriverAssemblyAttribute. It stores each plug-in in the field of
 * every driver interface that plug-in implements. The driver fields are written only during that
 * load, so the properties only read them afterwards, and any kind that no plug-in provides stays
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;


using Sage.Common.Tools.Plugins;
using Valdera.Kernel.IO;
using Valdera.Kernel.Core;

using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers
{
    public class PrinoraSqlDriversManager
    {

        #region singleton

        /// <summary>
        /// Guards only the creation of the single instance; the driver fields are not locked after
        /// loading.
        /// </summary>
        private static object _lockForInit = new object();

        /// <summary>
        /// Marked volatile so that a thread reading _instance outside the lock sees a reference
        /// that was published only after the fields set by _initialize were written.
        /// </summary>
        private static volatile PrinoraSqlDriversManager _instance;

        /// <summary>
        /// Private, so Instance is the only way to create and load a manager.
        /// </summary>
        private PrinoraSqlDriversManager()
        { }

        public static PrinoraSqlDriversManager Instance
        {
            get
            {
                // Double-checked lock: _initialize runs under the lock before any other caller can
                // see a second instance, and _instance is assigned only after loading ends, so a
                // caller outside the lock never gets it before then.
                if (_instance == null)
                    lock (_lockForInit)
                    {
                        // Checked again inside the lock because another thread may have finished
                        // creating the instance while this one waited; without it the plug-ins
                        // would be loaded twice.
                        if (_instance == null)
                        {
                            PrinoraSqlDriversManager manager = new PrinoraSqlDriversManager();
                            // If loading throws, the exception leaves the getter before _instance
                            // is set, so the next call to Instance tries the whole load again.
                            manager._initialize();
                            _instance = manager;
                        }
                    }
                return _instance;
            }
        }

        #endregion

        #region Liste des bad files

        /// <summary>
        /// Native files in the plug-in folder that are not managed assemblies; they are registered
        /// so the plug-in loader skips them.
        /// </summary>
        private static List<String> _knownBadImageFormatFiles = new List<string>(new String[] { "sqlceme35.dll", "sqlceqp35.dll", "sqlcese35.dll" });

        #endregion

        #region Driver Instance

        /// <summary>
        /// Each driver field holds the last loaded plug-in that implements its interface, or null
        /// if none does; only _load writes them.
        /// </summary>
        private IPrinoraDriverForAccess _access;
        private IPrinoraDriverForMySql _mySql;
        private IPrinoraDriverForSqlServerCE _sqlServerCE;
        private IPrinoraDriverForOracle _oracle;
        private IPrinoraDriverForAzure _azure;
        private IPrinoraDriverForSData _sdata;
        private IPrinoraDriverForAppFabric _appFabric;
        private IPrinoraDriverForSQLite _sqLite;

        #endregion

        #region Drivers getter

        /// <summary>
        /// This and the other driver properties return null when no plug-in for that kind was
        /// found, so callers must check before use.
        /// </summary>
        public IPrinoraDriverForAzure Azure
        {
            get
            {
                return _azure;
            }
        }

        public IPrinoraDriverForSData SData
        {
            get
            {
                return _sdata;
            }
        }

        public IPrinoraDriverForAppFabric AppFabric
        {
            get
            {
                return _appFabric;
            }
        }

        public IPrinoraDriverForAccess Access
        {
            get
            {
                return _access;
            }
        }

        public IPrinoraDriverForMySql MySql
        {
            get
            {
                return _mySql;
            }
        }

        public IPrinoraDriverForSqlServerCE SqlServerCE
        {
            get
            {
                return _sqlServerCE;
            }
        }

        public IPrinoraDriverForSQLite SQLite
        {
            get
            {
                return _sqLite;
            }
        }

        public IPrinoraDriverForOracle Oracle
        {
            get
            {
                return _oracle;
            }
        }

        #endregion

        #region Plugins Management

        private object _createPlugin(Type type)
        {
            // Every plug-in type needs a public parameterless constructor; otherwise
            // GetConstructor returns null and Invoke throws.
            return type.GetConstructor(new Type[0]).Invoke(new object[0]);
        }

        private void _load(DirectoryInfo dirInfo)
        {
            SctPluginsHelper.AddBadImageFormatFiles(_knownBadImageFormatFiles);
            // The order of this list decides which plug-in wins when two of them implement the
            // same driver interface, because later ones overwrite earlier ones.
            List<IPrinoraDriver> plugins = SctPluginsHelper.Load<IPrinoraDriver>(dirInfo, typeof(PrinoraDriverAssemblyAttribute));
            string s;
            foreach (IPrinoraDriver o in plugins)
            {
                // The assembly's simple name is used only in the log lines, to show which plug-in
                // filled each slot.
                s = o.GetType().Assembly.GetName().Name;

                #region Access

                // These checks are independent, so one plug-in implementing several driver
                // interfaces fills every matching slot, and a later plug-in for the same interface
                // replaces an earlier one.
                if (o is IPrinoraDriverForAccess)
                {
                    _access = (IPrinoraDriverForAccess)o;
                    VallaraLog.Debug("SQL_PLUGINS : Access driver is loaded from plug-in : " + s);
                }

                #endregion

                #region MySql

                if (o is IPrinoraDriverForMySql)
                {
                    _mySql = (IPrinoraDriverForMySql)o;
                    VallaraLog.Debug("SQL_PLUGINS : MySql driver is loaded from plug-in : " + s);
                }

                #endregion

                #region SqlServerCE

                if (o is IPrinoraDriverForSqlServerCE)
                {
                    _sqlServerCE = (IPrinoraDriverForSqlServerCE)o;
                    VallaraLog.Debug("SQL_PLUGINS : SqlServerCE driver is loaded from plug-in : " + s);
                }

                #endregion

                #region Oracle

                if (o is IPrinoraDriverForOracle)
                {
                    _oracle = (IPrinoraDriverForOracle)o;
                    VallaraLog.Debug("SQL_PLUGINS : Oracle driver is loaded from plug-in : " + s);
                }

                #endregion

                #region Azure

                if (o is IPrinoraDriverForAzure)
                {
                    _azure = (IPrinoraDriverForAzure)o;
                    VallaraLog.Debug("SQL_PLUGINS : Azure driver is loaded from plug-in : " + s);
                }

                #endregion

                #region SData

                if (o is IPrinoraDriverForSData)
                {
                    _sdata = (IPrinoraDriverForSData)o;
                    VallaraLog.Debug("SQL_PLUGINS : SData driver is loaded from plug-in : " + s);
                }

                #endregion

                #region AppFabric

                if (o is IPrinoraDriverForAppFabric)
                {
                    _appFabric = (IPrinoraDriverForAppFabric)o;
                    VallaraLog.Debug("SQL_PLUGINS : AppFabric driver is loaded from plug-in : " + s);
                }

                #endregion

                #region SqlLite

                if (o is IPrinoraDriverForSQLite)
                {
                    _sqLite = (IPrinoraDriverForSQLite)o;
                    VallaraLog.Debug("SQL_PLUGINS : SqlLite driver is loaded from plug-in : " + s);
                }

                #endregion
            }
        }

        private void _initialize()
        {
            // A configured folder always wins; only a null or empty value falls back to this
            // assembly's location.
            string path = PrinoraSqlConfigContainer.SqlPluginsFolder;
            if (String.IsNullOrEmpty(path))
            {
                // With no configured folder, plug-ins are looked for next to this assembly's file.
                path = new FileInfo((Assembly.GetExecutingAssembly()).Location).DirectoryName;
            }
            VallaraLog.Debug("SQL_PLUGINS : Load plugins from '" + path);

            // A missing folder is only logged, with no exception, so Instance is still set and
            // every driver property returns null.
            if (!(Directory.Exists(path)))
            {
                VallaraLog.Debug("SQL_PLUGINS : The folder '" + path + "' does not exist !!");
            }
            else
            {
                //Remove the last part to go to the assembly folder
                int firstPartPath = path.LastIndexOf("assembly\\");
                // The search is case-sensitive and finds the last occurrence, so
                // "C:\\a\\assembly\\b\\assembly\\c" is cut at the second one. A path with no
                // "assembly\" (result -1) is left as it is.
                if (firstPartPath >= 0)
                {
                    // Cuts the path just after "assembly", dropping the trailing backslash and
                    // what follows; "C:\\app\\assembly\\x86" becomes "C:\\app\\assembly".
                    path = path.Substring(0, firstPartPath + 8);
                }
                // The plug-ins are loaded from the trimmed folder, not from the configured path
                // itself.
                _load(new DirectoryInfo(path));
            }
        }
        #endregion
    }
}
