/*
 * Wraps a FileSystemWatcher and passes on each of its change, create, delete and rename
 * notifications as either a folder event or a file event, each with a matching Operations value.
 * The constructor subscribes the inner watcher's events once. `Initialize` then sets the watched
 * folder and the extension filter, and starts watching only when asked. `Start` and `Stop` turn
 * the inner watcher's event raising on and off, and `Dispose` stops it before disposing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elnenor.Library.Enums;

namespace Elnenor.IO
{
    /// <summary>
    /// The built-in watcher of the file watcher factory, over System.IO.FileSystemWatcher: a
    /// folder's file events (for the listed extensions, all when none) and folder events, each
    /// with its operation.
    /// </summary>
    public class SystemFileWatcher : IFileWathcer
    {
        private readonly FileSystemWatcher m_Watcher = new FileSystemWatcher();
        /// <summary>
        /// Extension filter for file events; empty means every file is reported. Folder events
        /// ignore it.
        /// </summary>
        private List<string> m_Extensions = new List<string>();

        public event OnWatcherErrorEventHandler OnError;
        public event OnFileWatcherChangedEventHandler OnFileChanged;
        public event OnFileWatcherChangedEventHandler OnFileCreated;
        public event OnFileWatcherChangedEventHandler OnFileDeleted;
        public event OnFileRenamedEventHandler OnFileRenamed;
        public event OnFileWatcherChangedEventHandler OnFolderChanged;
        public event OnFileWatcherChangedEventHandler OnFolderCreated;
        public event OnFileWatcherChangedEventHandler OnFolderDeleted;
        public event OnFolderRenamedEventHandler OnFolderRenamed;

        public SystemFileWatcher()
        {
            // The same routing serves changed, created and deleted events; only the handler pair
            // and the Operations values differ.
            m_Watcher.Changed += (s, e) => raise(e, OnFileChanged, Operations.FileChange, OnFolderChanged, Operations.DirectoryChange);
            m_Watcher.Created += (s, e) => raise(e, OnFileCreated, Operations.FileCreated, OnFolderCreated, Operations.DirectoryCreated);
            m_Watcher.Deleted += (s, e) => raise(e, OnFileDeleted, Operations.FileDelete, OnFolderDeleted, Operations.DirectoryDelete);
            m_Watcher.Renamed += (s, e) =>
            {
                // Whether the path is a folder is checked when the event arrives, so a path that
                // no longer exists falls to the file branch and its extension filter.
                if (Directory.Exists(e.FullPath))
                {
                    if (OnFolderRenamed != null) OnFolderRenamed(this, e, Operations.DirectoryRenamed);
                }
                else if (isWatched(e.FullPath) && OnFileRenamed != null)
                    OnFileRenamed(this, e, Operations.FileRename);
            };
            m_Watcher.Error += (s, e) => { if (OnError != null) OnError(this, e); };
        }

        public void Initialize(string path, List<string> extentions, bool listen)
        {
            Directoy = path;
            // A null list becomes empty, which reports all files.
            m_Extensions = extentions ?? new List<string>();
            if (listen)
                Start();
        }

        public string Directoy
        {
            get { return m_Watcher.Path; }
            set { m_Watcher.Path = value; }
        }

        /// <summary>
        /// Returns the live list, so adding to it changes the filter at once.
        /// </summary>
        public List<string> Extensions { get { return m_Extensions; } }

        public NotifyFilters NotifyFilter
        {
            get { return m_Watcher.NotifyFilter; }
            set { m_Watcher.NotifyFilter = value; }
        }

        public bool IncludeSubdirectories
        {
            get { return m_Watcher.IncludeSubdirectories; }
            set { m_Watcher.IncludeSubdirectories = value; }
        }

        public bool IsWatching { get { return m_Watcher.EnableRaisingEvents; } }

        public void Start()
        {
            m_Watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            m_Watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            // Stopping first turns off event raising before the inner watcher is released.
            Stop();
            m_Watcher.Dispose();
        }

        private bool isWatched(string path)
        {
            if (m_Extensions.Count == 0)
                return true;
            string ext = Path.GetExtension(path);
            // A leading '*' is trimmed and case is ignored, so "*.mp4" and ".MP4" both match
            // "clip.mp4". An entry without the dot, such as "mp4", never matches because
            // GetExtension includes the dot.
            return m_Extensions.Exists(x => string.Equals(x.TrimStart('*'), ext, StringComparison.OrdinalIgnoreCase));
        }

        private void raise(FileSystemEventArgs e, OnFileWatcherChangedEventHandler fileEvent, Operations fileOperation,
            OnFileWatcherChangedEventHandler folderEvent, Operations folderOperation)
        {
            if (Directory.Exists(e.FullPath))
            {
                if (folderEvent != null) folderEvent(this, e, folderOperation);
            }
            else if (isWatched(e.FullPath) && fileEvent != null)
                fileEvent(this, e, fileOperation);
        }
    }
}
