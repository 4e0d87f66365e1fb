/*
 * Declares a clip-import view that raises property changes, holds video, audio, volume and alpha
 * display settings, and previews or adds playlist clips through a playback engine.
 */
using System.ComponentModel;
using Items;
using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Playback.Engine;

namespace Clips.Import
{
    internal interface IClipImportView : INotifyPropertyChanged
    {
        bool EnableVideo { get; set; }

        bool EnableAudio { get; set; }

        int VolumeLevel { get; set; }

        IPlaybackEngine Player { get; }

        int NumberOfChannels { get; }

        VumeterData VUMeterValues { get; }

        bool ShowAlphaChannel { get; set; }

        void PreviewItem(PlaylistClip item);

        /// <summary>
        /// Adds a clip under a new name with its in and out time codes and mixer settings, and
        /// takes preview as a flag.
        /// </summary>
        void AddAsNewClip(PlaylistClip item, string name, TimeCode inTime, TimeCode outTime, AudioMixerSettings mixerSettings, bool preview);

        void ShowAddAsNewClip();

        void ApplyChanges();
    }
}
