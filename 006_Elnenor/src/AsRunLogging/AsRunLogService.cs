using System;
using System.Collections.Concurrent;
using System.IO;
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
    /// One instance serves a single channel's as-run log: each item that goes on air and leaves it
    /// (the playout's start and end cues on the event hub) is written down as a line of the day's
    /// log file, with the wall-clock time and the item's time code.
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
        private LogFileWriter writer;
        private System.Timers.Timer timer;

        public bool IsEnabled => true;

        public bool CanStart() => true;

        /// <summary>
        /// The channel number identifies which output this log records.
        /// </summary>
        public AsRunLogService(int channel)
        {
            this.channel = channel;
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(AsRunLogService));
            queue = new ConcurrentQueue<AsRunLogItem>();
            settings = new AsRunLogSettings();
            eventHub = ServiceLocator.GetService<IEventHub>();
        }

        /// <summary>
        /// Queues the node's item for the log: a start cue as the clip's START, an end cue as its
        /// END, any other node as SELECT.
        /// </summary>
        public void ApplyLayout(PlaylistNode node)
        {
            var item = node.GetFirstItem();
            var start = node as StartCue;
            var end = node as EndCue;
            var eventType = start != null ? AsRunLogEventType.START : end != null ? AsRunLogEventType.END : AsRunLogEventType.SELECT;
            queue.Enqueue(new AsRunLogItem(node.Timestamp, AsRunLogobjectType.CLIP, eventType, item.Name, end != null ? end.Time : start?.Time, item.ID));
        }

        public bool TryStart() => true;

        /// <summary>
        /// With the log enabled, follows the playout and writes the queued entries twice a second.
        /// </summary>
        public void Start()
        {
            if (isStarted || !settings.Enabled)
                return;
            isStarted = true;
            eventHub.Subscribe<StartCue>(OnStartCue);
            eventHub.Subscribe<EndCue>(OnEndCue);
            timer = new System.Timers.Timer(500);
            timer.Elapsed += OnTick;
            timer.Start();
        }

        public bool IsPaused() => true;

        /// <summary>
        /// Writes what is queued and closes the file.
        /// </summary>
        public void Stop()
        {
            if (!isStarted)
                return;
            isStarted = false;
            eventHub.Unsubscribe<StartCue>(OnStartCue);
            eventHub.Unsubscribe<EndCue>(OnEndCue);
            timer.Dispose();
            ProcessQueue();
            lock (queue)
                CloseWriter();
        }

        /// <summary>
        /// One tab-separated line an entry: time, object type, event, name, time code, id.
        /// </summary>
        private void ProcessQueue()
        {
            lock (queue)
            {
                AsRunLogItem item;
                while (queue.TryDequeue(out item))
                {
                    try
                    {
                        GetLogFileWriter(item.Time).Writer.WriteLine(string.Join("\t", item.Time.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            item.ObjectType, item.EventType, item.Name, item.TC?.Format(), item.ObjectId));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("As-run entry not written: " + item.Name, ex);
                    }
                }
                Flush();
            }
        }

        private void Flush()
        {
            if (writer != null)
                writer.Writer.Flush();
        }

        private void CloseWriter()
        {
            if (writer != null)
                writer.Writer.Dispose();
            writer = null;
        }

        /// <summary>
        /// The time argument selects the writer, so entries are placed by their timestamp: one
        /// file a channel and day, AsRun_channel_yyyy-MM-dd.log, appended to.
        /// </summary>
        private LogFileWriter GetLogFileWriter(DateTime time)
        {
            string fileName = Path.Combine(settings.LogsFolder, string.Format("AsRun_{0}_{1:yyyy-MM-dd}.log", channel, time));
            if (writer == null || writer.FileName != fileName)
            {
                CloseWriter();
                Directory.CreateDirectory(settings.LogsFolder);
                writer = new LogFileWriter { CreatedAt = time, FileName = fileName, Writer = new StreamWriter(fileName, true) };
            }
            return writer;
        }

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
            ApplyLayout(cue);
        }

        private void OnEndCue(EndCue cue)
        {
            ApplyLayout(cue);
        }

        private void OnTick(object sender, EventArgs e)
        {
            ProcessQueue();
        }
    }
}
