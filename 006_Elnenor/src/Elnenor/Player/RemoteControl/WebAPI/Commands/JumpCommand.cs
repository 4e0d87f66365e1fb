/*
 * Handles the jump GET command, which moves the active playlist to the clip index given in the
 * position key. ValidateParmaters resolves IObjectContext<ActivePlaylist> and checks the index
 * against the playlist's clip count. Execute stores the index as the playlist's CurrentItem and
 * then asks IPlayoutOperationManager to jump on a background task. When no playlist is active,
 * validation passes and Execute returns Success without changing anything.
 */
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Operations;
using Elnenor.Player.Shell.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;
using Elnenor.Player.Operations.Playback;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class JumpCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "jump";
            }
        }

        public string Description
        {
            get
            {
                return "Jumps the current playlist to the specified position.";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        /// <summary>
        /// The only parameter, required and numeric. ValidateParmaters reads the position key
        /// directly rather than consulting this table.
        /// </summary>
        private readonly CommandParameter[] _commandParameters = new CommandParameter[]
        {
            new CommandParameter()
                {
                    DefaultValue = null,
                    Name = "position",
                    Description = "The destination position for the current playlist",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Numeric
                }
        };

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return _commandParameters;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            var errors = new List<ValidationError>();

            var playlistContext = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectContext<ActivePlaylist>>();
            // With no active playlist there is nothing to check against, so the method falls
            // through to return null without reading position.
            if (playlistContext.Value != null)
            {
                int position = 0;
                // A value that is not an integer produces a single format error and returns at
                // once, so the range check below is skipped.
                if (!int.TryParse(parameters["position"], out position))
                {
                    errors.Add(new ValidationError()
                    {
                        Description = "Input string was not in a correct format.",
                        Errors = new Dictionary<string, string>()
                        {
                            { "position", "Wrong value " + parameters["position"] }
                        }
                    });
                    return errors;
                }
                // The accepted range is 0 through Clips.Count inclusive. With 5 clips, 0 to 5
                // pass, while -1 and 6 each return one range error.
                if (position < 0 || position > playlistContext.Value.Clips.Count)
                {
                    errors.Add(new ValidationError()
                    {
                        Description = "Specified position is outside the current playlists range",
                        Errors = new Dictionary<string, string>()
                        {
                            { "position", "Wrong value " + position }
                        }
                    });
                    return errors;
                }
            }
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // This method does no TryParse of its own and relies on the value being an integer.
            int position = int.Parse(parameters["position"]);

            var jumpToByteOffsetCommand = FrameworkContext.Instance.GetUnityContainer().Resolve<IPlayoutOperationManager>();

            var playlistContext = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectContext<ActivePlaylist>>();
            if (playlistContext.Value == null)
            {
                return WebAPICommandResult.Success();
            }
            // CurrentItem is set before the task is started, so the playlist already reports the
            // new index while JumpTo may still be running.
            playlistContext.Value.CurrentItem = position;

            // Success is returned once the task is queued, and an exception from JumpTo is not
            // reported to the caller.
            Task.Factory.StartNew(() =>
            {
                jumpToByteOffsetCommand.JumpTo(position);
            });
            return WebAPICommandResult.Success();
        }
    }
}
