/*
 * Plugin that subscribes to the host's menu-loading event when the host is active at load. It then
 * adds a TextServerMenuItem to each menu list the event passes.
 */
using System.Collections.Generic;

using Elnenor.Player.Plugins;
using Plugins.Host;
using Elnenor.Player.UI.Menu;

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
