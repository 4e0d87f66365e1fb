/*
 * Carries a Web API command's outcome as a code, a message and data, and turns it into the
 * OperationResult the controller returns. The factory methods each pick one code, and the implicit
 * conversion maps those codes onto OperationResult's smaller set, always marked as JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Elnenor.Player.RemoteControl.WebAPI;

namespace Elnenor.Player.Data.Entities
{
    /// <summary>
    /// The library items a command moves to the playlist, by their MAM ids.
    /// </summary>
    public class AddItem
    {
        public bool MoveLibraryItem { get; set; }

        public List<string> ItemsUnids { get; set; }
    }

    /// <summary>
    /// What a Web API command returns.
    /// </summary>
    public enum WebAPICommandResultCode
    {
        CommandResultOK,
        CommandResultInvalidParameters,
        CommandResultPayloadError,
        CommandResultLogicError
    }

    /// <summary>
    /// The result of a Web API command, free of HTTP: a code, a message and the data. The
    /// controller hands it on as an OperationResult.
    /// </summary>
    public class WebAPICommandResult
    {
        public WebAPICommandResult(string message, WebAPICommandResultCode code, object data = null)
        {
            Message = message;
            Code = code;
            Data = data;
        }

        public string Message { get; private set; }

        public WebAPICommandResultCode Code { get; private set; }

        public object Data { get; private set; }

        public static WebAPICommandResult Success(object data = null)
        {
            // A success carries no message, only the optional data.
            return new WebAPICommandResult(null, WebAPICommandResultCode.CommandResultOK, data);
        }

        public static WebAPICommandResult WithResult(object data)
        {
            return Success(data);
        }

        public static WebAPICommandResult ValidationError(List<ValidationError> errors)
        {
            // The message joins each error's text with "; ": errors with texts "a" and "b" give
            // "a; b", and an empty list gives an empty message. The list itself travels on as Data
            // so clients can read each error.
            return new WebAPICommandResult(string.Join("; ", errors.Select(error => error.ErrorText)), WebAPICommandResultCode.CommandResultInvalidParameters, errors);
        }

        public static WebAPICommandResult API_PAYLOAD_ERROR(string message)
        {
            return new WebAPICommandResult(message, WebAPICommandResultCode.CommandResultPayloadError);
        }

        public static WebAPICommandResult API_LOGIC_ERROR(string message)
        {
            return new WebAPICommandResult(message, WebAPICommandResultCode.CommandResultLogicError);
        }

        public static implicit operator OperationResult(WebAPICommandResult result)
        {
            // Only OK and InvalidParameters keep a code of their own. PayloadError and LogicError
            // both fall through to OpResultError, so for example API_LOGIC_ERROR("x") arrives as
            // OpResultError with message "x" and no data.
            var code = result.Code == WebAPICommandResultCode.CommandResultOK ? OperationResult.OperationResultCode.OpResultOK
                : result.Code == WebAPICommandResultCode.CommandResultInvalidParameters ? OperationResult.OperationResultCode.OpResultInvalidParameters
                : OperationResult.OperationResultCode.OpResultError;
            return new OperationResult(result.Message, code, result.Data, OperationResult.DataAndMessageFormat.Json);
        }
    }
}
