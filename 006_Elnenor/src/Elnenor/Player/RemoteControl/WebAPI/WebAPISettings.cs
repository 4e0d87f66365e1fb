using System.Globalization;

namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// Settings of the Web API remote control, kept in the settings store under
    /// "WebAPISettings.{property}". Without an address the server listens on this machine's first
    /// IPv4 address, without a port on 7280 (the web server's defaults).
    /// </summary>
    public class WebAPISettings : Elnenor.Player.Settings.Setting
    {
        /// <summary>
        /// The settings as saved in the store now.
        /// </summary>
        public static WebAPISettings Instance
        {
            get { return Load(new WebAPISettings()); }
        }

        public bool Enabled { get; set; }

        public bool TokenValidationEnabled { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Sets each property of the settings that the store holds a value for; the others keep
        /// their defaults.
        /// </summary>
        internal static T Load<T>(T settings) where T : Elnenor.Player.Settings.Setting
        {
            foreach (var property in typeof(T).GetProperties())
            {
                string value = property.CanWrite ? settings.Get<string>(property.Name) : null;
                if (value != null)
                    property.SetValue(settings, System.Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            return settings;
        }
    }
}
