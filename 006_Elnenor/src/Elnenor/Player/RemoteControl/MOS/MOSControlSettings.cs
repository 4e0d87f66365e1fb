namespace Elnenor.Player.RemoteControl.MOS
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Clips;
    using Elnenor.MAM.Collections;
    using Elnenor.Player.Services;

    /// <summary>
    /// Holds the MOS control configuration; IsTheSame compares every field so callers can tell
    /// whether a changed configuration needs applying.
    /// </summary>
    public class MOSControlSettings
    {
        #region Fields

        /// <summary>
        /// Prefix of these settings' keys in the application's settings store.
        /// </summary>
        private const string StorePrefix = "MOS.";

        /// <summary>
        /// Values set under keys that name no property of this class.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        #endregion

        /// <summary>
        /// Raised by Save, so the MOS service can apply the saved settings.
        /// </summary>
        public event EventHandler Saved;

        /// <summary>
        /// MOS conventions: the lower port 10540 for media objects and the upper port 10541 for
        /// running orders; the repository is scanned every 15 minutes when scanned by hand.
        /// </summary>
        public MOSControlSettings()
        {
            Enabled = true;
            MosId = "elnenor.player.mos";
            LowPort = 10540;
            HighPort = 10541;
            FilterMsgByMOSId = true;
            ManualScanInterval = 15;
        }
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether MOS protocol control interface is enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// MOS server ID
        /// </summary>
        public string MosId { get; set; }

        /// <summary>
        /// Gets or sets a smaller value of the TCP port range that the MOS NCS can use
        /// </summary>
        public int LowPort { get; set; }

        /// <summary>
        /// Gets or sets a bigger value of the TCP port range that the MOS NCS can use
        /// </summary>
        public int HighPort { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether incoming MOS messages should be filtered by MOS ID
        /// Setting this property to false could potentially cause issues with running the same MOS ID
        /// over multiple play units and is not tested.
        /// </summary>
        public bool FilterMsgByMOSId { get; set; }

        /// <summary>
        /// Gets or sets currently set repository path
        /// </summary>
        public string RepositoryPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether MOS protocol control retrieves clips from sub-folders
        /// </summary>
        public bool IncludeSubFolders { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use manual file system scans instead of
        /// FileSystemWatcher
        /// </summary>
        public bool UseManualWatcher { get; set; }

        /// <summary>
        /// Gets or sets the interval for manual file system scans in minutes, default is 15m
        /// </summary>
        public int ManualScanInterval { get; set; }

        #endregion

        /// <summary>
        /// Reads a setting by key: a key that names a property of this class reads the property,
        /// any other key the value last set or saved under it, or the type's default.
        /// </summary>
        public T Get<T>(string key)
        {
            var property = GetType().GetProperty(key);
            var store = GetStore();
            object value = null;
            if (property != null)
            {
                value = property.GetValue(this);
            }
            else if (!this.values.TryGetValue(key, out value) && store != null && store.ContainsKey(StorePrefix + key))
            {
                value = store[StorePrefix + key];
            }

            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets a setting by key, as Get reads it.
        /// </summary>
        public void Set(string key, object value)
        {
            var property = GetType().GetProperty(key);
            if (property != null)
            {
                property.SetValue(this, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            else
            {
                this.values[key] = value;
            }
        }

        /// <summary>
        /// Writes the settings into the application's settings store, when one is registered,
        /// and raises Saved.
        /// </summary>
        public void Save()
        {
            var store = GetStore();
            if (store != null)
            {
                // The store keeps values as text, so a null one is left out.
                foreach (var property in GetType().GetProperties())
                {
                    if (property.GetValue(this) != null)
                    {
                        store[StorePrefix + property.Name] = property.GetValue(this);
                    }
                }

                foreach (var pair in this.values)
                {
                    if (pair.Value != null)
                    {
                        store[StorePrefix + pair.Key] = pair.Value;
                    }
                }
            }

            this.Saved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The settings as last saved in the application's settings store; the defaults for
        /// those never saved.
        /// </summary>
        public static MOSControlSettings Load()
        {
            var settings = new MOSControlSettings();
            var store = GetStore();
            if (store != null)
            {
                foreach (var property in typeof(MOSControlSettings).GetProperties())
                {
                    if (store.ContainsKey(StorePrefix + property.Name))
                    {
                        settings.Set(property.Name, store[StorePrefix + property.Name]);
                    }
                }
            }

            return settings;
        }

        private static IPropertyBag GetStore()
        {
            try
            {
                return ServiceLocator.GetService<ISettingsStore>().Settings;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Compares all nine settings field by field; strings use ordinal equality, so two null
        /// MosId or RepositoryPath values count as equal. A null other throws
        /// NullReferenceException.
        /// </summary>
        public bool IsTheSame(MOSControlSettings other)
        {
            var isSame = false;

            // Any setting added to this class must also be added here, or a change to it alone
            // will report the settings as unchanged.
            if (Enabled == other.Enabled
                    && MosId == other.MosId
                    && LowPort == other.LowPort
                    && HighPort == other.HighPort
                    && FilterMsgByMOSId == other.FilterMsgByMOSId
                    && RepositoryPath == other.RepositoryPath
                    && IncludeSubFolders == other.IncludeSubFolders
                    && UseManualWatcher == other.UseManualWatcher
                    && ManualScanInterval == other.ManualScanInterval)
            {
                isSame = true;
            }

            return isSame;
        }
    }
}
