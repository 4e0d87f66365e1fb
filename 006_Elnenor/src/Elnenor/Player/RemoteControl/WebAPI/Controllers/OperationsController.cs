using System.Net.Http;
using System.Web.Http;
using System;
using Elnenor.Player.Services;
using Elnenor.Player.Logging;
using System.Collections.Generic;
using System.Web;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Elnenor.Player.Project;

namespace Elnenor.Player.RemoteControl.WebAPI.Controllers
{
    /// <summary>
    /// This classs implements an ApiController (in C# nomenclature) that can process
    /// the Web API commands backed with commands.
    /// In that way, it can support the commands over HTTP directly.
    /// </summary>
    public class OperationsController : ApiController
    {

        #region - Private Attributes -
        /// <summary>
        /// The logger is created once for the type, so the ILoggerFactory must be registered before
        /// the first controller is built.
        /// </summary>
        private static ILogger log;
        private readonly List<IWebAPICommand> _supportedOperations;
        private readonly IAuthenticationService _authenticationService;
        #endregion

        #region - Private Methods -

        static OperationsController()
        {
            log = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(OperationsController));
        }
        #endregion

        #region - Constructors -
        /// <summary>
        /// The command list is copied once, so each request searches this controller's own
        /// snapshot.
        /// </summary>
        public OperationsController(IEnumerable<IWebAPICommand> supportedOperations, IAuthenticationService authenticationService)
        {
            _supportedOperations = supportedOperations.ToList();
            _authenticationService = authenticationService;
        }
        #endregion

        #region - Public methods -
        /// <summary>
        /// This method is invoked when a POST request includes a formdata content type.
        /// </summary>
        /// <param name="operationName">Operation/Command name.</param>
        /// <returns></returns>
        [Route("api/{*operationName}")]
        [HttpPost]
        public async Task<IHttpActionResult> Process(string operationName)
        {
            // A POST without form data is rejected with 400 before the command is looked up, so an
            // unknown path gets 400 here rather than 404.
            if(Request.Content.IsFormData())   // Only if supported
            {
                return await processRequest(operationName);
            }
            else
            {
                return new JsonWithStatusCodeResult(
                    new OperationResult("Unsupported operation", 
                                        OperationResult.OperationResultCode.OpResultError,
                                        null, 
                                        OperationResult.DataAndMessageFormat.PlainString), 
                    HttpStatusCode.BadRequest, 
                    this);
            }
        }

        /// <summary>
        /// This method is invoked when a GET request is made.
        /// It is supported just for compatibility with basic test tools.
        /// </summary>
        /// <param name="operationName">Operation/Command name.</param>
        /// <returns></returns>

        [Route("api/{*operationName}")]
        [HttpGet]
        public async Task<IHttpActionResult> ProcessGet(string operationName)
        {
            return await processRequest(operationName);
        }
        #endregion

