namespace Elnenor.Library
{
    /// <summary>
    /// Picks a local or remote manager and watcher implementation for a project.
    /// Creates watcher managers for projects and the watchers that belong to them.
    /// </summary>
    public interface IDynamicBinWatcherFactory
    {
        /// <summary>
        /// Creates binWatcherManager for project, manager will contain all binWatchers of current project
        /// </summary>
        /// <param name="project"></param>
        /// <returns>Watcher Manager of the project</returns>
        IDynamicBinWatcherManager CreateManager(MLProject project);

        /// <summary>
        /// Creates IBinWatcher according to the  obj type, Bin type can have diffrenet watcher functionality (ex: CaptureBinWatcher disables 'Delete Assets property')
        /// </summary>
        /// <param name="ownerObj"></param>
        /// <param name="path"></param>
        /// <param name="ownerManager"></param>
        /// <returns></returns>
        IDynamicBinWatcher CreateWatcher(CasObject ownerObj, string path, IDynamicBinWatcherManager ownerManager);
    }
}
