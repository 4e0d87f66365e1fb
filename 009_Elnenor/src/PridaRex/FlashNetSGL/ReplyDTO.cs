/*
 * Parses the server's reply to a submitted request into its Version, Status, Error and RequestId
 * attributes.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    [XmlRoot("Reply")]
    public class ReplyDTO
    {
        [XmlAttribute("Version")]
        public string Version;
        [XmlAttribute]
        public string Status;
        [XmlAttribute]
        public string Error;
        [XmlAttribute]
        public int RequestId;

        public static ReplyDTO Generate(string xmlText)
        {
            if (string.IsNullOrEmpty(xmlText))
                return null;
            try
            {
                // Pairs of consecutive newlines are stripped before parsing. Null or empty input,
                // malformed XML and a root other than Reply all yield null.
                xmlText = xmlText.Replace("\n\n", "");
                StringReader reader = new StringReader(xmlText);
                XmlSerializer ser = new XmlSerializer(typeof(ReplyDTO));
                return ser.Deserialize(reader) as ReplyDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
