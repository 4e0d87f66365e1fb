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

    /// <summary>
    /// The state of a job in a status reply: its status code (0 once the job has ended), its
    /// error code (11 and 18 are success), its status text and the bytes moved so far.
    /// </summary>
    public class StatusInfoDTO
    {
        [XmlAttribute("JobStatusID.DWD")]
        public int JobStatusID;
        [XmlAttribute("JobErrorCode.DWD")]
        public int JobErrorCode;
        [XmlAttribute]
        public string JobStatus;
        [XmlAttribute("DataTransferred.QWD")]
        public long DataTransferred;
    }
}