        #region - Private Methods -
        private async Task<IHttpActionResult> processRequest(string operationName)
        {
            // The catch-all route lets slashes through, so "playlist/add" matches the CommandPath
            // "/playlist/add" once its leading '/' is trimmed. The match ignores case.
            IWebAPICommand command = _supportedOperations.FirstOrDefault(x => string.Equals(x.CommandPath.TrimStart('/'), operationName, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                log.DebugFormat("Invalid operation {0}", operationName);
                return new JsonWithStatusCodeResult(
                    new OperationResult("Unsupported operation", 
                                        OperationResult.OperationResultCode.OpResultError,
                                        null, 
                                        OperationResult.DataAndMessageFormat.PlainString), 
                    HttpStatusCode.NotFound,
                    this);

            }

            string strAuthToken = getAuthenticationToken();

            // Names are read in lower case; the commands name theirs in camel case (itemId).
            Dictionary<string, string> parameterList = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The token is stored under "auth" first. A later parameter named "auth" from the
            // query or body then throws on Add.
            if (strAuthToken != null)    // the authentication token is a compulsory parameter to read, if any per client.
            {
                parameterList.Add("auth", strAuthToken);
            }

            // The query is read before the body. Because Dictionary.Add throws on a duplicate key,
            // a name appearing in both, or twice in either, raises ArgumentException, and names
            // differing only in case also collide.
            readQueryParameters(parameterList);
            await readParametersFromFormData(parameterList);

            List<ValidationError> lstValidationErrors = command.ValidateParmaters(parameterList);
            if (lstValidationErrors != null && lstValidationErrors.Any())
            {
                string strErrors = string.Join("; ", lstValidationErrors.ConvertAll(x => x.ErrorText));
                log.DebugFormat("Invalid request: {0}", strErrors);
                return new JsonWithStatusCodeResult(
                    new OperationResult(string.Format("Invalid parameters provided to the API request. {0}", strErrors), 
                    OperationResult.OperationResultCode.OpResultInvalidParameters, 
                    null, 
                    OperationResult.DataAndMessageFormat.PlainString),
                    HttpStatusCode.BadRequest,
                    this);
            }

            // Every non-OK result from Execute is mapped to 403 by getJsonResult.
            return getJsonResult(command.Execute(parameterList));
        }

        /// <summary>
        /// The token is the part after the scheme, so "Bearer abc" gives "abc". It is null when the
        /// header is absent or authentication is not required.
        /// </summary>
        private string getAuthenticationToken()
        {
            // If the flag about not requiring an authentication token is set to true,
            // then we do not have to read the authentication token from the request
            // since all commands have to be executed unauthenticated
            return !_authenticationService.RequireAuthentication ? null : Request.Headers.Authorization?.Parameter;
        }

        private void readQueryParameters(Dictionary<string, string> parameterList)
        {
            parseAndReadUrlEncodedParameters(Request.RequestUri.Query, parameterList);
        }

        private async Task readParametersFromFormData(Dictionary<string, string> parameterList)
        {
            if (Request.Content.IsFormData())   // Parameters in form data (parameters are read from the name-value pair in form data content):
            {
                string strContent = await Request.Content.ReadAsStringAsync();   // Read the Content (name-value pairs) from the HTTP Body
                parseAndReadUrlEncodedParameters(strContent, parameterList);  // and process it.

            }
            else if (Request.Content.IsMimeMultipartContent())  // Parameters in body as plain text/JSON
            {
                await readParametersFromJsonBody(parameterList);
                
            }
        }

        private async Task readParametersFromJsonBody(Dictionary<string, string> parameterList)
        {
            string strContent = await Request.Content.ReadAsStringAsync();

            JObject currentJson = new JObject();
            try
            {
                // When parsing fails, the failure is logged and the empty JObject yields no
                // parameters. The request then continues to validation.
                currentJson = JObject.Parse(strContent);    // We create a JSON from the string            
            }
            catch (Newtonsoft.Json.JsonReaderException objException)
            {
                log.DebugFormat("Error parsing the post parameters as JSON: {0}", objException.Message); // Log the error if any.
            }

            // Only top-level fields are read. A nested object or array is stored as its JSON text.
            foreach (KeyValuePair<string, JToken> objField in currentJson)   // At this moment we just read the top-level params
            {
                // Values are URL-decoded even though they come from JSON, so a '+' or a '%xx'
                // sequence in the text is converted.
                string val = System.Net.WebUtility.UrlDecode(objField.Value.ToString());
                parameterList.Add(objField.Key, val);
            }
        }

        /// <summary>
        /// The method splits on '&amp;' and then at the first '='. Example:
        /// "?unid=a%2Cb&amp;x&amp;k=1=2" gives unid="a,b" and k="1=2", and drops x. Names are
        /// lower-cased but not decoded, while values are decoded.
        /// </summary>
        private void parseAndReadUrlEncodedParameters(string strParameters, Dictionary<string, string> parameterList)
        {
            if (string.IsNullOrEmpty(strParameters))
            {
                return;
            }

            // Remove the initial '?'
            Regex objRegularExpression = new Regex(@"^\?");
            string strQueryString = objRegularExpression.Replace(strParameters, "");

            // read the different "name=value" pairs:
            string[] pairs = strQueryString.Split('&');
            foreach (string pair in pairs)
            {
                if (pair.Contains("="))
                {
                    int index = pair.IndexOf("=");
                    string name = pair.Substring(0, index).ToLower();
                    string val = System.Net.WebUtility.UrlDecode(pair.Substring(index + 1));
                    parameterList.Add(name, val);
                }
            }
        }

        private JsonWithStatusCodeResult getJsonResult(OperationResult opResult)
        {
            // Any result code other than OpResultOK, including invalid parameters, is reported as
            // 403.
            HttpStatusCode statusCode = HttpStatusCode.Forbidden;
            if (opResult.ResultCode == OperationResult.OperationResultCode.OpResultOK)
            {
                statusCode = HttpStatusCode.OK;
            }
            return new JsonWithStatusCodeResult(opResult, statusCode, this);
        }
        #endregion
    }
}
