/*
 * Web API command with a path, description, request type and parameters, plus parameter validation
 * that returns a list of errors and execution that returns a result.
 */
using System.Collections.Generic;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI
{
	public interface IWebAPICommand
	{
		string CommandPath { get; }

		string Description { get; }

		CommandRequestType RequestType { get; }

		IEnumerable<CommandParameter> Parameters { get; }

		List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters);

		WebAPICommandResult Execute(Dictionary<string, string> parameters);
	}
}
