/*
 * Handles the add-to-playlist web API path: it declares the parameters it accepts, checks that the
 * required ones are present, and builds a result message. The controller in this document calls
 * ValidateParmaters and calls Execute only when no errors come back. Execute returns OK early when
 * a rundown id arrives with a target or transpose queue id. Otherwise it splits the
 * comma-separated unid value into an AddItem and echoes the ids in the reply.
 */
using System.Collections.Generic;
using System.Linq;
using Elnenor.Player.Services;
using System;
using System.Net.Sockets;
using System.IO;
using Newtonsoft.Json.Linq;
using Elnenor.Player.Logging;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using Elnenor.Forms;
using Elnenor.Player.Project;
using Elnenor.Player.RemoteControl.WebAPI.Hubs;
using Elnenor.Player.Engine.Playlist;
using Microsoft.AspNet.SignalR;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    /// <summary>
    /// This command adds a clip to a playlist or a new queue on the playlist
    /// depending on one of the parameters.
    /// </summary>
    public class AddClipCommand : IWebAPICommand
    {
        #region - Private Attributes -
        /// <summary>
        /// Only "unid" and "folder" are passed true for the third argument. ValidateParmaters
        /// checks presence only for parameters whose Requirement is RequiredParameter.
        /// </summary>
        private readonly CommandParameter[] _parameters = new[]
        {

            new CommandParameter("unid", CommandParameterFormat.String, true,"MAM unique file id, ssed to move an item from the MAM to the playlist / queue"),
            new CommandParameter("rid", CommandParameterFormat.String, false,"Rundown id, in case of Edit the existing rundown is assigned."),
            new CommandParameter("folder", CommandParameterFormat.String, true,"The library folder id, when unid parameter is present (move from MAM to Playout)"),
            new CommandParameter("from_qid", CommandParameterFormat.String, false,"The q id of the Library item from where is the MOVE  triggered"),
            new CommandParameter("to_qid", CommandParameterFormat.String, false,"The q id where the item is moved after being dragged from the Library"),
            new CommandParameter("transpose_qid", CommandParameterFormat.String, false,"The q id where the item has to be added, inTransposingMode")
        };
        #endregion

        /// <summary>
        /// Command Path
        /// </summary>
        public string CommandPath => "/playlist/add";

        /// <summary>
        /// Description
        /// </summary>
        public string Description => "Adds one or more clips to an existing playlist, or a new one";

        /// <summary>
        /// Request Type
        /// </summary>
        public CommandRequestType RequestType => CommandRequestType.CommandPost;

        /// <summary>
        /// Parameters
        /// </summary>
        public IEnumerable<CommandParameter> Parameters => _parameters;

        /// <summary>
        /// Clips validation
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            List<ValidationError> errorList = new List<ValidationError>();

            // Only the names are compared against the request keys, so a required parameter sent
            // with an empty value still passes. Errors are appended to errorList, and an empty
            // list means the request is valid.
            CommandParameter.ValidateCommandParameters((from P in Parameters              // validates all parameters
                                                        where P.Requirement == CommandParameterRequirement.RequiredParameter
                                                        select P.Name).ToList(),
                                                       parameters.Keys.ToList(),
                                                       errorList);
            return errorList;
        }

        /// <summary>
        /// Clips Execution
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            // TryGetValue leaves the variable null when the key is absent, so the IsNullOrEmpty
            // checks below treat a missing parameter and an empty one alike.
            parameters.TryGetValue("rid", out string rundownId);
            parameters.TryGetValue("to_qid", out string toQid);
            parameters.TryGetValue("transpose_qid", out string transposeQid);

            // For example, rid=R1 with to_qid=Q2, or rid=R1 with transpose_qid=Q3, returns
            // "Existing Rundown" before unid is ever read.
            if (!string.IsNullOrEmpty(rundownId) && !string.IsNullOrEmpty(toQid))
                return new WebAPICommandResult("Existing Rundown", WebAPICommandResultCode.CommandResultOK);
            else if(!string.IsNullOrEmpty(rundownId) && !string.IsNullOrEmpty(transposeQid))
                return new WebAPICommandResult("Existing Rundown", WebAPICommandResultCode.CommandResultOK);

            #region - Prepare the AddItem -

            // The indexer throws if "unid" is absent, so this relies on validation having run
            // first. Split keeps empty pieces, so "a,,b" yields three entries.
            AddItem objAddItem = new AddItem() {
                MoveLibraryItem = false,
                ItemsUnids = parameters["unid"].Split(',').ToList(),
            };

            #endregion

            // For example, unid "x1" gives "Move item x1 to the playlist", and "a,b" gives "Move
            // items a, b to the playlist".
            return new WebAPICommandResult(string.Format(@"Move item{0} {1} to the playlist",
                                                        objAddItem.ItemsUnids.Count > 1 ? "s" : ""
                                                        , string.Join(", ", objAddItem.ItemsUnids)), WebAPICommandResultCode.CommandResultOK);
        }
    }
}
