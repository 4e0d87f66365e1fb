/*
 * One multicam angle read from XML, with name and angleID as attributes, a nested clip element,
 * and RelatedCameraNo kept out of the XML.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class MulticamAngleDefinition
    {
        [XmlAttribute]
        public string name { get; set; }
        [XmlAttribute]
        public int angleID { get; set; }

        [XmlElement]
        public FcpClipDefinition clip { get; set; }

        [XmlIgnore]
        public int RelatedCameraNo { get; set; }

    }

    
}
