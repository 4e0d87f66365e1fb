/*
 * Builds the XML text of a single-file restore request. GenerateXML fills the shared
 * FlashNetGenericDTO, setting its Restore branch and leaving Archive null, so only the Restore
 * element is serialized.
 */
using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    public static class FlashNetSGLRestoreDTO
    {
        /// <summary>
        /// Builds a single-file restore request, shaped like the archive request: the file's name
        /// and GUID under FileDetails/File, FileCount 1.
        /// </summary>
        public static string GenerateXML(FlashNetSGLRestoreParam param)
        {
            FlashNetGenericDTO dto = new FlashNetGenericDTO();
            dto.APIVersion = "2013.001";
            dto.CallingApplication = "Elnenor MAM";
            dto.Operation = "Restore";
            dto.UserName = param.UserName;
            dto.SourceServer = System.Environment.MachineName;
            // Restore must be assigned before the next lines. Its constructor creates FileDetails,
            // whose constructor creates File, so the nested assignments find non-null objects.
            dto.Restore = new RestoreDTO();
            dto.Restore.FileDetails.FileCount = 1;
            dto.Restore.FileDetails.File.FullFileName = param.FullFileName;
            dto.Restore.FileDetails.File.Guid = param.GUID;
            System.IO.StringWriter writer = new System.IO.StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(FlashNetGenericDTO));
            ser.Serialize(writer, dto);
            return writer.ToString();
        }
    }

    /// <summary>
    /// Unlike ArchiveDTO, this carries no display name, volume group, or verify and delete flags.
    /// Priority is never set here, so it serializes as 0.
    /// </summary>
    [XmlRoot("Restore")]
    public class RestoreDTO
    {
        [XmlAttribute("Priority.DWD")]
        public int Priority;
        public RestoreFileDetailsDTO FileDetails;

        public RestoreDTO()
        {
            this.FileDetails = new RestoreFileDetailsDTO();
        }
    }

    public class RestoreFileDetailsDTO
    {
        [XmlAttribute("FileCount.DWD")]
        public int FileCount;
        public FlashNetFileDTO File;
        public RestoreFileDetailsDTO()
        {
            this.File = new FlashNetFileDTO();
        }
    }
}
