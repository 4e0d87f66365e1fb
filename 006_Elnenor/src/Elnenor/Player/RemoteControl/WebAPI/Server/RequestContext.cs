using System.Net;

namespace Elnenor.Player.RemoteControl.WebAPI.Server
{
    /// <summary>
    /// Handles one request of the web server and returns its result; null ends as a 404.
    /// </summary>
    public delegate RequestResult RequestHandler(RequestContext context);

    /// <summary>
    /// One request of the web server with its response.
    /// </summary>
    public class RequestContext
    {
        public RequestContext(HttpListenerContext listenerContext)
        {
            Request = listenerContext.Request;
            Response = new RequestResponse(listenerContext);
        }

        public string Method
        {
            get { return Request.HttpMethod; }
        }

        public HttpListenerRequest Request { get; private set; }

        public RequestResponse Response { get; private set; }

        public void SetContentType(string contentType)
        {
            Response.RequestContext.Response.ContentType = contentType;
        }
    }

    /// <summary>
    /// The response of a request; RequestContext is the listener's context it belongs to.
    /// </summary>
    public class RequestResponse
    {
        public RequestResponse(HttpListenerContext requestContext)
        {
            RequestContext = requestContext;
        }

        public HttpListenerContext RequestContext { get; private set; }

        public void AddHeader(string name, string value)
        {
            RequestContext.Response.AddHeader(name, value);
        }

        public void AdjustResponseHeaders(int contentLength)
        {
            RequestContext.Response.ContentLength64 = contentLength;
        }
    }

    /// <summary>
    /// A result without a body: only the status code is sent.
    /// </summary>
    public class RequestResult
    {
        private readonly int statusCode;

        protected RequestResult()
        {
            statusCode = (int)HttpStatusCode.OK;
        }

        public RequestResult(int statusCode)
        {
            this.statusCode = statusCode;
        }

        internal virtual void Execute(RequestContext context)
        {
            context.Response.RequestContext.Response.StatusCode = statusCode;
            context.Response.RequestContext.Response.Close();
        }
    }

    /// <summary>
    /// Where the web server listens, for other parts of the program.
    /// </summary>
    public static class RestApi
    {
        public static string ServerHost { get; set; }

        public static int ServerPort { get; set; }
    }
}
