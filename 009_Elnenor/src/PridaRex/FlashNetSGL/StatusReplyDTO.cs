using System;
using System.IO;
using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    [XmlRoot("Reply")]
    public class StatusReplyDTO
    {
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Status;
        public StatusInfoDTO StatusInfo;

        /// <summary>
        /// Same contract as ReplyDTO.Generate: null on empty or unparsable input, never an
        /// exception.
        /// </summary>
        public static StatusReplyDTO Generate(string xmlText)
        {
            if (string.IsNullOrEmpty(xmlText))
                return null;
            try
            {
                xmlText = xmlText.Replace("\n\n", "");
                StringReader reader = new StringReader(xmlText);
                XmlSerializer ser = new XmlSerializer(typeof(StatusReplyDTO));
                return ser.Deserialize(reader) as StatusReplyDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
