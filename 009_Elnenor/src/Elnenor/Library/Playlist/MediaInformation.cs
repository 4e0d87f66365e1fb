/*
 * Holds the raw properties that MediaInfoExtrator parses from the MediaInfo report; MediaFile then
 * copies them into its serializable form.
 */
namespace Elnenor.Library.Playlist
{
    public class MediaInformation
    {
        public string FilePath { get; set; }
        public string ScanType { get; set; }
        public string ScanOrder { get; set; }

        // video specific info
        public int VideoStreamCount { get; set; }
        
        public string Format { get; set; }
        public string FormatProfile { get; set; }
        /// <summary>
        /// Whole milliseconds as reported by MediaInfo; MediaFile divides by 1000 to get seconds.
        /// </summary>
        public int Duration { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public double FrameRate { get; set; }
        public int BitRate { get; set; }
        public string AspectRatio { get; set; }
        public string VideoFormat { get; set; }
        public string CommercialFormat { get; set; }
        
        // audio specific info

        public int AudioStreamCount { get; set; }
        public string AudioFormat { get; set; }
        public int AudioChannels { get; set; }
        public int AudioSamplingRate { get; set; }

        /// <summary>
        /// Only CommercialFormat starts as empty text; the other strings stay null until a matching
        /// line is parsed.
        /// </summary>
        public MediaInformation()
        {
            this.CommercialFormat = string.Empty;
        }
    }
}
