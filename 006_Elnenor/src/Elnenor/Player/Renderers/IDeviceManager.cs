using System.Collections.Generic;
using Video.Formats;

namespace Elnenor.Player.Renderers
{
    /// <summary>
    /// The kinds of output device: video and audio renderers, and the video outputs a playlist is
    /// exported (played out) to.
    /// </summary>
    internal enum PluginType
    {
        Video,
        Audio,
        Export
    }

    /// <summary>
    /// The Player's output devices by kind, and the one in use for each kind.
    /// </summary>
    internal interface IDeviceManager
    {
        /// <summary>
        /// The devices of the kind; with selectedOnly, only those in use.
        /// </summary>
        IList<IRendererDevice> GetPlugins(PluginType type, bool selectedOnly);

        void ChangeDevice(PluginType type, IRendererDevice device);

        /// <summary>
        /// What plays to the device in use of the kind; for Export, an IExportPlayer.
        /// </summary>
        object GetPlayer(PluginType type);
    }

    /// <summary>
    /// Plays out to a video output, in one of the output's formats.
    /// </summary>
    internal interface IExportPlayer
    {
        IList<IVideoFormat> GetOutputInfos();
    }
}
