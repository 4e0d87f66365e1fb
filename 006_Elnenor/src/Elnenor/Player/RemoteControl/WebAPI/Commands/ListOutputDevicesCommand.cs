/*
 * Handles the list-output-devices GET command by listing plugin names from IDeviceManager for the
 * Video and Audio plugin types. Each plugin becomes a RendererInfo that pairs its Name with the
 * type it was listed under. The whole list is returned as one Success payload.
 */
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Shell.Core;
using Unity;
using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Renderers;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class ListOutputDevicesCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "list-output-devices";
            }
        }

        public string Description
        {
            get
            {
                return "Returns a list with the names of the video and audio output devices.";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return null;
            }
        }

        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            return null;
        }

        public Data.Entities.WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {

            var deviceManager = FrameworkContext.Instance.GetUnityContainer().Resolve<IDeviceManager>();
            var rendererInfos = new List<RendererInfo>();
            // Video plugins are added first and audio plugins after, so the result is grouped by
            // type in that order. Names are not merged across the two types.
            foreach (var ripplePlugin in deviceManager.GetPlugins(PluginType.Video, false))
            {
                rendererInfos.Add(new RendererInfo
                {
                    Name = ripplePlugin.Name,
                    DeviceType = PluginType.Video.ToString()
                });
            }
            foreach (var ripplePlugin in deviceManager.GetPlugins(PluginType.Audio, false))
            {
                rendererInfos.Add(new RendererInfo
                {
                    Name = ripplePlugin.Name,
                    DeviceType = PluginType.Audio.ToString()
                });
            }

            // When neither type has any plugins, the result is Success with an empty list rather
            // than an error.
            return Data.Entities.WebAPICommandResult.Success(rendererInfos);
        }

        /// <summary>
        /// DeviceType holds the ToString text of the PluginType value the plugin was listed under,
        /// so clients compare it against those strings.
        /// </summary>
        public class RendererInfo
        {
            public string Name;
            public string DeviceType;
        }
    }

}
