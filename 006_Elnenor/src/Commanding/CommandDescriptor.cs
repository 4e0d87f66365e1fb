 
/*
 * Holds a command's name, description and enabled flag, set only by the constructor since every
 * setter is private.
 */
namespace Commanding
{
    internal struct CommandDescriptor
    {
        private bool _isEnabled;

        public string Name { get; private set; } 

        public bool IsEnabled()
        {
            return _isEnabled;
        }

        private void SetEnabled(bool value)
        {
            _isEnabled = value;
        }

        public string Description { get; private set; }

        /// <summary>
        /// Chaining to this() zero-initialises the struct before the private setters and property
        /// setters run.
        /// </summary>
        public CommandDescriptor(string name, bool isEnabled, string description) : this()
        {
            Name = name;
            SetEnabled(isEnabled);
            Description = description;
        }

    } // CommandDescriptor
}
