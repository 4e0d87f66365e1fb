using System.Collections.Generic;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    /// <summary>
    /// Builds the playlist data sent to remote clients.
    /// </summary>
    internal static class PlaylistDataFactory
    {
        /// <summary>
        /// The main playlist. Its clips are not joined to the Player's playlist yet, so it is sent empty.
        /// </summary>
        public static PlayListInfo Create()
        {
            return new PlayListInfo { ID = "main", IsActive = true, Clips = new List<ClipInfo>() };
        }
    }
}
