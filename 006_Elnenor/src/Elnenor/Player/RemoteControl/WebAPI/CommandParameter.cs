namespace Elnenor.Player.RemoteControl.WebAPI
{
    public struct CommandParameter
    {
        /// <summary>
        /// The name of the parameter in the HTTP request.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Tells if this parameter must be included in HTTP requests.
        /// </summary>
        public bool IsRequired { get; private set; }
        /// <summary>
        /// Provides a short description of this parameter.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Initializes a new instance with the specified data.
        /// </summary>
        /// <param name="name">The name of the parameter in the HTTP request.</param>
        /// <param name="isRequired">Tells if this parameter must be included in HTTP requests.</param>
        /// <param name="description">Provides a short description of this parameter.</param>
        public CommandParameter(string name, bool isRequired, string description)
        {
            this.Name = name;
            this.IsRequired = isRequired;
            this.Description = description;
        }
    }
}
