/*
 * Plugins receive their host through Initialize and are stopped through ShutDown.
 */
namespace Elnenor.MAM.Plugins
{
    public interface IPlugin : IMAMComponent
    {
        void Initialize(IPluginHost host);
        void ShutDown();
    }
}
