using System;
using System.Collections.Concurrent;
using Elnenor.Player.Layout;
using Data;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using LogFiles;
using Elnenor.Player.AsRunLog;
using App.CaptureTimes;
using App.StartTimes;
using Messaging;

namespace AsRunLogging
{
    /// <summary>
    /// One instance serves a single channel's as-run log.
    /// </summary>
    internal class AsRunLogService : ILayoutPresenter
    {
        private ILogger logger;
        private bool isPaused;
        private bool isStarted;
        private int channel;
        /// <summary>
        /// ConcurrentQueue lets items be enqueued and dequeued on different threads without extra
        /// locking.
        /// </summary>
        private ConcurrentQueue<AsRunLogItem> queue;
        private AsRunLogSettings settings;
        private IEventHub eventHub;
        private PlaybackController playbackController;

        public bool IsEnabled => true;

        public bool CanStart() => true;

        /// <summary>
        /// The channel number identifies which output this log records.
        /// </summary>
        public AsRunLogService(int channel)
        {
        }

        public void ApplyLayout(PlaylistNode node)
        {
        }

        public bool TryStart() => true;

        public void Start()
        {
        }

        public bool IsPaused() => true;

        public void Stop()
        {
        }

        private void ProcessQueue()
        {
        }

        private void Flush()
        {
        }

        private void CloseWriter()
        {
        }

        /// <summary>
        /// The time argument selects the writer, so entries are placed by their timestamp.
        /// </summary>
        private LogFileWriter GetLogFileWriter(DateTime time) => null;

        private void OnCaptureTimestamp(CaptureTimestamp timestamp)
        {
        }

        private void OnStartTimestamp(StartTimestamp timestamp)
        {
        }

        private void OnEventSubscriber(EventSubscriber subscriber)
        {
        }

        private void OnPlaylistNavigator(PlaylistNavigator navigator)
        {
        }

        private void OnStartCue(StartCue cue)
        {
        }

        private void OnEndCue(EndCue cue)
        {
        }

        private void OnTick(object sender, EventArgs e)
        {
        }
    }
}
