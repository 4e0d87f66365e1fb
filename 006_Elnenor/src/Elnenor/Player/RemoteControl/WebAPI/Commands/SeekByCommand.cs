/*
 * Declares a remote-control command that privately describes one required skip parameter. Its
 * public metadata properties are never assigned and read as defaults, and both validation and
 * execution return null.
 */
using Elnenor.Player.Services;
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SeekByCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }
        /// <summary>
        /// A one-element array holding the required skip parameter with an empty description. The
        /// public Parameters property does not expose it.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "skip",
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
