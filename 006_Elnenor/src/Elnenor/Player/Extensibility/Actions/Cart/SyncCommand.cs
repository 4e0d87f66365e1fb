using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Both get-only properties stay null because nothing assigns them; the command path is null
    /// too.
    /// </summary>
    class SyncCommand : ICommandHandler
    {
        private readonly CommandDescriptor[] parameters;

        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Returns an empty token for every input, including an empty dictionary; no argument is read.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
