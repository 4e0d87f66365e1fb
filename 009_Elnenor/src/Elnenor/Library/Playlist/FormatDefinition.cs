/*
 * Holds one video format read from or written to XML as attributes, and compares two such formats
 * by their content.
 */
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class FormatDefinition
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlAttribute]
        public string name { get; set; }
        [XmlAttribute]
        public string fieldOrder { get; set; }
        [XmlAttribute]
        public int width { get; set; }
        [XmlAttribute]
        public int height { get; set; }

        /// <summary>
        /// Leaves id out, so entries that differ only in id still match; other must not be null.
        /// </summary>
        public bool IsSame(FormatDefinition other)
        {
            return 
                name == other.name &&
                width == other.width &&
                height == other.height &&
                fieldOrder == other.fieldOrder;
        }

       

    }
}
