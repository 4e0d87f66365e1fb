using Elnenor.Player.RemoteControl.Telnet;
using Elnenor.Player.UI.Menu;

namespace Plugins.Menu
{
    /// <summary>
    /// The main menu's entry of the UDP text server that the menu plug-in adds: checked while the
    /// settings start the server (telnet control on, a text port set).
    /// </summary>
    internal class TextServerMenuItem : ObmenoMenuItem
    {
        public TextServerMenuItem()
        {
            var settings = TelnetControlSettings.Instance;
            Id = "Menu.TextServer";
            Text = "Text Server";
            IsChecked = settings.Enabled && settings.UdpTextPort > 0;
        }
    }
}
