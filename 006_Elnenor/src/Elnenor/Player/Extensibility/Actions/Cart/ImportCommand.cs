using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Description and Parameters have no setter and no constructor assigns them, so callers always
    /// get null.
    /// </summary>
    class ImportCommand : ICommandHandler
    {
        private readonly CommandDescriptor[] parameters;

        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Always returns an empty token; the arguments dictionary is not read, so empty or missing keys
        /// change nothing.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
