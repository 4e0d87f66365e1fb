/*
 * Answers the help GET command by describing the registered Web API commands. With no name key it
 * returns one entry per command, holding its path, request type and description. With a name key
 * it returns the single command object whose CommandPath matches. The command collection arrives
 * as a Lazy and is evaluated only when Execute reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class HelpCommand : IWebAPICommand
    {

        public string CommandPath
        {
            get
            {
                return "help";
            }
        }

        public string Description
        {
            get
            {
                return "Shows the available api commands";
            }
        }

        /// <summary>
        /// Read through Value only inside Execute, so the command collection is not built while
        /// this instance is being constructed.
        /// </summary>
        private readonly Lazy<IEnumerable<IWebAPICommand>> allCommands;

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                // A new array is built on every read of this property, so callers never share or
                // change one instance.
                return new CommandParameter[]
                {
                    new CommandParameter()
                        {
                            Name = "name",
                            DefaultValue = null,
                            Description = "The command to see setails about. If not sepecified all commands are returned",
                            IsOptional = true,
                            Type = CommandParameter.ParameterType.Text
                        }
                };
            }
        }

        public HelpCommand(Lazy<IEnumerable<IWebAPICommand>> allCommands)
        {
            this.allCommands = allCommands;
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("name"))
            {
                // Matching uses string equality, which is case-sensitive. name=jump finds the jump
                // command but name=Jump does not, and an unknown name still yields Success, with a
                // null payload.
                var command = allCommands.Value.FirstOrDefault(c => c.CommandPath == parameters["name"]);
                return WebAPICommandResult.Success(command);
            }
            else
            {
                // Each anonymous entry carries only three properties, so parameter details are
                // available only by asking for a single command by name.
                return WebAPICommandResult.Success(allCommands.Value.Select(c => new { CommandPath = c.CommandPath, RequestType = c.RequestType, Description = c.Description }));
            }
        }
    }
}
