using System;

namespace PridaRex.Classes.Utilities
{
    /// <summary>
    /// One line of a directory listing.
    /// </summary>
    public class FtpEntry
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public long Size { get; set; }
        public DateTime Modified { get; set; }
        public bool IsDirectory { get; set; }
    }
}
