/*
 * Holds the format, bit rate, duration, frame rate, picture size, aspect and audio facts of one
 * media item as settable properties, with lists of its audio and video streams; nothing here fills
 * them, so whoever builds an instance sets each one.
 */
using System.Collections.Generic;
using Elnenor.Player.Engine;

namespace Elnenor.Player.Utils
{
    public class MediaInformation
    {
        public string Format { get; set; }
        public string FormatProfile { get; set; }
        public string FormatVersion { get; set; }
        public string CommercialFormat { get; set; }
        public string Wrapping { get; set; }
        public string WritingApplication { get; set; }
        public int BitRate { get; set; }
        public string BitRateMode { get; set; }
        public int Duration { get; set; }
        public double FrameRate { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string AspectRatio { get; set; }
        public string VideoFormat { get; set; }
        public string AudioFormat { get; set; }
        public int AudioChannelCount { get; set; }
        public int AudioSamplerate { get; set; }
        /// <summary>
        /// Both stream lists have no initializer and stay null until assigned, so readers must
        /// check before enumerating them.
        /// </summary>
        public List<AudioStreamInfo> AudioStreams { get; set; }
        public List<VideoStreamInfo> VideoStreams { get; set; }

        public void ConstructGeneralInfo()
        {
        }
    }
}
