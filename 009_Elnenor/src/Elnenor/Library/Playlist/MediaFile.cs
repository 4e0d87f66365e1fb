/*
 * Summarizes a media file's path, duration and basic video and audio properties for XML storage.
 * CreateFromFile runs the MediaInfo-based extractor on a path, then passes the parsed result to
 * the MediaInformation constructor, which copies it into nested video and audio info objects.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MediaFile
    {
        [XmlAttribute]
        public string FilePath { get; set; }
        
        [XmlAttribute]
        public bool HasVideo { get; set; }
        [XmlAttribute]
        public bool HasAudio { get; set; }
        [XmlAttribute]
        public double Duration { get; set; }
        public MediaFileVideoInfo VideoInfo { get; set; }
        public MediaFileAudioInfo AudioInfo { get; set; }

        public MediaFile()
        { 
        
        }


        public MediaFile(MediaInformation info)
        {
            this.FilePath = info.FilePath;
            // MediaInfo reports duration in milliseconds, so 90500 becomes 90.5 seconds here.
            this.Duration = info.Duration / 1000.0;
            this.HasVideo = info.VideoStreamCount > 0;
            this.HasAudio = info.AudioStreamCount > 0;
            this.VideoInfo = new MediaFileVideoInfo();

            VideoInfo.FrameRate = info.FrameRate;
            VideoInfo.Width = info.Width;
            VideoInfo.Height = info.Height;
            VideoInfo.AspectRatio = info.AspectRatio;
            // Only the exact text Interlaced sets the flag; any other scan type, whether empty or
            // null, gives false.
            VideoInfo.IsInterlaced = info.ScanType == "Interlaced";
            VideoInfo.ScanOrder = info.ScanOrder;
                        

            this.AudioInfo = new MediaFileAudioInfo();
            this.AudioInfo.StreamCount = info.AudioStreamCount;
            this.AudioInfo.ChannelCount = info.AudioChannels;
            this.AudioInfo.SampleRate = info.AudioSamplingRate;

        }


        /// <summary>
        /// The path is set after extraction because Parse never fills FilePath.
        /// </summary>
        public static MediaFile CreateFromFile(string filePath)
        {
            MediaInfoExtrator extractor = new MediaInfoExtrator();

            MediaInformation info = extractor.GetInfo(filePath);
            info.FilePath = filePath;
            return new MediaFile(info);
        }
    }
}
