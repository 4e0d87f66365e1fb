using Operations;
using Cli;
using System.Collections.Generic;
using Results;
using Commanding;

namespace Operations
{
    internal class ExportCommand : ICommandHandler
    {
        /// <summary>
        /// Both this and ImportCommand register under the same command path "Service".
        /// </summary>
        public string GetCommandPath() => "Service";
        public string Description { get; }
        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Returns an empty token for every argument set, so callers get no display token.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments) => default(DisplayToken);
    }
}
