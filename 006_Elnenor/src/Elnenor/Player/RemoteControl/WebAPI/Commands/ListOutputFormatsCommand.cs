/*
 * Handles the list-output-formats GET command by collecting the output format names of every
 * export plugin. GetPlayer takes only a plugin type, so Execute makes each export plugin the
 * active export device in turn before reading its IExportPlayer output infos, and afterwards
 * switches back. The method therefore changes shared device state while it runs.
 */
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Shell.Core;
using Unity;
using System;
using System.Collections.Generic;
using Elnenor.Player.Operations;
using Elnenor.Player.Renderers;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class ListOutputFormatsCommand : IWebAPICommand
    {

        public string CommandPath
        {
            get
            {
                return "list-output-formats";
            }
        }

        public string Description
        {
            get
            {
                return "Returns a list with all the available output formats. " + Environment.NewLine + "Output formats listed are the ones available for video export.";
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
            var rendererInfos = new List<FormatInfo>();
            // Captured before the loop, because the loop changes which export device is active.
            var selectedDevices = deviceManager.GetPlugins(PluginType.Export, true);
            foreach (var ripplePlugin in deviceManager.GetPlugins(PluginType.Export, false))
            {
                // Switches the active export device to each plugin in turn; the device in use is
                // selected again after the loop.
                deviceManager.ChangeDevice(PluginType.Export, ripplePlugin);

                // GetPlayer is called after ChangeDevice so that the player returned belongs to
                // the plugin just switched to.
                var export = deviceManager.GetPlayer(PluginType.Export) as IExportPlayer;

                foreach (var exportInfo in export.GetOutputInfos())
                {
                    // Names from all plugins go into one flat list, with no plugin label and no
                    // merging, so two plugins that offer the same format give two identical
                    // entries.
                    rendererInfos.Add(new FormatInfo
                    {
                        Name = exportInfo.Name
                    });
                }
            }

            // When the snapshot is empty, no switch back happens and the last plugin visited stays
            // active.
            if (selectedDevices.Count > 0)
            {
                deviceManager.ChangeDevice(PluginType.Export, selectedDevices[0]);
            }

            return Data.Entities.WebAPICommandResult.Success(rendererInfos);
        }

        public class FormatInfo
        {
            public string Name;
        }
    }

}
