/*
 * Declares a remote-control command with a static logger and a private list of two required
 * parameters, index and action. The allowed action values come from the ClipPlaybackAction enum. A
 * private helper turns an action name into a nullable enum value, while the public properties stay
 * unassigned and both interface methods return null.
 */
using System;
using System.Collections.Generic;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class SetClipPlaybackAction : IWebAPICommand
    {
        /// <summary>
        /// Resolved once when the type is initialized, so the service locator must already supply
        /// an ILoggerFactory before the class is first used.
        /// </summary>
        private static readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(SetClipPlaybackAction));
        private readonly CommandParameter[] parameters =
        {
            new CommandParameter
            {
                name = "index",
                required = true,
                description = ""
            },
            new CommandParameter
            {
                name = "action",
                required = true,
                description = "",
                allowedValues = Enum.GetNames(typeof(ClipPlaybackAction))
            }
        };

        public string CommandPath { get; }

        public string Description { get; }

        public CommandRequestType RequestType { get; }

        public IEnumerable<CommandParameter> Parameters { get; }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }


        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            return null;
        }

        /// <summary>
        /// Returns null when the name fails to parse, including for null input. This overload is
        /// case-sensitive, and a string of digits also parses, even to a number with no named
        /// member.
        /// </summary>
        private ClipPlaybackAction? ParseClipPlaybackAction(string actionName)
        {
            bool isAction = Enum.TryParse(actionName, out ClipPlaybackAction playbackAction);
            // The cast gives both branches the type ClipPlaybackAction?, which the conditional
            // operator needs to compile.
            return isAction ? playbackAction : (ClipPlaybackAction?)null;
        }
    }
}
