// Stand-in for the outside Sct framework (Sage.Common.Tools): only the members that the parts call.
using System;
using System.Configuration;
using System.Globalization;
using Sage.Common.Tools.Services;

namespace Sage.Common.Tools.Configuration
{
    /// <summary>Reads and writes the application's settings.</summary>
    public interface ISctConfigurationService : ISctService
    {
        string GetValue(string configurationKey);
        void SetValue(string configurationKey, string value);
    }

    /// <summary>
    /// Typed reads of the settings: through the registered configuration service, else from the
    /// exe's appSettings. A missing or unreadable value gives the default.
    /// </summary>
    public class SctConfiguration
    {
        protected SctConfiguration() { }

        public static string GetStringValue(string key)
        {
            ISctConfigurationService service = SctServiceContainer.Instance.GetService<ISctConfigurationService>();
            if (service != null) return service.GetValue(key);
            return ConfigurationManager.AppSettings[key];
        }

        public static string GetStringValue(string key, string defaultValue)
        {
            string value = GetStringValue(key);
            return value == null ? defaultValue : value;
        }

        public static void SetStringValue(string key, string value)
        {
            ISctConfigurationService service = SctServiceContainer.Instance.GetService<ISctConfigurationService>();
            if (service != null) service.SetValue(key, value);
        }

        public static bool GetBooleanValue(string key, bool defaultValue)
        {
            bool result;
            return bool.TryParse((GetStringValue(key) ?? "").Trim(), out result) ? result : defaultValue;
        }

        public static int GetIntValue(string key, int defaultValue)
        {
            int result;
            return int.TryParse(GetStringValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static long GetLongValue(string key, long defaultValue)
        {
            long result;
            return long.TryParse(GetStringValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>The value is an enum member's name, case ignored.</summary>
        public static T GetEnumValue<T>(string key, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse((GetStringValue(key) ?? "").Trim(), true, out result) ? result : defaultValue;
        }
    }

    /// <summary>Setting keys of the framework.</summary>
    public abstract class SctConfigurationKeys
    {
        protected SctConfigurationKeys() { }

        public static string PluginsFolder = "Plugins.Folder";
        public static string WebServerName = "WebServerName";
    }
}
