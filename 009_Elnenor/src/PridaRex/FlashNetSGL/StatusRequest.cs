/*
 * Builds the XML text of a status query for a submitted job. It uses its own root type, with the
 * same header attributes as the generic request and a Status child that holds only the job's
 * RequestId.
 */
using System.IO;
using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    [XmlRoot("FlashNetXML")]
    public class StatusRequestDTO
    {
        [XmlAttribute]
        public string APIVersion;
        [XmlAttribute]
        public string CallingApplication;
        [XmlAttribute]
        public string UserName;
        [XmlAttribute]
        public string Operation;
        [XmlAttribute]
        public string SourceServer;
        public StatusDTO Status;

        public StatusRequestDTO()
        {
            this.Status = new StatusDTO();
        }

        public static string GenerateXML(int requestID, string userName)
        {
            StatusRequestDTO dto = new StatusRequestDTO();
            dto.APIVersion = "2013.001";
            dto.CallingApplication = "Elnenor MAM";
            dto.Operation = "Status";
            dto.UserName = userName;
            dto.SourceServer = System.Environment.MachineName;
            dto.Status.RequestId = requestID;
            StringWriter writer = new StringWriter();
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops XmlSerializer from adding the
            // default xmlns:xsi and xmlns:xsd declarations to the root element.
            ns.Add(string.Empty, string.Empty);
            XmlSerializer ser = new XmlSerializer(typeof(StatusRequestDTO));
            ser.Serialize(writer, dto, ns);
            return writer.ToString();
        }
    }

    [XmlRoot("Status")]
    public class StatusDTO
    {

        [XmlAttribute("RequestId.DWD")]
        public int RequestId;
    }
}
