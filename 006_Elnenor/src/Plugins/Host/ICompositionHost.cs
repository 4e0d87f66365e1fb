using System.Reflection;
using System.Threading;
using Elnenor.Player.Plugins;

namespace Plugins.Host
{
    /// <summary>
    /// Plugins can be loaded from a path, an assembly or an instance, and each load reports success
    /// as a bool. UiContext lets plugins post work to the UI thread.
    /// </summary>
    internal interface ICompositionHost
    {
        SynchronizationContext UiContext { get; }

        bool LoadPlugin(string path);

        bool LoadPlugin(Assembly assembly);

        bool LoadPlugin(IPlugin plugin);

        void Start();

        void Stop();
    }
}
