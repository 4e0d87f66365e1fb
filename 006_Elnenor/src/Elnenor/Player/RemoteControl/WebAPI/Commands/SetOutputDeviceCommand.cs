/*
 * Declares a remote-control command that privately describes a required name parameter. Its public
 * metadata properties are unassigned getter-only properties that read as defaults. Validation and
 * execution each return null.
 */
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SetOutputDeviceCommand : IWebAPICommand
    {
        /// <summary>
        /// Holds one required parameter called name with an empty description. The public
        /// Parameters property reads as null rather than returning this array.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "name",
                required = true,
                description = ""
            }
        };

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
