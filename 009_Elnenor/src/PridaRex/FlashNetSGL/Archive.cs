/*
 * Builds the XML text of a single-file archive request. GenerateXML copies the caller's parameters
 * into a FlashNetGenericDTO tree and runs XmlSerializer over it. Fields marked XmlAttribute become
 * attributes, and the nested ArchiveDTO, FileDetailsDTO and FlashNetFileDTO objects become child
 * elements in that order.
 */
using System.IO;
using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    public static class FlashNetSGLArchiveDTO
    {
        public static string GenerateXML(FlashNetSGLArchiveParam param)
        {
            FlashNetGenericDTO dto = new FlashNetGenericDTO();
            dto.APIVersion = "2013.001";
            dto.Archive = new ArchiveDTO();
            dto.CallingApplication = "Elnenor MAM";
            dto.Operation = "Archive";
            dto.UserName = param.UserName;
            dto.SourceServer = System.Environment.MachineName;
            // DeleteFiles is fixed at 1 for every request. VerifyFiles and VolumeGroup come from
            // the caller.
            dto.Archive.DeleteFiles = 1;
            dto.Archive.DisplayName = param.DisplayName;
            dto.Archive.VerifyFiles = param.VerifyFiles;
            dto.Archive.VolumeGroup = param.VolumeGroup;
            // FileCount is 1 because the request carries one File element. FileDetails and File
            // already exist, created by the ArchiveDTO and FileDetailsDTO constructors.
            dto.Archive.FileDetails.FileCount = 1;
            dto.Archive.FileDetails.File.FullFileName = param.FullFileName;
            dto.Archive.FileDetails.File.Guid = param.GUID;
            // No namespace override is passed, so XmlSerializer adds its default xmlns:xsi and
            // xmlns:xsd declarations to the root element.
            StringWriter writer = new StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(FlashNetGenericDTO));
            ser.Serialize(writer, dto);
            return writer.ToString();
        }
    }

    [XmlRoot("FlashNetXML")]
    public class FlashNetGenericDTO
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
        /// <summary>
        /// Only one of Archive and Restore is set per request. XmlSerializer omits a null element,
        /// so the other branch does not appear in the output.
        /// </summary>
        public ArchiveDTO Archive;
        public RestoreDTO Restore;
    }

    [XmlRoot("Archive")]
    public class ArchiveDTO
    {
        [XmlAttribute("VerifyFiles.DWD")]
        public int VerifyFiles = 0;
        [XmlAttribute("DeleteFiles.DWD")]
        public int DeleteFiles = 0;
        [XmlAttribute("Priority.DWD")]
        public int Priority;
        [XmlAttribute]
        public string DisplayName;
        [XmlAttribute]
        public string VolumeGroup;
        public FileDetailsDTO FileDetails;

        public ArchiveDTO()
        {
            this.FileDetails = new FileDetailsDTO();
        }


    }

    public class FileDetailsDTO
    {
        [XmlAttribute("FileCount.DWD")]
        public int FileCount;
        public FlashNetFileDTO File;
        public FileDetailsDTO()
        {
            this.File = new FlashNetFileDTO();
        }
    }

    [XmlRoot("File")]
    public class FlashNetFileDTO
    {
        [XmlAttribute]
        public string FullFileName;
        [XmlAttribute("Size.QWD")]
        public long Size;
        [XmlAttribute]
        public string Guid;
    }
}
