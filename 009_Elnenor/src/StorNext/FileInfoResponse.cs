/*
 * Pairs a header and footer with the file entries and statuses of one command.
 */
using System.Collections.Generic;

namespace StorNext
{
    public class FileInfoResponse
    {
        public Header header { get; set; }
        public List<FileInfo> fileInfos { get; set; }
        public List<Status> statuses { get; set; }
        public Footer footer { get; set; }
    }
}
