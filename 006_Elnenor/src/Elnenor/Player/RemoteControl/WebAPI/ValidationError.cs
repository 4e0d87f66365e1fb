using System.Collections.Generic;
using System.Linq;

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
        public string ParameterName { get; set; }
        /// <summary>
        /// Gets a human-readable message describing the validation error.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The field (parameter) at fault and the value it had.
        /// </summary>
        public string Field
        {
            // Field uses the same storage as ParameterName, so setting either changes both.
            get { return ParameterName; }
            set { ParameterName = value; }
        }

        public string Value { get; set; }

        /// <summary>
        /// What is wrong with the request as a whole, with the message for each parameter at fault.
        /// </summary>
        public string Description { get; set; }

        public Dictionary<string, string> Errors { get; set; }

        /// <summary>
        /// The error as one line: description, message, and each parameter's error.
        /// </summary>
        public string ErrorText
        {
            get
            {
                // The order is Description, Message, "name: value" (only when both are set), then
                // each Errors entry. Null or empty parts are dropped and the rest are joined with
                // single spaces. For ("volume", "Missing mandatory parameter 'volume'") with
                // nothing else set, the text is just the message.
                var parts = new List<string> { Description, Message };
                if (ParameterName != null && Value != null)
                    parts.Add(ParameterName + ": " + Value);
                if (Errors != null)
                    parts.AddRange(Errors.Select(error => error.Key + ": " + error.Value));
                return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
            }
        }

        /// <summary>
        /// Initializes a new instance with the specified data.
        /// </summary>
        /// <param name="name">The name of the parameter which is incorrect.</param>
        /// <param name="message">A human-readable message describing the validation error.</param>
        public ValidationError(string name, string message)
            : this()
        {
            // this() zero-fills the struct so the property setters may run; Value, Description and
            // Errors start null.
            this.ParameterName = name;
            this.Message = message;
        }
    }
}
