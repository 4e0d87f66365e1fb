using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Get-only properties are never assigned here, so callers see null for Description and
    /// Parameters.
    /// </summary>
    class DeleteCommand : ICommandHandler
    {
        private readonly CommandDescriptor[] parameters;

        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Always returns an empty token and ignores every argument, including empty or duplicate-looking
        /// values.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
