/*
 * Keeps application settings as string pairs in one dictionary and reads them back as strings,
 * ints or bools, falling back to a caller's default when a key is absent or its text will not
 * convert. The same object serves the settings-store, AppSettings and property-bag roles.
 * Initialize fills the dictionary from the settings file through XmlLoader, and SaveToFile writes
 * it back through the same helper. Culture and region names are read live on each call, while the
 * time format is fixed when the store is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Elnenor.MAM.Collections;
using Elnenor.Player.Settings;

namespace App.Configuration
{
    internal class ConfigurationStore : Clips.ISettingsStore, AppSettings, IPropertyBag
    {
        private readonly string applicationName;
        private readonly string defaultFolder;
        private readonly string logFilePath;
        private readonly string tempFolder;
        private readonly string language;
        private readonly string dataFolder;
        private readonly string dateFormat;
        private readonly string recentFolder;
        /// <summary>
        /// Backing store for every read and write. It uses the default comparer, so keys are
        /// case-sensitive: "Volume" and "volume" are separate entries.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private int maxHistoryCount;
        private string productName;
        private string timeFormat;

        public int GetMaxHistoryCount()
        {
            return maxHistoryCount;
        }

        private void SetMaxHistoryCount(int count)
        {
            this.maxHistoryCount = count;
        }

        public string GetApplicationName()
        {
            return applicationName;
        }

        public string GetDefaultFolder()
        {
            return defaultFolder;
        }

        public string GetLogFilePath()
        {
            return logFilePath;
        }

        public string GetTempFolder()
        {
            return tempFolder;
        }

        public string GetLanguage()
        {
            return language;
        }

        /// <summary>
        /// Not cached, so a later change of the thread's culture shows up here but not in
        /// GetTimeFormat.
        /// </summary>
        public string GetCultureName()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        public string GetRegionName()
        {
            return RegionInfo.CurrentRegion.Name;
        }

        public string GetDataFolder()
        {
            return dataFolder;
        }

        public string GetDateFormat()
        {
            return dateFormat;
        }

        private void SetProductName(string name)
        {
            this.productName = name;
        }

        public string GetProductName()
        {
            return productName;
        }

        private void SetTimeFormat(string format)
        {
            this.timeFormat = format;
        }

        public string GetTimeFormat()
        {
            return timeFormat;
        }

        public string GetRecentFolder()
        {
            return recentFolder;
        }

        public string GetBackupFolder()
        {
            return recentFolder;
        }

        /// <summary>
        /// Returns this same instance, so changes made through Settings and through the indexer
        /// reach the same dictionary.
        /// </summary>
        public AppSettings Settings
        {
            get { return this; }
        }

        /// <summary>
        /// Property-bag access. A read gives the stored string or null when the key is absent,
        /// never a default.
        /// </summary>
        public object this[string key]
        {
            get
            {
                string str;
                if (values.TryGetValue(key, out str) == true)
                    return str;

                return null;
            }
            // Stores the value's ToString text, so setting 5 and reading it back yields the string
            // "5".
            set { values[key] = value.ToString(); }
        }

        public ConfigurationStore(int maxHistoryCount)
        {
            SetMaxHistoryCount(maxHistoryCount);
            // The settings file, beside the program: Program loads and saves the store there.
            this.recentFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DialogSettings.xml");
            SetProductName("ElnenorPlayer");
            // Captured once from the culture current at construction, for example "h:mm:ss tt"
            // under en-US.
            SetTimeFormat(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
        }

        /// <summary>
        /// Loads the values saved at the last shutdown, when there are any.
        /// </summary>
        public void Initialize()
        {
            // Passes the settings-file path that the constructor placed in recentFolder.
            LoadFromFile(GetRecentFolder());
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Returns the stored text unchanged. An empty string that was stored is returned as is,
        /// not replaced by the default.
        /// </summary>
        public string GetString(string name, string defvalue = null)
        {
            string str;
            if (values.TryGetValue(name, out str) == true)
                return str;

            return defvalue;
        }

        public int GetInt(string name, int defvalue = 0)
        {
            object str = null;
            if (values.TryGetValue(name, out string s) == true)
            {
                try
                {
                    // Parses with the current culture: "42" gives 42, while "abc" or "99999999999"
                    // throws and falls back to defvalue.
                    str = Convert.ChangeType(s, typeof(int));
                }
                catch (Exception)
                {
                    return defvalue;
                }

                return Convert.ToInt32(str);
            }

            return defvalue;
        }

        public bool GetBool(string name, bool defvalue = false)
        {
            object str = null;
            if (values.TryGetValue(name, out string s) == true)
            {
                try
                {
                    // Accepts "true" or "false" in any letter case. "1" or "yes" throws, so
                    // defvalue is returned.
                    str = Convert.ChangeType(s, typeof(bool));
                }
                catch (Exception)
                {
                    return defvalue;
                }

                return Convert.ToBoolean(str);
            }

            return defvalue;
        }

        /// <summary>
        /// The argument is a file path. Initialize supplies the settings-file path here.
        /// </summary>
        public void LoadFromFile(string xml)
        {
            XmlLoader.Load(values, xml);
        }

        /// <summary>
        /// Writes the whole dictionary to the given path through the same loader used for reading.
        /// </summary>
        public void SaveToFile(string xml)
        {
            XmlLoader.Save(values, xml);
        }
    }
}
