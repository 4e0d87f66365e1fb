/*
 * Describes one picture resolution with its size, an anamorphic flag and the frame rates allowed
 * with it.
 */
using System.Collections.Generic;

namespace Elnenor.Library.Playlist
{
    class ResolutionDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public int Width { get; set; }
        public int Height {get; set;}

        public bool IsAnamorphic { get; set; }


        /// <summary>
        /// Only the parameterized constructor sets this; the empty constructor leaves it null.
        /// </summary>
        public List<FrameRateDefinition> AllowedFrameRates { get; set; }

        public ResolutionDefinition()
        { 
            
        }

        /// <summary>
        /// The list is stored as given, so later changes made by the caller show up here.
        /// </summary>
        public ResolutionDefinition(int id, string name, int width, int height, List<FrameRateDefinition> frameRates, bool isAnamorphic = false)
            : this()
        {
            this.Id = id;
            this.Name = name;
            this.Width = width;
            this.Height = height;
            this.AllowedFrameRates = frameRates;
            this.IsAnamorphic = isAnamorphic;
        }
    }
}
