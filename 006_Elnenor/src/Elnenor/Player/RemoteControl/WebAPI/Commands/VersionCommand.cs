/*
 * Serves the GET command at "info/version", which takes no parameters and returns a fixed product
 * name together with the version of the assembly that defines this class.
 */
using System;
using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Data.Entities;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class VersionCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get { return "info/version"; }
        }

        public string Description
        {
            get { return "Returns the version of the player"; }
        }

        public CommandRequestType RequestType
        {
            get { return CommandRequestType.GET; }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get { return new List<CommandParameter>(); }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {
            Version version = this.GetType().Assembly.GetName().Version;

            return WebAPICommandResult.WithResult(new AppVersionInfo
            {
                ProductName = "ElnenorPlayer",
                Version = version.ToString()
            });
        }
    }


    /// <summary>
    /// Result shape for the version command, holding the product name and version string.
    /// </summary>
    public class AppVersionInfo
    {
        public string ProductName { get; set; }
        public string Version { get; set; }

    }
}
