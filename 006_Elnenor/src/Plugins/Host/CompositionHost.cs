using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Base;
using Elnenor.Player.Logging;
using Elnenor.Player.Plugins;
using Elnenor.Player.Services;
using Elnenor.Player.UI.Menu;

namespace Plugins.Host
{
    /// <summary>
    /// Loads the Player's plug-ins and runs them between Start and Stop. A plug-in loaded while the
    /// host runs is started at once.
    /// </summary>
    internal class CompositionHost : ICompositionHost
    {
        private readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(CompositionHost));
        private readonly List<IPlugin> plugins = new List<IPlugin>();
        private readonly List<string> services = new List<string>();

        public CompositionHost()
        {
            UiContext = SynchronizationContext.Current;
        }

        public event Action<IList<IMenuItem>> MenuItemLoaded;

        public SynchronizationContext UiContext { get; private set; }

        public bool IsActive { get; private set; }

        /// <summary>
        /// The services the plug-ins registered by name.
        /// </summary>
        public IList<string> Services
        {
            get { return services; }
        }

        public bool LoadPlugin(string path)
        {
            try
            {
                return LoadPlugin(Assembly.LoadFrom(path));
            }
            catch (Exception ex)
            {
                logger.Error("Failed to load plug-in " + path, ex);
                return false;
            }
        }

        /// <summary>
        /// Loads every plug-in class of the assembly; false when it holds none.
        /// </summary>
        public bool LoadPlugin(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            foreach (var type in types)
                LoadPlugin((IPlugin)Activator.CreateInstance(type));
            return types.Count > 0;
        }

        public bool LoadPlugin(IPlugin plugin)
        {
            if (plugins.Contains(plugin))
                return false;
            plugins.Add(plugin);
            if (IsActive)
                plugin.Load(this);
            return true;
        }

        public void RegisterService(string name)
        {
            if (!services.Contains(name))
                services.Add(name);
            logger.Debug("Plug-in service registered: " + name);
        }

        /// <summary>
        /// Starts the plug-ins, then hands them the main menu's items.
        /// </summary>
        public void Start()
        {
            if (IsActive)
                return;
            IsActive = true;
            foreach (var plugin in plugins.ToList())
                plugin.Load(this);
            MenuItemLoaded?.Invoke(ServiceLocator.GetService<IShellServices>().GetMenuManager().MainMenu.Items);
        }

        public void Stop()
        {
            if (!IsActive)
                return;
            foreach (var plugin in plugins)
                plugin.Unload();
            IsActive = false;
        }
    }
}
