using System.Net;
using System.Text;

namespace Elnenor.Player.RemoteControl.WebAPI.Server
{
    /// <summary>
    ///     A <see cref="RequestResult" /> that returns a text.
    /// </summary>
    public class TextResult : RequestResult
    {
        /// <summary>
        /// Fixed at construction; each result writes the same status, type and text every time it
        /// is executed.
        /// </summary>
        private readonly int statusCode;
        private readonly string contentType;
        private readonly string textData;

        private readonly Encoding encoding;

        /// <summary>
        ///     Create a <see cref="TextResult" />.
        /// </summary>
        /// <param name="textData">Text data for the response.</param>
        /// <param name="statusCode">HTTP status code for the response.</param>
        /// <param name="contentType">Content type of text data.</param>
        public TextResult(string textData, int statusCode = (int)HttpStatusCode.OK, string contentType = "text/plain")
            : this(textData, Encoding.UTF8, statusCode, contentType)
        {
        }

        /// <summary>
        ///     Create a <see cref="TextResult" />.
        /// </summary>
        /// <param name="textData">Text data for the response.</param>
        /// <param name="encoding">Text encoding.</param>
        /// <param name="statusCode">HTTP status code for the response.</param>
        /// <param name="contentType">Content type of text data.</param>
        public TextResult(string textData, Encoding encoding, int statusCode = (int)HttpStatusCode.OK, string contentType = "text/plain")
        {
            this.textData = textData;
            this.encoding = encoding;
            this.statusCode = statusCode;
            this.contentType = contentType;
        }

        internal override void Execute(RequestContext context)
        {
            // Content type and status code go first because they are response headers and cannot
            // change once body bytes are written.
            context.SetContentType(contentType);
            context.Response.RequestContext.Response.StatusCode = statusCode;

            // A null text is written as an empty body, so the response still carries a zero-length
            // content of the given type.
            byte[] buffer = encoding.GetBytes(textData ?? string.Empty);

            // Headers are set from the encoded byte count, not the character count, and must be
            // sent before the body is written to the output stream.
            context.Response.AdjustResponseHeaders(buffer.Length);

            context.Response.RequestContext.Response.OutputStream.Write(buffer, 0, buffer.Length);
            context.Response.RequestContext.Response.Close();
        }
    }
}
