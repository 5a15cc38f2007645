/*
 * Serves application settings through one shared instance, from the process configuration or,
 * after SetRunningAssembly, from an assembly's config file. Every read or write first calls
 * _checkReload. When Config.DynamicReload is true, that check compares the file's last write time
 * with the last load, then rebuilds the settings, raises Version and calls the registered
 * observers. A FileSystemWatcher on the config folder triggers the same check, and
 * AbstractConfigContainer subclasses register their InitConfig so they reread their values after
 * each reload. Missing keys can fall back to per-user settings from VallaraApplicationData.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Sage.Common.Tools.Services;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
	using DateTime = System.DateTime;
	public class VallaraConfiguration : SctConfiguration, ISctConfigurationService, ISctService
	{
		#region Init

	    /// <summary>
	    /// Raised on each reload attempt and each forced load, and exposed through Version.
	    /// </summary>
	    private int _configVersion = 0;
	    private DateTime _lastLoadTs;
        private string _fullConfigPath;
        private NameValueCollection _appSettings;
	    private static VallaraConfiguration _instance;
	    private bool _supportDynamicReload;
	    /// <summary>
	    /// Set by SetRunningAssembly so that reloads reread _fullConfigPath instead of the process
	    /// configuration.
	    /// </summary>
	    private bool _forcedFromFile;

        /// <summary>
        /// Entries that _loadAppSettings overlays on the values from the file.
        /// </summary>
        private Dictionary<string, string> _forcedKeys = new Dictionary<string, string>();

	    internal VallaraConfiguration()
        {
			// Set first because _setSupportDynamicReloadValue goes through the static
			// GetBooleanValue, which uses _instance; if _instance were unset, it would look up the
			// configuration service instead.
			_instance = this;

			// Must come before any read, since _getAppSettings indexes _appSettings. The read in
			// the next call skips _checkReload because _supportDynamicReload is still false.
			_loadAppSettings();
            _setSupportDynamicReloadValue();

            // Also fills _fullConfigPath when dynamic reload is on; otherwise that path stays null
            // and _initFileWatcher does nothing.
            _lastLoadTs = _getTimeStampOfConfigurationFile();
			_initFileWatcher();
        }

        private void _initFileWatcher()
        {
            if (_fullConfigPath == null) return;

            // Set a watch on the configuration file. Every time it changes, we have to reload the configuration.
            FileInfo _xmlConfigFile = new FileInfo(_fullConfigPath);
            if (_xmlConfigFile == null) return;
            VallaraLog.Info(VallaraLog.LogDomains.Config, "CONFIG", "Dynamic reload support enabled : " + _xmlConfigFile.FullName);

            // The filter matches any .config file in that folder, but _checkReload only reloads
            // when _fullConfigPath itself has a newer write time.
            FileSystemWatcher fsw = new FileSystemWatcher(_xmlConfigFile.Directory.FullName, "*.config");
            fsw.Changed += new FileSystemEventHandler(fsw_Changed);
            fsw.Error += new ErrorEventHandler(fsw_Error);

            fsw.IncludeSubdirectories = false;
            fsw.InternalBufferSize = 10000;
            fsw.NotifyFilter = NotifyFilters.LastWrite;

            fsw.EnableRaisingEvents = true;
        }


        private void fsw_Error(object sender, ErrorEventArgs e)
        {
            VallaraLog.Exception(new VallaraException(e.GetException(), "Error reloading VallaraConfiguration : FileSystemWatcher is failed"));
        }

        private void fsw_Changed(object sender, FileSystemEventArgs e)
        {
            // Runs on a watcher thread; _checkReload takes the instance lock, so a watcher event
            // and a read cannot reload at the same time.
            _checkReload();
        }

		#endregion

        #region ISctConfigurationService Members

        public string GetValue(string configurationKey)
        {
            // Falls back to user settings when the key is missing.
            return _getAppSettings(configurationKey, true);
        }

        public void SetValue(string configurationKey, string value)
        {
            // Writes only to the in-memory collection, which the next reload replaces, dropping
            // the value.
            _setAppSettings(configurationKey, value);
        }

        public string ServiceName
        {
            get { return "Configuration service (PRINORA)"; }
        }

        #endregion

        /// <summary>
        /// Useful for testing without defining all configuration files needed by 
        /// valdera libs (Vallara.config, Prinora.config, ...)
        /// </summary>
        public static void SetRunningAssembly(Assembly assembly)
        {
            System.Configuration.Configuration config;
            // Opens the configuration belonging to the assembly's file rather than to the running
            // process.
            config = ConfigurationManager.OpenExeConfiguration(assembly.Location);

            VallaraConfiguration inst = _getInstance();
            inst._fullConfigPath = config.FilePath;
            inst._appSettings = new NameValueCollection();
            // Copies the settings so later reads no longer use ConfigurationManager.AppSettings;
            // _forcedKeys are not applied here.
            foreach (string key in config.AppSettings.Settings.AllKeys)
                inst._appSettings.Add(key, config.AppSettings.Settings[key].Value);
            inst._forcedFromFile = true;
            inst._setSupportDynamicReloadValue();
            // With dynamic reload, storing the file's own write time means only a later write
            // triggers a reload; otherwise the current time is stored.
            if (inst._supportDynamicReload)
                inst._lastLoadTs = new FileInfo(inst._fullConfigPath).LastWriteTime;
            else
                inst._lastLoadTs = DateTime.Now;
            inst._configVersion++;

            VallaraLog.Info(VallaraLog.LogDomains.Config, "Configuration", "The configuration has been forced from file : '" + inst._fullConfigPath + "'");
        }

        public int Version { get { return _configVersion; } }

        public NameValueCollection AppSettings
        {
            get { return _appSettings; }
            set { _appSettings = value; }
        }

        public static string GetFolderValue(string key)
        {
            // Creates the folder when it is missing, so callers get an existing directory.
            string value = GetStringValue(key);
            if (Directory.Exists(value) == false)
                Directory.CreateDirectory(value);
            return value;
        }

        ///<summary>
        /// Look for a value in the app configuration
        /// Try to find it in VallaraApplicationData if not found in the app configuration file
        ///</summary>
        public static string GetFolderValue(string key, string defaultValue)
        {
            // Tries the app settings, then user settings, then defaultValue, before creating the
            // folder.
            string value = GetStringValue(key, defaultValue, true);
            if (Directory.Exists(value) == false)
                Directory.CreateDirectory(value);
            return value;

        }

        ///<summary>
        /// Look for a value in the app configuration
        /// Try to find it in VallaraApplicationData if not found in the app configuration file
        ///</summary>
        internal static string GetStringValue(string key, string defaultValue, bool useUserSettingsIfNotFound)
        {
            string value = _getInstance()._getAppSettings(key, useUserSettingsIfNotFound);
            // Only a null lookup falls back; a key present with an empty value returns the empty
            // string.
            if (value == null)
                return defaultValue;
            else
                return value;
        }

        ///<summary>
        /// Look for a value in the app configuration
        /// Try to find it in VallaraApplicationData if not found in the app configuration file
        ///</summary>
        internal static bool GetBooleanValue(string key, bool def, bool useUserSettingsIfNotFound)
        {
            string value = _getInstance()._getAppSettings(key, useUserSettingsIfNotFound);
            // Only "true", in any letter case, gives true; any other present value, such as "1" or
            // "yes", gives false rather than def.
            if (value == null)
                return def;
            else
                return value.Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }

        private static VallaraConfiguration _getInstance()
        {
            // Resolved once, from SctServiceContainer and then PrinoraServiceContainer, and
            // cached; a service of another type throws.
            if (_instance == null)
            {
                ISctConfigurationService cfg = SctServiceContainer.Instance.GetService<ISctConfigurationService>();
                if (cfg == null) cfg = PrinoraServiceContainer.Instance.GetService<ISctConfigurationService>();
                if (cfg is VallaraConfiguration)
                {
                    _instance = (VallaraConfiguration) cfg;
                }
                else
                    throw new VallaraException("Invalid configuration : the configuration service has not the expected type (" + cfg.GetType().FullName+ ")");
            }
            return _instance;
        }

        private string _getAppSettings(string key)
        {
            return _getAppSettings(key, true);
        }

        private string _getAppSettings(string key, bool useUserSettingsIfNotFound)
        {
            // Reloads first so that the lookup sees the current file.
            _checkReload();

            string value = _appSettings[key];
            // User settings are consulted only when the key is absent here, not when it is present
            // but empty.
            if (value == null && useUserSettingsIfNotFound)
            {
                // if not found in the vallara.config search in the user config
                value = VallaraApplicationData.GetUserStringSetting(key);
            }
            return value;
        }

        private void _setAppSettings(string key, string val)
        {
            // The reload runs before the write so the value lands in the collection that stays
            // current.
            _checkReload();
            _appSettings[key] = val;
        }

        private void _loadAppSettings()
        {
            // A fresh copy of the process appSettings, with _forcedKeys overlaid so they win over
            // the file's values.
            _appSettings = new NameValueCollection(ConfigurationManager.AppSettings);

            foreach (KeyValuePair<string, string> kv in _forcedKeys)
            {
                _appSettings[kv.Key] = kv.Value;
            }
        }

        private void _setSupportDynamicReloadValue()
        {
            // Read without the user-settings fallback, defaulting to false.
            _supportDynamicReload = GetBooleanValue("Config.DynamicReload", false, false);
        }

        private DateTime _getTimeStampOfConfigurationFile()
        {
            // Returns the current time and leaves _fullConfigPath unset.
            if (_supportDynamicReload == false) return DateTime.Now;

            System.Configuration.Configuration config;
            config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            _fullConfigPath = config.FilePath;
            return new FileInfo(_fullConfigPath).LastWriteTime;
        }

		/// <summary>
		/// Recharge la configuration si elle a changé
		/// Tente plusieurs rechargements si Vallara.config est en cours de modif depuis un autre thread
		/// </summary>
		private void _checkReload()
		{
            // Returns at once, without touching the file, when dynamic reload is off.
            if (_supportDynamicReload == false) return;

            DateTime _configLTW;
		    // Concurrent watcher events and reads perform one reload. Observers that read settings
		    // re-enter the lock on the same thread, where it is reentrant and the timestamp test
		    // now fails, so no loop follows.
		    lock(this)
		    {
                _configLTW = new FileInfo(_fullConfigPath).LastWriteTime;
		        if (_configLTW > _lastLoadTs)
		        {
		            try
		            {
		                VallaraCore.Sleep(1000); // attend 1s que le fichier soit écrit, pour éviter les lock
		                // A write stamped at time t reloads once, and a later write stamped up to
		                // t + 2 s is ignored until a newer one arrives. Because this is set before
		                // the reload, a failed reload is not retried for the same write.
		                _lastLoadTs = _configLTW + TimeSpan.FromSeconds(2); // on ajoute 2s pour éviter les boucles infinies
		                // Incremented before the reload, so Version changes even when the reload
		                // fails.
		                _configVersion++;
		                VallaraLog.Info(VallaraLog.LogDomains.Config, "CONFIG", "reload config : " + _fullConfigPath);
		                if (_forcedFromFile)
		                {
		                    ExeConfigurationFileMap map = new ExeConfigurationFileMap();
		                    map.ExeConfigFilename = _fullConfigPath;
		                    // Rereads the file chosen in SetRunningAssembly; _forcedKeys are not
		                    // overlaid on this path.
		                    System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
		                    NameValueCollection settings = new NameValueCollection();
		                    foreach (string key in config.AppSettings.Settings.AllKeys)
		                        settings.Add(key, config.AppSettings.Settings[key].Value);
		                    _appSettings = settings;
		                }
		                else
		                {
		                    // Makes ConfigurationManager reread appSettings from disk before
		                    // _loadAppSettings copies it.
		                    ConfigurationManager.RefreshSection("appSettings");
		                    _loadAppSettings();
		                }
		                // A reload that turns Config.DynamicReload off stops all later checks.
		                _setSupportDynamicReloadValue();

		                // Observers run inside the lock, and an exception from one is logged as a
		                // failed reload.
		                if (_observers != null)
		                    _observers();
		            }
		            catch (Exception e)
		            {
		                VallaraLog.Exception(e);
		                VallaraLog.Info(VallaraLog.LogDomains.Config, "CONFIG", "reload config failed !");
		            }
		        }
		    }
		}

		#region observer

	    public delegate void InitConfigDelegate();
	    /// <summary>
	    /// Static and multicast, so all containers share one observer list and each
	    /// RegisterObserver call adds one more invocation, duplicates included.
	    /// </summary>
	    private static InitConfigDelegate _observers;
	    
	    public static void RegisterObserver(InitConfigDelegate dlg)
		{
			_observers += dlg;
		}

		/// <summary>
		/// Classe de base pour les containers 
		/// </summary>
		public abstract class AbstractConfigContainer
		{
			protected abstract void InitConfig();

			/// <summary>
			/// Calls the abstract InitConfig from the base constructor, before the derived
			/// constructor body runs, then registers it. The delegate keeps the instance referenced
			/// from the static observer list.
			/// </summary>
			public AbstractConfigContainer()
			{
                // Runs before InitConfig so the service container is set up when settings are
                // read.
                PrinoraServiceContainer.InitPrinoraServiceContainer();
				InitConfig();
				VallaraConfiguration.RegisterObserver(InitConfig);
			}
		}
		#endregion
	}
}
