using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Elnenor.Player.Plugins;
using Elnenor.Player.UI.Menu;

namespace Plugins.Host
{
    /// <summary>
    /// Plugins can be loaded from a path, an assembly or an instance, and each load reports success
    /// as a bool. UiContext lets plugins post work to the UI thread.
    /// </summary>
    internal interface ICompositionHost
    {
        SynchronizationContext UiContext { get; }

        /// <summary>
        /// True between Start and Stop; plug-ins load only while the host is active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Raised with the main menu's items once the plug-ins are loaded, so they can add theirs.
        /// </summary>
        event Action<IList<IMenuItem>> MenuItemLoaded;

        /// <summary>
        /// Registers a service of the Player by name.
        /// </summary>
        void RegisterService(string name);

        bool LoadPlugin(string path);

        bool LoadPlugin(Assembly assembly);

        bool LoadPlugin(IPlugin plugin);

        void Start();

        void Stop();
    }
}
