using Elnenor.Builders;
using ProjectOutput;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// Clips Selected in a Playlist
    /// </summary>
    public class PlaylistSelectedEventData : PlaylistEventData
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public PlaylistSelectedEventData()
        {
        }

        /// <summary>
        /// Internal Constructor
        /// </summary>
        /// <param name="rundown">Rundown</param>
        internal PlaylistSelectedEventData(ProjectOutputItem rundown)
        {
            RundownId = rundown.Id;

            Data = rundown.Modules;
        }
    }
}
