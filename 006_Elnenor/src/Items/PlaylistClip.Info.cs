using System;
using System.Linq;
using Elnenor.Player;
using Elnenor.Player.Engine;

namespace Items
{
    /// <summary>
    /// What the Player's windows read of a clip: its cue positions and names for the preview and
    /// status controls, and the media information (read from its file) for the clip information
    /// tabs. The audio stream shown is the selected one, the first until another is selected.
    /// </summary>
    internal sealed partial class PlaylistClip
    {
        private int m_SelectedStream;

        /// <summary>
        /// The kind of playlist item, as KnownListItemTypes names them.
        /// </summary>
        public string Type
        {
            get { return ItemType.ToString(); }
        }

        /// <summary>
        /// The clip plays at its normal rate: 100 percent.
        /// </summary>
        public int TargetSpeedFactor
        {
            get { return 100; }
        }

        public TimeCode CueInPos
        {
            get { return InTime; }
        }

        public TimeCode CueOutPos
        {
            get { return OutTime; }
        }

        /// <summary>
        /// The cue positions in use; the clip has no marks besides its in and out points.
        /// </summary>
        public TimeCode ActualCueInPos
        {
            get { return InTime; }
        }

        public TimeCode ActualCueOutPos
        {
            get { return OutTime; }
        }

        public TimeSpan PlayableDuration
        {
            get { return Duration; }
        }

        public string CueInOutName
        {
            get { return Name ?? ""; }
        }

        public string StoryStampName
        {
            get { return StoryID ?? ""; }
        }

        public string CueOutName
        {
            get { return OutTime.ToString(); }
        }

        internal void SetUniqueId(string uniqueId)
        {
            m_UniqueId = uniqueId;
        }

        /// <summary>
        /// The format of the source file, as its media information names it.
        /// </summary>
        public string SourceFormatName
        {
            get { return GetMediaDetails() == null ? null : GetMediaDetails().Format; }
        }

        public string ProxyFormatName
        {
            get { return ProxyFormat; }
        }

        public string StoryItemID
        {
            get { return StoryID; }
        }

        /// <summary>
        /// A description of the clip's media: a clip spanning the whole source.
        /// </summary>
        public PlaylistClip CreateDescriptor()
        {
            return new PlaylistClip(SourcePath, OriginalDuration, Name);
        }

        /// <summary>
        /// The clip holds its own information.
        /// </summary>
        public PlaylistClip GetInfo()
        {
            return this;
        }

        /// <summary>
        /// The text under a one-character key: 0 the title, 2 the path, 3 the id.
        /// </summary>
        public string GetValue(char[] key)
        {
            switch (key[0])
            {
                case '\x0000': return Name;
                case '\x0002': return SourcePath;
                case '\x0003': return ID;
                default: return null;
            }
        }

        public TimeSpan GetDuration()
        {
            return Duration;
        }

        public int GetDurationFrames()
        {
            return Duration.TotalFrames;
        }

        public string GetDurationTimecode()
        {
            return Duration.ToString();
        }

        public TimeCode GetIn()
        {
            return InTime;
        }

        public TimeCode GetOut()
        {
            return OutTime;
        }

        public string GetFormat()
        {
            return Details.Format;
        }

        /// <summary>
        /// The overall bit rate, in bits a second.
        /// </summary>
        public int GetDataRate()
        {
            return Details.OverallBitrate;
        }

        public int GetStreamCount()
        {
            return Details.AudioStreams == null ? 0 : Details.AudioStreams.Count;
        }

        public string GetStreamName(int index)
        {
            return "Stream " + (index + 1) + " (" + Details.AudioStreams[index].Format + ")";
        }

        public void ResetStream()
        {
            m_SelectedStream = 0;
        }

        /// <summary>
        /// False, leaving the selection, when there is no such stream.
        /// </summary>
        public bool SelectStream(int index)
        {
            if (index < 0 || index >= GetStreamCount())
                return false;
            m_SelectedStream = index;
            return true;
        }

        public int GetMainBps()
        {
            return SelectedStream == null ? 0 : SelectedStream.BitsPerSample;
        }

        public string GetMainBpsName()
        {
            return SelectedStream == null ? "None" : SelectedStream.Format;
        }

        /// <summary>
        /// The clip carries no separate LTC/AES stream.
        /// </summary>
        public int GetLtcBps()
        {
            return 0;
        }

        public string GetLtcBpsName()
        {
            return "None";
        }

        public int GetChannelCount()
        {
            return SelectedStream == null ? 0 : SelectedStream.ChannelCount;
        }

        public int GetBpp()
        {
            return Video == null ? 0 : Video.BitDepth;
        }

        public double GetFps()
        {
            return Details.Framerate;
        }

        public int GetWidth()
        {
            return Details.FrameDimensions.Width;
        }

        public int GetHeight()
        {
            return Details.FrameDimensions.Height;
        }

        public string GetMuxPath()
        {
            return SourcePath;
        }

        public string GetAspectRatio()
        {
            return Details.AspectX + ":" + Details.AspectY;
        }

        public string GetFpsMode()
        {
            return Details.IsInterlaced ? "Interlaced" : "Progressive";
        }

        /// <summary>
        /// Where the frames come from: the proxy when the clip has one, else its source.
        /// </summary>
        public string GetSource()
        {
            return string.IsNullOrEmpty(ProxyPath) ? SourcePath : ProxyPath;
        }

        private MediaInfo Details
        {
            get { return GetMediaDetails() ?? new MediaInfo(); }
        }

        private AudioStreamInfo SelectedStream
        {
            get { return m_SelectedStream < GetStreamCount() ? Details.AudioStreams[m_SelectedStream] : null; }
        }

        private VideoStreamInfo Video
        {
            get { return Details.VideoStreams == null ? null : Details.VideoStreams.FirstOrDefault(); }
        }
    }
}
