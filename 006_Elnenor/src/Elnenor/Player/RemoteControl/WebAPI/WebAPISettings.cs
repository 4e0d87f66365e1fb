namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// Settings of the Web API remote control.
    /// </summary>
    public class WebAPISettings
    {
        /// <summary>
        /// The settings the options page edits and the host reads at start.
        /// </summary>
        public static WebAPISettings Instance { get; } = new WebAPISettings();

        public bool Enabled { get; set; }

        public bool TokenValidationEnabled { get; set; }
    }
}
