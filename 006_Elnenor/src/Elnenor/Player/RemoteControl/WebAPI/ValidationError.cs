namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// Provides info about a validation error.
    /// </summary>
    public struct ValidationError
    {
        /// <summary>
        /// Gets the name of the parameter which is incorrect.
        /// </summary>
        public string ParameterName { get; private set; }
        /// <summary>
        /// Gets a human-readable message describing the validation error.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Initializes a new instance with the specified data.
        /// </summary>
        /// <param name="name">The name of the parameter which is incorrect.</param>
        /// <param name="message">A human-readable message describing the validation error.</param>
        public ValidationError(string name, string message)
        {
            this.ParameterName = name;
            this.Message = message;
        }
    }
}
