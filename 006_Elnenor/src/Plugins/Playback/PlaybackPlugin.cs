/*
 * Plugin that registers the GENERIC_TEXT_SERVER service with the host at load, but only when the
 * host is active.
 */
using Elnenor.Player.Plugins;
using Plugins.Host;

namespace Plugins.Playback
{
    internal class PlaybackPlugin : IPlugin
    {   
        public void Load(ICompositionHost host)
        {
            if (!host.IsActive) return;
            host.RegisterService("GENERIC_TEXT_SERVER");
        }
        public void Unload() { }
    }
}
