/*
 * Represents one media clip in a rundown: its source file, an in/out range in timecode frames and
 * assorted display and playback settings. The constructor sets the range to the clip's full
 * length. SetRange later trims it, and the duration is always recomputed from in and out. A
 * playback monitor is attached with ApplySource. When it reports Finished, or Stopped under
 * certain playback actions, ApplyMonitorTimeCode shifts the range so it starts at the monitor's
 * start timecode, then lets go of the monitor. Dispose and DetachMonitor unsubscribe from the
 * monitor's events. Clone copies the clip and keeps the same ID.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using Contracts;
using Cueing.States;
using Elnenor.Player;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Helper;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Playback.Monitoring;
using ProjectOutput;
using Records;

namespace Items
{
    internal sealed partial class PlaylistClip : ObservableModel, IRundownItem, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Shared by all instances and set once in the static constructor, so it is available
        /// before any instance method logs.
        /// </summary>
        private static ILogger s_Logger;
        private CueState m_Status;
        private ClipPlaybackAction m_PlaybackAction;
        private string m_Name;
        private TimeCode m_InTime;
        private TimeCode m_OutTime;
        private TimeCode m_Duration;
        /// <summary>
        /// Full length given to the constructor; nothing in this class changes it afterwards.
        /// ApplyMonitorTimeCode falls back to it when the trimmed duration is unusable.
        /// </summary>
        private TimeCode m_OriginalDuration;
        private Image m_Thumbnail;
        private FileStatus m_FileStatus;
        private AudioMixerSettings m_MixerSettings;
        private bool m_IsDisposed;
        private object m_Context;
        /// <summary>
        /// The monitor whose Stopped and Finished events this clip is subscribed to; null when none
        /// is attached.
        /// </summary>
        private IPlaybackMonitor m_Monitor;
        private string m_ItemId;
        private string m_Id;
        private string m_ProxyPath;
        private ProjectOutputItem m_OwnerRundown;
        private string m_StoryId;
        private bool m_Loop;
        private string m_SourcePath;
        private string m_Label;
        private string m_UniqueId;
        private string m_ProxyFormat;
        private Image m_ThumbnailImage;
        private int m_FileIndex;
        private MediaInfo m_MediaDetails;
        private bool m_Looping;
        private string m_Note;

        public string ItemID
        {
            get
            {
                return m_ItemId;
            }
            set
            {
                m_ItemId = value;
            }
        }

        public string ID
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        public ProjectOutputItem OwnerRundown
        {
            get
            {
                return m_OwnerRundown;
            }
            set
            {
                m_OwnerRundown = value;
            }
        }

        public string StoryID
        {
            get
            {
                return m_StoryId;
            }
            set
            {
                m_StoryId = value;
            }
        }

        public string UniquieId
        {
            get
            {
                return m_UniqueId;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return m_IsDisposed;
            }
        }

        public FileStatus FileStatus
        {
            get
            {
                return m_FileStatus;
            }
            set
            {
                m_FileStatus = value;
            }
        }

        public CueState Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                m_Status = value;
            }
        }

        public ClipPlaybackAction PlaybackAction
        {
            get
            {
                return m_PlaybackAction;
            }
            set
            {
                m_PlaybackAction = value;
            }
        }

        public bool Loop
        {
            get
            {
                return m_Loop;
            }
            private set
            {
                m_Loop = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Fixed: every instance reports itself as a clip.
        /// </summary>
        public PlaylistItemType ItemType
        {
            get
            {
                return PlaylistItemType.Clip;
            }
        }

        public string SourcePath
        {
            get
            {
                return m_SourcePath;
            }
            set
            {
                m_SourcePath = value;
            }
        }

        public string GetLabel()
        {
            return m_Label;
        }

        public void SetLabel(string label)
        {
            m_Label = label;
        }

        public string ProxyPath
        {
            get
            {
                return m_ProxyPath;
            }
            set
            {
                m_ProxyPath = value;
            }
        }

        public string ProxyFormat
        {
            get
            {
                return m_ProxyFormat;
            }
            set
            {
                m_ProxyFormat = value;
            }
        }

        public TimeCode InTime
        {
            get
            {
                return m_InTime;
            }
            private set
            {
                m_InTime = value;
            }
        }

        public TimeCode OutTime
        {
            get
            {
                return m_OutTime;
            }
            private set
            {
                m_OutTime = value;
            }
        }

        public TimeCode Duration
        {
            get
            {
                return m_Duration;
            }
            private set
            {
                m_Duration = value;
            }
        }

        public TimeCode OriginalDuration
        {
            get
            {
                return m_OriginalDuration;
            }
            private set
            {
                m_OriginalDuration = value;
            }
        }

        public Image Thumbnail
        {
            get
            {
                return m_Thumbnail;
            }
            set
            {
                m_Thumbnail = value;
            }
        }

        public Image GetThumbnailImage()
        {
            return m_ThumbnailImage;
        }

        private void SetThumbnailImage(Image image)
        {
            m_ThumbnailImage = image;
        }

        /// <summary>
        /// Compares with object.Equals against the current trimmed duration, so this returns false
        /// only when the argument equals that duration, and true for any other value.
        /// </summary>
        public bool IsValidTimeCode(TimeCode timeCode)
        {
            if (object.Equals(m_Duration, timeCode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two clips match when both ID and SourcePath compare equal through the null-aware helper;
        /// the range and other settings are ignored. other must not be null, because other.ID is
        /// read directly.
        /// </summary>
        internal bool Matches(PlaylistClip other)
        {
            if (!Helpers.CompareStringsNullable(ID, other.ID))
            {
                return false;
            }
            if (!Helpers.CompareStringsNullable(SourcePath, other.SourcePath))
            {
                return false;
            }
            return true;
        }

        public int GetFileIndex()
        {
            return m_FileIndex;
        }

        public void SetFileIndex(int index)
        {
            m_FileIndex = index;
        }

        public MediaInfo GetMediaDetails()
        {
            return m_MediaDetails;
        }

        public void SetMediaDetails(MediaInfo mediaInfo)
        {
            m_MediaDetails = mediaInfo;
        }

        public AudioMixerSettings MixerSettings
        {
            get
            {
                return m_MixerSettings;
            }
            set
            {
                m_MixerSettings = value;
            }
        }

        public bool GetLooping()
        {
            return m_Looping;
        }

        public void SetLooping(bool looping)
        {
            m_Looping = looping;
        }

        public string Note
        {
            get
            {
                return m_Note;
            }
            set
            {
                m_Note = value;
            }
        }

        /// <summary>
        /// Each new clip gets a fresh GUID string as its ID. The range covers the whole clip: a
        /// 250-frame duration gives in 0, out 250, and 250 for both duration and original duration.
        /// </summary>
        public PlaylistClip(string sourcePath, TimeCode duration, string name = null)
        {
            m_Id = Guid.NewGuid().ToString();
            m_SourcePath = sourcePath;
            m_Name = name;
            m_InTime = new TimeCode(0);
            m_OutTime = duration;
            m_Duration = duration;
            m_OriginalDuration = duration;
        }

        /// <summary>
        /// Unsubscribes from the monitor first so that no later Stopped or Finished event updates a
        /// disposed clip.
        /// </summary>
        public void Dispose()
        {
            DetachMonitor();
            m_IsDisposed = true;
        }

        /// <summary>
        /// This returns true until Dispose has run.
        /// </summary>
        public bool IsReady()
        {
            if (!IsDisposed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the handlers from the previous monitor before adding them to the new one, so
        /// each monitor holds at most one subscription from this clip. Passing the monitor that is
        /// already attached does nothing. Passing null detaches the current monitor.
        /// </summary>
        public void ApplySource(IPlaybackMonitor monitor)
        {
            if (m_Monitor != monitor)
            {
                if (m_Monitor != null)
                {
                    m_Monitor.Stopped -= OnMonitorStopped;
                    m_Monitor.Finished -= OnMonitorFinished;
                }
                m_Monitor = monitor;
                if (m_Monitor != null)
                {
                    m_Monitor.Stopped += OnMonitorStopped;
                    m_Monitor.Finished += OnMonitorFinished;
                }
            }
        }

        /// <summary>
        /// Only the BackToThumbnail and Black actions rebase the range when playback stops. With
        /// any other action, the range and the subscription stay as they are.
        /// </summary>
        private void OnMonitorStopped(object sender, EventArgs e)
        {
            if (m_PlaybackAction == ClipPlaybackAction.BackToThumbnail || m_PlaybackAction == ClipPlaybackAction.Black)
            {
                ApplyMonitorTimeCode();
            }
        }

        private void OnMonitorFinished(object sender, EventArgs e)
        {
            ApplyMonitorTimeCode();
        }

        /// <summary>
        /// The duration is always out minus in, in frames: in 100 and out 350 give 250. The
        /// subtraction is checked, so an arithmetic overflow throws OverflowException. Nothing here
        /// requires out to be later than in.
        /// </summary>
        public void SetRange(TimeCode inTime, TimeCode outTime)
        {
            m_InTime = inTime;
            m_OutTime = outTime;
            m_Duration = new TimeCode(checked(m_OutTime.TotalFrames - m_InTime.TotalFrames));
        }

        /// <summary>
        /// Runs only while a monitor is attached. Because it nulls m_Monitor at the end, it acts at
        /// most once for each monitor passed to ApplySource.
        /// </summary>
        internal void ApplyMonitorTimeCode()
        {
            if (m_Monitor != null)
            {
                s_Logger.Info(new StringBuilder().Append("Video LTC Timecode: ").Append(m_Monitor.GetLtcTimeCode().Format()).ToString());
                // An empty duration, or one longer than the original, is first reset to the full
                // clip: with an original of 500 frames this gives in 0, out 500 and duration 500.
                if (m_Duration.IsEmpty() || m_Duration > OriginalDuration)
                {
                    SetRange(new TimeCode(0), OriginalDuration);
                }
                // Keeps the current length but moves the range to the monitor's start timecode.
                // With a start of 90000 and a duration of 250, the range becomes in 90000, out
                // 90250, and the duration stays 250.
                SetRange(m_Monitor.GetStartTimeCode(), new TimeCode(checked(m_Monitor.GetStartTimeCode().TotalFrames + m_Duration.TotalFrames)));
                s_Logger.Info(new StringBuilder().Append("Video start: ").Append(m_InTime.Format()).Append(", stop: ").Append(m_OutTime.Format())
                    .Append(", duration: ")
                    .Append(m_Duration.Format())
                    .ToString());
                // Unsubscribes and drops the monitor so that a later Stopped or Finished event
                // cannot shift the range a second time.
                m_Monitor.Stopped -= OnMonitorStopped;
                m_Monitor.Finished -= OnMonitorFinished;
                m_Monitor = null;
            }
        }

        public IRundownItem Clone(bool deep)
        {
            // The constructor assigns a new GUID, but the next line replaces it with this clip's
            // ID. The clone therefore satisfies Matches against the original. Its range fields are
            // then copied directly, so the clone keeps the trimmed range rather than the full
            // length the constructor set.
            PlaylistClip clone = new PlaylistClip(SourcePath, OriginalDuration, Name);
            clone.ID = ID;
            clone.Name = (string)Name?.Clone();
            clone.m_InTime = m_InTime;
            clone.m_OutTime = m_OutTime;
            clone.m_Duration = m_Duration;
            clone.Thumbnail = Thumbnail;
            clone.m_PlaybackAction = m_PlaybackAction;
            clone.Status = Status;
            clone.OwnerRundown = OwnerRundown;
            clone.StoryID = StoryID;
            // The proxy path and format are copied only if the proxy file still exists on disk
            // when Clone runs.
            if (!string.IsNullOrEmpty(ProxyPath) && File.Exists(ProxyPath))
            {
                clone.ProxyPath = ProxyPath;
                clone.ProxyFormat = ProxyFormat;
            }
            if (Thumbnail != null)
            {
                clone.Thumbnail = Thumbnail;
            }
            if (GetMediaDetails() != null)
            {
                // Media details are cloned, while Thumbnail, OwnerRundown and MixerSettings are
                // assigned from this clip. The monitor, label, file index, looping flag and
                // thumbnail image are not copied.
                clone.SetMediaDetails(GetMediaDetails().Clone());
            }
            clone.MixerSettings = MixerSettings;
            clone.FileStatus = FileStatus;
            clone.Note = Note;
            return clone;
        }

        /// <summary>
        /// Returns ID, so a clip and its clones return the same value.
        /// </summary>
        public string GetUniqueId()
        {
            return ID;
        }

        /// <summary>
        /// Only removes the event handlers; m_Monitor itself keeps its reference.
        /// </summary>
        private void DetachMonitor()
        {
            if (m_Monitor != null)
            {
                m_Monitor.Stopped -= OnMonitorStopped;
                m_Monitor.Finished -= OnMonitorFinished;
            }
        }

        /// <summary>
        /// Resolves the logger once for this type through the service locator.
        /// </summary>
        static PlaylistClip()
        {
            s_Logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(PlaylistClip));
        }
    }
}
