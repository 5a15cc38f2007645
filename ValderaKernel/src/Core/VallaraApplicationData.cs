/*
 * Works out the application's folders (common data, per-user, documents, archives, installation)
 * and keeps key/value settings in XML files inside those folders. The static class caches each
 * folder path in a field the first time it is read. It tries a configuration value or a user
 * setting first and falls back to a system special folder. The common settings store is built from
 * the common folder when first needed, while the user store is built once, at type initialization,
 * from the user folder. VallaraApplicationSettings loads its file into a dictionary when
 * constructed, serves reads from memory under a lock on that dictionary, and rewrites the whole
 * file after changes, except inside BulkUpdate, where changed values are counted and saved once at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;

namespace Valdera.Kernel.Core
{
    public static class VallaraApplicationData
    {
        /// <summary>
        /// Cached common folder; while null or empty, the next read of CommonFolder computes it and
        /// also rebuilds _commonSettings.
        /// </summary>
        private static string _commonFolder;
        private static string _commonApplicationDataFolder;
        private static string _folderName;
        private static VallaraApplicationSettings _commonSettings;
        private static string _installationFolder;
        private static string _installationFolderWithoutBin;
        private static string _archivesFolder;
        private static string _documentFolder;

        /// <summary>
        /// Re-reads configuration on every access; the field only keeps the last value read.
        /// </summary>
        private static string FolderName
        {
            get
            {
                _folderName = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.ApplicationDataFolder, "Sage\\Generic Application", false);
                return _folderName;
            }
        }

        public static string CommonApplicationData
        {
            get
            {
                // Read from configuration once and cached; the default is the machine-wide common
                // application data folder.
                if (_commonApplicationDataFolder == null)
                {
                    _commonApplicationDataFolder = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.ApplicationCommonDataFolder, 
                                                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                                                        false);
                }
                return _commonApplicationDataFolder;
            }
        }
        /// <summary>
        /// Get the shared application folder
        /// </summary>
        public static string CommonFolder
        {
            get
            {
                // The path is rebuilt on every read but used only while the cache is empty. For
                // example, "C:\ProgramData" with FolderName "X" gives "C:\ProgramData\X". Later
                // configuration changes have no effect once it is cached.
                string res = CommonApplicationData + "\\" + FolderName;
                if (String.IsNullOrEmpty(_commonFolder))
                {
                    _commonFolder = res;
                    // The settings store is loaded from the same folder here, so CommonSettings
                    // matches CommonFolder.
                    _commonSettings = new VallaraApplicationSettings(res);
                }

                return _commonFolder;
            }
            set
            {
                // The store is rebuilt through the getter. Passing null or empty makes the getter
                // fall back to the computed default path.
                _commonFolder = value;
                _commonSettings = new VallaraApplicationSettings(CommonFolder);
            }
        }
        public static VallaraApplicationSettings CommonSettings
        {
            get
            {
                // On first use, the CommonFolder read inside ReinitCommonSettings already creates
                // a store, and ReinitCommonSettings then replaces it with a fresh one from the
                // same folder.
                if (_commonSettings == null)
                    ReinitCommonSettings();

                return _commonSettings;
            }
        }

        /// <summary>
        /// Get the current user application folder (read-only)
        /// </summary>
        public static string UserFolder => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + FolderName;
        public static string MyDocumentsFolder
        {
            get
            {
                // Resolution order: the cached value, then the user setting
                // "Application.DocumentFolder", then the Personal folder plus FolderName.
                // Assigning null clears the cache, so the next read resolves the path again.
                if (_documentFolder != null)
                    return _documentFolder;

                // Relies on the internal overload returning null for a missing key.
                _documentFolder = GetUserStringSetting("Application.DocumentFolder");
                if (_documentFolder != null)
                    return _documentFolder;

                _documentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + FolderName;
                return _documentFolder;
            }
            set { _documentFolder = value; }
        }

        public static string MyArchivesFolder
        {
            get
            {
                if (_archivesFolder != null)
                    return _archivesFolder;

                _archivesFolder = GetUserStringSetting("Application.ArchivesFolder");
                if (_archivesFolder != null)
                    return _archivesFolder;
               
                // With a documents folder of "D:\Docs\X", the default is "D:\Docs\X\Archives".
                _archivesFolder = MyDocumentsFolder + "\\Archives";
                return _archivesFolder;
            }
            set { _archivesFolder = value; }
        }

        public static string InstallationFolderWithoutBin
        {
            get
            {
                if (_installationFolderWithoutBin != null)
                    return _installationFolderWithoutBin;

                _installationFolderWithoutBin = InstallationFolder;
                // Cuts at the first occurrence of the text "\bin" anywhere in the path:
                // "C:\App\bin\Debug" becomes "C:\App". When the text is not present, the full
                // installation folder is kept.
                int index = _installationFolderWithoutBin.IndexOf("\\bin");
                if (index >= 0)
                    _installationFolderWithoutBin = _installationFolderWithoutBin.Substring(0, index);
                return _installationFolderWithoutBin;
            }
        }
        public static string InstallationFolder
        {
            get
            {
                if (_installationFolder != null)
                    return _installationFolder;

                // A configured value takes priority over the assembly location.
                _installationFolder = VallaraConfiguration.GetStringValue(VallaraConfigurationKeys.ApplicationInstallationFolder, null, false);
                if (_installationFolder != null)
                    return _installationFolder;

                // no setting => from the executing assembly
                string location = Assembly.GetExecutingAssembly().Location;
                // Keeps everything before the last backslash, so "C:\App\bin\Kernel.dll" gives
                // "C:\App\bin".
                int index = location.LastIndexOf("\\");
                _installationFolder = location.Substring(0, index);
                return _installationFolder;
            }
            set
            {
                // Can be assigned only while nothing is cached. Any earlier read of this property,
                // InstallationFolderWithoutBin or ParentInstallationFolder fills the cache and
                // makes the setter throw.
                if (_installationFolder != null)
                    throw new VallaraException("Cannot set installation folder: already set to " + _installationFolder);
                _installationFolder = value;
            }
        }
        public static string ParentInstallationFolder
        {
            get
            {
                string folder = InstallationFolder;
                if (folder != null)
                {
                    // "C:\App\bin" gives "C:\App".
                    DirectoryInfo dir = new DirectoryInfo(folder);
                    folder = dir.Parent.FullName;
                }
                return folder;
            }
        }

        public static string GetCommonStringSetting(string key, string def)
        {
            // The common wrappers all go through CommonSettings, so the store is created on first
            // use.
            return CommonSettings.GetStringValue(key, def);
        }

        public static void SetCommonStringSetting(string key, string val)
        {
            CommonSettings.SetStringValue(key, val);
        }

        public static bool GetCommonBooleanSetting(string key, bool def)
        {
            return CommonSettings.GetBooleanValue(key, def);
        }

        public static bool GetCommonBooleanSettingStartWith(string key)
        {
            // Returns the value of whichever matching key the dictionary enumerates first; false
            // if none match.
            return CommonSettings.GetBooleanValueStartWith(key);
        }

        public static void RemoveSettingsStartWidth(string key)
        {
            CommonSettings.RemoveSettingsStartWidth(key);
        }

        public static Version GetCommonVersionSetting(string key, Version def)
        {
            return CommonSettings.GetVersionValue(key, def);
        }

        public static void SetCommonVersionSetting(string key, Version val)
        {
            CommonSettings.SetVersionValue(key, val);
        }

        public static void SetCommonBooleanSetting(string key, bool val)
        {
            CommonSettings.SetBooleanValue(key, val);
        }

        public static int GetCommonIntSetting(string key, int def)
        {
            return CommonSettings.GetIntValue(key, def);
        }

        public static void SetCommonIntSetting(string key, int val)
        {
            CommonSettings.SetIntValue(key, val);
        }

        /// <summary>
        /// Built once when the type initializes, using the FolderName configured at that moment.
        /// Later configuration changes do not move the user store.
        /// </summary>
        private static readonly VallaraApplicationSettings _userSettings = new VallaraApplicationSettings(UserFolder);
        /// <summary>
        /// Returns null for a missing key. The document and archive folder properties depend on
        /// this to choose their fallbacks.
        /// </summary>
        internal static string GetUserStringSetting(string key)
        {
            return _userSettings.GetStringValue(key);
        }
        public static string GetUserStringSetting(string key, string def)
        {
            return _userSettings.GetStringValue(key, def);
        }

        public static void SetUserStringSetting(string key, string val)
        {
            _userSettings.SetStringValue(key, val);
        }

        public static bool GetUserBooleanSetting(string key, bool def)
        {
            return _userSettings.GetBooleanValue(key, def);
        }

        public static void SetUserBooleanSetting(string key, bool val)
        {
            _userSettings.SetBooleanValue(key, val);
        }

        public static void UserBulkUpdate(VallaraApplicationSettings.UpdateDelegate updateDelegate)
        {
            // Set calls made on the user store inside the delegate are written to disk once, when
            // it finishes.
            _userSettings.BulkUpdate(updateDelegate);
        }

        public static void CommonBulkUpdate(VallaraApplicationSettings.UpdateDelegate updateDelegate)
        {
            CommonSettings.BulkUpdate(updateDelegate);
        }

        public static int GetUserIntSetting(string key, int def)
        {
            return _userSettings.GetIntValue(key, def);
        }

        public static void SetUserIntSetting(string key, int val)
        {
            _userSettings.SetIntValue(key, val);
        }

        public static void ResetUserSettings()
        {
            // Deletes the user settings file and empties the in-memory entries.
            _userSettings.ResetSettings();
        }
        public static void RemoveCommonSettings(string key) {
            CommonSettings.RemoveSettings(key);
        }

        public static void ReinitCommonSettings()
        {
            // Reloads from disk at the current CommonFolder, discarding in-memory state held by
            // the previous store.
            _commonSettings = new VallaraApplicationSettings(CommonFolder);
        }

        public static int AllocateCommonCounter(string key)
        {
            // Returns the next counter value; the first call for a new key returns 1.
            return CommonSettings.AllocateCounter(key);
        }
    }

    public class VallaraApplicationSettings
    {
        /// <summary>
        /// Folder holding the settings file; it is created on save if missing.
        /// </summary>
        private readonly string _folder;
        private readonly string _settingsFileName;
        /// <summary>
        /// Also serves as the lock object for every read and write on this instance.
        /// </summary>
        private readonly Dictionary<string, string> _settings;

        /// <summary>
        /// While true, SetStringValue counts changes instead of saving.
        /// </summary>
        private bool _bulkModeActive;
        private int _bulkModeModifiedCount;

        public delegate void UpdateDelegate();

        /// <summary>
        /// Uses the default file name "Settings.xml".
        /// </summary>
        public VallaraApplicationSettings(string folder)
            : this(folder, "Settings.xml") { }

        // Default values
        private string RootElementName = "Settings";
        private string EntryElementName = "Entry";
        private string KeyAttributeName = "Key";
        private string ValueAttributeName = "Value";

        public VallaraApplicationSettings(string folder, string settingsfileName)
        {
            _folder = folder;
            _settingsFileName = settingsfileName;
            // A missing file gives an empty store; a file with the wrong root or entry elements
            // throws here.
            _settings = _loadSettings();
        }

        public VallaraApplicationSettings(string folder, string settingsfileName, bool appSettingsMode)
        {
            _folder = folder;
            _settingsFileName = settingsfileName;
            if (appSettingsMode == true)
            {
                // Switches the element and attribute names before loading, so the file is read
                // (and later written) using the appSettings/add/key/value layout.
                _setAppSettingsMode();
            }
            _settings = _loadSettings();
        }

        public void BulkUpdate(UpdateDelegate updateDelegate)
        {
            // The lock is held for the whole delegate. Monitor locks are reentrant, so set calls
            // from the same thread proceed, while other threads wait until the bulk update ends.
            lock (_settings)
            {
                _bulkModeActive = true;
                _bulkModeModifiedCount = 0;
                // If the delegate throws, the flag is cleared and the counted changes are not
                // saved until the next save on this instance.
                try
                {
                    updateDelegate();
                }
                finally
                {
                    _bulkModeActive = false;
                }
                // If the delegate changes three keys to new values, the count is 3 and the file is
                // written once. If every value matched the old one, nothing is written.
                // RemoveSettings and SetVersionValue still save right away during bulk mode.
                if (_bulkModeModifiedCount > 0)
                    _saveSettings();
            }
        }

        private void _setAppSettingsMode()
        {
            RootElementName = "appSettings";
            EntryElementName = "add";
            KeyAttributeName = "key";
            ValueAttributeName = "value";
        }

        private Dictionary<string, string> _loadSettings()
        {
            Dictionary<string, string> res = new Dictionary<string, string>();

            string filename = _folder + "\\" + _settingsFileName;
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the file are not fetched
                // while loading.
                doc.XmlResolver = null;
                doc.Load(filename);
                XmlElement root = doc.DocumentElement;

                if (root == null || (root.Name != RootElementName))
                    throw new VallaraException("invalid root element for settings file");

                // Non-element nodes such as comments and whitespace are skipped, but any element
                // with another name aborts the load.
                for (XmlNode child = root.FirstChild; child != null; child = child.NextSibling)
                {
                    XmlElement entry = child as XmlElement;
                    if (entry == null)
                        continue;

                    if (entry.Name != EntryElementName)
                        throw new VallaraException("invalid entry element for settings file");

                    // For duplicate keys the last entry wins. A missing attribute is read as an
                    // empty string.
                    res[entry.GetAttribute(KeyAttributeName)] = entry.GetAttribute(ValueAttributeName);
                }
            }
            return res;
        }

        /// <summary>
        /// Rewrites the whole file from the dictionary. It takes no lock itself, and each caller
        /// shown holds the lock on _settings when calling it.
        /// </summary>
        private void _saveSettings()
        {
            Directory.CreateDirectory(_folder);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(RootElementName);
            doc.AppendChild(root);

            foreach (KeyValuePair<string, string> pair in _settings)
            {
                XmlElement entry = doc.CreateElement(EntryElementName);
                entry.SetAttribute(KeyAttributeName, pair.Key ?? "");
                entry.SetAttribute(ValueAttributeName, pair.Value ?? "");
                root.AppendChild(entry);
            }
            string filename = _folder + "\\" + _settingsFileName;
            doc.Save(filename);
        }

        public void ResetSettings()
        {
            lock (_settings)
            {
                string path = _folder + "\\" + _settingsFileName;
                // File deletion errors are ignored and the cache is still cleared, so the next
                // save recreates the file with whatever entries exist then.
                try
                {
                    // supprime le fichier
                    if (File.Exists(path))
                        File.Delete(path);
                }
                catch (Exception)
                {
                }
                // clean cache
                _settings.Clear();
            }
        }

        internal string GetStringValue(string key)
        {
            lock (_settings)
            {
                // A missing key gives null, which the overload below turns into the caller's
                // default.
                if (!_settings.TryGetValue(key, out string value))
                    value = null;
                return value;
            }
        }

        public string GetStringValue(string key, string def)
        {
            string res = GetStringValue(key);
            return res == null ? def : res;
        }

        public void SetStringValue(string key, string val)
        {
            lock (_settings)
            {
                // Missing keys count as null, so setting a missing key to null changes nothing and
                // saves nothing.
                if (!_settings.TryGetValue(key, out string oldValue))
                    oldValue = null;

                // set dictionary entry
                if (val == null)
                    _settings.Remove(key);
                else if (oldValue != val)
                    _settings[key] = val;

                // save if needed
                if (oldValue != val)
                {
                    if (_bulkModeActive)
                        _bulkModeModifiedCount++;
                    else
                        _saveSettings();
                }
            }
        }

        public bool GetBooleanValue(string key, bool def)
        {
            string res = GetStringValue(key, null);
            // Only the text "true", in any case, reads as true; any other stored text reads as
            // false rather than the default.
            return res == null ? def : StringComparer.InvariantCultureIgnoreCase.Equals(res, "true");
        }

        public void SetBooleanValue(string key, bool val)
        {
            // Stored as "True" or "False", which the case-insensitive read above accepts.
            SetStringValue(key, "" + val);
        }

        public int GetIntValue(string key, int def)
        {
            string res = GetStringValue(key, null);
            return res == null ? def : VallaraInteger.Parse(res);
        }

        public void SetIntValue(string key, int val)
        {
            SetStringValue(key, "" + val);
        }
        public void RemoveSettings(string key)
        {
            lock (_settings)
            {
                // Saves even when the key was absent and even during bulk mode.
                _settings.Remove(key);
                _saveSettings();
            }
        }
        public int AllocateCounter(string key)
        {
            lock (_settings)
            {
                // A stored "4" returns 5 and saves "5". The lock makes the read-increment-write
                // one step for this instance, and the nested calls re-enter it.
                int res = GetIntValue(key, 0) + 1;
                SetIntValue(key, res);
                return res;
            }
        }

        public string GetStringValueStartWith(string key)
        {
            lock (_settings)
            {
                foreach (KeyValuePair<string, string> pair in _settings)
                {
                    // Uses culture-sensitive StartsWith and returns the first match in enumeration
                    // order, or null if none.
                    if (pair.Key.StartsWith(key))
                    {
                        return pair.Value;
                    }
                }
            }
            return null;
        }

        public bool GetBooleanValueStartWith(string key)
        {
            lock (_settings)
            {
                foreach (KeyValuePair<string, string> pair in _settings)
                {
                    if (pair.Key.StartsWith(key))
                    {
                        return pair.Value.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes at most one key, the first match found, and saves the file even when nothing
        /// matched.
        /// </summary>
        public void RemoveSettingsStartWidth(string key)
        {
            lock (_settings)
            {
                string toRemove = null;
                foreach (KeyValuePair<string, string> pair in _settings)
                {
                    string k = pair.Key;
                    if (k.StartsWith(key))
                    {
                        toRemove = k;
                        break;
                    }
                }
                if (toRemove != null)
                    _settings.Remove(toRemove);
                _saveSettings();
            }
        }

        public Version GetVersionValue(string key, Version def)
        {
            lock (_settings)
            {
                // A missing key returns def. Stored text that the Version constructor cannot parse
                // makes it throw.
                if (!_settings.TryGetValue(key, out string str))
                    return def;

                return new Version(str);
            }
        }

        public void SetVersionValue(string key, Version val)
        {
            lock (_settings)
            {
                // Null removes the key. The file is always saved, without bulk-mode counting or
                // any check for an unchanged value.
                if (val == null)
                {
                    _settings.Remove(key);
                }
                else
                {
                    _settings[key] = val.ToString();
                }
                _saveSettings();
            }
        }
    }
}
