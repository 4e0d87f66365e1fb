/*
 * Handles the next-frame GET command, which takes no parameters and skips validation, by calling
 * ForwardFrame on the IPlayoutOperationManager resolved from the Unity container. The manager is
 * resolved on the request thread, but the frame step runs on a background task.
 */
using Elnenor.Player.Shell.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnenor.Player.Data.Entities;
using Unity;
using Elnenor.Player.Operations.Playback;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class NextFrameCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "next-frame";
            }
        }

        public string Description
        {
            get
            {
                return "Jumps forward a frame in the current playlist.";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            var operationManager = FrameworkContext.Instance.GetUnityContainer().Resolve<IPlayoutOperationManager>();
            // Success is returned as soon as the task is queued, not when ForwardFrame finishes,
            // and an exception thrown by ForwardFrame is not seen by this method.
            Task.Factory.StartNew(() =>
            {
                operationManager.ForwardFrame();
            });

            return WebAPICommandResult.Success();
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return null;
            }
        }
    }
}
