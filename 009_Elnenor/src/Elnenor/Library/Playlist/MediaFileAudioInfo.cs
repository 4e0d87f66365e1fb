/*
 * Holds the audio stream count, channel count and sample rate of a media file, each written as an
 * XML attribute.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MediaFileAudioInfo
    {
        [XmlAttribute]
        public int StreamCount { get; set; }
        [XmlAttribute]
        public int ChannelCount { get; set; }

        [XmlAttribute]
        public int SampleRate { get; set; }
    }
}
