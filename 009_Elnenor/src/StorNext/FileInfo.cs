/*
 * Holds the attributes reported for one stored file: names and stored path, modification time,
 * ownership, copy and stub settings, size, and lists of media, checksums, encryptions and objects.
 * Inside namespace StorNext, this type and the Object in the objects list take precedence over
 * same-named types brought in by using directives, such as System.Object.
 */
using System;
using System.Collections.Generic;

namespace StorNext
{
    public class FileInfo
    {
        
        public string fileName { get; set; }
        public string storedPathFileName { get; set; }
        public bool storedPathSameAsFileName { get; set; }
        public string lastModificationDateString { get; set; }
        public string lastModificationDate { get; set; }
        public int lastModificationDayOfWeek { get; set; }
        public string lastModificationTime { get; set; }
        public string owner { get; set; }
        public string location { get; set; }
        public string group { get; set; }
        public int existingCopies { get; set; }
        public int access { get; set; }
        public int targetCopies { get; set; }
        public int targetStubSize { get; set; }
        public int targetStubScale { get; set; }
        public string existingStubSize { get; set; }
        /// <summary>
        /// fileSize alone is long, so sizes beyond the int range fit.
        /// </summary>
        public long fileSize { get; set; }
        public string store { get; set; }
        public string affinity { get; set; }
        public string reloc { get; set; }
        /// <summary>
        /// The @ prefix lets the property be named with the keyword class.
        /// </summary>
        public string @class { get; set; }
        public string trunc { get; set; }
        public string cleanDBInfo { get; set; }
        public List<Media> medias { get; set; }
        public List<Checksum> checksums { get; set; }
        public List<Encryption> encryptions { get; set; }
        public List<Object> objects { get; set; }
    }
}
