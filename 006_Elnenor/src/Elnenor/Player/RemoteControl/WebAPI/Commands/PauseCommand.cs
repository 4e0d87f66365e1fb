/*
 * Handles the pause GET command, which takes no parameters and skips validation, by calling Pause
 * on the IPlayoutOperationManager resolved from the Unity container. The manager is resolved on
 * the request thread, but the pause itself runs on a background task.
 */
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Operations;
using Elnenor.Player.Shell.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;
using Elnenor.Player.Operations.Playback;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class PauseCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "pause";
            }
        }

        public string Description
        {
            get
            {
                return "Execute the pause command in the current playlist.";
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
            // Success is returned as soon as the task is queued, not when Pause finishes, and an
            // exception thrown by Pause is not seen by this method.
            Task.Factory.StartNew(() =>
            {
                operationManager.Pause();
            });
            return WebAPICommandResult.Success();
        }
    }
}
