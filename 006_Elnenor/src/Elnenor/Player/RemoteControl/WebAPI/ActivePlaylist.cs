using System.Collections.Generic;
using System.Linq;
using Data;
using Elnenor.Player.Services;
using Elnenor.Player.Shell.Core;
using Items;
using Net;

namespace Elnenor.Player.Data.Entities
{
    /// <summary>
    /// The playlist on air as remote clients see it: the Player's playlist under the current
    /// rundown's id and name.
    /// </summary>
    public class ActivePlaylist
    {
        public string ItemID { get; set; }

        public string DisplayName { get; set; }

        public string idMOSID { get; set; }

        public List<Clip> Clips { get; set; }

        /// <summary>
        /// The index of the item cued, -1 before one is.
        /// </summary>
        public int CurrentItem { get; set; }
    }

    /// <summary>
    /// A clip of the active playlist.
    /// </summary>
    public class Clip
    {
        public string ItemID { get; set; }

        public string DisplayName { get; set; }

        public string DurationAsText { get; set; }

        public string idMOSID { get; set; }
    }

    /// <summary>
    /// Reads the active playlist from the playback controller each time it is asked.
    /// </summary>
    internal class ActivePlaylistContext : IObjectContext<ActivePlaylist>
    {
        public ActivePlaylist Value
        {
            get
            {
                var controller = ServiceLocator.GetService<PlaybackController>();
                var rundown = ServiceLocator.GetService<IProjectManager>().GetCurrentRundown();
                return new ActivePlaylist
                {
                    ItemID = rundown != null ? rundown.ID : "main",
                    DisplayName = rundown != null ? rundown.Name : null,
                    idMOSID = rundown != null && rundown.IsMOSEnabled ? rundown.ID : null,
                    CurrentItem = controller.CurrentIndex,
                    Clips = controller.Items.ToList().Select(ToClip).ToList()
                };
            }
        }

        private static Clip ToClip(PlaylistClip clip)
        {
            return new Clip
            {
                ItemID = clip.ID,
                DisplayName = clip.Name,
                DurationAsText = clip.Duration == null ? null : clip.Duration.ToString(),
                idMOSID = clip.StoryID
            };
        }
    }
}
