/*
 * Runs the proxy watch as one service object. The constructor subscribes to ProxyDetectionEvent on
 * the event hub and starts a watcher, and each such event stops the current watcher and starts a
 * new one from freshly loaded settings. The watcher reports file paths to OnControllerFileCreated,
 * which passes only the listed video extensions on to ProcessFile. ProcessFile reads media
 * information through a per-path cache guarded by the scrt lock, sets the proxy on matching clips
 * and raises FileCreated.
 */
using Data;
using Elnenor.Player.Engine;
using FileWatching;
using Media.Thumbnails;
using Elnenor.Player.Logging;
using Elnenor.Player.Proxy;
using Elnenor.Player.Services;
using Proxy.Access;
using Playback.Control;
using App.CaptureTimes;
using App.StartTimes;
using ProxyEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ProxyDetection
{
    /// <summary>
    /// Watches the proxy folder of the settings (ProxyDetectionSettings: Enabled, ProxyFolder) for
    /// new proxy files (.mp4, .mov, .mxf, .avi, .wmv). A new one, once written, is attached to the
    /// playlist's clips of the same file name (extension aside) as their proxy, with its format as
    /// the media information reads it, and FileCreated is raised. Saved settings take effect at
    /// once.
    /// </summary>
    class ProxyDetectionService : IProxyService
    {
        /// <summary>
        /// This is resolved once, when the type is first used, so ILoggerFactory must already be
        /// registered with the service locator by then.
        /// </summary>
        private static ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(ProxyDetectionService));

        IPlaybackController playbackController;
        ConcurrentQueue<string> fileQueue = new ConcurrentQueue<string>();
        IList<string> videoFileTypeToDetect;

        private object scrt = new object();
        bool bScanning = false;
        bool repeatScan = false;
        ProxyDetectionSettings proxyDetectionSettings;
        bool workOnRTU = false;
        bool monitorOn = false;
        bool proxyServiceStore = false;
        IEventHub eventHub;
        /// <summary>
        /// Keyed by the exact path string and never emptied, so a path seen once is answered from
        /// here for the life of the service.
        /// </summary>
        private Dictionary<string, Elnenor.Player.Engine.MediaInfo> mediaInfoCache;

        public event EventHandler ConnectionChanged;

        public event ProxyServiceFileEventHandler FileCreated;

        public event ProxyServiceFileEventHandler FileDeleted;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanStart()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanStop()
        {
            return true;
        }

        public ProxyDetectionService()
        {
            eventHub = ServiceLocator.GetService<IEventHub>();
            mediaInfoCache = new Dictionary<string, Elnenor.Player.Engine.MediaInfo>();
            videoFileTypeToDetect = new List<string> { ".mp4", ".mov", ".mxf", ".avi", ".wmv" };
            eventHub.Subscribe<ProxyDetectionEvent>(OnProxyDetectionEvent);
            StartWatching();
        }

        private void OnCaptureTime(CaptureTimestamp timestamp)
        {
        }

        private void OnStartTime(StartTimestamp timestamp)
        {
        }

        private void OnProxyDetectionEvent(ProxyDetectionEvent detectionEvent)
        {
            RestartWatching();
        }

        private bool IsMonitoring()
        {
            return true;
        }

        private void StartWatching()
        {
            // Settings are reloaded on each start, so a restart picks up what Save last wrote.
            // When they are disabled, the method returns with no watcher and monitorOn left false.
            proxyDetectionSettings = ProxyDetectionSettings.Load();
            if (!proxyDetectionSettings.Enabled)
                return;
            // Directory.Exists is also false for a null or empty path, so an unset folder is
            // logged as an error and nothing is watched.
            if (!Directory.Exists(proxyDetectionSettings.ProxyFolder))
            {
                logger.Error("The proxy folder " + proxyDetectionSettings.ProxyFolder + " does not exist");
                return;
            }
            playbackController = new FileWatcher(proxyDetectionSettings.ProxyFolder, true, new string[0]);
            // The handler is attached before Start so that no file reported right after starting
            // is lost.
            playbackController.AddPositionChanged(OnControllerFileCreated);
            playbackController.Start();
            monitorOn = true;
        }

        private void StopWatching()
        {
            // Disposing and then nulling lets StopWatching run again, or run after a start that
            // returned early, without touching a disposed watcher.
            if (playbackController != null)
                playbackController.Dispose();
            playbackController = null;
            monitorOn = false;
        }

        private void RestartWatching()
        {
            StopWatching();
            StartWatching();
        }

        /// <summary>
        /// What the media information reads from the file, read once; null for no media file.
        /// </summary>
        public Elnenor.Player.Engine.MediaInfo GetMediaInfo(string fileName)
        {
            Elnenor.Player.Engine.MediaInfo info;
            // The lock covers only the cache, not the read, so two threads asking for the same new
            // file may both read it, and the later store wins. A null result is cached too, so
            // that path is not read again.
            lock (scrt)
            {
                if (mediaInfoCache.TryGetValue(fileName, out info))
                    return info;
            }
            info = ServiceLocator.GetService<IThumbnailProvider>().GetMediaInfo(fileName, null, false);
            lock (scrt)
                mediaInfoCache[fileName] = info;
            return info;
        }

        private void OnPlaybackFinished(object sender, EventArgs e)
        {
        }

        private void OnControllerFileCreated(IPlaybackController controller, string fileName)
        {
            if (IsProxyFile(fileName))
                ProcessFile(fileName);
        }

        private void OnControllerFileDeleted(IPlaybackController controller, string fileName)
        {
        }

        private async Task ScanFoldersAsync()
        {
        }

        void BeginScan()
        {
        }

        void Stop()
        {

        }

        void ProcessFile(string fileName)
        {
            var info = GetMediaInfo(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            // ToArray copies the items so the loop walks a fixed snapshot.
            foreach (var clip in ServiceLocator.GetService<PlaybackController>().Items.ToArray())
            {
                // A clip whose source is the proxy file itself is skipped. Otherwise names are
                // compared without extension or case, so proxy D:\p\Clip01.mov matches source
                // E:\m\clip01.mxf.
                if (clip.SourcePath != fileName && string.Equals(Path.GetFileNameWithoutExtension(clip.SourcePath), name, StringComparison.OrdinalIgnoreCase))
                {
                    clip.ProxyPath = fileName;
                    clip.ProxyFormat = info != null ? info.Format : null;
                    logger.Info("Proxy " + fileName + " attached to " + clip.SourcePath);
                }
            }
            // Raised even when no clip matched, and the info may be null.
            FileCreated?.Invoke(this, new ProxyServiceFileEvent(fileName, Path.GetFileName(fileName), info));
        }

        bool IsProxyFile(string filePath)
        {
            // Path.GetExtension keeps the dot and List.Contains compares exactly, so Clip01.mov
            // passes while Clip01.MOV does not.
            return videoFileTypeToDetect.Contains(Path.GetExtension(filePath));
        }

        private void Reset()
        {
        }
    }
}
