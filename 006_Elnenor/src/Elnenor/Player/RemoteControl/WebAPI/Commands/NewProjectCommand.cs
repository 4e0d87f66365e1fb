/*
 * Handles the new-project GET command by running the operation registered in IOperationManager
 * under the name New Project. It takes no parameters, skips validation, and runs the operation
 * synchronously with this command passed as sender.
 */
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Operations;
using Elnenor.Player.Shell.Core;
using Unity;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class NewProjectCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "new-project";
            }
        }

        public string Description
        {
            get
            {
                return "[At2 compliance] New project command. TBD.";
            }
        }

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
                return null;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            var cmdRepository = FrameworkContext.Instance.GetUnityContainer().Resolve<IOperationManager>();
            // The lookup uses the literal name, which must match the name the operation is
            // registered under.
            var command = cmdRepository.GetOperation("New Project");
            command.Run(new Dictionary<string, object> { { "sender", this } });
            // Reached only after Run returns, so Success follows the operation rather than a
            // background task.
            return WebAPICommandResult.Success();
        }
    }
}
