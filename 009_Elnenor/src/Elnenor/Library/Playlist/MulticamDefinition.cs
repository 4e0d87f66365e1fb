/*
 * Describes a multicam element for XML, with format, audio layout, timecode start and timecode
 * format as attributes, and each mc-angle child element read into Angles.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MulticamDefinition
    {
        [XmlAttribute]
        public string format { get; set; }
        [XmlAttribute]
        public string audioLayout { get; set; }
        [XmlAttribute]
        public string tcStart { get; set; }
        [XmlAttribute]
        public string tcFormat { get; set; }
        
        [XmlElement(ElementName = "mc-angle")]
        public List<MulticamAngleDefinition> Angles { get; set; }

    }
}
