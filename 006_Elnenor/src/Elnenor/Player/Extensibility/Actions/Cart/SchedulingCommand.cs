/*
 * Handles a command by returning an empty display token and a null command path, without reading
 * its arguments. A static constructor resolves one logger through the service locator. A private
 * parser maps a string to a nullable ClipPlaybackAction and returns null.
 */
using System.Collections.Generic;
using Cli;
using Commanding;
using Results;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;

namespace Elnenor.Player.Extensibility.Actions.Cart
{
    class SchedulingCommand : ICommandHandler
    {
        private static readonly ILogger logger;
        private readonly CommandDescriptor[] parameters;

        /// <summary>
        /// Runs once, before the type is first used, so every instance shares the same logger.
        /// </summary>
        static SchedulingCommand()
        {
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(SchedulingCommand));
        }

        public string GetCommandPath()
        {
            return null;
        }

        public string Description { get; }

        public IEnumerable<CommandDescriptor> Parameters { get; }

        /// <summary>
        /// Always returns an empty token; no argument is parsed.
        /// </summary>
        public DisplayToken Execute(Dictionary<string, string> arguments)
        {
            return default(DisplayToken);
        }

        /// <summary>
        /// Returns null for every input string, including empty or null ones.
        /// </summary>
        private ClipPlaybackAction? ParsePlaybackAction(string value)
        {
            return null;
        }
    }
}
