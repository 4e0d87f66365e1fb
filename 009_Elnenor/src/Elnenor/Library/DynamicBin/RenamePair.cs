using System;

namespace Elnenor.Library
{
    /// <summary>
    /// A rename a dynamic bin's watcher saw: the old and the new path, kept until ExpireTime for
    /// the copy event of the new name to be matched with it.
    /// </summary>
    public class RenamePair
    {
        public string OldName { get; set; }
        public string NewName { get; set; }
        public DateTime ExpireTime { get; set; }
    }
}
