namespace Elnenor.Player.RemoteControl.Telnet
{
    /// <summary>
    /// Settings for remote control over telnet. No defaults or range checks are applied here.
    /// </summary>
    public class TelnetControlSettings
    {
        /// <summary>
        /// The settings the options page edits and the service reads at start.
        /// </summary>
        public static TelnetControlSettings Instance { get; } = new TelnetControlSettings();

        public bool Enabled { get; set; }
        public bool UseDefaultAdapter { get; set; }
        public string LocalIPAddress { get; set; }
        public int PortNumber { get; set; }
        public bool PasswordIsEnabled { get; set; }
        public string Password { get; set; }
        public int Charset { get; set; }
    }
}
