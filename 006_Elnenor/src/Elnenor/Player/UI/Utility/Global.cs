using System.Collections.Generic;
using System.Linq;
using Clips;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Services;

namespace Elnenor.Player.Utility
{
    /// <summary>
    /// What the Player's windows share: the running Player (its services and audio output) and the
    /// control server it answers on.
    /// </summary>
    internal static class Global
    {
        public static readonly PlayerContext con = new PlayerContext();

        public static readonly ControlServerClient ControlServerClient = new ControlServerClient();
    }

    internal class PlayerContext
    {
        public readonly AudioProperties audProp = new AudioProperties();

        public T GetService<T>()
        {
            return ServiceLocator.GetService<T>();
        }
    }

    internal class AudioProperties
    {
        /// <summary>
        /// The output channels (0-based): as many as a mix has by default.
        /// </summary>
        public List<int> ChannelOut
        {
            get { return Enumerable.Range(0, new AudioMixerSettings().ConfigChannelCount).ToList(); }
        }
    }

    /// <summary>
    /// The address of the control server, from the setting "ControlServerEndPoint" (this machine's
    /// port 5000 unless set).
    /// </summary>
    internal class ControlServerClient
    {
        public string EndPointUrl
        {
            get { return ServiceLocator.GetService<ISettingsStore>().Settings.GetString("ControlServerEndPoint", "http://localhost:5000/"); }
        }
    }
}
