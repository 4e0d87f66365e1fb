/*
 * Builds the main playlist sent to remote clients from the playback controller's items, one
 * ClipInfo per item in order, with times as text and the cued item's status taken from the
 * playlist state.
 */
using System.Linq;
using Data;
using Elnenor.Player.Services;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    /// <summary>
    /// Builds the playlist data sent to remote clients.
    /// </summary>
    internal static class PlaylistDataFactory
    {
        /// <summary>
        /// The main playlist: the Player's playlist in playing order, with the item cued.
        /// </summary>
        public static PlayListInfo Create()
        {
            var controller = ServiceLocator.GetService<PlaybackController>();
            // Index is the item's position. Only the item at CurrentIndex shows the controller's
            // PlaylistState as its status, so with CurrentIndex 2 the third clip shows the
            // playback state and the others their own status. A null time becomes null text.
            var clips = controller.Items.ToList().Select((clip, index) => new ClipInfo
            {
                Index = index,
                ItemID = clip.ItemID,
                ID = clip.ID,
                StoryID = clip.StoryID,
                Name = clip.Name,
                In = clip.InTime == null ? null : clip.InTime.ToString(),
                Out = clip.OutTime == null ? null : clip.OutTime.ToString(),
                Duration = clip.Duration == null ? null : clip.Duration.ToString(),
                PlaybackAction = clip.PlaybackAction.ToString(),
                Status = index == controller.CurrentIndex ? controller.PlaylistState.ToString() : clip.Status.ToString(),
                Note = clip.Note,
                ItemType = clip.ItemType.ToString(),
                SourcePath = clip.SourcePath
            }).ToList();
            // ID, IsActive and Version are fixed for the main playlist, and ClipCount is taken
            // from the built list.
            return new PlayListInfo { ID = "main", IsActive = true, ClipCount = clips.Count, Clips = clips, Version = 1 };
        }
    }
}
