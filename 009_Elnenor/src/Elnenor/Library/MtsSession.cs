using System;

namespace Elnenor.Library
{
    /// <summary>
    /// The licensed limits of the running process. A new session is unlicensed: no licence
    /// type, no storage management level and no object counts.
    /// </summary>
    [Serializable]
    public class MtsSession
    {
        /// <summary>
        /// Licence type letter.
        /// </summary>
        public string LT { get; set; }

        /// <summary>
        /// Storage management (HSM) level.
        /// </summary>
        public int HSM { get; set; }

        /// <summary>
        /// Licensed client count.
        /// </summary>
        public long C { get; set; }

        /// <summary>
        /// Licensed media count.
        /// </summary>
        public long M { get; set; }

        /// <summary>
        /// Licensed AI objects, in millions.
        /// </summary>
        public long AIC { get; set; }
    }
}
