using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Elnenor.Player.Services;
using Newtonsoft.Json;
using Elnenor.Player.Logging;
using System.Net.Http.Headers;
using Elnenor.Player.Project;

namespace Elnenor.Player.RemoteControl.WebAPI.Controllers
{
    /// <summary>
    /// This class implements an ActionResult, to encapsulate the result of an HTTP request
    /// (which in turn will be used by the standard technology to create an HTTP Response.)
    /// That way, the execute method of the commands can be completely oblivious to the
    /// details of HTTP.
    /// </summary>
    public class JsonWithStatusCodeResult : IHttpActionResult
    {
        private readonly object data;
        private readonly HttpStatusCode statusCode;
        private readonly ApiController apiController;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        /// <param name="statusCode"></param>
        /// <param name="apiController"></param>
        public JsonWithStatusCodeResult(object data, HttpStatusCode statusCode,ApiController apiController)
        {
            this.data = data;
            this.statusCode = statusCode;
            this.apiController = apiController;
        }

        /// <summary>
        /// The status code is set independently of the payload, so an error result can still carry
        /// a full JSON body.
        /// </summary>
        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = new HttpResponseMessage(statusCode);
            // The token only prevents serialization from starting if it is already cancelled. Once
            // started, serialization runs to the end.
            response.Content = new StringContent(await Task.Run<string>(getSerializedContent, cancellationToken), Encoding.UTF8, "application/json");
            return response;
        }

        #region - Utils -
        private string getSerializedContent()
        {
            // Properties whose value is null are left out of the JSON instead of being written as
            // null.
            return JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                NullValueHandling = NullValueHandling.Ignore
            }); 
        }
        #endregion
    }
}
