using System.Xml.Serialization;

namespace PridaRex.FlashNetSGL
{
    /// <summary>
    /// Mirrors the archive shape: per-file data sits under FileDetails/File.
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
