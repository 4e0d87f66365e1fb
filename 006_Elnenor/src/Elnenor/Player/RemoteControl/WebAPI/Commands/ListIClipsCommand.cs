/*
 * Handles the list-iclips GET command by summarising the clips of the active playlist. Execute
 * resolves IObjectContext<ActivePlaylist> and maps each clip through GetPlaylistSummary to a
 * PlaylistSummary of ID, name, duration text and MOS ID. It returns those summaries together with
 * the playlist's ID, display name and MOS ID.
 */
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Operations;
using Elnenor.Player.Shell.Core;
using System.Collections.Generic;
using Unity;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class ListIClipsCommand : IWebAPICommand
    {

        public string CommandPath
        {
            get
            {
                return "list-iclips";
            }
        }

        public string Description
        {
            get
            {
                return "Returns a list with all the iClips in the current playlist";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return null;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            var summary = new List<PlaylistSummary>();
            var context = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectContext<ActivePlaylist>>();
            var playlist = context.Value;

            // With no active playlist, or with a null Clips list, the Clips result is an empty
            // list. The playlist fields come back null only in the first case, through the ?.
            // operators.
            if (playlist != null && playlist.Clips != null)
            {
                playlist.Clips.ForEach(clip => summary.Add(GetPlaylistSummary(clip)));
            }
            return WebAPICommandResult.Success(new
            {
                PlaylistID = playlist?.ItemID,
                PlaylistName = playlist?.DisplayName,
                PlaylistMosID = playlist?.idMOSID,
                Clips = summary
            });
        }

        /// <summary>
        /// Duration takes the clip's DurationAsText, so clients receive the text form rather than a
        /// numeric value.
        /// </summary>
        private PlaylistSummary GetPlaylistSummary(Clip clip)
        {
            var playlistSummary = new PlaylistSummary
            {
                ClipID = clip.ItemID,
                Name = clip.DisplayName,
                Duration = clip.DurationAsText,
                MosID = clip.idMOSID
            };

            return playlistSummary;
        }

        /// <summary>
        /// The shape sent to clients; each instance becomes one entry of the Clips array in the
        /// result.
        /// </summary>
        public class PlaylistSummary
        {
            public string ClipID;
            public string Name;
            public string Duration;
            public string MosID;
        }
    }
}
