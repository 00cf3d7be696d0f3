using System;
using System.Configuration;

namespace QRAndBarcode.Extensions
{
    /// <summary>
    /// Reads and writes the appSettings of the program's own .config file.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// The stored text of the key, or null when it is unset.
        /// </summary>
        public static string GetSetting(string key)
        {
            return Open().AppSettings.Settings[key]?.Value;
        }

        public static int GetSetting(string key, int defaultValue)
        {
            return int.TryParse(GetSetting(key), out int value) ? value : defaultValue;
        }

        public static bool GetSetting(string key, bool defaultValue)
        {
            return bool.TryParse(GetSetting(key), out bool value) ? value : defaultValue;
        }

        public static void SetSetting(string key, string value)
        {
            var config = Open();
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
        }

        public static void SetSetting(string key, int value)
        {
            SetSetting(key, value.ToString());
        }

        public static void SetSetting(string key, bool value)
        {
            SetSetting(key, value.ToString());
        }

        private static Configuration Open()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
