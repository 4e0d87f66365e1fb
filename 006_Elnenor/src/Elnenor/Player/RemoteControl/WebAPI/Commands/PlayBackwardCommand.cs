/*
 * Declares a remote-control command whose metadata properties have no setter or initializer, so
 * each reads as its default value. Validation and execution both return null for any input.
 */
using System.Collections.Generic;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class PlayBackwardCommand : IWebAPICommand
    {
        public string CommandPath { get;  }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }

        /// <summary>
        /// Returns null whatever the dictionary holds, including null, so a caller gets no error
        /// list at all rather than an empty one.
        /// </summary>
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
