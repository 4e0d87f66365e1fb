using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// How a parameter's text is read.
    /// </summary>
    public enum CommandParameterFormat
    {
        /// <summary>
        /// String is the zero member, so a parameter built without a format reads as String.
        /// </summary>
        String,
        Number
    }

    public enum CommandParameterRequirement
    {
        RequiredParameter,
        OptionalParameter
    }

    /// <summary>
    /// The lower-case and alias properties share storage with Name, IsRequired, Description and
    /// AllowedValues. They are JsonIgnore'd, so serialized output carries each value only once.
    /// </summary>
    public struct CommandParameter
    {
        /// <summary>
        /// The name of the parameter in the HTTP request.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Tells if this parameter must be included in HTTP requests.
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// Provides a short description of this parameter.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// How the parameter's text is read; the commands name it as a ParameterType or a
        /// PrimitiveType.
        /// </summary>
        public CommandParameterFormat Type { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// The values the parameter takes, when it takes only some.
        /// </summary>
        public string[] AllowedValues { get; set; }

        /// <summary>
        /// Setting IsOptional sets IsRequired to the opposite value.
        /// </summary>
        [JsonIgnore]
        public bool IsOptional
        {
            get { return !IsRequired; }
            set { IsRequired = !value; }
        }

        [JsonIgnore]
        public bool Required
        {
            get { return IsRequired; }
            set { IsRequired = value; }
        }

        [JsonIgnore]
        public CommandParameterRequirement Requirement
        {
            get { return IsRequired ? CommandParameterRequirement.RequiredParameter : CommandParameterRequirement.OptionalParameter; }
        }

        [JsonIgnore]
        public string name
        {
            get { return Name; }
            set { Name = value; }
        }

        [JsonIgnore]
        public bool required
        {
            get { return IsRequired; }
            set { IsRequired = value; }
        }

        [JsonIgnore]
        public string description
        {
            get { return Description; }
            set { Description = value; }
        }

        [JsonIgnore]
        public string[] allowedValues
        {
            get { return AllowedValues; }
            set { AllowedValues = value; }
        }

        /// <summary>
        /// Initializes a new instance with the specified data.
        /// </summary>
        /// <param name="name">The name of the parameter in the HTTP request.</param>
        /// <param name="isRequired">Tells if this parameter must be included in HTTP requests.</param>
        /// <param name="description">Provides a short description of this parameter.</param>
        public CommandParameter(string name, bool isRequired, string description)
            : this()
        {
            // The this() call zero-fills the struct first, which the compiler requires before the
            // property setters may run. Type therefore stays String and DefaultValue stays null.
            this.Name = name;
            this.IsRequired = isRequired;
            this.Description = description;
        }

        public CommandParameter(string name, CommandParameterFormat format, bool isRequired, string description)
            : this(name, isRequired, description)
        {
            Type = format;
        }

        /// <summary>
        /// Adds an error for each required parameter that the request does not carry.
        /// </summary>
        public static void ValidateCommandParameters(List<string> requiredNames, List<string> givenNames, List<ValidationError> errors)
        {
            // Matching is exact and case-sensitive. A name listed twice in requiredNames yields
            // two errors. Errors are appended to the list, which is never cleared, and an empty
            // requiredNames adds nothing.
            foreach (string missing in requiredNames.Where(name => !givenNames.Contains(name)))
                errors.Add(new ValidationError(missing, "Missing mandatory parameter '" + missing + "'"));
        }

        /// <summary>
        /// The formats under the names some commands give them.
        /// </summary>
        public static class ParameterType
        {
            /// <summary>
            /// These hold the same values as PrimitiveType, so the two spellings compare equal.
            /// </summary>
            public const CommandParameterFormat Text = CommandParameterFormat.String;
            public const CommandParameterFormat Numeric = CommandParameterFormat.Number;
        }

        public static class PrimitiveType
        {
            public const CommandParameterFormat String = CommandParameterFormat.String;
            public const CommandParameterFormat Number = CommandParameterFormat.Number;
        }
    }
}
