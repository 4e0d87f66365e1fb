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
            // The rundown must not be null because it is dereferenced at once. The public
            // constructor leaves RundownId and Data null.
            RundownId = rundown.ID;

            Data = rundown.Modules;
        }

        /// <summary>
        /// The selected rundown's ID.
        /// </summary>
        public string RundownId { get; set; }

        /// <summary>
        /// The selected rundown's modules.
        /// </summary>
        public object Data { get; set; }
    }
}
