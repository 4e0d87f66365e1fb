using System.Collections.Generic;
using Cli;
using Commanding;
using Results;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    /// <summary>
    /// Get-only properties with no assignment, so Description and Parameters both read null for the
    /// life of the handler.
    /// </summary>
    class AnalysisCommand : ICommandHandler
    {
        private readonly double[] levels;
        private readonly CommandDescriptor[] parameters;

        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Always returns an empty token; the arguments and the levels field are not read here.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }
    }
}
