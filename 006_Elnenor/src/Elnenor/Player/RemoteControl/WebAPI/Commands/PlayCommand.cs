/*
 * Implements the POST command at path playback/play, which takes no parameters. Running it starts
 * playback through the playout operation manager, which it fetches from the service locator.
 */
using System.Collections.Generic;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations.Playback;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class PlayCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get { return "playback/play"; }
        }

        public string Description
        {
            get { return "Starts the playback"; }
        }

        public CommandRequestType RequestType
        {
            get { return CommandRequestType.POST; }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            // A new empty list is built on each read, so changing one returned list has no effect
            // on later reads.
            get { return new List<CommandParameter>(); }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            // Returns null for any input, even a non-empty dictionary, because nothing here
            // inspects the parameters.
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // The manager is resolved on every call rather than held in a field, and success is
            // returned as soon as Play returns, with no check of the resulting state.
            ServiceLocator.GetService<IPlayoutOperationManager>().Play();
            return WebAPICommandResult.Success();
        }
    }
}
