namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// Holds info about an operation.
    /// </summary>
    public struct OperationResult
    {
        /// <summary>
        /// What became of the operation, as the HTTP controller reports it.
        /// </summary>
        public enum OperationResultCode
        {
            /// <summary>
            /// This is the zero member. A default(OperationResult) skips both constructors, so it
            /// reads OpResultOK and Format PlainString while StatusCode is 0 and IsSucceeded is
            /// false.
            /// </summary>
            OpResultOK,
            OpResultError,
            OpResultInvalidParameters
        }

        /// <summary>
        /// Whether the message and data are plain text or JSON.
        /// </summary>
        public enum DataAndMessageFormat
        {
            PlainString,
            Json
        }

        public OperationResultCode ResultCode { get; private set; }

        public DataAndMessageFormat Format { get; private set; }

        /// <summary>
        /// Tells if the operation has been completed successfully.
        /// </summary>
        public bool IsSucceeded { get; private set; }

        /// <summary>
        /// A status code telling about what happen with the request.
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// A message telling about what happen with the request.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Data related to the request.
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Initializes a new instance with the specified data.
        /// </summary>
        /// <param name="data">Data related to the request.</param>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="isSucceeded">Tells if the operation has been completed successfully.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        public OperationResult(object data = null, string message = null, bool isSucceeded = true, int statusCode = 200)
        {
            // ResultCode follows only isSucceeded, so any failure built here is OpResultError
            // whatever its status code. Format is always Json.
            this.IsSucceeded = isSucceeded;
            this.Data = data;
            this.Message = message;
            this.StatusCode = statusCode;
            this.ResultCode = isSucceeded ? OperationResultCode.OpResultOK : OperationResultCode.OpResultError;
            this.Format = DataAndMessageFormat.Json;
        }

        /// <summary>
        /// Initializes a new instance with the result code the controller reports; the status code
        /// follows it (200, 400 for invalid parameters, else 500).
        /// </summary>
        public OperationResult(string message, OperationResultCode resultCode, object data, DataAndMessageFormat format)
            : this(data, message, resultCode == OperationResultCode.OpResultOK,
                  resultCode == OperationResultCode.OpResultOK ? 200 : resultCode == OperationResultCode.OpResultInvalidParameters ? 400 : 500)
        {
            // The chained call sets every field first; these lines then replace the derived
            // ResultCode and the Json format with the caller's values. For example,
            // OpResultInvalidParameters gives IsSucceeded false, StatusCode 400 and ResultCode
            // OpResultInvalidParameters.
            this.ResultCode = resultCode;
            this.Format = format;
        }

        /// <summary>
        /// Gets a new instance with values for a successfull request.
        /// </summary>
        /// <param name="data">Data related to the request.</param>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult Success(object data = null, string message = null)
        {
            return new OperationResult(data, message, true, 200);
        }

        /// <summary>
        /// Gets a new instance with values for a not found request.
        /// </summary>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult NotFound(string message = null, int statusCode = 404)
        {
            // Any statusCode may be passed, even a 2xx one; IsSucceeded stays false and ResultCode
            // stays OpResultError.
            return new OperationResult(null, message, false, statusCode);
        }

        /// <summary>
        /// Gets a new instance with values for a not implemented request.
        /// </summary>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult NotImplemented(string message = null, int statusCode = 501)
        {
            return new OperationResult(null, message, false, statusCode);
        }

        /// <summary>
        /// Gets a new instance with values for a bad request.
        /// </summary>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult BadRequest(string message = null, int statusCode = 400)
        {
            // This reports OpResultError, not OpResultInvalidParameters; only the four-argument
            // constructor sets that code.
            return new OperationResult(null, message, false, statusCode);
        }

        /// <summary>
        /// Gets a new instance with values for a server error request.
        /// </summary>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult ServerError(string message = null, int statusCode = 500)
        {
            return new OperationResult(null, message, false, statusCode);
        }

        /// <summary>
        /// Gets a new instance with values for an unauthorized request.
        /// </summary>
        /// <param name="message">A message telling about what happen with the request.</param>
        /// <param name="statusCode">A status code telling about what happen with the request.</param>
        /// <returns>A new <see cref="OperationResult"/> struct.</returns>
        public static OperationResult Unauthorized(string message = null, int statusCode = 401)
        {
            return new OperationResult(null, message, false, statusCode);
        }
    }
}
