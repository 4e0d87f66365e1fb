/*
 * Serves the GET command at "status", which takes no parameters and returns a snapshot of the
 * playback controller fetched from the service locator. Execute copies the controller's state,
 * rate, index, playlist times and current clip into a PlaybackInfo object. When no clip is loaded,
 * the clip name, duration and position come back null while the playlist fields are still filled.
 */
using System.Collections.Generic;
using Data;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class StatusCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get { return "status"; }
        }

        public string Description
        {
            get { return "Returns information about the status of the player"; }
        }

        public CommandRequestType RequestType
        {
            get { return CommandRequestType.GET; }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            // A new empty list is built on each call.
            get { return new List<CommandParameter>(); }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            var controller = ServiceLocator.GetService<PlaybackController>();
            // The clip is read once so every clip field below comes from the same reference even
            // if the controller moves on meanwhile.
            var clip = controller.CurrentClip;
            // PlaybackRate is SpeedFactor divided by 100, so a SpeedFactor of 200 reports a rate
            // of 2.
            return WebAPICommandResult.WithResult(new PlaybackInfo
            {
                PlaybackStatus = controller.PlaylistState.ToString(),
                PlaybackRate = controller.SpeedFactor / 100,
                CurrentClip = clip == null ? null : clip.Name,
                CurrentClipIndex = controller.CurrentIndex,
                PlaylistDuration = controller.PlaylistDuration,
                PlaylistPosition = controller.PlaylistPosition,
                ClipDuration = clip == null ? null : clip.Duration,
                ClipPosition = clip == null ? null : controller.CurrentPosition
            });
        }
    }

    /// <summary>
    /// Result shape for the status command: a plain bag of public fields with no behaviour.
    /// </summary>
    public class PlaybackInfo
    {
        public string PlaybackStatus;
        public double PlaybackRate;

        public string CurrentClip;
        /// <summary>
        /// Copied from the controller whether or not a current clip exists.
        /// </summary>
        public int CurrentClipIndex;

        public TimeCode PlaylistDuration;
        public TimeCode PlaylistPosition;

        public TimeCode ClipDuration;
        public TimeCode ClipPosition;
    }
}
