/*
 * Declares a remote-control command that holds a private description of an index parameter. Its
 * public metadata properties are never assigned, and validation and execution return null.
 */
using Elnenor.Player.Services;
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class RemoveClipCommand : IWebAPICommand
    {
        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }
        /// <summary>
        /// Describes one mandatory parameter named index, with IsOptional false. The array is
        /// private and separate from the public Parameters property, which has no initializer and
        /// reads as null.
        /// </summary>
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                Name = "index",
                IsOptional = false,
                Description = ""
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
