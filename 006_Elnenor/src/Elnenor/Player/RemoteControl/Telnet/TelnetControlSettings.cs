namespace Elnenor.Player.RemoteControl.Telnet
{
    /// <summary>
    /// Settings for remote control over telnet. No defaults or range checks are applied here.
    /// They are kept in the settings store under "TelnetControlSettings.{property}"; the UDP text
    /// server listens on UdpTextPort and sends its text on to UdpTextReplyPort.
    /// </summary>
    public class TelnetControlSettings : Elnenor.Player.Settings.Setting
    {
        /// <summary>
        /// The settings as saved in the store now.
        /// </summary>
        public static TelnetControlSettings Instance
        {
            get { return Elnenor.Player.RemoteControl.WebAPI.WebAPISettings.Load(new TelnetControlSettings()); }
        }

        public bool Enabled { get; set; }
        public bool UseDefaultAdapter { get; set; }
        public string LocalIPAddress { get; set; }
        public int PortNumber { get; set; }
        public bool PasswordIsEnabled { get; set; }
        public string Password { get; set; }
        public int Charset { get; set; }
        public int UdpTextPort { get; set; }
        public int UdpTextReplyPort { get; set; }
    }
}
