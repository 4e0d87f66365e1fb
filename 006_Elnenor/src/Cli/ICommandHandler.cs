/*
 * Command handler contract: a path, description, parameter descriptors, and execution over
 * name-to-value string parameters that yields a DisplayToken.
 */
using System.Collections.Generic;
using Commanding;
using Results;

namespace Cli
{
	internal interface ICommandHandler
	{
		string GetCommandPath();

		string Description { get; }

		IEnumerable<CommandDescriptor> Parameters { get; }

		DisplayToken Execute(Dictionary<string, string> parameters);
	}
}
