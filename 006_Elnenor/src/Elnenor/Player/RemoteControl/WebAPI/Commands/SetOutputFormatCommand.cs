/*
 * Serves the POST command at "format/set", which takes a required "format" string and runs a
 * SetOutputFormatOperation through the playout operation manager found in the service locator.
 * After EnterOperation returns, the operation's Success flag decides the reply: on failure its
 * ErrorMessage comes back as a validation error on the "format" field, otherwise a plain success.
 * Input checking before Execute does nothing.
 */
using System;
using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Operations.Playback;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SetOutputFormatCommand : IWebAPICommand
    {
        /// <summary>
        /// A single shared array backs Parameters, so each call returns the same instance.
        /// </summary>
        private readonly CommandParameter[] _parameters = 
        {
            new CommandParameter
            {
                Name = "format",
                Required = true,
                Type = CommandParameter.PrimitiveType.String,
                Description = "One of the values returned by the list-formats command"
            }
        };

        public string CommandPath
        {
            get { return "format/set"; }
        }

        public string Description
        {
            get { return "Changes the output format"; }
        }

        public CommandRequestType RequestType
        {
            get { return CommandRequestType.POST; }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get { return _parameters; }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            // Returns null rather than an empty list; the only check on the format happens inside
            // Execute.
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // The indexer throws KeyNotFoundException when "format" is absent, before any
            // operation is created.
            string format = parameters["format"];

            var outputFormatOperation = new SetOutputFormatOperation();
            outputFormatOperation.FormatName = format;

            ServiceLocator.GetService<IPlayoutOperationManager>().EnterOperation(outputFormatOperation);

            var validationErrors = new List<ValidationError>();

            // Success is read right after EnterOperation returns, so the reply reflects whatever
            // state the operation holds at that moment.
            if (!outputFormatOperation.Success)
            {
                validationErrors.Add(new ValidationError
                {
                    Field = "format",
                    Value = format,
                    Message = outputFormatOperation.ErrorMessage
                });

                return WebAPICommandResult.ValidationError(validationErrors);
            }

            return WebAPICommandResult.Success();
        }

    }
}
