/*
 * Maps string type ids to watcher types and creates watchers by id.
 */
using Elnenor.IO;
using System;

namespace Elnenor.MAM.IO
{
    public interface IFileWatcherFactory
    {
        void RegisterWatcher(string typeId, Type watcherType);
        IFileWathcer CreateWatcher(string typeId);
    }
}
