using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Forms;

using Elnenor.Player.Plugins;
using Plugins.Host;
using Elnenor.Forms.Dialogs;
using Elnenor.Player.Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Engine.Playlist.Runtime;
using Elnenor.Player.Engine.Windows;
using Elnenor.Player.LTCOut;
using Elnenor.Player.Main;
using Elnenor.Player.ML;
using Elnenor.Player.Output;
using Elnenor.Player.Output.Template;
using Elnenor.Player.Setup;
using Elnenor.Player.Subtitle;
using Elnenor.Player.Subtitle.Kareoke;
using Elnenor.Player.UI.Menu;
using RestSharp.Serialization.Json;
using AddLinkGPIO;

namespace Plugins.Menu
{
    internal class MenuPlugin : IPlugin
    {
        public void Load(ICompositionHost host)
        {
            if (!host.IsActive) return;
            host.MenuItemLoaded += OnMenuItemLoaded;
        }

        public void Unload() { }

        private void OnMenuItemLoaded(IList<IMenuItem> sender)
        {
            sender.Add(new TextServerMenuItem());
        }
    }
}
