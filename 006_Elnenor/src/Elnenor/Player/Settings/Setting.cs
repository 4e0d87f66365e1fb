using System;
using System.Globalization;
using Clips;
using Elnenor.Player.Services;

namespace Elnenor.Player.Settings
{
    /// <summary>
    /// A named section of the application's settings: values are read and set by key (RegKeys)
    /// in the settings store, under "section.key", and Save writes the store to its file. A key
    /// never set reads as the type's default value; a stored value that does not convert to the
    /// type asked for throws FormatException.
    /// </summary>
    public class Setting
    {
        private readonly string name;

        public Setting(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// A section named after the settings class.
        /// </summary>
        protected Setting()
        {
            name = GetType().Name;
        }

        public T Get<T>(string key)
        {
            string value = Store.Settings.GetString(name + "." + key);
            if (value == null)
                return default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Set(string key, object value)
        {
            Store.Settings[name + "." + key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Save()
        {
            Store.SaveToFile(Store.GetRecentFolder());
        }

        private static ISettingsStore Store
        {
            get { return ServiceLocator.GetService<ISettingsStore>(); }
        }
    }
}
