/*
 * Declares a remote-control command that privately describes one required timecode parameter.
 * Path, description, request type and parameter list are unassigned getter-only properties, and
 * both operations return null.
 */
using Elnenor.Player.Services;
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SeekToCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }
        /// <summary>
        /// Lists the required timecode parameter with an empty description. The public Parameters
        /// property has no initializer, so it reads as null rather than returning this array.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "timecode",
                required = true,
                description = ""
            }
        };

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
