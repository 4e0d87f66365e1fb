using System.Collections.Generic;
using System.Xml.Serialization;
using Elnenor.Library.Playlist;

namespace Elnenor.Utility
{
    /// <summary>
    /// The media list of a SMIL manifest (also a Smooth Streaming .ism): the video and audio
    /// entries of its body switch. Namespaces are ignored, so manifests with and without the SMIL
    /// namespace read alike.
    /// </summary>
    [XmlRoot("smil")]
    public class SMILFileDTO
    {
        public SMILBody body;

        public class SMILBody
        {
            [XmlElement("switch")]
            public SMILSwitch Switches;
        }

        public class SMILSwitch
        {
            [XmlElement("video")]
            public List<SMILFileItem> VideoFiles;

            [XmlElement("audio")]
            public List<SMILFileItem> AudioFiles;
        }

        public class SMILFileItem
        {
            [XmlAttribute]
            public string src;
        }

        /// <summary>
        /// Null when the file is missing or is not a SMIL document.
        /// </summary>
        public static SMILFileDTO LoadFromFile(string filePath)
        {
            return MtsSerializationHelper.DeserializeXML_FileIgnoreNameSpaces(filePath, typeof(SMILFileDTO)) as SMILFileDTO;
        }
    }
}
