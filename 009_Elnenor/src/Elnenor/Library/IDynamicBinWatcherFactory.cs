namespace Elnenor.Library
{
    /// <summary>
    /// Picks a local or remote manager and watcher implementation for a project.
    /// </summary>
    public interface IDynamicBinWatcherFactory
    {
        IDynamicBinWatcherManager CreateManager(MLProject project);

        IDynamicBinWatcher CreateWatcher(CasObject ownerObj, string path, IDynamicBinWatcherManager ownerManager);
    }
}
