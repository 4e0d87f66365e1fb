using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    /// <summary>
    /// Read-only command that reports the player status.
    /// </summary>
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
            get { return new List<CommandParameter>(); }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // PlaybackInfo is built with no fields set, so the response holds only default values:
            // null strings and zero numbers.
            return WebAPICommandResult.WithResult(new PlaybackInfo());
        }
    }

    /// <summary>
    /// Payload returned by the status command, with fields for rate, clip, playlist duration and
    /// position, and clip duration and position.
    /// </summary>
    public class PlaybackInfo
    {
        public string PlaybackStatus;
        public double PlaybackRate;

        public string CurrentClip;
        public int CurrentClipIndex;

        public TimeCode PlaylistDuration;
        public TimeCode PlaylistPosition;

        public TimeCode ClipDuration;
        public TimeCode ClipPosition;
    }
}
