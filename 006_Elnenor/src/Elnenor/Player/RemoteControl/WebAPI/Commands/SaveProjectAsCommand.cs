/*
 * Declares a remote-control command that keeps a private list with one required path parameter.
 * Its public properties are never assigned, so they read as defaults, and both validation and
 * execution return null.
 */
using System.Collections.Generic;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SaveProjectAsCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }
        /// <summary>
        /// Holds a single required path parameter with an empty description. Parameters does not
        /// return this array, so only code inside the class can see it.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "path",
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
