/*
 * Holds video size, frame rate, interlace flag, scan order and aspect ratio as XML attributes.
 * MediaFile copies these from the extractor output and keeps the aspect ratio as text.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MediaFileVideoInfo
    {
        [XmlAttribute]
        public int Width { get; set; }

        [XmlAttribute]
        public int Height { get; set; }

        [XmlAttribute]
        public double FrameRate { get; set; }

        [XmlAttribute]
        public bool IsInterlaced { get; set; }

        [XmlAttribute]
        public string ScanOrder { get; set; }

        [XmlAttribute]
        public string AspectRatio { get; set; }
    }
}
