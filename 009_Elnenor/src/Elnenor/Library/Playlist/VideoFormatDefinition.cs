/*
 * Names a video format and holds the resolutions allowed for it.
 */
using System.Collections.Generic;

namespace Elnenor.Library.Playlist
{
    class VideoFormatDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public List<ResolutionDefinition> AllowedResolutions { get; set; }


        /// <summary>
        /// Both constructors start with an empty AllowedResolutions list, because the id/name
        /// constructor chains to this one.
        /// </summary>
        public VideoFormatDefinition()
        {
            AllowedResolutions = new List<ResolutionDefinition>();
        }

        public VideoFormatDefinition(int id, string name)
            : this()
        {
            this.Id = id;
            this.Name = name;
        }
    }
}
