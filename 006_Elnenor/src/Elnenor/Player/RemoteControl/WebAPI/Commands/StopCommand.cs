/*
 * Serves the POST command at "playback/stop", which takes no parameters and enters a
 * StopPlaybackOperation on the application's dispatcher thread, then reports success.
 */
using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Operations.Playback;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class StopCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get { return "playback/stop"; }
        }

        public string Description
        {
            get { return "Stops the playback"; }
        }

        public CommandRequestType RequestType
        {
            get { return CommandRequestType.POST; }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get { return new List<CommandParameter>(); }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // Resolved on the calling thread and captured by the lambda below.
            IPlayoutOperationManager operationManager = ServiceLocator.GetService<IPlayoutOperationManager>();

            // Dispatcher.Invoke is synchronous: this call blocks until the operation has been
            // entered on the dispatcher thread, so the success reply follows it.
            App.Current.Dispatcher.Invoke(() =>
            {
                operationManager.EnterOperation(new StopPlaybackOperation());
            });

            return WebAPICommandResult.Success();
        }
    }
}
