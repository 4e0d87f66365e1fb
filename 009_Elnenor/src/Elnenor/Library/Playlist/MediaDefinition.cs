/*
 * Holds one media entry for XML, with id, name and uid as attributes and an optional nested
 * multicam element.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MediaDefinition
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlAttribute]
        public string name { get; set; }
        [XmlAttribute]
        public string uid { get; set; }
       

        [XmlElement(ElementName = "multicam")]
        public MulticamDefinition multicam { get; set; }
    }
}
