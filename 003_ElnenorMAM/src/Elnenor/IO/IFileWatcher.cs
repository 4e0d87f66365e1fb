/*
 * Declares a file-system watcher contract. It raises events when files or folders are changed,
 * created, deleted or renamed, each tagged with an Operations value, plus an error event. A
 * watcher is set up with Initialize over a path and extension list, tuned through its notify
 * filter and subdirectory options, and started or stopped, with IsWatching reporting which state
 * it is in.
 */
using System.Collections.Generic;
using System.IO;
using Elnenor.Library.Enums;


namespace Elnenor.IO
{
    /// <summary>
    /// Events
    /// </summary>
    public delegate void OnWatcherErrorEventHandler(object sender, ErrorEventArgs e);
    /// <summary>
    /// Change handlers get the framework's FileSystemEventArgs plus the Operations value that
    /// classifies the event.
    /// </summary>
    public delegate void OnFileWatcherChangedEventHandler(object sender, FileSystemEventArgs e,Operations operation);
    public delegate void OnFileRenamedEventHandler(object sender, RenamedEventArgs e, Operations operation);
    /// <summary>
    /// Folder renames use their own delegate type even though the signature matches file renames.
    /// </summary>
    public delegate void OnFolderRenamedEventHandler(object sender, RenamedEventArgs e,Operations operation);

    public interface IFileWathcer
    {
        event OnWatcherErrorEventHandler OnError;

        event OnFileWatcherChangedEventHandler OnFileChanged;
        event OnFileWatcherChangedEventHandler OnFileCreated;
        event OnFileWatcherChangedEventHandler OnFileDeleted;
        event OnFileRenamedEventHandler OnFileRenamed;

        event OnFileWatcherChangedEventHandler OnFolderChanged;
        event OnFileWatcherChangedEventHandler OnFolderCreated;
        event OnFileWatcherChangedEventHandler OnFolderDeleted;
        event OnFolderRenamedEventHandler OnFolderRenamed;


        void Initialize(string path, List<string> extentions, bool listen);
        string Directoy { get; set; }
        void Dispose();
        List<string> Extensions { get; }
        NotifyFilters NotifyFilter { get; set; }
        bool IncludeSubdirectories { get; set; }
        bool IsWatching { get; }

        void Start();
        void Stop();
    }
}
