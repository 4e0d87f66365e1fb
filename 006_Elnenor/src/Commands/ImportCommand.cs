/*
 * Implements ICommandHandler with the fixed command path "Service"; Execute ignores its arguments
 * and returns default(DisplayToken).
 */
using Cli;
using Commanding;
using Results;
using System.Collections.Generic;

namespace Commands
{
    internal class ImportCommand : ICommandHandler
    {
        public string GetCommandPath() => "Service";
        /// <summary>
        /// Get-only with no initializer, so Description and Parameters keep their default values.
        /// </summary>
        public string Description { get; }
        public IEnumerable<CommandDescriptor> Parameters { get; }

        public DisplayToken Execute(Dictionary<string, string> arguments) => default(DisplayToken);
    }
}
