/*
 * Plugin host contract: it loads modules from a file path or an assembly, loads single plugins,
 * exposes the service locator, and shuts down.
 */
using Elnenor.MAM.Services;
using System.Reflection;

namespace Elnenor.MAM.Plugins
{
    public interface IPluginHost : IHasProperty
    {
        IServiceLocator ServiceLocator { get; }

        bool LoadModule(string filePath);

        bool LoadModule(Assembly asm);

        bool LoadPlugin(IPlugin plugin);

        void ShutDown();
    }
}
