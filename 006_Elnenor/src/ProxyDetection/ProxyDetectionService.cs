using Elnenor.Player.Engine;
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
using System.Threading.Tasks;

namespace ProxyDetection
{
    class ProxyDetectionService : IProxyService
    {
        /// <summary>
        /// This is resolved when the type is first used, so an ILoggerFactory must already be
        /// registered with ServiceLocator by then.
        /// </summary>
        private static ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(ProxyDetectionService));

        IPlaybackController playbackController;
        /// <summary>
        /// The concurrent queue lets file names be added and taken from different threads without
        /// an extra lock.
        /// </summary>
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
        /// Keyed by a string, so a second entry under the same key replaces the first when written
        /// through the indexer.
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

        /// <summary>
        /// IEventHub is looked up here, so it must be registered before this service is created.
        /// </summary>
        public ProxyDetectionService()
        {
            eventHub = ServiceLocator.GetService<IEventHub>();
        }

        private void OnCaptureTime(CaptureTimestamp timestamp)
        {
        }

        private void OnStartTime(StartTimestamp timestamp)
        {
        }

        private void OnProxyDetectionEvent(ProxyDetectionEvent detectionEvent)
        {
        }

        private bool IsMonitoring()
        {
            return true;
        }

        private void StartWatching()
        {
        }

        private void StopWatching()
        {
        }

        private void RestartWatching()
        {
        }

        public Elnenor.Player.Engine.MediaInfo GetMediaInfo(string fileName)
        {
            return null;
        }

        private void OnPlaybackFinished(object sender, EventArgs e)
        {
        }

        private void OnControllerFileCreated(IPlaybackController controller, string fileName)
        {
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
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, so "clip.mxf" gives ".mxf"; the list entries
        /// must include the dot to match.
        /// </summary>
        bool IsProxyFile(string filePath)
        {
            return videoFileTypeToDetect.Contains(Path.GetExtension(filePath));
        }

        private void Reset()
        {
        }
    }
}
