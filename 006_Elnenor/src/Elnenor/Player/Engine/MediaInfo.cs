using System;
using System.Collections.Generic;
using System.Drawing;

namespace Elnenor.Player.Engine
{
    /// <summary>
    /// Providing details about a media file such as size, framerate, and bitrate.
    /// </summary>
    public class MediaInfo
    {
        #region Public Interface
        
        public string SourcePath { get; set; }

        /// <summary>
        /// The readers' name for SourcePath.
        /// </summary>
        public string FullPath
        {
            get { return SourcePath; }
            set { SourcePath = value; }
        }

        public long FileSize { get; set; }

        public FileStatus FileStatus { get; set; }

        public Image Thumbnail { get; set; }
        
        /// <summary>
        /// Detailed name of format
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// The readers' name for Format.
        /// </summary>
        public string FileFormat
        {
            get { return Format; }
            set { Format = value; }
        }

        public string FormatProfile { get; set; }

        public string FormatVersion { get; set; }

        /// <summary>
        /// Commercial name of format
        /// </summary>
        public string CommercialFormat{ get; set; }

        /// <summary>
        /// Overall bitrate of the media
        /// </summary>
        public int OverallBitrate { get; set; }

        /// <summary>
        /// Overall bitrate mode of media (ie CBR, VBR)
        /// </summary>
        public string BitrateMode { get; set; }

        /// <summary>
        /// Name of application used to write file
        /// </summary>
        public string WritingApplication { get; set; }

        public int VideoStreamCount { get; set; }

        public int AudioStreamCount { get; set; }

        // All Streams
            public double Duration { get; set; }

        /// <summary>
        /// Null when the file carries no start timecode.
        /// </summary>
        public TimeCode? StartTC { get; set; }

        /// <summary>
        /// The readers' name for StartTC.
        /// </summary>
        public TimeCode Timecode
        {
            get { return StartTC; }
            set { StartTC = value; }
        }

            // Video Streams
            public string VideoFormat { get; set; }

        public int VideoBitrate { get; set; }

        public double Framerate { get; set; }

        /// <summary>
        /// The readers' name for Framerate.
        /// </summary>
        public double FrameRate
        {
            get { return Framerate; }
            set { Framerate = value; }
        }

        /// <summary>
        /// The picture and the sound as a media reader opened them; null from other sources.
        /// </summary>
        public VideoInfo Video { get; set; }

        public AudioInfo Audio { get; set; }

        public Size FrameDimensions { get; set; }

        public bool IsInterlaced { get; set; }

        /// <summary>
        /// AspectX and AspectY form a ratio such as 16 and 9. They are kept apart from
        /// FrameDimensions because pixels need not be square.
        /// </summary>
        public int AspectX { get; set; }

        public int AspectY { get; set; }


        // Audio Streams
        public string AudioFormat { get; set; }

        public int AudioBitrate { get; set; }

        /// <summary>
        /// Property that notes the highest channel count amongst all the audio streams.
        /// </summary>
        public int AudioChannelCount { get; set; }

        // Property that accomodates other files with multiple audio streams with more than two channels
        public int TotalAudioChannelCount { get; set; }

        public int AudioSamplerate { get; set; }

        /// <summary>
        /// These lists and ExtraProperties are not created here, so they stay null until a caller
        /// assigns them.
        /// </summary>
        public List<AudioStreamInfo> AudioStreams { get; set; }
        public List<VideoStreamInfo> VideoStreams { get; set; }

        /// <summary>
        /// Stash (and pass) other information about the file.
        /// </summary>
        public Dictionary<string, object> ExtraProperties { get; set; }

        /// <summary>
        /// A NaN framerate counts as non-drop-frame, so the duration is only consulted when the
        /// framerate is a number.
        /// </summary>
        public bool GetIsDropFrame()
        {
            if (Double.IsNaN(this.Framerate))
                return false;

            // Both the framerate and the duration decide the answer, so both should be filled in
            // before this is called.
            return TimeCode.IsDropFrame(Framerate, Duration);
        }

        /// <summary>
        /// A shallow copy: the stream lists, extra properties and thumbnail are shared.
        /// </summary>
        public MediaInfo Clone()
        {
            return (MediaInfo)MemberwiseClone();
        }

        #endregion
    }
}
