/*
 * Reads a media file's technical details through the native MediaInfo wrapper and turns them into
 * the player's MediaInfo record. GetMediaInfo checks that the file exists, calls GetInfo, and then
 * flattens the result. Per-stream values come from the first video and first audio stream, and
 * totals come from all streams. GetInfo opens the file in a native handle, reads the general
 * fields, loops once over video streams and once over audio streams, and closes the handle in a
 * finally block. Numeric fields pass through ParseDouble, so an unreadable number becomes 0
 * instead of an error.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MediaInfoInterop;
using Media.Thumbnails;
using Elnenor.Player.Engine;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;

namespace Elnenor.Player.Utils
{
    /// <summary>
    /// Serves as the thumbnail provider and the media probe, and keeps no per-file state between
    /// calls.
    /// </summary>
    public class MediaInfoMediaInfoReader : IThumbnailProvider
    {
        /// <summary>
        /// Resolved from ServiceLocator when the type is first initialized, so an ILoggerFactory
        /// must already be registered by then; Program registers one near the start of Main.
        /// </summary>
        private static readonly ILogger logger =
            ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MediaInfoMediaInfoReader));
        private double thumbnailPosition = 00.650;
        
        
        
        public double ThumbnailPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { }
        }

        /// <summary>
        /// GetMediaInfo calls this with isAudio set to true whenever the file has no video stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image GetThumbnail(string sourcePath, TimeCode thumbTime, bool isAudio)
        {
            return null;
        }

        /// <summary>
        /// What the MediaInfo library reads from the file: formats, duration (in seconds), bit
        /// rates, picture and sound, each stream listed. Null when the file does not exist or is
        /// no media file. thumbTime may be null, and createThumbnail defaults to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaInfo GetMediaInfo(string sourcePath, TimeCode? thumbTime = null,
            bool createThumbnail = true)
        {
            // The existence check comes first because FileInfo.Length below throws for a missing
            // file; a missing path returns null without opening a native handle.
            MediaInformation info = File.Exists(sourcePath) ? GetInfo(sourcePath) : null;
            if (info == null)
                return null;
            // FirstOrDefault gives null on an empty list, and the ternaries below then fill in 0
            // or false for that stream's fields.
            VideoStreamInfo video = info.VideoStreams.FirstOrDefault();
            AudioStreamInfo audio = info.AudioStreams.FirstOrDefault();
            // Duration is converted from milliseconds to seconds, so 90500 becomes 90.5.
            // AudioChannelCount is the highest count on any one stream, while
            // TotalAudioChannelCount adds every stream: streams of 2, 2 and 6 channels give 6 and
            // 10. FrameDimensions is 0x0 when there is no video. The thumbnail is requested only
            // when createThumbnail is true.
            return new MediaInfo
            {
                SourcePath = sourcePath,
                FileSize = new FileInfo(sourcePath).Length,
                FileStatus = FileStatus.OK,
                Format = info.Format,
                FormatProfile = info.FormatProfile,
                FormatVersion = info.FormatVersion,
                CommercialFormat = info.CommercialFormat,
                OverallBitrate = info.BitRate,
                BitrateMode = info.BitRateMode,
                WritingApplication = info.WritingApplication,
                VideoStreamCount = info.VideoStreams.Count,
                AudioStreamCount = info.AudioStreams.Count,
                Duration = info.Duration / 1000.0,
                VideoFormat = info.VideoFormat,
                VideoBitrate = video != null ? video.Bitrate : 0,
                Framerate = info.FrameRate,
                FrameDimensions = new Size(info.Width, info.Height),
                IsInterlaced = video != null && video.IsInterlaced,
                AspectX = video != null ? video.AspectX : 0,
                AspectY = video != null ? video.AspectY : 0,
                AudioFormat = info.AudioFormat,
                AudioBitrate = audio != null ? audio.Bitrate : 0,
                AudioChannelCount = info.AudioChannelCount,
                TotalAudioChannelCount = info.AudioStreams.Sum(stream => stream.ChannelCount),
                AudioSamplerate = info.AudioSamplerate,
                AudioStreams = info.AudioStreams,
                VideoStreams = info.VideoStreams,
                Thumbnail = createThumbnail ? GetThumbnail(sourcePath, thumbTime, video == null) : null
            };
        }

        /// <summary>
        /// The general, video and audio fields of the file; null when the library cannot read it
        /// as media. The duration is in milliseconds; the picture and the highest channel count
        /// come from the streams.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaInformation GetInfo(string fileName)
        {
            // Each call gets its own native instance, so concurrent calls do not share a handle.
            var native = new MediaInfoNative();
            // A zero result means the library could not open the file; this return comes before
            // the try, so Close runs only for files that opened.
            if (native.OpenFile(fileName) == 0)
                return null;
            try
            {
                // An empty general Format means the library recognised no container, and the file
                // is treated as non-media; the finally block still closes the handle on this
                // return.
                string format = native.GetInfoByName(StreamKind.General, 0, "Format");
                if (string.IsNullOrEmpty(format))
                    return null;
                // Numbers are truncated to whole values, so a Duration reported as "12345.678" is
                // stored as 12345 milliseconds.
                var info = new MediaInformation
                {
                    Format = format,
                    FormatProfile = native.GetInfoByName(StreamKind.General, 0, "Format_Profile"),
                    FormatVersion = native.GetInfoByName(StreamKind.General, 0, "Format_Version"),
                    CommercialFormat = native.GetInfoByName(StreamKind.General, 0, "Format_Commercial"),
                    Wrapping = native.GetInfoByName(StreamKind.General, 0, "Format_Settings_Wrapping"),
                    WritingApplication = native.GetInfoByName(StreamKind.General, 0, "Encoded_Application"),
                    BitRate = ParseInt(native.GetInfoByName(StreamKind.General, 0, "OverallBitRate")),
                    BitRateMode = native.GetInfoByName(StreamKind.General, 0, "OverallBitRate_Mode"),
                    Duration = ParseInt(native.GetInfoByName(StreamKind.General, 0, "Duration")),
                    VideoStreams = new List<VideoStreamInfo>(),
                    AudioStreams = new List<AudioStreamInfo>()
                };
                // The stream count is read again on every pass, and i is used as the stream index
                // for every field of that stream.
                for (int i = 0; i < native.GetCount(StreamKind.Video); i++)
                {
                    // The display aspect ratio is kept as text and also split into whole numbers
                    // for AspectX and AspectY.
                    string aspect = native.GetInfoByName(StreamKind.Video, i, "DisplayAspectRatio/String");
                    // A value such as "16:9" splits into two parts, giving 16 and 9. A null or
                    // colon-free value leaves one part, and both numbers stay 0. "2.35:1" gives 2
                    // and 1, because ParseInt truncates.
                    string[] ratio = (aspect ?? "").Split(':');
                    info.VideoStreams.Add(new VideoStreamInfo
                    {
                        Format = native.GetInfoByName(StreamKind.Video, i, "Format"),
                        FormatVersion = native.GetInfoByName(StreamKind.Video, i, "Format_Version"),
                        FormatProfile = native.GetInfoByName(StreamKind.Video, i, "Format_Profile"),
                        CommercialFormat = native.GetInfoByName(StreamKind.Video, i, "Format_Commercial"),
                        BitrateMode = native.GetInfoByName(StreamKind.Video, i, "BitRate_Mode"),
                        Bitrate = ParseInt(native.GetInfoByName(StreamKind.Video, i, "BitRate")),
                        BitDepth = ParseInt(native.GetInfoByName(StreamKind.Video, i, "BitDepth")),
                        Duration = ParseInt(native.GetInfoByName(StreamKind.Video, i, "Duration")),
                        Length = ParseLong(native.GetInfoByName(StreamKind.Video, i, "FrameCount")),
                        Framerate = ParseDouble(native.GetInfoByName(StreamKind.Video, i, "FrameRate")),
                        Width = ParseInt(native.GetInfoByName(StreamKind.Video, i, "Width")),
                        Height = ParseInt(native.GetInfoByName(StreamKind.Video, i, "Height")),
                        AspectRatio = aspect,
                        AspectX = ratio.Length == 2 ? ParseInt(ratio[0]) : 0,
                        AspectY = ratio.Length == 2 ? ParseInt(ratio[1]) : 0,
                        ScanType = native.GetInfoByName(StreamKind.Video, i, "ScanType"),
                        ScanOrder = native.GetInfoByName(StreamKind.Video, i, "ScanOrder"),
                        IsInterlaced = native.GetInfoByName(StreamKind.Video, i, "ScanType") == "Interlaced",
                        ColorSpace = native.GetInfoByName(StreamKind.Video, i, "ColorSpace"),
                        ChromaSubsampling = native.GetInfoByName(StreamKind.Video, i, "ChromaSubsampling"),
                        StartTC = native.GetInfoByName(StreamKind.Video, i, "TimeCode_FirstFrame")
                    });
                }
                // BitDepth is read twice and fills both BitDepth and BitsPerSample with the same
                // number.
                for (int i = 0; i < native.GetCount(StreamKind.Audio); i++)
                {
                    info.AudioStreams.Add(new AudioStreamInfo
                    {
                        Format = native.GetInfoByName(StreamKind.Audio, i, "Format"),
                        BitrateMode = native.GetInfoByName(StreamKind.Audio, i, "BitRate_Mode"),
                        Bitrate = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "BitRate")),
                        BitDepth = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "BitDepth")),
                        BitsPerSample = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "BitDepth")),
                        Duration = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "Duration")),
                        Length = ParseLong(native.GetInfoByName(StreamKind.Audio, i, "SamplingCount")),
                        ChannelCount = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "Channel(s)")),
                        Samplerate = ParseInt(native.GetInfoByName(StreamKind.Audio, i, "SamplingRate"))
                    });
                }
                // Container-level picture fields are copied from the first video stream; with no
                // video stream they keep their defaults.
                VideoStreamInfo video = info.VideoStreams.FirstOrDefault();
                if (video != null)
                {
                    info.VideoFormat = video.Format;
                    info.FrameRate = video.Framerate;
                    info.Width = video.Width;
                    info.Height = video.Height;
                    info.AspectRatio = video.AspectRatio;
                }
                AudioStreamInfo audio = info.AudioStreams.FirstOrDefault();
                if (audio != null)
                {
                    info.AudioFormat = audio.Format;
                    info.AudioSamplerate = audio.Samplerate;
                    // Max is safe here because a non-null first element means the list is not
                    // empty.
                    info.AudioChannelCount = info.AudioStreams.Max(stream => stream.ChannelCount);
                }
                return info;
            }
            finally
            {
                // Runs on every exit after a successful open, including the empty-format return
                // and any exception while reading fields.
                native.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadRawInfo(string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadField(string path, string field)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MediaInformation ParseInfo(string output)
        {
            return null;
        }

        /// <summary>
        /// The library's numbers, whole or with decimals (invariant culture), to the whole part;
        /// 0 when there is none, so 0 cannot be told apart from a missing value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ParseInt(string value)
        {
            // The cast truncates toward zero, so "29.97" gives 29 and "-2.7" gives -2.
            return (int)ParseDouble(value);
        }

        /// <summary>
        /// Used for counts such as FrameCount that can exceed int; whole numbers up to 2^53 pass
        /// through the double exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long ParseLong(string value)
        {
            return (long)ParseDouble(value);
        }

        /// <summary>
        /// NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding spaces,
        /// but no thousands separator. "25.000" gives 25, while "25,000", null, an empty string or
        /// any text gives 0.
        /// </summary>
        private static double ParseDouble(string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
        }
    }
}
