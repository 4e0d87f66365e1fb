/*
 * Plugin that registers the GENERIC_TEXT_PDK service with the host at load, but only when the host
 * is active.
 */
using Elnenor.Player.Plugins;
using Plugins.Host;

namespace Plugins.Startup
{
    internal class StartupPlugin : IPlugin
    {   
        public void Load(ICompositionHost host)
        {
            if (!host.IsActive) return;
            host.RegisterService("GENERIC_TEXT_PDK");
        }
        public void Unload() { }
    }
}
