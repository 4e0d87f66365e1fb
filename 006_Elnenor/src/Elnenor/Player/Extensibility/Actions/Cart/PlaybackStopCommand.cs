using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// The command path is null, and Description and Parameters stay null because nothing assigns
    /// them.
    /// </summary>
    class PlaybackStopCommand : ICommandHandler
    {
        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Always returns an empty token; the arguments dictionary is ignored.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
