/*
 * Declares the load-item POST command with one required payload parameter described as an XML
 * object. ValidateParmaters accepts any input by returning null. Execute ignores its parameters
 * and returns API_PAYLOAD_ERROR for every request, so no data is loaded.
 */
using System.Collections.Generic;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Shell.Core;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class LoadProjectFromDataCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "load-item";
            }
        }

        public string Description
        {
            get
            {
                return "Loads a playlist or lightbox from an2 xml data. <br>The playlist is loaded to channel A.";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                // POST sets this command apart from the other commands in this folder, which all
                // declare GET.
                return CommandRequestType.POST;
            }
        }

        private readonly CommandParameter[] _commandParameters = new CommandParameter[]
        {
            new CommandParameter()
                {
                    Name = "payload",
                    DefaultValue = null,
                    Description = "Complete xml At2 object (ClipCloudObject or AudioCloudObject)",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Numeric
                }
        };

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return _commandParameters;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        /// <summary>
        /// The parameters dictionary is never read, so the result does not depend on the payload
        /// sent.
        /// </summary>
        public Data.Entities.WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            return Data.Entities.WebAPICommandResult.API_PAYLOAD_ERROR("Not Implemented");
        }
    }
}
