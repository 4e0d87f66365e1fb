using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Get-only and never assigned, so Description and Parameters both read null for the life of
    /// the handler.
    /// </summary>
    class ExportCommand : ICommandHandler
    {
        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Ignores the named arguments and always returns an empty token, whatever keys or values arrive.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
