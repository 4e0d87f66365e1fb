using System.Drawing;
using Clips;
using Elnenor.Player.Services;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The user's display preferences, from the settings store.
    /// </summary>
    internal static class Preferences
    {
        /// <summary>
        /// The colour of the media behind the preview's cue range; steel blue unless set.
        /// </summary>
        public static Color WaveFormColorCueIn()
        {
            return Color.FromArgb(Settings.GetInt("WaveFormColorCueIn", Color.SteelBlue.ToArgb()));
        }

        /// <summary>
        /// 1 aligns the status range bar to the playlist (Auto), 2 leaves it (Off, unless set).
        /// </summary>
        public static int StatusRangeTrackbarTickAligning()
        {
            return Settings.GetInt("StatusRangeTrackbarTickAligning", 2);
        }

        private static Elnenor.Player.Settings.AppSettings Settings
        {
            get { return ServiceLocator.GetService<ISettingsStore>().Settings; }
        }
    }
}
