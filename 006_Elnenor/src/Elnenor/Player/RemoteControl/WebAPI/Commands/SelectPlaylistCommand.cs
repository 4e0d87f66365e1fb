/*
 * Declares a remote-control command that privately lists one required index parameter. Its public
 * properties are never assigned, so they read as null or the enum default. ValidateParmaters and
 * Execute return null for any input.
 */
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SelectPlaylistCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }
        /// <summary>
        /// Holds the single required index parameter with an empty description. Nothing in the
        /// class reads this array.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "index",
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
