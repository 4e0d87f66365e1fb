/*
 * Gathers the format and asset child elements into two lists for XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    public class ProjectResources
    {
        [XmlElement(ElementName = "format")]
        public List<FormatDefinition> Formats { get; set; }

        [XmlElement(ElementName = "asset")]
        public List<AssetDefinition> Assets { get; set; }

        /// <summary>
        /// Starts both lists empty so callers can add to them without null checks.
        /// </summary>
        public ProjectResources()
        {
            this.Formats = new List<FormatDefinition>();
            this.Assets = new List<AssetDefinition>();
        }
    }
}
