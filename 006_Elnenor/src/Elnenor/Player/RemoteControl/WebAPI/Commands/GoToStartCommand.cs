/*
 * Handles the go-to-start GET command, which takes no parameters and skips validation, by calling
 * GoToStart on the IPlayoutOperationManager resolved from the Unity container. The manager is
 * resolved on the request thread, but the call itself runs on a background task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnenor.Player.Operations;
using Elnenor.Player.Shell.Core;
using Elnenor.Player.Data.Entities;
using Unity;
using Elnenor.Player.Operations.Playback;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class GoToStartCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "go-to-start";
            }
        }

        public string Description
        {
            get
            {
                return "Go to start";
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
            var operationManager = FrameworkContext.Instance.GetUnityContainer().Resolve<IPlayoutOperationManager>();
            // Success is returned as soon as the task is queued, not when GoToStart finishes, and
            // an exception thrown by GoToStart is not seen by this method.
            Task.Factory.StartNew(() =>
            {
                operationManager.GoToStart();
            });
            return WebAPICommandResult.Success();
        }
    }
}
