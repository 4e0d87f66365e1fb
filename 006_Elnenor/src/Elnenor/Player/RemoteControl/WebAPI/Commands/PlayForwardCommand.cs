/*
 * Declares a remote-control command whose path, description, request type and parameter list have
 * no setter or initializer, so they read as null or the enum default. Validate and Execute both
 * return null.
 */
using System.Collections.Generic;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class PlayForwardCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        /// <summary>
        /// Ignores the parameters and returns null instead of a WebAPICommandResult, so a caller
        /// has no success or failure value to inspect.
        /// </summary>
        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            return null;
        }
    }
}
