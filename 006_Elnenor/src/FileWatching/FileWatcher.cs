/*
 * Wraps a FileSystemWatcher over one folder and re-raises its events as three callbacks: a change
 * signal with no data, and created and deleted notifications that carry the full path. Start
 * builds the watcher, hooks its events and then enables raising. Stop undoes those steps in
 * reverse and drops the watcher, and Dispose just calls Stop, so the isWatching flag makes
 * repeated Start or Stop calls no-ops. Created and deleted reports skip files whose extension is
 * in the ignored set, and a rename is reported as a delete of the old path followed by a create of
 * the new one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elnenor.Forms;
using Elnenor.Player.Services;
using Elnenor.Player.Utils;
using Elnenor.MAM;
using Newtonsoft.Json;
using SkinSoft.VisualStyler;
using log4net;
using System.IO;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json.Linq;
using Playback.Control;
using System.IO.Ports;

namespace FileWatching
{
    class FileWatcher : WatchCore.WatchBase, IDisposable
    {
        /// <summary>
        /// Changed carries a plain EventHandler, while created and deleted use PlaybackEventHandler.
        /// </summary>
        private EventHandler changed;
        private PlaybackEventHandler created;
        private PlaybackEventHandler deleted;
        private FileSystemWatcher watcher;
        private String sourceFolder;
        /// <summary>
        /// Matched against Path.GetExtension, which keeps the leading dot (".tmp" for "a.tmp"),
        /// using the set's default case-sensitive comparer, so ".TMP" does not match ".tmp".
        /// </summary>
        private HashSet<string> ignoredExtensions;
        private Boolean waitForComplete;
        private Boolean isWatching;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileWatcher(string sourceFolder, Boolean waitForComplete, ICollection<string> ignoredExtensions)
        {
            this.sourceFolder = sourceFolder;
            this.waitForComplete = waitForComplete;
            // Copying into a new set means later changes to the caller's collection do not affect
            // filtering, and duplicate entries collapse into one.
            this.ignoredExtensions = new HashSet<string>(ignoredExtensions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Starts watching; throws ArgumentException when the folder does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            if (isWatching)
                return;
            // Default watcher settings apply, so only the folder itself is watched and its
            // subfolders are not.
            watcher = new FileSystemWatcher(sourceFolder);
            AttachHandlers();
            // Raising is enabled only after every handler is attached, so no early event is
            // missed.
            watcher.EnableRaisingEvents = true;
            isWatching = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            if (!isWatching)
                return;
            // The flag is cleared first, so a nested or repeated Stop returns before touching a
            // watcher that is already null.
            isWatching = false;
            // Events are switched off before the handlers are detached and the watcher is
            // disposed, so none arrive mid-teardown.
            watcher.EnableRaisingEvents = false;
            DetachHandlers();
            watcher.Dispose();
            watcher = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachHandlers()
        {
            watcher.Created += OnCreated;
            watcher.Changed += OnChanged;
            watcher.Deleted += OnDeleted;
            watcher.Renamed += OnRenamed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetachHandlers()
        {
            watcher.Created -= OnCreated;
            watcher.Changed -= OnChanged;
            watcher.Deleted -= OnDeleted;
            watcher.Renamed -= OnRenamed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReloadAsync() { }

        /// <summary>
        /// With waitForComplete, the file is reported once it can be opened alone, i.e. its
        /// writer has closed it (or it is gone); the wait runs off the watcher's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            if (ignoredExtensions.Contains(Path.GetExtension(e.FullPath)))
                return;
            if (!waitForComplete)
            {
                created?.Invoke(this, e.FullPath);
                return;
            }
            // Polling runs on the thread pool, so the watcher's callback thread is not blocked. It
            // also means created handlers run on a pool thread rather than the UI thread.
            Task.Run(async () =>
            {
                while (File.Exists(e.FullPath))
                {
                    try
                    {
                        // An exclusive open throws IOException while any other handle is open;
                        // success breaks the loop, and the handle is released at once.
                        using (File.Open(e.FullPath, FileMode.Open, FileAccess.Read, FileShare.None))
                            break;
                    }
                    catch (IOException)
                    {
                        // A copy that takes about one second is retried roughly five times before
                        // the open succeeds.
                        await Task.Delay(200);
                    }
                }
                // If the file vanished while waiting, the loop ended without opening it, and this
                // check suppresses the report.
                if (File.Exists(e.FullPath))
                    created?.Invoke(this, e.FullPath);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Sends neither the path nor args and skips the extension filter, so every raw Changed
            // event, often several per write, reaches subscribers.
            changed?.Invoke(this, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            if (!ignoredExtensions.Contains(Path.GetExtension(e.FullPath)))
                deleted?.Invoke(this, e.FullPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            // The ignore check runs on each path separately, so renaming "a.tmp" to "a.mp4" with
            // ".tmp" ignored yields only a create for "a.mp4".
            OnDeleted(sender, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.GetDirectoryName(e.OldFullPath), Path.GetFileName(e.OldFullPath)));
            // RenamedEventArgs is a FileSystemEventArgs whose FullPath is the new path, so the
            // completion wait applies here too.
            OnCreated(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnError(object sender, ErrorEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddChanged(EventHandler value) { changed += value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveChanged(EventHandler value) { changed -= value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCreated(PlaybackEventHandler value) { created += value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCreated(PlaybackEventHandler value) { created -= value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDeleted(PlaybackEventHandler value) { deleted += value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveDeleted(PlaybackEventHandler value) { deleted -= value; }

        /// <summary>
        /// Playback subscriptions map onto the watcher's callbacks: finished to changed, position
        /// changed to created, clip changed to deleted.
        /// </summary>
        void IPlaybackController.AddFinished(EventHandler handler) { AddChanged(handler); }

        void IPlaybackController.RemoveFinished(EventHandler handler) { RemoveChanged(handler); }

        void IPlaybackController.AddPositionChanged(PlaybackEventHandler handler) { AddCreated(handler); }

        void IPlaybackController.RemovePositionChanged(PlaybackEventHandler handler) { RemoveCreated(handler); }

        void IPlaybackController.AddClipChanged(PlaybackEventHandler handler) { AddDeleted(handler); }

        void IPlaybackController.RemoveClipChanged(PlaybackEventHandler handler) { RemoveDeleted(handler); }

    }

}
