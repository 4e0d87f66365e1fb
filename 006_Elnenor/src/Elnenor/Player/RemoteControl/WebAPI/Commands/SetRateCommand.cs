/*
 * Serves the POST command at "playback/set-rate": it parses the "rate" text as a double, rejects
 * any value not in a fixed list of rates with a validation error, and otherwise enters a
 * ShiftClipPlaybackOperation for that rate through the playout operation manager. Input checking
 * before Execute does nothing, so every check lives in Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.Operations.Playback;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SetRateCommand : IWebAPICommand
    {
        /// <summary>
        /// Static, so it is fetched from the logger factory once for the class rather than per
        /// command instance.
        /// </summary>
        private static readonly ILogger _logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(SetClipPlaybackAction));

        /// <summary>
        /// Forward rates double from 1 to 128 and reverse rates run from -0.25 to -64; zero is not
        /// listed, so a rate of 0 is always rejected.
        /// </summary>
        private readonly double[] ValidRates = { 1.0, 2.0, 4.0, 8.0, 16.0, 32.0, 64.0, 128.0, -0.25, -0.5, -1.0, -2.0, -4.0, -8.0, -16.0, -32.0, -64.0 };

        private readonly CommandParameter[] _parameters = 
        {
            new CommandParameter
            {
                Name = "rate",
                Required = true,
                Type = CommandParameter.PrimitiveType.Number,
                Description = "the playback rate"
            }
        };

        public string CommandPath
        {
            get { return "playback/set-rate"; }
        }

        public string Description
        {
            get { return "Sets the playback rate"; }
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
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // Double.Parse uses the invariant culture and throws on a missing key or unparsable
            // text, so such input never reaches the rate check.
            double rate = Double.Parse(parameters["rate"], CultureInfo.InvariantCulture);

            // Array.IndexOf compares doubles by exact equality: "2" and "2.0" both parse to 2.0
            // and pass, while "2.5" or "3" give -1 and are rejected.
            if (Array.IndexOf(ValidRates, rate) == -1)
            {
                // The interpolated strings format the rate with the current culture, unlike the
                // invariant-culture parse, so -0.25 may show as "-0,25" on some systems.
                return WebAPICommandResult.ValidationError(new List<ValidationError>
                {
                    new ValidationError
                    {
                        Field = "rate",
                        Message = $"{rate} is not a valid playback rate",
                        Value = $"{rate}"
                    }
                });
            }

            // The rate goes to the operation unchanged, and success is returned without reading
            // any result from the operation.
            ServiceLocator.GetService<IPlayoutOperationManager>().EnterOperation(new ShiftClipPlaybackOperation(rate));
            return WebAPICommandResult.Success();
        }
    }
}
