using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Command path, Description and Parameters all stay null, since nothing assigns the
    /// properties.
    /// </summary>
    class TrimCommand : ICommandHandler
    {
        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Returns an empty token for every input; the arguments are never read.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
