using System.Collections.Generic;
using Elnenor.Player.Entities.Actions;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.Presentation;
using Elnenor.Player.RemoteControl.RemoteMethods;
using Elnenor.Player.Services;
using Elnenor.Player.Entities.Playlist;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    /// <summary>
    /// Remote-control command that starts playback of the current playout. It declares no
    /// parameters, so the request carries only the command path.
    /// </summary>
    public class PlayCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            return null;
        }
    }
}
