/*
 * Handles the move-clip GET command, which moves a clip to a new position through
 * IPlayoutOperationManager. Execute looks the clip up by itemId through IClipProvider and passes
 * the clip's ID with the parsed position to MoveClip. It returns Success only when MoveClip
 * returns true. Unlike go-to-end or pause, the move runs on the request thread, so the response
 * reflects its outcome.
 */
using Elnenor.Player.Data.Services;
using Elnenor.Player.Operations;
using Elnenor.Player.Operations.Playback;
using Items;
using Elnenor.Player.Shell.Core;
using Unity;
using System;
using System.Collections.Generic;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class MoveClipCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "move-clip";
            }
        }

        public string Description
        {
            get
            {
                return "Moves the clip that contains the itemId specified to the position indicated.";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        private readonly CommandParameter[] _commandParameters = new CommandParameter[]
        {
            new CommandParameter()
            {
                Name = "itemId",
                DefaultValue = null,
                Description = "Clip item unique identifier",
                IsOptional = false,
                Type = CommandParameter.ParameterType.Text
            },
            new CommandParameter()
            {
                Name = "position",
                DefaultValue = "0",
                Description = "Position to move the clip to (0-index)",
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

        /// <summary>
        /// No checks are made here, so missing or malformed keys reach Execute unchanged.
        /// </summary>
        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public Data.Entities.WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // itemId is used for the lookup and appears in every error text this method returns.
            string itemId = parameters["itemId"];

            IYellowDBService dataAccessService = FrameworkContext.Instance.GetUnityContainer().Resolve<IYellowDBService>();
            IClipProvider clipService = FrameworkContext.Instance.GetUnityContainer().Resolve<IClipProvider>();

            string playlist_id;
            // A clip that is not found is not guarded against, so its ID would throw on a
            // null clip.
            PlaylistClip clip = clipService.GetClip(itemId, out playlist_id);

            // MoveClip receives the looked-up clip's ID rather than the itemId sent in the
            // request.
            string mosID = clip.ID;
            int position;
            // A value that is not an integer falls back to 1, so position=abc moves to 1 and
            // position=3 moves to 3. No range check is made here.
            if (!int.TryParse(parameters["position"], out position))
            {
                position = 1;
            }

            var moveCommand = FrameworkContext.Instance.GetUnityContainer().Resolve<IPlayoutOperationManager>();
            try
            {
                // A false return from MoveClip (the clip could not be moved there) is reported as an
                // error below, as an exception is.
                if (moveCommand.MoveClip(mosID, position))
                {
                    return Data.Entities.WebAPICommandResult.Success();
                }
            }
            catch (Exception ex)
            {
                // An exception's message is passed through in the result text, while the
                // false-return result below names the target position instead.
                return Data.Entities.WebAPICommandResult.API_LOGIC_ERROR("Error trying to move clip '" + itemId + "'. Detailed error message: " + ex.Message);
            }
            return Data.Entities.WebAPICommandResult.API_LOGIC_ERROR("Error trying to move clip '" + itemId + "' to position " + position + ".");
        }
    }
}
